using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's hub: the player's data and the rules read from its config, the track being played,
/// the screens of the game and the handlers of their buttons.
/// </summary>
public class GameUIManager : MonoBehaviour
{
    public static GameUIManager instance;
    public static UserData userData;
    public static Track curTrack;
    public static Stage curStage;
    public static StageView curStageView;
    public static int newTrackUnlock;
    public static UIToast Toast;
    public static PopupMesBox MesBox;

    public Text status;
    public UIAnimation lifeCanvas;
    public UIAnimation stagesCanvas;
    public UIAnimation pauseMenu;
    public GameObject gameContent;
    public GameObject touchPanel;
    public PopupGameOver popupGameOver;
    public PopupIAP popupIAP;
    public UIToast toast;
    public PopupMesBox mesBox;

    bool isShowProgress = true;

    void Awake()
    {
        // Statics outlive a scene: a new one starts with no player data (Start loads it) and no
        // track picked.
        instance = this;
        userData = null;
        curTrack = null;
        curStage = null;
        curStageView = null;
        newTrackUnlock = 0;
        Toast = toast;
        MesBox = mesBox;
    }

    void Start()
    {
        userData = StorageHelper.LoadData<UserData>("userData") as UserData ?? new UserData();
        AssetBundlesHelper.OnAssetDownloadProgress += OnAssetDownloadProgress;
        StartCoroutine(DoLoadGameData());
    }

    void OnDestroy()
    {
        AssetBundlesHelper.OnAssetDownloadProgress -= OnAssetDownloadProgress;
    }

    /// <summary>
    /// Reads config and contents from the database (the saved ones stay when it gives nothing),
    /// keeps one stage per track in index order, saves and redraws the cards.
    /// </summary>
    IEnumerator DoLoadGameData()
    {
        float elapsedTime = 0;
        while ((FirebaseHelper.status == FirebaseStatus.Conecting || FirebaseHelper.status == FirebaseStatus.Initializing)
            && elapsedTime < FirebaseHelper.instance.timeOut)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // The callbacks may run on a worker thread: they only keep the results.
        GameConfig config = null;
        List<Track> tracks = null;
        yield return FirebaseHelper.GetGameConfig((data, result) =>
        {
            if (result == FirebaseStatus.IsCompleted)
            {
                config = data;
            }
        });
        yield return FirebaseHelper.GetGameContent((data, result) =>
        {
            if (result == FirebaseStatus.IsCompleted)
            {
                tracks = data;
            }
        });

        if (config != null)
        {
            userData.gameConfig = config;
        }
        if (tracks != null)
        {
            userData.tracks = tracks.OrderBy(x => x.index).ToList();
        }

        // A stage keeps its record by track id; index and numb follow the track's place.
        List<Stage> stages = new List<Stage>();
        for (int i = 0; i < userData.tracks.Count; i++)
        {
            Track track = userData.tracks[i];
            Stage stage = userData.stages.FirstOrDefault(x => x.id == track.id) ?? new Stage { id = track.id };
            stage.index = i;
            stage.numb = i + 1;
            stages.Add(stage);
        }
        userData.stages = stages;

        StorageHelper.SaveData<UserData>("userData", userData);
        StageListView.instance.FillData(true);
        LifeCountdownHelper.instance.UpdateLifeText();
    }

    public static void SaveUserData(int perfect, int rank, int process)
    {
        curStage.perfect = Mathf.Max(curStage.perfect, perfect);
        curStage.rank = Mathf.Max(curStage.rank, rank);
        curStage.process = Mathf.Max(curStage.process, process);
        userData.lastPlayStage = curStage.index;
        StorageHelper.SaveData<UserData>("userData", userData);
    }

    /// <summary>
    /// Unlocks the stage when it is one of the default ones or the stage before it has enough stars.
    /// </summary>
    public static Stage CheckTrackUnlock(Stage stage)
    {
        if (stage.numb <= userData.gameConfig.unlockDefault)
        {
            stage.unlock = 1;
        }
        else if (stage.index > 0 && userData.stages[stage.index - 1].rank >= GetRankToUnlockNewStage())
        {
            stage.unlock = 1;
        }
        return stage;
    }

    /// <summary>
    /// The highest save point reached at percent (0..100) of the song, as a fraction (0..1); isNew
    /// when it is past the player's current one.
    /// </summary>
    public static float GetSavePointByProcess(float percent, out bool isNew)
    {
        float savePoint = 0;
        foreach (int point in userData.gameConfig.pointSave)
        {
            if (percent >= point && point / 100f > savePoint)
            {
                savePoint = point / 100f;
            }
        }
        isNew = savePoint > MapRegenaration.instance.player.savePoint;
        return savePoint;
    }

    public static int GetBonusByRange(float dis)
    {
        return dis <= userData.gameConfig.pointBonus[0].range ? 1 : 0;
    }

    public static int GetStarByProcess(float process)
    {
        return userData.gameConfig.pointStar.Count(x => process >= x);
    }

    public static int GetMinSavePoint()
    {
        return userData.gameConfig.pointSave.Where(x => x > 0).Min();
    }

    public static int GetMaxSavePoint()
    {
        return userData.gameConfig.pointSave.Max();
    }

