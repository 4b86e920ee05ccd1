/*
 * Each frame eases the object back toward its starting position, covering 5 × deltaTime of the
 * remaining gap.
 */
using UnityEngine;

public class ReturnIronSights : MonoBehaviour
{
	private Vector3 startPos;
	
	void Start()
	{
		startPos = transform.position;
	}
	
	void Update()
	{
		if(transform.position != startPos) {
			transform.position = Vector3.Lerp(transform.position, startPos, Time.deltaTime * 5);
		}
	}
}
