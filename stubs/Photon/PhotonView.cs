// Stand-in for Photon PUN classic's PhotonView and the Photon.MonoBehaviour / Photon.PunBehaviour
// bases: view ids and RPCs run on this one local client, no network.
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

namespace Photon {
	/// <summary>A MonoBehaviour with a shortcut to the PhotonView on its GameObject.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView {
			get { return PhotonView.Get(this); }
		}
	}

	/// <summary>A MonoBehaviour with every PUN callback as an overridable method (the stand-in sends
	/// each by name to all scripts).</summary>
	public class PunBehaviour : Photon.MonoBehaviour {
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnLeftLobby() { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnLeftRoom() { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
	}
}

/// <summary>A networked object's id and owner. Views of placed scene objects get a scene id in Awake
/// (as the editor would give them); PhotonNetwork.Instantiate gives ids before the copy wakes.</summary>
public class PhotonView : Photon.MonoBehaviour {
	[SerializeField] int viewIdField;
	public int ownerId;
	public byte group;
	public int instantiationId;
	public bool isRuntimeInstantiated;
	[SerializeField] object[] instantiationDataField;
	[System.NonSerialized] bool didAwake;

	public int viewID {
		get { return viewIdField; }
		set {
			if (viewIdField == value) {
				return;
			}
			if (didAwake && viewIdField != 0) {
				PhotonNetwork.UnregisterView(this);
			}
			viewIdField = value;
			if (didAwake && value != 0) {
				PhotonNetwork.RegisterView(this);
			}
		}
	}

	public object[] instantiationData {
		get { return instantiationDataField; }
		set { instantiationDataField = value; }
	}

	/// <summary>Made in the scene, or by InstantiateSceneObject (owned by the room's master).</summary>
	public bool isSceneView {
		get { return ownerId == 0; }
	}

	public int OwnerActorNr {
		get { return ownerId; }
	}

	public bool isOwnerActive {
		get { return ownerId != 0 && PhotonPlayer.Find(ownerId) != null; }
	}

	/// <summary>The owning player; for scene views, the master client.</summary>
	public PhotonPlayer owner {
		get {
			PhotonPlayer p = PhotonPlayer.Find(ownerId);
			if (p == null && ownerId == 0) {
				return PhotonNetwork.masterClient;
			}
			return p;
		}
	}

	/// <summary>Owned by the local player, or a view without an active owner while we are master.</summary>
	public bool isMine {
		get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
	}

	internal int RawViewID {
		get { return viewIdField; }
		set { viewIdField = value; }
	}

	void Awake() {
		didAwake = true;
		if (viewIdField == 0) {
			viewIdField = PhotonNetwork.AllocateViewID(0);
		}
		PhotonNetwork.RegisterView(this);
	}

	void OnDestroy() {
		PhotonNetwork.UnregisterView(this);
	}

	public static PhotonView Get(Component component) {
		return component.GetComponent<PhotonView>();
	}

	public static PhotonView Get(GameObject gameObj) {
		return gameObj.GetComponent<PhotonView>();
	}

	/// <summary>A live view by id, or null.</summary>
	public static PhotonView Find(int viewID) {
		return PhotonNetwork.FindView(viewID);
	}

	/// <summary>Runs the [PunRPC] method of that name on this GameObject's scripts when the target
	/// includes the local client (All*, MasterClient while we are master); Others reach nobody.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		PhotonNetwork.RPC(this, methodName, target, null, parameters);
	}

	/// <summary>Runs the RPC here only when the target player is the local one.</summary>
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		PhotonNetwork.RPC(this, methodName, PhotonTargets.All, targetPlayer, parameters);
	}

	public override string ToString() {
		return string.Format("View ({0}){1} on {2} {3}", viewIdField, ownerId, gameObject != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty);
	}
}
