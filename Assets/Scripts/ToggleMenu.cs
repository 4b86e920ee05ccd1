using UnityEngine;

public class ToggleMenu : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Opens or closes the menu; the other windows close either way.
	/// </summary>
	private void OnClick() {
		OpenMenu();
	}
	
	private void OpenMenu()
	{
		UIManager.ToggleMenu();
	}
}
