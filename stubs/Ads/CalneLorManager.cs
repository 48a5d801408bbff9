// Stand-in for the CalneLor ad SDK's native side (an ad service): shows no ads; prints each call and
// keeps the attached banner views.
using System.Collections.Generic;
using UnityEngine;

namespace CalneLor
{
    public enum BannerAlign
    {
        TopLeft,
        TopCenter,
        TopRight,
        Center,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public delegate void RequestBannerAdCallback(AdRequest.Code code, AdItem adItem);

    public static class CalneLorManager
    {
        static readonly List<BannerView> attached = new List<BannerView>();

        /// <summary>The banner views attached now, in attach order.</summary>
        public static IReadOnlyList<BannerView> AttachedViews => attached;

        static CalneLorManager()
        {
            Engine.OnReset += attached.Clear;
        }

        public static void Initialize()
        {
            Debug.Log("[CalneLor] Initialize");
        }

        public static void CacheInterstitial()
        {
            Debug.Log("[CalneLor] CacheInterstitial");
        }

        public static void InitGCM(string senderId)
        {
            Debug.Log("[CalneLor] InitGCM " + senderId);
        }

        public static void TrackEvent(string name)
        {
            Debug.Log("[CalneLor] TrackEvent " + name);
        }

        public static void OpenInterstitial()
        {
            Debug.Log("[CalneLor] OpenInterstitial");
        }

        public static void AttachBannerView(BannerView view)
        {
            Debug.Log("[CalneLor] AttachBannerView " + Describe(view));
            if (!attached.Contains(view))
                attached.Add(view);
        }

        public static void DetachBannerView(BannerView view, bool auto = false)
        {
            Debug.Log("[CalneLor] DetachBannerView " + Describe(view) + (auto ? " auto" : ""));
            attached.Remove(view);
        }

        static string Describe(BannerView view)
        {
            AdItem item = view.GetAdItem();
            BannerPosition position = view.GetBannerPosition();
            return (item != null ? item.containerId + "/" + item.itemId : "no item")
                + " " + (position != null ? position.align.ToString() : "no position");
        }
    }
}
