using UnityEngine;

/// <summary>
/// A gun that only spawns bullets: the AI's weapons, and the copy of a player's gun that replays
/// its shots on other clients. Keep it off the player's own WeaponScript objects, where the
/// shot's "Fire" message would reach it too.
/// </summary>
public class WeaponSync : MonoBehaviour {
	public Transform firePoint;
	public GameObject bullet;

	public void Fire(bool firedByAi) {
		Shoot(firedByAi, 0);
	}

	/// <summary>
	/// Spawns one bullet at the fire point, turned by up to errorAngle degrees each way, and returns
	/// it. These bullets keep doDamage off: AI bullets hurt players through their own checks, and a
	/// replayed shot, scored on the shooter's client, also gets no player damage from its caller.
	/// </summary>
	public Bullet Shoot(bool firedByAi, float errorAngle) {
		Quaternion spread = Quaternion.Euler(Random.Range(-errorAngle, errorAngle), Random.Range(-errorAngle, errorAngle), 0);
		GameObject b = Instantiate(bullet, firePoint.position, firePoint.rotation * spread);
		Bullet bulletScript = b.GetComponent<Bullet>();
		bulletScript.shooter = transform.root.gameObject;
		bulletScript.firedByAi = firedByAi;
		return bulletScript;
	}
}
