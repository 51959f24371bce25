using UnityEngine;

/// <summary>
/// The player's health, on the player's root. Bullets and blasts reach it by
/// SendMessageUpwards("ApplyDamage"), the AI through ICEDoDamage.
/// </summary>
public class PlayerDamage : Photon.MonoBehaviour {
	public float currentHp = 100;

	/// <summary>
	/// In a room only the owner's copy (or a player without a view) takes the damage: a hit on another
	/// client's copy is sent on to its owner. At 0 or below the player leaves the survivors and is
	/// destroyed; a dead player takes no more damage.
	/// </summary>
	[PunRPC]
	public void ApplyDamage(float damage) {
		if (PhotonNetwork.room != null && photonView && !photonView.isMine) {
			photonView.RPC("ApplyDamage", photonView.owner, damage);
			return;
		}
		if (currentHp <= 0)
			return;
		currentHp -= damage;
		if (currentHp <= 0)
			Die();
	}

	public void ICEDoDamage(float damage) {
		ApplyDamage(damage);
	}

	void Die() {
		if (WaveHumanSpectatorManager.instance)
			WaveHumanSpectatorManager.instance.PlayerDied(gameObject);
		if (PhotonNetwork.room != null && photonView)
			PhotonNetwork.Destroy(gameObject);
		else
			Destroy(gameObject);
	}
}
