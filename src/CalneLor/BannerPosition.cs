/*
 * Serializable pairing of a banner alignment with padding; the overloads differ only in how
 * padding is supplied.
 */
using System;
using UnityEngine;

namespace CalneLor
{
	[Serializable]
	public class BannerPosition
	{
		public BannerAlign align;
		public BannerPadding padding;
		
		/// <summary>
		/// Without a padding argument, all four sides default to zero.
		/// </summary>
		public BannerPosition (BannerAlign align)
		{
			this.align = align;
			this.padding = new BannerPadding(0);
		}
		
		/// <summary>
		/// Keeps the given padding object itself, so later changes to it show through here.
		/// </summary>
		public BannerPosition (BannerAlign align, BannerPadding padding)
		{
			this.align = align;
			this.padding = padding;
		}
		
		public BannerPosition (BannerAlign align, int padding)
		{
			this.align = align;
			this.padding = new BannerPadding(padding);
		}
		
		public BannerPosition (BannerAlign align, int leftPadding, int topPadding, int rightPadding, int bottomPadding)
		{
			this.align = align;
			this.padding = new BannerPadding(leftPadding, topPadding, rightPadding, bottomPadding);
		}
	}
}
