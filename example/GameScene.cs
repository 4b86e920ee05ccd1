// The host's Game Scene and the prefabs and placeholder models it registers: the objects the game's scripts look
// up, with the fields their inspector settings need. Art is a blank placeholder.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The ten block types the Block Picker offers. Game adds one "Pick &lt;type&gt;" button for
    /// each, in this order, so a change here changes the picker's buttons and their names.
    /// </summary>
    static readonly BlockType[] PickerBlocks = {
        BlockType.Dirt, BlockType.Grass, BlockType.Stone, BlockType.Wood, BlockType.Plank, BlockType.Sand,
        BlockType.Glass, BlockType.RedBricks, BlockType.GreyBricks, BlockType.Concrete
    };

    /// <summary>
    /// Every Weapon value except None, in enum order, built anew on each read. Gun models,
    /// iron-sights sprites and the first-person gun objects all come from it, so a new Weapon value
    /// gets all three.
    /// </summary>
    static Weapon[] Weapons { get { return Enum.GetValues(typeof(Weapon)).Cast<Weapon>().Where(w => w != Weapon.None).ToArray(); } }

    /// <summary>
    /// Builds the prefabs and registers them under the paths that game scripts load;
    /// NetworkManager, for one, loads "Remote Player". Game loads "Chunk" from here, so this must
    /// run before Game builds the World.
    /// </summary>
    static void Prefabs()
    {
        Widget("Widgets/Gun", new[] { "Name" }, ("Gun Drop", typeof(GunDrop)), ("Select Button", typeof(SelectWeaponButton)));
        Widget("Widgets/Map", new[] { "Name" }, ("Map Image", typeof(UISprite)), ("Select Button", typeof(SelectMapButton)), ("Buy Button", typeof(OpenStore)));
        // ServerList fills the address and game type of the Connect Button in this widget, and
        // ConnectButton then joins that server.
        Widget("Widgets/Server", new[] { "Name", "IP Address", "Players", "Map", "Game Type" }, ("Connect Button", typeof(ConnectButton)), ("Map Image", typeof(UISprite)));

        // One model per weapon, registered as "Gun Models/<weapon>", each carrying a 0.3-second
        // sound.
        foreach (Weapon weapon in Weapons) Resources.Register("Gun Models/" + weapon, Sound(Obj(weapon.ToString()), 0.3f).gameObject);

        // The trigger box is 1.5 a side, so touching a drop raises trigger events and does not
        // block movement. The same object is registered and also handed to the bot at
        // GunDropPrefab.
        BoxCollider drop = Add<BoxCollider>("Gun Drop");
        drop.isTrigger = true;
        drop.size = new Vector3(1.5f, 1.5f, 1.5f);
        drop.gameObject.AddComponent<GunDrop>();
        Resources.Register("Gun Drop", drop.gameObject);

        // Chunk.Draw finds MeshFilter and Renderer through GetComponent on its own object, so both
        // must sit beside Chunk. The "Ground" material gets its texture from the World when a
        // chunk draws.
        GameObject chunk = Obj("Chunk");
        chunk.AddComponent<Chunk>();
        chunk.AddComponent<MeshFilter>();
        chunk.AddComponent<Renderer>().material = new Material("Ground");
        Resources.Register("Chunk", chunk);
        Resources.Register("Misc/FlashMaterial", new Material("Flash"));

        // The bot's Mob takes the "Side Boxes" child that Actor made, found by that name, so
        // renaming it in Actor leaves BoundingBoxes null.
        GameObject bot = Actor("Bot", "Enemy");
        Mob mob = bot.AddComponent<Mob>();
        mob.Model = Obj("Model", bot);
        // Four named clips; Anim makes "walk" the default because it comes first.
        Anim(mob.Model, "walk", "fire", "hit", "die");
        mob.WeaponsObject = Obj("Weapons", mob.Model, 0.3f, 0, 0.3f);
        mob.BoundingBoxes = bot.transform.Find("Side Boxes");
        mob.GunDropPrefab = drop.gameObject;
        bot.AddComponent<HealthController>();
        Resources.Register("Mobs/Bot", bot);

        // Unlike the bot, this is not built with Actor and has no Rigidbody or AABBController.
        // NetworkManager moves it by setting TargetPosition from UpdatePos packets. It keeps the
        // same 0.8 by 1.8 by 0.8 box and the "Enemy" tag.
        GameObject remote = Obj("Remote Player");
        remote.tag = "Enemy";
        remote.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.8f, 0.8f);
        RemotePlayer player = remote.AddComponent<RemotePlayer>();
        player.Model = Obj("Model", remote);
        Anim(player.Model, "walk", "fire", "hit", "die");
        player.WeaponsObject = Obj("Weapons", player.Model, 0.3f, 0, 0.3f);
        // Here BoundingBoxes is a new empty child, not the Side Boxes an actor has.
        player.BoundingBoxes = Obj("Bounding Boxes", remote).transform;
        Resources.Register("Remote Player", remote);
    }

    /// <summary>A player or bot: a body that AABBController moves, with its boxes.</summary>
    static GameObject Actor(string name, string tag)
    {
        // The Player and the bot share this body: a Rigidbody, a 0.8 by 1.8 by 0.8 collider and an
        // AABBController.
        GameObject actor = Obj(name);
        actor.tag = tag;
        actor.AddComponent<Rigidbody>();
        actor.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.8f, 0.8f);
        AABBController controller = actor.AddComponent<AABBController>();
        // AABBController gets the Side Boxes parent and six boxes. North, South, East and West sit
        // under Side Boxes, while Bottom and Top hang straight off the actor.
        GameObject sides = Obj("Side Boxes", actor, 0, -0.7f, 0);
        controller.SideBoxes = sides.transform;
        controller.BoundingBox_North = Obj("North", sides, 0, 0, 0.5f).transform;
        controller.BoundingBox_South = Obj("South", sides, 0, 0, -0.5f).transform;
        controller.BoundingBox_East = Obj("East", sides, 0.5f, 0, 0).transform;
        controller.BoundingBox_West = Obj("West", sides, -0.5f, 0, 0).transform;
        controller.BoundingBox_Bottom = Obj("Bottom", actor, 0, -1, 0).transform;
        controller.BoundingBox_Top = Obj("Top", actor, 0, 1, 0).transform;
        return actor;
    }

    static Animation Anim(GameObject go, params string[] clips)
    {
        // Adds one new clip per name and makes the first the default. An empty list throws at
        // clips[0].
        Animation animation = go.AddComponent<Animation>();
        animation.clips = clips.Select(c => new AnimationClip(c)).ToArray();
        animation.clip = animation.clips[0];
        return animation;
    }

    static AudioSource Sound(GameObject go, float length)
    {
        // The clip takes the object's name and the given length.
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip(go.name, length);
        return source;
    }

    static UISprite Sprite(string name, GameObject parent = null, bool shown = true)
    {
        // The sprite name equals the object name, so Host's look command prints "[name]". If shown
        // is false the sprite starts disabled, as Blood and the iron sights do.
        UISprite sprite = Add<UISprite>(name, parent);
        sprite.spriteName = name;
        sprite.enabled = shown;
        return sprite;
    }

    static T Touch<T>(string name, float x, float y, float size = 100) where T : MonoBehaviour, new()
    {
        // The GUITexture's pixelInset is a square of the given size at x, y. Host's touch command
        // presses its centre: Move Forward at 120, 220, size 100, is touched at 170, 270.
        T button = Add<T>(name);
        button.gameObject.AddComponent<GUITexture>().pixelInset = new Rect(x, y, size, size);
        return button;
    }

    static UIImageButton[] Slots(string name, int count, GameObject parent, Type kind)
    {
        // Makes count buttons named "<name> 1" to "<name> <count>". Each gets the given component
        // and an "Amount" label reading "0". Inventory Slot 3's label can be reached as "Inventory
        // Slot 3/Amount".
        UIImageButton[] slots = new UIImageButton[count];
        for (int i = 0; i < count; i++)
        {
            slots[i] = Add<UIImageButton>(name + " " + (i + 1), parent);
            slots[i].gameObject.AddComponent(kind);
            Label("Amount", "0", slots[i].gameObject);
        }
        return slots;
    }

    static void Game()
    {
        // The windows are made active, for UIManager to find and hide them at its start.
        Add<UIManager>("UI Manager");
        GameObject menu = Obj("Menu Screen");
        Add<CancelMenu>("Cancel", menu);
        Add<SaveButton>("Save", menu);
        Add<RespawnButton>("Respawn", menu);
        Add<QuitMatch>("Quit", menu);
        Add<ChangeTeamButton>("Change Team", menu);
        GameObject picker = Obj("Block Picker");
        // Each picker button carries the block it selects.
        foreach (BlockType block in PickerBlocks)
            Add<UIImageButton>("Pick " + block, picker).gameObject.AddComponent<BlockPickerButton>().Block = block;
        GameObject pickUp = Obj("Pick Up Weapon");
        pickUp.AddComponent<PickUpGun>();
        Label("Label", string.Empty, pickUp);
        Label("Reload Prompt", "Tap to reload").gameObject.AddComponent<ReloadPrompt>();
        GameObject inventory = Obj("Inventory Screen");
        inventory.AddComponent<InventoryScreen>().SlotButtons = Slots("Inventory Slot", 16, inventory, typeof(InventoryButton));
        GameObject crafting = Obj("Crafting Screen");
        CraftingScreen craftingScreen = crafting.AddComponent<CraftingScreen>();
        craftingScreen.SlotButtons = Slots("Craft Slot", 9, crafting, typeof(CraftingSlotButton));
        craftingScreen.Title = Label("Title", string.Empty, crafting);
        Add<UIImageButton>("Outcome Button", crafting).gameObject.AddComponent<CraftButton>();
        Add<CraftCancel>("Craft Cancel", crafting);
        Add<CloseCraftingScreen>("Craft Close", crafting);

        // NetworkManager finds "HUD Message" by this name for Message packets, so the name must
        // stay.
        Label("HUD Message", string.Empty).gameObject.AddComponent<HUDMessage>();
        Sprite("Crosshair");
        Sprite("Ring");
        Sprite("Blood", null, false);
        Obj("Sparks");
        // One hidden iron-sights sprite per weapon, named "IronSights-<weapon>" and tagged
        // "IronSights".
        foreach (Weapon weapon in Weapons)
        {
            UISprite sights = Sprite("IronSights-" + weapon, null, false);
            sights.gameObject.tag = "IronSights";
            sights.gameObject.AddComponent<ReturnIronSights>();
        }
        GUITexture damage = Add<GUITexture>("DamageIndicator");
        // Red with alpha zero, so the indicator shows nothing at first.
        damage.color = new Color(1, 0, 0, 0);
        damage.gameObject.AddComponent<TextureFader>();
        Add<UIImageButton>("Current Block");
        GameObject hotBar = Obj("Hot Bar");
        // Four slots. Slot i holds index i and key Alpha1 + i, so slot 0 answers to key 1 and slot
        // 3 to key 4, because the Alpha keys are consecutive.
        UIImageButton[] hotBarSlots = new UIImageButton[4];
        for (int i = 0; i < hotBarSlots.Length; i++)
        {
            hotBarSlots[i] = Add<UIImageButton>("Hot Bar " + (i + 1), hotBar);
            HotBarButton slot = hotBarSlots[i].gameObject.AddComponent<HotBarButton>();
            slot.Slot = i;
            slot.Key = KeyCode.Alpha1 + i;
        }
        hotBar.AddComponent<HotBar>().SlotButtons = hotBarSlots;
        GameObject ammo = Obj("Ammo Display");
        ammo.AddComponent<AmmoDisplay>();
        Label("Label", string.Empty, ammo);
        ToggleBlockPicker toggle = Add<ToggleBlockPicker>("Toggle Block Picker");
        toggle.Amount = Label("Amount", string.Empty, toggle.gameObject);
        Add<ToggleInventory>("Toggle Inventory");
        Add<ToggleMenu>("Toggle Menu");
        foreach (string sound in new[] { "Sound - Dry Fire", "Destroy Sound", "Build Sound", "Sound - Reload" }) Sound(Obj(sound), 0.5f);

        // The four move pads form a cross around 120, 120, each 100 pixels wide. Shoot is larger,
        // 120, at the right-hand side.
        Touch<MoveButton>("Move Forward", 120, 220).direction = MoveDirection.Forward;
        Touch<MoveButton>("Move Back", 120, 20).direction = MoveDirection.Backwards;
        Touch<MoveButton>("Move Left", 20, 120).direction = MoveDirection.Left;
        Touch<MoveButton>("Move Right", 220, 120).direction = MoveDirection.Right;
        Touch<ButtonShoot>("Button Shoot", 1140, 60, 120);
        Touch<ButtonBuild>("Button Build", 1140, 220);
        Touch<ButtonScope>("Button Scope", 1000, 60);
        Touch<JumpButton>("Jump Button", 1000, 220);

        World world = Add<World>("World");
        world.ChunkPrefab = (GameObject)Resources.Load("Chunk");
        // One 16 by 16 texture per BlockType value, in enum order, each named after its type.
        world.Textures = Enum.GetValues(typeof(BlockType)).Cast<BlockType>().Select(b => new Texture2D(16, 16) { name = b.ToString() }).ToArray();
        world.SkyBoxes = new[] { new Material("Sky") };

        // NetworkManager finds this object as "Player". The camera is tagged MainCamera so that
        // Camera.main, which SendPosition reads, is this camera.
        GameObject player = Actor("Player", "Player");
        GameObject camera = Obj("Main Camera", player, 0, 0.6f, 0);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<GrayscaleEffect>().enabled = false;
        Add<Camera>("Weapons Camera", camera);
        GameObject model = Obj("Model", camera, 0.3f, -0.3f, 0.5f);
        Anim(model, "fire");
        // WeaponsManager gets these per-weapon objects as WeaponsObject and the model as Model;
        // PlayerController gets the same model.
        GameObject guns = Obj("Weapons", model);
        foreach (Weapon weapon in Weapons) Sound(Obj(weapon.ToString(), guns), 0.3f);
        player.AddComponent<HealthController>();
        player.AddComponent<Inventory>();
        WeaponsManager weapons = player.AddComponent<WeaponsManager>();
        weapons.WeaponsObject = guns.transform;
        weapons.Model = model;
        player.AddComponent<PlayerController>().Model = model;
        Sound(player, 0.3f);
        player.AddComponent<FootSteps>().WalkSounds = new[] { new AudioClip("Step", 0.3f) };

        // NetworkManager's Start looks up "World" and "Player" by name, and both are built earlier
        // in this method.
        Add<NetworkManager>("Network Manager");
        Add<CallUnityAds>("Ad Manager");
    }
}
