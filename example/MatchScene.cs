// The match and single-player scenes. A match first has the lobby's objects (the room menu with its
// spawn points and hit marker, the single-player menu state), connects and creates the room as the
// lobby button does, then builds the level as loading it after joining does (ground, camera, Audio, the
// spectator lists, both wave managers with their HUD texts, a weapon on the ground) and spawns the
// player into team 1 as the team button does. A single-player scene has no room: the scene puts the
// player in and a few enemies around it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public static readonly Vector3 PlayerSpawn = new Vector3(10, 1, 10);

	public static void Match(string gameMode)
	{
		Prefabs.Register();
		MatchSeedCharacters();
		GameObject canvas = Prefabs.Make("Canvas", null, Vector3.zero);
		canvas.AddComponent<Canvas>();
		Prefabs.Make("ConnectMenu", null, Vector3.zero).AddComponent<ConnectMenu>();
		RoomMultiplayerMenu room = MatchRoomMenu(canvas);
		room.botSpawnPoints = new[] {
			Prefabs.Make("BotSpawn1", room.gameObject, new Vector3(10, 1, 30)).transform,
			Prefabs.Make("BotSpawn2", room.gameObject, new Vector3(11, 1, 36)).transform,
			Prefabs.Make("BotSpawn3", room.gameObject, new Vector3(9, 1, 42)).transform
		};
		room.gameObject.SetActive(true);

		// A press control (PressHandler1) that puts the player into team 1, as the lobby's team button does.
		var respawn = Prefabs.Make("Respawn", canvas, Vector3.zero);
		respawn.AddComponent<Image>();
		respawn.AddComponent<PressHandler1>().OnPress.AddListener(() => room.SpawnPlayer(room.team_1.teamName));

		PhotonNetwork.ConnectUsingSettings("1.0");
		room.CreateRoom(gameMode);

		// The level.
		MatchArena();
		var humans = Prefabs.Make("HumanSpectators", null, Vector3.zero, false);
		humans.AddComponent<WaveHumanSpectatorManager>().HUD = Prefabs.Make("SurvivorsHUD", canvas, Vector3.zero);
		humans.SetActive(true);
		var zombies = Prefabs.Make("ZombieSpectators", null, Vector3.zero, false);
		zombies.AddComponent<WaveZombieSpectatorManager>().HUD = Prefabs.Make("ZombiesHUD", canvas, Vector3.zero);
		zombies.SetActive(true);

		// Survival: two waves of two zombie kinds.
		var survival = Prefabs.Make("MultiplayerWaveManager", null, Vector3.zero, false);
		survival.AddComponent<PhotonView>();
		survival.AddComponent<AudioSource>();
		var waves = survival.AddComponent<MultiplayerWaveManager>();
		GameObject hud = Prefabs.Make("WaveHUD", canvas, Vector3.zero);
		waves.timeBetweenWavesCountdownText = MatchText(hud, "Countdown");
		waves.waveMessagePopupText = MatchText(hud, "WaveMessage");
		waves.waveMessagePopupText.gameObject.SetActive(false);
		waves.currentWaveText = MatchText(hud, "CurrentWave");
		waves.aiRemainingText = MatchText(hud, "AiRemaining");
		waves.survivorsAliveText = MatchText(hud, "SurvivorsAlive");
		waves.spectatorsText = MatchText(hud, "Spectators");
		waves.killsText = MatchText(hud, "Kills");
		waves.popup = Prefabs.Make("Popup", hud, Vector3.zero);
		waves.timeBetweenWaves = 5;
		waves.startWaveSound = Art.Sound("WaveStart", 2f);
		waves.endWaveSound = Art.Sound("WaveEnd", 2f);
		waves.WaveMultiplayerWinSound = Art.Sound("SurvivalWin", 3f);
		waves.aiAlive = new List<GameObject>();
		waves.waveSpawnPoints = new[] { new Vector3(10, 1, 35), new Vector3(16, 1, 38), new Vector3(5, 1, 40), new Vector3(22, 1, 32) }
			.Select((p, i) => Prefabs.Make("SurvivalSpawn" + (i + 1), survival, p).transform).ToList();
		GameObject zombie = Resources.Load<GameObject>("Zombie"), gunner = Resources.Load<GameObject>("ZombieGunner");
		waves.zombieWaves = new List<Wave> {
			new Wave("Wave 1: the dead walk", new List<WaveAi> { new WaveAi(zombie, 2), new WaveAi(gunner, 1) }, Art.Sound("Wave1", 2f), new List<Transform>()),
			new Wave("Wave 2: they brought guns", new List<WaveAi> { new WaveAi(zombie, 3), new WaveAi(gunner, 2) }, Art.Sound("Wave2", 2f), new List<Transform>())
		};
		survival.SetActive(true);

		// Wave Survival: two waves from WaveAI/NORMAL, spawned at the objects tagged "waveSpawn".
		var waveSurvival = Prefabs.Make("WaveManager", null, Vector3.zero, false);
		waveSurvival.AddComponent<PhotonView>();
		var waveManager = waveSurvival.AddComponent<m_WaveManager>();
		waveManager.WaveList = new List<WaveConfig> {
			new WaveConfig { SpawnAmount = 3, TimeBetweenSpawns = 1f, Folder = "NORMAL" },
			new WaveConfig { SpawnAmount = 5, TimeBetweenSpawns = 1f, Folder = "NORMAL" }
		};
		waveManager.skin = new GUISkin();
		int spawns = 0;
		foreach (Vector3 p in new[] { new Vector3(10, 1, 35), new Vector3(15, 1, 40), new Vector3(5, 1, 38) })
			Prefabs.Make("WaveSpawn" + (++spawns), null, p).tag = "waveSpawn";
		waveSurvival.SetActive(true);

		// A low kerb where a grenade thrown from the spawn lands, a light piece of rubble at its foot.
		Prefabs.Box(Prefabs.Make("Kerb", null, new Vector3(10, 0.25f, 23)), Vector3.zero, new Vector3(3, 0.5f, 0.6f));
		var debris = Prefabs.Make("Debris", null, new Vector3(10, 0.15f, 22.4f), false);
		Prefabs.Box(debris, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
		debris.AddComponent<Rigidbody>().mass = 0.1f;
		var rubble = debris.AddComponent<DebrisScript>();
		rubble.audioSource = debris.AddComponent<AudioSource>();
		rubble.debrisSounds = new[] { Art.Sound("DebrisHit1", 1.5f), Art.Sound("DebrisHit2", 1.5f) };
		debris.SetActive(true);

		Object.Instantiate(Resources.Load<GameObject>("Items/" + Prefabs.ItemWeapon), new Vector3(13, 0.5f, 10), Quaternion.identity);
		room.SpawnPlayer(room.team_1.teamName);
	}

	public static void Single(string mode)
	{
		Prefabs.Register();
		MatchSeedCharacters();
		GameObject canvas = Prefabs.Make("Canvas", null, Vector3.zero);
		canvas.AddComponent<Canvas>();
		var menu = Prefabs.Make("ConnectMenu", null, Vector3.zero, false);
		menu.AddComponent<ConnectMenu>().gameMode = mode;
		menu.SetActive(true);
		RoomMultiplayerMenu room = MatchRoomMenu(canvas);
		room.gameObject.SetActive(true);
		MatchArena();

		Object.Instantiate(Resources.Load<GameObject>("Items/" + Prefabs.ItemWeapon), new Vector3(13, 0.5f, 10), Quaternion.identity);
		GameObject character = Resources.Load<GameObject>("Characters/Team1/" + m_PrefsHandler.GetString("Player1", "Player1"));
		room.Player = Object.Instantiate(character, room.team_1.spawnPoint.position, room.team_1.spawnPoint.rotation);

		// Two walkers and a gunner ahead of the player (it faces +z and does not turn), and a walker far
		// off that wanders until it comes within its aggro radius.
		GameObject walker = Resources.Load<GameObject>("Enemies/Walker"), gunner = Resources.Load<GameObject>("Enemies/Gunner");
		Object.Instantiate(walker, new Vector3(10, 1, 24), Quaternion.identity);
		Object.Instantiate(walker, new Vector3(14, 1, 26), Quaternion.identity);
		Object.Instantiate(gunner, new Vector3(4, 1, 25), Quaternion.identity);
		Object.Instantiate(walker, new Vector3(60, 1, 60), Quaternion.identity);
	}

	// The characters the menu's server choice seeds for each team, when no pick was saved.
	static void MatchSeedCharacters()
	{
		for (int team = 1; team <= 3; team++) {
			if (!m_PrefsHandler.HasKey("Player" + team))
				m_PrefsHandler.SetString("Player" + team, Resources.LoadAll<m_CharacterData>("Characters/Team" + team).First(c => c.gameObject.name != "Example").gameObject.name);
		}
	}

	// The room menu, inactive (the caller adds what it needs and wakes it): team spawn points, the hit
	// marker, three bots at most, the five weapon slots the players carry allowed in rooms made here.
	static RoomMultiplayerMenu MatchRoomMenu(GameObject canvas)
	{
		var go = Prefabs.Make("RoomMultiplayerMenu", null, Vector3.zero, false);
		var room = go.AddComponent<RoomMultiplayerMenu>();
		room.team_1.spawnPoint = Prefabs.Make("Team1Spawn", go, PlayerSpawn).transform;
		room.team_2.spawnPoint = Prefabs.Make("Team2Spawn", go, new Vector3(30, 1, 30)).transform;
		room.team_3.spawnPoint = Prefabs.Make("Team3Spawn", go, new Vector3(10, 1, 30)).transform;
		room.maxAi = 3;
		room.allowedWeapons = "[WEP01][WEP02][WEP03][WEP04][WEP05]";
		room.HitMarker = Prefabs.Make("HitMarker", canvas, Vector3.zero, false);
		room.HitMarker.AddComponent<Image>().sprite = Art.Sprite("HitMarker");
		room.HitMarker.AddComponent<DisableHitTexture>();
		return room;
	}

	// The floor (a box whose top is y = 0, tagged for the bullets' impacts), the camera and the sounds.
	static void MatchArena()
	{
		var ground = Prefabs.Make("Ground", null, Vector3.zero);
		ground.tag = "Ground";
		Prefabs.Box(ground, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
		var camera = Prefabs.Make("Main Camera", null, new Vector3(20, 15, -10));
		camera.tag = "MainCamera";
		camera.transform.LookAt(new Vector3(20, 0, 20));
		camera.AddComponent<Camera>();
		var sounds = Prefabs.Make("Audio", null, Vector3.zero, false);
		var audio = sounds.AddComponent<Audio>();
		audio.LoseSound = Art.Sound("Lose", 3f);
		audio.WinSound = Art.Sound("Win", 3f);
		audio.DrawSound = Art.Sound("Draw", 3f);
		audio.WaveStart = Art.Sound("WaveStart", 2f);
		audio.WaveEnd = Art.Sound("WaveEnd", 2f);
		sounds.SetActive(true);
	}

	static Text MatchText(GameObject parent, string name)
	{
		return Prefabs.Make(name, parent, Vector3.zero).AddComponent<Text>();
	}
}
