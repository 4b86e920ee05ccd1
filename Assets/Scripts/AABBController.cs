/*
 * Moves a block-world actor each physics step. It limits pitch and wraps yaw, then builds a local
 * velocity from gravity, any active jump and the MOVING_* flags. It casts short rays from the side
 * and bottom boxes to climb ledges or stop against blocks, then turns the result by yaw and writes
 * it to the Rigidbody. Callers steer by setting the flags and XRot/YRot. A Player-tagged actor
 * does nothing until world.Cache.Started is true.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AABBController : MonoBehaviour {
	/// <summary>
	/// AABB Box controll.
	/// </summary>


	public Transform BoundingBox_Bottom;

	/// <summary>
	/// The positions and directions of these boxes are the origins of the forward, backward, right
	/// and left collision rays.
	/// </summary>
	public Transform BoundingBox_North;
	public Transform BoundingBox_South;
	public Transform BoundingBox_East;
	public Transform BoundingBox_West;
	public Transform BoundingBox_Top;

	/// <summary>
	/// For the player this is turned to the yaw each step; for other actors its rotation turns the
	/// local velocity into world space.
	/// </summary>
	public Transform SideBoxes;

	public float moveSpeed = 5;
	/// <summary>
	/// Added to y once per qualifying cell per step, so at 0.25 it takes four steps to rise one
	/// full block.
	/// </summary>
	public float ClimbAmount = 0.25f;
	/// <summary>
	/// Subtracted as a fixed downward speed, not as an acceleration, because vel is rebuilt from
	/// zero every step.
	/// </summary>
	public float Gravity = 15;

	private World world;

	public float XRot = 0;
	public float YRot = 0;

	/// <summary>
	/// jumpAmount 0 means no jump is active, which is what Jump requires before it starts a new
	/// one.
	/// </summary>
	private DateTime lastJump = DateTime.Now;
	private float jumpAmount = 0;
	private int jumpDuration = 0;

	public bool Flying = false;

	public bool MOVING_FORWARDS = false;
	public bool MOVING_BACKWARDS = false;
	public bool MOVING_LEFT = false;
	public bool MOVING_RIGHT = false;

	public bool MOVING_UP = false;
	public bool MOVING_DOWN = false;

	bool spawned = false;

	void Start () {
		world = GameObject.Find("World").GetComponent<World>();
	}

	void FixedUpdate () {
		if(gameObject.tag == "Player") {
			// Only the player waits for the world cache; other actors run at once.
			if(!world.Cache.Started) {
			return;
			}
		}
			if(YRot < -90) {
			YRot = -90;
		}

		if(YRot > 90) {
			YRot = 90;
		}

		// One correction per step: a yaw of 190 becomes -170.
		if(XRot < -180) {
			XRot += 360f;
		}
		if(XRot >= 180) {
			XRot -= 360f;
		}

		//Look righ-left
		if(gameObject.tag == "Player") {
			SideBoxes.rotation = Quaternion.Euler(new Vector3(0, XRot, 0));
		}

		// Rebuilt every step, so only jumpAmount carries vertical motion from one step to the
		// next.
		Vector3 vel = new Vector3(0, 0, 0);
		Vector3 movement = new Vector3(0, 0, 0);

		if(!Flying) {
			//Gravity
			vel.y -= Gravity;
		}

		//Jumping
		if(jumpAmount > 0) {

			// While the 350 ms window lasts, the jump replaces gravity and weakens each step:
			// Jump(10) gives 9.5, then 9.0, and so on.
			if((DateTime.Now - lastJump).TotalMilliseconds > jumpDuration) {
				jumpAmount = 0;
			} else {
				jumpAmount -= 0.5f;
				vel.y = jumpAmount;
			}

		}

		//Controlls
		if(MOVING_FORWARDS) {
			vel.z = moveSpeed;

			//Climb by boundingbox.
			Ray boundRay = new Ray(BoundingBox_North.transform.position, BoundingBox_North.transform.TransformDirection(Vector3.forward));

			// For each cell the ray returns, a solid cell with two free cells above lifts the
			// actor. A solid cell or a solid cell above it cancels forward speed.
			List<Vector3> cellPositions = world.GetCellsOnRay(boundRay, 1);
			foreach(Vector3 position in cellPositions) {
				int block = world.GetBlock(position);
				int blockAbove = world.GetBlock(new Vector3(position.x, position.y + 1, position.z));
				int blockTwoAbove = world.GetBlock(new Vector3(position.x, position.y + 2, position.z));

				//Climb if nothing is above the world block.
				if(block != 0 && blockAbove == 0 && blockTwoAbove == 0) {
					//Climb.
					this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + ClimbAmount, this.transform.position.z);
				} else if(block != 0 || blockAbove != 0) {
					//Block that cant be climbed over.
					vel.z = 0;
					break;
				}
			}
		} else if(MOVING_BACKWARDS) {
			// Mirrors the forward case using the South box; forward wins when both flags are set.
			vel.z = -moveSpeed;

			//Climb by boundingbox.
			Ray boundRay = new Ray(BoundingBox_South.transform.position, BoundingBox_South.transform.TransformDirection(Vector3.back));

			List<Vector3> cellPositions = world.GetCellsOnRay(boundRay, 1);
			foreach(Vector3 position in cellPositions) {
				int block = world.GetBlock(position);
				int blockAbove = world.GetBlock(new Vector3(position.x, position.y + 1, position.z));
				int blockTwoAbove = world.GetBlock(new Vector3(position.x, position.y + 2, position.z));

				//Climb if nothing is above the world block.
				if(block != 0 && blockAbove == 0 && blockTwoAbove == 0) {
					//Climb.
					this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + ClimbAmount, this.transform.position.z);
				} else if(block != 0 || blockAbove != 0) {
					//Block that cant be climbed over.
					vel.z = 0;
					break;
				}
			}
		}

		// Sideways there is no climbing: any solid cell, or a solid cell just above it, cancels x
		// speed.
		if(MOVING_LEFT) {
			vel.x = -moveSpeed;

			//Collide by boundingbox.
			Ray boundRay = new Ray(BoundingBox_West.transform.position, BoundingBox_West.transform.TransformDirection(Vector3.left));

			List<Vector3> cellPositions = world.GetCellsOnRay(boundRay, 1);
			foreach(Vector3 position in cellPositions) {
				int block = world.GetBlock(position);
				int blockAbove = world.GetBlock(new Vector3(position.x, position.y + 1, position.z));

				//World block.
				if(block != 0 || blockAbove != 0) {
						//Block that cant be climbed over.
						vel.x = 0;
						break;
				}
			}
		} else if(MOVING_RIGHT) {
			vel.x = moveSpeed;

			//Collide by boundingbox.
			Ray boundRay = new Ray(BoundingBox_East.transform.position, BoundingBox_East.transform.TransformDirection(Vector3.right));

			List<Vector3> cellPositions = world.GetCellsOnRay(boundRay, 1);
			foreach(Vector3 position in cellPositions) {
				int block = world.GetBlock(position);
				int blockAbove = world.GetBlock(new Vector3(position.x, position.y + 1, position.z));

				//World block.
				if(block != 0 || blockAbove != 0) {
						//Block that cant be climbed over.
						vel.x = 0;
						break;
				}
			}
		}

		if(Flying) {
			if(MOVING_UP) {
				// Up and down add and subtract alike, so holding both cancels out; no gravity
				// applies while flying.
				vel.y += moveSpeed;
			}

			if(MOVING_DOWN) {
				vel.y -= moveSpeed;
			}
		}

		//Check for blocks below
		if(vel.y < 0) {
			// Checked only while descending, so a rising jump is never stopped here; any solid
			// cell below zeroes vertical speed.
			Ray boundRay = new Ray(BoundingBox_Bottom.transform.position, BoundingBox_Bottom.transform.TransformDirection(Vector3.down));

			List<Vector3> cellPositions = world.GetCellsOnRay(boundRay, 1);
			foreach(Vector3 position in cellPositions) {
				int block = world.GetBlock(position);

				//World block.
				if(block != 0) {
					//Standing on a block, stop falling.
					vel.y = 0;
					break;
				}
			}
		}

		if(gameObject.tag != "Player") {
			movement = SideBoxes.transform.rotation * vel;
		} else {
			//Rotate the velocity to be perpendicular on the y axis.
			if(vel.sqrMagnitude > 0) {
				// Only yaw is applied, so pitch never tilts movement; a zero velocity leaves
				// movement at zero.
				movement = Quaternion.Euler(new Vector3(0, XRot, 0)) * vel;
			}
		}

		// Velocity is overwritten each step rather than added to.
		GetComponent<Rigidbody>().velocity = movement;
	}

	private void CheckSpawn() {
		//Spawn the player on the first block the bounding box intersects
		Ray ray = new Ray(BoundingBox_Bottom.transform.position, BoundingBox_Bottom.transform.TransformDirection(Vector3.down));

		// Scans up to 100 cells below. The first solid cell places the actor centred above it at
		// +0.5, +1.5, +0.5 and then loads nearby chunks; with no solid cell, nothing changes.
		List<Vector3> positions = world.GetCellsOnRay(ray, 100);
		foreach(Vector3 position in positions) {
			int block = world.GetBlock(position);

			if(block != 0) {
				this.transform.position = new Vector3(position.x + 0.5f, position.y + 1.5f, position.z + 0.5f);
				world.LoadChunksAroundPlayer();
				Debug.Log("Spawned");

				spawned = true;
				break;
			}
		}
	}

	public void Jump() {
		Jump(10);
	}

	/// <summary>
	/// Apply jumping to the actor.
	/// </summary>
	public void Jump(int amount) {

		//Whats the block at head
		Vector3 position = new Vector3(Mathf.Floor(this.transform.position.x), this.transform.position.y + 1, Mathf.Floor(this.transform.position.z));
		int block = world.GetBlock(position);

			// Both cells above the actor must be air, or no jump starts.
			if(world.GetBlock(new Vector3(Mathf.Floor(this.transform.position.x), this.transform.position.y + 1, Mathf.Floor(this.transform.position.z))) != 0) {
				return;
			}

			if(world.GetBlock(new Vector3(Mathf.Floor(this.transform.position.x), this.transform.position.y + 2, Mathf.Floor(this.transform.position.z))) != 0) {
				return;
			}
		//Check if the below the mob is another cube element.
		if(jumpAmount == 0) {
			// A jump starts only when none is active and the cell under the bottom box is solid.
			position = new Vector3(Mathf.Floor(this.transform.position.x), BoundingBox_Bottom.position.y - 1, Mathf.Floor(this.transform.position.z));
			block = world.GetBlock(position);

			if(block != 0)
			{
				//Change the height of the jump.
				lastJump = System.DateTime.Now;
				jumpAmount = amount;
				jumpDuration = 350;
			}
		}
	}
}
