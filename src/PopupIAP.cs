/*
 * Fills the in-app purchase popup with the given title or a default thank-you line, the bonus-life
 * count per ad, and the remove-ads button visibility from the game config, then animates it in.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupIAP : MonoBehaviour
{
    public Text titleText;
    public Text watchAdLifeTitle;
    public Text watchAdLifePrice;
    public GameObject buttonRemoveAds;
    public UIAnimation anim;

    public void Show(string title = "")
    {
        if (!string.IsNullOrEmpty(title))
            titleText.text = title;
        else
            titleText.text = "Thank you for playing our game!";

        watchAdLifeTitle.text = "Get " + GameUIManager.GetBonusLifeEachAds() + " lifes";
        watchAdLifePrice.text = "Free - Watch a video";
        buttonRemoveAds.SetActive(GameUIManager.userData.gameConfig.showRemoveAdsButton);
        anim.Show();
    }
}
