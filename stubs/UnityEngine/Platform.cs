// Stand-in for Unity's platform services (the device, its settings store, Android, analytics): a folder on
// this machine holds the app's data and PlayerPrefs; URLs, quitting, the Android share and analytics events
// are printed through Debug.Log; a screenshot is a blank PNG placeholder (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static partial class Application
    {
        static string dataPath;
        // A 1x1 black PNG.
        static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC");

        /// <summary>The app's data folder (a setting): GAME_DATA_PATH, else LocalApplicationData/RhythmGame.
        /// The folder is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ??
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RhythmGame");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only; this setter lets a caller choose the
            // folder.
            set => dataPath = value;
        }

        /// <summary>
        /// These are fixed here, where Unity reads them from the player settings.
        /// </summary>
        public static string productName => "RhythmGame";
        public static string version => "1.0";
        /// <summary>
        /// This is a settable field here. In Unity it is a read-only property that reports the
        /// device's state.
        /// </summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Debug.Log("[Application.OpenURL] " + url);

        public static void Quit() => Debug.Log("[Application.Quit]");

        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), blankPng);
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = LandscapeLeft
    }

    public static class Screen
    {
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")";
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    /// <summary>Kept as key=value lines in persistentDataPath/playerprefs.txt; read on first use, written by
    /// Save. Engine.Reset drops the copy in memory, so a fresh scene reads the file again.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string prefsFile;

        static PlayerPrefs()
        {
            Engine.OnReset += () => prefs = null;
        }

        static Dictionary<string, string> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (prefs == null || prefsFile != file)
                {
                    prefs = new Dictionary<string, string>();
                    prefsFile = file;
                    if (File.Exists(file))
                        foreach (var line in File.ReadAllLines(file))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0)
                                prefs[line.Substring(0, eq)] = line.Substring(eq + 1);
                        }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Prefs.TryGetValue(key, out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Prefs.TryGetValue(key, out var s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void SetFloat(string key, float value) => Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>
        /// Set calls only change memory, and nothing reaches the file until Save. Unity also writes
        /// the prefs itself when the application quits.
        /// </summary>
        public static void Save()
        {
            var all = Prefs;
            File.WriteAllLines(prefsFile, all.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>Android's Java objects as GameHelper.Share uses them: an intent keeps its action, type and
    /// extras; startActivity prints the intent.</summary>
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal string action, type, value;
        internal readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();
        internal AndroidJavaObject wrapped;

        /// <summary>
        /// The constructor arguments are dropped here, where Unity passes them to the Java
        /// constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "setAction":
                    action = (string)args[0];
                    break;
                case "setType":
                    type = (string)args[0];
                    break;
                case "putExtra":
                    extras.Add(new KeyValuePair<string, object>((string)args[0], args[1]));
                    break;
            }
            return (T)(object)this;
        }

        public void Call(string methodName, params object[] args)
        {
            var intent = (AndroidJavaObject)args[0];
            string title = intent.wrapped != null ? " chooser \"" + intent.value + "\"" : "";
            if (intent.wrapped != null)
                intent = intent.wrapped;
            Debug.Log("[Android] " + methodName + title + " action=" + intent.action + " type=" + intent.type +
                string.Concat(intent.extras.Select(e => " " + e.Key + "=" + e.Value)));
        }

        public T GetStatic<T>(string fieldName)
        {
            // A string field gives back its own name, not the Java field's value.
            if (typeof(T) == typeof(string))
                return (T)(object)fieldName;
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = new AndroidJavaObject(className);
            if (methodName == "createChooser")
            {
                result.wrapped = (AndroidJavaObject)args[0];
                result.value = (string)args[1];
            }
            else
                result.value = Convert.ToString(args[0]);
            return (T)(object)result;
        }

        public override string ToString() => value ?? className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Returns nothing here, where Unity's CustomEvent returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Debug.Log("[Analytics] " + customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value)));
    }
}