    public static int GetMaxDieCountToRate()
    {
        return userData.gameConfig.countDieToRate;
    }

    public static int GetMaxDieCountToShowAds()
    {
        return userData.gameConfig.countDieToShowAds;
    }

    public static int GetMaxRebornCountToShowAds()
    {
        return userData.gameConfig.countRebornToShowAds;
    }

    public static int GetRankToUnlockNewStage()
    {
        return userData.gameConfig.starToUnlockNewStage;
    }

    public static int GetBonusLifeEachAds()
    {
        return userData.gameConfig.lifeEachWatchAds;
    }

    public static int GetMaxLife()
    {
        return userData.gameConfig.lifeMax;
    }

    public static int GetTimePerLife()
    {
        return userData.gameConfig.lifeBySeconds;
    }

    public static int GetHoursInfinityLife()
    {
        return userData.gameConfig.lifeInfinityInHour;
    }

    public static int GetMapOffsetAppear()
    {
        return userData.gameConfig.mapOffsetAppear;
    }

    /// <summary>
    /// The file a track's content is kept under in persistentDataPath: source for audio, note for
    /// the MIDI bytes.
    /// </summary>
    public static string GetAssetName<T>(Track track)
    {
        return typeof(T) == typeof(AudioClip) ? track.source : track.note;
    }

    public IEnumerator GetContent<T>(Track track, Action<object, int> result, bool showProgress = true, float startProcess = 0, float endProcess = 1)
    {
        string url = typeof(T) == typeof(AudioClip) ? track.urlAudio : track.urlMidi;
        // A cached file is only read back: no download to show, and the card's bar must stay
        // empty (a card with a filled bar refuses the click).
        isShowProgress = showProgress && !AssetBundlesHelper.instance.IsCached(GetAssetName<T>(track));
        yield return AssetBundlesHelper.instance.DoGetContent<T>(url, GetAssetName<T>(track), result, startProcess, endProcess);
        isShowProgress = true;
    }

    /// <summary>
    /// process (0..1) is placed in the band from startProcess to endProcess of the card's bar.
    /// </summary>
    public void OnAssetDownloadProgress(float process, float startProcess, float endProcess)
    {
        if (isShowProgress && curStageView != null)
        {
            curStageView.imageLoad.fillAmount = Mathf.Lerp(startProcess, endProcess, process);
            status.text = "Loading " + (int)(curStageView.imageLoad.fillAmount * 100) + "%";
        }
    }

    public void GoToGamePlay()
    {
        gameContent.SetActive(true);
        touchPanel.SetActive(true);
        lifeCanvas.Hide();
    }

    public void GameResume()
    {
        pauseMenu.Hide();
        lifeCanvas.Hide();
        if (MapRegenaration.instance.player.isPause)
        {
            MapRegenaration.instance.player.Resume();
        }
    }

    public void Pause()
    {
        MapRegenaration.instance.player.Pause();
        pauseMenu.Show();
    }

    /// <summary>
    /// Reads config and contents again and redraws the cards; wipeRecord first forgets every
    /// stage's record.
    /// </summary>
    public void ResetGameData(bool wipeRecord = false)
    {
        if (wipeRecord)
        {
            userData.stages.Clear();
            userData.lastPlayStage = 0;
            StorageHelper.SaveData<UserData>("userData", userData);
            Toast.ShowNotice("Your record is deleted!");
        }
        StartCoroutine(DoLoadGameData());
    }

    /// <summary>
    /// Game over: continue from the last checkpoint.
    /// </summary>
    public void Reborn()
    {
        popupGameOver.anim.Hide();
        MapRegenaration.instance.player.EnableTouch(false);
    }

    public void Restart()
    {
        popupGameOver.anim.Hide();
        MapRegenaration.instance.player.EnableTouch(true);
    }

    /// <summary>
    /// Game over: back to the track list.
    /// </summary>
    public void Back()
    {
        popupGameOver.anim.Hide();
        popupGameOver.ResetDieCount();
        popupGameOver.ResetRebornCount();
        gameContent.SetActive(false);
        touchPanel.SetActive(false);
        stagesCanvas.Show();
        lifeCanvas.Show();
        StageListView.instance.FillData(false);
    }

    /// <summary>
    /// Game over: back to the list and pick the next track's card.
    /// </summary>
    public void Next()
    {
        int next = curStage.index + 1;
        Back();
        if (next < userData.stages.Count)
        {
            StageListView.instance.uiListView.GoToScreen(next);
            StageListView.instance.uiListView.GetCurrentView<StageView>().Click();
        }
    }

    public void Share()
    {
        GameHelper.instance.ShareScreenshot();
    }

    /// <summary>
    /// Reward of the "watch a video" for lives.
    /// </summary>
    public void GetLifesByAds()
    {
        LifeCountdownHelper.AddLife(GetBonusLifeEachAds());
        popupIAP.anim.Hide();
        MesBox.anim.Hide();
    }

    /// <summary>
    /// Reward of the "watch a video" on a locked track: it is open for an hour.
    /// </summary>
    public void UnlockByAds()
    {
        curStage.unlockTemp = DateTime.Now.AddHours(1).Ticks;
        StorageHelper.SaveData<UserData>("userData", userData);
        curStageView.FillData();
        MesBox.anim.Hide();
    }
}
