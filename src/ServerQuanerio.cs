/*
 * Runs a region-selection menu whose region methods first build custom Photon authentication from
 * the Garter object, then take the app id and a version prefix from it before connecting. Update
 * shows the lobby object while connected and seeds missing default character prefs. The disconnect
 * callback clears the chosen-server flag and restores the menus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using GarterProtection;

public class ServerQuanerio : MonoBehaviour
{
	bool connected;
	int connectiontryings;

	public string GameVersion = "2.0";

	public GameObject lob;

	public GameObject uiLobby;

	public GameObject moreGames;

	[Header("Character Defaults")]
	public string playerTeam1 = "Player1";
	public string playerTeam2 = "Player2";
	public string playerZombie = "Player3";

	[Header("Char Panel")]
	public GameObject CreateCharacterPanel;

	// Update is called once per frame
	void Update()
	{
		// Cargar lobby cuando se conecta
		if (PhotonNetwork.connected)
		{
			uiLobby.SetActive(false);
			moreGames.SetActive(false);
			lob.SetActive(true);

		}

		// Each pair seeds a name key and its "CharN: name" flag only when missing, so stored
		// values are never overwritten.
		if (!m_PrefsHandler.HasKey("Player1"))
		{
			m_PrefsHandler.SetString("Player1", playerTeam1);
			m_PrefsHandler.SetInt("Char1: " + playerTeam1, 1);
		}

		if (!m_PrefsHandler.HasKey("Char1: " + playerTeam1))
		{
			m_PrefsHandler.SetInt("Char1: " + playerTeam1, 1);
		}

		if (!m_PrefsHandler.HasKey("Player2"))
		{
			m_PrefsHandler.SetString("Player2", playerTeam2);
			m_PrefsHandler.SetInt("Char2: " + playerTeam2, 1);
		}

		if (!m_PrefsHandler.HasKey("Char2: " + playerTeam2))
		{
			m_PrefsHandler.SetInt("Char2: " + playerTeam2, 1);
		}

		if (!m_PrefsHandler.HasKey("Player3"))
		{
			m_PrefsHandler.SetString("Player3", playerZombie);
			m_PrefsHandler.SetInt("Char3: " + playerZombie, 1);
		}

		if (!m_PrefsHandler.HasKey("Char3: " + playerZombie))
		{
			m_PrefsHandler.SetInt("Char3: " + playerZombie, 1);
		}
	}

	public void us()
	{
		// A fresh AuthenticationValues object each call, so parameters from an earlier attempt do
		// not carry over; all of it must be set before ConnectToRegion, which sends it.
		PhotonNetwork.AuthValues = new AuthenticationValues();
		PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
		// Parameter "u" carries the Garter network authentication value and "g" the game id as
		// text.
		PhotonNetwork.AuthValues.AddAuthParameter("u", Garter.I.NetworkAuthentication());
		PhotonNetwork.AuthValues.AddAuthParameter("g", Garter.I.GameId().ToString());
		PhotonNetwork.AuthValues.UserId = Garter.I.NetworkUniqueUserId();
		// The app id must be set before the connect call below reads the server settings. Index 0
		// is the app id and index 1 is the version prefix.
		PhotonNetwork.PhotonServerSettings.AppID = Garter.I.GetMultiplayerNetwork()[0];
		string versionPrefix = Garter.I.GetMultiplayerNetwork()[1];
		// The version string joins the prefix and the active scene's build index, e.g. prefix v
		// and index 3 give "v.3", so each scene connects under its own version.
		PhotonNetwork.ConnectToRegion(CloudRegionCode.us, versionPrefix + "." + SceneManagerHelper.ActiveSceneBuildIndex);
	}

	/// <summary>
	/// Same steps as us(), only the region differs.
	/// </summary>
	public void eu()
	{
		PhotonNetwork.AuthValues = new AuthenticationValues();
		PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
		PhotonNetwork.AuthValues.AddAuthParameter("u", Garter.I.NetworkAuthentication());
		PhotonNetwork.AuthValues.AddAuthParameter("g", Garter.I.GameId().ToString());
		PhotonNetwork.AuthValues.UserId = Garter.I.NetworkUniqueUserId();
		PhotonNetwork.PhotonServerSettings.AppID = Garter.I.GetMultiplayerNetwork()[0];
		string versionPrefix = Garter.I.GetMultiplayerNetwork()[1];
		PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, versionPrefix + "." + SceneManagerHelper.ActiveSceneBuildIndex);
	}

	/// <summary>
	/// Identical to us() apart from the asia region.
	/// </summary>
	public void asia()
	{
		PhotonNetwork.AuthValues = new AuthenticationValues();
		PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
		PhotonNetwork.AuthValues.AddAuthParameter("u", Garter.I.NetworkAuthentication());
		PhotonNetwork.AuthValues.AddAuthParameter("g", Garter.I.GameId().ToString());
		PhotonNetwork.AuthValues.UserId = Garter.I.NetworkUniqueUserId();
		PhotonNetwork.PhotonServerSettings.AppID = Garter.I.GetMultiplayerNetwork()[0];
		string versionPrefix = Garter.I.GetMultiplayerNetwork()[1];
		PhotonNetwork.ConnectToRegion(CloudRegionCode.asia, versionPrefix + "." + SceneManagerHelper.ActiveSceneBuildIndex);
	}

	/// <summary>
	/// Identical to us() apart from the ru region.
	/// </summary>
	public void ru()
	{
		PhotonNetwork.AuthValues = new AuthenticationValues();
		PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
		PhotonNetwork.AuthValues.AddAuthParameter("u", Garter.I.NetworkAuthentication());
		PhotonNetwork.AuthValues.AddAuthParameter("g", Garter.I.GameId().ToString());
		PhotonNetwork.AuthValues.UserId = Garter.I.NetworkUniqueUserId();
		PhotonNetwork.PhotonServerSettings.AppID = Garter.I.GetMultiplayerNetwork()[0];
		string versionPrefix = Garter.I.GetMultiplayerNetwork()[1];
		PhotonNetwork.ConnectToRegion(CloudRegionCode.ru, versionPrefix + "." + SceneManagerHelper.ActiveSceneBuildIndex);
	}

	/// <summary>
	/// Disconnecting triggers OnDisconnectedFromPhoton, which returns the UI to the server menu.
	/// </summary>
	public static void chooseserverondisconect()
	{
		PhotonNetwork.Disconnect();
	}


	/// <summary>
	/// Clears ConnectMenu.serverChosen and hides the lobby, showing the server menu and more-games
	/// panel again.
	/// </summary>
	void OnDisconnectedFromPhoton()
	{

		ConnectMenu.serverChosen = false;

		lob.SetActive(false);

		uiLobby.SetActive(true);
		moreGames.SetActive(true);

	}

	public void OpenCharacterMenu()
    {
		uiLobby.SetActive(false);
		CreateCharacterPanel.SetActive(true);
    }

	/// <summary>
	/// While still connected, Update hides uiLobby again on the next frame.
	/// </summary>
	public void CloseCharacterMenu()
    {
		uiLobby.SetActive(true);
		CreateCharacterPanel.SetActive(false);
    }

}
