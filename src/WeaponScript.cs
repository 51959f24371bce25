using System.Collections;
using UnityEngine;
using ControlFreak2;

/// <summary>
/// One of the player's first-person weapons, a child of the WeaponManager. While selected, Mouse0
/// fires at the weapon's rate, R reloads and Mouse1 held aims. Each shot is followed by a "Fire"
/// message down the weapon (animations, WeaponSync_Catcher), reloads by "Reloading", taking it
/// in and out by "takeIn" and "takeOut".
/// </summary>
public class WeaponScript : MonoBehaviour {
	public enum gunType {MACHINE_GUN, SHOTGUN, GRENADE_LAUNCHER, KNIFE}

	public gunType GunType;
	public string weaponName;
	// Bullets, grenades and the knife's reach start here, along its forward.
	public Transform firePoint;
	// The player's root; its bullets carry it as their shooter. The weapon's root if left empty.
	public GameObject player;
	// Each bullet turns by up to this many degrees each way.
	public float errorAngle = 1f;

	public MachineGunSettings machineGun = new MachineGunSettings();
	public ShotGunSettings ShotGun = new ShotGunSettings();
	public GrenadeLauncherSettings grenadeLauncher = new GrenadeLauncherSettings();
	public KnifeSettings knife = new KnifeSettings();

	[HideInInspector]
	public bool aimed;

	bool selected;
	bool reloading;
	float nextFireTime;

	[System.Serializable]
	public class MachineGunSettings {
		public GameObject bullet;
		public float fireRate = 0.1f;
		public int bulletsPerClip = 30;
		public int bulletsLeft = 30;
		public int clips = 5;
		public float reloadTime = 1.5f;
	}

	[System.Serializable]
	public class ShotGunSettings {
		public GameObject bullet;
		public int fractions = 8;
		public float fireRate = 0.8f;
		public int bulletsPerClip = 8;
		public int bulletsLeft = 8;
		public int clips = 4;
		public float reloadTime = 2f;
	}

	[System.Serializable]
	public class GrenadeLauncherSettings {
		public GameObject projectile;
		public float initialSpeed = 20f;
		public int ammoCount = 5;
		public float fireRate = 1f;
	}

	[System.Serializable]
	public class KnifeSettings {
		public float reach = 1.5f;
		public float damage = 50f;
		public float fireRate = 0.5f;
	}

	/// <summary>
	/// Hiding the weapon stops the reload coroutine, so an unfinished reload is dropped.
	/// </summary>
	void OnDisable() {
		reloading = false;
		aimed = false;
	}

	public void selectWeapon() {
		selected = true;
		BroadcastMessage("takeIn", SendMessageOptions.DontRequireReceiver);
	}

	public void deselectWeapon() {
		selected = false;
		aimed = false;
		BroadcastMessage("takeOut", SendMessageOptions.DontRequireReceiver);
	}

	void Update() {
		// While the game is paused, weapon input is ignored, as in WeaponManager.
		if (!selected || Time.timeScale < 0.01F)
			return;
		aimed = CF2Input.GetKey(KeyCode.Mouse1);
		if (CF2Input.GetKeyDown(KeyCode.R))
			StartCoroutine(Reload());
		if (CF2Input.GetKey(KeyCode.Mouse0) && !reloading && Time.time >= nextFireTime)
			Shoot();
	}

	/// <summary>
	/// Not named Fire: the "Fire" message sent down the weapon after the shot would reach it too.
	/// </summary>
	void Shoot() {
		if (GunType == gunType.MACHINE_GUN) {
			if (machineGun.bulletsLeft <= 0)
				return;
			machineGun.bulletsLeft--;
			SpawnBullet(machineGun.bullet);
			nextFireTime = Time.time + machineGun.fireRate;
		}
		if (GunType == gunType.SHOTGUN) {
			if (ShotGun.bulletsLeft <= 0)
				return;
			ShotGun.bulletsLeft--;
			for (int i = 0; i < ShotGun.fractions; i++) {
				SpawnBullet(ShotGun.bullet);
			}
			nextFireTime = Time.time + ShotGun.fireRate;
		}
		if (GunType == gunType.GRENADE_LAUNCHER) {
			if (grenadeLauncher.ammoCount <= 0)
				return;
			grenadeLauncher.ammoCount--;
			Transform point = FirePoint();
			GameObject grenade = Instantiate(grenadeLauncher.projectile, point.position, point.rotation);
			grenade.GetComponent<Rigidbody>().velocity = point.forward * grenadeLauncher.initialSpeed;
			nextFireTime = Time.time + grenadeLauncher.fireRate;
		}
		if (GunType == gunType.KNIFE) {
			Stab();
			nextFireTime = Time.time + knife.fireRate;
		}
		BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
	}

