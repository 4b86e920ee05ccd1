using UnityEngine;

public enum MoveDirection {Forward, Backwards, Left, Right}; 

public class MoveButton : MonoBehaviour {
	
	public MoveDirection direction;
	
	private AABBController controller;
	private HealthController healthController;
	
	// Use this for initialization
	void Start () {
		controller = GameObject.Find("Player").GetComponent<AABBController>();
		healthController = GameObject.Find("Player").GetComponent<HealthController>();
	}
	
	// Update is called once per frame
	void Update () {
		// While dead, the movement flags keep their last value rather than being cleared.
		if(healthController.Dead) {
			return;
		}
		
		// A direction stays held while any touch is over the button; with no touch on it, it is
		// released every frame.
		if(Input.touchCount > 0) {
			foreach(var touch in Input.touches) {
				if(GetComponent<GUITexture>().HitTest(touch.position)) {
					SetMovement(true);
					return;
				}
			}
		}
		SetMovement(false);
	}
	
	void SetMovement(bool toggle) {
		switch(direction) {
			case MoveDirection.Forward:
				controller.MOVING_FORWARDS = toggle;
				break;
			case MoveDirection.Backwards:
				controller.MOVING_BACKWARDS = toggle;
				break;
			case MoveDirection.Left:
				controller.MOVING_LEFT = toggle;
				break;
			case MoveDirection.Right:
				controller.MOVING_RIGHT = toggle;
				break;
		}
	}
	
}
