/*
 * Drives the region-selection menu: a button calls a region method that connects to Photon, Update
 * shows the lobby object in place of the menu while connected, and the disconnect callback
 * reverses that. Update also seeds default character names and flags in the prefs handler whenever
 * a key is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
using GarterProtection;

public class ServerChose : MonoBehaviour
{
	bool connected;
	int connectiontryings;

	/// <summary>
	/// Sent to Photon as the game version with every region connect below.
	/// </summary>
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

		// Runs every frame, so while connected any attempt to show uiLobby or moreGames is undone
		// on the next frame.
		if (PhotonNetwork.connected)
		{
			uiLobby.SetActive(false);
			moreGames.SetActive(false);
			lob.SetActive(true);

		}

		// The Char1 key is built from the inspector default, not the stored Player1 value; with
		// defaults it is "Char1: Player1", set to 1.
		if (!m_PrefsHandler.HasKey("Player1"))
		{
			m_PrefsHandler.SetString("Player1", playerTeam1);
			m_PrefsHandler.SetInt("Char1: " + playerTeam1, 1);
		}

		// Covers a Player1 key that already exists without its Char1 flag.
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
		PhotonNetwork.ConnectToRegion(CloudRegionCode.us, GameVersion);
	}

	public void eu()
	{
		PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, GameVersion);
	}

	public void au()
	{
		PhotonNetwork.ConnectToRegion(CloudRegionCode.au, GameVersion);
	}

	public void asia()
	{
		PhotonNetwork.ConnectToRegion(CloudRegionCode.asia, GameVersion);
	}

	public void jp()
	{
		PhotonNetwork.ConnectToRegion(CloudRegionCode.jp, GameVersion);
	}

	public void ru()
	{
		PhotonNetwork.ConnectToRegion(CloudRegionCode.ru, GameVersion);
	}

	/// <summary>
	/// Static so it can be called without an instance; the resulting disconnect callback restores
	/// the menus.
	/// </summary>
	public static void chooseserverondisconect()
	{
		PhotonNetwork.Disconnect();
	}


	/// <summary>
	/// Photon callback. It clears ConnectMenu.serverChosen and puts the server menu back in place of
	/// the lobby.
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

	public void CloseCharacterMenu()
    {
		uiLobby.SetActive(true);
		CreateCharacterPanel.SetActive(false);
    }

}
