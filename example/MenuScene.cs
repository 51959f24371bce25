// The menu scene: the server choice (ServerChose, and ServerQuanerio as the portal build's), the lobby
// (RoomMultiplayerMenu, ConnectMenu, ListHandlerMaxAi), the character panel (m_CharacterSlots), the
// portal ad and the links, as the menu level holds them. Each object is built inactive, its fields set,
// then woken.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	public static void Menu()
	{
		Prefabs.Register();
		SceneManager.SetActiveScene(1, "Menu");

		// The menu's camera is not the main one: the bots' markers (FloatingImage) stay hidden here, as
		// before a player is spawned they would look for the missing player.
		GameObject camera = Prefabs.Make("Menu Camera", null, Vector3.zero, false);
		camera.AddComponent<Camera>();

		// The max-AI picker reads the room menu's instance in Awake: the room menu wakes first.
		GameObject network = Prefabs.Make("RoomMultiplayerMenu", null, Vector3.zero, false);
		var room = network.AddComponent<RoomMultiplayerMenu>();
		network.AddComponent<ConnectMenu>();
		// The room lives in this scene, so do the survivor and zombie lists and the sounds its bots
		// and players play.
		network.AddComponent<WaveHumanSpectatorManager>();
		network.AddComponent<WaveZombieSpectatorManager>();
		network.AddComponent<Audio>();
		room.team_1.spawnPoint = Prefabs.Make("Team1Spawn", network, new Vector3(10, 1, 10)).transform;
		room.team_2.spawnPoint = Prefabs.Make("Team2Spawn", network, new Vector3(30, 1, 30)).transform;
		room.team_3.spawnPoint = Prefabs.Make("Team3Spawn", network, new Vector3(10, 1, 30)).transform;
		room.botSpawnPoints = new[] { Prefabs.Make("BotSpawn1", network, new Vector3(40, 1, 30)).transform, Prefabs.Make("BotSpawn2", network, new Vector3(40, 1, 40)).transform };

		GameObject canvas = Prefabs.Make("Canvas", null, Vector3.zero, false);
		canvas.AddComponent<Canvas>();
		room.HitMarker = Prefabs.Make("HitMarker", canvas, Vector3.zero, false);
		room.HitMarker.AddComponent<Image>();
		room.HitMarker.AddComponent<DisableHitTexture>();
		GameObject serverMenu = Prefabs.Make("ServerMenu", canvas, Vector3.zero);
		GameObject moreGames = Prefabs.Make("MoreGames", canvas, Vector3.zero);
		GameObject lobby = Prefabs.Make("Lobby", canvas, Vector3.zero, false);
		GameObject characterPanel = Prefabs.Make("CharacterPanel", canvas, Vector3.zero, false);

		// Both server menus drive the same panels and seed the same default characters, so their
		// per-frame Updates agree; the portal's buttons connect with its sign-in.
		var chose = Prefabs.Make("ServerChose", canvas, Vector3.zero).AddComponent<ServerChose>();
		var portal = Prefabs.Make("ServerQuanerio", canvas, Vector3.zero).AddComponent<ServerQuanerio>();
		chose.lob = portal.lob = lobby;
		chose.uiLobby = portal.uiLobby = serverMenu;
		chose.moreGames = portal.moreGames = moreGames;
		chose.CreateCharacterPanel = portal.CreateCharacterPanel = characterPanel;
		chose.playerTeam1 = portal.playerTeam1 = "Soldier";
		chose.playerTeam2 = portal.playerTeam2 = "Raider";
		chose.playerZombie = portal.playerZombie = "Ghoul";
		foreach (string region in new[] { "us", "eu", "au", "asia", "jp", "ru" })
			MenuButton(serverMenu, region.ToUpper(), () => chose.SendMessage(region));
		foreach (string region in new[] { "us", "eu", "asia", "ru" })
			MenuButton(serverMenu, "Portal " + region.ToUpper(), () => portal.SendMessage(region));

		var picker = Prefabs.Make("MaxAi", lobby, Vector3.zero).AddComponent<ListHandlerMaxAi>();
		picker.text = Prefabs.Make("MaxAiText", lobby, Vector3.zero).AddComponent<Text>();
		picker.numbers = new[] { 1, 2, 3, 5, 8 };
		picker.startIndex = 2;
		MenuButton(lobby, "Previous", picker.Previous);
		MenuButton(lobby, "Next", picker.Next);
		foreach (string mode in new[] { "DM", "TDM", "YouVsBots", "Survival", "Wave Survival" })
			MenuButton(lobby, mode, () => room.CreateRoom(mode));
		foreach (string team in new[] { room.team_1.teamName, room.team_2.teamName, room.team_3.teamName })
			MenuButton(lobby, team, () => room.SpawnPlayer(team));
		MenuButton(lobby, "Disconnect", ServerChose.chooseserverondisconect);

		var slots = characterPanel.AddComponent<m_CharacterSlots>();
		slots.team1_content = Prefabs.Make("Team1Content", characterPanel, Vector3.zero);
		slots.team2_content = Prefabs.Make("Team2Content", characterPanel, Vector3.zero);
		slots.team3_content = Prefabs.Make("Team3Content", characterPanel, Vector3.zero);
		slots.loadingPan = Prefabs.Make("Loading", characterPanel, Vector3.zero, false);
		Prefabs.Make("LoadingText", slots.loadingPan, Vector3.zero).AddComponent<Text>().text = "Loading...";
		MenuButton(characterPanel, "Close", chose.CloseCharacterMenu);
		MenuButton(serverMenu, "Characters", chose.OpenCharacterMenu);
		using (EngineLoop.Assets()) {
			slots.team_prefab = Prefabs.Make("CharacterButton", null, Vector3.zero);
			slots.team_prefab.AddComponent<Image>();
			slots.team_prefab.AddComponent<Button>();
			Prefabs.Make("Icon", slots.team_prefab, Vector3.zero).AddComponent<Image>();
			Prefabs.Make("Label", slots.team_prefab, Vector3.zero).AddComponent<Text>().text = "Select";
			Prefabs.Make("Selected", slots.team_prefab, Vector3.zero, false).AddComponent<Image>();
		}

		GameObject portalSdk = Prefabs.Make("Portal", null, Vector3.zero, false);
		portalSdk.AddComponent<AdsQuanerio>();
		var mobile = portalSdk.AddComponent<LinkMobile>();
		var link = portalSdk.AddComponent<Link>();
		MenuButton(moreGames, "More Games", () => mobile.moreGames("https://games-portal-one.example/"));
		MenuButton(moreGames, "Discord", link.OpenDiscord);
		MenuButton(moreGames, "Youtube", link.OpenYoutube);

		// The roots wake in this order, the room menu first.
		foreach (GameObject root in new[] { network, camera, canvas, portalSdk })
			root.SetActive(true);
	}

	static void MenuButton(GameObject parent, string label, UnityAction onClick)
	{
		Prefabs.Make(label, parent, Vector3.zero).AddComponent<Button>().onClick.AddListener(onClick);
	}
}
