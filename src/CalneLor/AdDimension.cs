/*
 * Serializable width and height for an ad placement, with preset sizes built fresh on each
 * property read.
 */
using System;
using UnityEngine;

namespace CalneLor
{
	[Serializable]
	public class AdDimension
	{
		public int placementWidth;
		public int placementHeight;

		public AdDimension (int width, int height)
		{
			this.placementWidth = width;
			this.placementHeight = height;
		}

		/// <summary>
		/// Each read returns a new instance, so changing one never affects later reads.
		/// </summary>
		public static AdDimension Banner {
			get {
				return new AdDimension(320, 50);
			}
		}

		public static AdDimension LargeBanner {
			get {
				return new AdDimension(320, 100);
			}
		}
		
		public static AdDimension MediumRectAngle {
			get {
				return new AdDimension(300, 250);
			}
		}

	}
}
