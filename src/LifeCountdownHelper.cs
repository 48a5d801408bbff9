/*
 * Shows and advances the player's life count stored in GameUIManager.userData. A coroutine started
 * in Start ticks once a second. While infinite-life seconds remain it counts those down; otherwise
 * it counts down the regeneration timer and grants one life when it reaches zero. The static
 * AddLife, ReduceLife and InfiniteLife change the same fields, and the first two refresh the text
 * through the instance set in Awake.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LifeCountdownHelper : MonoBehaviour
{
	public static LifeCountdownHelper instance;

	public static readonly string lifeFormat = "{0}/{1}";
	
	public Text lifeText;
	
	
	public void UpdateLifeText()
	{
		string countStr = string.Empty;
		if(GameUIManager.userData != null)
		{
			if(GameUIManager.userData.infinityLifeCountDown > 0)
			{
				// Splits seconds into hours, minutes and seconds: 3725 gives 01:02:05.
				string currentHour = (GameUIManager.userData.infinityLifeCountDown / 3600).ToString("00");
				string currentMinute = ((GameUIManager.userData.infinityLifeCountDown / 60) % 60).ToString("00");
				string currentSeconds = (GameUIManager.userData.infinityLifeCountDown % 60).ToString("00");
				countStr = "\n<size=16>" + currentHour + ":" + currentMinute + ":" + currentSeconds + "</size>";
				lifeText.text = "999+" + countStr;
			}
			else 
			{
				if(GameUIManager.userData.currentLifeCountDown != 0)
				{
					// Minutes are not wrapped at 60 here, so 3725 shows 62:05.
					string currentMinute = (GameUIManager.userData.currentLifeCountDown / 60).ToString("00");
					string currentSeconds = (GameUIManager.userData.currentLifeCountDown % 60).ToString("00");
					countStr = "\n<size=16>" + currentMinute + ":" + currentSeconds + "</size>";
				}
				lifeText.text = string.Format(lifeFormat, GameUIManager.userData.currentLife, GameUIManager.GetMaxLife()) + countStr;
			}
		}
	}
	
	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		StartCoroutine(CountdownUpdate());
	}
	
	public static void InfiniteLife()
	{
		GameUIManager.userData.currentLife = 15;
		GameUIManager.userData.currentLifeCountDown = 0;
		GameUIManager.userData.infinityLifeCountDown += (long)TimeSpan.FromHours(GameUIManager.GetHoursInfinityLife()).TotalSeconds;
	}

	public static void AddLife(int life)
	{
		int maxLife = GameUIManager.GetMaxLife();
		GameUIManager.userData.currentLife += life;
		if(GameUIManager.userData.currentLife >= maxLife)
		{
			// Only single-life grants are clamped to the maximum, so larger grants can leave
			// currentLife above it. Reaching the maximum by any grant stops the regeneration
			// timer.
			if(life == 1)
			{
				GameUIManager.userData.currentLife = maxLife;
			}
			GameUIManager.userData.currentLifeCountDown = 0;
		}
		instance.UpdateLifeText();
	}
	
	public static void ReduceLife()
	{
		if(GameUIManager.userData.infinityLifeCountDown <= 0 && GameUIManager.userData.currentLife > 0)
		{
			GameUIManager.userData.currentLife--;
			// A timer starts only if none is running, so losing another life does not restart a
			// countdown already in progress.
			if(GameUIManager.userData.currentLifeCountDown == 0 && GameUIManager.userData.currentLife < GameUIManager.GetMaxLife())
			{
				GameUIManager.userData.currentLifeCountDown = GameUIManager.GetTimePerLife();
			}
		}
		instance.UpdateLifeText();
	}

	IEnumerator CountdownUpdate()
	{
		// Waits frame by frame until user data exists.
		while (GameUIManager.userData == null) 
		{
			yield return null;
		}
		
		while(true)
		{
			if (GameUIManager.instance == null || GameUIManager.userData == null) 
			{
				yield return new WaitForSeconds(1f);
				UpdateLifeText();
				continue;
			}

			if(GameUIManager.userData.infinityLifeCountDown > 0)
			{
				GameUIManager.userData.infinityLifeCountDown -= 1;
				UpdateLifeText();
				yield return new WaitForSeconds(1f);
			}
			else if(GameUIManager.userData.currentLifeCountDown > 0)
			{
				GameUIManager.userData.currentLifeCountDown -= 1;
				if(GameUIManager.userData.currentLifeCountDown == 0)
				{
					AddLife(1);
				}
				else 
				{
					UpdateLifeText();
				}
				yield return new WaitForSeconds(1f);
			}
			else 
			{
				// With no timer running, a new one starts while lives are below the maximum;
				// otherwise the loop idles a frame.
				GameUIManager.userData.currentLifeCountDown = 0;
				if(GameUIManager.userData.currentLife < GameUIManager.GetMaxLife())
				{
					GameUIManager.userData.currentLifeCountDown = GameUIManager.GetTimePerLife();
				}
				yield return null; 
			}
			yield return null;
		}
	}
}
