/*
 * Each frame redraws the inventory grid: every slot is reset to empty Air, then nonempty stacks
 * fill slots in order, so empty stacks leave no gaps.
 */
using UnityEngine;

public class InventoryScreen : MonoBehaviour {
	
	public UIImageButton[] SlotButtons;
	
	private Inventory inventory;
	
	// Use this for initialization
	void Start () {
		inventory = GameObject.Find("Player").GetComponent<Inventory>();
	}
	
	// Update is called once per frame
	void Update () {
		ResetSlots();
		int slotNum = 0;
		// Stacks beyond the slot count are not shown; slotNum never exceeds i, so it stays in
		// range. E.g. stacks Dirt 3, Stone 0, Wood 5 fill slot 0 with Dirt "3" and slot 1 with
		// Wood "5", leaving slot 2 as Air "0".
		for(int i = 0; i < inventory.Blocks.Count && i < SlotButtons.Length; i++) {
			if(inventory.Blocks[i].Amount > 0) {
				SlotButtons[slotNum].normalSprite = Inventory.GetBlockIcon(inventory.Blocks[i].Type);
				SlotButtons[slotNum].hoverSprite = Inventory.GetBlockIcon(inventory.Blocks[i].Type);
				SlotButtons[slotNum].pressedSprite = Inventory.GetBlockIcon(inventory.Blocks[i].Type);
				SlotButtons[slotNum].GetComponent<InventoryButton>().Block = inventory.Blocks[i].Type;
				// Another horrible hack to make the button refresh itself
				SlotButtons[slotNum].enabled = false;
				SlotButtons[slotNum].enabled = true;
				
				GameObject amountLabelObject = SlotButtons[slotNum].transform.Find("Amount").gameObject;
				UILabel amountLabel = amountLabelObject.GetComponent<UILabel>();
				BlockStack blockStack = inventory.Blocks[i];
				amountLabel.text = blockStack.Amount.ToString();
				slotNum++;
			}
		}
	}
	
	/// <summary>
	/// Blank slots carry BlockType.Air, which InventoryButton ignores on click.
	/// </summary>
	void ResetSlots() {
		foreach(UIImageButton button in SlotButtons) {
			button.normalSprite = "Air";
			button.hoverSprite = "Air";
			button.pressedSprite = "Air";
			button.GetComponent<InventoryButton>().Block = BlockType.Air;
			// Another horrible hack to make the button refresh itself
			button.enabled = false;
			button.enabled = true;
			
			GameObject amountLabelObject = button.transform.Find("Amount").gameObject;
			UILabel amountLabel = amountLabelObject.GetComponent<UILabel>();
			amountLabel.text = "0";
		}
	}
}
