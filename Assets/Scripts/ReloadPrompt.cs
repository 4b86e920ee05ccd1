using UnityEngine;

public class ReloadPrompt : MonoBehaviour
{
	private WeaponsManager weaponsManager;
	
	// Use this for initialization
	void Start ()
	{
		weaponsManager = GameObject.Find("Player").GetComponent<WeaponsManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	private void OnClick() {
		Reload();
	}
	
	/// <summary>
	/// Clicking the prompt asks the player's WeaponsManager to reload.
	/// </summary>
	private void Reload() {
		weaponsManager.Reload();
	}
}
