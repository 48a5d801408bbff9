/*
 * Cycles a SpriteRenderer background, and optionally a DynamicLight material, through color arrays
 * using DOTween. Start applies the first entries and calls GoToNextColor, and each background
 * tween's completion calls GoToNextColor again, so the cycle keeps itself going. GetColor reads
 * the current background and light colors through the static instance set in Awake.
 */
using UnityEngine;

using DynamicLight2D;
using DG.Tweening;

[RequireComponent(typeof(SpriteRenderer))]
public class BGColorHelper : MonoBehaviour
{
	private static BGColorHelper instance;
	
	public Color[] bgColors;
	public Color[] lightColors;
	public float waitTime = 0;
	public float animateTime = 0;
	public bool stopped = false;
	public DynamicLight targetLight;
	SpriteRenderer target;
	int nextIndexColor = 0;
	
	void Awake()
	{
		instance = this;
		target = GetComponent<SpriteRenderer>();
	}
	
	void Start () 
	{
		nextIndexColor = 0;
		target.color = bgColors[0];
		var c = lightColors[0];
		c.a = 0.09803922f;
		if(targetLight != null)
			targetLight.LightMaterial.color = c;
		GoToNextColor();
	}
	
	void GoToNextColor()
	{
		// Setting stopped ends the chain at the next step, clears the flag and resets the index to
		// -1.
		if(stopped)
		{
			stopped = false;
			nextIndexColor = -1;
			return;
		}
		
		nextIndexColor++;
		
		// Each step waits waitTime plus animateTime, then tweens for animateTime. For example, 2
		// and 1 give a color change every 4 seconds.
		var waitingTime = waitTime + animateTime;
		target.DOColor(bgColors[nextIndexColor % bgColors.Length], animateTime)
			.SetDelay(waitingTime)
			.OnComplete(()=>
		{
			GoToNextColor();
		});
		
		if(targetLight != null)
		{
			var c = lightColors[nextIndexColor % bgColors.Length];
			c.a = 0.09803922f;
			targetLight.LightMaterial.DOColor(c, animateTime).SetDelay(waitingTime);
		}
	}
	
	public static Color[] GetColor()
	{
		var colors = new Color[2];
		colors[0] = instance.target.color;
		colors[1] = instance.targetLight.LightMaterial.color;
		return colors;
	}
}
