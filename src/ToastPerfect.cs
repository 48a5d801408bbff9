/*
 * Shows a text toast through a UIAnimation and hides it after a timeout. Calling Show while the
 * toast is visible only pulses the text and resets elapsedTime. The running Hide coroutine reads
 * elapsedTime, so the timeout restarts without a second coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToastPerfect : MonoBehaviour
{
	public static ToastPerfect instance;
	public float timeAutoHide = 3f;
	public float elapsedTime;
	public Text message;
	public Color startColor, endColor;
	public UIAnimation anim;

	void Awake()
	{
		instance = this;
	}

	public void Show(string value, float autoHide = 3f)
	{
		this.elapsedTime = 0;
		this.message.text = value;
		this.timeAutoHide = autoHide;

		if(this.anim.state == UIAnimation.State.IsShow)
		{
			this.message.gameObject.transform.DOKill();
			// Scales up to 1.1 in 0.15 s, then back to 1 after 0.25 s. DOKill first stops earlier
			// pulses from stacking.
			this.message.gameObject.transform.DOScale(1.1f, 0.15f).SetEase(Ease.OutCubic);
			this.message.gameObject.transform.DOScale(1f, 0.25f).SetDelay(0.25f).SetEase(Ease.InCubic);
		}
		else
		{
			this.anim.Show();
			StartCoroutine(Hide());
		}
	}

	IEnumerator Hide()
	{
		this.elapsedTime = 0;
		// timeAutoHide is reread every frame, so the value from a later Show applies.
		while(this.elapsedTime < this.timeAutoHide)
		{
			this.elapsedTime += Time.deltaTime;
			yield return null;
		}
		if(this.anim.state != UIAnimation.State.IsHide)
		{
			this.anim.Hide();
		}
	}
}
