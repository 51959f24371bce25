// Stand-in for Photon PUN classic's players and rooms (PhotonPlayer, Room): plain entries
// kept by the local stand-in server, no network.
using ExitGames.Client.Photon;

/// <summary>A player: the local one, or a plain remote entry the host added (no code runs for it).</summary>
public class PhotonPlayer {
	readonly string nickName;
	public readonly bool IsLocal;

	public PhotonPlayer(bool isLocal, int actorID, string name) {
		IsLocal = isLocal;
		ID = actorID;
		nickName = name ?? "";
	}

	/// <summary>Actor number in the room; -1 for the local player outside a room.</summary>
	public int ID { get; internal set; }

	public bool IsMasterClient {
		get { return PhotonNetwork.MasterClientId != 0 && PhotonNetwork.MasterClientId == ID; }
	}

	public Hashtable CustomProperties { get; } = new Hashtable();

	/// <summary>Host: the RPCs sent to this remote entry, as "Method(arg, ...)".</summary>
	public System.Collections.Generic.List<string> ReceivedRpcs { get; } = new System.Collections.Generic.List<string>();

	/// <summary>Merges the string keys into CustomProperties (a null value removes its key).</summary>
	public bool SetCustomProperties(Hashtable propertiesToSet) {
		if (propertiesToSet == null) {
			return false;
		}
		PhotonNetwork.MergeStringKeys(CustomProperties, propertiesToSet);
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
		return string.Format("#{0:00} '{1}'{2}", ID, nickName, IsMasterClient ? "(master)" : "");
	}
}

/// <summary>The room the local client is in.</summary>
public class Room {
	internal Room(RoomOptions options) {
		if (options != null && options.CustomRoomProperties != null) {
			PhotonNetwork.MergeStringKeys(CustomProperties, options.CustomRoomProperties);
		}
	}

	public Hashtable CustomProperties { get; } = new Hashtable();

	/// <summary>The local player and the host's remote entries.</summary>
	public int PlayerCount {
		get { return PhotonNetwork.playerList.Length; }
	}

	/// <summary>Merges the string keys into CustomProperties (a null value removes its key). With
	/// expectedValues, nothing is set unless each expected key holds the expected value.</summary>
	public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false) {
		if (propertiesToSet == null) {
			return false;
		}
		if (!PhotonNetwork.MatchesExpected(CustomProperties, expectedValues)) {
			return false;
		}
		PhotonNetwork.MergeStringKeys(CustomProperties, propertiesToSet);
		return true;
	}
}
