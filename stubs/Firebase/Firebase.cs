// Stand-in for the Firebase Unity SDK (app, auth and realtime database; not served for plain .NET):
// a small working database read from a local JSON document, whose location (a file path or a file://
// URL) is set through FirebaseEditorExtensions.SetEditorDatabaseUrl (FirebaseHelper.url).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public class AppOptions
    {
        /// <summary>The location of the database's JSON document; null until set.</summary>
        public Uri DatabaseUrl { get; set; }
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        public AppOptions Options { get; } = new AppOptions();

        /// <summary>Nothing to install here: always Available.</summary>
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(CheckDependencies());
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        /// <summary>A file path (absolute, or relative to the working folder) or a file:// URL.</summary>
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                uri = new Uri(Path.GetFullPath(url));
            app.Options.DatabaseUrl = uri;
        }

        public static void SetEditorDatabaseUrl(this FirebaseApp app, Uri url)
        {
            app.Options.DatabaseUrl = url;
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuth
    {
    }

    public class FirebaseUser
    {
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference GetReference(string path)
        {
            return new DatabaseReference(path);
        }
    }

    public class DatabaseReference
    {
        readonly string[] path;

        internal DatabaseReference(string path)
        {
            this.path = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Reads the document on a thread-pool thread and walks the path. A missing path gives an empty
        /// snapshot; a missing or broken document gives a faulted task.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            Uri url = FirebaseApp.DefaultInstance.Options.DatabaseUrl;
            return Task.Run(() =>
            {
                if (url == null)
                    throw new InvalidOperationException("Firebase: no database URL is set");
                JsonNode node = JsonNode.Parse(File.ReadAllText(url.LocalPath));
                foreach (string key in path)
                    node = DataSnapshot.Child(node, key);
                return new DataSnapshot(path.Length > 0 ? path[path.Length - 1] : null, node);
            });
        }
    }

    public class DataSnapshot
    {
        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly JsonNode node;

        internal DataSnapshot(string key, JsonNode node)
        {
            Key = key;
            this.node = node;
        }

        public string Key { get; }

        public bool Exists => node != null;

        /// <summary>The node's JSON text, or null when the node does not exist.</summary>
        public string GetRawJsonValue()
        {
            return node?.ToJsonString(jsonOptions);
        }

        public long ChildrenCount
        {
            get
            {
                if (node is JsonObject o)
                    return o.Count;
                if (node is JsonArray a)
                    return a.Count;
                return 0;
            }
        }

        /// <summary>An object's members in document order, or an array's elements.</summary>
        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (node is JsonObject o)
                    return o.Select(p => new DataSnapshot(p.Key, p.Value)).ToList();
                if (node is JsonArray a)
                    return a.Select((v, i) => new DataSnapshot(i.ToString(), v)).ToList();
                return new List<DataSnapshot>();
            }
        }

        internal static JsonNode Child(JsonNode node, string key)
        {
            if (node is JsonObject o)
                return o.TryGetPropertyValue(key, out JsonNode value) ? value : null;
            if (node is JsonArray a && int.TryParse(key, out int index) && index >= 0 && index < a.Count)
                return a[index];
            return null;
        }
    }
}
