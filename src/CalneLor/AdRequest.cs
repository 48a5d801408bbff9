/*
 * Bundles a placement name, ad dimension and callback for one banner ad request, stamping each
 * request with a fresh GUID string at construction so requests can be told apart.
 */
using System;
using UnityEngine;

namespace CalneLor
{
	public class AdRequest
	{
		private event RequestBannerAdCallback requestAdCallback;

		private string uuid;
		private string placement;
		private AdDimension dimension;

		public AdRequest (string placement, AdDimension dimension, RequestBannerAdCallback callback)
		{
			this.placement = placement;
			this.dimension = dimension;
			this.requestAdCallback = callback;

			this.uuid = Guid.NewGuid().ToString();
		}

		public string GetUUID() {
			return this.uuid;
		}

		public string GetPlacement() {
			return this.placement;
		}

		public AdDimension GetAdDimension() {
			return this.dimension;
		}

		public RequestBannerAdCallback GetCallback() {
			return this.requestAdCallback;
		}


		public enum Code {
			Fill,
			NoFill,
			/// <summary>
			/// Unknown is pinned to 99, while Fill and NoFill keep 0 and 1.
			/// </summary>
			Unknown = 99
		}
	}
}
