/*
 * Unity component that ties an AdItem and a BannerPosition to a game object and forwards attach
 * and detach requests to CalneLorManager.
 */
using UnityEngine;

namespace CalneLor
{
	public class BannerView : MonoBehaviour
	{
		private AdItem adItem;
		private BannerPosition position;

		private BannerView ()
		{

		}

		public static BannerView CreateOn (MonoBehaviour scene, AdItem adItem, BannerPosition position)
		{
			// The component lives on the given behaviour's game object, so destroying that object
			// runs OnDestroy and detaches the banner.
			BannerView bannerView = scene.gameObject.AddComponent<BannerView>();
			bannerView.adItem = adItem;
			bannerView.position = position;
			return bannerView;
		}

		public AdItem GetAdItem() {
			return adItem;
		}

		public BannerPosition GetBannerPosition() {
			return position;
		}

		public void Attach ()
		{
			CalneLorManager.AttachBannerView(this);
		}

		public void Detach ()
		{
			CalneLorManager.DetachBannerView(this);
		}

		public void OnDestroy ()
		{
			// adItemId로 자동 detach
			CalneLorManager.DetachBannerView(this, true);
		}
	}
}
