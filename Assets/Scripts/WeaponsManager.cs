/*
 * Holds the local player's weapon state: the selected and visible gun, rounds in the clip and in
 * reserve, and a timed gun-down pose used during reloads. SelectWeapon refills ammo and shows only
 * the chosen child of WeaponsObject. Reload takes a clip from TotalAmmo and calls GunDownFor, and
 * Update raises the gun again once that time has passed. The static methods are per-weapon stat
 * tables, and CurrentBlockType is one static value shared by all instances.
 */
using System;
using UnityEngine;

public class WeaponsManager : MonoBehaviour
{
	
	public Transform WeaponsObject;
	public GameObject Model;
	
	public int Ammo;
	public int TotalAmmo = 0; // counts clips + ammo in current clip
	
	public Weapon SelectedWeapon = Weapon.None;
	public bool IsGunDown = false; // Used for changing weapons and reloading
	private int gunDownLength = 0;
	
	private DateTime lastGunDown = DateTime.Now;
	
	private Quaternion startModelRot;
	private Vector3 startModelPos;
	
	void Start()
	{
		// load whatever we had last time
		Weapon selWeapon = (Weapon)PlayerPrefs.GetInt("SelectedWeapon");
		// A missing key reads as 0; whenever the stored value converts to None, the M16 is
		// selected.
		if(selWeapon == Weapon.None) {
			selWeapon = Weapon.M16;
		}
		SelectWeapon(selWeapon);
		
		// The rest pose is captured after the first SelectWeapon, and GunUp restores it.
		startModelRot = Model.transform.localRotation;
		startModelPos = Model.transform.localPosition;
	}
	
	void Update()
	{
		// A positive gunDownLength means a timer is running. It is measured in wall-clock
		// milliseconds from lastGunDown, so GunDownFor(750) raises the gun on the first frame at
		// least 750 ms later.
		if(gunDownLength > 0)
		{
			if((DateTime.Now - lastGunDown).TotalMilliseconds > gunDownLength)
				GunUp();
		}
	}
	
	public void SelectWeapon(Weapon weapon)
	{
		this.SelectedWeapon = weapon;   
		// Each switch gives a full clip and six clips in total: an M16 starts with Ammo 30 and
		// TotalAmmo 180.
		this.Ammo = GetWeaponClipSize(weapon);    
		this.TotalAmmo = Ammo * 6; // 6 clips     
		// DEACTIVATE ALLLLLLLL      
		for (int i = 0; i < this.WeaponsObject.childCount; i++)                
			this.WeaponsObject.GetChild(i).gameObject.SetActiveRecursively(false);      
		// Activate the selected one     
		ActivateWeapon(weapon);       
		GetComponent<PlayerController>().ToggleIronSightsOff();  
		
		UIManager.ReloadPrompt.SetActive(false);
	}
	
