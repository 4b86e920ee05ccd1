/*
 * A block picker entry that shows its block's icon in all three button states; a click makes that
 * block the inventory's current one and toggles the picker.
 */
using UnityEngine;

public class BlockPickerButton : MonoBehaviour {

    public BlockType Block;
    private Inventory inventory;

	void Start () {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
	    gameObject.GetComponent<UIImageButton>().normalSprite = Inventory.GetBlockIcon(Block);
        gameObject.GetComponent<UIImageButton>().hoverSprite = Inventory.GetBlockIcon(Block);
        gameObject.GetComponent<UIImageButton>().pressedSprite = Inventory.GetBlockIcon(Block);

        // Re-enabling makes the button apply the sprites just assigned.
        gameObject.GetComponent<UIImageButton>().enabled = false;
        gameObject.GetComponent<UIImageButton>().enabled = true;
	}
	
	void Update () {
	
	}

    void OnClick() {
        inventory.SetCurrentBlock(Block);
        UIManager.ToggleBlockPicker();
    }
}
