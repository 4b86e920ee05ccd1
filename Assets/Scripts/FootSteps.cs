/*
 * Polls the position forty times a second, from half a second after Start, and treats any x or z
 * change as walking. While walking it plays a random WalkSounds clip at most once per
 * AudioStepLength seconds. On the Player-tagged object it also eases the crosshair toward double
 * size, and shrinks it back when still.
 */
using UnityEngine;
using System;

public class FootSteps : MonoBehaviour {
	
	public AudioClip[] WalkSounds;
	[Range(0f, 1f)]
	public float AudioStepLength = 0.5f;
	
	private DateTime lastStep = DateTime.Now;
	private Vector3 lastPosition;
	private Vector3 crosshairSize;
	private Transform crosshair;
	private bool isPlayer;
	
	// Use this for initialization
	void Start () {
		crosshair = GameObject.Find ("Crosshair").transform;
		crosshairSize = crosshair.localScale;
		lastPosition = transform.position;
		isPlayer = gameObject.tag == "Player";
		InvokeRepeating ("CheckPosition", 0.5f, 0.025f);
	}
	
	private void CheckPosition() {
		// Vertical change is ignored, so jumping or falling in place is not a step.
		if (transform.position != new Vector3(lastPosition.x, transform.position.y, lastPosition.z)) {
			TimeSpan span = DateTime.Now - lastStep;
			
			if (isPlayer && crosshair.localScale != crosshairSize * 2) {
				crosshair.localScale = Vector3.Lerp (crosshair.localScale, crosshairSize * 2, Time.deltaTime * 10);
			}
			
			// With AudioStepLength 0.5, a clip plays only after more than 500 ms since the last
			// one.
			if (span.TotalMilliseconds > AudioStepLength * 1000) {
				lastStep = DateTime.Now;
				GetComponent<AudioSource> ().clip = WalkSounds [UnityEngine.Random.Range (0, WalkSounds.Length)];
				GetComponent<AudioSource> ().Play ();
			}
		} else {
			if (isPlayer) {
				crosshair.localScale = Vector3.Lerp (crosshair.localScale, crosshairSize, Time.deltaTime * 10);
			}
		}
		lastPosition = transform.position;
	}
}
