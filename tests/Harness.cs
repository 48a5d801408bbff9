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
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        Debug.output = line => { lock (log) log.Add(line); };
        beforeBuild?.Invoke(Application.persistentDataPath);
        Scene.Build();
        Engine.Run(1);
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
}