	private void ActivateWeapon(Weapon weapon)
	{
		if(weapon != Weapon.None) {
			this.GetWeaponObject(weapon).SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Finds the model child by name; types without a case, such as None, give null.
	/// </summary>
	private GameObject GetWeaponObject(Weapon weapon) {
		switch(weapon) 
		{
		case Weapon.AK47:
			return this.WeaponsObject.Find("AK47").gameObject;
		case Weapon.M16:
			return this.WeaponsObject.Find("M16").gameObject;
		case Weapon.Shotgun:
			return this.WeaponsObject.Find("Shotgun").gameObject;
		case Weapon.SniperRifle:
			return this.WeaponsObject.Find("SniperRifle").gameObject;
		case Weapon.Rifle:
			return this.WeaponsObject.Find("Rifle").gameObject;
		}
		
		return null;
	}
	
	public void Reload()
	{
		// Don't reload if reload animation playing
		if (IsGunDown || GetComponent<HealthController>().Dead) return;
		
		// Reload the weapon
		int clipSize = GetWeaponClipSize(this.SelectedWeapon);
		
		// Do we have enough ammo to fill a clip?
		if (TotalAmmo >= clipSize)
		{
			GameObject.Find("Player").GetComponent<PlayerController>().ToggleIronSightsOff();
			
			GameObject.Find("Sound - Reload").GetComponent<AudioSource>().Play();
			GunDownFor(750);
			
			// A reload always takes a whole clip from TotalAmmo and refills Ammo to clipSize,
			// whatever was left in it: 150 in reserve and 12 in the clip become 120 and 30. When
			// the reserve is below clipSize, only the prompt is hidden.
			TotalAmmo -= clipSize;
			Ammo = clipSize;
		}
		
		UIManager.ReloadPrompt.SetActive(false);
	}
	
	public void GunDownFor(int milliseconds)
	{
		// The length is set even when the gun is already down, but the start time stays, because
		// GunDown does nothing in that case.
		this.gunDownLength = milliseconds;
		GunDown();
	}
	
	private void GunDown()
	{
		if (IsGunDown == false)
		{
			IsGunDown = true;
			lastGunDown = DateTime.Now;
			
			Model.GetComponent<Animation>().Stop();     
			
			StopAudio();
			
			// Turns the model 45 degrees about its up axis and 10 about its forward axis, then
			// moves it 0.25 back. GunUp restores the saved pose instead of reversing these steps.
			Model.transform.RotateAround(Model.transform.position,Model.transform.up,-45);
			Model.transform.RotateAround(Model.transform.position,Model.transform.forward,-10);
			
			Model.transform.localPosition = new Vector3(Model.transform.localPosition.x, Model.transform.localPosition.y,
			Model.transform.localPosition.z-0.25f);   
		}
	}
	
	private void GunUp()
	{
		IsGunDown = false;
		gunDownLength = 0;
		
		Model.transform.localRotation = this.startModelRot;
		Model.transform.localPosition = this.startModelPos;
	}
	
	public void SelectBlock(BlockType type) {
		CurrentBlockType = type;
	}
	
	
	/// <summary>
	/// Static, so one value is shared by every WeaponsManager and can be read without an instance.
	/// </summary>
	public static BlockType CurrentBlockType
	{
		get
		{
			return _currentBlockType;
		}
		set
		{
			_currentBlockType = value;
		}
	}
	
	static BlockType _currentBlockType = BlockType.Air;
	
	/// <summary>
	/// The shotgun and the sniper rifle do 2 to blocks, and every other weapon does 1; blockType
	/// doesn't change the result.
	/// </summary>
	public static int GetWeaponDamageAgainstBlock(Weapon weapon, BlockType blockType)
	{
		int damage = 1;
		
		switch (weapon)
		{
		case Weapon.Shotgun:
		case Weapon.SniperRifle:
			// BAM BAM
			return 2;
		}
		
		return damage;
	}
	
	/// <summary>
	/// Weapons not listed, AK47 and M16 among them, do 15.
	/// </summary>
	public static float GetWeaponDamageAgainstMob(Weapon weapon)
	{
		// Damage
		float damage = 15f;
		
		switch (weapon)
		{
		case Weapon.Rifle:
			return 25;
		case Weapon.Shotgun:
			return 35;
		case Weapon.SniperRifle:
			return 55;
		}
		
		return damage;
	}
	
	
	/// <summary>
	/// Weapons not listed, None included, get 32.
	/// </summary>
	public static float GetWeaponRange(Weapon weapon)
	{
		switch (weapon)
		{
		case Weapon.SniperRifle:
			return 125f;
		case Weapon.Rifle:
			return 100;
		case Weapon.Shotgun:
			return 25;
		case Weapon.AK47:
		case Weapon.M16:
			return 75f;
		}
		
		return 32f;
	}
	
	public static float GetWeaponSpeed(Weapon weapon)
	{
		switch (weapon)
		{
		case Weapon.SniperRifle:
			return 1250;
		case Weapon.Shotgun:
			return 750;
		case Weapon.Rifle:
			return 1000;
		case Weapon.AK47:
		case Weapon.M16:
			// machine guns
			return 350;
			
		}
		
		return 750f;
	}
	
	/// <summary>
	/// Weapons not listed, Rifle and None among them, get 16 rounds per clip.
	/// </summary>
	public static int GetWeaponClipSize(Weapon weapon)
	{
		switch (weapon)
		{
		case Weapon.AK47:
		case Weapon.M16:
			return 30;
		case Weapon.SniperRifle:
			return 10;
		case Weapon.Shotgun:
			return 8;
		}
		
		return 16;
	}
	
	public float GetWeaponRecoil()
	{
		return GetWeaponRecoil(this.SelectedWeapon);
	}
	
	public static float GetWeaponRecoil(Weapon weapon)
	{
		float recoil = 0.5f;
		
		switch (weapon)
		{
		case Weapon.SniperRifle:
			return 5;
		case Weapon.Rifle:
			return 2.5f;
		case Weapon.Shotgun:
			return 3.5f;
		}
		return recoil;
	}
	
	public int GetWeaponZoom()
	{
		return GetWeaponZoom(this.SelectedWeapon);
	}
	
	public static int GetWeaponZoom(Weapon weapon)
	{
		int zoom = 2;
		
		switch (weapon)
		{
		case Weapon.SniperRifle:
			return 4;
		}
		
		return zoom;
	}
	
	public static Weapon GetWeaponForBlock(BlockType block)
	{
		switch (block)
		{
		case (BlockType.Blaster):
	            return Weapon.None;
		}
		return Weapon.None;
	}
	
	public static string GetAnimationForWeapon(Weapon weapon)
	{
		return "fire";
	}
	
	public bool IsWeaponAutomatic()
	{
		return IsWeaponAutomatic(this.SelectedWeapon);
	}
	
	public static bool IsWeaponAutomatic(Weapon weapon)
	{
		switch (weapon)
		{
		case Weapon.M16:
		case Weapon.AK47:
			return true;
		}
		return false;
	}
	
	
	public void DoWeaponAnimation(Vector3 destination)
	{
		destination = new Vector3(destination.x - 0.5f, destination.y - 0.5f, destination.z - 0.5f);
	}
	
	/// <summary>
	/// Plays the selected gun's sound unless it is already playing, while playAnyway restarts it
	/// regardless. A selected weapon with a model is needed, since GetWeaponObject returns null
	/// otherwise.
	/// </summary>
	public void PlayAudio(bool playAnyway)
	{
	   	if (!this.GetWeaponObject(this.SelectedWeapon).GetComponent<AudioSource>().isPlaying || playAnyway) {
			this.GetWeaponObject(this.SelectedWeapon).GetComponent<AudioSource>().Play();
		}
	}
	
	public void StopAudio()
	{
		if (GetWeaponObject(SelectedWeapon).GetComponent<AudioSource>().isPlaying) {
			this.GetWeaponObject(this.SelectedWeapon).GetComponent<AudioSource>().Stop();
		}
	}
}
