using UnityEngine;

public enum MoveDirection {Forward, Backwards, Left, Right}; 

public class MoveButton : MonoBehaviour {
	
	public MoveDirection direction;
	
	private AABBController controller;
	private HealthController healthController;
	private bool held;
	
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
		
		// A direction stays held while any touch is over the button; once no touch is on it, the
		// button lets go of the direction it held, leaving one the keys set.
		if(Input.touchCount > 0) {
			foreach(var touch in Input.touches) {
				if(GetComponent<GUITexture>().HitTest(touch.position)) {
					SetMovement(true);
					return;
				}
			}
		}
		if(held) {
			SetMovement(false);
		}
	}
	
	void SetMovement(bool toggle) {
		held = toggle;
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
