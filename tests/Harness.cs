using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game: the start's scene in its own data folder, driven by the start's commands.</summary>
public class Game
{
    readonly List<string> log = new List<string>();

    public Game(Action<string> beforeBuild = null)
    {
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
