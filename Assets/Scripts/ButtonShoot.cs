/*
 * Sets PlayerController.DIGGING while any touch lies on this GUITexture. In touch mode the flag is
 * first cleared every frame, so lifting the finger stops digging.
 */
using UnityEngine;

public class ButtonShoot : MonoBehaviour {
	
	PlayerController playerController;
	// Use this for initialization
	void Start () {
		playerController = GameObject.Find("Player").GetComponent<PlayerController>();
	}
	
	// Update is called once per frame
	void Update () {
		if(playerController.useTouch) {
			playerController.DIGGING = false;
		}
		if (Input.touchCount > 0) {
			foreach(Touch touch in Input.touches) {
				if(GetComponent<GUITexture>().HitTest(touch.position))
			    {
					playerController.DIGGING = true;
			    }
			}
		}
	}
}
