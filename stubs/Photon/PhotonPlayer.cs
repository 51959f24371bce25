// Stand-in for Photon PUN classic's players and rooms (PhotonPlayer, RoomInfo, Room): plain entries
// kept by the local stand-in server, no network.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>A player: the local one, or a plain remote entry the host added (no code runs for it).</summary>
public class PhotonPlayer {
	int actorID;
	string nickName;
	public readonly bool IsLocal;

	public PhotonPlayer(bool isLocal, int actorID, string name) {
		IsLocal = isLocal;
		this.actorID = actorID;
		nickName = name ?? "";
		CustomProperties = new Hashtable();
	}

	/// <summary>Actor number in the room; -1 for the local player outside a room.</summary>
	public int ID {
		get { return actorID; }
	}

	internal void SetID(int id) {
		actorID = id;
	}

	public string NickName {
		get { return nickName; }
		set {
			if (!IsLocal) {
				UnityEngine.Debug.LogError("Error: Cannot change the name of a remote player!");
				return;
			}
			nickName = value ?? "";
		}
	}

	public string UserId { get; internal set; }

	public bool IsMasterClient {
		get { return PhotonNetwork.MasterClientId != 0 && PhotonNetwork.MasterClientId == actorID; }
	}

	public bool IsInactive { get; internal set; }

	public Hashtable CustomProperties { get; internal set; }

	/// <summary>Merges the string keys into CustomProperties (a null value removes its key). With
	/// expectedProperties, nothing is set unless each expected key holds the expected value.</summary>
	public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false) {
		if (propertiesToSet == null) {
			return false;
		}
		if (!PhotonNetwork.MatchesExpected(CustomProperties, expectedValues)) {
			return false;
		}
		Hashtable changed = PhotonNetwork.MergeStringKeys(CustomProperties, propertiesToSet);
		if (PhotonNetwork.inRoom) {
			PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
		}
		return true;
	}

	public static PhotonPlayer Find(int ID) {
		foreach (PhotonPlayer p in PhotonNetwork.playerList) {
			if (p.ID == ID) {
				return p;
			}
		}
		return null;
	}

	public override bool Equals(object p) {
		PhotonPlayer other = p as PhotonPlayer;
		return other != null && GetHashCode() == other.GetHashCode();
	}

	public override int GetHashCode() {
		return ID;
	}

	public override string ToString() {
		return string.Format("#{0:00} '{1}'{2}{3}", ID, NickName, IsInactive ? " (inactive)" : "", IsMasterClient ? "(master)" : "");
	}
}

/// <summary>What a room shows outside it (name, properties, player counts).</summary>
public class RoomInfo {
	protected Hashtable customPropertiesField = new Hashtable();
	protected byte maxPlayersField;
	protected bool openField = true;
	protected bool visibleField = true;
	protected string nameField;

	public Hashtable CustomProperties {
		get { return customPropertiesField; }
	}

	public string Name {
		get { return nameField; }
	}

	public virtual int PlayerCount {
		get { return 0; }
	}

	public virtual int MaxPlayers {
		get { return maxPlayersField; }
		set { maxPlayersField = (byte)value; }
	}

	public bool IsOpen {
		get { return openField; }
		set { openField = value; }
	}

	public bool IsVisible {
		get { return visibleField; }
		set { visibleField = value; }
	}

	public override string ToString() {
		return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", nameField, visibleField ? "visible" : "hidden", openField ? "open" : "closed", maxPlayersField, PlayerCount);
	}
}

/// <summary>The room the local client is in.</summary>
public class Room : RoomInfo {
	internal Room(string roomName, RoomOptions options) {
		nameField = roomName;
		if (options == null) {
			options = new RoomOptions();
		}
		maxPlayersField = options.MaxPlayers;
		openField = options.IsOpen;
		visibleField = options.IsVisible;
		PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
		if (options.CustomRoomProperties != null) {
			PhotonNetwork.MergeStringKeys(customPropertiesField, options.CustomRoomProperties);
		}
	}

	/// <summary>The local player and the host's remote entries.</summary>
	public override int PlayerCount {
		get { return PhotonNetwork.playerList.Length; }
	}

	public string[] PropertiesListedInLobby { get; private set; }

	/// <summary>Merges the string keys into CustomProperties (a null value removes its key) and sends
	/// OnPhotonCustomRoomPropertiesChanged. With expectedValues, nothing is set unless each expected key
	/// holds the expected value.</summary>
	public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false) {
		if (propertiesToSet == null) {
			return false;
		}
		if (!PhotonNetwork.MatchesExpected(customPropertiesField, expectedValues)) {
			return false;
		}
		Hashtable changed = PhotonNetwork.MergeStringKeys(customPropertiesField, propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed);
		return true;
	}
}
