/*
 * Picking up, by F key or click, takes the dropped weapon, equips it, tells the server, removes
 * the drop and its prompt, and plays the reload sound.
 */
using UnityEngine;

public class PickUpGun : MonoBehaviour
{
	public GameObject DropObject;
	private NetworkManager networkManager;
	
	// Use this for initialization
	void Start()
	{
		networkManager = GameObject.Find("Network Manager").GetComponent<NetworkManager>();
	}

	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.F)) {
			PickUp();
		}
		if(gameObject == null) {
			gameObject.SetActive(false);
		}
	}
	
	private void OnClick() {
		PickUp();
	}
	
	private void PickUp()
	{
		if(gameObject == null) {
			return;
		}
		Weapon weapon = DropObject.GetComponent<GunDrop>().DroppedWeapon;
		GameObject.Find("Player").GetComponent<WeaponsManager>().SelectWeapon(weapon);
		// Payload is the weapon number as a byte plus a semicolon, so a Shotgun sends "1;".
		networkManager.ResponseQueue.Enqueue(new Response(
			PacketID.SetWeapon,
			string.Format("{0};", (byte)weapon)
		));
		Destroy(DropObject);
		UIManager.PickUpWeaponButton.SetActive(false);
		
		GameObject.Find("Sound - Reload").GetComponent<AudioSource>().Play();
	}
}
