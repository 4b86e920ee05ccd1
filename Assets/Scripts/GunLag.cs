using UnityEngine;

public class GunLag : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	} 

	// Update is called once per frame
	void Update ()
	{
		// Eases toward the parent's rotation each frame; a parent is required.
		transform.rotation = Quaternion.Lerp (transform.rotation, transform.parent.rotation, Time.deltaTime * 5);
	}
}
