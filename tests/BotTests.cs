using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BotTests : InGame
{
    Mob[] Bots { get { return GameObject.FindGameObjectsWithTag("Enemy").Select(b => b.GetComponent<Mob>()).ToArray(); } }

    /// <summary>On the floor that LayFloor lays high over Facility's hills; the player stands at z = 0.</summary>
    static Vector3 Ground(float z) { return new Vector3(8.5f, 40.9f, z - 20); }

    /// <summary>Lays a flat stone floor from Ground(-10) to Ground(30), 17 cells wide.</summary>
    void LayFloor()
    {
        for (int x = 0; x <= 16; x++)
            for (int z = -30; z <= 10; z++)
                World.SetBlock(new Vector3(x, 39, z), (byte)BlockType.Stone);
    }

    static float Flat(Vector3 a, Vector3 b) { return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z)); }

    /// <summary>Puts the player at Ground(0), keeps the first count bots and waits a second (past the bots'
    /// first Respawn).</summary>
    Mob[] KeepBots(int count)
    {
        Player.transform.position = Ground(0);
        foreach (Mob bot in Bots.Skip(count)) UnityEngine.Object.Destroy(bot.gameObject);
        Host.Wait(1);
        return Bots;
    }

    /// <summary>Within a step: a bot still walking when it is put there takes one more.</summary>
    bool AtASpawn(Mob bot) { return World.Cache.SpawnPoints.Any(s => Flat(s.Position, bot.transform.position) < 0.2f); }

    [Fact]
    public void TheWeaponChosenInEditClassIsHeldWithItsClipRateRangeDamageAndRecoil()
    {
        StartMap(false);
        WeaponsManager weapons = Player.GetComponent<WeaponsManager>();
        Assert.Equal(Weapon.AK47, weapons.SelectedWeapon);
        Assert.Equal("30/180", Find<UILabel>("Ammo Display/Label").text);
        Host.Start("Edit Class");
        Do("click \"Gun Grid/Gun Widget(Clone)/Select Button\" 3");
        Host.Start(Scenes.MapChoice);
        SelectFacility();
        LayFloor();
        Mob bot = KeepBots(1)[0];
        weapons = Player.GetComponent<WeaponsManager>();
        Assert.Equal(Weapon.SniperRifle, weapons.SelectedWeapon);
        Assert.True(weapons.WeaponsObject.Find("SniperRifle").gameObject.activeSelf);
        Assert.False(weapons.WeaponsObject.Find("AK47").gameObject.activeSelf);
        Assert.Equal("10/60", Find<UILabel>("Ammo Display/Label").text);
        // High in the air, 100 ahead: past an AK47's range, within the rifle's. A shot every 1.25 s.
        Do("key Tab");
        bot.GetComponent<AABBController>().Flying = true;
        Player.transform.position = new Vector3(8.5f, 30, 8.5f);
        bot.transform.position = new Vector3(8.5f, 30.6f, 108.5f);
        Do("touch \"Button Shoot\" 2");
        Assert.Equal(8, weapons.Ammo);
        Assert.Equal(-10, Player.GetComponent<AABBController>().YRot);
        Assert.Equal(100 - 55, bot.Health);
    }

    [Fact]
    public void BotsArmAndSpawnThenWalkUpToThePlayerStopAndShootItForHalfDamage()
    {
        StartMap();
        LayFloor();
        Mob[] bots = KeepBots(7);
        Assert.All(bots, b => Assert.Equal(b.SelectedWeapon + "(Clone)", b.WeaponsObject.transform.GetChild(0).name));
        Assert.All(bots, b => Assert.True(AtASpawn(b)));
        Mob bot = KeepBots(1)[0];
        bot.transform.position = Ground(20);
        bot.SendMessage("FindTarget");
        Assert.Same(Player.transform, bot.Target);
        Host.Wait(0);
        // A shot it was taking before it was moved may have hit.
        HealthController health = Player.GetComponent<HealthController>();
        health.Health = 100;
        Host.Wait(0.5f);
        Assert.True(bot.GetComponent<AABBController>().MOVING_FORWARDS);
        for (int i = 0; i < 1000 && health.Health == 100; i++) Host.Wait(0);
        Assert.Equal(100 - WeaponsManager.GetWeaponDamageAgainstMob(bot.SelectedWeapon) / 2, health.Health);
        Assert.InRange(Flat(bot.transform.position, Player.transform.position), 14, 15);
        Assert.False(bot.GetComponent<AABBController>().MOVING_FORWARDS);
        Assert.InRange(bot.Model.transform.forward.z, -1, -0.99f);
    }

    [Fact]
    public void ABotKilledByThePlayerCountsRewardsAndRespawnsDroppingItsGun()
    {
        StartMap();
        LayFloor();
        Mob bot = KeepBots(1)[0];
        bot.transform.position = Ground(4);
        Inventory inventory = Player.GetComponent<Inventory>();
        int blocks = inventory.NumBlocks;
        // Seven AK47 shots kill it.
        Do("touch \"Button Shoot\" 3");
        Assert.True(bot.Dead);
        Do("look");
        Assert.Contains("HUD Message: You killed an enemy! (Total kills: 1)", Output.ToString());
        Assert.Equal(blocks + Inventory.BLOCK_REWARD, inventory.NumBlocks);
        Vector3 fell = bot.transform.position;
        // As when its target went out of sight: dead, it neither roams nor waits for a new target to respawn.
        bot.Target = null;
        Do("wait 0.1");
        Assert.False(bot.GetComponent<AABBController>().MOVING_FORWARDS);
        bot.TimeOfDeath = bot.TimeOfDeath.AddSeconds(-4);
        Do("wait 0.1");
        Assert.False(bot.Dead);
        Assert.Equal(100, bot.Health);
        Assert.True(AtASpawn(bot));
        GunDrop drop = Find<GunDrop>("Gun Drop(Clone)");
        Assert.Equal(fell, drop.transform.position);
        Assert.Equal(bot.SelectedWeapon, drop.DroppedWeapon);
    }

    [Fact]
    public void ABotTargetsTheNearestLivingOneTurnsOnThePlayerWhenShotSeesOnlyThroughAirAndRoamsWithoutATarget()
    {
        StartMap();
        LayFloor();
        Mob[] bots = KeepBots(2);
        Mob bot = bots[0], other = bots[1];
        // Just after one of the bots' five-second searches, so that none comes between the steps below.
        bot.Target = null;
        for (int i = 0; i < 600 && bot.Target == null; i++) Host.Wait(0);
        bot.transform.position = Ground(5);
        other.transform.position = Ground(8);
        bot.SendMessage("FindTarget");
        Assert.Same(other.transform, bot.Target);
        Do("touch \"Button Shoot\"");
        Assert.Same(Player.transform, bot.Target);
        Assert.True(bot.CanSeeTarget());
        World.SetBlock(Cell(Ground(2)), (byte)BlockType.Stone);
        Assert.False(bot.CanSeeTarget());
        // Killed by a bot, it counts nothing for the player.
        other.SendMessage("TakeDamage", 100f);
        Assert.Equal(0, Player.GetComponent<PlayerController>().Kills);
        bot.SendMessage("FindTarget");
        Assert.Same(Player.transform, bot.Target);
        // As when its target died or went out of sight.
        bot.Target = null;
        Vector3 from = bot.transform.position;
        Do("wait 1");
        Assert.Null(bot.Target);
        Assert.InRange(Flat(from, bot.transform.position), 3, 6);
        // A kill whose reward would go past the most blocks gives none.
        Inventory inventory = Player.GetComponent<Inventory>();
        inventory.NumBlocks = Inventory.MAX_BLOCKS - Inventory.BLOCK_REWARD + 1;
        bot.LastShotPlayer = true;
        bot.SendMessage("TakeDamage", 100f);
        Assert.Equal(1, Player.GetComponent<PlayerController>().Kills);
        Assert.Equal(Inventory.MAX_BLOCKS - Inventory.BLOCK_REWARD + 1, inventory.NumBlocks);
    }

    [Fact]
    public void WalkingOntoAGunDropOffersItAndFPicksItUpWhileAnUntouchedDropGoesAfterAMinute()
    {
        StartMap(false);
        LayFloor();
        Player.transform.position = Ground(0);
        GunDrop drop = Drop(Weapon.Shotgun, Ground(3));
        Do("touch \"Move Forward\" 0.5");
        Assert.Equal("Tap to pick up\nShotgun", Find<UILabel>("Pick Up Weapon/Label").text);
        Do("touch \"Move Forward\" 0.8");
        Assert.Null(GameObject.Find("Pick Up Weapon"));
        Do("touch \"Move Back\" 0.7");
        Assert.NotNull(GameObject.Find("Pick Up Weapon"));
        Do("key F");
        Assert.Equal(Weapon.Shotgun, Player.GetComponent<WeaponsManager>().SelectedWeapon);
        Assert.Equal("8/48", Find<UILabel>("Ammo Display/Label").text);
        Assert.Null(GameObject.Find("Pick Up Weapon"));
        Assert.False(drop);
        drop = Drop(Weapon.Rifle, Ground(10));
        FieldInfo spawnTime = typeof(GunDrop).GetField("spawnTime", BindingFlags.NonPublic | BindingFlags.Instance);
        Do("wait 0.1");
        spawnTime.SetValue(drop, DateTime.Now.AddSeconds(-59));
        Do("wait 0.1");
        Assert.True(drop);
        spawnTime.SetValue(drop, DateTime.Now.AddSeconds(-61));
        Do("wait 0.1");
        Assert.False(drop);
    }

    /// <summary>A drop as a bot leaves it when it respawns.</summary>
    static GunDrop Drop(Weapon weapon, Vector3 at)
    {
        GunDrop drop = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Gun Drop"), at, Quaternion.identity)).GetComponent<GunDrop>();
        drop.SetWeapon(weapon);
        return drop;
    }
}
