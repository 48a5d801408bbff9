using System;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using LitJson;
using UnityEngine;

/// <summary>
/// Defaults used until a config is read from the database. JsonUtility overwrites only the fields
/// present in the JSON.
/// </summary>
[System.Serializable]
public class GameConfig
{
    public string lastCheck;            
    public string contentUpdateTime;    
    public int checkPerHour;            //Số lần check FirebaseHelper theo giờ
    public int countDieToRate;       //Số lần chết để hiện Rate game.
    public int countDieToShowAds;  //Số lần replay để ads hiện câu nâng cấp.
    public int countRebornToShowAds;       //Số lần replay để ads hiện câu nâng cấp.
    public int pointSaveDafault;            //Check điểm save,vì save theo % fix cứng pos player chứ không fix giây đc.
    public int[] pointSave;                 //Số điểm save trên track.
    /// <summary>
    /// pointStar lines up index for index with pointSave. For example, a track with 2 save points
    /// gives a factor of 70/2=35, so pointStar becomes [35,70].
    /// </summary>
    public int[] pointStar;             //Điểm để đạt 1* 2* 3* trên stage, ứng với pointSave. Nếu số pointSave<3 thì ta tính hệ số nhân* trên pointsStar tương ứng.
                                        //Ví Track có 2 pointSave thi hệ số[1]=70/2=35 => pointStar=[35,70].
    public PointBonus[] pointBonus;     //Điểm thương,setup điểm thưởng ban đầu là 1 lần trên hàng.
    public int lifeMax;                          //Số life của người chơi
    public int lifeBySeconds;                    //Số giấy tính bằng seconds
    public int lifeEachWatchAds;                 //Số life phục hồi trên ads
    public int lifeEachPurchase;                 //Số life phục hồi bằng iap
    public int lifeInfinityInHour;           //Số tiếng sử dụng life vô tận
    public int starToUnlockNewStage; //Số sao để bật stage mới
    public int unlockDefault;             //Số lượng track default
    public bool showRemoveAdsButton;
    public int mapOffsetAppear;

    public GameConfig()
    {
        // new DateTime() is the minimum date, so a config that was never checked reads as older
        // than any real time.
        lastCheck = new System.DateTime().ToString();
        contentUpdateTime = new System.DateTime().ToString();
        checkPerHour = 12;
        countDieToRate = 20;
        countDieToShowAds = 5;
        countRebornToShowAds = 5;
        pointSaveDafault = 40;//fix cứng lên xuống.

        pointSave = new int[] { 0, 40, 70};
        pointStar = new int[] { 40, 70, 100};

        pointBonus = new PointBonus[] { new PointBonus() };
        lifeMax=15;
        lifeBySeconds = 120;
        lifeEachWatchAds = 15;
        lifeEachPurchase = 50;
        lifeInfinityInHour = 24;
        starToUnlockNewStage = 2;
        unlockDefault = 1;
        mapOffsetAppear = 20;
    }


}

[System.Serializable]
public class PointBonus
{
    public int type=3;//0=speed,1=pixel,2=doubleTap,3=tapTonote,4=collectObject,5=die);
    public int score=1;// Số điểm được thưởng mỗi lần bonus
    public float range = 0.35f;// khoản cách hít sensor bắt.
}

[System.Serializable]
public class UserData : PlayerBase
{
    public int currentLife;
    public int currentLifeCountDown;
    public long infinityLifeCountDown;
    public int lastPlayStage;
    public bool isRated;
    public bool isSigned;
    public int[] stageUnlock;
    public GameConfig gameConfig;
    public List<Track> tracks;
    /// <summary>
    /// The player starts with full life, lifeMax from the default config (15).
    /// </summary>
    public UserData()
    {
        gameConfig = new GameConfig();
        currentLife = gameConfig.lifeMax;
        stages = new List<Stage>();
        tracks = new List<Track>();
    }
}

[System.Serializable]
public class PlayerBase
{
    public string id;
    public bool removedAds;
    public string updateTime = new System.DateTime().ToString();
    public List<Stage> stages =new List<Stage>();
}

[System.Serializable]
public class Stage
{
    public int index;
    public int numb;
    public string id;
    public int perfect;
    public int process;
    public int rank;
    public long totalPlay;
    public float totalTime;
    public int unlock;
    public long unlockTemp;
}
[System.Serializable]
public class GameContentData
{
    public List<Track> data;
}
[System.Serializable]
public class Track
{
    /// <summary>
    /// Defaults describe a placeholder entry: index 9999 sorts after real tracks by index, and the
    /// name reads "coming soon...".
    /// </summary>
    public int index = 9999;
    public string id= string.Empty;
    public string name = "coming soon...";
    public string artist;
    public bool isPublished=true;
    public string source;
    public string note;
    public string sourceUrl;
    public string urlAudio;
    public string urlMidi;
    public string updateTime = DateTime.Now.ToString();
}

