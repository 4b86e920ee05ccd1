/*
 * A click hides both the crafting and the inventory screens.
 */
using UnityEngine;

public class CloseCraftingScreen : MonoBehaviour {

	void OnClick () {
        UIManager.CraftingScreen.SetActive(false);
        UIManager.InventoryScreen.SetActive(false);
	}
}
