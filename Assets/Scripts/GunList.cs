/*
 * Fills a draggable grid with one widget per Weapon value except None, each showing the name, a
 * static preview of the gun, and a button that selects it.
 */
using UnityEngine;

public class GunList : MonoBehaviour
{	
	public GameObject GunWidget;
	public GameObject GunGrid;
	public UIDraggablePanel DraggablePanel;
	public GameObject GunDropPrefab;
	
	void Start()
	{
		var values = System.Enum.GetValues(typeof(Weapon));
		for (int i = 0; i < values.Length; i++)
		{
			Weapon weapon = (Weapon)values.GetValue(i);
			if (weapon != Weapon.None) {
				GameObject gunWidget = (GameObject)Instantiate(GunWidget, GunGrid.transform.position, Quaternion.identity);
				gunWidget.transform.parent = GunGrid.transform;
				// Parenting keeps world scale, so scale is reset to 1 to match the grid.
				gunWidget.transform.localScale = new Vector3(1f, 1f, 1f);
				gunWidget.GetComponent<UIDragPanelContents>().draggablePanel = DraggablePanel;
				gunWidget.transform.Find("Name").gameObject.GetComponent<UILabel>().text = weapon.ToString();
				
				GameObject gunPreview = gunWidget.transform.Find("Gun Drop").gameObject;
				gunPreview.GetComponent<GunDrop>().SetWeapon(weapon);
				gunPreview.GetComponent<GunDrop>().Expires = false;
				gunPreview.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				gunPreview.transform.Rotate(0f, -90f, 0f);
				// Moves the preview and all its children, inactive ones too, onto the widget's
				// layer so they render with the UI.
				SetLayerRecursively(gunPreview, gunWidget.gameObject.layer);
				
				gunWidget.transform.Find("Select Button").gameObject.GetComponent<SelectWeaponButton>().Weapon = weapon;
				// Reposition runs after each widget so the grid lays out the new child.
				GunGrid.GetComponent<UIGrid>().Reposition();
			}
		}
	}
	
	private static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layerNumber;
		}
	}
	
	void Update()
	{
	
	}
}
