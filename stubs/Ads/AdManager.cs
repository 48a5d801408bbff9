// Stand-in for the ad service (Unity Ads behind the game's AdManager; an ad service): plays no video,
// prints the zone it was asked for and reports the result (Finished unless the setting says otherwise).
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager
{
    public static AdManager instance = new AdManager();

    /// <summary>Setting: whether an ad is ready to show.</summary>
    public bool ready = true;

    /// <summary>Setting: what a shown ad reports (lets a run or a test take the skipped path).</summary>
    public ShowResult result = ShowResult.Finished;

    static AdManager()
    {
        Engine.OnReset += () => instance = new AdManager();
    }

    public bool IsAdWithZoneIdReady(string zoneId)
    {
        return ready;
    }

    public void ShowVideoAd(Action<ShowResult> callback, string zoneId)
    {
        Debug.Log("[ads] video zone=" + zoneId);
        callback(result);
    }

    public void ShowStandardVideoAd(Action<ShowResult> callback)
    {
        ShowVideoAd(callback, "video");
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
