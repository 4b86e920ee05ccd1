/*
 * Shows the crafting outcome that CraftingScreen.TryCraft chose and refreshes its icon every
 * frame; a click crafts that outcome.
 */
using UnityEngine;

public class CraftButton : MonoBehaviour {

    public BlockType Outcome;

	void Update () {
        GetComponent<UIImageButton>().normalSprite = Inventory.GetBlockIcon(Outcome);
        GetComponent<UIImageButton>().hoverSprite = Inventory.GetBlockIcon(Outcome);
        GetComponent<UIImageButton>().pressedSprite = Inventory.GetBlockIcon(Outcome);

        GetComponent<UIImageButton>().enabled = false;
        GetComponent<UIImageButton>().enabled = true;
	}

    void OnClick() {
        // Air means no recipe matched, so the click does nothing.
        if(Outcome == BlockType.Air) {
            return;
        }

        UIManager.CraftingScreen.GetComponent<CraftingScreen>().Craft(Outcome);
    }
}
