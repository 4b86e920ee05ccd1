using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Bot that roams to random waypoints when it has no target, otherwise turns to face the nearest
/// target, walks toward it and shoots when in range with a clear line of sight.
/// </summary>
public class Mob : MonoBehaviour {
	AABBController controller;
	public Transform Target;
	public Transform BoundingBoxes;
	public GameObject Model;
	HealthController healthController;
	bool shooting;
	public GameObject WeaponsObject;
	World world;

	public Team MyTeam;

	public bool Dead;

	public GameObject GunDropPrefab;

	public float AggroRadius = 25;
	public float AttackDistance = 15;

	DateTime lastAttack = DateTime.Now;
	public Weapon SelectedWeapon = Weapon.None;

	public string Animation_Walk = "walk";
	public string Animation_Attack = "fire";
	public string Animation_Hit = "hit";
	public string Animation_Die = "die";

	public string Skin = string.Empty;

	public float Health = 100;

	public DateTime TimeOfDeath = DateTime.Now;

	public bool LastShotPlayer;

	Vector3 wayPoint = Vector3.zero;
	DateTime lastWaypoint = DateTime.Now;

	// Use this for initialization
	void Start () {
		Array values = Enum.GetValues(typeof(Weapon));
		// The roll covers every Weapon value, None included, so None is swapped for M16 below and
		// the bot never spawns unarmed.
		Weapon weapon = (Weapon)values.GetValue(UnityEngine.Random.Range(0, values.Length));
		Debug.Log(weapon);
		if(weapon == Weapon.None)
			weapon = Weapon.M16;

		SetWeapon(weapon);
		

		world = GameObject.Find("World").GetComponent<World>();
		healthController = gameObject.GetComponent<HealthController>();
		controller = gameObject.GetComponent<AABBController>();

		//Load skin if there is one.
		if(Skin != string.Empty) {
			Texture skin = Resources.Load("Skins/" + Skin) as Texture;
			for(int i = 0; i != Model.transform.childCount; i++) {
				if(Model.transform.GetChild(i).gameObject.GetComponent<Renderer>() != null) {
					Model.transform.GetChild(i).gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", skin);
				}
			}
		}

		// Set to play once so the attack clip stops by itself between shots instead of looping.
		Model.GetComponent<Animation>()[Animation_Attack].wrapMode = WrapMode.Once;

		FindTarget();

		// The first Respawn is deferred one second, so the bot is placed at its team spawn point
		// only after the scene has had a moment to settle.
		Invoke("Respawn", 1);
		InvokeRepeating("FindTarget", 5, 5);
	}

	//Find an enemy target to attack.
	void FindTarget() {
		// Starts from the distance to the object named Player, so a bot is chosen only if it is
		// strictly closer; with no live bots in range the player is always the target.
		GameObject[] entities = GameObject.FindGameObjectsWithTag("Enemy");

		GameObject player = GameObject.Find("Player");
		float prevDistance = Vector3.Distance(this.transform.position, player.transform.position);

		for(int i = 0; i != entities.Length; i++){
			float distance = Vector3.Distance(this.transform.position, entities[i].transform.position);
			// Distance zero is skipped so a bot never picks itself, as it carries the same tag it
			// searches for.
			if(distance < prevDistance && distance != 0 && !entities[i].GetComponent<Mob>().Dead) {
				player = entities[i];
				prevDistance = distance;
			}
		}

		//Now we pick the player, so set target to this player.
		Target = player.transform;
	}

