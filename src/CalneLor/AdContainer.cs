/*
 * Queues item ids under one container id and hands them out front first as AdItem objects.
 */
using System;
using UnityEngine;

namespace CalneLor
{
	[Serializable]
	public class AdContainer
	{
		public String containerId;
		public int[] itemIds;

		public AdContainer (string containerId, int[] itemIds)
		{
			this.containerId = containerId;
			this.itemIds = itemIds;
		}

		public bool isAdEmpty() {
			return itemIds.Length == 0;
		}

		public AdItem PopAd() {
			if (itemIds.Length == 0) {
				return null;
			}
			// Shifts the rest left into a new array: {5,7,9} leaves {7,9} and returns item 5.
			int[] newBuffer = new int[itemIds.Length - 1];
			for (int index = 0; index < newBuffer.Length; index++) {
				newBuffer[index] = itemIds[index + 1];
			}
			AdItem item = new AdItem(containerId, itemIds[0]);

			itemIds = newBuffer;
			return item;
		}
	}
}
