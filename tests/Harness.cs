using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game: the start's scene in its own data folder, driven by the start's commands.</summary>
public class Game
{
    readonly List<string> log = new List<string>();

    public Game(Action<string> beforeBuild = null)
    {
        System.Threading.ThreadPool.SetMinThreads(8, 8);
        Engine.Reset();
        GameUIManager.newTrackUnlock = 0;
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        Debug.output = line => { lock (log) log.Add(line); };
        beforeBuild?.Invoke(Application.persistentDataPath);
        Scene.Build();
        Engine.Run(1);
        Ready();
    }

    public void Do(params string[] commands)
    {
        foreach (var command in commands)
            Program.Run(command);
    }

    public string[] Log { get { lock (log) return log.ToArray(); } }

    public bool Saw(string text) => Log.Any(l => l.Contains(text));

    /// <summary>The texts on screen, as the start's look prints them.</summary>
    public string Look()
    {
        int from = Log.Length;
        Do("look");
        return string.Join("\n", Log.Skip(from));
    }

    public static T Find<T>(string name) where T : Component => Engine.All<T>().First(c => c.name == name);

    /// <summary>Runs frames (at most 10 s) until the carousel holds its cards: the database is read on other threads.</summary>
    void Ready()
    {
        for (int i = 0; i < 600 && Cards == 0; i++)
            Engine.Step();
    }

    /// <summary>A game reading the database document db.json of its data folder, written from json (null: none).</summary>
    public static Game WithDatabase(string json, Action<string> beforeBuild = null)
    {
        string old = Environment.GetEnvironmentVariable("GAME_DATABASE");
        try
        {
            return new Game(dir =>
            {
                beforeBuild?.Invoke(dir);
                if (json != null)
                    File.WriteAllText(Path.Combine(Application.persistentDataPath, "db.json"), json);
                Environment.SetEnvironmentVariable("GAME_DATABASE", Path.Combine(Application.persistentDataPath, "db.json"));
            });
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATABASE", old);
        }
    }

    public static int Cards => StageListView.instance.uiListView.content.childCount;
}

/// <summary>HTTP on 127.0.0.1: Files by the path's last part, else 404; as the proxy it answers the check URL.</summary>
public sealed class Server : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly Dictionary<string, byte[]> Files = new() { [""] = new byte[1] };
    public readonly List<string> Asked = new List<string>();
    public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

    public Server()
    {
        listener.Start();
        Task.Run(() =>
        {
            try
            {
                while (true)
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream);
                        var path = reader.ReadLine().Split(' ')[1];
                        while (reader.ReadLine() is { Length: > 0 }) { }
                        lock (Asked) Asked.Add(path.StartsWith("http") ? new Uri(path).AbsolutePath : path);
                        bool found = Files.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out var body);
                        body ??= new byte[0];
                        stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                        stream.Write(body);
                    }
            }
            catch (Exception) { }
        });
    }

    public void Dispose() => listener.Stop();
}

/// <summary>Answers ConnectionHelper's check URL from this machine: a local server as the HTTP proxy.</summary>
public sealed class LocalNet : IDisposable
{
    readonly Server server = new Server();
    readonly IWebProxy old = HttpClient.DefaultProxy;

    public LocalNet() => HttpClient.DefaultProxy = new WebProxy(server.Url);

    public void Dispose()
    {
        HttpClient.DefaultProxy = old;
        server.Dispose();
    }
}