	// Update is called once per frame
	void Update () {
		// Target is cleared when the target dies or drops out of sight, and FindTarget refills it
		// every five seconds, so roaming only lasts until the next search. A dead bot does not roam.
		if(Target == null && !Dead) {
			if((DateTime.Now - lastWaypoint).TotalMilliseconds > 1500) {
				lastWaypoint = DateTime.Now;
				GetNewWayPoint();
			}
			Vector3 destination = new Vector3(wayPoint.x, this.transform.position.y, wayPoint.z);
			Model.transform.LookAt(destination);
			BoundingBoxes.LookAt(destination);

			// Stops within 5 units of the waypoint; waypoints lie 6 to 9 units away on each axis,
			// so the bot always walks some way first.
			if(Vector3.Distance(this.transform.position, destination) > 5) {
				controller.MOVING_FORWARDS = true;
			} else {
					controller.MOVING_FORWARDS = false;
			}
			//No target found, no need to attack.
			return;
		}

		// A dead bot, with or without a target, stands still until its 4 second respawn.
		if(Dead) {
			controller.MOVING_FORWARDS = false;
			if((DateTime.Now - TimeOfDeath).TotalMilliseconds > 4000) {
				Respawn();
			}
			return;
		}

		//Get the distance from target.
		float distance = Vector3.Distance(this.transform.position, Target.position);

		if(controller.MOVING_FORWARDS) {
			if(!Model.GetComponent<Animation>().isPlaying) {
				Model.GetComponent<Animation>().Play(Animation_Walk);
			}
		} else {
			Model.GetComponent<Animation>().Stop(Animation_Walk);
		}

		//Shooting
		if(shooting) {
			// Weapon speed is read as a delay in milliseconds between attack attempts, and the
			// coin flip below halves the real rate of fire.
			if((DateTime.Now - lastAttack).TotalMilliseconds > WeaponsManager.GetWeaponSpeed(SelectedWeapon)) {
				lastAttack = DateTime.Now;

				//1 / 2 times to attack
				if(UnityEngine.Random.Range(0, 2) == 0) {

					if(CanSeeTarget() && Target != null) {
						try {
							//Play the shoot animation.
							Model.GetComponent<Animation>().Play(Animation_Attack);

							//Play gunshot. The first child is the gun.
							WeaponsObject.transform.GetChild(0).GetComponent<AudioSource>().Play();

							//If its a bot, we dont want him to get stuck.
							if(Target.gameObject.tag == "Enemy") {
								// LastShotPlayer is cleared when a bot fires at another bot, so a
								// kill by a bot gives the player no reward.
								Target.gameObject.GetComponent<Mob>().LastShotPlayer = false;
								//Remove target, if target is dead.
								if(Target.gameObject.GetComponent<Mob>().Dead)
									Target = null;
							}

							//Apply damage
							float damageAmount = WeaponsManager.GetWeaponDamageAgainstMob(SelectedWeapon);
							// Target may have been set to null just above, which throws here; the
							// empty catch swallows that case along with any missing component.
							if(Target.gameObject != null) {

								//If the target is a player, halve the damage.
								if(Target.gameObject.tag == "Player") {
									damageAmount /= 2;
								}

								// SendMessage reaches whichever TakeDamage the target has, so
								// players and bots take damage through the same call.
								Target.SendMessage("TakeDamage", damageAmount);
							}
						} catch(Exception) {
							
						}
					} else {
						//Remove target, if not in sight.
						Target = null;
					}
				}
			}
		} else {
			if(Model.GetComponent<Animation>().IsPlaying(Animation_Attack)) {
				Model.GetComponent<Animation>().Stop(Animation_Attack);
			}
		}


		if(Target != null) {
			//Targetting
			BoundingBoxes.LookAt(new Vector3(Target.position.x, BoundingBoxes.transform.position.y, Target.position.z));
			Model.transform.LookAt(new Vector3(Target.position.x, Model.transform.position.y, Target.position.z));

			//If in aggro and outside attack distance.
			if(distance > 3 && distance <= AggroRadius) {
				if(!Model.activeSelf) {
					Model.SetActive(true);
				}

				controller.MOVING_FORWARDS = true;
			} else {
				controller.MOVING_FORWARDS = false;
			}

			//If inside shooting distance and can see target.
			if(distance < AttackDistance && CanSeeTarget()) {
				// Stopping here overrides the movement set above, so the bot stands still while it
				// shoots.
				controller.MOVING_FORWARDS = false;
				shooting = true;
			} else {
				shooting = false;
			}

		} else {
			controller.MOVING_FORWARDS = false;
		}
	}

