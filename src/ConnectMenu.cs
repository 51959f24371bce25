using UnityEngine;

/// <summary>
/// The single-player menu's state. gameMode names the single-player mode being played: "SpTime"
/// and "SpWave" send every enemy at the player at once (AI), and in "SpClearArea",
/// "SpClearZoneObject" and "SpClearZoneTime" offline effects are not removed (WaitForDestroy).
/// </summary>
public class ConnectMenu : MonoBehaviour {
	public static ConnectMenu instance;

	/// <summary>
	/// The server-choice flag; the server menus clear it when the connection to Photon is lost.
	/// </summary>
	public static bool serverChosen;

	public string gameMode = "";

	void Awake(){
		instance = this;
	}
}
