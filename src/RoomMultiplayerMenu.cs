using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The room menu: a lobby button creates a room for a game mode, a team button spawns the local
/// player into that team, and in "YouVsBots" the master keeps maxAi bots in play.
/// Room properties: "GameMode", "Team1Score", "Team2Score", "Team3Score", "AllowedWeapons".
/// Player properties: "Kills", "TeamName".
/// </summary>
public class RoomMultiplayerMenu : Photon.PunBehaviour {

	[System.Serializable]
	public class Team {
		public string teamName;
		public Transform spawnPoint;
	}

	public const string AllWeapons = "[WEP01][WEP02][WEP03][WEP04][WEP05][WEP06][WEP07][WEP08][WEP09][WEP10]";

	public static RoomMultiplayerMenu instance;

	/// <summary>
	/// The weapon slots the room allows, as the tags WeaponManager looks for ("[WEP02]" opens slot
	/// 2). Every slot until a room says otherwise.
	/// </summary>
	public static string roomAllowedWeapons = AllWeapons;

	public MenuMode mode = MenuMode.Deathmatch;

	[Header("Room")]
	public string roomName = "Room";
	public byte maxPlayers = 8;
	/// <summary>
	/// The weapons a room created here allows.
	/// </summary>
	public string allowedWeapons = AllWeapons;
	/// <summary>
	/// The room's game mode, read from the room on joining ("DM", "TDM", "YouVsBots", "Survival",
	/// "Wave Survival").
	/// </summary>
	public string gameMode;

	[Header("Teams")]
	public Team team_1 = new Team() { teamName = "Team1" };
	public Team team_2 = new Team() { teamName = "Team2" };
	public Team team_3 = new Team() { teamName = "Team3" };

	[Header("Bots")]
	public int maxAi = 4;
	/// <summary>
	/// Resources path of the bot prefab that PhotonNetwork.Instantiate loads.
	/// </summary>
	public string botPrefab = "Bots/Bot";
	/// <summary>
	/// Where bots appear (one at random); without any, at team 2's spawn point.
	/// </summary>
	public Transform[] botSpawnPoints;
	public List<GameObject> aiAlive = new List<GameObject>();

	/// <summary>
	/// The UI image shown when the local player hits a bot; its DisableHitTexture hides it again.
	/// </summary>
	public GameObject HitMarker;

	/// <summary>
	/// The local player's character while it lives.
	/// </summary>
	public GameObject Player;

	public GameObject Playerfind {
		get { return Player; }
	}

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// A lobby button: creates a room for the game mode with the scores at 0 and the allowed weapons.
	/// </summary>
	public void CreateRoom(string gameMode){
		Hashtable properties = new Hashtable();
		properties["GameMode"] = gameMode;
		properties["Team1Score"] = 0;
		properties["Team2Score"] = 0;
		properties["Team3Score"] = 0;
		properties["AllowedWeapons"] = allowedWeapons;

		RoomOptions options = new RoomOptions();
		options.MaxPlayers = maxPlayers;
		options.CustomRoomProperties = properties;
		PhotonNetwork.CreateRoom(roomName, options, TypedLobby.Default);
	}

	public override void OnJoinedRoom(){
		gameMode = (string)PhotonNetwork.room.CustomProperties["GameMode"];
		string weapons = (string)PhotonNetwork.room.CustomProperties["AllowedWeapons"];
		roomAllowedWeapons = weapons != null ? weapons : AllWeapons;

		Hashtable playerProperties = new Hashtable();
		playerProperties["Kills"] = 0;
		playerProperties["TeamName"] = "";
		PhotonNetwork.player.SetCustomProperties(playerProperties);

		if (gameMode == "YouVsBots" && PhotonNetwork.isMasterClient) {
			aiAlive.RemoveAll(IsDead);
			for (int i = aiAlive.Count; i < maxAi; i++) {
				SpawnBot();
			}
		}
	}

	/// <summary>
	/// A team button: spawns the character picked for that team (prefs "Player1".."Player3") from
	/// Resources "Characters/Team1".."Characters/Team3" at the team's spawn point. Nothing happens
	/// while the local player is alive.
	/// </summary>
	public void SpawnPlayer(string teamName){
		if (Player) return;

		int number = teamName == team_2.teamName ? 2 : teamName == team_3.teamName ? 3 : 1;
		Team team = number == 2 ? team_2 : number == 3 ? team_3 : team_1;
		string character = m_PrefsHandler.GetString("Player" + number, "Player" + number);

		Player = PhotonNetwork.Instantiate("Characters/Team" + number + "/" + character, team.spawnPoint.position, team.spawnPoint.rotation, 0);
		if (!Player) return;

		PlayerNetworkController controller = Player.GetComponent<PlayerNetworkController>();
		if (controller) controller.playerTeam = team.teamName;

		Hashtable playerProperties = new Hashtable();
		playerProperties["TeamName"] = team.teamName;
		PhotonNetwork.player.SetCustomProperties(playerProperties);

		if (WaveHumanSpectatorManager.instance) WaveHumanSpectatorManager.instance.PlayerSpawned(Player);
	}

	/// <summary>
	/// Called when a bot dies: in "YouVsBots" the master spawns a new one after delay seconds,
	/// keeping maxAi alive. Other modes do nothing.
	/// </summary>
	public void RespawnAI(float delay){
		if (gameMode != "YouVsBots" || !PhotonNetwork.isMasterClient) return;
		StartCoroutine(RespawnAfter(delay));
	}

	IEnumerator RespawnAfter(float delay){
		yield return new WaitForSeconds(delay);
		aiAlive.RemoveAll(IsDead);
		if (PhotonNetwork.room != null && aiAlive.Count < maxAi) {
			SpawnBot();
		}
	}

	/// <summary>
	/// A bot that was destroyed, or that died (its health reached 0) and is about to be.
	/// </summary>
	static bool IsDead(GameObject bot){
		if (!bot) return true;
		MultiplayerAi ai = bot.GetComponent<MultiplayerAi>();
		return ai && ai.health <= 0;
	}

	void SpawnBot(){
		Transform point = botSpawnPoints != null && botSpawnPoints.Length > 0
			? botSpawnPoints[Random.Range(0, botSpawnPoints.Length)]
			: team_2.spawnPoint;
		aiAlive.Add(PhotonNetwork.Instantiate(botPrefab, point.position, point.rotation, 0));
	}
}
