using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prints every message; in debug mode the last one is also put in logText, which is left empty
/// outside debug mode. Works before any view exists.
/// </summary>
public class UILogView : MonoBehaviour
{
    static UILogView instance;

    public Text logText;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!UIManager.isDebugMode)
        {
            logText.text = string.Empty;
        }
    }

    public static void Log(object message, bool show = true)
    {
        Debug.Log(message);
        Show(message, show);
    }

    public static void LogError(object message, bool show = true)
    {
        Debug.LogError(message);
        Show(message, show);
    }

    static void Show(object message, bool show)
    {
        if (show && UIManager.isDebugMode && instance != null)
        {
            instance.logText.text = Convert.ToString(message);
        }
    }
}
