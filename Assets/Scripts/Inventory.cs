/*
 * Keeps the player's block inventory as a list of per-type stacks, saves every change to a text
 * file, and drives the current-block button and the hotbar. AddBlock, AddBlocks and RemoveBlock
 * each read a count with GetNumBlocksOfType and write the new absolute amount through
 * ModifyBlockAmount, which saves unless told not to. Start fetches the WeaponsManager before
 * SetCurrentBlock can use it and clears the hotbar. It then calls Load before granting anything,
 * so the bench added at the end goes on top of the saved count. NumBlocks is a separate counter
 * that refills on a timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A value type, so a stack in Blocks can't be changed in place; ModifyBlockAmount swaps in a new
/// one instead.
/// </summary>
public struct BlockStack
{
    public BlockType Type;
    public int Amount;

    public BlockStack(BlockType type, int amount)
    {
        this.Type = type;
        Amount = amount;
    }
}

public class Inventory : MonoBehaviour
{

	/// <summary>
	/// Limit on how many stacks with a positive amount may be held, as counted by
	/// GetInventoryCount; stacks emptied to zero stay in Blocks but don't count.
	/// </summary>
	private const int INVENTORY_SIZE = 16;
	
    public BlockType CurrentBlock;
    public BlockType[] HotBar = new BlockType[4];

    /// <summary>
    /// Holds one stack per type as long as changes go through ModifyBlockAmount; the order follows
    /// the last change to each type, which is also the order written to the save file.
    /// </summary>
    public List<BlockStack> Blocks = new List<BlockStack>();

    public Weapon SelectedWeapon;

    /// <summary>
    /// IncreaseBlocks raises this by one every five seconds, starting five seconds after Start, and
    /// clamps it to MAX_BLOCKS: from 1 it reaches 25 after 24 ticks, two minutes.
    /// </summary>
    public int NumBlocks = 1;

    public static int MAX_BLOCKS = 25;
    public static int BLOCK_REWARD = 4;

    WeaponsManager weaponsManager;

    string filename_inventory = "inventory.txt";

    void Start()
    {
        weaponsManager = GetComponent<WeaponsManager>();
		
        SetCurrentBlock(BlockType.Air);

        for (int i = 0; i < HotBar.Length; i++)
        {
            HotBar[i] = BlockType.Air;
        }
		
        Load();
		
        InvokeRepeating("IncreaseBlocks", 5f, 5f);
		
        // lol
        AddBlocks(BlockType.Bench, 1);
    }

    void IncreaseBlocks()
    {
        NumBlocks++;
        if (NumBlocks > MAX_BLOCKS)
            NumBlocks = MAX_BLOCKS;
    }

    public void AddBlock(BlockType blockType)
    {
		// The check runs before blockType is normalised or filtered, so it applies whatever the
		// type is and whether or not a stack of it already exists.
		if(GetInventoryCount() >= INVENTORY_SIZE) {
			// Can't add
			GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage("Inventory Full");
			return;
		}
		
        // treat dirt and grass as the same
        blockType = (blockType == BlockType.Grass || blockType == BlockType.JungleGrass || blockType == BlockType.Snow) ? BlockType.Dirt :
            blockType;

        // Dont add leaves or vines
        if (blockType == BlockType.Leaves || blockType == BlockType.Vines) return;

        // can't add air..
        if (blockType == BlockType.Air) return;

        // Add to quick bar if needed
        if (HotBar[HotBar.Length - 1] == BlockType.Air && HotBar[0] != blockType)
            AddToHotBar(blockType);

        // First check if we have one of this type
        AddBlocks(blockType, 1);
        // AddBlocks has already saved; the button is refreshed only when the count for the
        // selected type changed.
        if (blockType == CurrentBlock)
            UpdateCurrentBlockUI();
    }
	
	/// <summary>
	/// Adds amount to the stored count, so 3 held plus 2 writes 5; a type not yet held gets a new
	/// stack appended.
	/// </summary>
	public void AddBlocks(BlockType type, int amount) {
		if(GetInventoryCount() >= INVENTORY_SIZE) {
			// Can't add
			GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage("Inventory Full");
			return;
		}
		
		int num = this.GetNumBlocksOfType(type);
		this.ModifyBlockAmount(type, num+amount);
	}
	

    /// <summary>
    /// Takes one of type and returns true, or returns false with nothing changed when none is held.
    /// A count that reaches zero leaves its stack in Blocks with Amount 0, and that stack is saved
    /// too.
    /// </summary>
    public bool RemoveBlock(BlockType type)
    {
        // First check if we have one of this type
        int current = this.GetNumBlocksOfType(type);
		
        if (current > 0)
        {
            this.ModifyBlockAmount(type, current - 1);

            if (type == this.CurrentBlock)
                this.UpdateCurrentBlockUI();
            return true;
        }

        return false;
    }

    public bool ConsumeBlock()
    {
        return RemoveBlock(CurrentBlock);
    }


    public int GetTotalBlocks()
    {
        int total = 0;
        foreach (BlockStack stack in this.Blocks)
        {
            total += stack.Amount;
        }
        return total;
    }


    /// <summary>
    /// Counts stacks, not blocks: stacks of 5 Dirt, 0 Stone and 2 Sand give 2.
    /// </summary>
    public int GetInventoryCount()
    {
        int total = 0;
        foreach (BlockStack stack in this.Blocks)
        {
            if (stack.Amount > 0)
            {
                total++;
            }
        }
        return total;
    }

    /// <summary>
    /// Returns the amount of the first stack of type, or 0 when there is none.
    /// </summary>
    public int GetNumBlocksOfType(BlockType type)
    {
        foreach (BlockStack stack in this.Blocks)
        {
            if (stack.Type == type)
            {
                return stack.Amount;
            }
        }

        return 0;
    }

    void ModifyBlockAmount(BlockType type, int amount)
    {
        this.ModifyBlockAmount(type, amount, true);
    }

    /// <summary>
    /// Sets the absolute amount for type rather than adding to it. The old stack is removed and a
    /// new one appended, so the changed type moves to the end of Blocks. Load passes save as false,
    /// so reading the file doesn't rewrite it partway through.
    /// </summary>
    void ModifyBlockAmount(BlockType type, int amount, bool save)
    {
        for (int i = 0; i < this.Blocks.Count; i++)
        {
            if (this.Blocks[i].Type == type)
            {
                // Remove matches by value; with one stack per type, the first equal element is the
                // one at i.
                this.Blocks.Remove(this.Blocks[i]);
                this.Blocks.Add(new BlockStack(type, amount));
                if (save) SaveInventory();
                return;
            }
        }

        this.Blocks.Add(new BlockStack(type, amount));
        if (save) SaveInventory();
    }

    /// <summary>
    /// Puts blockType in slot 0 and shifts the others one slot right, dropping the last; a type
    /// already anywhere in the bar is left alone. Example: Dirt, Stone, Air, Air plus Sand gives
    /// Sand, Dirt, Stone, Air.
    /// </summary>
    public void AddToHotBar(BlockType blockType)
    {
        // if we already have it in our hotbar, do nothing
        for (int i = 0; i < this.HotBar.Length; i++)
            if (this.HotBar[i] == blockType) return;
       
        // [0] blockType       [1] [2] [3]
        for (int i = HotBar.Length - 1; i >= 1; i--)
        {
            if (this.HotBar[i] == blockType) return;
            HotBar[i] = HotBar[i - 1];
        }
        
        this.HotBar[0] = blockType;
    }

    public static bool CanBePlaced(BlockType type)
    {
        if (type == BlockType.Air)
            return false;

        return true;
    }

    public static float GetBlockHP(BlockType type)
    {
        return 4f;
    }

    /// <summary>
    /// Refreshes the button, then switches weapon only when GetWeaponForBlock maps the block to
    /// one; on None the current weapon stays.
    /// </summary>
    public void SetCurrentBlock(BlockType blockType)
    {
        this.CurrentBlock = blockType;
		UpdateCurrentBlockUI();
		
		
        // Switch to matching tool if its there
        Weapon type = WeaponsManager.GetWeaponForBlock(blockType);
        if (type != Weapon.None)
        {
            weaponsManager.SelectWeapon(type);
        }
    }

    void UpdateCurrentBlockUI()
    {
        // Looks the button up by object name on every call, so an object named Current Block must
        // exist in the scene.
        UIImageButton button = GameObject.Find("Current Block").
            GetComponent<UIImageButton>();

        button.normalSprite = GetBlockIcon(CurrentBlock);
        button.hoverSprite = GetBlockIcon(CurrentBlock);
        button.pressedSprite = GetBlockIcon(CurrentBlock);

        // comment this if you want more klunk
        button.enabled = false;
        // Re-enabling straight after disabling makes the button run its enable handling again with
        // the new sprite names.
        button.enabled = true;
    }

    /// <summary>
    /// Maps a block type to a sprite name. Several types share one, such as both picks using Pick,
    /// and any type not listed falls back to its enum name.
    /// </summary>
    public static string GetBlockIcon(BlockType blockType)
    {
        switch (blockType)
        {
            case BlockType.Air: return "Air";
            case BlockType.Dirt: return "Dirt";
            case BlockType.Grass:
                return "GrassSide";
            case BlockType.Ore:
            case BlockType.IronOre:
                return "IronOre";
            case BlockType.Stone: return "Stone";
            case BlockType.Sand: return "Sand";
            case BlockType.Cactus: return "Cactus";
            case BlockType.Wood: return "WoodSide";
            case BlockType.Bench: return "BenchSide";
            case BlockType.Blaster: return "Blaster";
            case BlockType.StonePick:
            case BlockType.IronPick: return "Pick";
            case BlockType.Stick: return "Stick";
            case BlockType.Furnace: return "FurnaceSide";
            case BlockType.IronBar: return "IronBar";
            case BlockType.StoneAxe:
            case BlockType.IronAxe: return "Axe";
            case BlockType.StoneShovel:
            case BlockType.IronShovel: return "Shovel";
            case BlockType.Coal: return "CoalIcon";
            case BlockType.Glass: return "Glass";

            case BlockType.RedBricks: return "RedBricks";
            case BlockType.GreyBricks: return "GreyBricks";
            case BlockType.SandBricks: return "SandBricks";
            case BlockType.Concrete: return "Concrete";
            case BlockType.Road: return "Road";
            case BlockType.RoadLineVertical: return "RoadLineVertical";
            case BlockType.RoadLineHorizontal: return "RoadLineHorizontal";
            case BlockType.Pavement: return "Pavement";
            case BlockType.MetalWall: return "Metal";
			
			case BlockType.Snow: return "SnowSide";
        }

        return blockType.ToString();
    }


    /// <summary>
    /// Saves inventory.
    /// </summary>
    void SaveInventory()
    {
        // Overwrites the file with one line per stack, the type name then the amount, separated by
        // a space. Zero-amount stacks are written too. Enum.Parse in Load reads back the same
        // names.
        using (StreamWriter sw = new StreamWriter(BlockCache.GetDocumentsPath() + "_" + filename_inventory))
        {
            foreach (BlockStack stack in Blocks)
            {
                sw.WriteLine(stack.Type + " " + stack.Amount);
            }
        }
    }
    public void Load()
    {
        FileStream fs = null;
        StreamReader sr = null;

        try
        {
            // With OpenOrCreate, a first run finds an empty file and starts with no stacks.
            fs = new FileStream(BlockCache.GetDocumentsPath() + "_" + filename_inventory, FileMode.OpenOrCreate);
            sr = new StreamReader(fs);

            while (true)
            {
                string line = sr.ReadLine();
                // Reading stops at the end of the file or at the first blank line.
                if (string.IsNullOrEmpty(line)) break;

                string[] tokens = line.Split(' ');

                // Lines without exactly two space-separated tokens are skipped. A token that isn't
                // a type name or an integer makes Parse throw, and Load then stops with only the
                // stacks read so far.
                if (tokens.Length == 2)
                {
                    BlockType type = (BlockType)Enum.Parse(typeof(BlockType), tokens[0]);
                    int amount = int.Parse(tokens[1]);

                    ModifyBlockAmount(type, amount, false);
                }
            }

            // if we don't have blaster.. give one
            if (GetNumBlocksOfType(BlockType.Blaster) == 0) 
                ModifyBlockAmount(BlockType.Blaster, 1, false);
        }
        finally
        {
            // Closing the reader also closes the stream under it; the separate Close on fs covers
            // the case where the reader was never created.
            if (sr != null) sr.Close();
            if (fs != null) fs.Close();
        }
    }
}
