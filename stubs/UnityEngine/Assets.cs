// Stand-in for Unity's asset and data services: Resources from a folder beside the program, PCM WAV audio
// clips, audio sources that keep time with the frames (no sound is output: a device), WWW over HttpClient
// and file:///, asset bundles as zips of assets cached per url and version, and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Assets under the folder root (a setting), by path without extension: .wav files are
    /// AudioClips, any other file is a TextAsset.</summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)
                    && systemTypeInstance.IsAssignableFrom(AssetType(file)))
                    return CreateAsset(file, File.ReadAllBytes(file));
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir))
                return new Object[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => CreateAsset(f, File.ReadAllBytes(f))).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object =>
            new ResourceRequest(Load(path, typeof(T)));

        internal static Type AssetType(string fileName) =>
            string.Equals(Path.GetExtension(fileName), ".wav", StringComparison.OrdinalIgnoreCase) ? typeof(AudioClip) : typeof(TextAsset);

        internal static Object CreateAsset(string fileName, byte[] bytes)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            if (AssetType(fileName) == typeof(AudioClip))
                return AudioClip.FromWav(name, bytes);
            return new TextAsset(name, bytes);
        }
    }

    /// <summary>Completes when it is made.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; }

        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            // Unity finishes a ResourceRequest on a later frame, but here it is already done, with
            // its asset, before the caller can check it.
            isDone = true;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }
    }

    /// <summary>Samples of a PCM WAV file (8 or 16 bit), interleaved by channel.</summary>
    public class AudioClip : Object
    {
        internal float[] data = new float[0];

        public int channels { get; private set; } = 1;
        public int frequency { get; private set; }
        public int samples => data.Length / channels;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip()
        {
        }

        /// <summary>Fills data from offsetSamples on, wrapping to the start at the clip's end.</summary>
        /// <summary>A clip of the WAV bytes; bytes that are not PCM WAV give an empty clip, as Unity does.</summary>
        internal static AudioClip FromWav(string name, byte[] bytes)
        {
            var clip = new AudioClip { name = name };
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
                return clip;
            int bits = 0;
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                int size = BitConverter.ToInt32(bytes, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(bytes, body + 2);
                    clip.frequency = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToInt16(bytes, body + 14);
                }
                else if (id == "data" && (bits == 8 || bits == 16))
                {
                    int count = Math.Min(size, bytes.Length - body) / (bits / 8);
                    count -= count % clip.channels;
                    clip.data = new float[count];
                    for (int i = 0; i < count; i++)
                        clip.data[i] = bits == 8 ? (bytes[body + i] - 128) / 128f : BitConverter.ToInt16(bytes, body + 2 * i) / 32768f;
                }
                pos = body + size + (size & 1);
            }
            return clip;
        }
    }

    public enum FFTWindow
    {
        Rectangular,
        Triangle,
        Hamming,
        Hanning,
        Blackman,
        BlackmanHarris
    }

    /// <summary>Keeps the playhead of its clip: a playing source advances with unscaled frame time and stops
    /// at the clip's end unless it loops. No sound is output.</summary>
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> live = new List<AudioSource>();

        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float time;
        float vol = 1f;
        bool paused;

        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public bool isPlaying { get; private set; }

        static AudioSource()
        {
            Engine.OnFrame += Advance;
            Engine.OnReset += live.Clear;
        }

        static void Advance()
        {
            live.RemoveAll(s => s == null);
            foreach (var s in live)
            {
                if (!s.isPlaying || !s.isActiveAndEnabled)
                    continue;
                s.time += Time.unscaledDeltaTime;
                if (s.time >= s.clip.length)
                {
                    if (s.loop && s.clip.length > 0)
                        s.time %= s.clip.length;
                    else
                        s.Stop();
                }
            }
        }

        /// <summary>Plays from the current time.</summary>
        public void Play()
        {
            if (clip == null)
                return;
            isPlaying = true;
            paused = false;
            if (!live.Contains(this))
                live.Add(this);
            // Each Play writes a console line in this stub, while Unity's AudioSource logs
            // nothing.
            Debug.Log("[audio] play " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
            paused = false;
            time = 0f;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                isPlaying = true;
                paused = false;
            }
        }

        /// <summary>Magnitude spectrum of 2 * samples.Length clip samples of the channel around the playhead,
        /// windowed; zeros when not playing. samples.Length must be a power of two.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying)
                return;
            // samples.Length is not checked in this stub, so any length goes straight into Fft;
            // Unity accepts only a power of two from 64 to 8192 and logs an error otherwise.
            int n = samples.Length * 2;
            var re = new double[n];
            var im = new double[n];
            int ch = channel % clip.channels;
            int start = (int)(time * clip.frequency) - samples.Length;
            double sum = 0;
            for (int k = 0; k < n; k++)
            {
                double w = Window(window, k, n);
                sum += w;
                int frame = start + k;
                if (frame >= 0 && frame < clip.samples)
                    re[k] = clip.data[frame * clip.channels + ch] * w;
            }
            Fft(re, im);
            for (int k = 0; k < samples.Length; k++)
                samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / sum);
        }

        static double Window(FFTWindow window, int k, int n)
        {
            double x = 2 * Math.PI * k / (n - 1);
            switch (window)
            {
                case FFTWindow.Triangle:
                    return 1 - Math.Abs((k - (n - 1) / 2.0) / (n / 2.0));
                case FFTWindow.Hamming:
                    return 0.54 - 0.46 * Math.Cos(x);
                case FFTWindow.Hanning:
                    return 0.5 - 0.5 * Math.Cos(x);
                case FFTWindow.Blackman:
                    return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
                case FFTWindow.BlackmanHarris:
                    return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                default:
                    return 1;
            }
        }

        // In-place radix-2 FFT.
        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j |= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = i + k, b = a + len / 2;
                        double xr = re[b] * wr - im[b] * wi, xi = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - xr;
                        im[b] = im[a] - xi;
                        re[a] += xr;
                        im[a] += xi;
                    }
            }
        }
    }

    /// <summary>A request to an http(s) or file:/// url, made at once when it is created (HttpClient with the
    /// default proxy, so http_proxy is honoured).</summary>
    public class WWW : IDisposable
    {
        /// <summary>How long an http request may take (a setting).</summary>
        public static float timeoutSeconds = 10;

        readonly string url;
        AssetBundle bundle;
        bool bundleRead;

        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                ReadFile();
            else
                Download();
            // The whole request runs inside the constructor and blocks the caller, so isDone and
            // progress are final at once; Unity's WWW works in the background and they change over
            // later frames.
            isDone = true;
        }

        WWW(string url, byte[] bytes)
        {
            this.url = url;
            this.bytes = bytes;
            isDone = true;
        }

        void ReadFile()
        {
            string path = url.Substring("file://".Length).TrimStart('/');
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                path = "/" + path;
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (IOException)
            {
                error = "Couldn't open file " + path;
            }
        }

        void Download()
        {
            try
            {
                // Unity's WWW has no time limit of its own, but here a request is cancelled after
                // timeoutSeconds and reported as a timeout.
                using (var client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan })
                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                using (var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url), cancel.Token))
                {
                    var body = new MemoryStream();
                    response.Content.ReadAsStream(cancel.Token).CopyTo(body);
                    bytes = body.ToArray();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e)
            {
                if (e.HttpRequestError == HttpRequestError.NameResolutionError)
                    error = "Couldn't resolve host name";
                else if (e.HttpRequestError == HttpRequestError.ConnectionError)
                    error = "Cannot connect to destination host";
                else
                    error = e.Message;
            }
            catch (OperationCanceledException)
            {
                error = "Request timeout";
            }
        }

        /// <summary>The bytes as a WAV clip (an empty clip when they are not one).</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) => AudioClip.FromWav(Path.GetFileNameWithoutExtension(url), bytes);

        /// <summary>The bytes as a bundle (a zip of assets); null on an error or when they are not one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleRead && error == null)
                    bundle = AssetBundle.FromBytes(bytes);
                bundleRead = true;
                return bundle;
            }
        }

        /// <summary>Nothing to free: the request is complete when it is made.</summary>
        public void Dispose()
        {
        }

        /// <summary>Form-url-encoding: spaces as '+'.</summary>
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        /// <summary>The bundle from Caching's folder when that url and version were stored, else downloaded
        /// and stored there.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string path = Caching.PathOf(url, version);
            if (File.Exists(path))
                return new WWW(url, File.ReadAllBytes(path));
            var www = new WWW(url);
            if (www.assetBundle != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, www.bytes);
            }
            return www;
        }
    }

    /// <summary>Bundles downloaded by WWW.LoadFromCacheOrDownload, kept under persistentDataPath/Caching.</summary>
    public static class Caching
    {
        public static bool ready => true;

        public static bool IsVersionCached(string url, int version) => File.Exists(PathOf(url, version));

        internal static string PathOf(string url, int version) =>
            Path.Combine(Application.persistentDataPath, "Caching",
                Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant() + "_" + version);
    }

    /// <summary>Unity's bundle format can't be had: this bundle is a zip of assets, made as Resources makes
    /// them (.wav an AudioClip, any other file a TextAsset).</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly List<Object> loaded = new List<Object>();

        AssetBundle()
        {
        }

        internal static AssetBundle FromBytes(byte[] bytes)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    var bundle = new AssetBundle();
                    foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
                        using (var s = entry.Open())
                        {
                            var m = new MemoryStream();
                            s.CopyTo(m);
                            bundle.entries[entry.FullName] = m.ToArray();
                        }
                    return bundle;
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public string[] GetAllAssetNames() => entries.Keys.Select(k => k.ToLowerInvariant()).ToArray();

        /// <summary>The asset whose entry path, path without extension, file name or file name without
        /// extension is name (ignoring case) and whose kind is T; completes at once.</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            string key = entries.Keys.FirstOrDefault(k =>
                new[] { k, Path.ChangeExtension(k, null), Path.GetFileName(k), Path.GetFileNameWithoutExtension(k) }
                    .Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                && typeof(T).IsAssignableFrom(Resources.AssetType(k)));
            Object asset = null;
            if (key != null)
            {
                // Each call builds a new asset object from the stored bytes, while Unity hands
                // back the same object for an asset already loaded from the bundle.
                asset = Resources.CreateAsset(key, entries[key]);
                loaded.Add(asset);
            }
            return new AssetBundleRequest(asset);
        }

        /// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            entries.Clear();
            if (unloadAllLoadedObjects)
                foreach (var o in loaded)
                    o.destroyed = true;
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }

        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            isDone = true;
        }
    }

    /// <summary>FromJson fills the public instance fields named in the JSON; the others keep the values the
    /// constructor gave them.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            using (var doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                return (T)Fill(Activator.CreateInstance(typeof(T), true), doc.RootElement);
            }
        }

        static object Fill(object target, JsonElement json)
        {
            // Only public fields are filled here, while Unity also fills private fields marked
            // SerializeField.
            foreach (var field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (json.TryGetProperty(field.Name, out var value))
                    field.SetValue(target, Read(value, field.FieldType));
            return target;
        }

        static object Read(JsonElement json, Type type)
        {
            if (type == typeof(string))
                return json.GetString();
            if (type == typeof(bool))
                return json.GetBoolean();
            if (type.IsEnum)
                return Enum.ToObject(type, json.GetInt64());
            if (type == typeof(float) || type == typeof(double))
                return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsPrimitive)
                return Convert.ChangeType(json.GetDecimal(), type);
            if (type.IsArray)
            {
                var items = json.EnumerateArray().ToList();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(Read(items[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray())
                    list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            // Any nested class is filled in this stub, while Unity fills only nested types marked
            // Serializable and skips other such fields.
            return Fill(Activator.CreateInstance(type, true), json);
        }
    }
}
