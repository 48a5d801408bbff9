/*
 * Displays one stage tile for a track and starts loading the stage when tapped. FillData stores
 * the stage and track and sets the text, lock icon and rank sprite from the unlock state. Click
 * checks lives, the rating prompt and the lock state, then runs Loading. Loading downloads audio
 * and midi when their URLs are remote, records failures in loadingStatus, and hands off to
 * LoadGamePlay or DoRollBack. imageLoad.fillAmount serves as both progress bar and busy flag: a
 * nonzero value blocks a second load, and DoRollBack returns it to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Stage view.
/// </summary>
public class StageView : MonoBehaviour
{
	/// <summary>
	/// The loading status.
	/// </summary>
	public AssetBundleStatus loadingStatus;

	/// <summary>
	/// The numb text.
	/// </summary>
	public Text numbText;

	/// <summary>
	/// The title text.
	/// </summary>
	public Text titleText;

	/// <summary>
	/// The is locked.
	/// </summary>
	public Text isLocked;

	/// <summary>
	/// The image.
	/// </summary>
	public Image image;

	/// <summary>
	/// The image Load.
	/// </summary>
	public Image imageLoad;

	/// <summary>
	/// The image rank.
	/// </summary>
	public Image imageRank;

	/// <summary>
	/// The list ranks.
	/// </summary>
	public List<Sprite> listRanks;

	/// <summary>
	/// The stage.
	/// </summary>
	public Stage stage;

	/// <summary>
	/// The track.
	/// </summary>
	public Track track;

	/// <summary>
	/// Fills the data.
	/// </summary>
	/// <param name="_stage">Stage.</param>
	/// <param name="_track">Track.</param>
	public bool FillData(Stage _stage = null, Track _track = null)
	{
		// Null arguments keep the stored values, so FillData() with no arguments redraws the tile.
		try
		{
			if(_stage != null)
			{
				stage = _stage;
			}
			if(_track != null)
			{
				track = _track;
			}
			// Nothing is drawn until both are set, yet the method still returns true.
			if(stage != null && track != null)
			{
				// Stage numbers up to the configured default are unlocked permanently.
				if(stage.numb <= GameUIManager.userData.gameConfig.unlockDefault)
				{
					stage.unlock = 1;
				}
				// A temporary unlock counts while its tick value lies in the future.
				bool isUnlock = stage.unlock == 1 || (stage.unlockTemp >= DateTime.Now.Ticks);

				titleText.text = track.name;
				// An empty track id marks a placeholder tile: a dark image with no number or rank,
				// always showing the lock glyph.
				if(string.IsNullOrEmpty(track.id))
				{
					image.color = new Color32(0, 0, 0, 255);
					numbText.gameObject.SetActive(false);
					isLocked.text = "\uE006";
					isLocked.color = new Color32(255, 255, 255, 255);
					isLocked.gameObject.SetActive(true);
					imageRank.gameObject.SetActive(false);
					// Click tests the same placeholder condition to offer a data reset.
					if(track.index == 9999 && stage.numb == 4)
					{
						titleText.text = "get more...";
					}
				}
				else
				{
					image.color = new Color32(255, 255, 255, 255);
					numbText.text = "" + stage.numb;
					numbText.gameObject.SetActive(isUnlock);
					isLocked.text = "\uE72E";
					isLocked.color = new Color32(0, 0, 0, 255);
					isLocked.gameObject.SetActive(!isUnlock);

					// rank indexes listRanks directly. An out-of-range rank throws, which the
					// catch below logs and reports as false.
					imageRank.sprite = listRanks[stage.rank];
					imageRank.gameObject.SetActive(isUnlock);
				}
			} 
		}
		catch (Exception e) 
		{
			UILogView.LogError("TrackView FillData: " + e.Message, false);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clicks this instance.
	/// </summary>
	public void Click()
	{
		if(!string.IsNullOrEmpty(track.id))
		{
			GameUIManager.curStageView = this;
			GameUIManager.curTrack = track;
			GameUIManager.curStage = stage;

			// Expired temporary unlocks, and those on permanently unlocked stages, are reset to
			// zero before the lock test below.
			if(GameUIManager.curStage.unlockTemp <= DateTime.Now.Ticks || GameUIManager.curStage.unlock == 1)
			{
				GameUIManager.curStage.unlockTemp = 0;
			}

			UILogView.Log("Stage Click: " + GameUIManager.curTrack.name +
				"\ntotalPlay: " + GameUIManager.curStage.totalPlay +
				"\ntotalTime: " + GameUIManager.curStage.totalTime +
				"\nunlock: " + GameUIManager.curStage.unlock +
				"\nunlockTemp: " + GameUIManager.curStage.unlockTemp);

			// With no lives left, the purchase popup opens instead of loading.
			if(GameUIManager.userData.currentLife <= 0)
			{
				AnalyticsHelper.instance.ShowAd("GetLifes Show");
				GameUIManager.instance.popupIAP.Show();
				return;
			}

			if(GameUIManager.curStage.unlock == 1 || GameUIManager.curStage.unlockTemp > DateTime.Now.Ticks)
			{
				// The prompt replaces loading on every Nth play. With N of 5 and totalPlay of 4,
				// (4 + 1) % 5 is 0, so this click shows the prompt.
				if(!GameUIManager.userData.isRated && (GameUIManager.curStage.totalPlay + 1) % GameUIManager.GetMaxDieCountToRate() == 0)
				{
					GameUIManager.MesBox.Show("Love it...!?", "Rate, write your review and don't forget give it 5 star!", "Thank you!", false, () => {
						GameHelper.instance.Rate();
						GameUIManager.userData.isRated = true;
					});
					return;
				}

				// A nonzero fill means a load or rollback is still running, so a second tap is
				// ignored.
				if(GameUIManager.curStageView.imageLoad.fillAmount != 0)
				{
					return;
				}
				
				// Checking means no failure so far; the loaders replace it with the failing
				// status.
				loadingStatus = AssetBundleStatus.Checking;
				GameUIManager.Toast.ShowLoading();
				
				MapRegenaration.instance.ClearAll();
				StartCoroutine(Loading());
			}
			else 
			{
				// A locked stage with index 1 or more offers the unlock message box.
				if(GameUIManager.curStage.index - 1 >= 0)
				{
					AnalyticsHelper.instance.ShowAd("Unlock Show");
					GameUIManager.MesBox.Unlock();
				}
			}
		}
		else
		{
			if(string.IsNullOrEmpty(track.id) && track.index == 9999 && stage.numb == 4)
			{
				bool isConnect = false;
				ConnectionHelper.Check(result => {
					isConnect = result;
				});

				if(isConnect)
				{
					GameUIManager.instance.ResetGameData();
				}
				else 
				{
					GameUIManager.Toast.ShowError("Oops...!\n" + ConnectionHelper.instance.noInternetNotice);
				}
			}
		}
	}

	/// <summary>
	/// Loading this instance.
	/// </summary>
	IEnumerator Loading()
	{
		GameUIManager.curStageView = this;
		GameUIManager.curTrack = track;
		GameUIManager.curStage = stage;

		// Progress targets are fractions of startFillAmount: a 10 percent ramp, downloads up to 80
		// and 90, then 90, 95 and 100 in LoadGamePlay.
		float maxFillAmount = MapRegenaration.startFillAmount;
		GameUIManager.instance.status.text = "Processing... please wait!"; 
		// Fill grows by 0.01 per frame, so with startFillAmount 1 this takes about 10 frames.
		while(GameUIManager.curStageView.imageLoad.fillAmount < maxFillAmount * 0.1f)
		{
			GameUIManager.curStageView.imageLoad.fillAmount += 0.01f;
			GameUIManager.instance.OnAssetDownloadProgress(GameUIManager.curStageView.imageLoad.fillAmount, GameUIManager.curStageView.imageLoad.fillAmount, maxFillAmount * 0.1f);
			yield return null;
		}

		//Load music
		if(!string.IsNullOrEmpty(GameUIManager.curTrack.urlAudio) && GameUIManager.curTrack.urlAudio.Contains("http"))
		{
			// Only URLs containing http are downloaded. The clip is cached in allMusics under the
			// track's source key, and an existing entry is kept.
			yield return GameUIManager.instance.GetContent<AudioClip>(
				GameUIManager.curTrack, 
				(content, status) => 
			{
				if(content != null && status == (int)AssetBundleStatus.Succeeded)
				{
					if(!UIManager.instance.allMusics.ContainsKey(GameUIManager.curTrack.source))
					{
						UIManager.instance.allMusics.Add(GameUIManager.curTrack.source, content as AudioClip);
					}
				}
				else 
				{
					loadingStatus = (AssetBundleStatus)status;
				}
			},
			true,
			GameUIManager.curStageView.imageLoad.fillAmount, 
			maxFillAmount * 0.8f);
		}

		//Load midi
		if(loadingStatus == AssetBundleStatus.Checking && !string.IsNullOrEmpty(GameUIManager.curTrack.urlMidi) && GameUIManager.curTrack.urlMidi.Contains("http"))
		{
			// Skipped if the audio step failed; the midi bytes are cached under the track's note
			// key.
			yield return GameUIManager.instance.GetContent<byte[]>(
				GameUIManager.curTrack,
				(asset, status) => {
				if(asset != null && status == (int)AssetBundleStatus.Succeeded)
				{
					if(!UIManager.instance.allMidis.ContainsKey(GameUIManager.curTrack.note))
					{
						UIManager.instance.allMidis.Add(GameUIManager.curTrack.note, asset as byte[]);
					}
				}
				else 
				{
					loadingStatus = (AssetBundleStatus)status;
				}
			},
			true,
			GameUIManager.curStageView.imageLoad.fillAmount, 
			maxFillAmount * 0.9f);
		}

		// Any failing status from the downloads goes straight to rollback with that status.
		if(loadingStatus == AssetBundleStatus.Checking)
		{
			yield return LoadGamePlay(maxFillAmount);
		}
		else 
		{
			yield return DoRollBack((int)loadingStatus);
		}
	}

	/// <summary>
	/// Loads the game play.
	/// </summary>
	IEnumerator LoadGamePlay(float maxFillAmount)
	{
		while(GameUIManager.curStageView.imageLoad.fillAmount < maxFillAmount * 0.9f)
		{
			yield return null;
			GameUIManager.curStageView.imageLoad.fillAmount += 0.01f;
			GameUIManager.instance.OnAssetDownloadProgress(GameUIManager.curStageView.imageLoad.fillAmount, GameUIManager.curStageView.imageLoad.fillAmount, maxFillAmount * 0.9f);
		}

		//Load music
		yield return UIManager.instance.DoPlayMusic(GameUIManager.curTrack.source, 0, false, 0.1f, false, false, (bool isLoaded) => {
			if(!isLoaded)
			{
				loadingStatus = AssetBundleStatus.AssetNull;
			}
		});

		while(GameUIManager.curStageView.imageLoad.fillAmount < maxFillAmount * 0.95f)
		{
			yield return null;
			GameUIManager.instance.OnAssetDownloadProgress(GameUIManager.curStageView.imageLoad.fillAmount, GameUIManager.curStageView.imageLoad.fillAmount, maxFillAmount * 0.95f);

			GameUIManager.curStageView.imageLoad.fillAmount += 0.01f;
		}

		//Load midi
		if(loadingStatus == AssetBundleStatus.Checking)
		{
			yield return UIManager.instance.DoLoadMidi(GameUIManager.curTrack.note, (bool isLoaded) => {
				if(!isLoaded)
				{
					loadingStatus = AssetBundleStatus.AssetNull;
				}
			});
		}
		while(GameUIManager.curStageView.imageLoad.fillAmount < maxFillAmount * 1)
		{
			GameUIManager.curStageView.imageLoad.fillAmount += 0.01f;
			GameUIManager.instance.OnAssetDownloadProgress(GameUIManager.curStageView.imageLoad.fillAmount, GameUIManager.curStageView.imageLoad.fillAmount, maxFillAmount * 1f);
			yield return null;
		}

		// On success the music fades out, game play opens, and the map is built from the track's
		// note.
		if(loadingStatus == AssetBundleStatus.Checking)
		{
			yield return UIManager.instance.DoMusicFadeOut(0.1f);
			GameUIManager.instance.status.text = "Have a relaxing time!";
			if(GameUIManager.instance.popupGameOver != null)
			{
				GameUIManager.instance.popupGameOver.rebornCount = 0;
			}
			GameUIManager.instance.GoToGamePlay();
			MapRegenaration.instance.Regenarate(GameUIManager.curTrack.note);
		}
		else 
		{
			// 999 matches no named case, so the message reports an unknown error #999.
			yield return DoRollBack(999);
		}
	}

	/// <summary>
	/// Dos the roll back.
	/// </summary>
	/// <returns>The roll back.</returns>
	IEnumerator DoRollBack(int status)
	{
		StopCoroutine(Loading());
		// Drains the fill by 0.01 per frame.
		while(GameUIManager.curStageView.imageLoad.fillAmount > 0)
		{
			yield return null;
			GameUIManager.curStageView.imageLoad.fillAmount -= 0.01f;
		}
		GameUIManager.instance.status.text = string.Empty;
		// The loop can stop slightly below zero; setting exactly 0 reopens the fillAmount guard in
		// Click.
		GameUIManager.curStageView.imageLoad.fillAmount = 0;
		GameUIManager.instance.gameContent.SetActive(false);
		GameUIManager.instance.touchPanel.SetActive(false);
		GameUIManager.Toast.Hide(true);

		string stringError = "Unable to load game...\n";
		// Only NotInternet, TimeOut and NotFound have their own messages; other statuses get
		// generic text with the number.
		switch((AssetBundleStatus)status)
		{
			case AssetBundleStatus.NotInternet:
				stringError += ConnectionHelper.instance.noInternetNotice;
				break;
			case AssetBundleStatus.TimeOut:
				stringError += "Connection time out, try again!";
				break;
			case AssetBundleStatus.NotFound:
				stringError += "Error 404 Not Found!";
				break;
			default:
				stringError += "Unknow error, try again! ERROR #" + status;
				break;
		}

		GameUIManager.Toast.ShowError(stringError);
	}
}
