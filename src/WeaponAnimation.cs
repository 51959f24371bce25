/*
 * Drives the weapon's legacy Animation component by clip name. Awake starts the idle clip looping,
 * and each public method restarts the fire, reload, take-in or take-out clip from its start at a
 * set speed.
 */
using UnityEngine;

public class WeaponAnimation : MonoBehaviour {

	public string 
		Idle="Idle", 
		Reload	="Reload", 
		Shoot	="Fire", 
		TakeIn = "TakeIn",
		TakeOut = "TakeOut";

	public float 
		FireAnimationSpeed = 1,
		TakeInOutSpeed = 1;
	
	string PlayThis;
	FPScontroller motor;
	GameObject player;

	void Awake(){
		GetComponent<Animation>().Play (Idle);
		GetComponent<Animation>().wrapMode = WrapMode.Loop ;
	}
	
	public void Fire () {
		GetComponent<Animation>().Rewind (Shoot);
		GetComponent<Animation>()[Shoot].speed = FireAnimationSpeed;
		GetComponent<Animation>().Play (Shoot);
	}
	public void Reloading(float reloadTime) {		
		GetComponent<Animation>().Stop (Reload);			
		// Scales playback so the clip ends in reloadTime seconds: a 2 s clip with reloadTime 1
		// gets speed 2, so reloadTime must be above zero.
		GetComponent<Animation>()[Reload].speed = GetComponent<Animation>()[Reload].clip.length / reloadTime;
		GetComponent<Animation>().Rewind (Reload);
		GetComponent<Animation>().Play (Reload);		
	}
	public void takeIn(){
		GetComponent<Animation>().Rewind (TakeIn);
		GetComponent<Animation>()[TakeIn].speed =  TakeInOutSpeed;
		GetComponent<Animation>()[TakeIn].time =  0;
		GetComponent<Animation>().Play (TakeIn);
	}
	public void takeOut(){
		GetComponent<Animation>().Rewind (TakeOut);
		GetComponent<Animation>()[TakeOut].speed =  TakeInOutSpeed;
		GetComponent<Animation>()[TakeOut].time =  0;
		GetComponent<Animation>().Play (TakeOut);
	}
}
