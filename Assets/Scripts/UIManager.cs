/*
 * Holds static handles to the in-game screens, found by object name in Start, so Start must run
 * before any static method is called. Escape toggles the menu and E the block picker. The menu and
 * block picker exclude each other through CloseAll, while inventory and crafting are shown or
 * hidden separately.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
	
	public static GameObject InventoryScreen;
	public static GameObject CraftingScreen;
	public static GameObject MenuScreen;
	public static GameObject BlockPicker;
	public static GameObject PickUpWeaponButton;
	public static GameObject ReloadPrompt;
	
	// Use this for initialization
	void Start () {
		MenuScreen = GameObject.Find("Menu Screen");
		BlockPicker = GameObject.Find("Block Picker");
		PickUpWeaponButton = GameObject.Find("Pick Up Weapon");
		ReloadPrompt = GameObject.Find("Reload Prompt");
		InventoryScreen = GameObject.Find("Inventory Screen");
		CraftingScreen = GameObject.Find("Crafting Screen");
		// CloseAll covers only the menu, picker and pickup button, so the other three are hidden
		// here.
		CloseAll();
		ReloadPrompt.SetActive(false);
		InventoryScreen.SetActive(false);
		CraftingScreen.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			ToggleMenu();
		}
		if(Input.GetKeyDown(KeyCode.E)) {
			ToggleBlockPicker();
		}
	}
	
	/// <summary>
	/// Inventory and crafting screens are not counted.
	/// </summary>
	public static bool WindowsOpen()
	{
		return (BlockPicker.activeSelf || MenuScreen.activeSelf);
	}
	
	public static void CloseAll()
	{
		MenuScreen.SetActive(false);
		BlockPicker.SetActive(false);
		PickUpWeaponButton.SetActive(false);
	}
	
	public static void OpenCrafting() {
		OpenCrafting(CraftingMode.Craft);
	}
	
	public static void OpenFurnace() {
		OpenCrafting(CraftingMode.Furnace);
	}
	
	/// <summary>
	/// Opens the crafting window in the given mode, beside the inventory.
	/// </summary>
	static void OpenCrafting(CraftingMode mode) {
		CloseAll();
		CraftingScreen.GetComponent<CraftingScreen>().Mode = mode;
		CraftingScreen.SetActive(true);
		InventoryScreen.SetActive(true);
	}
	
	public static void OpenMenu() {
		CloseAll();
		MenuScreen.SetActive(true);
		
	}
	
	public static void ToggleMenu() {
		// State is read before CloseAll, which always hides the menu.
		bool open = MenuScreen.activeSelf;
		CloseAll();
		if(open) {
			MenuScreen.SetActive(false);
		} else {
			MenuScreen.SetActive(true);
		}
	}
	
	public static void ToggleBlockPicker() {
		bool open = BlockPicker.activeSelf;
		CloseAll();
		if(!open) {
			BlockPicker.SetActive(true);
		}
	}
	
	/// <summary>
	/// Flips only the inventory and leaves other windows as they are.
	/// </summary>
	public static void ToggleInventory() {
		InventoryScreen.SetActive(!InventoryScreen.activeSelf);
	}
}
