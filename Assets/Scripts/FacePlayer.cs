using UnityEngine;

public class FacePlayer : MonoBehaviour {
	
	private Transform player;
	
	// Use this for initialization
	void Start () {
		player = GameObject.Find ("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Turns this sprite toward the main camera every frame.
		transform.LookAt (Camera.main.transform.position);
	}
}
