// Stand-in for the Garter portal SDK (ads and the portal's multiplayer sign-in values): plain
// settings kept on the stand-in, an ad request is printed and recorded; no network.
using System.Collections.Generic;
using UnityEngine;

public class Garter {
	static Garter instance;

	static Garter() {
		EngineLoop.Resetting += () => instance = null;
	}

	public static Garter I {
		get {
			if (instance == null)
				instance = new Garter();
			return instance;
		}
	}

	// Host side: the values the portal would hand the game, and the ads asked for so far.
	public string AuthToken = "portal-auth-token";
	public uint GameIdValue = 1;
	public string UniqueUserId = "portal-user-1";
	public string MultiplayerAppId = "local-app-id";
	public string MultiplayerVersionPrefix = "1";
	public List<int> AdRequests = new List<int>();

	public void CallAd(int num = 0) {
		AdRequests.Add(num);
		Debug.Log("Garter ad requested: " + num);
	}

	public string NetworkAuthentication() {
		return AuthToken;
	}

	public uint GameId() {
		return GameIdValue;
	}

	public string NetworkUniqueUserId() {
		return UniqueUserId;
	}

	// [0] the multiplayer app id, [1] the game version prefix.
	public string[] GetMultiplayerNetwork() {
		return new string[] { MultiplayerAppId, MultiplayerVersionPrefix };
	}
}