	void GetNewWayPoint() {
		// Each axis offset is 6 to 9 units with a random sign, e.g. x = 7 * -1 = -7.
		int rndPositive = (UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1;
		int x = UnityEngine.Random.Range(6, 10) * rndPositive;
		int rndPositiveZ = (UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1;
		int z = UnityEngine.Random.Range(6, 10) * rndPositiveZ;
		// Uses localPosition, which matches world space only when the bot has no parent with an
		// offset.
		wayPoint = new Vector3(transform.localPosition.x + x, transform.localPosition.y, transform.localPosition.z + z);
	}

	public bool CanSeeTarget() {
		//Raycast to target's position. The normalized direction is the direction of the target from this mob.
		Ray ray = new Ray(this.transform.position, ((Target.transform.position - this.transform.position).normalized));

		//Max range of the weapon
		float range = WeaponsManager.GetWeaponRange(SelectedWeapon);

		//Getting each cell on the ray up to the target.
		List<Vector3> positions = world.GetCellsOnRay(ray, (int)Vector3.Distance(this.transform.position, Target.position));
		foreach(Vector3 position in positions) {
			BlockType blockType = (BlockType)world.GetBlock(position);
			// Any block other than Air, the target's own cell included, blocks the shot.
			if(blockType != BlockType.Air) {
				return false;
			}
		}
		return true;
	}

	public void TakeDamage(float amount) {

		//No dead now!
		if(Dead) {
			return;
		}

		//Play hit animation.
		Model.GetComponent<Animation>().Play(Animation_Hit);

		//Deduct the health.
		Health -= amount;

		if(this.Health <= 0) {
			Die();
		}
	}

	void Die() {
		Dead = true;
		TimeOfDeath = DateTime.Now;

		//Play dying animation.
		Model.GetComponent<Animation>().Play(Animation_Die);

		//Disable collider
		GetComponent<Collider>().enabled = false;

		//Add points
		if(LastShotPlayer) {
			PlayerController player = GameObject.Find("Player").GetComponent<PlayerController>();
			player.Kills += 1;
			GameObject.Find("HUD Message").GetComponent<HUDMessage>().ShowMessage("You killed an enemy!\n(Total kills: " + player.Kills + ")");

			Inventory inventory = GameObject.Find("Player").GetComponent<Inventory>();
			// The reward is given only when it fits in full within MAX_BLOCKS; otherwise none is
			// added.
			if(inventory.NumBlocks <= Inventory.MAX_BLOCKS - Inventory.BLOCK_REWARD) {
				inventory.NumBlocks += Inventory.BLOCK_REWARD;
			}
		}
	}

	public void SetWeapon(Weapon weapon) {
		this.SelectedWeapon = weapon;

		//Destroy every child item in the weapon.
		for(int i = 0; i != WeaponsObject.transform.childCount; i++) {
			Destroy(WeaponsObject.transform.GetChild(i).gameObject);
		}

		GameObject obj = Resources.Load("Gun Models/" + weapon.ToString()) as GameObject;
		GameObject gun = Instantiate(obj, WeaponsObject.transform.position, Quaternion.identity) as GameObject;
		gun.transform.parent = WeaponsObject.transform;
	}

	void Respawn() {
		// A gun is dropped only if the bot has died, so the first placement from Start drops
		// nothing.
		if(Dead) {
			//Drop gun
			GameObject drop = Instantiate(GunDropPrefab, this.transform.position , Quaternion.identity);
			drop.GetComponent<GunDrop>().SetWeapon(SelectedWeapon);
		}
		Health = 100;
		Dead = false;
		// Samples the first frame of the die clip to put the model back into its standing pose.
		Model.GetComponent<Animation>()[Animation_Die].clip.SampleAnimation(Model, 0.0f);
		GetComponent<Collider>().enabled = true;

		Vector3 spawnpoint = world.Cache.GetSpawnPoint(MyTeam);
		// One unit above the spawn point, so the bot does not start inside the ground block.
		this.transform.position = new Vector3(spawnpoint.x, spawnpoint.y + 1, spawnpoint.z);
		FindTarget();
	}
}
