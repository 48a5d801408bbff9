/*
 * Selects the given tab in the toggle group before playing the popup's show animation; Hide hands
 * the caller's action to the hide animation.
 */
using System;
using UnityEngine;

public class UIPopupTabs : MonoBehaviour
{
    public UIAnimation anim;
    public UIToggleGroup uiToggleGroup;

    public void Show(int _tab)
    {
        uiToggleGroup.IsOn(_tab);
        anim.Show();
    }
    public void Hide(Action action)
    {

        anim.Hide(() =>
        {
            action();
        });
    }
}
