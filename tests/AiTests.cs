/*
 * Drives the example's scenes frame by frame and checks enemy behaviour in single player and in
 * networked rooms: chasing, striking, shooting, reacting, dying into ragdolls and scoring kills.
 * Each test builds a scene with Scenes.Build and cuts the enemies down to the ones under study
 * with OnlyEnemies or OneBot. It then advances time through Run, which records every AudioSource
 * that has played and every Bullet into the shared seen list. Heard and the bullet queries read
 * that list afterwards, so they count everything since the test began, including objects already
 * destroyed. Clips reads the clip names the enemy's Animation has recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Single-player AI and networked AI, through the example's scenes and prefabs.</summary>
public class AiTests : EngineTest {
	/// <summary>
	/// Holds each noticed sound source and bullet once. Nothing clears it, so counts taken after
	/// EngineLoop.Reset still include the earlier scene.
	/// </summary>
	readonly List<Component> seen = new List<Component>();

	// Runs frames (at most seconds, or until the condition holds), noting every sound and bullet.
	void Run(float seconds, Func<bool> until = null) {
		// The 1e-4 slack stops float drift from adding a frame. With a 0.02 s frame, 0.1 s should
		// be five steps, but five summed 0.02s can land just under 0.1 and would otherwise allow a
		// sixth.
		for (float t = 0; t < seconds - 1e-4f; t += EngineLoop.FrameTime) {
			EngineLoop.Step();
			// Sampling after each step catches bullets and sounds that vanish in a later frame;
			// anything created and destroyed within one step is missed. Sources that never played
			// are skipped through playCount.
			foreach (Component c in Object.FindObjectsOfType<AudioSource>().Where(s => s.playCount > 0).Cast<Component>()
				.Concat(Object.FindObjectsOfType<Bullet>()))
				if (!seen.Contains(c)) seen.Add(c);
			// The condition is checked after the frame is recorded, so the frame where it first
			// holds still counts. Predicates that always return false only observe each frame for
			// the full time.
			if (until != null && until()) return;
		}
	}

	int Heard(string clip) {
		// Counts sources, not plays: a source that played twice counts once, and one whose latest
		// clip has another name not at all. The prefix match also takes names such as
		// ZombieAttack2.
		return seen.OfType<AudioSource>().Count(s => s.lastPlayed.name.StartsWith(clip));
	}

	static T Near<T>(Vector3 p) where T : Component {
		// First throws when no such component exists, so picking an enemy by place needs one in
		// the scene.
		return Object.FindObjectsOfType<T>().OrderBy(c => Vector3.Distance(c.transform.position, p)).First();
	}

	static List<string> Clips(Component ai) {
		// Clip names in the order played, which the asserts compare as sequences.
		return ai.GetComponentInChildren<Animation>().Played;
	}

	static GameObject Player { get { return RoomMultiplayerMenu.instance.Player; } }

	static float Hp(GameObject player) { return player.GetComponent<PlayerDamage>().currentHp; }

	static GameObject Wall(Vector3 at, Vector3 size) {
		var wall = new GameObject("Wall");
		wall.transform.position = at;
		Prefabs.Box(wall, Vector3.zero, size);
		return wall;
	}

	// Single player: only the given enemies stay in the scene.
	static void OnlyEnemies(params AI[] keep) {
		foreach (AI ai in Object.FindObjectsOfType<AI>())
			if (!keep.Contains(ai)) Object.Destroy(ai.gameObject);
	}

	// YouVsBots: one bot stays, at the given place.
	static MultiplayerAi OneBot(Vector3 at) {
		// Needs at least one bot: on an empty list alive[0] throws. The list is trimmed as well as
		// the objects destroyed, so room.aiAlive holds just the survivor at once.
		List<GameObject> alive = RoomMultiplayerMenu.instance.aiAlive;
		foreach (GameObject extra in alive.Skip(1)) PhotonNetwork.Destroy(extra);
		alive.RemoveRange(1, alive.Count - 1);
		alive[0].transform.position = at;
		return alive[0].GetComponent<MultiplayerAi>();
	}

	static randomTexture Ragdoll(Vector3 near) {
		// Matches by name prefix, so a clone suffix still matches, then takes the nearest to near
		// so that two ragdolls are told apart by where they fell.
		return Object.FindObjectsOfType<randomTexture>().Where(r => r.name.StartsWith("ZombieRagdoll"))
			.OrderBy(r => Vector3.Distance(r.transform.position, near)).First();
	}

	[Fact]
	public void SinglePlayerEnemiesChaseStrikeAndShootThePlayer() {
		Scenes.Build("single", "SpWave");
		AI walker = Near<AI>(new Vector3(10, 1, 24)), gunner = Near<AI>(new Vector3(4, 1, 25));
		OnlyEnemies(walker, gunner);
		// The gunner is moved to (30,1,16) so it engages from a distance while the walker closes
		// in.
		gunner.transform.position = new Vector3(30, 1, 16);
		GameObject player = Player;

		Run(8, () => Clips(walker).Contains("ZombieAttack"));
		Assert.Equal(new[] { "ZombieRun", "ZombieWalk", "ZombieAttack" }, Clips(walker));
		Assert.True(Vector3.Distance(walker.transform.position, player.transform.position) <= 1.5f);
		// The strike sound is expected between 0.4 and 0.6 s after the attack clip starts: none at
		// once, none after 0.4 s, one after a further 0.2 s.
		Assert.Equal(0, Heard("ZombieAttack"));
		Run(0.4f);
		Assert.Equal(0, Heard("ZombieAttack"));
		Run(0.2f);
		Assert.Equal(1, Heard("ZombieAttack"));

		// The gunner stopped within its range and fired one spree through its WeaponSync, then reloaded.
		List<Bullet> shots = seen.OfType<Bullet>().Where(b => b.shooter == gunner.gameObject).ToList();
		// The bullets' count and damage also feed the health check below. With three bullets of
		// BulletDamageMin 10 and a walker damage of 20, the player would end on 100 - 30 - 20 =
		// 50.
		Assert.Equal(gunner.bulletsPerSpree, shots.Count);
		Assert.Contains("ZombieReload", Clips(gunner));
		Assert.True(Vector3.Distance(gunner.transform.position, player.transform.position) <= 8.01f);
		// The strike dealt the walker's damage.
		Assert.Equal(100 - shots.Count * shots[0].BulletDamageMin - walker.damage, Hp(player));

		// Each shouted once on coming near.
		Run(3);
		// Exactly two aggro sources are expected, one per enemy.
		Assert.Equal(2, Heard("ZombieAggro"));

		// The player's bullet hurts the walker.
		WeaponScript gun = player.GetComponentInChildren<WeaponManager>().allWeapons[0];
		// Zero spread and aiming firePoint at the walker make the shot land. The expected loss is
		// taken from AIDamageMin of the gunner's first bullet.
		gun.errorAngle = 0;
		gun.firePoint.LookAt(walker.transform);
		Input.Press(KeyCode.Mouse0);
		Run(0.1f);
		Assert.Equal(100 - (int)shots[0].AIDamageMin, walker.health);
	}

	[Fact]
	public void PatrollingEnemyWandersAndIgnoresThePlayerBehindAWall() {
		Scenes.Build("single", "SpClearArea");
		AI walker = Near<AI>(new Vector3(10, 1, 24));
		OnlyEnemies(walker);
		walker.distanceToNextPatrolPoint = 5; // short legs keep it within its aggro radius
		// The wall, 60 wide and 1 thick at z = 12, stands between the walker near z = 24 and the
		// player, so the walker cannot see the player.
		GameObject wall = Wall(new Vector3(10, 2, 12), new Vector3(60, 4, 1));
		var destinations = new HashSet<Vector3>();
		NavMeshAgent agent = walker.GetComponent<NavMeshAgent>();

		// The predicate records each destination while a path exists and returns false, so all 3 s
		// run. Two or more distinct points show the walker moved between patrol targets.
		Run(3, () => { if (agent.hasPath) destinations.Add(agent.destination); return false; });
		Assert.True(destinations.Count >= 2, "wandered to " + destinations.Count + " points");
		Assert.Equal(AI.States.Idle, walker.state);
		Assert.Null(walker.objectToAttack);
		Assert.Equal(0, Heard("ZombieAggro"));

		Object.Destroy(wall);
		// Within 0.1 s of the wall going, the walker must be in Attack with the player as its
		// target.
		Run(0.1f);
		Assert.Equal(AI.States.Attack, walker.state);
		Assert.Same(Player, walker.objectToAttack);
		Run(8, () => Vector3.Distance(walker.transform.position, Player.transform.position) <= 1.5f);
		Assert.True(Vector3.Distance(walker.transform.position, Player.transform.position) <= 1.5f);
		Assert.Equal(1, Heard("ZombieAggro"));
	}

	[Fact]
	public void AttackIsCalledOffWhenTheTargetLeavesReach() {
		Scenes.Build("single", "SpWave");
		AI walker = Near<AI>(new Vector3(10, 1, 24));
		OnlyEnemies(walker);
		Run(8, () => Clips(walker).Contains("ZombieAttack"));
		// The player is moved far out of reach to (10,1,-30). Within 1 s no strike sound may play,
		// and the last clip must be the run clip.
		Player.transform.position = new Vector3(10, 1, -30);
		Run(1);
		Assert.Equal(0, Heard("ZombieAttack"));
		Assert.Equal("ZombieRun", Clips(walker).Last());

		// Reset starts a fresh engine for the networked scene, but seen keeps the first half's
		// entries, so the later Heard count covers both halves.
		EngineLoop.Reset();
		Scenes.Build("match", "YouVsBots");
		MultiplayerAi bot = OneBot(new Vector3(10, 1, 16));
		GameObject player = Player;
		Run(8, () => Clips(bot).Contains("ZombieAttack"));
		player.transform.position = new Vector3(10, 1, -30);
		Run(1);
		// Full health shows the strike the bot had started dealt nothing once the player left.
		Assert.Equal(100, Hp(player));
		Assert.Equal(0, Heard("ZombieAttack"));
	}

	[Fact]
	public void BlastThatDoesNotKillMakesEnemiesReactAndTheKillingBlastLeavesTexturedRagdolls() {
		Scenes.Build("single", "SpClearArea");
		// Only melee walkers, those with usesGuns false, are taken, two of them.
		AI[] walkers = Object.FindObjectsOfType<AI>().Where(a => !a.usesGuns).Take(2).ToArray();
		OnlyEnemies(walkers);
		GameObject explosion = Resources.Load<GameObject>("Explosion");
		Run(0.1f);
		for (int i = 0; i < 2; i++) {
			walkers[i].transform.position = new Vector3(40 + 2 * i, 1, 40);
			// Texture indices 0 and 1 let each ragdoll be matched to its walker; bodies keeps the
			// exact Texture objects for a same-instance check.
			walkers[i].GetComponent<randomTexture>().applyNewTexture(i);
		}
		Texture[] bodies = walkers.Select(w => w.GetComponent<randomTexture>().body.material.mainTexture).ToArray();
		// The first blast at (41,1,44) is about 4.1 units from each walker at (40,1,40) and
		// (42,1,40). It must wound them (health 1 to 99), play the react clip and set the player
		// as their target.
		Object.Instantiate(explosion, new Vector3(41, 1, 44), Quaternion.identity);
		Run(0.1f);
		foreach (AI walker in walkers) {
			Assert.InRange(walker.health, 1, 99);
			Assert.Contains("ZombieReact", Clips(walker));
			Assert.Same(Player, walker.objectToAttack);
		}
		Assert.True(Heard("ZombieReact") >= 2);

		Vector3[] places = walkers.Select(w => w.transform.position).ToArray();
		// The second blast at (41,1,40) is 1 unit from each walker and must kill both.
		Object.Instantiate(explosion, new Vector3(41, 1, 40), Quaternion.identity);
		Run(0.1f);
		for (int i = 0; i < 2; i++) {
			// Unity's overloaded == makes a destroyed component compare equal to null.
			Assert.True(walkers[i] == null, "walker " + i + " is gone");
			randomTexture ragdoll = Ragdoll(places[i]);
			// The ragdoll must appear within 0.01 of where the walker stood and carry the same
			// texture index and Texture instance.
			Assert.True(Vector3.Distance(ragdoll.transform.position, places[i]) < 0.01f);
			Assert.Equal(i, ragdoll.activeTexture);
			Assert.Same(bodies[i], ragdoll.body.material.mainTexture);
		}
	}

	[Fact]
	public void EnemyShotFromAfarGoesForTheShooterOnceItHasReacted() {
		Scenes.Build("single", "SpClearArea");
		AI walker = Near<AI>(new Vector3(60, 1, 60));
		OnlyEnemies(walker);
		// Beyond its aggro radius: the hit alone sets it on the player, after the react clip.
		walker.ApplyDamage(10);
		Run(0.6f);
		Assert.Equal(AI.States.Attack, walker.state);
	}

	[Fact]
	public void EnemyWithSeveralAttackClipsPlaysEachWithItsOwnSettings() {
		Scenes.Build("single", "SpWave");
		AI walker = Near<AI>(new Vector3(10, 1, 24));
		OnlyEnemies(walker);
		Animation animation = walker.GetComponentInChildren<Animation>();
		// The clips are named ZombieAttack0.5, ZombieAttack2 and ZombieAttack3, with speeds
		// matching the suffix, so a played name identifies its settings. Each is added to the
		// Animation so it can be played by that name.
		walker.attackClips = new[] { 0.5f, 2f, 3f }.Select(s => new AttackClip { animationClip = Art.Clip("ZombieAttack" + s),
			wrapMode = WrapMode.Once, speed = s, secondsToDoAttack = 0.5f }).ToArray();
		foreach (AttackClip c in walker.attackClips) animation.AddClip(c.animationClip, c.animationClip.name);
		// Stops after three attack plays in all, which may repeat one clip, so the check runs over
		// the distinct names that did play.
		Run(8, () => Clips(walker).Count(c => c.StartsWith("ZombieAttack")) == 3);
		// Each clip played got its own speed.
		foreach (string name in Clips(walker).Where(c => c.StartsWith("ZombieAttack")).Distinct())
			Assert.Equal(walker.attackClips.Single(c => c.animationClip.name == name).speed, animation[name].speed);
	}

	[Fact]
	public void SinglePlayerEnemyRemovesItselfInARoom() {
		Scenes.Build("match", "YouVsBots");
		// A single-player enemy prefab spawned into a room must lose its AI component within 1 s,
		// stay where it was put and log no error.
		GameObject walker = Object.Instantiate(Resources.Load<GameObject>("Enemies/Walker"), new Vector3(10, 1, 14), Quaternion.identity);
		Run(1);
		Assert.Null(walker.GetComponent<AI>());
		Assert.Equal(new Vector3(10, 1, 14), walker.transform.position);
		NoErrors();
	}

	[Fact]
	public void MasterDrivesBotsToChaseStrikeShootAndDie() {
		Scenes.Build("match", "YouVsBots");
		RoomMultiplayerMenu room = RoomMultiplayerMenu.instance;
		MultiplayerAi bot = OneBot(new Vector3(10, 1, 24));
		GameObject player = Player;

		// Chase and melee: each hit takes MinDamage..MaxDamage.
		var hits = new List<float>();
		float hp = Hp(player);
		// Every drop in the player's health between frames is logged as one hit. The predicate
		// returns false, so the full 8 s run.
		Run(8, () => { if (Hp(player) != hp) { hits.Add(hp - Hp(player)); hp = Hp(player); } return false; });
		Assert.Same(player, bot.objectToAttack);
		Assert.Equal("ZombieWalk", Clips(bot).First());
		Assert.NotEmpty(hits);
		Assert.All(hits, h => Assert.InRange(h, bot.MinDamage, bot.MaxDamage));
		Assert.Equal(hits.Count, Heard("ZombieAttack"));
		Assert.Equal(1, Heard("ZombieAggro"));

		// A hit that does not kill: the hit marker, health, the react clip and sound.
		bot.DamageAI(20, PhotonNetwork.player);
		Assert.True(room.HitMarker.activeSelf);
		Assert.Equal(80, bot.health);
		Run(0.1f);
		Assert.Equal("ZombieReact", Clips(bot).Last());
		Assert.Equal(1, Heard("ZombieReact"));

		// The killing hit.
		bot.GetComponent<randomTexture>().applyNewTexture(1);
		// Registering the bot with the spectator manager lets the test check that its death
		// removes it from that list.
		WaveZombieSpectatorManager.instance.ZombieSpawned(bot.photonView.viewID);
		Vector3 place = bot.transform.position;
		// The GameObject is kept because bot itself is destroyed; body == null then checks
		// destruction through Unity's overloaded equality.
		GameObject body = bot.gameObject;
		bot.DamageAI(100, PhotonNetwork.player);
		Run(0.1f);
		Assert.True(body == null);
		Assert.Equal(1, Ragdoll(place).activeTexture);
		Assert.DoesNotContain(body, WaveZombieSpectatorManager.instance.players);
		Assert.DoesNotContain(body, room.aiAlive);
		// aiAlive still holds exactly one entry and it is not the dead body, so another bot with a
		// MultiplayerAi has taken its place.
		Assert.Single(room.aiAlive);
		Assert.NotNull(room.aiAlive[0].GetComponent<MultiplayerAi>());
		Assert.Equal(1, (int)PhotonNetwork.room.CustomProperties["Team1Score"]);

		// A gun bot fires a spree once its ray reaches the player.
		room.aiAlive[0].transform.position = new Vector3(60, 1, 90);
		hp = Hp(player);
		GameObject gunner = PhotonNetwork.Instantiate("ZombieGunner", new Vector3(20, 1, 10), Quaternion.identity, 0);
		Run(3);
		List<Bullet> shots = seen.OfType<Bullet>().Where(b => b.shooter == gunner).ToList();
		Assert.Equal(3, shots.Count);
		Assert.All(shots, b => Assert.True(b.firedByAi));
		// Each of the three AI bullets takes AIDamageMin; with an AIDamageMin of 10 the player
		// would drop by 30.
		Assert.Equal(hp - 3 * shots[0].AIDamageMin, Hp(player));
		// Skip(1) drops the gunner's first clip; exactly an attack and then a reload must follow.
		Assert.Equal(new[] { "ZombieAttack", "ZombieReload" }, Clips(gunner.GetComponent<MultiplayerAi>()).Skip(1));
	}

	[Fact]
	public void GunBotFiresAtThePlayerInFrontOfItAcrossTheOrigin() {
		Scenes.Build("match", "YouVsBots");
		OneBot(new Vector3(60, 1, 90));
		// The player ahead of it, though their positions point apart from the origin.
		Player.transform.position = new Vector3(3, 1, 10);
		// Gunner and player share z = 10, so the player lies 11 units along +x from the gunner
		// while their positions sit on opposite sides of the origin. A full spree of three bullets
		// is expected.
		GameObject gunner = PhotonNetwork.Instantiate("ZombieGunner", new Vector3(-8, 1, 10), Quaternion.identity, 0);
		Run(3);
		Assert.Equal(3, seen.OfType<Bullet>().Count(b => b.shooter == gunner));
	}

	[Fact]
	public void BotTakesTheNearestSurvivor() {
		Scenes.Build("match", "YouVsBots");
		MultiplayerAi bot = OneBot(new Vector3(10, 1, 24));
		PhotonNetwork.AddRemotePlayer("Friend");
		// After the player: one nearer the bot, the friend nearer still, one gone.
		GameObject[] others = new[] { new Vector3(10, 1, 14), new Vector3(14, 1, 20), new Vector3(12, 1, 22) }
			.Select(p => PhotonNetwork.Instantiate("Characters/Team1/Ranger", p, Quaternion.identity, 0)).ToArray();
		foreach (GameObject other in others) WaveHumanSpectatorManager.instance.PlayerSpawned(other);
		GameObject friend = others[1];
		// Distances from the bot at (10,1,24): 10 to (10,1,14), about 5.66 to the friend at
		// (14,1,20) and about 2.83 to the destroyed one at (12,1,22). The friend is therefore the
		// nearest one left.
		PhotonNetwork.Destroy(others[2]);
		Run(0.02f);
		// Back in Idle without a target, it takes the nearest.
		bot.objectToAttack = null;
		bot.state = AiStates.Idle;
		Run(0.02f);
		Assert.Same(friend, bot.objectToAttack);

		Run(5, () => Hp(friend) < 100);
		Assert.Same(friend, bot.objectToAttack);
		Assert.True(Hp(friend) < 100);
		Assert.Equal(100, Hp(Player));
	}

	[Fact]
	public void KillScoresForTheKillersTeam() {
		Scenes.Build("match", "YouVsBots");
		RoomMultiplayerMenu room = RoomMultiplayerMenu.instance;
		// The player is destroyed and respawned on team_3 so a point for the local kill can be
		// told apart from team 1.
		PhotonNetwork.Destroy(room.Player);
		Run(0.02f);
		room.SpawnPlayer(room.team_3.teamName);
		PhotonPlayer friend = PhotonNetwork.AddRemotePlayer("Friend");

		// Needs at least two bots at the start; 1000 damage kills outright. Only one point is
		// expected, to team 3; the friend's kill raises none of the three scores.
		room.aiAlive[0].GetComponent<MultiplayerAi>().DamageAI(1000, PhotonNetwork.player);
		room.aiAlive[1].GetComponent<MultiplayerAi>().DamageAI(1000, friend);
		Run(0.1f);
		Assert.Equal(new[] { 0, 0, 1 }, new[] { "Team1Score", "Team2Score", "Team3Score" }
			.Select(k => (int)PhotonNetwork.room.CustomProperties[k]));
	}
}
