/*
 * A dropped weapon pickup. SetWeapon records the weapon and parents a model loaded from "Gun
 * Models/" under this object. When Expires is set, the pickup destroys itself 60 seconds after
 * Start. A Player-tagged collider entering its trigger shows the shared pick-up button, points it
 * at this object and labels it with the weapon; leaving the trigger hides the button.
 */
using UnityEngine;
using System;

public class GunDrop : MonoBehaviour
{
	public Weapon DroppedWeapon;
	public bool Expires = true;
	
	private DateTime spawnTime;
	private GameObject pickUpWeaponButton;

	// Use this for initialization
	void Start ()
	{
		spawnTime = DateTime.Now;
		pickUpWeaponButton = UIManager.PickUpWeaponButton;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Weapons can only exist in memory for one minute.
		if (Expires) {
			if ((DateTime.Now - spawnTime).TotalSeconds > 60)
			{
				Destroy (this.gameObject);
			}
		}
	}
	
	public void SetWeapon(Weapon weapon)
	{
		DroppedWeapon = weapon;
		GameObject model = Resources.Load ("Gun Models/" + weapon) as GameObject;
		GameObject gun = Instantiate (model, transform.position, Quaternion.identity) as GameObject;
		gun.transform.parent = this.transform;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			UIManager.PickUpWeaponButton.SetActive (true);
			UIManager.PickUpWeaponButton.GetComponent<PickUpGun> ().DropObject = gameObject;
			UIManager.PickUpWeaponButton.transform.Find ("Label").gameObject.GetComponent<UILabel> ().text = "Tap to pick up\n" + DroppedWeapon;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			UIManager.PickUpWeaponButton.SetActive (false);
		}
	}
}
