/*
 * Relays a weapon's fire event to the player's network controller, choosing the sync call and its
 * data by gun type.
 */
using UnityEngine;

public class WeaponSync_Catcher : MonoBehaviour{
    private Transform playerRoot;
    private WeaponScript weapScript;
	private PlayerNetworkController pnc;
		
	/// <summary>
	/// WeaponScript must be on this object and PlayerNetworkController on the hierarchy root.
	/// </summary>
	void Awake(){
		weapScript = gameObject.GetComponent<WeaponScript>();
		playerRoot = transform.root;
		pnc = playerRoot.GetComponent<PlayerNetworkController>();
		
		if(!weapScript)
			Debug.LogError("WeaponScript.js should be attached to same gameObject");
	}
		
	public void Fire(){
		if(!weapScript)
			Debug.LogError("WeaponScript.js should be attached to same gameObject");
		
		// A gun type matching none of the four checks sends nothing.
		if(weapScript.GunType == WeaponScript.gunType.MACHINE_GUN)
			pnc.syncMachineGun(weapScript.errorAngle);
		
		if(weapScript.GunType == WeaponScript.gunType.SHOTGUN)
			pnc.syncShotGun(weapScript.ShotGun.fractions);
        
		if(weapScript.GunType == WeaponScript.gunType.GRENADE_LAUNCHER)
			pnc.syncGrenadeLauncher(weapScript.grenadeLauncher.initialSpeed);
		
		if(weapScript.GunType == WeaponScript.gunType.KNIFE)
            pnc.syncKnife();
    }
}
