/*
 * Each test builds the example match scene in Survival or Wave Survival mode, shrinks wave sizes
 * and timers through the managers' fields, then steps the engine and checks HUD texts, spawned
 * zombies, sounds and how remote players change spawning. Run wraps EngineLoop.Step and records
 * every SOUND_ audio object and the first position of each zombie in two per-test collections; the
 * sound and spawn-point assertions read these. RunUntil polls a condition frame by frame and fails
 * with the last log lines. Survival tests work on MultiplayerWaveManager and its zombieWaves; Wave
 * Survival tests work on m_WaveManager and its WaveList and read its IMGUI boxes through Box. The
 * last test follows the human and zombie spectator lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Survival, Wave Survival and the spectator lists through the example's match scene.</summary>
public class WaveTests : EngineTest {
	/// <summary>
	/// A set, so a sound object counts once however many frames it lives; Heard counts these
	/// objects by clip.
	/// </summary>
	readonly HashSet<AudioSource> heard = new HashSet<AudioSource>();
	/// <summary>
	/// TryAdd keeps the first position seen, so this is where a zombie appeared even after it walks
	/// away.
	/// </summary>
	readonly Dictionary<GameObject, Vector3> born = new Dictionary<GameObject, Vector3>();

	/// <summary>Runs frames, remembering every sound object Audio.PlaySound made and where each zombie appeared.</summary>
	void Run(float seconds) {
		// Subtracting 1e-4 keeps rounding in the running sum of FrameTime from adding one extra
		// frame when seconds is a whole number of frames.
		for (float t = 0; t < seconds - 1e-4f; t += EngineLoop.FrameTime) {
			EngineLoop.Step();
			foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
				if (a.gameObject.name.StartsWith("SOUND_")) heard.Add(a);
			foreach (MultiplayerAi z in UnityEngine.Object.FindObjectsOfType<MultiplayerAi>())
				born.TryAdd(z.gameObject, z.transform.position);
		}
	}

	void RunUntil(Func<bool> done, float max = 40f) {
		// The condition is checked before every frame and max is in seconds; the final assertion
		// checks again and shows the last five log lines on failure.
		for (float t = 0; t < max && !done(); t += EngineLoop.FrameTime) Run(EngineLoop.FrameTime);
		Assert.True(done(), "timed out; log: " + string.Join(" | ", Debug.Output.TakeLast(5)));
	}

	int Heard(AudioClip clip) { return heard.Count(a => a.clip == clip); }

	static string Box(string prefix) {
		// Gives the first drawn text starting with the prefix, or null when none is drawn; null
		// texts are skipped.
		return IMGUIHost.Drawn.Select(i => i.Text).FirstOrDefault(t => t != null && t.StartsWith(prefix));
	}

	static List<GameObject> Zombies() {
		// Only zombies with health above zero count, so one killed but not yet destroyed is left
		// out.
		return UnityEngine.Object.FindObjectsOfType<MultiplayerAi>().Where(z => z.health > 0).Select(z => z.gameObject).ToList();
	}

	void Kill(GameObject zombie) {
		// 1000 damage is credited to the local player; the short run lets the manager see the
		// death before the test checks it.
		zombie.GetComponent<MultiplayerAi>().DamageAI(1000, PhotonNetwork.player);
		Run(0.04f);
	}

	static int Count(Wave wave) { return wave.Ai.Sum(a => a.numberToSpawn); }

	/// <summary>The Survival match with a short countdown and perWave[i] zombies in wave i, spread over its kinds.</summary>
	static MultiplayerWaveManager Survival(int countdown, params int[] perWave) {
		Scenes.Build("match", "Survival");
		MultiplayerWaveManager m = MultiplayerWaveManager.instance;
		m.timeBetweenWaves = countdown;
		// Only the first perWave.Length waves are changed; the other waves keep the scene's
		// counts.
		for (int w = 0; w < perWave.Length; w++) SetCount(m.zombieWaves[w], perWave[w]);
		return m;
	}

	static void SetCount(Wave wave, int count) {
		int n = wave.Ai.Count;
		// The count is spread over the kinds, the first ones taking the remainder: 5 over 2 kinds
		// gives 3 and 2, 1 over 2 kinds gives 1 and 0.
		for (int i = 0; i < n; i++) wave.Ai[i].numberToSpawn = count / n + (i < count % n ? 1 : 0);
		// Kinds left at zero are dropped, so a wave lists only kinds that spawn.
		wave.Ai.RemoveAll(a => a.numberToSpawn == 0);
	}

	static m_WaveManager WaveSurvival(int firstAmount, float betweenSpawns) {
		Scenes.Build("match", "Wave Survival");
		m_WaveManager w = m_WaveManager.instance;
		// Only the first two waves are changed: the first gets the test's amount and the second a
		// single zombie, both with the same spawn interval.
		w.WaveList[0].SpawnAmount = firstAmount;
		w.WaveList[0].TimeBetweenSpawns = betweenSpawns;
		w.WaveList[1].SpawnAmount = 1;
		w.WaveList[1].TimeBetweenSpawns = betweenSpawns;
		return w;
	}

	[Fact]
	public void SurvivalCountsDownRunsEachWaveAndEndsAfterTheLast() {
		// A 3 s countdown, then two zombies in wave 1 and one in wave 2.
		MultiplayerWaveManager m = Survival(3, 2, 1);
		RoomMultiplayerMenu room = RoomMultiplayerMenu.instance;
		string msg1 = m.zombieWaves[0].msg, msg2 = m.zombieWaves[1].msg;
		// Wave 2's zombie comes straight ahead of the player's gun.
		m.zombieWaves[1].spawnPoints.RemoveAll(p => p.position.x != room.team_1.spawnPoint.position.x);
		Run(2.2f);
		// 2.2 s into the 3 s countdown the text reads 2 seconds, and no zombie exists yet.
		Assert.Equal("The next wave begins in 2 seconds.", m.timeBetweenWavesCountdownText.text);
		Assert.Equal("Wave#: 1/2", m.currentWaveText.text);
		Assert.Equal("Survivors alive: 1", m.survivorsAliveText.text);
		Assert.Equal("Kills: 0", m.killsText.text);
		Assert.Empty(m.aiAlive);
		// The player dies during the countdown, yet when the wave starts a player is back at team
		// 1's spawn point (checked below).
		room.Player.GetComponent<PlayerDamage>().ApplyDamage(1000);
		Run(0.1f);
		Assert.Equal("Survivors alive: 0", m.survivorsAliveText.text);

		RunUntil(() => m.aiAlive.Count == 2);
		Assert.False(m.timeBetweenWavesCountdownText.gameObject.activeSelf);
		Assert.True(m.waveMessagePopupText.gameObject.activeSelf);
		Assert.Equal(msg1, m.waveMessagePopupText.text);
		Assert.True(room.Player);
		Assert.Equal(room.team_1.teamName, PhotonNetwork.player.CustomProperties["TeamName"]);
		Assert.Equal(room.team_1.spawnPoint.position.x, room.Player.transform.position.x, 2);
		// The two wave-1 zombies appeared at two different points, each of them a wave spawn
		// point.
		Assert.Equal(2, m.aiAlive.Select(z => born[z]).Distinct().Count());
		Assert.All(m.aiAlive, z => Assert.Contains(m.waveSpawnPoints, p => p.position == born[z]));
		// The wave message is still up after 1.8 s and hidden 0.5 s later.
		Run(1.8f);
		Assert.True(m.waveMessagePopupText.gameObject.activeSelf);
		Run(0.5f);
		Assert.False(m.waveMessagePopupText.gameObject.activeSelf);
		Assert.Equal(1, Heard(m.startWaveSound));
		Assert.Equal(1, m.GetComponent<AudioSource>().playCount);
		Assert.Equal("Ai remaining: 2", m.aiRemainingText.text);
		Assert.Equal("Wave#: 1/2", m.currentWaveText.text);
		Assert.Equal("Survivors alive: 1", m.survivorsAliveText.text);

		Kill(m.aiAlive[0]);
		Assert.Equal("Ai remaining: 1", m.aiRemainingText.text);
		Assert.False(m.timeBetweenWavesCountdownText.gameObject.activeSelf);
		Kill(m.aiAlive[0]);
		// Killing the last wave-1 zombie starts the full 3 s countdown again and moves the HUD to
		// wave 2/2.
		Assert.True(m.timeBetweenWavesCountdownText.gameObject.activeSelf);
		Assert.Equal("The next wave begins in 3 seconds.", m.timeBetweenWavesCountdownText.text);
		Assert.Equal("Wave#: 2/2", m.currentWaveText.text);
		int starts = Heard(m.startWaveSound);
		RunUntil(() => m.aiAlive.Count == 1);
		Assert.Equal(msg2, m.waveMessagePopupText.text);
		Run(1.5f);
		Assert.Equal(starts + 1, Heard(m.startWaveSound));
		Assert.Equal(0, Heard(m.WaveMultiplayerWinSound));
		Assert.Equal("Wave#: 2/2", m.currentWaveText.text);

		// Holding the mouse button fires the player's gun at the wave-2 zombie placed straight
		// ahead, for at most 5 s.
		Input.Hold(KeyCode.Mouse0);
		RunUntil(() => m.aiAlive.Count == 0, 5f);
		Input.Release(KeyCode.Mouse0);
		Run(2f);
		Assert.Equal("Kills: 1", m.killsText.text);
		Assert.Equal(1, Heard(m.WaveMultiplayerWinSound));
		// After the last wave the list of waves is empty, the win sound has played once and the
		// HUD stays on wave 2/2.
		Assert.Empty(m.zombieWaves);
		Assert.False(m.timeBetweenWavesCountdownText.gameObject.activeSelf);
		Assert.Equal("Wave#: 2/2", m.currentWaveText.text);
		Assert.Equal("Ai remaining: 0", m.aiRemainingText.text);
		NoErrors();
	}

	[Fact]
	public void SurvivalResetRestoresEveryWaveAtWaveOne() {
		MultiplayerWaveManager m = Survival(2, 1, 1);
		// The backed-up counts are the scene's own; every wave there has more than one zombie, so
		// after Reset the waves cannot still hold the shrunk counts of 1.
		int[] full = m.BackUpListZombie.Select(Count).ToArray();
		string msg1 = m.zombieWaves[0].msg;
		RunUntil(() => m.aiAlive.Count == 1);
		Kill(m.aiAlive[0]);
		Assert.Single(m.zombieWaves);

		m.Reset();
		Run(0.1f);
		Assert.Equal(full, m.zombieWaves.Select(Count).ToArray());
		Assert.True(full.All(n => n > 1));
		Assert.Equal("Wave#: 1/2", m.currentWaveText.text);
		RunUntil(() => m.aiAlive.Count > 0);
		Assert.Equal(msg1, m.waveMessagePopupText.text);
	}

	[Fact]
	public void SurvivalSpawnsUpToMaxAiPerPlayer() {
		MultiplayerWaveManager m = Survival(2, 6, 1);
		// With maxAi 1 and a second player the limit is 2 zombies, although wave 1 has 6.
		RoomMultiplayerMenu.instance.maxAi = 1;
		PhotonNetwork.AddRemotePlayer("Friend");
		RunUntil(() => m.aiAlive.Count == 2);
		Run(1f);
		Assert.Equal(2, m.aiAlive.Count);
	}

	[Fact]
	public void SurvivalSpawnsOnlyOnTheMaster() {
		MultiplayerWaveManager m = Survival(2, 2, 1);
		// The remote player is the master, so the local client shows the wave message but spawns
		// nothing and leaves both waves in place.
		PhotonNetwork.AddRemotePlayer("Host", true);
		Run(4f);
		Assert.Equal(m.zombieWaves[0].msg, m.waveMessagePopupText.text);
		Assert.Empty(Zombies());
		Assert.Equal(2, m.zombieWaves.Count);
	}

	[Fact]
	public void SurvivalSpawnsNoMoreThanMaxAILimit() {
		MultiplayerWaveManager m = Survival(2, 6, 1);
		RoomMultiplayerMenu.instance.maxAi = 3;
		// maxAILimit 2 holds even though maxAi would allow 3.
		m.maxAILimit = 2;
		RunUntil(() => m.aiAlive.Count >= 2);
		Run(1f);
		Assert.Equal(2, m.aiAlive.Count);
	}

	[Fact]
	public void SurvivalUsesEverySpawnPointOnceBeforeRepeating() {
		MultiplayerWaveManager m = Survival(2);
		int n = m.waveSpawnPoints.Count;
		// Wave 1 gets twice as many zombies as there are points, so the first n zombies in aiAlive
		// must cover every point once and the next n cover them again.
		SetCount(m.zombieWaves[0], 2 * n);
		RoomMultiplayerMenu.instance.maxAi = 2 * n;
		RunUntil(() => m.aiAlive.Count == 2 * n);
		Vector3[] points = m.waveSpawnPoints.Select(p => p.position).OrderBy(p => p.x).ToArray();
		Assert.Equal(points, m.aiAlive.Take(n).Select(z => born[z]).OrderBy(p => p.x));
		Assert.Equal(points, m.aiAlive.Skip(n).Select(z => born[z]).OrderBy(p => p.x));
	}

	[Fact]
	public void SurvivalStartsTheNextWaveOnlyWhenTheWaveIsSpawnedAndDead() {
		MultiplayerWaveManager m = Survival(2, 3, 1);
		// Three zombies with room for two: the wave's Ai list empties once the third has spawned,
		// but the next wave waits until all three are dead.
		RoomMultiplayerMenu.instance.maxAi = 2;
		RunUntil(() => m.aiAlive.Count == 2);
		Run(1f);
		Kill(m.aiAlive[0]);
		Assert.Equal(2, m.aiAlive.Count);
		Assert.Empty(m.zombieWaves[0].Ai);
		Kill(m.aiAlive[0]);
		Assert.Equal(2, m.zombieWaves.Count);
		Assert.False(m.timeBetweenWavesCountdownText.gameObject.activeSelf);
		Kill(m.aiAlive[0]);
		Assert.Single(m.zombieWaves);
		Assert.True(m.timeBetweenWavesCountdownText.gameObject.activeSelf);
	}

	[Fact]
	public void EachWaveManagerRunsOnlyInItsMode() {
		Scenes.Build("match", "Wave Survival");
		Run(2f);
		Assert.False(MultiplayerWaveManager.instance.enabled);
		// The engine is reset between the two builds, so the second check sees only the Survival
		// scene.
		EngineLoop.Reset();
		Scenes.Build("match", "Survival");
		Run(2f);
		Assert.False(m_WaveManager.instance.enabled);
		Assert.True(MultiplayerWaveManager.instance.enabled);
	}

	[Fact]
	public void WaveSurvivalCountsDownSpawnsFromItsFolderAndRestarts() {
		m_WaveManager w = WaveSurvival(2, 1f);
		Assert.Equal("Starting Wave In : 10", Box("Starting Wave In"));
		Run(3f);
		Assert.Equal("Starting Wave In : 7", Box("Starting Wave In"));
		RunUntil(() => Heard(Audio.instance.WaveStart) == 1);
		Assert.Empty(Zombies());
		// Expected names are the prefabs in the folder named by the first wave, with the "(Clone)"
		// suffix of instances.
		string[] kinds = Resources.LoadAll<GameObject>("WaveAI/" + w.WaveList[0].Folder).Select(g => g.name + "(Clone)").ToArray();
		Vector3[] spawns = GameObject.FindGameObjectsWithTag("waveSpawn").Select(g => g.transform.position).ToArray();
		RunUntil(() => Zombies().Count == 1);
		float first = Time.time;
		RunUntil(() => Zombies().Count == 2);
		// With 1 s between spawns the second zombie appears 0.9 to 1.1 s after the first.
		Assert.InRange(Time.time - first, 0.9f, 1.1f);
		Assert.All(Zombies(), z => Assert.Contains(z.name, kinds));
		Assert.All(Zombies(), z => Assert.Contains(born[z], spawns));
		// The box shows kills over the wave's amount, so it starts at 0/2.
		Assert.Equal("Zombies (0/2)", Box("Zombies"));
		Assert.Equal("Wave (1/2)", Box("Wave ("));

		Kill(Zombies()[0]);
		Assert.Equal("Zombies (1/2)", Box("Zombies"));
		Kill(Zombies()[0]);
		Assert.Equal(1, Heard(Audio.instance.WaveEnd));
		Assert.Equal("Starting Wave In : 10", Box("Starting Wave In"));
		RunUntil(() => Zombies().Count == 1);
		Assert.Equal("Wave (2/2)", Box("Wave ("));
		Assert.Equal(0, Heard(Audio.instance.WinSound));

		Kill(Zombies()[0]);
		Assert.Equal("CONGRATS, COMPLETED!!!", Box("CONGRATS"));
		Assert.Equal(1, Heard(Audio.instance.WinSound));
		// Finishing the last wave also stores 1 under the "Win" player pref.
		Assert.Equal(1, PlayerPrefs.GetInt("Win"));
		// About 5 s after the win a 10 s restart countdown shows, then wave 1 starts again from 0
		// kills.
		Run(5.2f);
		Assert.Equal("Restarting In (10)", Box("Restarting In"));
		RunUntil(() => Zombies().Count == 1);
		Assert.Equal("Wave (1/2)", Box("Wave ("));
		Assert.Equal("Zombies (0/2)", Box("Zombies"));
	}

	[Fact]
	public void WaveSurvivalKeepsUnderTheSceneAndPlayerCaps() {
		// The live count is maxAi times the number of players, held under MaxCapPerScene: 1×1
		// gives 1, 1×2 gives 2, 3×2 is held at 2, and a cap of 3 gives 3.
		m_WaveManager w = WaveSurvival(8, 0.2f);
		w.TimeBetweenWaves = 0.5f;
		w.MaxCapPerScene = 2;
		RoomMultiplayerMenu.instance.maxAi = 1;
		Run(7f);
		Assert.Single(Zombies());
		PhotonNetwork.AddRemotePlayer("Friend");
		Run(6f);
		Assert.Equal(2, Zombies().Count);
		RoomMultiplayerMenu.instance.maxAi = 3;
		Run(6f);
		Assert.Equal(2, Zombies().Count);
		w.MaxCapPerScene = 3;
		Run(6f);
		Assert.Equal(3, Zombies().Count);
		Assert.Equal(3, w.CurrentAliveAmount);
	}

	[Fact]
	public void WaveSurvivalSkipsBlankFolderNames() {
		m_WaveManager w = WaveSurvival(8, 0.1f);
		w.MaxCapPerScene = 10;
		RoomMultiplayerMenu.instance.maxAi = 10;
		// The example's two kinds, each in a folder of its own.
		Resources.Register("WaveAI/WALKERS/Zombie", Resources.Load<GameObject>("WaveAI/NORMAL/Zombie"));
		Resources.Register("WaveAI/GUNNERS/ZombieGunner", Resources.Load<GameObject>("WaveAI/NORMAL/ZombieGunner"));
		// Empty names before, between and after the commas are skipped; all 8 zombies spawn, of
		// both kinds, with no errors logged.
		w.WaveList[0].Folder = ",WALKERS,,GUNNERS,";
		RunUntil(() => w.CurrentSpawnAmount == 8);
		Run(0.1f);
		NoErrors();
		Assert.Equal(new[] { "Zombie(Clone)", "ZombieGunner(Clone)" }, Zombies().Select(z => z.name).Distinct().OrderBy(n => n));
		Assert.Equal(8, Zombies().Count);
	}

	[Fact]
	public void WaveSurvivalResumesWhenTheRemoteMasterLeaves() {
		// We join a room whose master is remote; its Sync tells us wave 1 is at 1 of 3 spawned.
		Scenes.Match("Wave Survival");
		PhotonPlayer host = PhotonNetwork.AddRemotePlayer("Host", true);
		Run(0.1f);
		m_WaveManager w = m_WaveManager.instance;
		w.SyncActualData(0, 3, 1, 1, true, false, 0, 10f, false, false, 10f, 5, 1, false);
		Run(3f);
		Assert.Empty(Zombies());
		// With the host gone the local client is master and spawns the 2 zombies still missing
		// from wave 1's 3.
		PhotonNetwork.RemoveRemotePlayer(host);
		Assert.True(PhotonNetwork.isMasterClient);
		Run(3f);
		Assert.Equal(2, Zombies().Count);
		Assert.Equal(3, w.CurrentSpawnAmount);

		// A new remote master finished the game and was restarting when it left.
		host = PhotonNetwork.AddRemotePlayer("Host2", true);
		w.SyncActualData(1, 5, 5, 0, false, true, 5, 3f, true, false, 10f, 5, 0, true);
		PhotonNetwork.RemoveRemotePlayer(host);
		Run(1f);
		// The restart countdown goes on from the synced state, and then wave 1 of 2 starts with 3
		// zombies.
		Assert.Equal("Restarting In (2)", Box("Restarting In"));
		RunUntil(() => Box("Zombies") == "Zombies (0/3)");
		Assert.Equal("Wave (1/2)", Box("Wave ("));
	}

	[Fact]
	public void SpectatorListsFollowSpawnsAndDeaths() {
		MultiplayerWaveManager m = Survival(2, 2, 1);
		RoomMultiplayerMenu room = RoomMultiplayerMenu.instance;
		WaveHumanSpectatorManager humans = WaveHumanSpectatorManager.instance;
		WaveZombieSpectatorManager zombies = WaveZombieSpectatorManager.instance;
		GameObject first = room.Player;
		// The destroyed first player stays in the list until the second player dies, after which
		// the list is empty.
		humans.PlayerSpawned(first);
		Assert.Equal(new[] { first }, humans.players);
		PhotonNetwork.Destroy(first);
		Run(0.1f);
		room.SpawnPlayer(room.team_2.teamName);
		GameObject second = room.Player;
		Assert.Equal(2, humans.players.Count);
		second.GetComponent<PlayerDamage>().ApplyDamage(1000);
		Run(0.1f);
		Assert.Empty(humans.players);

		// When the wave starts the player is back and is the only human, and the zombie list
		// matches aiAlive.
		RunUntil(() => m.aiAlive.Count == 2);
		Assert.Equal(new[] { room.Player }, humans.players);
		Assert.Equal(m.aiAlive, zombies.players);
		GameObject dead = m.aiAlive[0];
		Kill(dead);
		Assert.Equal(m.aiAlive, zombies.players);
		Assert.DoesNotContain(dead, zombies.players);
		// An id that belongs to no zombie adds nothing, so the one living zombie stays the only
		// entry.
		zombies.ZombieSpawned(987654);
		Assert.Single(zombies.players);
	}
}
