using System;
using UnityEngine;


public class HealthController : MonoBehaviour {
	float health = 0;
	public float MaxHealth = 100;

	public bool Dead = false;

	public DateTime TimeOfDeath = DateTime.Now;

	public float Health {
		get {
			return health;
		}
		set {
			health = value;
		}
	}

	public float TotalHealth {
		get {
			return MaxHealth;
		}
	}
	
	// Use this for initialization
	void Start () {
		Health = MaxHealth;
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Regens the health by percentage.
	/// </summary>
	/// <param name="percent">Percent.</param>
	public void RegenHealthPercent(int percent) {
		if(percent > 100)
			percent = 100;

		// Percent is of MaxHealth, e.g. 25 of 100 adds 25, then the total is capped at MaxHealth.
		// Negative percents are not clamped and lower health.
		Health += TotalHealth / 100 * percent;

		if(Health > TotalHealth) {
			Health = TotalHealth;
		}
	}

	public void TakeHealth(float amount) {
		this.health -= amount;
		// Health is floored at 0, so it never reads negative.
		if(this.health <= 0) {
			this.health = 0;
			Dead = true;
			TimeOfDeath = System.DateTime.Now;
		}
	}

	public void Die() {
		Dead = true;
		TimeOfDeath = System.DateTime.Now;

		//Show an ad after death.
		if(UnityEngine.Random.Range(0, 3) == 0)
				GameObject.Find("Ad Manager").GetComponent<CallUnityAds>().ShowAd();
	}
}
