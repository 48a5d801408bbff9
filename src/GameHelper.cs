using UnityEngine;
using System;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class GameHelper : MonoBehaviour
{
    public static GameHelper instance;

    public string gameName;

    public string buildVersion = string.Empty;
    public string iOSAppId = string.Empty;
    public string androidAppId = string.Empty;
    public string winphoneAppId = string.Empty;
    public string iOSAppUrl = string.Empty;
    public string androidAppUrl = string.Empty;
    public string winphoneAppUrl = string.Empty;

    public string shareScreenshot = "screenshot.png";
    public string shareDescription = "Are you better than me at this game? Download now:\n";

	public Text clientVersionText;

    public string subjectDefault = "Hi Rhythmbeat!";
    public string email = "support@mail.example";
    public string emailCC = "team@mail.example";

    private string urlRate;
    private string androidRatingURI = "http://play.google.com/store/apps/details?id={0}";
    private string iOSRatingURI = "itms://itunes.apple.com/us/app/apple-store/{0}?mt=8";

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (string.IsNullOrEmpty(gameName))
        {
            gameName = Application.productName;
        }

        if (string.IsNullOrEmpty(buildVersion))
        {
            buildVersion = Application.version;
        }

#if UNITY_IOS
        urlRate = string.Format(iOSRatingURI, iOSAppId);
#else
        urlRate = string.Format(androidRatingURI, androidAppId);
#endif

        clientVersionText.text = "version: " + Application.version + " (build: " + buildVersion + ")";
    }

    public void Rate()
    {
        try
        {
            Application.OpenURL(urlRate);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Unable to open URL: " + ex.Message);
        }
    }

    public void Feedback()
    {
        string subject = escapeURL("Feedback from " + gameName);
        string body = escapeURL("Please enter your message here\n\n\n\n\n" +
            "!!! Please Do Not Modify This:\n" +
            "VERSION: " + Application.version + "\n" +
            "BUILD:" + buildVersion + "\n" +
            "MODEL: " + SystemInfo.deviceModel + "\n" +
            "OS: " + SystemInfo.operatingSystem + "\n");

        if (!string.IsNullOrEmpty(emailCC))
        {
            Application.OpenURL("mailto:" + email + "?cc=" + emailCC + "&subject=" + subject + "&body=" + body);
        }
        else
        {
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }
    }

    private string escapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void ShareScreenshot()
    {
        ShareScreenshot(gameName, string.Empty);
    }

    public void ShareScreenshot(string subject, string text = "")
    {
        var screenShotPath = Application.persistentDataPath + "/" + shareScreenshot;

        if (File.Exists(screenShotPath))
        {
            File.Delete(screenShotPath);
        }

        Application.CaptureScreenshot(shareScreenshot);

        if (string.IsNullOrEmpty(text))
        {
            text = shareDescription + androidAppUrl;
        }

        StartCoroutine(DelayedShare(subject, text, screenShotPath));
    }

    private IEnumerator DelayedShare(string subject, string text, string screenShotPath)
    {
        var elapsedTime = 0f;
        while (!File.Exists(screenShotPath) && elapsedTime < 3)
        {
            elapsedTime += 1;

            yield return new WaitForSeconds(1);
        }

        if (File.Exists(screenShotPath))
        {
            Share(subject, text, screenShotPath);
        }
        else
        {
            UILogView.LogError("CaptureScreenshot: TimeOut!!!");
        }
    }

    public void Share(string subject, string shareText, string imagePath)
    {
        try
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            if (!string.IsNullOrEmpty(subject))
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            }

            if (!string.IsNullOrEmpty(shareText))
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
            }

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject chooser = null;
            if (!string.IsNullOrEmpty(subject))
            {
                chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject + " - " + shareText);
                currentActivity.Call("startActivity", chooser);
            }
            else
            {
                currentActivity.Call("startActivity", intentObject);
            }
        }
        catch (Exception ex)
        {
            UILogView.LogError("Share: Exception: " + subject + "\n" + shareText + "\n" + ex.Message);
        }
    }
}
