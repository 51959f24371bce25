using UnityEngine;
using ControlFreak2;

/// <summary>
/// On the player's root. WeaponItem hands it the item the player stands on; F takes it: the
/// player's own weapon of the item's name replaces the weapon in hand and is taken out, and the
/// item is gone.
/// </summary>
public class WeaponPickUp : MonoBehaviour {
	public GameObject WeaponToPick;

	WeaponManager weaponManager;

	public void AssignWeapon(GameObject weapon) {
		WeaponToPick = weapon;
	}

	void Update() {
		if (WeaponToPick && CF2Input.GetKeyDown(KeyCode.F))
			PickUp();
	}

	/// <summary>
	/// The item's object name (without "(Clone)") is the weaponName looked for. A weapon the
	/// player already carries in a slot is not taken twice.
	/// </summary>
	void PickUp() {
		if (!weaponManager)
			weaponManager = GetComponentInChildren<WeaponManager>();
		string itemName = WeaponToPick.name.Replace("(Clone)", "").Trim();
		WeaponScript weapon = null;
		foreach (WeaponScript available in weaponManager.availableWeapons) {
			if (available.weaponName == itemName)
				weapon = available;
		}
		if (!weapon || weaponManager.allWeapons.Contains(weapon))
			return;

		WeaponScript current = weaponManager.allWeapons[weaponManager.index];
		weaponManager.allWeapons[weaponManager.index] = weapon;
		weaponManager.StartCoroutine(weaponManager.SwitchWeapons(current.gameObject, weapon.gameObject));
		Destroy(WeaponToPick);
		WeaponToPick = null;
	}
}
