/*
 * Runs a scene-wide UI controller, reached through a static instance, that holds registries of UI
 * animations, caches of sounds, music and MIDI data, and toggles whose states persist in
 * PlayerPrefs. Awake prepares the UI container, starts the screen-size and orientation coroutines
 * and creates the dictionaries before publishing the instance, which Start and the static helpers
 * then depend on. Music plays through coroutines that fade out the current clip, load the next
 * from cache, Resources or a cached asset bundle, fade it in and restart a mute-polling loop.
 * FixedUpdate raises OnSizeChanged whenever the container's rect moves or resizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

[DisallowMultipleComponent]
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set at the end of Awake; static helpers such as SoundCheck, MusicPlay and DebugCheck read
    /// through it, so they only work once Awake has run.
    /// </summary>
    public static UIManager instance;

    public delegate void ScreenSizeChangedDelegate();
    /// <summary>
    /// Raised from FixedUpdate after uiScreenRect has been refreshed, so handlers already see the
    /// new size and position.
    /// </summary>
    public event ScreenSizeChangedDelegate OnSizeChanged;

    public static Vector2 startAnchoredPosition2D = Vector2.zero;
    /// <summary>
    /// World-to-UI scale computed in Start as half the container height divided by the main
    /// camera's orthographic size; a 1920-high container with size 5 gives 192.
    /// </summary>
    public static float pixelsPerUnit = 1f;

    /// <summary>
    /// Pause state shared by all callers; currentGameTimeScale keeps the time scale to restore on
    /// resume, so a game running at 0.5 resumes at 0.5 rather than 1.
    /// </summary>
    public static bool gamePaused = false;
    public static float currentGameTimeScale = 1f;
    public static float transitionTimeForTimeScaleChange = 0.25f;

    public Dictionary<string, AudioClip> allSounds;
    public Dictionary<string, AudioClip> allMusics;
    public Dictionary<string, byte[]> allMidis;
    public string defaultSoundName;
    public Toggle soundToggle;
    public AudioSource musicAudioSource;
    /// <summary>
    /// Cap on cached music clips; when a play pushes the count above it, one clip other than the
    /// default and the one just played is evicted.
    /// </summary>
    public int maxMusics = 3;
    public string defaultMusicName;
    public Toggle musicToggle;
    public Slider musicVolume;
    public GameObject fpsCounter;
    public Toggle autoPlayToggle;
    public Toggle debugToggle;
    public GameObject debugGroup;
    public static bool isDebugMode;
    /// <summary>
    /// Static, so the loop in GetScreenSize runs once per session and a later UIManager instance
    /// skips straight to enabling the UI camera.
    /// </summary>
    public static bool firstPass = true;
    public bool playMusicAtStart = true;
    /// <summary>
    /// Counts taps toward revealing the debug toggles in ShowDebugMode; DebugCheck and
    /// ResetShowDebugModeCount clear it.
    /// </summary>
    private int showDebugModeCount;
    public Toggle cameraFXToggle;
    public BloomOptimized bloomOptimized;
    public BloomAndFlares bloomAndFlares;

    public static Camera uiCamera = null;

    /// <summary>
    /// Snapshot of the UI container's rect, rebuilt by UpdateUIScreenRect and compared in
    /// FixedUpdate to detect changes.
    /// </summary>
    [Serializable]
    public class UIScreenRect
    {
        public Vector2 size = Vector2.zero;
        public Vector2 position = Vector2.zero;
    }
    public static UIScreenRect uiScreenRect;

    public enum Orientation { Landscape, Portrait, Unknown }
    /// <summary>
    /// Stays Unknown until GetOrientation resolves it from Screen.orientation.
    /// </summary>
    public static Orientation currentOrientation = Orientation.Unknown;

    /// <summary>
    /// Registries of UI animations by name, recreated empty in every Awake; DoResetAllUIAnimation
    /// hides the navigation, popup and menu entries and leaves toasts alone.
    /// </summary>
    public static Dictionary<string, UIAnimation> listNavigation
    {
        get; set;
    }
    public static Dictionary<string, UIAnimation> listPopup
    {
        get; set;
    }
    public static Dictionary<string, UIAnimation> listMenu
    {
        get; set;
    }
    public static Dictionary<string, UIAnimation> listToast
    {
        get; set;
    }
    /// <summary>
    /// Hides the navigation, popup and menu groups in that order, one frame apart: a group is
    /// touched only if at least one entry is not hidden, and entries currently animating are
    /// skipped. A group whose entries are all hidden costs no frame.
    /// </summary>
    public IEnumerator DoResetAllUIAnimation()
    {
        if (listNavigation.Values.Any(x => x.state != UIAnimation.State.IsHide))
        {
            foreach (UIAnimation anim in listNavigation.Values)
            {
                if (anim.state != UIAnimation.State.IsAnimation)
                {
                    anim.Hide();
                }
            }
            yield return null;
        }
        if (listPopup.Values.Any(x => x.state != UIAnimation.State.IsHide))
        {
            foreach (UIAnimation anim in listPopup.Values)
            {
                if (anim.state != UIAnimation.State.IsAnimation)
                {
                    anim.Hide();
                }
            }
            yield return null;
        }
        if (listMenu.Values.Any(x => x.state != UIAnimation.State.IsHide))
        {
            foreach (UIAnimation anim in listMenu.Values)
            {
                if (anim.state != UIAnimation.State.IsAnimation)
                {
                    anim.Hide();
                }
            }
            yield return null;
        }
    }

    private void Awake()
    {
        // The container is resolved before the coroutines start because GetScreenSize reads its
        // rect; coroutines started by name run up to their first yield right here, so
        // GetOrientation settles the orientation before Awake returns.
        InitDoTween();
        UpdateUiContainer();
        StartCoroutine("GetScreenSize");
        StartCoroutine("GetOrientation");

        // Registries and caches are created before instance is set, so nothing reaching the
        // instance finds them null.
        listNavigation = new Dictionary<string, UIAnimation>();
        listMenu = new Dictionary<string, UIAnimation>();
        listPopup = new Dictionary<string, UIAnimation>();
        listToast = new Dictionary<string, UIAnimation>();

        allSounds = new Dictionary<string, AudioClip>();
        allMusics = new Dictionary<string, AudioClip>();
        allMidis = new Dictionary<string, byte[]>();

        instance = this;
    }

    void Start()
    {
        // Runs after every Awake, so instance is already set for these static checks; each
        // restores a toggle from PlayerPrefs, and MusicCheck may start the default music.
        DebugCheck();
        SoundCheck();
        MusicCheck();
        CameraFXCheck();

        currentGameTimeScale = Time.timeScale;

        pixelsPerUnit = uiContainer.GetComponent<RectTransform>().sizeDelta.y / 2 / Camera.main.orthographicSize;

        GetScreenSize();
    }

    public static void Call(object number)
    {
        try
        {
            if (number != null && !string.IsNullOrEmpty(number.ToString()))
            {
                Application.OpenURL("tel://" + number.ToString());
            }
        }
        catch (Exception e)
        {
            UILogView.LogError(e.Message);
        }
    }
    public static void OpenURL(string url)
    {
        if (url != null && !String.IsNullOrEmpty(url))
        {
            if (url.Contains("http"))
            {
                Application.OpenURL(url);
            }
            else
            {
                Application.OpenURL("http://" + url);
            }
        }
    }
    public static void TogglePause()
    {
        // Resume restores the stored scale; pause stores the current one first and then sets zero,
        // which also halts WaitForSeconds steps such as the music fades.
        if (gamePaused)
        {
            Time.timeScale = currentGameTimeScale;
            gamePaused = false;
        }
        else
        {
            currentGameTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            gamePaused = true;
        }
    }
    public static void ApplicationQuit()
    {
        Application.Quit();
    }

    void InitDoTween()
    {
        DG.Tweening.DOTween.Init();
    }

    /// <summary>
    /// Cached parent transform of the UIManager object, used as the UI root for sizes,
    /// pixelsPerUnit and the camera lookup.
    /// </summary>
    static Transform uiContainer;
    public static Transform GetUiContainer
    {
        get
        {
            if (uiContainer == null)
            {
                UpdateUiContainer();
            }
            return uiContainer;
        }
    }

    private static void UpdateUiContainer()
    {
        // Takes the parent of the first UIManager found in the scene; it only searches while the
        // cache is empty, so later calls reuse the result.
        if (uiContainer == null)
            uiContainer = FindObjectOfType<UIManager>().transform.parent;
    }

    public static void GoBack()
    {
    }
    public void PlaySound(string fileName)
    {
        // Nothing plays while the sound toggle is off. An empty name falls back to
        // defaultSoundName; clips load from a Sounds folder under Resources on first use and are
        // then served from allSounds.
        if (soundToggle.isOn)
        {
            if (string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(instance.defaultSoundName))
            {
                fileName = instance.defaultSoundName;
            }

            if (allSounds.ContainsKey(fileName))
            {
                PlayClipAt(allSounds[fileName]);
            }
            else
            {
                AudioClip clip = Resources.Load("Sounds/" + fileName, typeof(AudioClip)) as AudioClip;

                if (clip != null && !allSounds.ContainsKey(fileName))
                {
                    allSounds.Add(fileName, clip);

                    PlayClipAt(clip);
                }
                else
                {
                    UILogView.Log("[UIManager] There is no sound file with the name [" + fileName + "] in any of the Resources folders.\n Check that the spelling of the fileName (without the extension) is correct or if the file exists in under a Resources folder", false);
                }
            }
        }
    }
    /// <summary>
    /// Each call creates its own GameObject with an AudioSource, so overlapping sounds do not cut
    /// each other off; the object is destroyed after the clip's length. The position defaults to
    /// the world origin.
    /// </summary>
    public static AudioSource PlayClipAt(AudioClip clip, Vector3 pos = new Vector3())
    {
        GameObject tempGO = new GameObject("TempAudio - " + clip.name);
        tempGO.transform.position = pos;
        AudioSource aSource = tempGO.AddComponent<AudioSource>();
        aSource.clip = clip;
        aSource.Play();
        Destroy(tempGO, clip.length);
        return aSource;
    }

    public void ToggleSound()
    {
        if (soundToggle != null)
        {
            // Persists the toggle's current value as 1 or 0 for SoundCheck to restore.
            PlayerPrefs.SetInt("soundState", soundToggle.isOn ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public static void SoundCheck()
    {
        if (instance.soundToggle != null)
        {
            // A missing key counts as on. UpdateMusicState is called here too, keeping the music
            // mute in step.
            instance.soundToggle.isOn = PlayerPrefs.GetInt("soundState", 1) == 1 ? true : false;
            instance.UpdateMusicState();
        }
    }
    public void LoadAllSounds(string path)
    {
        // Assets are keyed by name and the first one loaded wins on duplicates; assets that are
        // not AudioClips are stored as null because of the as cast. An empty or missing path only
        // logs an error.
        UnityEngine.Object[] clips = Resources.LoadAll(path);

        if (clips != null && clips.Length > 0)
        {
            foreach (UnityEngine.Object clip in clips)
            {
                if (!allSounds.ContainsKey(clip.name))
                {
                    allSounds.Add(clip.name, clip as AudioClip);
                }
            }
        }
        else
            UILogView.LogError("LoadAllSounds: at " + path + " is not correct!?");
    }

    public void ToggleMusic()
    {
        if (musicToggle != null)
        {
            // The volume slider is usable only while music is on; the new state is saved and
            // applied to the music source right away.
            musicVolume.interactable = musicToggle.isOn;
            PlayerPrefs.SetInt("musicState", musicToggle.isOn ? 1 : 0);
            PlayerPrefs.Save();
            instance.UpdateMusicState();
        }
    }
    public void MusicCheck()
    {
        // Restores music on/off (default on) and volume (default 1) before setting the mute state,
        // so the default track below starts with the saved settings.
        instance.musicToggle.isOn = PlayerPrefs.GetInt("musicState", 1) == 1 ? true : false;
        instance.musicVolume.interactable = instance.musicToggle.isOn;
        instance.musicVolume.value = PlayerPrefs.GetFloat("musicVolume", 1);
        instance.UpdateMusicState();

        //play default music
        if (instance.playMusicAtStart)
        {
            StartCoroutine(DoPlayMusic());
        }
    }
    public static void MusicPlay(string fileName = "", float atTime = 0f, bool autoPlay = true, float fadeOut = 0.05f, bool loop = false, bool showLoading = true)
    {
        // Fire-and-forget wrapper around DoPlayMusic without the isLoaded callback.
        instance.StartCoroutine(instance.DoPlayMusic(fileName, atTime, autoPlay, fadeOut, loop, showLoading));
    }
    public IEnumerator DoPlayMusic(string fileName = "", float atTime = 0f, bool autoPlay = true, float fadeOut = 0.05f, bool loop = false, bool showLoading = true, System.Action<bool> isLoaded = null)
    {
        // Stops the mute-polling loop for the length of the switch; it is restarted by name once a
        // clip is set up. Stopping by string only affects coroutines started by string, which is
        // how it is started below.
        StopCoroutine("DoCheckMusicState");

        // Each fade-out step lowers the volume by fadeOut and waits fadeOut seconds, so with 0.05
        // a track at volume 1 takes 20 steps, about one second. The loop also ends as soon as the
        // source stops playing.
        while (musicAudioSource.volume > 0f && musicAudioSource.isPlaying)
        {
            musicAudioSource.volume -= fadeOut;
            yield return new WaitForSeconds(fadeOut);
        }
        musicAudioSource.Stop();

        AudioClip clip = null;

        // An empty name means the default track, which always loops; a named track loops only if
        // asked.
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = defaultMusicName;
            musicAudioSource.loop = true;
        }
        else
        {
            musicAudioSource.loop = loop;
        }

        // On a cache miss, Resources is tried by the given path, then the asset bundle for
        // GameUIManager.curTrack if it is cached. The bundle result is stored under
        // curTrack.source, not under fileName.
        if (!instance.allMusics.ContainsKey(fileName))
        {
            ResourceRequest request = Resources.LoadAsync<AudioClip>(fileName);
            while (!request.isDone)
            {
                yield return null;
            }
            if (request.isDone && request.asset != null)
            {
                clip = request.asset as AudioClip;
            }
            else
            {
                //load from cached asset bundle
                if (AssetBundlesHelper.instance.IsCached(GameUIManager.GetAssetName<AudioClip>(GameUIManager.curTrack)))
                {
                    yield return GameUIManager.instance.GetContent<AudioClip>(GameUIManager.curTrack,
                        (content, status) =>
                        {
                            if (content != null && status == (int)AssetBundleStatus.Succeeded)
                            {
                                clip = content as AudioClip;

                                if (!instance.allMusics.ContainsKey(GameUIManager.curTrack.source))
                                {
                                    instance.allMusics.Add(GameUIManager.curTrack.source, content as AudioClip);
                                }
                            }
                        }
                    );
                }

                // Without a clip, the loading indicator's fill drains by 0.01 per frame (100
                // frames from full); after one more second the status text is cleared and the fill
                // is zeroed.
                if (clip == null && showLoading)
                {
                    while (GameUIManager.curStageView.imageLoad.fillAmount > 0f)
                    {
                        yield return null;
                        GameUIManager.curStageView.imageLoad.fillAmount -= 0.01f;
                    }
                    yield return new WaitForSeconds(1f);

                    GameUIManager.instance.status.text = string.Empty;
                    GameUIManager.curStageView.imageLoad.fillAmount = 0f;
                }
            }

            // This one-second wait happens on every cache miss, whether or not loading succeeded.
            yield return new WaitForSeconds(1f);

            if (clip != null)
            {
                //save cache
                if (!allMusics.ContainsKey(fileName))
                {
                    allMusics.Add(fileName, clip);
                }
            }
            else
            {
                UILogView.Log("[DoPlayMusic] There is no file with the name [" + fileName + "] in any of the Resources or Local folders.");

                //load default
                UILogView.Log("[DoPlayMusic] Play default music");

                // Falls back to the default track only when the requested name is uncached and a
                // default name is set; fileName is switched so the play step below looks up the
                // default.
                if (!allMusics.ContainsKey(fileName) && !string.IsNullOrEmpty(defaultMusicName))
                {
                    fileName = defaultMusicName;

                    request = Resources.LoadAsync<AudioClip>(fileName);
                    while (!request.isDone)
                    {
                        yield return null;
                    }
                    if (request.isDone && request.asset != null)
                    {
                        clip = request.asset as AudioClip;

                        //save cache
                        if (!allMusics.ContainsKey(fileName))
                        {
                            allMusics.Add(fileName, clip);
                        }
                    }
                }
                else
                {
                    UILogView.LogError("[DoPlayMusic] There is no file with the name [" + fileName + "] in any of the Resources or Local folders.");
                }
            }
        }

        // Reached both on a cache hit and after loading; if the name is still not cached, nothing
        // plays and isLoaded reports false.
        if (allMusics.ContainsKey(fileName))
        {
            musicAudioSource.clip = allMusics[fileName];

            musicAudioSource.volume = musicVolume.value;
            // Volume and mute come from the slider and toggle, and playback starts at atTime
            // seconds.
            musicAudioSource.mute = musicToggle.isOn ? false : true;
            musicAudioSource.time = atTime;
            if (autoPlay)
            {
                musicAudioSource.volume = 0f;
                musicAudioSource.Play();

                // Fade in at twice the fade-out step up to the music volume. With 0.05 the volume
                // rises 0.1 every 0.05 s, so it reaches a volume of 1 in about 0.5 s.
                while (musicAudioSource.volume < musicVolume.value && musicAudioSource.isPlaying)
                {
                    musicAudioSource.volume += (fadeOut * 2);
                    yield return new WaitForSeconds(fadeOut);
                }
                musicAudioSource.volume = musicVolume.value;
            }
            else
            {
                // Without autoPlay the clip stays assigned but stopped, at the slider volume,
                // ready for a later Play.
                musicAudioSource.Stop();
                musicAudioSource.volume = musicVolume.value;
            }

            if (showLoading)
            {
                GameUIManager.Toast.Hide();
            }

            StartCoroutine("DoCheckMusicState");

            // Evicts at most one clip per play: the first entry enumerated that is neither the
            // default nor the track just set. If none qualifies, FirstOrDefault returns a default
            // pair with a null key and nothing is removed. With maxMusics 3, a fourth clip brings
            // the count back to three.
            if (allMusics.Count > maxMusics)
            {
                var itemToDrop = allMusics.FirstOrDefault(x => x.Key != instance.defaultMusicName && x.Key != fileName);
                if (itemToDrop.Key != null)
                {
                    allMusics.Remove(itemToDrop.Key);
                }
            }

            if (isLoaded != null)
            {
                isLoaded.Invoke(true);
            }
        }
        else
        {
            if (isLoaded != null)
            {
                isLoaded.Invoke(false);
            }
        }
    }
    public static void MusicFadeOut(float fadeTime = 0.05f)
    {
        instance.StartCoroutine(instance.DoMusicFadeOut(fadeTime));
    }
    /// <summary>
    /// Lowers the volume by fadeTime every frame rather than every fadeTime seconds, so 0.05
    /// empties a full volume in 20 frames; the source is stopped at the end either way.
    /// </summary>
    public IEnumerator DoMusicFadeOut(float fadeTime = 0.05f)
    {
        while (musicAudioSource.volume > 0f && musicAudioSource.isPlaying)
        {
            yield return null;
            musicAudioSource.volume -= fadeTime;
        }
        musicAudioSource.Stop();
    }
    public void UpdateMusicState()
    {
        // Only writes when the state is out of step: a toggle that is on while muted, or off while
        // unmuted, sets mute to the opposite of the toggle.
        if (musicToggle.isOn == musicAudioSource.mute)
        {
            musicAudioSource.mute = musicToggle.isOn ? false : true;
        }
    }
    public void UpdateMusicVolume()
    {
        musicAudioSource.volume = musicVolume.value;
        // Applied immediately and saved, so MusicCheck restores it on the next start.
        PlayerPrefs.SetFloat("musicVolume", musicVolume.value);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Polls every half second while it runs, so a toggle changed outside ToggleMusic still reaches
    /// the source within about 0.5 s. DoPlayMusic stops it and restarts it by name.
    /// </summary>
    IEnumerator DoCheckMusicState()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            UpdateMusicState();
        }
    }
    public static void LoadMidi(string fileName)
    {
        instance.StartCoroutine(instance.DoLoadMidi(fileName));
    }
    public IEnumerator DoLoadMidi(string fileName, System.Action<bool> isLoaded = null)
    {
        byte[] bytes = null;

        // Cached entries succeed at once. Otherwise the bytes come from a TextAsset in Resources,
        // then from a file of the same name under persistentDataPath; an empty result counts as
        // failure and is neither cached nor reported as loaded.
        if (!instance.allMidis.ContainsKey(fileName))
        {
            ResourceRequest request = Resources.LoadAsync<TextAsset>(fileName);
            while (!request.isDone)
            {
                yield return null;
            }
            if (request.isDone && request.asset != null)
            {
                bytes = (request.asset as TextAsset).bytes;
            }
            else
            {
                string path = Application.persistentDataPath + "/" + fileName;

                if (File.Exists(path))
                {
                    bytes = File.ReadAllBytes(path);
                }
            }

            if (bytes != null && bytes.Length > 0)
            {
                instance.allMidis[fileName] = bytes;

                if (isLoaded != null)
                {
                    isLoaded.Invoke(true);
                }
            }
            else
            {
                if (isLoaded != null)
                {
                    isLoaded.Invoke(false);
                }

                UILogView.LogError("[DoLoadMidi] There is no [" + fileName + "] in any of the Resources or Local folders.");
            }
        }
        else
        {
            if (isLoaded != null)
            {
                isLoaded.Invoke(true);
            }
        }
    }
    public void ToggleDebug()
    {
        if (debugToggle != null)
        {
            // Saved under debugStage and re-applied at once through DebugCheck, which also resets
            // the tap counter.
            PlayerPrefs.SetInt("debugStage", debugToggle.isOn ? 1 : 0);
            PlayerPrefs.Save();
            DebugCheck();
        }
    }
    public static void DebugCheck()
    {
        if (instance.debugToggle != null)
        {
            instance.showDebugModeCount = 0;
            // Debug defaults to off. Auto-play and both toggles' visibility follow the debug
            // state, so with debug off the toggles stay hidden until ShowDebugMode reveals them.
            instance.debugToggle.isOn = PlayerPrefs.GetInt("debugStage", 0) == 1 ? true : false;
            instance.autoPlayToggle.isOn = instance.debugToggle.isOn;
            instance.debugToggle.gameObject.SetActive(instance.debugToggle.isOn);
            instance.autoPlayToggle.gameObject.SetActive(instance.debugToggle.isOn);

            instance.debugGroup.SetActive(instance.debugToggle.isOn);

            isDebugMode = instance.debugToggle.isOn;

            if (instance.debugToggle.isOn)
            {
                GameUIManager.Toast.ShowNotice("Debug mode is turn ON");
            }
        }
    }
    public void ShowDebugMode()
    {
        // Counts taps while debug is off: the first six are silent, the next four show a countdown
        // of 4, 3, 2 and 1, and the eleventh and later taps reveal the debug and auto-play
        // toggles. The counter stops at 10, so the reveal repeats on each further tap.
        if (!instance.debugToggle.isOn)
        {
            if (showDebugModeCount > 9)
            {
                instance.debugToggle.gameObject.SetActive(true);
                instance.autoPlayToggle.gameObject.SetActive(true);
                GameUIManager.Toast.ShowNotice("Debug mode is show...!");
            }
            else if (showDebugModeCount > 5)
            {
                GameUIManager.Toast.ShowNotice("Click " + (10 - showDebugModeCount) + " to turn on Debug mode!");
                showDebugModeCount += 1;
            }
            else
            {
                showDebugModeCount += 1;
            }
        }
    }
    public void ResetShowDebugModeCount()
    {
        showDebugModeCount = 0;
    }

    public void ToggleCameraFX()
    {
        if (instance.cameraFXToggle != null)
        {
            PlayerPrefs.SetInt("cameraFXState", instance.cameraFXToggle.isOn ? 1 : 0);
            PlayerPrefs.Save();
            CameraFXCheck();
        }
    }
    public static void CameraFXCheck()
    {
        if (instance.cameraFXToggle != null)
        {
            // Camera effects default to off; each bloom component present on the instance is
            // enabled or disabled to match the toggle.
            instance.cameraFXToggle.isOn = PlayerPrefs.GetInt("cameraFXState", 0) == 1 ? true : false;

            if (instance.bloomAndFlares != null)
            {
                instance.bloomAndFlares.enabled = instance.cameraFXToggle.isOn;
            }
            if (instance.bloomOptimized != null)
            {
                instance.bloomOptimized.enabled = instance.cameraFXToggle.isOn;
            }
        }
    }

    /// <summary>
    /// Waits for the end of a frame so the container's layout has settled before its rect is taken.
    /// Because firstPass is cleared after the first pass, the loop body runs at most once; the UI
    /// camera is enabled after the loop.
    /// </summary>
    IEnumerator GetScreenSize()
    {
        var infiniteLoopBreak = 0;

        while (firstPass)
        {
            yield return new WaitForEndOfFrame();

            UpdateUIScreenRect();

            if (firstPass)
                firstPass = false;

            infiniteLoopBreak++;

            if (infiniteLoopBreak > 1000)
            {
                break;
            }
        }

        GetUICamera.enabled = true;
    }
    public static void UpdateUIScreenRect()
    {
        // A fresh snapshot object is built each time, so references to the old one keep the old
        // values.
        uiScreenRect = new UIScreenRect();

        UpdateUiContainer();

        uiScreenRect.size = GetUiContainer.GetComponent<RectTransform>().rect.size;
        uiScreenRect.position = GetUiContainer.GetComponent<RectTransform>().rect.position;
    }

    public static Camera GetUICamera
    {
        get
        {
            if (uiCamera == null)
            {
                // First Camera found under the container's parent, looked up once and kept in the
                // static field.
                uiCamera = GetUiContainer.transform.parent.GetComponentInChildren<Camera>();
            }
            return uiCamera;
        }
    }

    /// <summary>
    /// Polls Screen.orientation each frame until it resolves, up to 1000 frames;
    /// CheckDeviceOrientation always settles on a value, so the first pass ends the loop. The log
    /// only fires when an orientation was already known on entry.
    /// </summary>
    IEnumerator GetOrientation()
    {
        if (currentOrientation != Orientation.Unknown)
            UILogView.Log("DeviceOrientation_" + currentOrientation.ToString());

        var infiniteLoopBreak = 0;

        while (currentOrientation == Orientation.Unknown)
        {
            CheckDeviceOrientation();

            if (currentOrientation != Orientation.Unknown)
                break;

            yield return null;

            infiniteLoopBreak++;

            if (infiniteLoopBreak > 1000)
            {
                break;
            }
        }
    }
    public static void CheckDeviceOrientation()
    {
        if (Screen.orientation == ScreenOrientation.Landscape ||
            Screen.orientation == ScreenOrientation.LandscapeLeft ||
            Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            if (currentOrientation != Orientation.Landscape)
                ChangeOrientation(Orientation.Landscape);
        }
        else if (Screen.orientation == ScreenOrientation.Portrait ||
            Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            if (currentOrientation != Orientation.Portrait)
                ChangeOrientation(Orientation.Portrait);
        }
        else
        {
            // Any other Screen.orientation value falls back to Landscape.
            ChangeOrientation(Orientation.Landscape);
        }
    }
    public static void ChangeOrientation(Orientation newOrientation)
    {
        currentOrientation = newOrientation;
    }

    /// <summary>
    /// Compares the container's current rect with the stored snapshot each physics step; on any
    /// difference it refreshes the snapshot first, then notifies subscribers. Nothing happens until
    /// the first snapshot exists.
    /// </summary>
    private void FixedUpdate()
    {
        if (uiScreenRect != null)
        {
            if (uiScreenRect.size != GetUiContainer.GetComponent<RectTransform>().rect.size
                || uiScreenRect.position != GetUiContainer.GetComponent<RectTransform>().rect.position)
            {
                UpdateUIScreenRect();

                if (OnSizeChanged != null)
                {
                    OnSizeChanged();
                }
            }
        }
    }
}
