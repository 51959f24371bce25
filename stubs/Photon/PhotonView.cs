// Stand-in for Photon PUN classic's PhotonView and the Photon.MonoBehaviour / Photon.PunBehaviour
// bases: view ids and RPCs run on this one local client, no network.
using UnityEngine;

namespace Photon {
	/// <summary>A MonoBehaviour with a shortcut to the PhotonView on its GameObject.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView {
			get { return PhotonView.Get(this); }
		}
	}

	/// <summary>A MonoBehaviour with the PUN callbacks the game overrides as overridable methods (the
	/// stand-in sends each by name to all scripts).</summary>
	public class PunBehaviour : Photon.MonoBehaviour {
		public virtual void OnJoinedRoom() { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
	}
}

/// <summary>A networked object's id and owner. Views of placed scene objects get a scene id in Awake
/// (as the editor would give them); PhotonNetwork.Instantiate gives ids before the copy wakes.</summary>
public class PhotonView : Photon.MonoBehaviour {
	public int ownerId;
	public bool isRuntimeInstantiated;

	public int viewID { get; internal set; }

	public bool isOwnerActive {
		get { return owner != null; }
	}

	/// <summary>The owning player; null for a scene view or an owner who left.</summary>
	public PhotonPlayer owner {
		get { return PhotonPlayer.Find(ownerId); }
	}

	/// <summary>Owned by the local player, or a view without an active owner while we are master.</summary>
	public bool isMine {
		get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
	}

	void Awake() {
		if (viewID == 0) {
			viewID = PhotonNetwork.AllocateViewID(0);
		}
		PhotonNetwork.RegisterView(this);
	}

	void OnDestroy() {
		PhotonNetwork.UnregisterView(this);
	}

	public static PhotonView Get(Component component) {
		return component.GetComponent<PhotonView>();
	}

	/// <summary>A live view by id, or null.</summary>
	public static PhotonView Find(int viewID) {
		return PhotonNetwork.FindView(viewID);
	}

	/// <summary>Runs the [PunRPC] method of that name on this GameObject's scripts when the target
	/// includes the local client (All*, MasterClient while we are master); Others reach nobody.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	/// <summary>Runs the [PunRPC] method here when targetPlayer is the local player; a remote entry
	/// only records the call.</summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
	}

	public override string ToString() {
		return string.Format("View ({0}){1} on {2} {3}", viewID, ownerId, gameObject != null ? gameObject.name : "GO==null", ownerId == 0 ? "(scene)" : string.Empty);
	}
}
