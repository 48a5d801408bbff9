/*
 * Builds the game's object tree by hand and returns its root. The tree holds managers, inactive
 * prefab templates, the player with its map generator, the camera, the background, and a UI
 * container with its popups. Small helpers (Go, Label, Button, Toggle, AdButton, Anim) create each
 * object under a parent and, where asked, add a listener, while script fields are assigned
 * directly. Objects shared between sections are kept in locals, so the sections depend on their
 * order: the camera follows the player made above it, and the settings toggles call into that
 * player and the UIManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicLight2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The game's scene, built in code as Unity's inspector would have it: every script on its object
/// with its fields set, prefabs as inactive templates, and the buttons, toggles, slider and carousel
/// wired to the scripts' methods. The scene is built inactive and switched on at the end, so every
/// Awake sees its fields set.
/// </summary>
public static class Scene
{
    /// <summary>The database document for the Firebase stand-in (a setting: GAME_DATABASE).</summary>
    public static string DatabasePath =>
        Environment.GetEnvironmentVariable("GAME_DATABASE") ?? Path.Combine(AppContext.BaseDirectory, "database.json");

    /// <summary>
    /// Holds the transform of the scene being built. Build sets it before anything is parented to
    /// it.
    /// </summary>
    static Transform root;

    public static GameObject Build()
    {
        var scene = new GameObject("Scene");
        // Children made "active" below still stay inactive in the hierarchy until the final
        // SetActive(true).
        scene.SetActive(false);
        root = scene.transform;

        // Managers
        var managers = Go("Managers", root);
        managers.AddComponent<DontDestroy>();
        var gameHelper = managers.AddComponent<GameHelper>();
        gameHelper.androidAppId = "com.example.rhythm";
        gameHelper.androidAppUrl = "http://play.google.com/store/apps/details?id=com.example.rhythm";
        managers.AddComponent<AnalyticsHelper>();
        managers.AddComponent<AssetBundlesHelper>();
        managers.AddComponent<ConnectionHelper>();
        var firebase = managers.AddComponent<FirebaseHelper>();
        // Read on each access: GAME_DATABASE if it is set, otherwise database.json beside the
        // executable.
        firebase.url = DatabasePath;
        firebase.initializeAtStart = true;

        // Prefabs: inactive templates
        var prefabs = Go("Prefabs", root, false);
        var mapPrefab = MapPrefab(prefabs.transform);
        // Three decoration templates: Trash0 gets one piece, Trash1 two and Trash2 three, since
        // count is i + 1.
        var trashPrefabs = Enumerable.Range(0, 3).Select(i => TrashPrefab("Trash" + i, prefabs.transform, i + 1)).ToArray();
        var trail = Go("Trail", prefabs.transform).AddComponent<PlayerTrail>();
        // The trail object carries both a TrailRenderer and a SpriteRenderer, each handed to
        // PlayerTrail.
        trail.trail = trail.gameObject.AddComponent<TrailRenderer>();
        trail.sprite = trail.gameObject.AddComponent<SpriteRenderer>();
        // Each effect template is a child of Prefabs that carries a SpriteRenderer (added by
        // Sprite) and a CircleEfx.
        CircleEfx Efx(string name) => Sprite(Go(name, prefabs.transform)).gameObject.AddComponent<CircleEfx>();
        var perfectEfx = Efx("PerfectEfx");
        var normalEfx = Efx("NormalEfx");
        var starEfx = Efx("StarEfx");
        // Points each CircleEfx's sprite field at the SpriteRenderer that Sprite added to the same
        // object.
        foreach (var efx in new[] { perfectEfx, normalEfx, starEfx })
            efx.sprite = efx.GetComponent<SpriteRenderer>();

        // Game world
        var game = Go("Game", root);
        // The light sits under the root rather than under Game, and one light is shared by the
        // player and the background colour helper.
        var light = Go("Light", root).AddComponent<DynamicLight>();
        var playerGo = Go("Player", game.transform);
        playerGo.AddComponent<Rigidbody2D>();
        // The player's circle collider has a radius of 0.25 units, a diameter of 0.5.
        playerGo.AddComponent<CircleCollider2D>().radius = 0.25f;
        var player = playerGo.AddComponent<PlayerController>();
        player.speed = 0.1f;
        player.dynLight = light;
        player.trailPrefabs = trail;
        player.perfectEfxPrefab = perfectEfx;
        player.normalEfxPrefab = normalEfx;
        player.starEfxPrefab = starEfx;
        player.player_efx_00 = Sprite(Go("Efx00", playerGo.transform)).transform;
        player.player_efx_01 = Sprite(Go("Efx01", playerGo.transform)).transform;
        player.displayGO = Sprite(Go("Display", playerGo.transform)).gameObject;
        // The death effect starts inactive as a child of the player.
        player.deadEfx = Go("DeadEfx", playerGo.transform, false).AddComponent<ParticleSystem>();
        player.perfectMesList = new[] { "Amazing", "Awesome", "Unstoppable", "Brilliant" };
        // The map generator gets the road-piece template, the three trash templates and the
        // player.
        var map = game.AddComponent<MapRegenaration>();
        map.mapPrefabs = mapPrefab;
        map.trashObjPrefabs = trashPrefabs;
        map.player = player;

        var camera = Go("Main Camera", root);
        // Tagged MainCamera so main-camera lookups find this camera and not the disabled UI
        // camera.
        camera.tag = "MainCamera";
        // At z = -10 the camera sits in front of the 2D world at z = 0. An orthographic size of 5
        // is the half-height, so 10 units show vertically.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 5;
        // Both bloom effects are kept in locals so the UIManager below can be given them.
        var bloomOptimized = camera.AddComponent<BloomOptimized>();
        var bloomAndFlares = camera.AddComponent<BloomAndFlares>();
        camera.AddComponent<CameraFollow>().target = player;

        var bg = Go("Background", root);
        bg.AddComponent<SpriteRenderer>();
        var bgColor = bg.AddComponent<BGColorHelper>();
        // Three background colours and three light colours, each as an RGB value below 1.
        bgColor.bgColors = new Color[] { new Color(0.1f, 0.1f, 0.3f), new Color(0.3f, 0.1f, 0.2f), new Color(0.1f, 0.3f, 0.2f) };
        bgColor.lightColors = new Color[] { new Color(1f, 0.8f, 0.4f), new Color(0.4f, 0.8f, 1f), new Color(0.8f, 1f, 0.4f) };
        bgColor.waitTime = 2;
        bgColor.animateTime = 1;
        bgColor.targetLight = light;

        // UI
        var uiRoot = Go("UI", root);
        // The UI camera exists but is disabled.
        Go("UI Camera", uiRoot.transform).AddComponent<Camera>().enabled = false;
        var container = Go("Container", uiRoot.transform);
        // The container is sized 1080 by 1920, a portrait layout every UI object below hangs from.
        container.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        var c = container.transform;
        var managerGo = Go("UIManager", c);
        var ui = managerGo.AddComponent<UIManager>();
        var gm = managerGo.AddComponent<GameUIManager>();
        // This one AudioSource is also given to the visualiser as its audio source.
        ui.musicAudioSource = managerGo.AddComponent<AudioSource>();
        ui.defaultMusicName = "Musics/menu";
        ui.defaultSoundName = "click";
        ui.bloomOptimized = bloomOptimized;
        ui.bloomAndFlares = bloomAndFlares;
        var vis = managerGo.AddComponent<Visulization>();
        vis.aSource = ui.musicAudioSource;
        vis.particleOnMain = Go("ParticleOnMain", c).AddComponent<ParticleSystem>();
        vis.particleOnPlayer = Go("ParticleOnPlayer", playerGo.transform).AddComponent<ParticleSystem>();
        // The log label sits directly in the container and is what UILogView writes into.
        managerGo.AddComponent<UILogView>().logText = Label("Log", c);

        // Track list
        var stages = Anim(Go("Stages", c), UIAnimation.Group.Navigation);
        gm.stagesCanvas = stages;
        var carousel = Go("Carousel", stages.transform);
        var snap = carousel.AddComponent<HorizontalScrollSnap>();
        snap.content = Go("Content", carousel.transform).transform;
        // The card template is inactive, so it serves only as the source the carousel builds its
        // cards from.
        snap.detailViewTemplate = CardTemplate(carousel.transform);
        var list = carousel.AddComponent<StageListView>();
        list.uiListView = snap;
        // When a page change starts, the carousel stops the track's music.
        snap.OnSelectionChangeStartEvent.AddListener(list.StopMusic);
        snap.OnSelectionChangeEndEvent.AddListener(page =>
        {
            // When a page change ends, the changing flag is cleared before the newly centred stage
            // is checked.
            list.IsChanging(false);
            list.CheckCurrentStage();
        });
        gm.status = Label("Status", c);

        var life = Anim(Go("LifeCanvas", c), UIAnimation.Group.Menu);
        gm.lifeCanvas = life;
        // The lives countdown script sits on the UIManager object, but its label lives in the life
        // canvas.
        managerGo.AddComponent<LifeCountdownHelper>().lifeText = Label("Lives", life.transform);

        // Settings popup with two tabs
        var tabs = Go("SettingsPopup", c, false).AddComponent<UIPopupTabs>();
        tabs.anim = Anim(tabs.gameObject, UIAnimation.Group.Popup);
        tabs.uiToggleGroup = tabs.gameObject.AddComponent<UIToggleGroup>();
        tabs.uiToggleGroup.toggles = new[] { Toggle("TabSettings", tabs.transform, null), Toggle("TabAbout", tabs.transform, null) };
        // Show(0) and Show(1) match the order of the toggles array: settings, then about.
        Button("Settings", c, () => tabs.Show(0));
        Button("About", c, () => tabs.Show(1));
        // Closing passes ResetShowDebugModeCount to Hide as a callback.
        Button("SettingsClose", tabs.transform, () => tabs.Hide(ui.ResetShowDebugModeCount));
        var t = tabs.transform;
        ui.soundToggle = Toggle("Sound", t, _ => ui.ToggleSound());
        ui.musicToggle = Toggle("Music", t, _ => ui.ToggleMusic());
        ui.musicVolume = Go("Volume", t).AddComponent<Slider>();
        ui.musicVolume.onValueChanged.AddListener(_ => ui.UpdateMusicVolume());
        ui.cameraFXToggle = Toggle("CameraFX", t, _ => ui.ToggleCameraFX());
        ui.debugToggle = Toggle("Debug", t, _ => ui.ToggleDebug());
        ui.autoPlayToggle = Toggle("AutoPlay", t, null);
        // The listener reads ui.autoPlayToggle when it fires and passes the toggle itself, not the
        // new bool, to the player.
        ui.autoPlayToggle.onValueChanged.AddListener(_ => player.CheckAutoPlay(ui.autoPlayToggle));
        ui.debugGroup = Go("DebugGroup", t);
        // The fps counter is a label inside the debug group.
        ui.fpsCounter = Label("Fps", ui.debugGroup.transform).gameObject;
        Button("Version", t, ui.ShowDebugMode);
        gameHelper.clientVersionText = Label("VersionText", t);
        Button("ResetData", t, () => GameUIManager.MesBox.ResetData());
        Button("Rate", t, gameHelper.Rate);
        Button("Feedback", t, gameHelper.Feedback);
        Button("ShareGame", t, gameHelper.ShareScreenshot);
        Button("Call", t, () => UIManager.Call("0123456789"));
        Button("Website", t, () => UIManager.OpenURL("www.example.com"));
        Button("Quit", t, UIManager.ApplicationQuit);

        // Game play
        gm.gameContent = Go("GameContent", c, false);
        Button("Pause", gm.gameContent.transform, gm.Pause);
        // The touch panel starts inactive, so the console's touch command finds no panel until
        // something turns it on.
        gm.touchPanel = Go("TouchPanel", c, false);
        gm.touchPanel.AddComponent<TouchPanelEventScript>();
        gm.pauseMenu = Anim(Go("PauseMenu", c, false), UIAnimation.Group.Popup);
        Label("PauseTitle", gm.pauseMenu.transform, "Paused");
        Button("Resume", gm.pauseMenu.transform, gm.GameResume);

        // Game over
        var over = Go("GameOver", c, false).AddComponent<PopupGameOver>();
        var o = over.transform;
        over.anim = Anim(over.gameObject, UIAnimation.Group.Popup);
        over.title = Label("GameOverTitle", o);
        over.rankImage = Go("Rank", o).AddComponent<Image>();
        over.processSlide = Go("Process", o).AddComponent<Slider>();
        // The progress slider runs from 0 to 100.
        over.processSlide.maxValue = 100;
        over.processText = Label("ProcessText", o);
        over.note = Label("GameOverNote", o);
        over.rebornTimerImage = Go("RebornTimer", o).AddComponent<Image>();
        // Four rank sprites, named rank0 to rank3.
        over.rankImageList = Sprites(4);
        over.listString = new[] { "Awesome!", "Well done!", "What a run!" };
        // This reward component sits on the popup itself, with no button wired to it here. A
        // finished video resets the die count.
        over.adsSkip = over.gameObject.AddComponent<PresentAdReward>();
        over.adsSkip.zoneId = "video";
        over.adsSkip.OnFinishedEvent.AddListener(over.ResetDieCount);
        over.buttonReborn = Button("Reborn", o, gm.Reborn);
        over.buttonWatchAdsToReborn = AdButton("WatchAdsToReborn", o, gm.Reborn);
        // The same finished event carries two listeners: gm.Reborn, added by AdButton, and
        // ResetRebornCount.
        over.buttonWatchAdsToReborn.GetComponent<PresentAdReward>().OnFinishedEvent.AddListener(over.ResetRebornCount);
        over.buttonBack = Button("Back", o, gm.Back);
        over.buttonRestart = Button("Restart", o, gm.Restart);
        over.buttonShare = Button("Share", o, gm.Share);
        over.buttonNext = Button("Next", o, gm.Next);
        Button("SkipCountdown", o, over.RemoveRebornCountdown);
        gm.popupGameOver = over;

        // Lives shop
        var iap = Go("IAP", c, false).AddComponent<PopupIAP>();
        iap.anim = Anim(iap.gameObject, UIAnimation.Group.Popup);
        iap.titleText = Label("IAPTitle", iap.transform);
        iap.watchAdLifeTitle = Label("IAPWatchTitle", iap.transform);
        iap.watchAdLifePrice = Label("IAPWatchPrice", iap.transform);
        // The remove-ads entry is a plain object with no button or script.
        iap.buttonRemoveAds = Go("RemoveAds", iap.transform);
        AdButton("IAPWatch", iap.transform, gm.GetLifesByAds);
        // Closing plays the hide animation and then asks the message box to handle lives.
        Button("IAPClose", iap.transform, () => iap.anim.Hide(() => GameUIManager.MesBox.GetLifes()));
        gm.popupIAP = iap;

        // Message box
        var mes = Go("MesBox", c, false).AddComponent<PopupMesBox>();
        mes.anim = Anim(mes.gameObject, UIAnimation.Group.Popup);
        // The content animation is the popup's own UIAnimation, not a second one.
        mes.contentAnim = mes.anim;
        mes.title = Label("MesTitle", mes.transform);
        mes.note = Label("MesNote", mes.transform);
        // These three buttons get no listener here.
        mes.okButton = Button("MesOk", mes.transform, null);
        mes.closeButton = Button("MesClose", mes.transform, null);
        mes.cancelButton = Button("MesCancel", mes.transform, null);
        mes.watchAdsToUnlockButton = AdButton("WatchAdsToUnlock", mes.transform, gm.UnlockByAds);
        mes.watchAdsToGetLifesButton = AdButton("WatchAdsToGetLifes", mes.transform, gm.GetLifesByAds);
        gm.mesBox = mes;

        // Toasts
        var toast = Go("Toast", c, false).AddComponent<UIToast>();
        toast.anim = Anim(toast.gameObject, UIAnimation.Group.Toast);
        toast.message = Label("ToastText", toast.transform);
        // The blocker is a sibling of the toast under the container, not its child, and it starts
        // inactive.
        toast.deActiveObject = Go("Blocker", c, false);
        gm.toast = toast;
        // ToastPerfect's object is active, but its panel starts inactive. The text label is a
        // child of the panel, so it shows and hides with it.
        var perfect = Go("ToastPerfect", c).AddComponent<ToastPerfect>();
        perfect.anim = Anim(Go("PerfectPanel", perfect.transform, false), UIAnimation.Group.Toast);
        perfect.message = Label("PerfectText", perfect.anim.transform);

        scene.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Passing false to SetParent keeps the new object's local position, rotation and scale. The
    /// active flag sets only the object's own state, so under an inactive parent it stays hidden.
    /// </summary>
    static GameObject Go(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static SpriteRenderer Sprite(GameObject go) => go.AddComponent<SpriteRenderer>();

    /// <summary>
    /// Builds a list of the given count with names rank0, rank1 and so on.
    /// </summary>
    static List<Sprite> Sprites(int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = "rank" + i }).ToList();

    static UIAnimation Anim(GameObject go, UIAnimation.Group group)
    {
        var anim = go.AddComponent<UIAnimation>();
        anim.group = group;
        return anim;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Go(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, UnityAction action)
    {
        var button = Go(name, parent).AddComponent<Button>();
        // A null action leaves the button with no listener.
        if (action != null)
            button.onClick.AddListener(action);
        return button;
    }

    /// <summary>A button that shows a rewarded video; a finished video runs the reward.</summary>
    static Button AdButton(string name, Transform parent, UnityAction reward)
    {
        var button = Button(name, parent, null);
        var ad = button.gameObject.AddComponent<PresentAdReward>();
        // A click only asks for a rewarded video. The reward runs from the ad component's finished
        // event, not from the click.
        button.onClick.AddListener(ad.ShowAdsReward);
        ad.OnFinishedEvent.AddListener(reward);
        return button;
    }

    static Toggle Toggle(string name, Transform parent, UnityAction<bool> action)
    {
        var toggle = Go(name, parent).AddComponent<Toggle>();
        // A null action leaves the toggle without a listener.
        if (action != null)
            toggle.onValueChanged.AddListener(action);
        return toggle;
    }

    /// <summary>The carousel's card: a StageView whose button picks the track.</summary>
    static GameObject CardTemplate(Transform parent)
    {
        // The card starts inactive because it is only a template.
        var card = Go("Card", parent, false);
        var view = card.AddComponent<StageView>();
        var t = card.transform;
        view.numbText = Label("CardNumber", t);
        view.titleText = Label("CardTitle", t);
        view.isLocked = Label("CardLock", t);
        view.image = Go("CardImage", t).AddComponent<Image>();
        view.imageLoad = Go("CardLoad", t).AddComponent<Image>();
        // The load image starts empty, with a fill amount of 0.
        view.imageLoad.fillAmount = 0;
        view.imageRank = Go("CardRank", t).AddComponent<Image>();
        view.listRanks = Sprites(4);
        // The Button on the card's root calls StageView.Click. The console's "click card" invokes
        // this button on the current card.
        card.AddComponent<Button>().onClick.AddListener(view.Click);
        return card;
    }

    /// <summary>
    /// A road piece: shape children (a straight's box runs from half a unit behind its pivot to one
    /// unit ahead, so a stretched straight spans its gap; corners, start and end are boxes around
    /// the tap point), the tap marker and the star.
    /// </summary>
    static MapChild MapPrefab(Transform parent)
    {
        var go = Go("Map", parent);
        var map = go.AddComponent<MapChild>();
        // Each shape starts inactive, carries a SpriteRenderer, and uses a trigger box, so it
        // reports overlaps instead of blocking.
        GameObject Shape(string name, string tag, Vector2 size, Vector2 offset)
        {
            var shape = Go(name, go.transform, false);
            shape.tag = tag;
            shape.AddComponent<SpriteRenderer>();
            var box = shape.AddComponent<BoxCollider2D>();
            box.size = size;
            box.offset = offset;
            box.isTrigger = true;
            return shape;
        }
        // Corners, start and end share a 1.2-unit square box centred on the pivot.
        var corner = new Vector2(1.2f, 1.2f);
        // Box size 1 by 1.5 with offset 0.25 spans y from 0.25 − 0.75 = −0.5 to 0.25 + 0.75 = 1.0.
        map.normal = Shape("Normal", "map", new Vector2(1, 1.5f), new Vector2(0, 0.25f));
        map.upright = Shape("UpRight", "map", corner, Vector2.zero);
        map.upleft = Shape("UpLeft", "map", corner, Vector2.zero);
        map.rightup = Shape("RightUp", "map", corner, Vector2.zero);
        map.leftup = Shape("LeftUp", "map", corner, Vector2.zero);
        // Start and end share the tag "start map", which sets them apart from the "map" shapes.
        map.start = Shape("Start", "start map", corner, Vector2.zero);
        map.end = Shape("End", "start map", corner, Vector2.zero);
        map.action = Sprite(Go("Action", go.transform, false)).gameObject;
        map.star = Sprite(Go("Star", go.transform, false)).gameObject;
        return map;
    }

    /// <summary>Decoration beside the road: obstacles two units and more to the side.</summary>
    static TrashChild TrashPrefab(string name, Transform parent, int count)
    {
        var go = Go(name, parent);
        var trash = go.AddComponent<TrashChild>();
        trash.trashes = Enumerable.Range(0, count).Select(i =>
        {
            var piece = Go(name + "_" + i, go.transform);
            // Piece i sits at x = 2 + i, y = 0.8·i. Three pieces land at (2, 0), (3, 0.8) and (4,
            // 1.6).
            piece.transform.localPosition = new Vector3(2 + i, i * 0.8f, 0);
            piece.AddComponent<SpriteRenderer>();
            // The 0.5-unit box is not a trigger, unlike the road shapes.
            piece.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            return piece;
        }).ToArray();
        return trash;
    }
}
