/*
 * Sends custom Unity Analytics events for game over, ad display and button clicks, tagging the
 * first two with the current track's name taken from GameUIManager. Start stores the component in
 * the static instance, so callers can reach it through AnalyticsHelper.instance only after Start
 * has run.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsHelper : MonoBehaviour
{
    public static AnalyticsHelper instance;
    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    public void GameOver(string e)
    {
        Dictionary<string, object> analyticsParam = new Dictionary<string, object>();
        // When no track or stage is current, stage falls back to the literal "unkown" and
        // totalPlay and totalTime fall back to 0, so the event is still sent.
        analyticsParam.Add("stage", GameUIManager.curTrack != null ? GameUIManager.curTrack.name : "unkown");
        analyticsParam.Add("event", e);
        analyticsParam.Add("totalPlay", GameUIManager.curStage != null ? GameUIManager.curStage.totalPlay : 0);
        analyticsParam.Add("totalTime", GameUIManager.curStage != null ? GameUIManager.curStage.totalTime : 0);
        Analytics.CustomEvent("GameOver", analyticsParam);
    }

    public void ShowAd(string e)
    {
        Dictionary<string, object> analyticsParam = new Dictionary<string, object>();
        analyticsParam.Add("stage", GameUIManager.curTrack != null ? GameUIManager.curTrack.name : "unkown");
        analyticsParam.Add("event", e);
        Analytics.CustomEvent("ShowAd", analyticsParam);
    }

    public void ButtonClick(string name)
    {
        Dictionary<string, object> analyticsParam = new Dictionary<string, object>();
        analyticsParam.Add("event","Click");
        // The caller's name becomes the event name itself, and every click event carries the same
        // single "event" field.
        Analytics.CustomEvent(name, analyticsParam);
    }
}
