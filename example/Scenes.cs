// The host's scenes: each holds the objects that the game's scripts look up by name, tag or field. Art is left out.
using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The scenes the code reaches only through a GoToScene or SplashScene setting.</summary>
    public const string AdScene = "Ad", MapChoice = "Singleplayer", Settings = "Settings";

    /// <summary>
    /// Each builder is keyed by the exact scene name that LoadLevel and GoToScene pass. LoadLevel
    /// logs a name with no entry here and ignores it, so any scene the game loads must be added
    /// here. A repeated key overwrites the earlier builder.
    /// </summary>
    public static void Register()
    {
        Scene.Builders["Splash"] = Splash;
        Scene.Builders[AdScene] = Ad;
        Scene.Builders["Set Name"] = SetName;
        Scene.Builders["Main Menu"] = MainMenu;
        Scene.Builders[Settings] = SettingsScene;
        Scene.Builders["Edit Class"] = EditClass;
        Scene.Builders[MapChoice] = Singleplayer;
        Scene.Builders["Server List"] = ServerListScene;
        Scene.Builders["Game Scene"] = Game;
        Scene.Builders["Connection Lost"] = () => Obj("Connection Lost").AddComponent<ConnectionLostScreen>();
        Prefabs();
    }

    /// <summary>
    /// The parent is set before localPosition so that x, y and z are taken relative to the parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// With shown set to false, only the UILabel is disabled, not its object, so scripts can still
    /// find the label by name while its text stays hidden. Please Wait and Loading start this way.
    /// </summary>
    static UILabel Label(string name, string text, GameObject parent = null, bool shown = true)
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        label.enabled = shown;
        return label;
    }

    /// <summary>
    /// The button gets no parent. Clicking it sends function to target, as in Ad, where both
    /// buttons call methods on the SplashAd's object.
    /// </summary>
    static UIButtonMessage Message(string name, GameObject target, string function)
    {
        UIButtonMessage button = Add<UIButtonMessage>(name);
        button.target = target;
        button.functionName = function;
        return button;
    }

    static void Splash()
    {
        GameObject splash = Obj("Splash");
        // AdScenes names a single scene, the one registered above under the AdScene constant.
        splash.AddComponent<SplashScene>().AdScenes = new[] { AdScene };
        splash.AddComponent<BackButton>();
    }

    static void Ad()
    {
        SplashAd ad = Add<SplashAd>("Splash Ad");
        ad.GoogleURL = "https://play.google.com/store/apps/details?id=com.example.advertised";
        ad.AmazonURL = "https://www.amazon.com/dp/B000000000";
        ad.IOSURL = "https://apps.apple.com/app/id000000000";
        Message("Ad Button", ad.gameObject, "OpenAd");
        Message("Skip Button", ad.gameObject, "NextScene");
        Add<CallAds>("Ads");
        // CallUnityAds and CallInterstatal share the Ad Manager object, so each can reach the
        // other with GetComponent.
        Add<CallUnityAds>("Ad Manager").gameObject.AddComponent<CallInterstatal>();
    }

    static void SetName()
    {
        Add<UIInput>("Name Input");
        Add<SetName>("OK Button");
        Add<BackButton>("Back");
    }

    static void MainMenu()
    {
        GameObject menu = Obj("Main Menu");
        menu.AddComponent<MainScreen>();
        menu.AddComponent<BackButton>();
        // Each Scene string must match a Builders key exactly. The constants keep Singleplayer and
        // Settings in step with Register.
        Add<GoToScene>("Multiplayer Button").Scene = "Server List";
        Add<GoToScene>("Singleplayer Button").Scene = MapChoice;
        Add<GoToScene>("Edit Class Button").Scene = "Edit Class";
        Add<GoToScene>("Settings Button").Scene = Settings;
        Add<OpenStore>("Store Button");
        Label("Please Wait", "Please Wait", null, false);
    }

    static void SettingsScene()
    {
        // This makes one SetGraphics object for each GraphicsQuality value, named "Graphics " plus
        // the value's name. Adding a value to the enum therefore adds an object here with no other
        // change.
        foreach (GraphicsQuality quality in Enum.GetValues(typeof(GraphicsQuality)))
            Add<SetGraphics>("Graphics " + quality).Quality = quality;
        foreach (Sensitivity sensitivity in Enum.GetValues(typeof(Sensitivity)))
            Add<SetSensitivity>("Sensitivity " + sensitivity).Sensitivity = sensitivity;
        Add<BackButton>("Back");
    }

    static void EditClass()
    {
        GunList list = Add<GunList>("Gun List");
        // Resources.Load first looks for a .txt or .bytes file at the path. Failing that, it
        // returns what was registered under the path, as Widget does, or null. A text file of that
        // name would come back as a TextAsset, and this cast would then throw.
        list.GunWidget = (GameObject)Resources.Load("Widgets/Gun");
        list.GunGrid = Add<UIGrid>("Gun Grid").gameObject;
        list.DraggablePanel = Add<UIDraggablePanel>("Gun Panel");
        list.GunDropPrefab = (GameObject)Resources.Load("Gun Drop");
        Add<BackButton>("Back");
    }

    static void Singleplayer()
    {
        MapList list = Add<MapList>("Map List");
        list.MapWidget = (GameObject)Resources.Load("Widgets/Map");
        list.MapGrid = Add<UIGrid>("Map Grid").gameObject;
        list.DraggablePanel = Add<UIDraggablePanel>("Map Panel");
        Label("Loading", "Loading", null, false);
        Add<UIInput>("World Name");
        Add<StartNewWorldButton>("Start New World");
        Add<BackButton>("Back");
    }

    static void ServerListScene()
    {
        ServerList list = Add<ServerList>("Server List");
        list.ServerWidget = (GameObject)Resources.Load("Widgets/Server");
        list.ServerGrid = Add<UIGrid>("Server Grid").gameObject;
        list.DraggablePanel = Add<UIDraggablePanel>("Server Panel");
        Label("Searching", "Searching");
        Add<QuitServerList>("Quit Server List");
        Add<BackButton>("Back");
    }

    /// <summary>A list widget: a draggable root holding the labels and parts the list fills in.</summary>
    static void Widget(string path, string[] labels, params (string name, Type type)[] parts)
    {
        // The name is the part after the first slash, so "Widgets/Gun" gives "Gun Widget". With no
        // slash, IndexOf gives -1 and the whole path is kept.
        GameObject widget = Obj(path.Substring(path.IndexOf('/') + 1) + " Widget");
        widget.AddComponent<UIDragPanelContents>();
        foreach (string label in labels) Label(label, string.Empty, widget);
        // Each part becomes a child object of the given name, carrying one component of the given
        // type.
        foreach ((string name, Type type) in parts) Obj(name, widget).AddComponent(type);
        // Register runs last because it walks the widget's children as they are at that moment and
        // takes each out of the scene. A child added after this call would stay in the scene.
        Resources.Register(path, widget);
    }
}
