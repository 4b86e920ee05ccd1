/*
 * Clicking adds this slot's block to the hot bar and makes it current; empty Air slots do nothing.
 */
using UnityEngine;

public class InventoryButton : MonoBehaviour {
	
	public BlockType Block;
	
	private Inventory inventory;

	// Use this for initialization
	void Start () {
		inventory = GameObject.Find("Player").GetComponent<Inventory>();
	}
	
	void OnClick() {
		if(Block == BlockType.Air) return;
		
		inventory.AddToHotBar(Block);
		inventory.SetCurrentBlock(Block);
	}
}