	Transform FirePoint() {
		return firePoint ? firePoint : transform;
	}

	GameObject Shooter() {
		return player ? player : transform.root.gameObject;
	}

	void SpawnBullet(GameObject prefab) {
		Transform point = FirePoint();
		Quaternion spread = Quaternion.Euler(Random.Range(-errorAngle, errorAngle), Random.Range(-errorAngle, errorAngle), 0);
		GameObject b = Instantiate(prefab, point.position, point.rotation * spread);
		Bullet bullet = b.GetComponent<Bullet>();
		bullet.doDamage = true;
		bullet.shooter = Shooter();
	}

	/// <summary>
	/// A short ray from the fire point. Whatever it hits is damaged the way ExplosionDamage
	/// damages: networked AI through DamageAI (a kill counts for the local player), single-player
	/// AI through ApplyDamage, another player only in DM or on another team, anything else by
	/// ApplyDamage sent up from the hit collider.
	/// </summary>
	void Stab() {
		Transform point = FirePoint();
		RaycastHit hit;
		if (!Physics.Raycast(point.position, point.forward, out hit, knife.reach))
			return;
		Transform root = hit.transform.root;
		if (root.gameObject == Shooter())
			return;

		MultiplayerAi enemyScript = root.GetComponent<MultiplayerAi>();
		if (enemyScript != null) {
			if (enemyScript.health > 0) {
				if (enemyScript.health - knife.damage <= 0) {
					int kills = (int)PhotonNetwork.player.CustomProperties["Kills"];
					kills++;
					PhotonNetwork.player.CustomProperties["Kills"] = kills;
					ExitGames.Client.Photon.Hashtable playerCustomProps = new ExitGames.Client.Photon.Hashtable() { { "Kills", kills } };
					PhotonNetwork.player.SetCustomProperties(playerCustomProps);
				}
				enemyScript.DamageAI(knife.damage, PhotonNetwork.player);
			}
		}
		else if (root.GetComponent<AI>()) {
			root.GetComponent<AI>().ApplyDamage((int)knife.damage);
		}
		else if (root.GetComponent<PlayerNetworkController>()) {
			PlayerNetworkController mine = Shooter().GetComponent<PlayerNetworkController>();
			if (PhotonNetwork.room == null || (string)PhotonNetwork.room.CustomProperties["GameMode"] == "DM" ||
				!mine || root.GetComponent<PlayerNetworkController>().playerTeam != mine.playerTeam) {
				hit.collider.SendMessageUpwards("ApplyDamage", knife.damage, SendMessageOptions.DontRequireReceiver);
			}
		}
		else {
			hit.collider.SendMessageUpwards("ApplyDamage", knife.damage, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Takes one clip: the reload message goes down the weapon at once, the bullets are refilled
	/// after reloadTime. Nothing happens with no clips left, a full magazine, or a weapon without
	/// magazines.
	/// </summary>
	IEnumerator Reload() {
		if (reloading)
			yield break;
		if (GunType == gunType.MACHINE_GUN) {
			if (machineGun.clips <= 0 || machineGun.bulletsLeft >= machineGun.bulletsPerClip)
				yield break;
			reloading = true;
			BroadcastMessage("Reloading", machineGun.reloadTime, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(machineGun.reloadTime);
			machineGun.clips--;
			machineGun.bulletsLeft = machineGun.bulletsPerClip;
			reloading = false;
		}
		if (GunType == gunType.SHOTGUN) {
			if (ShotGun.clips <= 0 || ShotGun.bulletsLeft >= ShotGun.bulletsPerClip)
				yield break;
			reloading = true;
			BroadcastMessage("Reloading", ShotGun.reloadTime, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(ShotGun.reloadTime);
			ShotGun.clips--;
			ShotGun.bulletsLeft = ShotGun.bulletsPerClip;
			reloading = false;
		}
	}
}
