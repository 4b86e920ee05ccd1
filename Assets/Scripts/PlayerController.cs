/*
 * Drives the local player each frame: keys set movement flags on the AABBController, touch drags
 * turn the camera, and DIGGING fires the selected weapon at its rate limit. Each shot casts the
 * center-screen ray twice, once through physics for enemies and once through world cells for
 * blocks, and damages whichever is nearer. Block edits go through SetBlock, which routes to the
 * network manager in multiplayer or straight to the World in singleplayer. Health regenerates
 * every five seconds, and death blocks input until Respawn runs more than four seconds later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
	public GameObject Model;
	public const int LAYER_TERRAIN = 8;
	public bool DIGGING = false;
	private World world;
	/// <summary>
	/// Number of cells Build walks along the view ray when looking for a place to put a block.
	/// </summary>
	private int buildRange = 16;
	/// <summary>
	/// Time of the last shot; Update compares it with the weapon speed in milliseconds to limit
	/// fire rate, and with 100 ms to reset the gun animation once firing stops.
	/// </summary>
	private DateTime lastClick = DateTime.Now;
	private Vector3 lastMousePos;
	private Vector3 mouseDelta = Vector3.zero;
	/// <summary>
	/// Look multiplier; Start sets it from the Sensitivity preference, and iron sights divide it by
	/// ten while active.
	/// </summary>
	private float sensitivity = 4f;
	private bool lineMode = true;
	private Vector3 lineStart = Vector3.zero;
	/// <summary>
	/// Cell the last shot hit; digCount builds up only while consecutive shots keep hitting this
	/// same cell.
	/// </summary>
	private Vector3 lastDigLocation = Vector3.zero;
	private GameObject ring;
	
	private Inventory inventory;
	private WeaponsManager weaponsManager;
	private AABBController controller;
	public bool useTouch;
	
	// Health stuff
	private HealthController healthController;
	private UISlider healthBar;
	private GameObject sparks;
	private Vector3 startPos;
	private NetworkManager networkManager;
	private bool ironSights = false;
	private UISprite bloodSprite;
	
	private bool paintMode;
	private bool treeMode;
	
	public int Kills = 0;
	public int Deaths = 0;
	
	private Transform crosshair;
	private Vector3 crosshairSize;
	private float startFov;
	
	/// <summary>
	/// Damage dealt so far to lastDigLocation; the block breaks once this reaches its HP.
	/// </summary>
	private int digCount = 0;

	private void Start ()
	{
		startPos = transform.position;
		healthController = GetComponent<HealthController> ();
		bloodSprite = GameObject.Find ("Blood").GetComponent<UISprite> ();
		world = GameObject.Find ("World").GetComponent<World> ();
		networkManager = GameObject.Find ("Network Manager").GetComponent<NetworkManager> ();
		controller = GetComponent<AABBController> ();
		inventory = GetComponent<Inventory> ();
		weaponsManager = GetComponent<WeaponsManager> ();
		ring = GameObject.Find ("Ring");
		ring.GetComponent<UISprite> ().enabled = false;
		sparks = GameObject.Find ("Sparks");
		crosshair = GameObject.Find ("Crosshair").transform;
		crosshairSize = crosshair.localScale;
		startFov = Camera.main.fieldOfView;
		useTouch = true;
		
		// With touch the base is 7.5, so the preference gives 30 for VHigh, 15 for High, 3.75 for
		// Low and 1.875 for VLow; any other value keeps 7.5.
		if (useTouch) sensitivity = 7.5f;
		
		switch ((Sensitivity)PlayerPrefs.GetInt ("Sensitivity")) {
		case Sensitivity.VHigh:
			sensitivity *= 4;
			break;
		case Sensitivity.High:
			sensitivity *= 2;
			break;
		case Sensitivity.Low:
			sensitivity /= 2;
			break;
		case Sensitivity.VLow:
			sensitivity /= 4;
			break;
		}
		
		// The first regeneration tick comes five seconds after Start, then one every five seconds.
		InvokeRepeating ("RegenHealth", 5, 5);
	}
	
	private void Update ()
	{
		if (Input.GetKeyDown(KeyCode.P)) {
			paintMode = !paintMode;
		} else if (Input.GetKeyDown(KeyCode.T)) {
			treeMode = !treeMode;
		}
		
		// The blood overlay doubles as a flag, so the warning shows once when health drops to a
		// quarter or below, not every frame.
		if ((healthController.Health/healthController.TotalHealth)*100 <= 25)
		{
			if (!bloodSprite.enabled)
			{
				GameObject.Find ("HUD Message").GetComponent<HUDMessage>().ShowMessage("You are hurt, get to cover");
				bloodSprite.enabled = true;
			}
		} else if (bloodSprite.enabled) {
			bloodSprite.enabled = false;
		}
		
		if (!ironSights)
		{
			if (UIManager.WindowsOpen ())
			{
				crosshair.GetComponent<UISprite> ().enabled = false;
			} else {
				crosshair.GetComponent<UISprite> ().enabled = true;
			}
		}
		
		// While dead, movement and firing are cleared each frame and the method returns before
		// reading any input; Respawn runs once more than 4000 ms have passed since TimeOfDeath.
		if (healthController.Dead)
		{
			if (NetworkManager.IsSingleplayer)
			{
				GameObject.Find ("HUD Message").GetComponent<HUDMessage>().ShowMessage(string.Format("You have been killed\n(Total deaths: {0})", Deaths+1));
			}
			Camera.main.gameObject.GetComponent<GrayscaleEffect> ().enabled = true;
			ToggleIronSightsOff ();
			DIGGING = false;
			weaponsManager.StopAudio ();
			Model.GetComponent<Animation> ().Stop ();
			controller.MOVING_FORWARDS = false;
			controller.MOVING_BACKWARDS = false;
			controller.MOVING_LEFT = false;
			controller.MOVING_RIGHT = false;
			if ((DateTime.Now - healthController.TimeOfDeath).TotalMilliseconds > 4000)
			{	
				Respawn ();
			}
			return;
		}
		
		// YRot is used as pitch and XRot as yaw when building the camera rotation.
		Camera.main.transform.rotation = Quaternion.Euler(new Vector3(controller.YRot, controller.XRot, 0));
		bool useMobileInput = true;
		
		if (!UIManager.WindowsOpen()) {
			if (useMobileInput) {
			} else {
				if (Input.GetMouseButtonDown(0)) {
					lastMousePos = Input.mousePosition;
				}
				
				if (Input.GetMouseButton(0)) {
					mouseDelta = Input.mousePosition - lastMousePos;
					DIGGING = true;
				} else {
					DIGGING = false;
				}
				
				if (Input.GetMouseButtonDown(1)) {
					Build();
				}
				
				if (Input.GetMouseButtonDown(2)) {
					ToggleIronSights();
				}
			}
		} else {
			DIGGING = false;
		}
		
		// W and S clear each other, as do A and D, so the newest key takes over; releasing a key
		// clears only its own flag.
		if (Input.GetKeyDown(KeyCode.Q)) {
			controller.MOVING_FORWARDS = true;
		}
		if (Input.GetKeyDown(KeyCode.W)) {
			controller.MOVING_FORWARDS = true;
			controller.MOVING_BACKWARDS = false;
		}
		if (Input.GetKeyUp(KeyCode.W)) {
			controller.MOVING_FORWARDS = false;
		}
		if (Input.GetKeyDown(KeyCode.S)) {
			controller.MOVING_BACKWARDS = true;
			controller.MOVING_FORWARDS = false;
		}
		if (Input.GetKeyUp(KeyCode.S)) {
			controller.MOVING_BACKWARDS = false;
		}
		if (Input.GetKeyDown(KeyCode.A)) {
			controller.MOVING_LEFT = true;
			controller.MOVING_RIGHT = false;
		}
		if (Input.GetKeyUp(KeyCode.A)) {
			controller.MOVING_LEFT = false;
		}
		if (Input.GetKeyDown(KeyCode.D)) {
			controller.MOVING_RIGHT = true;
			controller.MOVING_LEFT = false;
		}
		if (Input.GetKeyUp(KeyCode.D)) {
			controller.MOVING_RIGHT = false;
		}
		// Tab only turns flying on; nothing in this method turns it off.
		if (Input.GetKeyDown(KeyCode.Tab)) {
			controller.Flying = true;
		}
		
		// On the ground Space is read every frame it is held, so Jump is called repeatedly; when
		// flying, Space and LeftShift set vertical movement flags instead.
		if (!controller.Flying) {
			if (Input.GetKey (KeyCode.Space)) {
				controller.Jump ();
			}
		} else {
			if (Input.GetKeyDown(KeyCode.Space)) {
				controller.MOVING_UP = true;
				controller.MOVING_DOWN = false;
			}
			if (Input.GetKeyUp(KeyCode.Space)) {
				controller.MOVING_UP = false;
			}
			if (Input.GetKeyDown(KeyCode.LeftShift)) {
				controller.MOVING_DOWN = true;
				controller.MOVING_UP = false;
			}
			if (Input.GetKeyUp(KeyCode.LeftShift)) {
				controller.MOVING_DOWN = false;
			}
		}
		
		// Automatic weapons loop the firing animation while the trigger is held; others play it
		// once per shot.
		if (!weaponsManager.IsWeaponAutomatic ()) {
			Model.GetComponent<Animation> ().wrapMode = WrapMode.Once;
		} else {
			Model.GetComponent<Animation> ().wrapMode = WrapMode.Loop;
		}
		
		if (DIGGING)
		{
			crosshair.localScale = Vector3.Lerp (crosshair.localScale, crosshairSize * 3, Time.deltaTime * 2);
			
			// GetWeaponSpeed is used as a minimum gap in milliseconds: with 150, a held trigger
			// fires at most once every 150 ms, and never while the gun is down.
			if ((DateTime.Now - lastClick).TotalMilliseconds > WeaponsManager.GetWeaponSpeed(weaponsManager.SelectedWeapon)
				&& !weaponsManager.IsGunDown)
			{
				lastClick = DateTime.Now;
				
				if (weaponsManager.Ammo > 0) {
					weaponsManager.Ammo--;
					
					// The shot that empties the clip uses up a round without calling Shoot; the
					// reload prompt appears only if TotalAmmo can fill a whole clip.
					if (weaponsManager.Ammo <= 0) {
						Model.GetComponent<Animation> ().Stop ();
						
						weaponsManager.StopAudio ();
						ToggleIronSightsOff ();
						
						// Show reload notification
						if (weaponsManager.TotalAmmo >= WeaponsManager.GetWeaponClipSize (weaponsManager.SelectedWeapon)) {
							UIManager.ReloadPrompt.SetActive(true);
						} else {
							GameObject.Find ("HUD Message").GetComponent<HUDMessage>().ShowMessage("Out of ammo");
						}
					} else {
						// Play animation
						Model.GetComponent<Animation> ().Play ();
						Shoot ();
						if (!weaponsManager.IsWeaponAutomatic ()) {
							weaponsManager.PlayAudio (true);
						} else {
							weaponsManager.PlayAudio (false);
						}
					}
				} else {
					GameObject.Find ("Sound - Dry Fire").GetComponent<AudioSource> ().Play ();
				}
			} else {
				if (weaponsManager.IsGunDown) {
					Model.GetComponent<Animation> ().Stop ();
				}
			}
		} else {
			// About 100 ms after the last shot, the gun model is snapped to the first frame of its
			// clip and stopped.
			if ((DateTime.Now - lastClick).TotalMilliseconds > 100) {
				if (weaponsManager.IsWeaponAutomatic ()) {
					weaponsManager.StopAudio ();
				}
				Model.GetComponent<Animation> ().clip.SampleAnimation (Model, 0);
				Model.GetComponent<Animation> ().Stop ();
			}
		}
		
		if (useMobileInput) {
			GetTouchLook();
		} else if (!UIManager.WindowsOpen()) {
			controller.XRot += Input.GetAxis("Mouse X") * sensitivity;
			controller.YRot -= Input.GetAxis("Mouse Y") * sensitivity;
 		}
		
		// Set spawnpoints
		if (Input.GetKeyDown(KeyCode.F9))
		{
			Debug.Log("Added a red spawn at " + transform.position);
			world.Cache.SpawnPoints.Add(new SpawnPoint(transform.position, Team.Red));
		}
		if (Input.GetKeyDown(KeyCode.F10))
		{
			Debug.Log("Added a blue spawn at " + transform.position);
			world.Cache.SpawnPoints.Add(new SpawnPoint(transform.position, Team.Blue));
		}
		if (Input.GetKeyDown(KeyCode.F11))
		{
			Debug.Log("Reset spawns");
			world.Cache.SpawnPoints = new List<SpawnPoint>();
		}
		if (Input.GetKeyDown(KeyCode.F12))
		{
			Debug.Log("Added a unset spawn at " + transform.position);
			world.Cache.SpawnPoints.Add(new SpawnPoint(transform.position, Team.Unset));
		}
	}
	
	/// <summary>
	/// Called by InvokeRepeating; while alive and below full, heals 10% of TotalHealth and sends
	/// that amount to the server, e.g. 10 for a TotalHealth of 100.
	/// </summary>
	public void RegenHealth ()
	{
		if (healthController.Health < healthController.TotalHealth && !healthController.Dead)
		{
			int percent = 10; // regen 10% health
			float amount = (healthController.TotalHealth/100) * percent;
			healthController.RegenHealthPercent (percent);
			networkManager.ResponseQueue.Enqueue (new Response(PacketID.RegenHealth, string.Format("{0};", amount)));
		}
	}
	
	public void ToggleIronSights ()
	{
		if (healthController.Dead)
		{
			return;
		}
		
		if (ironSights)
		{
			ToggleIronSightsOff ();
		} else {
			ironSights = true;
			// Layer 11 while aiming; ToggleIronSightsOff puts the model back on layer 10
			// (LAYER_TERRAIN+2).
			SetLayerRecursively (Model, 11);
			GameObject.Find ("Crosshair").GetComponent<UISprite> ().enabled = false;
			GameObject.Find ("IronSights-" + weaponsManager.SelectedWeapon).GetComponent<UISprite> ().enabled = true;
			// Zoom divides the field of view, so a zoom of 2 turns 60 into 30; the weapons camera
			// copies it so the gun renders at the same scale. ToggleIronSightsOff restores
			// startFov instead of multiplying back.
			Camera.main.fieldOfView /= weaponsManager.GetWeaponZoom ();
			GameObject.Find ("Weapons Camera").GetComponent<Camera> ().fieldOfView = Camera.main.fieldOfView;
			// Paired with the multiply by ten in ToggleIronSightsOff, so look speed returns to its
			// earlier value after aiming.
			sensitivity /= 10;
		}
	}
	
	public void ToggleIronSightsOff ()
	{
		if (ironSights)
		{
			ironSights = false;
			SetLayerRecursively (Model, LAYER_TERRAIN+2); // Weapons
			
			GameObject.Find ("Crosshair").GetComponent<UISprite> ().enabled = true;
			GameObject[] sights = GameObject.FindGameObjectsWithTag("IronSights");
			foreach (GameObject sight in sights)
			{
				sight.GetComponent<UISprite> ().enabled = false;
			}
			Camera.main.fieldOfView = startFov;
			GameObject.Find ("Weapons Camera").GetComponent<Camera> ().fieldOfView = Camera.main.fieldOfView;
			sensitivity *= 10;
		}
	}
	
	/// <summary>
	/// The true argument includes inactive children, and the result also holds go's own transform.
	/// </summary>
	static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = layerNumber;
	    }
	}

	/// <summary>
	/// Fires one shot along the screen-center ray and decides whether an enemy or a block takes the
	/// damage.
	/// </summary>
	private void Shoot() {
		// Except with the sniper rifle, shots fired while aiming push the sight sprite up by a
		// third of the weapon recoil.
		if (weaponsManager.SelectedWeapon != Weapon.SniperRifle && ironSights) {
			GameObject weapon = GameObject.Find ("IronSights-" + weaponsManager.SelectedWeapon);
			weapon.transform.position = new Vector3 (weapon.transform.position.x, weapon.transform.position.y + weaponsManager.GetWeaponRecoil () / 3f, weapon.transform.position.z);
		}
		
		RaycastHit hit;
		
		Ray ray = Camera.main.ViewportPointToRay (new Vector3(0.5F,0.5F,0));
		bool hitEnemy = false;
		bool hitBlock = false;
		float range = WeaponsManager.GetWeaponRange (weaponsManager.SelectedWeapon);
		GameObject target = null;
		float hitDistance = 100000000;
		float digDistance = 100000000;
		Vector3 sparksLoc = Vector3.zero;
		
		// This ray only finds enemies. hitDistance is measured to the target's transform, not the
		// hit point.
		if (Physics.Raycast (ray, out hit, range))
		{
			if (hit.transform.gameObject.tag == "Enemy")
			{
				hitEnemy = true;
				target = hit.transform.gameObject;
				hitDistance = Vector3.Distance (transform.position, hit.transform.position);
			}
		}
			
		ray = Camera.main.ViewportPointToRay (new Vector3(0.5F,0.5F,0));
		Vector3 digBlock = Vector3.zero;
		
		// Only the first non-Air cell along the ray is examined; the loop breaks there whether or
		// not the block broke.
		foreach (Vector3 cell in world.GetCellsOnRay (ray, (int)range))
		{
			BlockType cellType = (BlockType)world.GetBlock (cell);
			int damage = WeaponsManager.GetWeaponDamageAgainstBlock (weaponsManager.SelectedWeapon, cellType);
			
			if (cellType != BlockType.Air)
			{
				digCount += damage;
				
				// A new cell restarts the count at this shot's damage. Example: damage 3 against a
				// block with HP 10 gives 3, 6, 9, then 12, so the fourth shot on the same cell
				// breaks it.
				if (lastDigLocation != cell) {
					digCount = damage;
				}
				
				lastDigLocation = cell;
				
				float realDistance = Vector3.Distance (transform.position, lastDigLocation);
				// Sparks go on the ray at the player-to-cell distance, close to the block face.
				sparksLoc = ray.GetPoint (realDistance);
				
				float blockHP = Inventory.GetBlockHP (cellType);
				if (digCount >= blockHP) {
					digCount = 0;
					hitBlock = true;
					digBlock = cell;
				}
				
				digDistance = Vector3.Distance (transform.position, cell);
				break;
			}
		}
		
		// decide if to shoot block or enemy
		if (hitEnemy && (hitDistance < digDistance) && target != null)
		{
			// Reached only when the enemy is nearer than the first solid cell; digDistance stays
			// 100000000 when no solid cell was found. Mobs also retarget this player.
			if (target.GetComponent<Mob>() != null)
			{
				target.GetComponent<Mob>().Target = transform;
				target.GetComponent<Mob>().LastShotPlayer = true;
				Attack (target);
			}
			else if (target.GetComponent<RemotePlayer>() != null &&
			         ((target.GetComponent<RemotePlayer>().Team != networkManager.Team || NetworkManager.CurrentGameType == GameType.FFA)))
			{
				// Remote players take damage only when on another team, or in free-for-all games.
				Attack (target);
			}
		} else if (hitBlock) {
			// The broken block becomes Air through SetBlock, so in multiplayer the change goes to
			// the server.
			SetBlock (digBlock, (byte)BlockType.Air);
			GameObject.Find ("Destroy Sound").GetComponent<AudioSource>().Play ();
			sparks.transform.position = sparksLoc;
		} else {
			// When nothing broke, sparks follow sparksLoc only if they have already left the
			// origin.
			if (sparks.transform.position != Vector3.zero)
				sparks.transform.position = sparksLoc;
		}
		
		// Every shot is reported to the server. The weapon animation is then aimed at the ray
		// point at full range, and recoil lifts the view by lowering YRot.
		networkManager.ResponseQueue.Enqueue (new Response(PacketID.Shoot, string.Empty));
		weaponsManager.DoWeaponAnimation (ray.origin + ray.direction * range);
		controller.YRot -= weaponsManager.GetWeaponRecoil ();
	}
	
	/// <summary>
	/// Walks cells from the player toward a point half a unit above the target, stopping one cell
	/// short; any non-Air cell blocks sight. A distance of 5.7 checks 4 cells.
	/// </summary>
	public bool CanSeeTarget(Transform target) 
	{
		Ray ray = new Ray (transform.position, (new Vector3(target.position.x,target.position.y+0.5F,target.position.z) - transform.position).normalized);
		int dist = (int)Vector3.Distance (transform.position, target.position) - 1;
		
		foreach (Vector3 cell in world.GetCellsOnRay (ray, dist)) {
			BlockType cellType = (BlockType)world.GetBlock (cell);
			if (cellType != BlockType.Air)
			{
				Debug.Log (dist + " " + cellType);
				return false;
			}
		}
		
		return true;
	}
	
	
	/// <summary>
	/// All block changes in this class pass through here.
	/// </summary>
	private void SetBlock(Vector3 loc, byte blockType) {
		Debug.Log(NetworkManager.IsSingleplayer);
		if (!NetworkManager.IsSingleplayer) {
			networkManager.SetBlock (loc, blockType);
		} else {
			world.SetBlock(loc, blockType);
		}
	}
	
	/// <summary>
	/// SendMessage calls any TakeDamage method on the target's components, passing the weapon's
	/// damage against mobs.
	/// </summary>
	private void Attack(GameObject target) {
		target.SendMessage("TakeDamage", WeaponsManager.GetWeaponDamageAgainstMob(weaponsManager.SelectedWeapon));
	}
	
	private void Dig(Vector3 blockLoc) {

	}
	
	/// <summary>
	/// Walks up to buildRange cells along the center ray, remembering the last Air cell. At the
	/// first solid cell, a bench or furnace opens its window; otherwise a placeable block goes into
	/// the remembered Air cell.
	/// </summary>
	public void Build() {
		if (inventory.NumBlocks <= 0 || healthController.Dead)
		{
			return;
		}
		Ray ray = Camera.main.ViewportPointToRay (new Vector3(0.5F,0.5F,0));
		Vector3 lastBlock = Vector3.zero;
		
		foreach (Vector3 cell in world.GetCellsOnRay (ray, buildRange))
		{
			BlockType cellType = (BlockType)world.GetBlock (cell);
			if (cellType != BlockType.Air)
			{
				if (cellType == BlockType.Bench)
				{
					UIManager.OpenCrafting ();
					break;
				} else if (cellType == BlockType.Furnace) {
					UIManager.OpenFurnace ();
					break;
				} else if (Inventory.CanBePlaced(inventory.CurrentBlock)) {
					float distToPlayer = Vector3.Distance (lastBlock, transform.position);
					// The distance uses the Air cell before paint mode swaps it, so the block is
					// placed only if that cell is at least one unit from the player.
					if (distToPlayer >= 1)
					{
						// Paint mode replaces the solid cell itself instead of filling the cell in
						// front of it.
						if (paintMode) {
							lastBlock = cell;
						}
						if (!treeMode) {
							SetBlock (lastBlock, (byte)inventory.CurrentBlock);
						} else {
							SetTree(lastBlock);
						}
						GameObject.Find ("Build Sound").GetComponent<AudioSource>().Play ();
						inventory.NumBlocks--;
					}
						// Ends the walk at the first solid cell when the current block is
						// placeable, even if it was too close to place; when it is not placeable,
						// the walk goes on past that cell.
						break;
				}
			} else {
				// Air
				lastBlock = cell;
			}
		}
	}
	
	/// <summary>
	/// Returns the first non-Air block along the camera's forward ray within weapon range and
	/// records its cell in lastDigLocation; returns Air if there is none.
	/// </summary>
	private BlockType Query() {
		Ray ray  = new Ray(Camera.main.transform.position, Camera.main.transform.TransformDirection(Vector3.forward));
		int range = (int)WeaponsManager.GetWeaponRange (weaponsManager.SelectedWeapon);
		Vector3 lastBlock = Vector3.zero;
		
		foreach (Vector3 cell in world.GetCellsOnRay (ray, range))
		{
			byte block = (byte)world.GetBlock (cell);
			if (block != (byte)BlockType.Air)
			{
				lastDigLocation = cell;
				return (BlockType)block;
			}
		}
		return BlockType.Air;
	}
	
	/// <summary>
	/// Only moving touches in the right two thirds of the screen turn the view, e.g. x of 426 or
	/// more on a 1280-wide screen. A touch whose horizontal delta is under one pixel either way is
	/// skipped, even if it moved vertically.
	/// </summary>
	private void GetTouchLook() {
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touches.Length; i++)
			{
				Touch touch = Input.touches[i];
				
				if (touch.phase != TouchPhase.Moved) {
					continue;
				}
				
				if (touch.position.x < Screen.width / 6 * 2) {
					continue;
				}
				
				if (touch.deltaPosition.x > -1f &&
					touch.deltaPosition.x < 1f) {
					continue;
				}
				
				// touch.deltaPosition.x = positive when moving right, negative when moving left
				// touch.deltaPosition.y = positive when moving up, negative when moving down
				float x = touch.deltaPosition.x * 0.05f;
				// A 20-pixel drag at sensitivity 7.5 turns 20 × 0.05 × 7.5 = 7.5 degrees; upward
				// drags lower YRot, the same direction as the mouse branch.
				float y = touch.deltaPosition.y * 0.05f;

				controller.XRot += x * sensitivity;
				controller.YRot += -1 * y * sensitivity;
			}
		}
	}
	
	/// <summary>
	/// Damage is ignored while dead, so hits after death neither change health nor flash the
	/// indicator.
	/// </summary>
	public void TakeDamage (float amount)
	{
		if (!healthController.Dead)
		{
			healthController.TakeHealth (amount);
			GameObject.Find ("DamageIndicator").SendMessage ("FlashWhenHit");
		}
	}
	
	/// <summary>
	/// Resets blocks to one, health to MaxHealth, and ammo to one clip in hand plus six clips in
	/// reserve.
	/// </summary>
	public void Respawn ()
	{
		inventory.NumBlocks = 1;
		
		GameObject.Find ("HUD Message").GetComponent<HUDMessage>().ShowMessage(string.Empty);
		Deaths++;
		
		Vector3 spawnPoint = world.Cache.GetSpawnPoint (networkManager.Team);
		healthController.Health = healthController.MaxHealth;
		healthController.Dead = false;
		int reloadTo = WeaponsManager.GetWeaponClipSize (weaponsManager.SelectedWeapon);
		weaponsManager.Ammo = reloadTo;
		weaponsManager.TotalAmmo = reloadTo * 6;
		UIManager.ReloadPrompt.SetActive (false);
		// The packet carries the spawn point and then the current position, so it must be sent
		// before the transform moves.
		networkManager.ResponseQueue.Enqueue (new Response(PacketID.Respawn, string.Format("{0};{1};{2};{3};{4};{5};", spawnPoint.x, spawnPoint.y, spawnPoint.z, transform.position.x, transform.position.y, transform.position.z)));
		transform.position = spawnPoint;
			// Chunks load after the move so that the area around the new spawn exists.
			GameObject.Find ("World").GetComponent<World>().LoadChunksAroundPlayer ();
		Camera.main.gameObject.GetComponent<GrayscaleEffect> ().enabled = false;
	}
	
	/// <summary>
	/// Builds a Wood trunk from loc up to height minHeight, with square leaf rings on its upper
	/// levels and a Leaves cap on top.
	/// </summary>
	private void SetTree (Vector3 loc)
	{
		int minHeight = 9; // minimum tree height
		int maxHeight = 2; // the height where the stump ends and leaves begin
		int widestLevel = 3; // branches at this level of leaves are the widest
		int leafLevel = widestLevel; // track what leaf level we are on
		bool reduceLeaf = false;
		
		for (int i = 0; i <= minHeight; i++)
		{
			SetBlock (new Vector3(loc.x, loc.y + i, loc.z), (byte)BlockType.Wood);
			
			if (i >= maxHeight)
			{
				if (i == minHeight) {
					widestLevel = 1;
				}
				
				// Leaf rings go on levels where i % 3 is not 1, in pairs: the first uses
				// widestLevel+1 and Leaves, the second widestLevel and Leaves too. Levels 2 to 9 get
				// radii 4, 3, none, 3, 2, none, 2, 1.
				if (i % 3 != 1) {
					if (!reduceLeaf) {
						leafLevel = widestLevel+1;
					} else {
						leafLevel = widestLevel;
					}
					
					// Each ring is a square with sides of 2×leafLevel+1 cells, leaving out the
					// centre, where the trunk is, and the four corners.
					for (int r = leafLevel*-1; r <= leafLevel; r++)
					{
						for (int rr = leafLevel*-1; rr <= leafLevel; rr++)
						{
							if (i % 3 != 1) {
								if (!(r == 0 && rr == 0)) {
								
								if (!(r == leafLevel && rr == leafLevel)) {
									if (!(r == leafLevel*-1 && rr == leafLevel*-1)) {
										if (!(r == leafLevel && rr == leafLevel*-1)) {
											if (!(r == leafLevel*-1 && rr == leafLevel)) {
												if (reduceLeaf) {
													SetBlock (new Vector3(loc.x + r, loc.y + i, loc.z + rr), (byte)BlockType.Leaves);
												} else {
													SetBlock (new Vector3(loc.x + r, loc.y + i, loc.z + rr), (byte)BlockType.Leaves);
												}
											}
										}
									}
								}
								}	
							}
						}
					}
					reduceLeaf = true;
				} else {
					reduceLeaf = false;
				}
				// widestLevel shrinks after each level where i % 3 is 1, but not below 1; the top
				// level forces it to 1.
				if (i % 3 == 1 && widestLevel > 1) {
					widestLevel--;
				}
			}
			
			// The Leaves cap sits at height minHeight+1, one cell above the top Wood block.
			SetBlock (new Vector3(loc.x, loc.y+minHeight+1, loc.z), (byte)BlockType.Leaves);
		}
	}
}
