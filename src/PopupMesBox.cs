/*
 * A single message box reused for four layouts: a plain message with OK and an optional cancel, a
 * locked-stage notice with a watch-ad unlock button, a no-lives prompt with a watch-ad lives
 * button, and a reset-data confirmation. Each method sets the text and chooses which of the five
 * buttons are visible. Before adding new handlers, it clears the listeners of the buttons it
 * wires, so clicks never run handlers from an earlier layout. Most actions run in the hide
 * callback, after the closing animation ends.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupMesBox : MonoBehaviour
{
    public Text title;
    public Text note;
    public Button okButton;
    public Button closeButton;
    public Button cancelButton;
    public Button watchAdsToUnlockButton;
    public Button watchAdsToGetLifesButton;
    public UIAnimation anim;
    public UIAnimation contentAnim;
    public TweenCallback cancelAction;
    public int subFontSize;

    /// <summary>
    /// Unity deserializes fields after the constructor runs, so a value saved on the component
    /// replaces this 32.
    /// </summary>
    public PopupMesBox()
    {
        subFontSize = 32;
    }

    public void Show(string _title, string _mes, string _note = "", bool onlyShowOk = true, TweenCallback buttonOKAction = null, TweenCallback buttonCancelAction = null)
    {
        // Stored in a field because the cancel and close handlers read it at click time. A later
        // GetLifes call replaces it.
        cancelAction = buttonCancelAction;

        title.text = _title.ToUpper() + "\n<size=" + subFontSize + ">\n" + _mes + "</size>";
        note.text = _note;

        okButton.gameObject.SetActive(true);
        watchAdsToUnlockButton.gameObject.SetActive(false);
        watchAdsToGetLifesButton.gameObject.SetActive(false);

        okButton.onClick.RemoveAllListeners();
        // OK hides the box first and runs the given action only once the hide finishes. A null
        // action just closes the box.
        okButton.onClick.AddListener(() =>
        {
            anim.Hide(() =>
            {
                if (buttonOKAction != null)
                {
                    buttonOKAction();
                }
            });
        });

        // Cancel is only shown when onlyShowOk is false. Close is wired below but hidden.
        cancelButton.gameObject.SetActive(!onlyShowOk);
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() =>
        {
            anim.Hide(() =>
            {
                if (cancelAction != null)
                {
                    cancelAction();
                }
            });
        });
        closeButton.gameObject.SetActive(false);
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            anim.Hide(() =>
            {
                if (cancelAction != null)
                {
                    cancelAction();
                }
            });
        });

        anim.Show();
    }

    public void Unlock()
    {
        // The lock message names the previous track. For the first stage the index is -1, so
        // nothing is shown.
        int index = GameUIManager.curStage.index - 1;
        // The bound uses stages.Count but the index reads tracks, so both lists must have the same
        // length.
        if (index >= 0 && index < GameUIManager.userData.stages.Count)
        {
            Track preTrack = GameUIManager.userData.tracks[index];

            // For example, an unlock rank of 3 reads "You must get 3 stars of", followed by the
            // previous track's name.
            title.text = "<size=" + subFontSize + ">You must get " + GameUIManager.GetRankToUnlockNewStage() + " stars of\n\n</size>\"" + preTrack.name.ToUpper() + "\"\n<size=" + subFontSize + ">to unlock it</size>";
            note.text = "\nWatch a video to unlock temporarily";

            okButton.gameObject.SetActive(false);
            watchAdsToUnlockButton.gameObject.SetActive(true);
            watchAdsToGetLifesButton.gameObject.SetActive(false);

            cancelButton.gameObject.SetActive(false);
            cancelButton.onClick.RemoveAllListeners();
            // Cancel and close both just hide the box and log the cancel. Cancel is hidden, so
            // only close can be clicked.
            cancelButton.onClick.AddListener(() =>
            {
                anim.Hide();
                AnalyticsHelper.instance.ShowAd("Unlock Cancel");
            });
            closeButton.gameObject.SetActive(true);
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(delegate
            {
                anim.Hide();
                AnalyticsHelper.instance.ShowAd("Unlock Cancel");
            });

            anim.Show();
        }
    }

    public void GetLifes(TweenCallback buttonCancelAction = null)
    {
        cancelAction = buttonCancelAction;

        title.text = "Oops...!".ToUpper() + "\n<size=" + subFontSize + ">\nYou haven't enough life to play</size>";
        note.text = "Watch a video to get " + GameUIManager.GetBonusLifeEachAds() + " lifes";

        okButton.gameObject.SetActive(false);
        watchAdsToUnlockButton.gameObject.SetActive(false);
        watchAdsToGetLifesButton.gameObject.SetActive(true);

        cancelButton.gameObject.SetActive(false);
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() =>
        {
            // Passes whatever cancelAction holds at click time to run once the box is hidden.
            anim.Hide(cancelAction);
            AnalyticsHelper.instance.ShowAd("GetLifes Cancel");
        });
        closeButton.gameObject.SetActive(true);
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(delegate
        {
            anim.Hide(cancelAction);
            AnalyticsHelper.instance.ShowAd("GetLifes Cancel");
        });

        anim.Show();
    }

    public void ResetData()
    {
        title.text = "Reset data".ToUpper() + "\n<size=" + subFontSize + ">\nAre you sure to delete your saved record?</size>";
        note.text = "Are you sure?";

        okButton.gameObject.SetActive(true);
        okButton.onClick.RemoveAllListeners();
        // Wipes saved data through ResetGameData(true) only after the hide animation ends.
        okButton.onClick.AddListener(delegate
        {
            anim.Hide(() =>
            {
                GameUIManager.instance.ResetGameData(true);
                AnalyticsHelper.instance.ButtonClick("Reset PlayerData");
            });
        });

        cancelButton.gameObject.SetActive(true);
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(delegate
        {
            anim.Hide();
        });
        // Close is hidden, and its listener from an earlier layout is left in place.
        closeButton.gameObject.SetActive(false);

        watchAdsToUnlockButton.gameObject.SetActive(false);
        watchAdsToGetLifesButton.gameObject.SetActive(false);

        anim.Show();
    }
}
