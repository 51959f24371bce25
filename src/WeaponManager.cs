/*
 * Holds a list of weapon objects and keeps one active, switching by number keys, by scroll wheel
 * or M/N, or by a slot written into changewep. Update checks each request against the room's
 * allowed-weapon tag string and, for the tenth slot, the SuperWeapons flag. It then starts the
 * SwitchWeapons coroutine, which clears canSwitch until the swap finishes, so requests in between
 * are ignored. Refused requests set a countdown that OnGUI shows as a banner. Awake must run
 * first, since it shows the weapon at index and enables switching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarterProtection;
using ControlFreak2;

[RequireComponent(typeof(AudioSource))]
public class WeaponManager : MonoBehaviour {

	/// <summary>
	/// Countdown for the disabled-in-this-room banner; a refused slot sets it to 40 and OnGUI
	/// drains it.
	/// </summary>
	public float
   shownowepinroom ;
	/// <summary>
	/// Countdown for the full-game banner, set when slot 10 is refused.
	/// </summary>
	public float
	shownowepinroom2 ;


	[HideInInspector]
	public WeaponScript SelectedWeapon;
	/// <summary>
	/// Slot in allWeapons of the active weapon; Awake shows this slot, so it must be in range.
	/// </summary>
	public int index				= 0;
	/// <summary>
	/// Seconds SwitchWeapons waits between deselecting the current weapon and showing the next.
	/// </summary>
	public float SwitchTime			= 0.5f;
	
	public AudioClip takeInAudio;

	public List <WeaponScript> allWeapons;

	private GameObject defaultPrimaryWeap, defaultSecondaryWeap;

	/// <summary>
	/// 1 only when the page URL contains the searched substring in Awake; slot 10 needs it.
	/// </summary>
	private int SuperWeapons;
    /// <summary>
    /// False until TakeFirstWeapon runs and while a switch coroutine runs; every switch request
    /// checks it.
    /// </summary>
    private bool canSwitch;
	/// <summary>
	/// Scratch slot for the scroll search, copied from index each time a scroll step begins.
	/// </summary>
	public int index2;

	[HideInInspector]
	public WeaponScript[] availableWeapons;


	/// <summary>
	/// Slot requested without a key press, -1 for none. Update acts on it and then resets it, so a
	/// slot chosen by the scroll search at the end of one frame takes effect on the next.
	/// </summary>
	public int changewep = -1;

	void Awake () {		


		if(Application.absoluteURL.IndexOf ("pacogames") > -1)
			{ SuperWeapons = 1;} else { SuperWeapons = 0;}


			// activate all the weapons
			for (int i = 0;i < transform.childCount; i++) {
		transform.GetChild(i).gameObject.SetActive(true);
		}

			 // Collected while every child is active, because GetComponentsInChildren skips
			 // inactive objects by default; the loop after it switches them off again.
			 availableWeapons = gameObject.GetComponentsInChildren <WeaponScript>();
           
              // deactivate all the weapons
		for (int i = 0;i < transform.childCount; i++) {
		transform.GetChild(i).gameObject.SetActive(false);
		}
        // Disable all the shown  weapon
		for (int i = 0;i < allWeapons.Count; i++) {
		// Entries of allWeapons are hidden here as well, not only the children, before the slot at
		// index is shown.
		allWeapons[i].gameObject.SetActive(false);
		}
		
		// Throws if allWeapons is empty or index is out of range.
		TakeFirstWeapon(allWeapons[index].gameObject);
	}

	void Update () {
		// A near-zero time scale is treated as paused, so no switching happens.
		if (Time.timeScale < 0.01F) return;
		
		// Set before the count check, so SelectedWeapon stays current even with a single weapon.
		SelectedWeapon = allWeapons[index];

		// With fewer than two weapons nothing can switch; this also keeps slot 1, whose block has
		// no count check, in range.
		if (allWeapons.Count <2)	return;

		// Slot 0 has no room-tag check and is reachable whenever canSwitch is true.
		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha1) || changewep == 0){ if(canSwitch) {
			
				if(index!=0)	{
					// C# evaluates arguments left to right, so the first argument reads the old
					// index before the second assigns the new one; the next line repeats the
					// assignment.
					StartCoroutine(SwitchWeapons(allWeapons[index].gameObject,allWeapons[index=0].gameObject));
					index = 0;
				}
			
			}
		}

		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha2) || changewep == 1) { if (canSwitch) {
				// Each later slot needs its tag in the room string, else the banner countdown is
				// set; a slot beyond allWeapons.Count is ignored with no banner.
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP02]") > -1) {
					if (index != 1) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 1].gameObject));
						index = 1;
					}
			} else { shownowepinroom = 40;}

			}
		}		
		
		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha3) || changewep == 2) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP03]") > -1) {
					if (index != 2 && allWeapons.Count > 2) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 2].gameObject));
						index = 2;
					}
			} else { shownowepinroom = 40;}

				}
		}	

		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha4) || changewep == 3) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP04]") > -1) {
					if (index != 3 && allWeapons.Count > 3) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 3].gameObject));
						index = 3;
					}
			} else { shownowepinroom = 40;}

				}
		}				

		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha5) || changewep == 4) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP05]") > -1) {
					if (index != 4 && allWeapons.Count > 4) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 4].gameObject));
						index = 4;
					}
			} else { shownowepinroom = 40;}

				}
		}


		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha6) || changewep == 5) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP06]") > -1) {
					if (index != 5 && allWeapons.Count > 5) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 5].gameObject));
						index = 5;
					}
			} else { shownowepinroom = 40;}
				}
		}


		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha7) || changewep == 6) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP07]") > -1) {
					if (index != 6 && allWeapons.Count > 6) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 6].gameObject));
						index = 6;
					}
			} else { shownowepinroom = 40;}

				}
		}				
		

		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha8) || changewep == 7) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP08]") > -1) {
					if (index != 7 && allWeapons.Count > 7) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 7].gameObject));
						index = 7;}
			} else { shownowepinroom = 40;}
				}
		}					
		
		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha9) || changewep == 8) { if (canSwitch) {
				if (RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP09]") > -1) {
					if (index != 8 && allWeapons.Count > 8) {
						StartCoroutine (SwitchWeapons (allWeapons [index].gameObject, allWeapons [index = 8].gameObject));
						index = 8;}
			} else { shownowepinroom = 40;}
				}
		}	

		if (ControlFreak2.CF2Input.GetKeyDown(KeyCode.Alpha0) || changewep == 9) {
				// Slot 10 also needs exactly ten weapons and SuperWeapons set. Any failure,
				// including canSwitch being false mid-switch, shows the full-game banner instead.
				if(canSwitch && allWeapons.Count == 10 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP10]") > -1 && SuperWeapons == 1) {
				if(index!=9)	{
						StartCoroutine(SwitchWeapons(allWeapons[index].gameObject,allWeapons[index=9].gameObject));
							index = 9;}
				} else { shownowepinroom2 = 40;}
		}	
			

		// Cleared before the scroll search, whose checks rely on -1 meaning no target picked yet.
		changewep = -1;

		{
			// Scroll up or held M looks for the next allowed slot above index, wrapping to 0. Held
			// M sets a target every frame, but the key blocks ignore it while canSwitch is false,
			// so holding M steps about once per SwitchTime.
			if( (ControlFreak2.CF2Input.GetAxis("Mouse ScrollWheel") > 0 ||  ControlFreak2.CF2Input.GetKey(KeyCode.M))  ) 
			{
			
			index2 = index;
				// Each line either targets the next slot when its tag is allowed or advances
				// index2 so the following line tests the slot after. Example: at index 1 with
				// [WEP03] missing and [WEP04] present, index2 moves to 2 and slot 3 is picked.
				if (index2 == 0 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP02]") > -1 && changewep == -1){ changewep = 1;} else{	if (index2 == 0) { index2++;}}
				if (index2 == 1 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP03]") > -1 && changewep == -1){ changewep = 2;} else{	if (index2 == 1) { index2++;}}
				if (index2 == 2 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP04]") > -1 && changewep == -1){ changewep = 3;} else{	if (index2 == 2) { index2++;}}
				if (index2 == 3 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP05]") > -1 && changewep == -1){ changewep = 4;} else{	if (index2 == 3) { index2++;}}
				if (index2 == 4 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP06]") > -1 && changewep == -1){ changewep = 5;} else{	if (index2 == 4) { index2++;}}
				if (index2 == 5 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP07]") > -1 && changewep == -1){ changewep = 6;} else{	if (index2 == 5) { index2++;}}
				if (index2 == 6 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP08]") > -1 && changewep == -1){ changewep = 7;} else{	if (index2 == 6) { index2++;}}
				if (index2 == 7 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP09]") > -1 && changewep == -1){ changewep = 8;} else{	if (index2 == 7) { index2++;}}
				// The tenth slot is only picked with SuperWeapons set; otherwise the search moves
				// on to the wrap below.
				if (index2 == 8 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP10]") > -1 && SuperWeapons == 1 && changewep == -1){ changewep = 9;} else{	if(index2 == 8) { index2++; }}
				// A search that reaches slot 9 always ends with target 0, wrapping to the first
				// weapon.
				if (index2 == 9 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP10]") > -1 && SuperWeapons == 1 && changewep == -1){ changewep = 0;} else{	if(index2 == 9) { index2 = 0; changewep = 0;}}
			}

		}



	{
			// Scroll down or held N searches downward from index. From slot 0 it wraps to target 9
			// when [WEP10] and SuperWeapons allow; otherwise it continues down from slot 9 through
			// the second run of checks.
			if( (ControlFreak2.CF2Input.GetAxis("Mouse ScrollWheel") < 0 ||  ControlFreak2.CF2Input.GetKey(KeyCode.N))  ) 
			{
				
				index2 = index;

				// Example: at index 3 the lines above slot 3 do nothing, then the slot 3 line
				// finds [WEP03] and targets slot 2.
				if (index2 == 9 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP09]") > -1 && SuperWeapons == 1 && changewep == -1){ changewep = 8;} else{	if(index2 == 9) { index2--;  }}
				if (index2 == 8 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP08]") > -1 && changewep == -1){ changewep = 7;} else{	if (index2 == 8) { index2--;}}
				if (index2 == 7 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP07]") > -1 && changewep == -1){ changewep = 6;} else{	if (index2 == 7) { index2--;}}
				if (index2 == 6 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP06]") > -1 && changewep == -1){ changewep = 5;} else{	if (index2 == 6) { index2--;}}
				if (index2 == 5 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP05]") > -1 && changewep == -1){ changewep = 4;} else{	if (index2 == 5) { index2--;}}
				if (index2 == 4 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP04]") > -1 && changewep == -1){ changewep = 3;} else{	if (index2 == 4) { index2--;}}
				if (index2 == 3 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP03]") > -1 && changewep == -1){ changewep = 2;} else{	if (index2 == 3) { index2--;}}
				if (index2 == 2 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP02]") > -1 && changewep == -1){ changewep = 1;} else{	if (index2 == 2) { index2--;}}
				// Moving to slot 0 here needs the tag [WEP01] in the room string, unlike key 1,
				// which has no room check.
				if (index2 == 1 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP01]") > -1 && changewep == -1){ changewep = 0;} else{	if (index2 == 1) { index2--;}}
				if (index2 == 0 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP10]") > -1 && SuperWeapons == 1 && changewep == -1){ changewep = 9;} else{	if(index2 == 0) { index2 = 9; }}
				if (index2 == 9 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP09]") > -1 && changewep == -1){ changewep = 8;} else{	if (index2 == 9) { index2--;}}
				if (index2 == 8 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP08]") > -1 && changewep == -1){ changewep = 7;} else{	if (index2 == 8) { index2--;}}
				if (index2 == 7 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP07]") > -1 && changewep == -1){ changewep = 6;} else{	if (index2 == 7) { index2--;}}
				if (index2 == 6 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP06]") > -1 && changewep == -1){ changewep = 5;} else{	if (index2 == 6) { index2--;}}
				if (index2 == 5 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP05]") > -1 && changewep == -1){ changewep = 4;} else{	if (index2 == 5) { index2--;}}
				if (index2 == 4 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP04]") > -1 && changewep == -1){ changewep = 3;} else{	if (index2 == 4) { index2--;}}
				if (index2 == 3 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP03]") > -1 && changewep == -1){ changewep = 2;} else{	if (index2 == 3) { index2--;}}
				if (index2 == 2 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP02]") > -1 && changewep == -1){ changewep = 1;} else{	if (index2 == 2) { index2--;}}
				// If no tag matches by this point, index2 ends at 0 and no target is set.
				if (index2 == 1 && RoomMultiplayerMenu.roomAllowedWeapons.IndexOf ("[WEP01]") > -1 && changewep == -1){ changewep = 0; return;} else{	if (index2 == 1) { index2--;}}
				
			}

		}
		
	}

		/// <summary>
		/// Shows a weapon without deselecting any other and enables switching; Awake calls it once.
		/// SendMessage by default needs a receiver for selectWeapon on that object.
		/// </summary>
		public void TakeFirstWeapon (GameObject nextWeapon ) {
			GetComponent<AudioSource>().clip = takeInAudio;
			GetComponent<AudioSource>().Play();
			nextWeapon.SetActive (true);
			nextWeapon.SendMessage("selectWeapon");
			canSwitch = true;
		}




		public IEnumerator SwitchWeapons (GameObject currentWeapon ,GameObject nextWeapon ) {
		// Cleared first so the key blocks ignore requests during the wait below.
		canSwitch = false;
		if(currentWeapon.activeSelf){
			currentWeapon.SendMessage("deselectWeapon");
			}
		// The current weapon stays active for SwitchTime seconds after its deselect message before
		// it is hidden.
		yield return new WaitForSeconds(SwitchTime);
		GetComponent<AudioSource>().clip = takeInAudio;
		GetComponent<AudioSource>().Play();

		currentWeapon.SetActive(false);
		nextWeapon.SetActive (true);
		nextWeapon.SendMessage("selectWeapon");
		canSwitch = true;
		}


	void OnGUI() { 



		// Each OnGUI call removes 0.1, so 40 lasts 400 calls. OnGUI runs for several events per
		// frame, so time on screen depends on frame rate and event count.
		if (shownowepinroom2 > 0) {
			shownowepinroom2 = shownowepinroom2 - 0.1f;
			GUI.color = Color.green;
			GUI.skin.box.fontSize = 35;
			// The x term reduces to 0, so the box spans the full screen width, 50 pixels tall at y
			// 140.
			GUI.Box (new Rect (Screen.width / 2 - Screen.width / 1f / 2f, 140, Screen.width / 1, 50), 
				"This Weapon Is Available Only At FULL Game !!!");
			// The box font size lives in the shared skin, so it is set back to 12 for other GUI
			// code.
			GUI.skin.box.fontSize = 12;
		}


		if (shownowepinroom > 0) {
			shownowepinroom = shownowepinroom - 0.1f;
			GUI.color = Color.yellow;
			GUI.skin.box.fontSize = 38;
			// Drawn after the green banner at y 150, so when both are active this one overlaps it.
			GUI.Box (new Rect (Screen.width / 2 - Screen.width / 1f / 2f, 150, Screen.width / 1, 50), 
				"This Weapon Is Disabled In This Room !!!");
			GUI.skin.box.fontSize = 12;
		}

}


}
