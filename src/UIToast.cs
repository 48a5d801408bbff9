/*
 * Each Show logs the message through UILogView, sets the text, sets the blocker and countdown for
 * its kind and plays the show animation, so a new message replaces the one on screen. Update runs
 * the countdown and calls Hide when it ends. Both Hide paths clear the countdown and the blocker.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one-line toast. Loading raises deActiveObject, the blocker that keeps the track list
/// still, until Hide; the other messages hide themselves after timeAutoHide seconds.
/// </summary>
public class UIToast : MonoBehaviour
{
    public Text message;
    public GameObject deActiveObject;
    public UIAnimation anim;

    float timeAutoHide = 3f;
    float autoHideTime;

    public void ShowNotice(string value)
    {
        Show("Notice", value, true);
    }

    public void ShowLoading(string value = "Loading...")
    {
        Show("Loading", value, false);
    }

    public void ShowError(string value)
    {
        Show("Error", value, true);
    }

    public void ShowWaring(string value)
    {
        Show("Warning", value, true);
    }

    public void ShowUnlock(string value)
    {
        Show("Unlock", value, true);
    }

    void Show(string kind, string value, bool autoHide)
    {
        UILogView.Log("Toast " + kind + ": " + value);

        message.text = value;
        deActiveObject.SetActive(!autoHide);
        // Any new message restarts the countdown at 3 seconds. A loading message sets 0, which
        // Update ignores, so the toast stays until Hide is called.
        autoHideTime = autoHide ? timeAutoHide : 0f;
        anim.Show();
    }

    public void Hide()
    {
        Hide(false);
    }

    /// <summary>
    /// immediately: no hide animation.
    /// </summary>
    public void Hide(bool immediately)
    {
        // Clearing the countdown first keeps Update from calling Hide again for a toast already
        // hidden by hand.
        autoHideTime = 0f;
        deActiveObject.SetActive(false);

        if (immediately)
        {
            // Kills tweens on the animation's transform, then deactivates it and sets its state
            // directly instead of going through anim.Hide.
            anim.transform.DOKill();
            anim.gameObject.SetActive(false);
            anim.state = UIAnimation.State.IsHide;
        }
        else
        {
            anim.Hide();
        }
    }

    void Update()
    {
        if (autoHideTime > 0f)
        {
            autoHideTime -= Time.deltaTime;
            // At 60 frames a second the 3-second countdown drops to zero or below after about 180
            // frames, and Hide(false) then plays the hide animation.
            if (autoHideTime <= 0f)
            {
                Hide();
            }
        }
    }
}
