/*
 * Shows another player on this client by easing the object each frame toward the public
 * TargetPosition and TargetRotation while playing or resetting the walk animation. SetWeapon swaps
 * the held gun model. Shoot and TakeDamage play animations, and TakeDamage also queues a damage
 * packet on the NetworkManager. Die sets Dead, which freezes Update and turns TakeDamage and Shoot
 * into no-ops until Respawn clears it.
 */
using UnityEngine;

public class RemotePlayer : MonoBehaviour {

	public string PlayerName;
	public int Handle;
	public GameObject Model;
	
	private AABBController controller;
	
	public Transform BoundingBoxes;
	
	public GameObject WeaponsObject;
	
	public Team Team;
	public float MoveSpeed = 8f;
	public float RotateSpeed = 5f;
	
	public Vector3 TargetPosition = Vector3.zero;
	public Quaternion TargetRotation = Quaternion.identity;
	
	public Weapon SelectedWeapon = Weapon.None;
	
	private NetworkManager networkManager;
	
	public bool Dead = false;
	
	private void Start () {
		this.networkManager = GameObject.Find("Network Manager").GetComponent<NetworkManager>();
	}
	
	private void Update () {
		if(Dead) 
			return;
		
		// The target height is floored to whole units, so 3.7 is treated as 3.
		this.TargetPosition = new Vector3(this.TargetPosition.x, Mathf.Floor(this.TargetPosition.y), this.TargetPosition.z);
		float dist = Vector3.Distance(transform.position, TargetPosition);
		// Beyond 10 units the object jumps; between 1 and 10 it eases, horizontally first and then
		// vertically, rising at twice the rate it falls; within 1 unit it stops and the walk pose
		// is reset. At MoveSpeed 8 and a 0.02 s frame, each Lerp closes 16% of the remaining gap,
		// or 32% when rising.
		if(dist > 10f) {
			// teleport
			transform.position = TargetPosition;
			
		} else if(dist > 1f) {
			this.transform.position = Vector3.Lerp(this.transform.position,
			                                     new Vector3(this.TargetPosition.x, this.transform.position.y, this.TargetPosition.z), Time.deltaTime * this.MoveSpeed);
			
			if(TargetPosition.y > transform.position.y) {
				this.transform.position = Vector3.Lerp(this.transform.position,
			                                    	 new Vector3(this.transform.position.x,  this.TargetPosition.y, this.transform.position.z), Time.deltaTime * this.MoveSpeed *2);
			} else if(TargetPosition.y < transform.position.y) {
				this.transform.position = Vector3.Lerp(this.transform.position,
			                                    	 new Vector3(this.transform.position.x,  this.TargetPosition.y, this.transform.position.z), Time.deltaTime * this.MoveSpeed);
			}
			
			this.Model.GetComponent<Animation>().Play("walk");
			
		} else {
			this.Model.GetComponent<Animation>()["walk"].clip.SampleAnimation(Model, 0);
			this.Model.GetComponent<Animation>().Stop("walk");
		}
		
		// Only the yaw of the target is kept, and it is applied to the Model child, not to the
		// root.
		this.TargetRotation = Quaternion.Euler(0,this.TargetRotation.eulerAngles.y,0);
		
		if(this.transform.rotation != TargetRotation) {
			this.Model.transform.rotation = TargetRotation;
		}
	}
	
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so counting up to childCount still reaches
	/// every old child. The new model is loaded from Resources under Gun Models by the weapon's
	/// enum name.
	/// </summary>
	public void SetWeapon(Weapon weapon) {
		this.SelectedWeapon = weapon;
		// destroy whatever weapons are there
		for(int i = 0; i < this.WeaponsObject.transform.childCount; i++) {
			Destroy(this.WeaponsObject.transform.GetChild(i).gameObject);
		}
		
		
		// load new one
		GameObject go = Resources.Load("Gun Models/" + weapon.ToString()) as GameObject;
		
		GameObject cloneWeapon = (GameObject) GameObject.Instantiate(go, this.WeaponsObject.transform.position, Quaternion.identity);
		cloneWeapon.transform.parent = this.WeaponsObject.transform;
		
		cloneWeapon.transform.rotation = Quaternion.identity;
	}
	
	public void TakeDamage(float amount) {
		if(Dead) 
			return;
		
		this.Model.GetComponent<Animation>().Play("hit");
		
		// The body is the handle and the amount, each followed by a semicolon: 7;15; for 15 damage
		// to handle 7. No health changes here.
		string response = string.Format("{0};{1};", this.Handle, amount);
		this.networkManager.ResponseQueue.Enqueue(new Response(PacketID.DamagePlayer, response));
	}
	
	public void Shoot() { 
		if(Dead) 
			return;
		this.Model.GetComponent<Animation>()["fire"].wrapMode = WrapMode.Once;
		this.Model.GetComponent<Animation>().Play("fire");
		// Uses the first child of WeaponsObject, so SetWeapon must already have spawned a gun
		// model with an AudioSource.
		AudioSource audio = this.WeaponsObject.transform.GetChild(0).GetComponent<AudioSource>();
		audio.Play();
	}
	
	public void Die() {
		this.Dead = true;
		this.Model.GetComponent<Animation>().Play("die");
	}
	
	public void Respawn(Vector3 newPos) {
		this.Dead = false;
		// Sampling the die clip at time 0 puts the model back in its first pose before it is
		// moved.
		this.Model.GetComponent<Animation>()["die"].clip.SampleAnimation(Model, 0);
		this.transform.position = newPos;
	}
}
