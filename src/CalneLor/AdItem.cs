/*
 * Serializable record pairing one item id with the container id it came from.
 */
using System;
using UnityEngine;

namespace CalneLor
{
	[Serializable]
	public class AdItem
	{
		public String containerId;

		public int itemId;

		internal AdItem (string containerId, int itemId)
		{
			this.containerId = containerId;
			this.itemId = itemId;
		}
	}
}
