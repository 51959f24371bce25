using UnityEngine;

/// <summary>
/// Sits on the player's root. Holds the player's team and tells the other clients about each shot
/// (WeaponSync_Catcher calls the sync methods), so the player's copy there shows the same shot.
/// The damage is only dealt on the shooter's client: the replayed shots hurt nobody.
/// </summary>
public class PlayerNetworkController : Photon.MonoBehaviour {
	public string playerTeam;

	// The third-person gun that replays the shots on this player's copy, and the grenade it
	// launches there.
	public WeaponSync weaponSync;
	public GameObject grenadeProjectile;
	// Shotgun pellets on the copy spread within this angle.
	public float shotGunErrorAngle = 5f;

	/// <summary>
	/// A copy takes its team from its owner's TeamName, which the owner's SpawnPlayer sets.
	/// </summary>
	void Update() {
		if (photonView && !photonView.isMine && photonView.owner != null)
			playerTeam = (string)photonView.owner.CustomProperties["TeamName"];
	}

	public void syncMachineGun(float errorAngle) {
		SendShot("RemoteMachineGun", errorAngle);
	}

	public void syncShotGun(int fractions) {
		SendShot("RemoteShotGun", fractions);
	}

	public void syncGrenadeLauncher(float initialSpeed) {
		SendShot("RemoteGrenadeLauncher", initialSpeed);
	}

	public void syncKnife() {
		SendShot("RemoteKnife");
	}

	/// <summary>
	/// Outside a room, or without a view, there is nobody to tell.
	/// </summary>
	void SendShot(string method, params object[] parameters) {
		if (PhotonNetwork.room == null || !photonView)
			return;
		photonView.RPC(method, PhotonTargets.Others, parameters);
	}

	[PunRPC]
	void RemoteMachineGun(float errorAngle) {
		if (weaponSync)
			weaponSync.Shoot(false, errorAngle).BulletDamageMin = 0;
	}

	[PunRPC]
	void RemoteShotGun(int fractions) {
		if (!weaponSync)
			return;
		for (int i = 0; i < fractions; i++) {
			weaponSync.Shoot(false, shotGunErrorAngle).BulletDamageMin = 0;
		}
	}

	/// <summary>
	/// The copy's grenade is marked remote, so its blast pushes and shows but does not hurt.
	/// </summary>
	[PunRPC]
	void RemoteGrenadeLauncher(float initialSpeed) {
		if (!weaponSync || !grenadeProjectile)
			return;
		Transform point = weaponSync.firePoint;
		GameObject grenade = Instantiate(grenadeProjectile, point.position, point.rotation);
		grenade.GetComponent<Projectile>().isRemote = true;
		grenade.GetComponent<Rigidbody>().velocity = point.forward * initialSpeed;
	}

	/// <summary>
	/// A stab leaves nothing to show on the copy; the shooter's client dealt its damage.
	/// </summary>
	[PunRPC]
	void RemoteKnife() {
	}
}
