/*
 * Mirrors the inventory's hot bar into the slot buttons every frame: each button gets its block's
 * icon for all three states, and its HotBarButton gets the block.
 */
using UnityEngine;

public class HotBar : MonoBehaviour {

    public UIImageButton[] SlotButtons;

    private Inventory inventory;

    void Start() {
        inventory = GameObject.Find("Player").GetComponent<Inventory>();
    }

	void Update () {
        // SlotButtons needs at least as many entries as inventory.HotBar.
        for(int i = 0; i < inventory.HotBar.Length; i ++) {
            BlockType type = inventory.HotBar[i];
            string name = Inventory.GetBlockIcon(type);

            SlotButtons[i].normalSprite = name;
            SlotButtons[i].hoverSprite = name;
            SlotButtons[i].pressedSprite = name;

            SlotButtons[i].GetComponent<HotBarButton>().Block = inventory.HotBar[i];

            SlotButtons[i].enabled = false;
            SlotButtons[i].enabled = true;
        }
	}
}
