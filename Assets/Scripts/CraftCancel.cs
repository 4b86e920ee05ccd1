/*
 * A click returns every slot's blocks to the inventory, then checks the recipes again.
 */
using UnityEngine;

public class CraftCancel : MonoBehaviour {

    void OnClick() {
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().Cancel();
        UIManager.CraftingScreen.GetComponent<CraftingScreen>().TryCraft();
    }
}
