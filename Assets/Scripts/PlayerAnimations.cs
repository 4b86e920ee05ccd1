using UnityEngine;

/// <summary>
/// Holds a reference to the player model and has no behaviour of its own.
/// </summary>
public class PlayerAnimations : MonoBehaviour {

	public GameObject Model;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
