using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes for a test, with a fresh persistent data folder and the output kept.</summary>
public class Play : IDisposable
{
    protected StringWriter Output;

    protected void Start(string scene, string playerName = "Tester")
    {
        Environment.SetEnvironmentVariable("MASTERSERVER_IP", "127.0.0.1");
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
        if (playerName != null) PlayerPrefs.SetString("Playername", playerName);
        Output = new StringWriter();
        Console.SetOut(Output);
        Host.Start(scene);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Do(command);
        Host.Wait(0);
    }

    protected static string Level { get { return Application.loadedLevelName; } }

    protected static T Find<T>(string name) where T : class { return GameObject.Find(name).GetComponent<T>(); }

    public void Dispose() { Scene.Quit(); }
}
