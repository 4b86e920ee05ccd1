/*
 * Each frame shows the inventory's block count in the label; clicking opens or closes the block
 * picker.
 */
using UnityEngine;

public class ToggleBlockPicker : MonoBehaviour
{
	Inventory inventory;
	public UILabel Amount;
	
	void Start()
	{
		inventory = GameObject.Find("Player").GetComponent<Inventory>();
	}

	// Update is called once per frame
	void Update ()
	{
		Amount.text = inventory.NumBlocks.ToString();
	}
	
	private void OnClick() {
		UIManager.ToggleBlockPicker();
	}
}
