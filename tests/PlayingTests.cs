/*
 * Drives the player in Game Scene with scripted input commands and checks the resulting movement,
 * shooting, building, health, menu and sound state. Most tests call Ready first: it loads the map
 * without bots, waits until every queued chunk is made and puts the player at 8.5, 0.8, 8.5. Moved
 * measures the player's displacement over one Do call, so each movement assertion reads only its
 * own commands. Block and Put read and write World at world positions, so each test builds the
 * terrain it needs around that start point. The last two tests start the Set Name scene instead
 * and build their own objects to check a single component.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing in Game Scene on Facility without bots, the player put on the flat ground of the first spawn,
/// looking north (+z), with open air around; each test puts the blocks it needs.</summary>
public class PlayingTests : InGame
{
    /// <summary>
    /// These properties call GameObject.Find on every read, so after a restart of the map they
    /// follow the new Player object rather than the old one.
    /// </summary>
    AABBController Controller { get { return Player.GetComponent<AABBController>(); } }
    WeaponsManager Weapons { get { return Player.GetComponent<WeaponsManager>(); } }
    Inventory Inventory { get { return Player.GetComponent<Inventory>(); } }
    HealthController Health { get { return Player.GetComponent<HealthController>(); } }
    static string Hud { get { return Find<UILabel>("HUD Message").text; } }
    /// <summary>
    /// The tests treat a panel as shown exactly when GameObject.Find returns an object of that
    /// name.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }
    /// <summary>
    /// Block and Put convert between the BlockType enum and the numbers World stores, at the given
    /// world position.
    /// </summary>
    BlockType Block(float x, float y, float z) { return (BlockType)World.GetBlock(new Vector3(x, y, z)); }
    void Put(float x, float y, float z, BlockType block) { World.SetBlock(new Vector3(x, y, z), (byte)block); }

    void Ready()
    {
        // Bots are destroyed, so no enemy acts on the player during a test.
        StartMap(false);
        // Chunks are made before the player is moved, so the ground under the start point exists
        // when the player is put there.
        WaitForChunks();
        // The .5 offsets put the player in the middle of cell 8, 8, half a unit from the
        // neighbouring cells that tests fill with blocks.
        Player.transform.position = new Vector3(8.5f, 0.8f, 8.5f);
        // Lets the player settle on the ground before any movement is measured.
        Host.Wait(0.1f);
    }

    /// <summary>How far the player went while the commands ran.</summary>
    Vector3 Moved(params string[] commands)
    {
        Vector3 from = Player.transform.position;
        // Do ends with Host.Wait(0), so the difference also includes that extra frame.
        Do(commands);
        return Player.transform.position - from;
    }

    [Fact]
    public void KeysAndMoveButtonsWalkTheFourWaysAndQRunsOnUntilS()
    {
        Ready();
        // Walking for 0.3 s must cover 1.2 to 2 units, which is about 4 to 6.7 units per second.
        // The same window is used for each key and each move button.
        Assert.InRange(Moved("hold W", "wait 0.3", "release W").z, 1.2f, 2);
        Assert.InRange(Moved("hold S", "wait 0.3", "release S").z, -2, -1.2f);
        Assert.InRange(Moved("hold D", "wait 0.3", "release D").x, 1.2f, 2);
        Assert.InRange(Moved("hold A", "wait 0.3", "release A").x, -2, -1.2f);
        Assert.InRange(Moved("touch \"Move Forward\" 0.3").z, 1.2f, 2);
        Assert.InRange(Moved("touch \"Move Back\" 0.3").z, -2, -1.2f);
        Assert.InRange(Moved("touch \"Move Right\" 0.3").x, 1.2f, 2);
        Assert.InRange(Moved("touch \"Move Left\" 0.3").x, -2, -1.2f);
        // Q keeps running forward with no key held. After 0.3 s the player has covered 1.2 to 2
        // units, and a further 0.2 s with no input still covers 0.8 to 1.3. Once S is pressed, 0.2
        // s moves nothing.
        Assert.InRange(Moved("key Q", "wait 0.3").z, 1.2f, 2);
        Assert.InRange(Moved("wait 0.2").z, 0.8f, 1.3f);
        Do("key S");
        Assert.Equal(Vector3.zero, Moved("wait 0.2"));
    }

    [Fact]
    public void SpaceAndJumpButtonJumpOnlyFromTheGroundAndNotIntoACeiling()
    {
        Ready();
        // A jump rises 1 to 2 units within 0.25 s. The 1 s waits let the player land before the
        // next jump.
        Assert.InRange(Moved("key Space", "wait 0.25").y, 1, 2);
        Do("wait 1");
        Assert.InRange(Moved("touch \"Jump Button\"", "wait 0.25").y, 1, 2);
        Do("wait 1");
        // Lifting the player 3 units puts it in the air, where Space must not start a jump, so y
        // keeps dropping.
        Player.transform.position += Vector3.up * 3;
        Assert.True(Moved("key Space", "wait 0.1").y < 0);
        Do("wait 1");
        // Stone at 8, 2, 8 sits over the player's cell. Even with both jump inputs given, y must
        // stay exactly 0.
        Put(8, 2, 8, BlockType.Stone);
        Assert.Equal(0, Moved("key Space", "touch \"Jump Button\"", "wait 0.2").y);
    }

    [Fact]
    public void TabFliesWithSpaceRisingAndLeftShiftSinking()
    {
        Ready();
        // Once Tab turns on flying, holding Space for 0.4 s rises 1.6 to 2.6 units. A following
        // 0.3 s with no input leaves y unchanged, so the player does not fall while flying.
        Assert.InRange(Moved("key Tab", "hold Space", "wait 0.4", "release Space").y, 1.6f, 2.6f);
        Assert.Equal(0, Moved("wait 0.3").y);
        Assert.InRange(Moved("hold LeftShift", "wait 0.2", "release LeftShift").y, -1.4f, -0.8f);
    }

    [Fact]
    public void BlocksStopThePlayerAndAOneBlockStepIsClimbed()
    {
        Ready();
        // One-high stones at z 11 to 13 form a step. The two stones at z 14 form a wall two blocks
        // high. Stone at 9, 0, 8 sits directly to the player's right.
        for (int z = 11; z <= 13; z++) Put(8, 0, z, BlockType.Stone);
        Put(8, 1, 14, BlockType.Stone);
        Put(8, 2, 14, BlockType.Stone);
        Put(9, 0, 8, BlockType.Stone);
        // The stone to the right blocks D completely, so x moves by exactly 0.
        Assert.Equal(0, Moved("hold D", "wait 0.3", "release D").x);
        // Walking north climbs the step and stops at the wall. The centre ends at z 13.5 to 13.6,
        // and y of 1.5 to 2.1 is about one block above the start height of 0.8.
        Do("hold W", "wait 1.5", "release W");
        Assert.InRange(Player.transform.position.z, 13.5f, 13.6f);
        Assert.InRange(Player.transform.position.y, 1.5f, 2.1f);
    }

    [Fact]
    public void ADragOnTheRightTurnsTheViewByTheStoredSensitivity()
    {
        Ready();
        // At the default stored sensitivity, each unit of drag turns 0.375. So x 10 gives XRot
        // 3.75, and y -20 gives YRot +7.5, with the y sign reversed.
        Do("drag 10 -20");
        Assert.Equal(3.75f, Controller.XRot, 3);
        Assert.Equal(7.5f, Controller.YRot, 3);
        PlayerPrefs.SetInt("Sensitivity", (int)Sensitivity.VHigh);
        // The map is started again so the new controller reads the stored VHigh. Bots are removed
        // by hand because this path skips StartMap.
        Host.Start(Scenes.MapChoice);
        SelectFacility();
        foreach (GameObject bot in GameObject.FindGameObjectsWithTag("Enemy")) Object.Destroy(bot);
        Do("drag -10 0");
        // At VHigh, a drag of -10 gives -15, which is 1.5 per unit, four times the default.
        Assert.Equal(-15, Controller.XRot, 3);
    }

    [Fact]
    public void ShootingCountsTheClipDownAndBreaksTheFirstBlockOnTheAimAfterItsHP()
    {
        Ready();
        Put(8, 1, 12, BlockType.Stone);
        Put(8, 1, 13, BlockType.Stone);
        // Holding shoot for 0.9 s fires three rounds, taking the clip from 30 to 27, and the stone
        // still stands.
        Do("touch \"Button Shoot\" 0.9");
        Assert.Equal(27, Weapons.Ammo);
        Assert.Equal(BlockType.Stone, Block(8, 1, 12));
        // The fourth hit breaks the nearer stone at z 12 and leaves the one behind it. The label
        // shows clip and reserve as 26/180.
        Do("wait 0.3", "touch \"Button Shoot\"");
        Assert.Equal("26/180", Find<UILabel>("Ammo Display/Label").text);
        Assert.Equal(BlockType.Air, Block(8, 1, 12));
        Assert.Equal(BlockType.Stone, Block(8, 1, 13));
        Assert.True(Find<AudioSource>("Destroy Sound").isPlaying);
        // The sparks sit at the broken block's z of 12, compared to whole units.
        Assert.Equal(12, GameObject.Find("Sparks").transform.position.z, 0);
    }

    [Fact]
    public void TheLastRoundPromptsAReloadOrTellsOfNoAmmoAndAnEmptyClipDryFires()
    {
        Ready();
        // With one round left, the shot empties the clip and shows the reload prompt.
        Weapons.Ammo = 1;
        Do("touch \"Button Shoot\"");
        Assert.Equal(0, Weapons.Ammo);
        Assert.True(Shown("Reload Prompt"));
        // Shots here are 0.4 s apart. A touch on an empty clip plays the dry fire sound.
        Do("wait 0.4", "touch \"Button Shoot\"");
        Assert.True(Find<AudioSource>("Sound - Dry Fire").isPlaying);
        Weapons.Ammo = 1;
        // A reserve of 29 is less than the 30 a clip holds. Emptying the clip then shows Out of
        // ammo instead of the prompt.
        Weapons.TotalAmmo = 29;
        Do("wait 0.4", "touch \"Button Shoot\"");
        Assert.Equal("Out of ammo", Hud);
    }

    [Fact]
    public void RAmmoDisplayAndReloadPromptReloadWithTheGunDown750Ms()
    {
        Ready();
        // Each reload input is checked from the same state: an empty clip with the prompt active.
        foreach (string reload in new[] { "key R", "click \"Ammo Display\"", "click \"Reload Prompt\"" })
        {
            Weapons.Ammo = 0;
            UIManager.ReloadPrompt.SetActive(true);
            int reserve = Weapons.TotalAmmo;
            Do(reload);
            // From an empty clip, a reload fills the clip to 30 and takes exactly 30 from the
            // reserve. It also hides the prompt and lowers the gun.
            Assert.Equal(30, Weapons.Ammo);
            Assert.Equal(reserve - 30, Weapons.TotalAmmo);
            Assert.False(Shown("Reload Prompt"));
            Assert.True(Weapons.IsGunDown);
            // Holding shoot for 0.5 s while the gun is down fires nothing. After 0.3 s more, 0.8 s
            // from the reload and past 750 ms, the gun is up again.
            Do("touch \"Button Shoot\" 0.5");
            Assert.Equal(30, Weapons.Ammo);
            Do("wait 0.3");
            Assert.False(Weapons.IsGunDown);
        }
        // With a reserve of 29, less than one clip, R neither reloads nor lowers the gun.
        Weapons.TotalAmmo = 29;
        Weapons.Ammo = 0;
        Do("key R");
        Assert.Equal(0, Weapons.Ammo);
        Assert.False(Weapons.IsGunDown);
    }

    [Fact]
    public void BuildPlacesThePickedBlockBeforeTheAimedOneForABlockPaintsWithPAndPlantsATreeWithT()
    {
        Ready();
        Put(8, 1, 12, BlockType.Stone);
        // The stone at z 12 is the aimed block. The first build, made before any block is picked,
        // leaves z 11 as air.
        Do("touch \"Button Build\"");
        Assert.Equal(BlockType.Air, Block(8, 1, 11));
        Do("key E");
        Assert.True(Shown("Block Picker"));
        // The amount label reads 1, the single block held at the start.
        Assert.Equal("1", Find<UILabel>("Toggle Block Picker/Amount").text);
        Do("click \"Block Picker/Pick Glass\"");
        Assert.False(Shown("Block Picker"));
        Assert.Equal(BlockType.Glass, Inventory.CurrentBlock);
        Do("touch \"Button Build\"");
        // The glass goes into z 11, the cell before the aimed stone, and uses up the one block.
        // The next build therefore leaves z 10 empty until the count is back at 1 after 5 s.
        Assert.Equal(BlockType.Glass, Block(8, 1, 11));
        Assert.Equal(0, Inventory.NumBlocks);
        Do("touch \"Button Build\"");
        Assert.Equal(BlockType.Air, Block(8, 1, 10));
        Do("wait 5");
        Assert.Equal(1, Inventory.NumBlocks);
        // With P on, the build turns the aimed glass at z 11 into sand instead of adding a block
        // before it. The second P turns painting off.
        Do("key E", "click \"Block Picker/Pick Sand\"", "key P", "touch \"Button Build\"", "key P");
        Assert.Equal(BlockType.Sand, Block(8, 1, 11));
        // With stone at z 9, the cell before it is the player's own cell 8. The build uses
        // nothing, so the count stays at 2.
        Put(8, 1, 9, BlockType.Stone);
        Inventory.NumBlocks = 2;
        Do("touch \"Button Build\"");
        Assert.Equal(2, Inventory.NumBlocks);
        Put(8, 1, 9, BlockType.Air);
        // A drag of -80 raises YRot by 30 at the default rate. With T on, the build plants a tree
        // for one block, with wood at 8, 5, 10 and leaves at 8, 10, 10.
        Do("drag 1 -80", "key T", "touch \"Button Build\"");
        Assert.Equal(1, Inventory.NumBlocks);
        Assert.Equal(BlockType.Wood, Block(8, 5, 10));
        Assert.Equal(BlockType.Leaves, Block(8, 10, 10));
        Do("click \"Toggle Block Picker\"");
        Assert.True(Shown("Block Picker"));
        Do("click \"Toggle Block Picker\"");
        Assert.False(Shown("Block Picker"));
    }

    [Fact]
    public void ScopeZoomsShowsTheGunsSightsThatRecoilAndEaseBackAndSlowsLookingUntilTouchedAgain()
    {
        Ready();
        // The sights sprite is looked up by the selected weapon's name.
        UISprite sights = Find<UISprite>("IronSights-" + Weapons.SelectedWeapon);
        // Scoping sets both the main and the weapons camera to a field of view of 30, and swaps
        // the crosshair for the sights.
        Do("touch \"Button Scope\"");
        Assert.Equal(30, Camera.main.fieldOfView);
        Assert.Equal(30, Find<Camera>("Weapons Camera").fieldOfView);
        Assert.True(sights.enabled);
        Assert.False(Find<UISprite>("Crosshair").enabled);
        Do("drag 10 0", "touch \"Button Shoot\"");
        // While scoped, a 10-unit drag turns only 0.375, a tenth of the unscoped 3.75.
        Assert.Equal(0.375f, Controller.XRot, 3);
        // The shot kicks the sights up to 0.05 to 0.17. A second later they are back within 0.01
        // of 0.
        Assert.InRange(sights.transform.position.y, 0.05f, 0.17f);
        Do("wait 1");
        Assert.InRange(sights.transform.position.y, 0, 0.01f);
        Do("touch \"Button Scope\"", "drag 10 0");
        Assert.Equal(60, Camera.main.fieldOfView);
        Assert.False(sights.enabled);
        Assert.True(Find<UISprite>("Crosshair").enabled);
        // Unscoped, the same drag adds the full 3.75, taking XRot from 0.375 to 4.125.
        Assert.Equal(4.125f, Controller.XRot, 3);
    }

    [Fact]
    public void DamageFlashesHurtsRegeneratesKillsAndRespawnsAtASpawnWithAFullClipAndOneBlock()
    {
        Ready();
        GUITexture indicator = Find<GUITexture>("DamageIndicator");
        // 40 damage takes health from 100 to 60 and sets the indicator alpha to 0.2. The alpha
        // fades to 0 within 0.7 s.
        Player.SendMessage("TakeDamage", 40f);
        Assert.Equal(60, Health.Health);
        Assert.Equal(0.2f, indicator.color.a);
        Do("wait 0.7");
        Assert.Equal(0, indicator.color.a);
        Assert.False(Find<UISprite>("Blood").enabled);
        // 35 more damage leaves 25. The Do runs a frame so the blood overlay and the hurt message
        // update.
        Player.SendMessage("TakeDamage", 35f);
        Do();
        Assert.True(Find<UISprite>("Blood").enabled);
        Assert.Equal("You are hurt, get to cover", Hud);
        // In 4.5 s health regenerates from 25 to 35, and at that level the blood overlay is off.
        Do("wait 4.5");
        Assert.Equal(35, Health.Health);
        Assert.False(Find<UISprite>("Blood").enabled);
        // Ammo, block count and position are changed before the killing hit. This makes the
        // respawn's reset to 30 rounds, one block and a spawn point visible.
        Weapons.Ammo = 3;
        Inventory.NumBlocks = 9;
        Player.transform.position += Vector3.forward * 2;
        Player.SendMessage("TakeDamage", 40f);
        Do();
        Assert.True(Camera.main.GetComponent<GrayscaleEffect>().enabled);
        Assert.StartsWith("You have been killed", Hud);
        // While dead, the move button, W, look drag, shoot and Space all do nothing: no move, no
        // turn, no round fired.
        Vector3 moved = Moved("touch \"Move Forward\" 0.3", "hold W", "wait 0.3", "release W", "drag 50 0", "touch \"Button Shoot\"", "key Space", "wait 0.2");
        Assert.Equal(Vector3.zero, moved);
        Assert.Equal(0, Controller.XRot);
        Assert.Equal(3, Weapons.Ammo);
        // Moving TimeOfDeath back 4 s lets the respawn happen on the next frame without waiting in
        // real time.
        Health.TimeOfDeath = Health.TimeOfDeath.AddSeconds(-4);
        Do();
        Assert.False(Health.Dead);
        Assert.False(Camera.main.GetComponent<GrayscaleEffect>().enabled);
        // Only x and z are compared with the spawn points, so the player's height may differ from
        // a spawn's.
        Assert.Contains(World.Cache.SpawnPoints, s => s.Position.x == Player.transform.position.x && s.Position.z == Player.transform.position.z);
        Assert.Equal(100, Health.Health);
        Assert.Equal(30, Weapons.Ammo);
        Assert.Equal(1, Inventory.NumBlocks);
    }

    [Fact]
    public void EscapeAndToggleMenuOpenAndCloseTheMenuWhoseButtonsCancelSaveRespawnAndQuit()
    {
        Ready();
        Do("key Escape");
        Assert.True(Shown("Menu Screen"));
        Do("key Escape");
        Assert.False(Shown("Menu Screen"));
        Do("click \"Toggle Menu\"", "click Cancel");
        Assert.False(Shown("Menu Screen"));
        // Save closes the menu and writes a level file named after the WorldName that StartMap
        // stored.
        Do("click \"Toggle Menu\"", "click Save");
        Assert.False(Shown("Menu Screen"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Test World_level.txt")));
        // The player is moved off the spawn first, so Respawn's return to a spawn point can be
        // seen.
        Player.transform.position += Vector3.forward * 2;
        Do("click \"Toggle Menu\"", "click Respawn");
        Assert.False(Shown("Menu Screen"));
        Assert.Contains(World.Cache.SpawnPoints, s => s.Position.x == Player.transform.position.x && s.Position.z == Player.transform.position.z);
        // A second Toggle Menu click closes the menu the first one opened.
        Do("click \"Toggle Menu\"", "click \"Toggle Menu\"");
        Assert.False(Shown("Menu Screen"));
        Do("click \"Toggle Menu\"", "click Quit");
        Assert.Equal("Main Menu", Level);
    }

    [Fact]
    public void FootStepsPlayWhileWalkingAndWidenTheCrosshair()
    {
        Ready();
        Transform crosshair = GameObject.Find("Crosshair").transform;
        AudioSource steps = Player.GetComponent<AudioSource>();
        // Standing still plays no steps. After 0.15 s of walking, the step sound plays and the
        // crosshair widens to 1.3 to 2 times. A second after stopping, the sound is off and the
        // scale is within 0.05 of 1.
        Do("wait 0.5");
        Assert.False(steps.isPlaying);
        Do("hold W", "wait 0.15");
        Assert.True(steps.isPlaying);
        Assert.InRange(crosshair.localScale.x, 1.3f, 2);
        Do("release W", "wait 1");
        Assert.False(steps.isPlaying);
        Assert.InRange(crosshair.localScale.x, 1, 1.05f);
    }

    [Fact]
    public void ColourFlasherShowsTheFlashMaterialForATenthOfASecond()
    {
        // Set Name serves as a bare scene. The test builds its own object with a Renderer and a
        // ColourFlasher.
        Start("Set Name");
        Material own = new Material("Own");
        GameObject box = new GameObject("Box");
        box.AddComponent<Renderer>().material = own;
        ColourFlasher flasher = box.AddComponent<ColourFlasher>();
        // One frame passes so the new component is started before FlashColour arrives.
        Host.Wait(0);
        box.SendMessage("FlashColour");
        // The flash material shows at once. After 0.15 s, past a tenth of a second, the same own
        // material instance is back.
        Assert.Equal("Flash", box.GetComponent<Renderer>().material.name);
        Host.Wait(0.15f);
        Assert.Same(own, box.GetComponent<Renderer>().material);
        // Setting FlashMaterial changes what the next flash shows.
        flasher.FlashMaterial = new Material("Red");
        box.SendMessage("FlashColour");
        Assert.Equal("Red", box.GetComponent<Renderer>().material.name);
    }

    [Fact]
    public void FireParticles4PutsAParticleWhereALeftClickMeetsAColliderForTwelveSeconds()
    {
        Start("Set Name");
        // A camera tagged MainCamera becomes Camera.main, which the particle script aims through.
        new GameObject("Eye") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject wall = new GameObject("Wall");
        // The wall is 2 deep and centred at z 150, so its near face is at z 149, where the
        // particle is expected.
        wall.transform.position = new Vector3(0, 0, 150);
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 2);
        new GameObject("Gun").AddComponent<FireParticles4>().ParticleA = new GameObject("Particle");
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // The right button is held a frame before the left press. The check counts particles after
        // that one left press.
        Input.SetMouseButton(1, true);
        Host.Wait(0);
        Input.SetMouseButton(0, true);
        Host.Wait(0);
        Assert.Single(Scene.Active, g => g.name == "Particle(Clone)");
        Assert.Equal(new Vector3(0, 0, 149), GameObject.Find("Particle(Clone)").transform.position);
        Input.SetMouseButton(0, false);
        // With the wall moved to z 205 and the left button pressed again, still only one particle
        // exists after 11.8 s. None is left 0.3 s later, so it lasts about twelve seconds.
        wall.transform.position = new Vector3(0, 0, 205);
        Input.SetMouseButton(0, true);
        Host.Wait(11.8f);
        Assert.Single(Scene.Active, g => g.name == "Particle(Clone)");
        Host.Wait(0.3f);
        Assert.Null(GameObject.Find("Particle(Clone)"));
    }
}
