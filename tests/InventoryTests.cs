/*
 * Tests of the in-game inventory, built on InGame. StartMap is given the text of the inventory
 * file, Do sends scripted keys, clicks, touches and waits, and Find fetches UI components by
 * object name. The tests check the stacks loaded from that text and saved back, the inventory and
 * hot bar slots, and crafting at a bench and smelting at a furnace built in front of the player.
 * In BuildOn, the building touch opens the bench's or furnace's screen, so Pick and the craft slot
 * clicks only work after it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests : InGame
{
    /// <summary>
    /// Looked up on each use, so it always reads the current Player's component.
    /// </summary>
    Inventory Inventory { get { return Player.GetComponent<Inventory>(); } }

    /// <summary>
    /// Reads a slot as its button's sprite name and its Amount label, so an empty slot reads "Air
    /// 0" and a bench reads "BenchSide 1", because the sprite name is not the block name.
    /// </summary>
    string Slot(string name) { return Find<UIImageButton>(name).normalSprite + " " + GameObject.Find(name + "/Amount").GetComponent<UILabel>().text; }

    [Fact]
    public void TheInventoryLoadsItsFileGivesABlasterAndABenchAndShowsItsStacks()
    {
        StartMap(false, GraphicsQuality.Low, "Stone 5\nBlaster 0\nDirt 3\n");
        // The zero Blaster line is dropped, and one Blaster and one Bench are added after the
        // loaded stacks, which keep the file's order.
        Assert.Equal(new[] { "Stone 5", "Dirt 3", "Blaster 1", "Bench 1" }, Inventory.Blocks.Select(b => b.Type + " " + b.Amount));
        // The stacks are written back at once in the same "Type Amount" lines, to a file named
        // after the world.
        Assert.Equal("Stone 5\nDirt 3\nBlaster 1\nBench 1\n", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Test World_inventory.txt")));
        Assert.Null(GameObject.Find("Inventory Screen"));
        Do("key I", "wait 0.1");
        Assert.Equal(new[] { "Stone 5", "Dirt 3", "Blaster 1", "BenchSide 1", "Air 0" }, Enumerable.Range(1, 5).Select(i => Slot("Inventory Slot " + i)));
        // Clicking a slot puts its block into the first hot bar cell and makes it the current
        // block.
        Do("click \"Inventory Slot 2\"", "wait 0.1");
        Assert.Equal(BlockType.Dirt, Inventory.HotBar[0]);
        Assert.Equal(BlockType.Dirt, Inventory.CurrentBlock);
        Assert.Equal("Dirt", Find<UIImageButton>("Current Block").normalSprite);
        Do("key I");
        Assert.Null(GameObject.Find("Inventory Screen"));
    }

    [Fact]
    public void SixteenKindsOfBlockFillTheInventory()
    {
        // Sixteen kinds with one of each, Blaster among them, leave no room for the Bench that is
        // normally added, so none is given and a message says so.
        string kinds = string.Join("\n", new[] { BlockType.Blaster, BlockType.Dirt, BlockType.Stone, BlockType.Wood, BlockType.Plank, BlockType.Stick,
            BlockType.Coal, BlockType.IronOre, BlockType.IronBar, BlockType.Sand, BlockType.Glass, BlockType.Cactus, BlockType.Furnace,
            BlockType.Concrete, BlockType.Road, BlockType.RedBricks }.Select(b => b + " 1"));
        StartMap(false, GraphicsQuality.Low, kinds);
        Assert.Equal(0, Inventory.GetNumBlocksOfType(BlockType.Bench));
        Assert.Equal("Inventory Full", Find<UILabel>("HUD Message").text);
    }

    [Fact]
    public void HotBarButtonsAndKeysSelectTheirBlock()
    {
        StartMap(false, GraphicsQuality.Low, "Stone 5\nDirt 3\nSand 2\n");
        // Each click puts its block in the first hot bar cell and moves earlier picks right, so
        // slots 1 to 3 (Stone, Dirt, Sand) end up as Sand, Dirt, Stone on the bar.
        Do("key I", "wait 0.1", "click \"Inventory Slot 1\"", "click \"Inventory Slot 2\"", "click \"Inventory Slot 3\"", "key I", "wait 0.1");
        Assert.Equal(new[] { "Sand", "Dirt", "Stone", "Air" }, Enumerable.Range(1, 4).Select(i => Find<UIImageButton>("Hot Bar " + i).normalSprite));
        // The number key picks the hot bar cell with that index, here Stone.
        Do("key Alpha3");
        Assert.Equal(BlockType.Stone, Inventory.CurrentBlock);
        Do("click \"Hot Bar 2\"");
        Assert.Equal(BlockType.Dirt, Inventory.CurrentBlock);
        Assert.Equal("Dirt", Find<UIImageButton>("Current Block").normalSprite);
    }

    /// <summary>Puts the block two cells in front of the player's eyes and builds on it.</summary>
    void BuildOn(BlockType block)
    {
        World.SetBlock(Cell(Camera.main.transform.position) + new Vector3(0, 0, 2), (byte)block);
        // The wait lets the screen that the build opens appear before the caller checks it.
        Do("touch \"Button Build\"", "wait 0.1");
    }

    /// <summary>Clicks the inventory slot that shows the block, as slots follow the stacks' order.</summary>
    void Pick(BlockType block)
    {
        // A frame runs first so that the slot buttons show the current stacks; First throws if
        // none of the 16 slots holds the block.
        Host.Wait(0);
        Do("click \"" + Enumerable.Range(1, 16).Select(i => "Inventory Slot " + i).First(n => Find<InventoryButton>(n).Block == block) + "\"");
    }

    CraftButton Outcome { get { return Find<CraftButton>("Outcome Button"); } }

    [Fact]
    public void ABenchCraftsFromTheSlotsAndGivesThemBack()
    {
        StartMap(false, GraphicsQuality.Low, "Wood 4\n");
        BuildOn(BlockType.Bench);
        Assert.Equal("Crafting", Find<UILabel>("Title").text);
        Assert.NotNull(GameObject.Find("Inventory Screen"));
        Pick(BlockType.Wood);
        // One click on slot 1 and two on slot 4 move 1 and 2 wood out of the 4, leaving 1 in the
        // inventory.
        Do("click \"Craft Slot 1\"", "click \"Craft Slot 4\"", "click \"Craft Slot 4\"", "wait 0.1");
        Assert.Equal(new[] { "WoodSide 1", "Air 0", "Air 0", "WoodSide 2" }, Enumerable.Range(1, 4).Select(i => Slot("Craft Slot " + i)));
        Assert.Equal(1, Inventory.GetNumBlocksOfType(BlockType.Wood));
        Assert.Equal(BlockType.Stick, Outcome.Outcome);
        // Taking the Stick uses one wood from each craft slot: slot 1 goes from 1 to 0 and slot 4
        // from 2 to 1, so the right-click below returns 1 and the inventory holds 2.
        Do("click \"Outcome Button\"");
        Assert.Equal(1, Inventory.GetNumBlocksOfType(BlockType.Stick));
        Assert.Equal(BlockType.Air, Outcome.Outcome);
        Do("rclick \"Craft Slot 4\"");
        Assert.Equal(2, Inventory.GetNumBlocksOfType(BlockType.Wood));
        // Cancel returns the two placed woods, so the count is still 2 and the outcome clears.
        Do("click \"Craft Slot 1\"", "click \"Craft Slot 4\"", "click \"Craft Cancel\"");
        Assert.Equal(2, Inventory.GetNumBlocksOfType(BlockType.Wood));
        Assert.Equal(BlockType.Air, Outcome.Outcome);
        Do("click \"Craft Close\"");
        Assert.Null(GameObject.Find("Crafting Screen"));
        Assert.Null(GameObject.Find("Inventory Screen"));
    }

    [Fact]
    public void AFurnaceSmeltsOreAndSandWithCoal()
    {
        StartMap(false, GraphicsQuality.Low, "IronOre 1\nCoal 2\nSand 1\n");
        BuildOn(BlockType.Furnace);
        Assert.Equal("Furnace", Find<UILabel>("Title").text);
        Pick(BlockType.IronOre);
        Do("click \"Craft Slot 1\"");
        Pick(BlockType.Coal);
        Do("click \"Craft Slot 4\"");
        // Ore in slot 1 with coal in slot 4 gives an iron bar.
        Assert.Equal(BlockType.IronBar, Outcome.Outcome);
        Pick(BlockType.Sand);
        // With Sand picked, clicking slot 1 again makes the outcome Glass while the coal stays in
        // slot 4.
        Do("click \"Craft Slot 1\"");
        Assert.Equal(BlockType.Glass, Outcome.Outcome);
    }
}
