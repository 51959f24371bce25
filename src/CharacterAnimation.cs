/*
 * Each frame this picks a body animation from the root FPScontroller's stance and movement flags
 * and the keys read through CF2Input, cross-fades the character's Animation component to it, and
 * records the clip name and a movement category as strings. It then picks a hands idle clip name
 * according to which weapon list holds the WeaponManager's selected weapon. Start caches the
 * controller and sets the movement clips to loop before the first frame runs. LateUpdate sets the
 * shared action field first, and ThirdPersonWeaponControl reads it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using ControlFreak2;
using UnityEngine.UI;

public class CharacterAnimation : MonoBehaviour {

	
	
	/// <summary>
	/// Which list holds the selected weapon decides the hands clip. The lists are checked in this
	/// order, so a weapon in more than one list gets the clip of the first.
	/// </summary>
	public List<WeaponScript> twoHandedWeapons = new List<WeaponScript>();
	public List<WeaponScript> pistols = new List<WeaponScript>();
	public List<WeaponScript> knivesNades = new List<WeaponScript>();
	
	/// <summary>
	/// Holds the name of the body clip most recently passed to CrossFade, so other code can read
	/// which clip is playing.
	/// </summary>
	[HideInInspector]public string animationSyncHelper;
	[HideInInspector]public string animationForHands;
	/// <summary>
	/// Copied from the selected weapon's weaponName each frame, but only while a weapon manager and
	/// a selected weapon exist.
	/// </summary>
	[HideInInspector]public string activeWeapon;
	[HideInInspector]public string animationType;
	public WeaponManager weaponManager;
	/// <summary>
	/// Written in LateUpdate before ThirdPersonWeaponControl reads it. During Start it still holds
	/// the enum default, Stand.
	/// </summary>
	Action action;
	public animations Animations;

	FPScontroller fpsController;
	/// <summary>
	/// The controller is looked up on the root transform, so this component can sit on a child
	/// model.
	/// </summary>
	void Start () {
		fpsController = transform.root.GetComponent<FPScontroller>();
		configureAnimations();
		if (weaponManager){
			ThirdPersonWeaponControl();
		}
	}
	
	void LateUpdate () {
		if (weaponManager && weaponManager.SelectedWeapon)
			activeWeapon = weaponManager.SelectedWeapon.weaponName;
		// When crouch and prone are both set, the character is treated as crouching. Prone only
		// happens with prone set and crouch clear.
		if (!fpsController.crouch && !fpsController.prone)
			action = Action.Stand;
		else{
		if (fpsController.crouch && !fpsController.prone)
			action = Action.Crouch;
		if (!fpsController.crouch && fpsController.prone)
			action = Action.Prone;
		if (fpsController.crouch && fpsController.prone)
			action = Action.Crouch;							
		}
		
		if (action == Action.Stand){
		// Any stand state that is not grounded shows the jump pose, whether or not the character
		// is walking.
		if (fpsController.grounded){
		
		if (fpsController.Walking){
			if (!fpsController.Running){
				animationType = "Walking";
				// W wins over every other key. A or D only count when S is not held, so A+S plays
				// walkBack. If walking is set but none of these keys is held, no cross-fade starts
				// and the previous clip keeps playing.
				if (CF2Input.GetKey(KeyCode.W)){
					GetComponent<Animation>().CrossFade(Animations.walkFront.name, 0.2f);
					animationSyncHelper = Animations.walkFront.name;
				}
				else
				if (CF2Input.GetKey(KeyCode.A) && !CF2Input.GetKey(KeyCode.S)){
					GetComponent<Animation>().CrossFade(Animations.walkLeft.name, 0.2f);
					animationSyncHelper = Animations.walkLeft.name;
				}
				else
				if (CF2Input.GetKey(KeyCode.D) && !CF2Input.GetKey(KeyCode.S)){
					GetComponent<Animation>().CrossFade(Animations.walkRight.name, 0.2f);
					animationSyncHelper = Animations.walkRight.name;
				}
				else
				if (CF2Input.GetKey(KeyCode.S)){
					GetComponent<Animation>().CrossFade(Animations.walkBack.name, 0.2f);
					animationSyncHelper = Animations.walkBack.name;
				}								
			}else{
				// Running only has a forward clip. Running without W starts no cross-fade, though
				// animationType still becomes "Running".
				animationType = "Running";
				if (CF2Input.GetKey(KeyCode.W)){
					GetComponent<Animation>().CrossFade(Animations.runFront.name, 0.2f);	
					animationSyncHelper = Animations.runFront.name;
				}
			}
		}else{
			GetComponent<Animation>().CrossFade(Animations.stayIdle.name, 0.2f);
			animationSyncHelper = Animations.stayIdle.name;
		}
		
		}else{
			GetComponent<Animation>().CrossFade(Animations.jumpPose.name, 0.2f);
			animationSyncHelper = Animations.jumpPose.name;
		}
		}

		// Crouch movement uses the same key order as walking. There is no crouch run, and Running
		// is not checked here.
		if (action == Action.Crouch){
		animationType = "Crouch";
		
		if (fpsController.Walking){
			
			if (CF2Input.GetKey(KeyCode.W)){
				GetComponent<Animation>().CrossFade(Animations.crouchFront.name, 0.2f);
				animationSyncHelper = Animations.crouchFront.name;
			}
			else
			if (CF2Input.GetKey(KeyCode.A) && !CF2Input.GetKey(KeyCode.S)){
				GetComponent<Animation>().CrossFade(Animations.crouchLeft.name, 0.2f);
				animationSyncHelper = Animations.crouchLeft.name;
			}
			else
			if (CF2Input.GetKey(KeyCode.D) && !CF2Input.GetKey(KeyCode.S)){
				GetComponent<Animation>().CrossFade(Animations.crouchRight.name, 0.2f);
				animationSyncHelper = Animations.crouchRight.name;
			}
			else
			if (CF2Input.GetKey(KeyCode.S)){
				GetComponent<Animation>().CrossFade(Animations.crouchBack.name, 0.2f);
				animationSyncHelper = Animations.crouchBack.name;
			}

		}else{
			GetComponent<Animation>().CrossFade(Animations.crouchIdle.name, 0.2f);
			animationSyncHelper = Animations.crouchIdle.name;
		}
		
		}
		// Prone has no body branch above, so the last body clip keeps playing while prone. Only
		// the hands value changes.
		if (weaponManager)
			ThirdPersonWeaponControl();
	}

	/// <summary>
	/// A weapon in none of the lists leaves animationForHands at its previous value.
	/// </summary>
	void ThirdPersonWeaponControl(){
		if (action != Action.Prone){
			if (twoHandedWeapons.Contains(weaponManager.SelectedWeapon)){
				animationForHands = Animations.gunIdle.name;
			}else
			if (pistols.Contains(weaponManager.SelectedWeapon)){
				animationForHands = Animations.pistolIdle.name;
			}else
			if (knivesNades.Contains(weaponManager.SelectedWeapon)){
				animationForHands = Animations.knifeIdle.name;
			}
		}else{
			// Prone sets the hands value to the literal string "Null" rather than a clip name.
			animationForHands = "Null";
		}
		
	}
	
	/// <summary>
	/// Each clip is set to loop only if it is assigned, and its state is looked up by the clip's
	/// name. The jump pose and the three weapon idles are not set here.
	/// </summary>
	void configureAnimations(){
		//Stay//
		if (Animations.stayIdle)
			GetComponent<Animation>()[Animations.stayIdle.name].wrapMode = WrapMode.Loop;
		//Crouch//
		if (Animations.crouchIdle)
			GetComponent<Animation>()[Animations.crouchIdle.name].wrapMode = WrapMode.Loop;
		//Walk//
		if (Animations.walkFront)
			GetComponent<Animation>()[Animations.walkFront.name].wrapMode = WrapMode.Loop;
		if (Animations.walkBack)
			GetComponent<Animation>()[Animations.walkBack.name].wrapMode = WrapMode.Loop;
		if (Animations.walkLeft)
			GetComponent<Animation>()[Animations.walkLeft.name].wrapMode = WrapMode.Loop;
		if (Animations.walkRight)
			GetComponent<Animation>()[Animations.walkRight.name].wrapMode = WrapMode.Loop;
		//Run//
		if (Animations.runFront)
			GetComponent<Animation>()[Animations.runFront.name].wrapMode = WrapMode.Loop;
		//Crouch//
		if (Animations.crouchFront)
			GetComponent<Animation>()[Animations.crouchFront.name].wrapMode = WrapMode.Loop;
		if (Animations.crouchLeft)
			GetComponent<Animation>()[Animations.crouchLeft.name].wrapMode = WrapMode.Loop;
		if (Animations.crouchRight)
			GetComponent<Animation>()[Animations.crouchRight.name].wrapMode = WrapMode.Loop;
		if (Animations.crouchBack)
			GetComponent<Animation>()[Animations.crouchBack.name].wrapMode = WrapMode.Loop;
	}

	public enum Action{Stand, Crouch, Prone, Fire, Reload}
	/// <summary>
	/// Serializable so the clip slots can be assigned on the component in the Inspector.
	/// </summary>
	[System.Serializable]
	public class animations{
		public AnimationClip jumpPose;
		public AnimationClip stayIdle;
		public AnimationClip crouchIdle;
		public AnimationClip walkFront;
		public AnimationClip walkBack;
		public AnimationClip walkLeft;
		public AnimationClip walkRight;
		public AnimationClip runFront;
		public AnimationClip crouchFront;
		public AnimationClip crouchLeft;
		public AnimationClip crouchRight;
		public AnimationClip crouchBack;		
		public AnimationClip pistolIdle;
		public AnimationClip knifeIdle;
		public AnimationClip gunIdle;
	}
}
