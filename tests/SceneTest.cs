using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's scene in a PlayerPrefs folder of its own and plays commands on it.</summary>
public abstract class SceneTest
{
    protected Game game;
    readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("guitar-test").FullName;
        Console.SetOut(output);
        game = Scene.Build();
    }

    /// <summary>Runs the player's commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (var command in commands) Player.Execute(command);
        return output.ToString();
    }

    protected static T Get<T>(string path) => Player.Find(path).GetComponent<T>();
    protected static GameObject Find(string path) => Player.Find(path);
}
