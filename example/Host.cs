// The host's frames and commands: what a player types, carried out between frames as Unity would feed the game.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Each Finger call takes the next id and never reuses one, so touches never share an id.
    /// </summary>
    static int nextFinger;

    /// <summary>Loads the named scene and runs its first frame.</summary>
    public static void Start(string scene)
    {
        // Ends and clears any scene already running and resets input. Scene builders are
        // registered only while none exist, so repeated starts do not register them twice.
        Scene.Quit();
        Scene.Clear();
        Input.Reset();
        if (Scene.Builders.Count == 0) Scenes.Register();
        Application.LoadLevel(scene);
        Scene.EndFrame();
        Scene.Frame();
    }

    /// <summary>Runs frames, about 60 a second, for that long (at least one frame).</summary>
    public static void Wait(float seconds)
    {
        // Each frame is padded to 16 ms, about 62 frames a second. The do-while always runs one
        // frame, so Wait(0) is exactly one frame. A quit ends the loop early.
        Stopwatch watch = Stopwatch.StartNew();
        do
        {
            long frameStart = watch.ElapsedMilliseconds;
            Scene.Frame();
            int rest = 16 - (int)(watch.ElapsedMilliseconds - frameStart);
            if (rest > 0) System.Threading.Thread.Sleep(rest);
        } while (watch.Elapsed.TotalSeconds < seconds && !Application.isQuitting);
    }

    /// <summary>Carries out one command of the README's table.</summary>
    public static void Do(string line)
    {
        // A quoted run becomes one word without its quotes: click "Select Button" 2 gives click,
        // Select Button, 2.
        List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();
        if (words.Count == 0) return;
        string arg = words.Count > 1 ? words[1] : string.Empty;
        // Only click and rclick read a third word, the count among objects of that name; the
        // default is the first.
        int nth = words[0].EndsWith("click") && words.Count > 2 ? int.Parse(words[2]) : 1;
        GameObject target = words.Count > 1 ? Find(arg, nth) : null;
        switch (words[0])
        {
            case "click":
            case "rclick":
                if (Missing(target, arg)) return;
                // rclick sends OnClick with touch id -2, and click sends it with -1; the id goes
                // back to -1 afterwards.
                UICamera.currentTouchID = words[0] == "click" ? -1 : -2;
                target.SendMessage("OnClick");
                UICamera.currentTouchID = -1;
                break;
            case "type":
                if (Missing(target, arg)) return;
                // Everything after the object's name becomes the text, quotes kept: type Input
                // hello world sets "hello world".
                Match text = Regex.Match(line, "^\\s*type\\s+(\"[^\"]*\"|\\S+)\\s?(.*)$");
                target.GetComponent<UIInput>().text = text.Groups[2].Value;
                break;
            case "key":
                // Pressed for one frame, then released.
                Input.PressKey(Key(arg));
                Wait(0);
                Input.ReleaseKey(Key(arg));
                break;
            case "hold":
                Input.PressKey(Key(arg));
                break;
            case "release":
                Input.ReleaseKey(Key(arg));
                break;
            case "touch":
                if (Missing(target, arg)) return;
                Rect r = target.GetComponent<GUITexture>().pixelInset;
                // Presses the centre of the button's pixelInset, held for the optional third word
                // in seconds.
                Finger(new Vector2(r.x + r.width / 2, r.y + r.height / 2), new Vector2(0, 0), words.Count > 2 ? Number(words[2]) : 0);
                break;
            case "drag":
                // Starts at 60% of the screen's width and height and moves by the two given
                // numbers.
                Finger(new Vector2(Screen.width * 0.6f, Screen.height * 0.6f), new Vector2(Number(words[1]), Number(words[2])), 0);
                break;
            case "wait":
                Wait(Number(arg));
                break;
            case "look":
                Look();
                break;
            case "where":
                if (!Missing(target, arg)) Console.WriteLine(arg + " is at " + target.transform.position);
                break;
            case "block":
                World world = GameObject.Find("World") ? GameObject.Find("World").GetComponent<World>() : null;
                // Reading a block needs a World whose cache has started.
                if (world == null || world.Cache == null || !world.Cache.Started) { Console.WriteLine("No world is loaded"); return; }
                Vector3 at = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                Console.WriteLine("Block at " + at + ": " + (BlockType)world.GetBlock(at));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>The Nth active object of that name or "A/B" path, in the scene's order.</summary>
    static GameObject Find(string path, int nth)
    {
        // Past the first match, the whole path must end in "/" plus the given path. "Slot 1"
        // therefore does not match "Inventory Slot 1". A count past the end gives null, and
        // Missing reports it.
        if (nth <= 1) return GameObject.Find(path);
        return Scene.Active.Where(go => ("/" + FullName(go.transform)).EndsWith("/" + path)).ElementAtOrDefault(nth - 1);
    }

    /// <summary>
    /// Builds the path from the root down, such as "Inventory Screen/Inventory Slot 1".
    /// </summary>
    static string FullName(Transform t) { return t.parent == null ? t.name : FullName(t.parent) + "/" + t.name; }

    static bool Missing(GameObject target, string name)
    {
        if (target == null) Console.WriteLine("No active object named " + name);
        return target == null;
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>A finger that begins at start, moves by move in the next frame, stays that long, and lifts.</summary>
    static void Finger(Vector2 start, Vector2 move, float seconds)
    {
        // The finger goes down in one frame, moves in the next, stays for the given seconds and
        // lifts in a last frame: three frames at least.
        int finger = nextFinger++;
        Input.SetTouch(finger, start, false);
        Wait(0);
        Vector2 end = new Vector2(start.x + move.x, start.y + move.y);
        Input.SetTouch(finger, end, false);
        Wait(seconds);
        Input.SetTouch(finger, end, true);
        Wait(0);
    }

    /// <summary>Prints the scene's name, then each active object that shows something, a line each.</summary>
    static void Look()
    {
        Console.WriteLine("Scene: " + Application.loadedLevelName);
        foreach (GameObject go in Scene.Active)
        {
            UILabel label = go.GetComponent<UILabel>();
            UISprite sprite = go.GetComponent<UISprite>();
            UIImageButton button = go.GetComponent<UIImageButton>();
            // Only the parent's name is prefixed, not the full path.
            string path = go.transform.parent == null ? go.name : go.transform.parent.name + "/" + go.name;
            if (label != null && label.enabled) Console.WriteLine(path + ": " + label.text.Replace("\n", " "));
            if (sprite != null && sprite.enabled) Console.WriteLine(path + ": [" + sprite.spriteName + "]");
            if (button != null && button.enabled) Console.WriteLine(path + ": [" + button.normalSprite + "]");
        }
    }
}
