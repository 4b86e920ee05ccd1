using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes for a test, with a fresh persistent data folder and the output kept.</summary>
public class Play : IDisposable
{
    protected StringWriter Output;
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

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

    public void Dispose() { Scene.Quit(); CultureInfo.CurrentCulture = culture; }
}

/// <summary>Starts Game Scene in singleplayer.</summary>
public class InGame : Play
{
    protected World World { get { return Find<World>("World"); } }
    protected GameObject Player { get { return GameObject.Find("Player"); } }

    /// <summary>Starts Facility, the one map a player can select, from the singleplayer choice.</summary>
    protected void StartMap(bool bots = true, GraphicsQuality quality = GraphicsQuality.Medium, string inventory = null)
    {
        Start(Scenes.MapChoice);
        if (inventory != null) File.WriteAllText(Path.Combine(Application.persistentDataPath, "Test World_inventory.txt"), inventory);
        PlayerPrefs.SetInt("Quality", (int)quality);
        PlayerPrefs.SetString("WorldName", "Test World");
        SelectFacility();
        if (!bots) foreach (GameObject bot in GameObject.FindGameObjectsWithTag("Enemy")) UnityEngine.Object.Destroy(bot);
        Host.Wait(0.3f);
    }

    /// <summary>Clicks Facility's Select Button in the singleplayer choice: the click loads Game Scene at the end of
    /// its frame and the next frame starts it.</summary>
    protected static void SelectFacility() { Do("click \"Map Grid/Map Widget(Clone)/Select Button\"", "wait 0"); }

    /// <summary>The whole cell a position is in, as the world's blocks are read.</summary>
    protected static Vector3 Cell(Vector3 v) { return new Vector3(Mathf.Floor(v.x), Mathf.Floor(v.y), Mathf.Floor(v.z)); }

    /// <summary>Runs frames until every queued chunk is made.</summary>
    protected void WaitForChunks()
    {
        while (World.terrainToCreateList.Count > 0) Host.Wait(0);
    }
}
