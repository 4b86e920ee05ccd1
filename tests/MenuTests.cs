/*
 * Tests of the menu scenes, built on Play. Start loads a scene, with an optional second argument
 * for the stored player name (null leaves the player nameless). Host.Wait moves the game clock on,
 * Do sends scripted input, and Level names the current scene. Output collects logged lines such as
 * ad calls and opened URLs, and the tests check those lines, scene changes and timings, and the
 * PlayerPrefs keys each screen writes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void SplashShowsTheAdSceneWhoseAdButtonOpensTheStore()
    {
        Start("Splash");
        // Splash is still shown at 4.5 s and has moved on by 5.5 s, so its delay lies between the
        // two.
        Host.Wait(4.5f);
        Assert.Equal("Splash", Level);
        Host.Wait(1);
        Assert.Equal(Scenes.AdScene, Level);
        Host.Wait(0.5f);
        Assert.Contains("AdMob: banner YOUR_ADMOB_BANNER_UNIT_ID FULL_BANNER TOP_CENTER", Output.ToString());
        Assert.Contains("AdMob: interstitial", Output.ToString());
        Assert.Contains("Unity Ads: show rewardedVideoZone", Output.ToString());
        // The ad button both logs the store URL and moves on to Main Menu.
        Do("click \"Ad Button\"");
        Assert.Contains("Open URL: https://play.google.com/", Output.ToString());
        Assert.Equal("Main Menu", Level);
    }

    [Fact]
    public void AdSceneSkipsToMainMenuAndEscapeGoesBackToSplash()
    {
        Start(Scenes.AdScene);
        Do("click \"Skip Button\"");
        Assert.Equal("Main Menu", Level);
        // The scene is started again because the skip already left it.
        Start(Scenes.AdScene);
        Do("key Escape");
        Assert.Equal("Splash", Level);
    }

    [Fact]
    public void SetNameStoresANameAndRefusesAnEmptyOne()
    {
        Start("Set Name", "Old Name");
        Assert.Equal("Old Name", Find<UIInput>("Name Input").text);
        // Nothing follows the space, so an empty name is typed; OK then leaves the scene
        // unchanged.
        Do("type \"Name Input\" ", "click \"OK Button\"");
        Assert.Equal("Set Name", Level);
        Do("type \"Name Input\" New Name", "click \"OK Button\"");
        Assert.Equal("New Name", PlayerPrefs.GetString("Playername"));
        Assert.Equal("Main Menu", Level);
    }

    [Fact]
    public void MainMenuSendsANamelessPlayerToSetName()
    {
        Start("Main Menu", null);
        Assert.Equal("Set Name", Level);
    }

    [Fact]
    public void MainMenuButtonsShowPleaseWaitAndGoToTheirScene()
    {
        Start("Main Menu");
        // The label is checked before the frame that loads the next scene runs.
        Host.Do("click \"Singleplayer Button\"");
        Assert.True(Find<UILabel>("Please Wait").enabled);
        Host.Wait(0);
        Assert.Equal(Scenes.MapChoice, Level);
    }

    [Fact]
    public void OpenStoreOpensTheStorePage()
    {
        Start("Main Menu");
        Do("click \"Store Button\"");
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=", Output.ToString());
    }

    [Theory]
    [InlineData("Main Menu", "Splash")]
    [InlineData("Edit Class", "Main Menu")]
    public void EscapeFollowsBackButton(string scene, string back)
    {
        Start(scene);
        // A 0.2 s press works like the scene's back button, and no quit is requested.
        Do("hold Escape", "wait 0.2", "release Escape");
        Assert.Equal(back, Level);
        Assert.False(Application.isQuitting);
    }

    [Fact]
    public void EscapeOnSplashQuits()
    {
        Start("Splash");
        // On Splash there is no scene to go back to, so one frame with Escape held is enough to
        // quit.
        Host.Do("hold Escape");
        Host.Wait(0);
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void SettingsStoreQualityAndSensitivity()
    {
        Start(Scenes.Settings);
        // Each settings button stores its enum value as an int and returns to Main Menu, which is
        // why the scene is started again before the second check.
        Do("click \"Graphics High\"");
        Assert.Equal((int)GraphicsQuality.High, PlayerPrefs.GetInt("Quality"));
        Assert.Equal("Main Menu", Level);
        Start(Scenes.Settings);
        Do("click \"Sensitivity VLow\"");
        Assert.Equal((int)Sensitivity.VLow, PlayerPrefs.GetInt("Sensitivity"));
        Assert.Equal("Main Menu", Level);
    }

    [Fact]
    public void EditClassListsEveryWeaponWithAPreviewAndSelectsOne()
    {
        Start("Edit Class");
        // The previews are found as GunDrop components among the active objects; their widgets'
        // Name labels give the weapons in grid order.
        GunDrop[] previews = Scene.Active.Select(go => go.GetComponent<GunDrop>()).Where(d => d != null).ToArray();
        Assert.Equal(new[] { "AK47", "Shotgun", "SniperRifle", "Rifle", "M16" }, previews.Select(d => d.transform.parent.Find("Name").GetComponent<UILabel>().text));
        // A preview never expires, and its first child is the weapon's model clone, named after
        // the weapon plus "(Clone)".
        Assert.All(previews, d => Assert.False(d.Expires));
        Assert.All(previews, d => Assert.Equal(d.DroppedWeapon.ToString(), d.transform.GetChild(0).name.Replace("(Clone)", "")));
        // The first widget's Select Button stores AK47 and stays on Edit Class.
        Do("click \"Gun Grid/Gun Widget(Clone)/Select Button\"");
        Assert.Equal((int)Weapon.AK47, PlayerPrefs.GetInt("SelectedWeapon"));
        Assert.Equal("Edit Class", Level);
    }

    [Fact]
    public void MapListLetsOnlyTheFirstMapBeChosen()
    {
        Start(Scenes.MapChoice);
        GameObject[] widgets = Scene.Active.Where(go => go.name == "Map Widget(Clone)").ToArray();
        // One widget per map, in World.Maps order.
        Assert.Equal(World.Maps, widgets.Select(w => w.transform.Find("Name").GetComponent<UILabel>().text));
        // Only the first map can be selected; each of the others shows a Buy Button in place of
        // Select.
        Assert.True(widgets[0].transform.Find("Select Button").gameObject.activeSelf);
        Assert.False(widgets[0].transform.Find("Buy Button").gameObject.activeSelf);
        Assert.All(widgets.Skip(1), w => Assert.False(w.transform.Find("Select Button").gameObject.activeSelf));
        Assert.All(widgets.Skip(1), w => Assert.True(w.transform.Find("Buy Button").gameObject.activeSelf));
        Host.Do("click \"Map Grid/Map Widget(Clone)/Select Button\"");
        // Checked before the frame that loads the game runs, as with Please Wait above.
        Assert.True(Find<UILabel>("Loading").enabled);
        Host.Wait(0);
        // Choosing a map stores singleplayer as 1 and the map's name.
        Assert.Equal(1, PlayerPrefs.GetInt("Singleplayer"));
        Assert.Equal(World.Maps[0], PlayerPrefs.GetString("Map"));
        Assert.Equal("Game Scene", Level);
    }

    [Fact]
    public void StartNewWorldStoresTheWorldName()
    {
        Start(Scenes.MapChoice);
        Do("type \"World Name\" My World", "click \"Start New World\"");
        Assert.Equal("My World", PlayerPrefs.GetString("WorldName"));
        Assert.Equal("Game Scene", Level);
    }

    [Fact]
    public void ConnectionLostGoesToServerListAfterTwoSeconds()
    {
        Start("Connection Lost");
        // Still shown at 1.5 s and gone by 2.5 s, which brackets the two seconds in the test's
        // name.
        Host.Wait(1.5f);
        Assert.Equal("Connection Lost", Level);
        Host.Wait(1);
        Assert.Equal("Server List", Level);
    }
}
