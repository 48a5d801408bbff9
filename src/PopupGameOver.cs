/*
 * Builds and shows the end-of-run popup. It picks one of three outcomes by comparing the run's
 * percentage with the save points from GameUIManager: below the minimum is a plain loss, from the
 * minimum up to below the maximum offers a continue, and the maximum or above is a win. Show first
 * hides every button, then turns on the set for the chosen outcome, writes the title and note, may
 * unlock the next stage, saves the result and animates the popup in. When a rewarded ad is ready
 * for the continue, DoCheckReborn drains a radial timer and then switches to the loss buttons.
 * dieCount and rebornCount carry over between calls until the reset methods clear them.
 */
using DG.Tweening;
using Firebase.Database;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PopupGameOver : MonoBehaviour
{
    public Text title;
    public Image rankImage;
    public Slider processSlide;
    public Text processText;
    public Text note;
    public Image rebornTimerImage;
    public Button buttonReborn;
    public Button buttonWatchAdsToReborn;
    public Button buttonBack;
    public Button buttonRestart;
    public Button buttonShare;
    public Button buttonNext;
    public List<Sprite> rankImageList;
    public UIAnimation anim;
    public string[] listString;
    public PresentAdReward adsSkip;
    /// <summary>
    /// Counts losses below the minimum save point. Once it reaches the configured threshold, a
    /// skippable ad is shown.
    /// </summary>
    public int dieCount = 0;
    /// <summary>
    /// Counts continue offers, but only for users who still see ads. It gates whether the continue
    /// needs a rewarded video.
    /// </summary>
    public int rebornCount = 0;
    /// <summary>
    /// Rich-text size used for the second line appended to the title.
    /// </summary>
    int subFontSize = 32;

    public void Show(int perfects, int rank, int process)
    {
        try
        {
            buttonBack.gameObject.SetActive(false);
            buttonNext.gameObject.SetActive(false);
            buttonRestart.gameObject.SetActive(false);
            buttonShare.gameObject.SetActive(false);
            buttonReborn.gameObject.SetActive(false);
            buttonWatchAdsToReborn.gameObject.SetActive(false);

            title.text = GameUIManager.curTrack.name;
            note.text = string.Empty;
            processSlide.value = process;
            // The percent sign is only added for two-digit values or more. For example, 7 shows as
            // "7" with an empty size tag, while 45 shows "45%".
            if (process > 9)
            {
                processText.text = process + "<size=20>%</size>";
            }
            else
            {
                processText.text = process + "<size=20></size>";
            }
            // rank indexes rankImageList directly, so it must be below the list's count. Otherwise
            // the catch below logs the error and the rest of Show is skipped.
            rankImage.sprite = rankImageList[rank];
            // Starts empty, so the countdown is hidden unless the ad-continue branch refills it.
            rebornTimerImage.fillAmount = 0;

            int minSavePoint = GameUIManager.GetMinSavePoint();
            int maxSavePoint = GameUIManager.GetMaxSavePoint();
            int maxDieCountToShowAds = GameUIManager.GetMaxDieCountToShowAds();
            int maxRebornCountToShowAds = GameUIManager.GetMaxRebornCountToShowAds();
            AnalyticsHelper.instance.GameOver("Show " + process + "%");
            if (process < maxSavePoint)
            {
                //Die
                if (process < minSavePoint)
                {
                    //Unlock ADS
                    dieCount++;
                    // dieCount is not reset here. Once the threshold is reached, every later loss
                    // shows the ad until ResetDieCount is called.
                    if (!GameUIManager.userData.removedAds && dieCount >= maxDieCountToShowAds)
                        adsSkip.ShowAdsCanSkip();

                    buttonBack.gameObject.SetActive(true);
                    buttonNext.gameObject.SetActive(false);
                    buttonShare.gameObject.SetActive(true);
                    buttonReborn.gameObject.SetActive(false);
                    buttonWatchAdsToReborn.gameObject.SetActive(false);
                    buttonRestart.gameObject.SetActive(true);
                    
                    // curStage.process is compared as the stored best. Below 100, one is added
                    // because the best must be beaten: best 60 and run 45 gives "Need 16% more for
                    // new best". At 100 the plain gap is shown, so run 45 gives 55%.
                    if (GameUIManager.curStage.process > process)
                    {
                        if (GameUIManager.curStage.process < 100)
                            title.text += "\n<size=" + subFontSize + ">Need " + (GameUIManager.curStage.process - process + 1) + "% more for new best</size>";
                        else
                            title.text += "\n<size=" + subFontSize + ">Need " + (GameUIManager.curStage.process - process) + "% more for the best</size>";
                        // Runs of 9% or less get an encouragement line instead of a perfect rate.
                        if (process > 9)
                            note.text = perfects + "% perfect";
                        else
                            note.text = "Do it again!";
                    }
                    else
                    {
                        // The run matched or passed the stored best, so only the distance to 100%
                        // is shown.
                        title.text += "\n<size=" + subFontSize + ">Need more " + (100 - process) + "% to get 3 stars</size>";
                        if (process > 9)
                            note.text = perfects + "% perfect";
                        else
                            note.text = "Do it again!";
                    }
                }
                else
                {
                    //Show Continue
                    PresentAdReward presentAdReward = buttonWatchAdsToReborn.GetComponent<PresentAdReward>();
                    // Stays false for users who removed ads, so they always get the free continue
                    // button.
                    bool isAdReady = false;
                    if (!GameUIManager.userData.removedAds)
                    {
                        rebornCount++;
                        // Uses the zone id from the button's own PresentAdReward when it has one.
                        // Otherwise it falls back to "rewardedVideo".
                        if (presentAdReward != null && !string.IsNullOrEmpty(presentAdReward.zoneId))
                            isAdReady = AdManager.instance.IsAdWithZoneIdReady(presentAdReward.zoneId);
                        else
                            isAdReady = AdManager.instance.IsAdWithZoneIdReady("rewardedVideo");
                    }

                    // The ad continue needs both a ready ad and a reached count. Below the count,
                    // the free continue is offered even to ad users.
                    if (isAdReady && rebornCount >= GameUIManager.GetMaxRebornCountToShowAds())
                    {
                        title.text += "\n<size=" + subFontSize + ">Need more " + (100 - process) + "% to get 3 stars</size>";
                        note.text = "Watch a video to continue from last checkpoint?";
                        // Only the watch-ad button is turned on here. Back, restart and share stay
                        // hidden from the reset at the top until DoCheckReborn ends.
                        buttonWatchAdsToReborn.gameObject.SetActive(true);
                        buttonReborn.gameObject.SetActive(false);
                        rebornTimerImage.fillAmount = 1;
                        // The coroutine runs on UIManager's instance, so its lifetime follows that
                        // object rather than this popup.
                        UIManager.instance.StartCoroutine(DoCheckReborn());
                    }
                    else
                    {
                        title.text += "\n<size=" + subFontSize + ">Need more " + (100 - process) + "% to get 3 stars</size>";
                        note.text = "Continue from last checkpoint?";
                        buttonWatchAdsToReborn.gameObject.SetActive(false);
                        buttonReborn.gameObject.SetActive(true);
                        buttonBack.gameObject.SetActive(true);
                        buttonNext.gameObject.SetActive(false);
                        buttonRestart.gameObject.SetActive(true);
                        buttonShare.gameObject.SetActive(true);
                    }
                    // Logged for both continue variants, whether or not an ad was offered.
                    AnalyticsHelper.instance.ShowAd("ToReborn Show");
                }
            }
            else
            {
                //Win point
                buttonBack.gameObject.SetActive(false);
                buttonNext.gameObject.SetActive(true);
                buttonRestart.gameObject.SetActive(true);
                buttonShare.gameObject.SetActive(true);
                buttonReborn.gameObject.SetActive(false);
                buttonWatchAdsToReborn.gameObject.SetActive(false);

                // Picks a random praise line, so listString must not be empty.
                title.text += "\n<size=" + subFontSize + ">" + listString[UnityEngine.Random.Range(0, listString.Length)] + "</size>";
                note.text = perfects + "% perfect";
            }

            // Checked for every outcome, so reaching the unlock rank marks the next stage index
            // even on a loss.
            if (rank >= GameUIManager.GetRankToUnlockNewStage())
            {
                // StageListView.FillData also reads this value to scroll to the stage, then sets
                // it back to 0.
                GameUIManager.newTrackUnlock = GameUIManager.curStage.index + 1;
            }

            if (GameUIManager.newTrackUnlock > 0)
            {
                // A zero unlockTemp always passes here, because DateTime.Now.Ticks is positive.
                if (GameUIManager.curStage.unlockTemp < System.DateTime.Now.Ticks)
                {
                    //Unlock new stage
                    if (GameUIManager.newTrackUnlock < GameUIManager.userData.tracks.Count(x => !string.IsNullOrEmpty(x.id)))
                    {
                        // Only a still-locked stage is changed, so the toast appears once per
                        // stage.
                        if (GameUIManager.userData.stages[GameUIManager.newTrackUnlock].unlock == 0)
                        {
                            GameUIManager.userData.stages[GameUIManager.newTrackUnlock].unlock = 1;
                            // Clears any temporary unlock now that the stage is unlocked for good.
                            GameUIManager.userData.stages[GameUIManager.newTrackUnlock].unlockTemp = 0;
                            GameUIManager.Toast.ShowUnlock("Unlock “" + GameUIManager.userData.tracks[GameUIManager.newTrackUnlock].name + "”...");
                        }
                    }
                }
            }

            //Save
            GameUIManager.SaveUserData(perfects, rank, process);

            // Debug summary of the ad counters against their thresholds, plus the stage's play
            // statistics.
            UILogView.Log("PopupGameOver: " + GameUIManager.curTrack.name + "\ndieCount: " + dieCount + " / " + maxDieCountToShowAds + "\nrebornCount: " + rebornCount + " / " + maxRebornCountToShowAds + "\ntotalPlay: " + GameUIManager.curStage.totalPlay + "\ntotalTime: " + GameUIManager.curStage.totalTime + "\n");

        }
        catch (Exception ex)
        {
            // Errors are only logged. The popup still animates in below with whatever text and
            // buttons were set before the failure.
            UILogView.LogError("PopupGameOver: " + ex.Message);
        }

        anim.Show(false);
    }

    /// <summary>
    /// Drains 0.001 of fill per frame, so a full timer lasts 1000 frames, about 16.7 seconds at 60
    /// fps. Then it swaps to the plain loss buttons and logs a skipped ad.
    /// </summary>
    IEnumerator DoCheckReborn()
    {
        while (rebornTimerImage.fillAmount > 0)
        {
            yield return null;
            rebornTimerImage.fillAmount -= 0.001f;
        }

        note.text = "One more time!";
        buttonBack.gameObject.SetActive(true);
        buttonNext.gameObject.SetActive(false);
        buttonRestart.gameObject.SetActive(true);
        buttonShare.gameObject.SetActive(true);
        buttonReborn.gameObject.SetActive(false);
        buttonWatchAdsToReborn.gameObject.SetActive(false);

        AnalyticsHelper.instance.ShowAd("ToReborn Skip");
    }

    public void ResetDieCount()
    {
        dieCount = 0;
    }

    /// <summary>
    /// Emptying the timer also ends a running DoCheckReborn loop on its next frame, which then
    /// applies the loss buttons.
    /// </summary>
    public void ResetRebornCount()
    {
        rebornCount = 0;
        rebornTimerImage.fillAmount = 0;
    }

    /// <summary>
    /// Only acts while the watch-ad button is visible. It halves the remaining time, for example
    /// 0.6 to 0.3.
    /// </summary>
    public void RemoveRebornCountdown()
    {
        if (buttonWatchAdsToReborn.gameObject.activeSelf)
            if (rebornTimerImage.fillAmount > 0)
                rebornTimerImage.fillAmount -= rebornTimerImage.fillAmount / 2;
    }
}
