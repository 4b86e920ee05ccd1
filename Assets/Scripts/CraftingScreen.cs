/*
 * Runs the crafting and furnace grid, where each slot button holds one stack. The slots' block
 * type names, joined in slot order, are looked up among the recipes for the current Mode. Slot
 * clicks, Cancel and Craft all end in TryCraft, which sets the outcome button's Outcome to the
 * match or resets it to Air. Craft spends one block from every slot and adds the result to the
 * inventory. Update redraws each slot's icon and amount every frame from its stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CraftingScreen : MonoBehaviour {
    
    public CraftingMode Mode;
    public UIImageButton[] SlotButtons;
    public UILabel Title;

    private Inventory inventory;

    private CraftButton outcomeButton;

    private Dictionary<string, BlockType> craftingRecipes = new Dictionary<string, BlockType>();
    private Dictionary<string, BlockType> furnaceRecipes = new Dictionary<string, BlockType>();

    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();

        outcomeButton = GameObject.Find("Outcome Button").GetComponent<CraftButton>();
        // A key need not match the whole grid string, because TryCraft accepts it anywhere inside,
        // so a shape still matches when shifted: Wood in the second and fifth slots with Air
        // elsewhere gives "AirWoodAirAirWoodAir...", which contains the stick key
        // "WoodAirAirWood".
        craftingRecipes.Add("StoneStoneStoneStoneAirStoneStoneStoneStone", BlockType.Furnace);
        craftingRecipes.Add("StoneStoneAirStoneStone", BlockType.Bench);
        craftingRecipes.Add("WoodAirAirWood", BlockType.Stick);
        craftingRecipes.Add("StoneStoneStoneAirStickAirAirStick", BlockType.StonePick);
        craftingRecipes.Add("IronBarIronBarIronBarAirStickAirAirStick", BlockType.IronPick);
        craftingRecipes.Add("StoneStoneAirStoneStickAirAirStickAir", BlockType.StoneAxe);
        craftingRecipes.Add("IronBarIronBarAirIronBarStickAirAirStickAir", BlockType.IronAxe);
        craftingRecipes.Add("AirStoneAirAirStickAirAirStickAir", BlockType.StoneShovel);

        furnaceRecipes.Add("IronOreAirAirCoal", BlockType.IronBar);
        furnaceRecipes.Add("SandAirAirCoal", BlockType.Glass);
    }

    /// <summary>
    /// The title follows Mode every frame; a Mode other than Craft or Furnace leaves the title as
    /// it was.
    /// </summary>
    void Update() {
        if(Mode == CraftingMode.Craft) {
            Title.text = "Crafting";
        } else if (Mode == CraftingMode.Furnace) {
            Title.text = "Furnace";
        }

        ResetSlots();
        foreach(UIImageButton b in SlotButtons) {
            CraftingSlotButton csb = b.GetComponent<CraftingSlotButton>();
            b.normalSprite = Inventory.GetBlockIcon(csb.Stack.Type);
            b.hoverSprite = Inventory.GetBlockIcon(csb.Stack.Type);
            b.pressedSprite = Inventory.GetBlockIcon(csb.Stack.Type);

            b.enabled = false;
            b.enabled = true;
            b.transform.Find("Amount").gameObject.GetComponent<UILabel>().text = csb.Stack.Amount.ToString();
        }
    }

    public void Cancel() {
        foreach(UIImageButton b in SlotButtons) {
            b.GetComponent<CraftingSlotButton>().ReturnBlocks();
        }
        outcomeButton.Outcome = BlockType.Air;
    }

    /// <summary>
    /// Picks the recipe table, where any mode other than Furnace uses the crafting one. It then
    /// clears the outcome and takes the first key, in the dictionary's enumeration order, that
    /// occurs in the grid string.
    /// </summary>
    public void TryCraft() {
        Dictionary<string, BlockType> craftableItems = new Dictionary<string, BlockType>();
        switch(Mode) {
            case CraftingMode.Furnace:
                craftableItems = furnaceRecipes;
                break;
            case CraftingMode.Craft:
            default:
                craftableItems = craftingRecipes;
                break;
        }

        outcomeButton.Outcome = BlockType.Air;

        string craftString = GetCraftingString();
        foreach(KeyValuePair<string, BlockType> pair in craftableItems) {
            if(craftString.Contains(pair.Key)) {
                outcomeButton.Outcome = pair.Value;
                break;
            }
        }
    }

    /// <summary>
    /// Each slot loses one block, and empty slots stay Air; one item of type is added, then
    /// TryCraft checks whether what is left still forms a recipe. For the stick, slots holding 3
    /// Wood each drop to 2 and the outcome stays Stick; slots holding 1 each become Air and the
    /// outcome returns to Air.
    /// </summary>
    public void Craft(BlockType type) {
        foreach(UIImageButton b in SlotButtons) {
            b.GetComponent<CraftingSlotButton>().Craft();
        }

        inventory.AddBlock(type);

        TryCraft();
    }

    /// <summary>
    /// Air slots append "Air", so empty positions stay encoded: Wood, Air, Air, Wood gives
    /// "WoodAirAirWood".
    /// </summary>
    private string GetCraftingString() {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        foreach(UIImageButton b in SlotButtons) {
            CraftingSlotButton csb = b.GetComponent<CraftingSlotButton>();
            str.Append(csb.Stack.Type.ToString());
        }
        
        return str.ToString();
    }

    /// <summary>
    /// Blanks every slot to the Air sprite and an amount of 0; Update then writes the real values
    /// over this in the same frame.
    /// </summary>
    private void ResetSlots() {
        foreach (UIImageButton b in SlotButtons) {
            b.normalSprite = "Air";
            b.hoverSprite = "Air";
            b.pressedSprite = "Air";

            b.enabled = false;
            b.enabled = true;

            b.transform.Find("Amount").gameObject.GetComponent<UILabel>().text = "0";
        }
    }
}