public class FirebaseHelper : MonoBehaviour
{
    public string url;
    public static string databaseUrl;
    public bool initializeAtStart;
    public string gameConfig = "config";
    public string gameContent = "contents";
    public string gameUsers = "users";
    /// <summary>
    /// Only the database reads below use this wait limit, in seconds.
    /// </summary>
    public float timeOut = 10;//google play service is disable,timeOut = not work.
    public delegate void GetConfigDelegate(GameConfig result);
    public delegate void GetContentDelegate(List<Track> result);
    public delegate void GetUserDelegate(UserData result);
    public static event GetConfigDelegate OnGetConfigDone;
    public static event GetContentDelegate OnGetContentDone;
    public static event GetUserDelegate OnGetUserDone;

    public static FirebaseHelper instance { get; set; }
    private static FirebaseApp firebaseApp { get; set; }
    private static FirebaseAuth firebaseAuth { get; set; }
    private static FirebaseUser firebaseUser { get; set; }
    public static FirebaseStatus status { get; set; }

    void Awake()
    {
        databaseUrl = url;
        try
        {
            instance = this;
        }
        catch (Exception e)
        {
            UILogView.Log("FirebaseHelper: " + e.Message);
        }
    }

    // Use this for initialization
    void Start()
    {
        try
        {
            if (initializeAtStart)
                StartInitialize();
        }
        catch (Exception e)
        {
            UILogView.Log("FirebaseHelper: " + e.Message);
        }
    }

