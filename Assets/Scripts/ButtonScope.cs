using UnityEngine;

public class ButtonScope : MonoBehaviour {

	PlayerController playerController;
	// Use this for initialization
	void Start () {
		playerController = GameObject.Find("Player").GetComponent<PlayerController>();
	}
	
	// Update is called once per frame
	void Update () {
		// Toggles only when a touch begins, so holding the finger down does not flip the sights
		// every frame.
		if (Input.touchCount > 0) {
			foreach(Touch touch in Input.touches) {
				if(touch.phase == TouchPhase.Began) {
					if(GetComponent<GUITexture>().HitTest(touch.position))
				    {
						playerController.ToggleIronSights();
				    }
				}
			}
		}
	}
}
