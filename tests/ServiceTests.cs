/*
 * Exercises the connection, ads, analytics, storage and asset-download helpers against a local
 * Server, and against a proxy that the tests treat as unreachable. Network calls are routed by
 * swapping HttpClient.DefaultProxy for one action plus a 0.1 s wait, so coroutine callbacks land
 * before the proxy is restored. Get starts a coroutine that reports a value and a status code. It
 * returns whatever was reported within that wait, or (null, 0) if nothing arrived. The last two
 * tests reset the Engine themselves and capture Debug output instead of building a Game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using CalneLor;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// The previous proxy is restored in finally even if the action throws, so no later test stays
    /// routed through this one. The wait sits inside the try so that responses still pass through
    /// the swapped proxy.
    /// </summary>
    static void Proxied(Game game, string proxy, Action action)
    {
        var old = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy(proxy);
        try { action(); game.Do("wait 0.1"); }
        finally { HttpClient.DefaultProxy = old; }
    }

    /// <summary>
    /// The proxy the tests treat as unreachable; requests sent through it are expected to fail.
    /// </summary>
    const string Closed = "http://127.0.0.1:1/";

    static bool? Check(Game game, string proxy)
    {
        // Stays null if the callback does not fire within the wait, and the Assert.True and
        // Assert.False calls on bool? then fail.
        bool? result = null;
        Proxied(game, proxy, () => ConnectionHelper.Check(r => result = r));
        return result;
    }

    /// <summary>
    /// Sample i is i % 16 * 1000, a repeating ramp from 0 to 15000.
    /// </summary>
    static byte[] Wav(int samples) => VisualTests.Wav(samples, i => i % 16 * 1000);

    static (object value, int code) Get(Game game, Func<Action<object, int>, IEnumerator> call)
    {
        // The code stays 0 if the coroutine never reports.
        var got = (value: (object)null, code: 0);
        AssetBundlesHelper.instance.StartCoroutine(call((v, c) => got = (v, c)));
        game.Do("wait 0.1");
        return got;
    }

    /// <summary>
    /// Turns a byte payload into upper-case hex; for example, the bytes of "MThd" give "4D546864".
    /// </summary>
    static (string, int) Hex((object value, int code) got) => (Convert.ToHexString((byte[])got.value), got.code);

    [Fact]
    public void RewardedAdChecksTheConnectionFirst()
    {
        var game = new Game();
        var ad = Game.Find<PresentAdReward>("IAPWatch");
        int finished = 0, skipped = 0;
        ad.OnFinishedEvent.AddListener(() => finished++);
        ad.OnSkippedEventEvent.AddListener(() => skipped++);
        using (var server = new Server())
            Proxied(game, server.Url, ad.ShowAdsReward);
        // Through the answering server the reward fires once. Through the failing proxy nothing
        // fires, only one [ads] video line is logged and the no-connection message appears. So the
        // ad is only shown after the connection check succeeds.
        Assert.Equal((1, 0), (finished, skipped));
        Proxied(game, Closed, ad.ShowAdsReward);
        Assert.Equal((1, 0), (finished, skipped));
        Assert.Equal("[ads] video zone=rewardedVideo", Assert.Single(game.Log, l => l.StartsWith("[ads]")));
        Assert.Contains("No intetnet connection!", game.Look());
    }

    [Fact]
    public void SkippableAdRewardsOnlyAFinishedView()
    {
        var game = new Game();
        var ad = Game.Find<PopupGameOver>("GameOver").adsSkip;
        var events = new List<string>();
        ad.OnFinishedEvent.AddListener(() => events.Add("finished"));
        ad.OnSkippedEventEvent.AddListener(() => events.Add("skipped"));
        // Skipped and Failed both raise the skipped event, and only Finished raises finished.
        // Every attempt still logs a show of the video zone.
        foreach (var result in new[] { ShowResult.Skipped, ShowResult.Failed, ShowResult.Finished })
        {
            AdManager.instance.result = result;
            ad.ShowAdsCanSkip();
        }
        Assert.Equal(new[] { "skipped", "skipped", "finished" }, events);
        Assert.Equal(3, game.Log.Count(l => l == "[ads] video zone=video"));
    }

    [Fact]
    public void AnalyticsEventsArePrinted()
    {
        var game = new Game();
        game.Do("swipe 1", "wait 1");
        var analytics = AnalyticsHelper.instance;
        // totalPlay is set to 4 so the GameOver line reports it. Clearing curTrack and curStage
        // afterwards makes the next event fall back to the default stage name and totalPlay 0.
        GameUIManager.curStage.totalPlay = 4;
        analytics.GameOver("Show 50%");
        analytics.ShowAd("Unlock Show");
        GameUIManager.curTrack = null;
        GameUIManager.curStage = null;
        analytics.GameOver("Show 0%");
        game.Do("click Settings", "wait 0.5", "click ResetData", "wait 0.5", "click MesOk", "wait 0.5");
        foreach (var e in new[] { "Reset PlayerData event=Click", "GameOver stage=Second Wind event=Show 50% totalPlay=4 totalTime=0",
            "ShowAd stage=Second Wind event=Unlock Show", "GameOver stage=unkown event=Show 0% totalPlay=0 totalTime=0" })
            Assert.True(game.Saw("[Analytics] " + e), e);
    }

    [Fact]
    public void StoredUserDataLoadsBackAndAMissingOrBadFileIsNull()
    {
        var game = new Game();
        var data = GameUIManager.userData;
        data.currentLife = 7;
        data.stages[0].rank = 3;
        // The second save replaces the first, so the loaded record has currentLife 9 and keeps the
        // rank 3 set earlier.
        StorageHelper.SaveData<UserData>("copy", data);
        data.currentLife = 9;
        StorageHelper.SaveData<UserData>("copy", data);
        var back = (UserData)StorageHelper.LoadData<UserData>("copy");
        Assert.Equal((9, 3, data.tracks.Count, data.tracks[1].name), (back.currentLife, back.stages[0].rank, back.tracks.Count, back.tracks[1].name));
        Assert.Null(StorageHelper.LoadData<UserData>("none"));
        File.WriteAllText(Application.persistentDataPath + "/bad.gd", "not a record");
        Assert.Null(StorageHelper.LoadData<UserData>("bad"));
        // A file holding a different serializable type under the userData name loads as null.
        // Intruder.built staying false shows that its OnDeserialized hook never ran.
        StorageHelper.SaveData<Intruder>("userData", new Intruder());
        Assert.Null(StorageHelper.LoadData<UserData>("userData"));
        Assert.False(Intruder.built);
    }

    /// <summary>A type that no field of UserData holds; it notes being built from a file.</summary>
    [Serializable]
    class Intruder
    {
        /// <summary>
        /// Set by Built when a deserializer finishes an instance; it is static so the test can read
        /// it without holding the object.
        /// </summary>
        public static bool built;

        [System.Runtime.Serialization.OnDeserialized]
        void Built(System.Runtime.Serialization.StreamingContext context) => built = true;
    }

    [Fact]
    public void ConnectionCheckIsTrueWhenTheCheckUrlAnswers()
    {
        var game = new Game();
        using (var server = new Server())
        {
            Assert.True(Check(game, server.Url));
            // Exactly one request reaches the server, and the helper's stage becomes IsConnected.
            Assert.Equal((ConnectionStage.IsConnected, 1), (ConnectionHelper.instance.stage, server.Asked.Count));
        }
    }

    [Fact]
    public void ConnectionCheckIsFalseWhenTheCheckUrlFailsOrTheNetworkIsOff()
    {
        var game = new Game();
        Assert.False(Check(game, Closed));
        Assert.Equal(ConnectionStage.IsDisconnected, ConnectionHelper.instance.stage);
        using (var server = new Server())
        {
            // Emptying Files makes the check URL fail on the server side. With reachability then
            // set to NotReachable, the check fails without sending a request, which is why the
            // server sees only one request in total.
            server.Files.Clear();
            Assert.False(Check(game, server.Url));
            Application.internetReachability = NetworkReachability.NotReachable;
            try { Assert.False(Check(game, server.Url)); }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
            Assert.Single(server.Asked);
        }
    }

    [Fact]
    public void ContentIsDownloadedCachedAndLoadedLocally()
    {
        var game = new Game();
        var helper = AssetBundlesHelper.instance;
        var progress = new List<(float, float, float)>();
        // The handler is removed at the end of the test so it does not keep collecting progress
        // for later tests.
        AssetBundlesHelper.AssetDownloadProgressAction onProgress = (p, s, e) => progress.Add((p, s, e));
        AssetBundlesHelper.OnAssetDownloadProgress += onProgress;
        using (var server = new Server())
        {
            server.Files["song.wav"] = Wav(4000);
            server.Files["notes.mid"] = "MThd"u8.ToArray();
            // 4000 samples at 8000 Hz make a 0.5 s clip, and code 1 marks success.
            var song = Get(game, r => helper.DoGetContent<AudioClip>(server.Url + "song.wav", "song.wav", r, 0.2f, 1));
            Assert.Equal((0.5f, 1), (((AudioClip)song.value).length, song.code));
            Assert.Equal((1f, 0.2f, 0.75f), progress.Last());
            Assert.Equal(("4D546864", 1), Hex(Get(game, r => helper.DoGetContent<byte[]>(server.Url + "notes.mid", "notes.mid", r))));
            // One request per downloaded file.
            Assert.Equal(2, server.Asked.Count);
        }
        Assert.True(helper.IsCached("notes.mid"));
        // Through the failing proxy the file still arrives with code 1, so it comes from the local
        // cache. The last progress tuple then ends at 1 instead of 0.75.
        Assert.Equal(("4D546864", 1), Hex(Get(game, r => helper.DoGetContent<byte[]>(Closed + "notes.mid", "notes.mid", r, 0.2f, 1))));
        Assert.Equal((1f, 0.2f, 1f), progress.Last());
        helper.Delete("notes.mid");
        Assert.False(helper.IsCached("notes.mid"));
        AssetBundlesHelper.OnAssetDownloadProgress -= onProgress;
    }

    /// <summary>
    /// Builds a zip in memory. The archive is disposed before ToArray so that its central directory
    /// is written and the bytes form a complete zip.
    /// </summary>
    static byte[] Zip(params (string name, byte[] bytes)[] entries)
    {
        var m = new MemoryStream();
        using (var zip = new ZipArchive(m, ZipArchiveMode.Create))
            foreach (var (name, bytes) in entries)
                using (var s = zip.CreateEntry(name).Open())
                    s.Write(bytes);
        return m.ToArray();
    }

    [Fact]
    public void AssetsComeFromACachedBundle()
    {
        var game = new Game();
        var helper = AssetBundlesHelper.instance;
        string url;
        AssetBundle bundle = null;
        using (var server = new Server())
        {
            url = server.Url + "pack.zip";
            // Wav(800) at 8000 Hz lasts 0.1 s. The asset is asked for by the short name "beep",
            // comes back named Beep, and the bundle is cached under version 1 only.
            server.Files["pack.zip"] = Zip(("Assets/Sounds/Beep.wav", Wav(800)), ("Assets/Midi/tune.bytes", new byte[] { 1, 2 }));
            var beep = Get(game, r => helper.DoGetAsset<AudioClip>(url, 1, "beep", r));
            Assert.Equal(("Beep", 0.1f, 1), (((AudioClip)beep.value).name, ((AudioClip)beep.value).length, beep.code));
            Assert.True(helper.IsCached(url, 1));
            Assert.False(helper.IsCached(url, 2));
        }
        // After the server is disposed, the bundle still loads from the cache, and its asset names
        // are the full paths in lower case.
        helper.GetAssetBundle(url, 1, (b, c) => bundle = c == 1 ? b : null);
        game.Do("wait 0.1");
        Assert.Equal(new[] { "assets/sounds/beep.wav", "assets/midi/tune.bytes" }, bundle.GetAllAssetNames());
        var tune = Get(game, r => helper.DoGetAsset<TextAsset>(url, 1, "tune", r));
        Assert.Equal(("0102", 1), Hex((((TextAsset)tune.value).bytes, tune.code)));
    }

    [Fact]
    public void FailedDownloadsGiveTheirCodesAndCacheNothing()
    {
        var game = new Game();
        var helper = AssetBundlesHelper.instance;
        using (var server = new Server())
        {
            server.Files["noise.wav"] = new byte[] { 1, 2, 3 };
            server.Files["pack.zip"] = Zip(("a/beep.wav", Wav(80)));
            // The codes are 3 for a missing file, 2 for a host that cannot resolve, 6 for bytes
            // that are not valid audio and 5 for an asset name absent from the bundle. None of
            // these failures leaves a cache entry.
            Assert.Equal((null, 3), Get(game, r => helper.DoGetContent<byte[]>(server.Url + "gone.mid", "gone.mid", r)));
            Assert.False(helper.IsCached("gone.mid"));
            Assert.Equal((null, 2), Get(game, r => helper.DoGetContent<byte[]>("http://no.such.host.invalid/a.mid", "a.mid", r)));
            Assert.Equal((null, 6), Get(game, r => helper.DoGetContent<AudioClip>(server.Url + "noise.wav", "noise.wav", r)));
            Assert.False(helper.IsCached("noise.wav"));
            Assert.Equal((null, 3), Get(game, r => helper.DoGetAsset<AudioClip>(server.Url + "gone.zip", 1, "beep", r)));
            var answers = new List<int>();
            // GetAssetBundle calls back exactly once, with code 3.
            helper.GetAssetBundle(server.Url + "gone.zip", 1, (b, c) => answers.Add(c));
            game.Do("wait 0.1");
            Assert.Equal(new[] { 3 }, answers);
            Assert.False(helper.IsCached(server.Url + "gone.zip", 1));
            Assert.Equal((null, 5), Get(game, r => helper.DoGetAsset<AudioClip>(server.Url + "pack.zip", 1, "boop", r)));
        }
    }

    [Fact]
    public void DemoSceneMakesItsFiveCalls()
    {
        var log = new List<string>();
        Engine.Reset();
        Debug.output = log.Add;
        // Each logged line has the [CalneLor] prefix removed before it is compared, in order, with
        // the five expected calls.
        Program.Main(new[] { "demo" });
        Assert.Equal(new[] { "Initialize", "CacheInterstitial", "InitGCM YOUR_GCM_SENDER_ID", "TrackEvent login", "OpenInterstitial" },
            log.Select(l => l.Replace("[CalneLor] ", "")));
    }

    [Fact]
    public void BannerViewsAttachDetachAndDetachWhenDestroyed()
    {
        var log = new List<string>();
        Engine.Reset();
        Debug.output = log.Add;
        var host = new GameObject("Ads").AddComponent<DontDestroy>();
        var container = new AdContainer("home", new[] { 5, 7 });
        // PopAd hands out the item ids in the order given and returns null once the container is
        // empty.
        var items = new[] { container.PopAd(), container.PopAd() };
        Assert.Equal(new[] { 5, 7 }, items.Select(i => i.itemId));
        Assert.True(container.isAdEmpty());
        Assert.Null(container.PopAd());
        var view = BannerView.CreateOn(host, items[0], new BannerPosition(BannerAlign.BottomCenter, 4));
        view.Attach();
        Assert.Equal(new[] { view }, CalneLorManager.AttachedViews);
        view.Detach();
        Assert.Empty(CalneLorManager.AttachedViews);
        var other = BannerView.CreateOn(host, items[1], new BannerPosition(BannerAlign.TopLeft, 1, 2, 3, 4));
        other.Attach();
        // Destroying the component detaches the view after one engine step, and the detach is
        // logged with the auto tag.
        UnityEngine.Object.Destroy(other);
        Engine.Step();
        Assert.Empty(CalneLorManager.AttachedViews);
        Assert.Equal("[CalneLor] DetachBannerView home/7 TopLeft auto", log.Last());
        // The four-number BannerPosition sets each side of the padding, while the single-number
        // form gives padding.left 4.
        var p = other.GetBannerPosition().padding;
        Assert.Equal((1, 2, 3, 4, 4), (p.left, p.top, p.right, p.bottom, view.GetBannerPosition().padding.left));
        // Changing the returned Banner leaves AdDimension.Banner at 320 by 50.
        var banner = AdDimension.Banner;
        banner.placementWidth = 1;
        Assert.Equal((320, 50, 100, 250), (AdDimension.Banner.placementWidth, AdDimension.Banner.placementHeight,
            AdDimension.LargeBanner.placementHeight, AdDimension.MediumRectAngle.placementHeight));
        // Two requests built from the same arguments still get different UUIDs.
        Assert.NotEqual(new AdRequest("home", banner, null).GetUUID(), new AdRequest("home", banner, null).GetUUID());
    }
}
