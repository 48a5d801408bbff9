/*
 * Fetches asset bundles through Unity's versioned cache, and raw files through a local copy in
 * persistentDataPath. Each loader reports its outcome through a result callback with an
 * AssetBundleStatus code cast to int, and reports progress through the static
 * OnAssetDownloadProgress event. Every loader is a coroutine running on this component: GetAsset
 * and GetAssetBundle start theirs, while DoGetContent must be started by the caller. A download is
 * dropped when its progress stops changing for timeOut seconds, not after a fixed total time.
 * Awake sets the static instance that other scripts use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Linq;

//NOTE: What are Asset Bundles?
//http://docs.unity3d.com/Manual/AssetBundlesIntro.html

//NOTE: About cache (Asset Bundles)
//http://docs.unity3d.com/ScriptReference/Caching.html
//http://docs.unity3d.com/ScriptReference/Caching-maximumAvailableDiskSpace.html
//http://docs.unity3d.com/ScriptReference/Caching.ClearCache.html
//http://docs.unity3d.com/ScriptReference/Caching.CleanCache.html
//http://docs.unity3d.com/ScriptReference/Caching-expirationDelay.html

//http://docs.unity3d.com/ScriptReference/WWW.LoadFromCacheOrDownload.html
//http://docs.unity3d.com/ScriptReference/WWW-assetBundle.html
//http://docs.unity3d.com/ScriptReference/WWW-bytes.html

//NOTE: About CRC (Assets Bundles)
//http://docs.unity3d.com/ScriptReference/WWW.LoadFromCacheOrDownload.html
//http://docs.unity3d.com/Manual/SecuritySandbox.html

public class AssetBundlesHelper : MonoBehaviour
{
    /// <summary>
    /// Listeners get the raw request progress from 0 to 1 along with the start and end of the slice
    /// of an overall bar that this load owns, and must map the progress into that slice themselves.
    /// </summary>
    public delegate void AssetDownloadProgressAction(float process,float startProcess,float endProcess);
    public static event AssetDownloadProgressAction OnAssetDownloadProgress;

    public static AssetBundlesHelper instance;
    /// <summary>
    /// Seconds of unchanged progress that count as a stall; each loader resets its counter to zero
    /// whenever progress moves.
    /// </summary>
    public float timeOut = 5;

    void Awake()
    {
        instance = this;
    }

    public void GetAsset<T>(string bundleURL, int version, string assetName, Action<object,int> result,float startProcess=0,float endProcess=1,bool unloadsAllAssetsInIheBundle=false)
    {
        // The coroutine belongs to this component, so it stops, and the callback never runs, if
        // the GameObject is disabled or destroyed first.
        StartCoroutine(DoGetAsset<T>(bundleURL, version, assetName, result,startProcess,endProcess, unloadsAllAssetsInIheBundle));
    }

    public IEnumerator DoGetAsset<T>(string bundleURL, int version, string assetName, Action<object,int> result, float startProcess=0, float endProcess = 1, bool unloadsAllAssetsInIheBundle = false)
    {
        UILogView.Log("DoGetAsset: " + bundleURL + " " + version + " " + assetName + " " + typeof(T));

        // LoadFromCacheOrDownload needs the cache system to be ready, so a frame is yielded until
        // it is.
        while (!Caching.ready)
            yield return null;

        // An empty or null name is rejected before any network work starts; every exit of this
        // coroutine calls result exactly once.
        if (string.IsNullOrEmpty(assetName))
        {
            UILogView.LogError("DoGetAsset: Error assetName NULL");
            result(null, (int)AssetBundleStatus.AssetNull);
            yield break;
        }

        // The version number keys the cache: a cached URL and version pair loads from disk, while
        // a new version downloads again.
        using (WWW www = WWW.LoadFromCacheOrDownload(bundleURL, version))
        {
            float elapsedTime = 0f;
            float lastProcess = 0f;

            while (!www.isDone)
            {
                // With timeOut 5, if progress sits at 0.4 over frames that add up to 5 seconds,
                // the request is dropped with TimeOut; any change in progress restarts the count
                // from zero.
                if (lastProcess == www.progress)
                    elapsedTime += Time.deltaTime;
                else
                {
                    elapsedTime = 0;
                    lastProcess = www.progress;
                }

                if (OnAssetDownloadProgress != null)
                    OnAssetDownloadProgress(www.progress, startProcess, endProcess);

                if (elapsedTime >= timeOut)
                {
                    UILogView.LogError("DoGetAsset: Error time out");
                    result(null, (int)AssetBundleStatus.TimeOut);
                    yield break;
                }

                yield return null;
            }

            //NOTE: The web page was not found.-
            //faulty URL for you: invalid URL or unavailable.
            if (!string.IsNullOrEmpty(www.error))
            {
                UILogView.LogError("DoGetAsset: Error " + www.error);
                // Only the host-resolution message is treated as having no connection; any other
                // error reports NotFound.
                if (www.error.Contains("Couldn't resolve host name"))
                    result(null, (int)AssetBundleStatus.NotInternet);
                else
                    result(null, (int)AssetBundleStatus.NotFound);
                yield break;
            }

            if (www.isDone && www.assetBundle != null)
            {
                AssetBundle assetBundle = www.assetBundle;

                string[] names = assetBundle.GetAllAssetNames();
                // Matching is by substring, so "song" is accepted when a bundle path such as
                // "assets/song1.prefab" contains it, while the load below still asks for assetName
                // itself.
                if (names.Any(x => x.Contains(assetName)))
                {
                    //Only by loading it asynchronously you can get Completion events.
                    AssetBundleRequest request = assetBundle.LoadAssetAsync<T>(assetName);
                    // The request is polled once per frame until done; the final progress event of
                    // 1 is raised only when an asset was actually loaded.
                    while (!request.isDone)
                        yield return null;

                    if (request.isDone && request.asset != null)
                    {
                        if (OnAssetDownloadProgress != null)
                            OnAssetDownloadProgress(1, startProcess, endProcess);

                        UILogView.Log("DoGetAsset: Done " + assetName + " ");
                        result(request.asset, (int)AssetBundleStatus.Succeeded);
                    }
                    else
                    {
                        UILogView.LogError("DoGetAsset: Error " + assetName + " asset NULL");
                        result(null, (int)AssetBundleStatus.AssetNull);
                    }
                }
                else
                {
                    UILogView.LogError("DoGetAsset: Error " + assetName + " not found in AssetBundle");
                    result(null, 5);
                }

                // The unload runs after result returns. With unloadsAllAssetsInIheBundle true, the
                // asset just handed to the callback is destroyed too, so the callback must finish
                // with it synchronously.
                assetBundle.Unload(unloadsAllAssetsInIheBundle);
            }

            else
            {
                UILogView.LogError("Download: Error assetBundle NULL");
                result(null, 8);
            }
        }

        yield break;
    }

    public bool IsCached(string bundleURL, int version)
    {
        // Checks the versioned bundle cache, unlike the single-argument overload, which checks for
        // a raw file in persistentDataPath.
        return Caching.IsVersionCached(bundleURL, version);
    }

    //Load local file
    public IEnumerator DoGetContent<T>(string bundleURL, string fileName, Action<object, int> result,float startProcess = 0, float endProcess = 1)
    {
        bool fileIsExisted = true;
        float elapsedTime = 0f;
        float lastProcess = 0f;
        string path =Application.persistentDataPath + "/" + fileName;

        float endDownloadProcess = endProcess;

        if (!File.Exists(path))
        {
            UILogView.Log("DoGetContent: Online " + bundleURL + " " + fileName + " " + typeof(T));
            fileIsExisted = false;
            endDownloadProcess = endProcess * 0.75f;

            using (WWW www = new WWW(bundleURL))
            {
                // The loop waits for both isDone and full progress, with the same stall-based
                // time-out as the bundle loaders.
                while (!www.isDone || www.progress < 1)
                {
                    if (lastProcess == www.progress)
                        elapsedTime += Time.deltaTime;
                    else
                    {
                        elapsedTime = 0;
                        lastProcess = www.progress;
                    }

                    if (OnAssetDownloadProgress != null)
                        OnAssetDownloadProgress(www.progress, startProcess, endDownloadProcess);

                    //time out
                    if (elapsedTime >= timeOut)
                    {
                        UILogView.LogError("DoGetContent: Error time out");
                        result(null, (int)AssetBundleStatus.TimeOut);
                        yield break;
                    }

                    yield return null;
                }

                //NOTE: The web page was not found.-
                //faulty URL for you: invalid URL or unavailable.
                if (!string.IsNullOrEmpty(www.error))
                {
                    UILogView.LogError("DoGetContent: Error " + www.error);
                    if (www.error.Contains("Couldn't resolve host name"))
                        result(null, (int)AssetBundleStatus.NotInternet);
                    else
                        result(null, (int)AssetBundleStatus.NotFound);
                    yield break;
                }

                // An empty body counts as a failure, so a zero-length file is never written.
                if (www.isDone && www.bytes.Length>0)
                {
                    UILogView.Log("DoGetContent: isDone: " + fileName + " Length: " + www.bytes.Length);

                    byte[] bytes = www.bytes;
                    if (File.Exists(path))
                    {
                        // Truncate clears the old content before the write, so no stale bytes
                        // remain past the new length.
                        using (FileStream file = File.Open(path, FileMode.Truncate))
                        {
                            file.Write(bytes, 0, bytes.Length);
                            file.Close();
                            UILogView.Log("DoGetContent: Override Done: "+fileName+"\n"+path);
                        }
                    }
                    else
                    {
                        using (FileStream file = File.Create(path))
                        {
                            file.Write(bytes, 0, bytes.Length);
                            file.Close();
                            UILogView.Log("DoGetContent: Create Done: " + fileName + "\n" + path);
                        }
                    }

                    // If the new file is not visible yet, one frame is yielded; the check below
                    // then either reads it or reports AssetNull.
                    if (!File.Exists(path))
                    {
                        UILogView.LogError("Wait: File.Exists: " + fileName);
                        yield return null;
                    }
                }
                else
                {
                    UILogView.LogError("DoGetContent: Error assetBundle NULL");
                    result(null, 8);
                    yield break;
                }
            }
        }

        // Reached both after a successful download and when the file was already on disk; a
        // successful download sends no result of its own.
        if (File.Exists(path))
        {
            UILogView.Log("DoGetContent Local: " + bundleURL + " " + fileName + " " + typeof(T));

            float endLoadLocalProcess = endProcess - endDownloadProcess;

            WWW localWWW = new WWW("file:///" + path);
            while (!localWWW.isDone || localWWW.progress < 1)
            {
                // elapsedTime and lastProcess start from the values the download loop left behind.
                if (lastProcess == localWWW.progress)
                    elapsedTime += Time.deltaTime;
                else
                {
                    elapsedTime = 0;
                    lastProcess = localWWW.progress;
                }

                if (OnAssetDownloadProgress != null)
                    OnAssetDownloadProgress(localWWW.progress, endDownloadProcess, endProcess);

                //time out
                if (elapsedTime >= timeOut)
                {
                    UILogView.LogError("LoadLocalContent: Error time out");
                    localWWW.Dispose();
                    result(null, (int)AssetBundleStatus.TimeOut);
                    yield break;
                }

                yield return null;
            }

            if (!string.IsNullOrEmpty(localWWW.error))
            {
                UILogView.LogError("LoadLocalContent: Error " + fileName + " " + localWWW.error);
                localWWW.Dispose();
                result(null, (int)AssetBundleStatus.AssetNull);
                yield break;
            }

            if (OnAssetDownloadProgress != null)
                OnAssetDownloadProgress(1f, startProcess, endDownloadProcess);

            // The requested type picks the decoding. AudioClip and byte[] are extracted and the
            // request is disposed, while any other T receives the undisposed WWW itself, which the
            // callback then owns and must Dispose.
            if (typeof(T) == typeof(AudioClip))
            {
                // Decoded as a 2D, non-streaming clip. A zero-length clip marks the stored file as
                // unusable, so it is deleted and the next call downloads it again.
                AudioClip clip = localWWW.GetAudioClip(false, false);
                localWWW.Dispose();
                if (clip.length > 0)
                {
                    UILogView.Log("LoadLocalContent: Done " + fileName + " ");
                    result(clip, (int)AssetBundleStatus.Succeeded);
                }
                else
                {
                    UILogView.LogError("LoadLocalContent: Error Delete " + fileName + " ");
                    File.Delete(path);
                    result(null, (int)AssetBundleStatus.AssetNull);
                }
            }
            else if (typeof(T) == typeof(byte[]))
            {
                byte[] byteArray = localWWW.bytes;
                localWWW.Dispose();
                // An empty byte array gets the same treatment as an empty clip: the file is
                // deleted so the next call downloads it again.
                if (byteArray.Length > 0)
                {
                    UILogView.Log("LoadLocalContent: Done " + fileName + " ");
                    result(byteArray, (int)AssetBundleStatus.Succeeded);
                }
                else
                {
                    UILogView.LogError("LoadLocalContent: Error Delete " + fileName + " ");
                    File.Delete(path);
                    result(null, (int)AssetBundleStatus.AssetNull);
                }
            }
            else
                result(localWWW, (int)AssetBundleStatus.Succeeded);
        }
        else
        {
            // Reached only when the download phase left no file on disk.
            UILogView.LogError("LoadLocalContent: NotFound " + fileName + " ");
            result(null, (int)AssetBundleStatus.AssetNull);
        }
        yield break;
    }

    public bool IsCached(string fileName)
    {
        string path = Application.persistentDataPath + "/" + fileName;
        // Only checks that the file exists; it says nothing about whether its content is usable.
        return File.Exists(path);
    }

    public void Delete(string fileName)
    {
        string path = Application.persistentDataPath + "/" + fileName;
        // File.Delete does not throw for a missing file; any other exception is logged and
        // swallowed, so callers get no signal that the file remains.
        try
        {
            File.Delete(path);
        }
        catch (Exception e)
        {
            UILogView.LogError("Delete: " + e.Message);
        }
    }

    public void GetAssetBundle(string bundleURL, int version, Action<AssetBundle,int> result, float startProcess = 0, float endProcess = 1)
    {
        StartCoroutine(DoGetAssetBundle(bundleURL, version, result, startProcess, endProcess));
    }

    public IEnumerator DoGetAssetBundle(string bundleURL, int version, Action<AssetBundle,int> result, float startProcess=0, float endProcess = 1)
    {
        // Unlike DoGetAsset, this loads no asset, raises no progress events and never unloads: the
        // bundle handed to a successful result stays loaded until the caller unloads it.
        while (!Caching.ready)
            yield return null;

        using (WWW www = WWW.LoadFromCacheOrDownload(bundleURL, version))
        {
            float elapsedTime = 0f;
            float lastProcess = 0f;

            while (!www.isDone)
            {
                if (lastProcess == www.progress)
                    elapsedTime += Time.deltaTime;
                else
                {
                    elapsedTime = 0;
                    lastProcess = www.progress;
                }

                //time out
                if (elapsedTime >= timeOut)
                {
                    UILogView.LogError("DoGetAsset: Error time out");
                    result(null, (int)AssetBundleStatus.TimeOut);
                    yield break;
                }

                yield return null;
            }

            //NOTE: The web page was not found.-
            //faulty URL for you: invalid URL or unavailable.
            if (!string.IsNullOrEmpty(www.error))
            {
                UILogView.LogError("DoGetAssetBundle: Error " + www.error);
                if (www.error.Contains("Couldn't resolve host name"))
                    result(null, (int)AssetBundleStatus.NotInternet);
                else
                    result(null, (int)AssetBundleStatus.NotFound);
                yield break;
            }
            
            if (www.isDone && www.assetBundle != null)
            {
                UILogView.Log("DoGetAssetBundle: Done ");
                result(www.assetBundle, (int)AssetBundleStatus.Succeeded);   
            }

            else
            {
                UILogView.LogError("DoGetAssetBundle: Error  assetBundle NULL");
                result(null, 8);
            }
        }

        yield break;
    }

}