    /// <summary>
    /// Sets status to Conecting. If dependencies are missing it tries to fix them, and on success
    /// initialises from the task continuation, which may run off the main thread.
    /// </summary>
    public static void StartInitialize()
    {
        try
        {
            status = FirebaseStatus.Conecting;
            UILogView.Log("Firebase: Initialize " + status);
            DependencyStatus dependencystatus;
            dependencystatus = Firebase.FirebaseApp.CheckDependencies();

            if (dependencystatus != DependencyStatus.Available)
            {
                Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencystatus = Firebase.FirebaseApp.CheckDependencies();
                    if (dependencystatus == DependencyStatus.Available)
                        Initialize();
                    else
                    {
                        // The dependency status is stored directly in status, so it can end up
                        // holding a value other than the connection states.
                        status = (FirebaseStatus)dependencystatus;
                        GameUIManager.Toast.ShowWaring("Google Play services are needed for the game works correctly.");
                        UILogView.LogError("Firebase: Initialize " + dependencystatus);
                    }
                });
            }
            else
                Initialize();
        }
        catch (Exception e)
        {
            UILogView.Log("FirebaseHelper: " + e.Message);
        }
    }

    static void Initialize()
    {
        status = FirebaseStatus.Initializing;
        // Set a flag here indiciating that Firebase is ready to use by your
        // application.
        firebaseApp = Firebase.FirebaseApp.DefaultInstance;
        // The configured URL is applied first, then replaced below by the URL from the app options
        // when that one is set.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(firebaseApp, databaseUrl);

        // NOTE: You'll need to configure your app's Database URL in the Unity
        // Editor.  You can do so by selecting Edit > Project Settings > External
        // Dependency Manager, select 'Firebase Unity SDK', and expand 'Show
        // advanced dependencies'.  Depending on which Firebase features you're
        // using, you'll see 'database' under 'advanced dependencies'. If you don't,
        // make sure you've specified at least one Firebase feature that requires
        // 'database' (like Realtime Database), then click 'Apply'.  'database'
        // should then appear under 'advanced dependencies'.  Click 'Download
        // libraries'.  Once the libraries are finished being retrieved, a dialog
        // box will pop up with a further option of 'loading them into your Unity
        // project'.  Click 'Ok in this dialog box.  Your Database URL should
        // appear.

        // If you didn't set up your project using the External Dependency Manager,
        // open the plist.xml file in Assets > Plugins > Firebase and update the
        // DATABASE_URL field (and the URL sub-field of REVERSED_CLIENT_ID) with 
        // your URL, using this format:
        //     https://yourfirebaseapp.firebaseio.com/
        // Note that the plist.xml file will only be present if the Firebase
        // Analytics package was installed.

        //In case that firebase is registered as database,we sync data
        if (firebaseApp.Options.DatabaseUrl != null)
            FirebaseEditorExtensions.SetEditorDatabaseUrl(firebaseApp, firebaseApp.Options.DatabaseUrl);

        status = FirebaseStatus.Initialized;
        UILogView.Log("Firebase: Initialize " + status);
    }

    /// <summary>
    /// Does nothing and never calls result unless status is Initialized.
    /// </summary>
    public static IEnumerator GetGameConfig(Action<GameConfig,FirebaseStatus> result)
    {
        if (status == FirebaseStatus.Initialized)
        {
            bool isProcess = true;
            // The continuation can run on a worker thread, so result may be called off the Unity
            // main thread; isProcess is the only signal back to this coroutine.
            FirebaseDatabase.DefaultInstance.GetReference(instance.gameConfig).GetValueAsync().ContinueWith(task =>
            {
                if (task.IsCompleted)
                {
                    try
                    {
                        UILogView.Log("GetGameConfig: IsCompleted" + "\n" + task.Result.Key + "\n" + task.Result.GetRawJsonValue());
                        GameConfig data = JsonUtility.FromJson<GameConfig>(task.Result.GetRawJsonValue());
                        result(data, FirebaseStatus.IsCompleted);
                    }
                    catch (Exception e)
                    {
                        result(null, FirebaseStatus.IsFaulted);
                        UILogView.LogError("GetGameConfig: Exception " + e.Message,true);
                    }
                }
                else
                {
                    result(null, FirebaseStatus.IsFaulted);
                    if (task.IsFaulted && task.Exception != null)
                        UILogView.LogError("GetGameConfig: IsFaulted " + task.Exception.Message);
                    else
                        UILogView.LogError("GetGameConfig: IsCanceled");
                }

                isProcess = false;
            });

            float elapsedTime = 0;
            // Waits up to timeOut seconds of frame time. If the task finishes after that, result
            // is called twice: first with TimeOut, then with the task's outcome.
            while (elapsedTime < instance.timeOut && isProcess)
            {
                Debug.LogWarning("TimeOut: " + elapsedTime.ToString("0.0"));
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            if (isProcess)
            {
                result(null, FirebaseStatus.TimeOut);
                UILogView.LogError("GetGameConfig: TimeOut " + elapsedTime.ToString("0.0"));
            }
        }
    }

    public static IEnumerator GetGameContent(Action<List<Track>, FirebaseStatus> result)
    {
        if (status == FirebaseStatus.Initialized)
        {
            bool isProcess = true;
            FirebaseDatabase.DefaultInstance.GetReference(instance.gameContent).GetValueAsync().ContinueWith(task =>
            {
                List<Track> data = new List<Track>();
                // An empty node counts as a fault. Children that fail to parse are logged and
                // skipped, so the list can be shorter than ChildrenCount.
                if (task.IsCompletedSuccessfully && task.Result.ChildrenCount > 0)
                {
                    UILogView.Log("GetGameContent: IsCompleted" +"\n"+task.Result.Key+"\n"+ task.Result.GetRawJsonValue());
                    foreach (DataSnapshot childSnapshot in task.Result.Children)
                    {
                        var t = childSnapshot.GetRawJsonValue();
                        Debug.Log(t);
                        try
                        {
                            Track track = JsonUtility.FromJson<Track>(t);
                            data.Add(track);
                        }
                        catch (Exception e)
                        {
                            UILogView.LogError("JsonUtility.FromJson<Track>: " + e.Message);
                        }
                    }
                    result(data, FirebaseStatus.IsCompleted);
                }
                else
                {
                    result(null, FirebaseStatus.IsFaulted);
                    if (task.IsFaulted && task.Exception != null)
                        UILogView.LogError("GetGameContent: IsFaulted " + task.Exception.Message);
                    else
                        UILogView.LogError("GetGameContent: IsCanceled");
                }

                isProcess = false;
            });

            float elapsedTime = 0;
            while (elapsedTime < instance.timeOut && isProcess)
            {
                Debug.LogWarning("TimeOut: " + elapsedTime.ToString("0.0"));
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // As with the config read, a late reply still calls result after the TimeOut report.
            if (isProcess)
            {
                result(null, FirebaseStatus.TimeOut);
                UILogView.LogError("GetGameContent: TimeOut " + elapsedTime.ToString("0.0"));
            }
        }
    }
}
