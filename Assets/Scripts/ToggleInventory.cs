using UnityEngine;

public class ToggleInventory : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.I)) {
			Toggle();
		}
	}
	
	private void OnClick() {
		Toggle();
	}
	
	private void Toggle()
	{
		UIManager.ToggleInventory();
	}
}
