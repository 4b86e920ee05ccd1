using UnityEngine;

public class ButtonBuild : MonoBehaviour {

	PlayerController playerController;
	// Use this for initialization
	void Start () {
		playerController = GameObject.Find("Player").GetComponent<PlayerController>();
	}
	
	// Update is called once per frame
	void Update () {
		// Build runs once per touch that starts on this button, not every frame the finger is
		// held.
		if (Input.touchCount > 0) {
			foreach(Touch touch in Input.touches) {
				if(touch.phase == TouchPhase.Began) {
					if(GetComponent<GUITexture>().HitTest(touch.position))
				    {
						playerController.Build();
				    }
				}
			}
		}
	}
}
