/*
 * Offers this object to the WeaponPickUp on a Player-tagged root entering its trigger, and
 * withdraws it on exit only if it is still the offered weapon.
 */
using UnityEngine;

public class WeaponItem : MonoBehaviour {

	void OnTriggerEnter (Collider other) {
		if(other.transform.root.tag == "Player")
			other.transform.root.GetComponent<WeaponPickUp>().AssignWeapon(this.gameObject);
	}
	void OnTriggerExit (Collider other) {
		if (other.transform.root.tag == "Player") {
			WeaponPickUp WP = other.transform.root.GetComponent<WeaponPickUp> ();
			if (WP.WeaponToPick == this.gameObject)
				WP.WeaponToPick = null;
		}
	}
}
