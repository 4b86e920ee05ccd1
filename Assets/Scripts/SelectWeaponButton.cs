/*
 * Clicking saves this weapon as an int in PlayerPrefs and opens Edit Class; None does nothing.
 */
using UnityEngine;

public class SelectWeaponButton : MonoBehaviour
{
	public Weapon Weapon = Weapon.None;
	
	private void OnClick() {
		if(Weapon != Weapon.None) {
			PlayerPrefs.SetInt("SelectedWeapon", (int)Weapon);
			Application.LoadLevel("Edit Class");
		}
	}
}
