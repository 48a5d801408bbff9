/*
 * Shows rewarded or skippable video ads through AdManager and turns the outcome into one of two
 * UnityEvents set in the inspector: the finished event for a completed view, the skipped event for
 * a skip or a failure. ShowAdsReward checks connectivity first and, when offline, only shows a
 * toast, so neither event fires in that case.
 */
using UnityEngine;
using UnityEngine.Events;

public class PresentAdReward : MonoBehaviour
{
    public string zoneId = "rewardedVideo";

   [Tooltip("Event Player finished watching the video ad and is being rewarded with extra fuel.")]
    [SerializeField]
    private FinishedEvent m_OnFinishedEvent = new FinishedEvent();

    [Tooltip("Event Player skipped (failed) watching the video ad, no reward.")]
    [SerializeField]
    private FinishedEvent m_OnSkippedEventEvent = new FinishedEvent();

    [System.Serializable]
    public class FinishedEvent : UnityEvent { }

    [System.Serializable]
    public class SkippedEvent : UnityEvent { }

    public FinishedEvent OnFinishedEvent
    {
        get { return m_OnFinishedEvent; }
        // Replacing the event drops every listener set in the inspector; assigning null makes the
        // callback skip it.
        set { m_OnFinishedEvent = value; }
    }

    public FinishedEvent OnSkippedEventEvent
    {
        get { return m_OnSkippedEventEvent; }
        set { m_OnSkippedEventEvent = value; }
    }

    public void ShowAdsCanSkip()
    {
        // Uses the same callback as the rewarded path, so a finished standard video also triggers
        // OnFinishedEvent.
        AdManager.instance.ShowStandardVideoAd(ShowAdsRewardCallBack);
    }

    public void ShowAdsReward()
    {
        ConnectionHelper.Check(isConnected =>
        {
            if (isConnected)
            {
                AdManager.instance.ShowVideoAd(ShowAdsRewardCallBack, zoneId);
            }
            else
                GameUIManager.Toast.ShowWaring("No intetnet connection!\n" + ConnectionHelper.instance.noInternetNotice);
        });
    }

    /// <summary>
    /// Finished grants the reward through OnFinishedEvent, while Skipped and Failed both go to
    /// OnSkippedEventEvent, so listeners can tell those two apart only from the log.
    /// </summary>
    private void ShowAdsRewardCallBack(UnityEngine.Advertisements.ShowResult showResult)
    {
        switch (showResult)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                UILogView.Log(zoneId + " finished watching the video ad and is being rewarded");
                if (OnFinishedEvent!=null) OnFinishedEvent.Invoke();
                break;

            case UnityEngine.Advertisements.ShowResult.Skipped:
                UILogView.Log(zoneId + " skipped watching the video ad, no reward");
                if (OnSkippedEventEvent != null) OnSkippedEventEvent.Invoke();
                break;

            case UnityEngine.Advertisements.ShowResult.Failed:
                UILogView.Log(zoneId + " video ad failed, no reward");
                if (OnSkippedEventEvent != null) OnSkippedEventEvent.Invoke();
                break;
        }
    }
}
