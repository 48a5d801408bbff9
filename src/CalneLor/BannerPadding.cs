/*
 * Serializable left, top, right and bottom padding values, set either all alike or side by side.
 */
using System;
using UnityEngine;

namespace CalneLor
{
	[Serializable]
	public class BannerPadding
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
		
		public BannerPadding (int padding)
		{
			this.left = padding;
			this.top = padding;
			this.right = padding;
			this.bottom = padding;
		}
		
		public BannerPadding (int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}
	}
}
