/*
 * Shows the player's WeaponsManager ammo as "Ammo/TotalAmmo" on the child label every frame, and
 * asks it to reload when this object is clicked or R is pressed.
 */
using UnityEngine;

public class AmmoDisplay : MonoBehaviour {

    private UILabel label;
    private WeaponsManager weaponsManager;

    void Start() {
        weaponsManager = GameObject.Find("Player").GetComponent<WeaponsManager>();
        label = transform.Find("Label").gameObject.GetComponent<UILabel>();
    }

	void Update () {
        label.text = string.Format("{0}/{1}", weaponsManager.Ammo, weaponsManager.TotalAmmo);
        if(Input.GetKeyDown(KeyCode.R)) {
            Reload();
        }
	}

    void OnClick() {
        Reload();
    }

    private void Reload() {
        weaponsManager.Reload();
    }
}
