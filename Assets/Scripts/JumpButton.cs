using UnityEngine;

public class JumpButton : MonoBehaviour {
	
	private AABBController controller;
	
	// Use this for initialization
	void Start () {
		controller = GameObject.Find("Player").GetComponent<AABBController>();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.touchCount > 0) {
			foreach(var touch in Input.touches) {
				if(GetComponent<GUITexture>().HitTest(touch.position)) {
					// Only a touch that begins on the button jumps, so holding it doesn't repeat
					// the jump.
					if(touch.phase == TouchPhase.Began) {
						controller.Jump();
						break;
					}
				}
			}
		}
	}
}
