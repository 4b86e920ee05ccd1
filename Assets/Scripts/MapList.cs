/*
 * Builds one draggable widget per map in World.Maps, with its name and a sprite named "Map Image -
 * " plus the map name.
 */
using UnityEngine;

public class MapList : MonoBehaviour
{	
	public GameObject MapWidget;
	public GameObject MapGrid;
	public UIDraggablePanel DraggablePanel;
	
	void Start()
	{
		for(int i = 0; i < World.Maps.Length; i++) {
			GameObject mapWidget = (GameObject)Instantiate(MapWidget, MapGrid.transform.position, Quaternion.identity);
			mapWidget.transform.parent = MapGrid.transform;
			mapWidget.transform.localScale = new Vector3(1f, 1f, 1f);
			mapWidget.GetComponent<UIDragPanelContents>().draggablePanel = DraggablePanel;
			mapWidget.transform.Find("Name").gameObject.GetComponent<UILabel>().text = World.Maps[i];
			mapWidget.transform.Find("Map Image").gameObject.GetComponent<UISprite>().spriteName = "Map Image - " + World.Maps[i];
			
			// Only the first map is playable: it gets the select button and hides the buy button,
			// while every other map hides its select button.
			if(i == 0) {
				mapWidget.transform.Find("Select Button").gameObject.GetComponent<SelectMapButton>().Map = World.Maps[i];
				mapWidget.transform.Find("Buy Button").gameObject.SetActive(false);
			} else {
				mapWidget.transform.Find("Select Button").gameObject.SetActive(false);
			}
		}
	}
	
	void Update()
	{
	
	}
}
