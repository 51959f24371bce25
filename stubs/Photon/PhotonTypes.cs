// Stand-in for Photon PUN classic's small types (targets, regions, authentication, settings, room
// options, RPC info, serialization stream, helpers): plain data, one local client, no network.
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>Who runs an RPC. Here only the local client exists, so "Others" reach nobody.</summary>
public enum PhotonTargets {
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

/// <summary>Photon Cloud regions (values as in PUN classic).</summary>
public enum CloudRegionCode {
	eu = 0,
	us = 1,
	asia = 2,
	jp = 3,
	au = 5,
	usw = 6,
	sa = 7,
	cae = 8,
	kr = 9,
	@in = 10,
	ru = 12,
	rue = 13,
	none = 4
}

public enum CustomAuthenticationType : byte {
	Custom = 0,
	Steam = 1,
	Facebook = 2,
	Oculus = 3,
	PlayStation = 4,
	Xbox = 5,
	None = byte.MaxValue
}

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute {
}

/// <summary>Custom authentication sent with a connect; the stand-in only keeps it.</summary>
public class AuthenticationValues {
	public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;
	/// <summary>"key=value" pairs joined with '&' (escaped as URI data, as PUN does).</summary>
	public string AuthGetParameters { get; set; }
	public string UserId { get; set; }

	public virtual void AddAuthParameter(string key, string value) {
		string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
		AuthGetParameters = AuthGetParameters + ampersand + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value);
	}
}

/// <summary>The project's Photon settings asset (PhotonServerSettings), as a plain object.</summary>
public class ServerSettings {
	public string AppID = "";
	/// <summary>Region that ConnectUsingSettings uses when no region was chosen before.</summary>
	public CloudRegionCode PreferredRegion = CloudRegionCode.eu;
}

/// <summary>Settings of a room to create.</summary>
public class RoomOptions {
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
}

/// <summary>A lobby; rooms are listed per lobby.</summary>
public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();
}

/// <summary>Who sent an RPC or a stream update, and when (the game's scripts read nothing of it).</summary>
public struct PhotonMessageInfo {
}

/// <summary>The values a PhotonView's observed script writes or reads: a plain queue.</summary>
public class PhotonStream {
	readonly bool write;
	readonly Queue<object> data = new Queue<object>();

	public PhotonStream(bool write, object[] incomingData) {
		this.write = write;
		if (incomingData != null) {
			foreach (object item in incomingData) {
				data.Enqueue(item);
			}
		}
	}

	public bool isWriting {
		get { return write; }
	}

	public void SendNext(object obj) {
		if (!write) {
			Debug.LogError("Error: you cannot write/send to this stream as it's a read stream.");
			return;
		}
		data.Enqueue(obj);
	}

	public object ReceiveNext() {
		if (write) {
			Debug.LogError("Error: you cannot read this stream. It is a write stream.");
			return null;
		}
		return data.Count > 0 ? data.Dequeue() : null;
	}
}

/// <summary>The active scene, as PUN reads it.</summary>
public static class SceneManagerHelper {
	public static int ActiveSceneBuildIndex {
		get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; }
	}
}

/// <summary>PUN's extension methods.</summary>
public static class Extensions {
	public static PhotonView GetPhotonView(this GameObject go) {
		return go.GetComponent<PhotonView>();
	}
}
