/*
 * Shows and hides a UI object by tweening its scale between 0 and 1 over duration seconds with
 * DOTween, and tracks the state as IsShow, IsHide or IsAnimation. Show activates the object before
 * the tween starts, and Hide deactivates it only when the tween completes. Awake takes the
 * starting state from whether the object is active and files the component in UIManager's
 * dictionary for its group.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows and hides its object with a scale tween, and registers itself by name in UIManager's list
/// of its group.
/// </summary>
public class UIAnimation : MonoBehaviour
{
    public enum State { IsShow, IsHide, IsAnimation }
    public enum Group { Navigation, Popup, Menu, Toast }

    public State state = State.IsHide;
    public Group group;
    public float duration = 0.25f;

    void Awake()
    {
        // For an object that starts inactive, Awake runs inside the first Show's SetActive call,
        // so Show overwrites the state set here right after.
        if (gameObject.activeSelf)
        {
            state = State.IsShow;
        }

        switch (group)
        {
            case Group.Navigation:
                // Assigning through the indexer means a later object with the same name replaces
                // the earlier entry instead of throwing.
                UIManager.listNavigation[gameObject.name] = this;
                break;
            case Group.Popup:
                UIManager.listPopup[gameObject.name] = this;
                break;
            case Group.Menu:
                UIManager.listMenu[gameObject.name] = this;
                break;
            case Group.Toast:
                UIManager.listToast[gameObject.name] = this;
                break;
        }
    }

    public void Show()
    {
        Show(true);
    }

    public void Show(bool animate)
    {
        gameObject.SetActive(true);
        // Killing the running tween keeps a half-done Hide from completing later and deactivating
        // the object just shown.
        transform.DOKill();

        if (animate)
        {
            state = State.IsAnimation;
            // The tween always grows from 0, even when the object was partly shown.
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, duration).OnComplete(() =>
            {
                state = State.IsShow;
            });
        }
        else
        {
            transform.localScale = Vector3.one;
            state = State.IsShow;
        }
    }

    public void Hide()
    {
        Hide(null);
    }

    /// <summary>
    /// The callback runs once the object is hidden, also when it was hidden already.
    /// </summary>
    public void Hide(TweenCallback callback)
    {
        transform.DOKill();

        // An object that is already hidden or inactive skips the tween and finishes at once.
        if (state == State.IsHide || !gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            state = State.IsHide;
            if (callback != null)
            {
                callback();
            }
            return;
        }

        state = State.IsAnimation;
        // The shrink starts from the current scale, so a Hide that interrupts a Show takes less
        // visible time.
        transform.DOScale(0f, duration).OnComplete(() =>
        {
            gameObject.SetActive(false);
            state = State.IsHide;
            if (callback != null)
            {
                callback();
            }
        });
    }
}
