/*
 * One crafting grid slot holding a stack. A click adds one of the inventory's current block and
 * swaps out a stack of a different type; each change asks CraftingScreen to check the recipes
 * again.
 */
using UnityEngine;
using System.Collections;

public class CraftingSlotButton : MonoBehaviour {

    public BlockStack Stack = new BlockStack(BlockType.Air, 0);

    private Inventory inventory;

    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
    }

    void OnClick() {
        // A touch id of -2, or no selected block, empties the slot back into the inventory
        // instead.
        if(UICamera.currentTouchID == -2 || inventory.CurrentBlock == BlockType.Air) {
            ReturnBlocks();
            return;
        }

        if(inventory.GetNumBlocksOfType(inventory.CurrentBlock) <= 0) {
            return;
        }

        // A different type first returns the old stack, so a slot only ever holds one type.
        if(inventory.CurrentBlock != Stack.Type) {
            ReturnBlocks();
            Stack = new BlockStack(inventory.CurrentBlock, 1);
        } else {
            Stack.Amount++;
        }
        
        inventory.ConsumeBlock();

        // If you're crafting with weapon make sure to unequip it first
        if(WeaponsManager.GetWeaponForBlock(inventory.CurrentBlock) != Weapon.None) {
            GameObject.Find("Player").GetComponent<WeaponsManager>().SelectWeapon(Weapon.None);
            inventory.SetCurrentBlock(BlockType.Air);
        }

        UIManager.CraftingScreen.GetComponent<CraftingScreen>().TryCraft();
    }

    /// <summary>
    /// Air stacks are not returned, so an empty slot adds nothing to the inventory.
    /// </summary>
    public void ReturnBlocks() {
        if(Stack.Type != BlockType.Air) {
            inventory.AddBlocks(Stack.Type, Stack.Amount);
        }
        Stack = new BlockStack(BlockType.Air, 0);
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().TryCraft();
    }

    public void Craft() {
        if(Stack.Amount > 0) {
            Stack.Amount--;    
        }
        if(Stack.Amount <= 0) {
            Stack = new BlockStack(BlockType.Air, 0);
        }
    }
}
