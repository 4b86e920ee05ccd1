using UnityEngine;

/// <summary>
/// Mirrors one slot of the player's Inventory hotbar; the Key shortcut and a click both select that
/// slot's block.
/// </summary>
public class HotBarButton : MonoBehaviour {
	
	public int Slot;
	public BlockType Block;
	
	private Inventory inventory;
	
	public KeyCode Key = KeyCode.Alpha0;
	
	// Use this for initialization
	void Start () {
		inventory = GameObject.Find("Player").GetComponent<Inventory>();
	}
	
	// Update is called once per frame
	void Update () {
		// Re-read every frame so the icon follows hotbar changes made anywhere else.
		Block = inventory.HotBar[Slot];
		string iconName = Inventory.GetBlockIcon(Block);
		gameObject.GetComponent<UIImageButton>().normalSprite = iconName;
		gameObject.GetComponent<UIImageButton>().hoverSprite = iconName;
		gameObject.GetComponent<UIImageButton>().pressedSprite = iconName;
		
		// A horrible hack to make the button refresh itself
		gameObject.GetComponent<UIImageButton>().enabled = false;
		gameObject.GetComponent<UIImageButton>().enabled = true;
		
		if(Input.GetKeyDown(Key)) {
			Use();
		}
	}

	void OnClick(){
		Use();
	}
	
	void Use() {
		inventory.SetCurrentBlock(Block);
	}
}
