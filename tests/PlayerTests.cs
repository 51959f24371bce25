/*
 * Runs the match scene in a chosen mode and drives the local player with simulated keys, mouse
 * buttons and axes. It then reads back weapon state, the IMGUI calls the HUD made, played clip
 * names, health, and Photon properties and RPCs. Match builds the scene and returns the player's
 * WeaponManager. Press, Hold and Take advance the loop by a set time after the input, and Until
 * steps frame by frame up to a cap. Park and Bot freeze bots at chosen spots so shots and blasts
 * land where the checks expect. Tests change the static allowed-weapons string after the match
 * starts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The player's weapons, movement and damage, and their rules, through the example's match scene and the keys a player presses.</summary>
public class PlayerTests : EngineTest
{
	/// <summary>
	/// The notice the HUD draws when the room's allowed list leaves out a slot's weapon.
	/// </summary>
	const string Refused = "This Weapon Is Disabled In This Room !!!";

	/// <summary>
	/// Both properties are looked up on each read. Manager searches the whole player hierarchy for
	/// the WeaponManager.
	/// </summary>
	static GameObject Player { get { return RoomMultiplayerMenu.instance.Player; } }

	static WeaponManager Manager { get { return Player.GetComponentInChildren<WeaponManager>(); } }

	static WeaponManager Match(string mode)
	{
		Scenes.Build("match", mode);
		return Manager;
	}

	static Animation Anim(Component c) { return c.GetComponent<Animation>(); }

	static void Press(KeyCode key, float seconds = 0.04f)
	{
		// Taps the key once, then advances the engine by the given seconds.
		Input.Press(key);
		EngineLoop.Run(seconds);
	}

	// The slot's number key, then the switch time.
	static WeaponScript Take(int slot)
	{
		// Slots 0..8 map to Alpha1..Alpha9 by adding to the enum, and slot 9 uses Alpha0. For
		// example, Take(2) presses Alpha3. The extra 0.1 s past SwitchTime lets the swap finish
		// before the slot's weapon is returned.
		Press(slot == 9 ? KeyCode.Alpha0 : KeyCode.Alpha1 + slot, Manager.SwitchTime + 0.1f);
		return Manager.allWeapons[slot];
	}

	static void Hold(KeyCode key, float seconds)
	{
		Input.Hold(key);
		EngineLoop.Run(seconds);
		// Releasing is followed by one more step so the release is processed before the test reads
		// state.
		Input.Release(key);
		EngineLoop.Step();
	}

	static void Until(System.Func<bool> done)
	{
		// The loop stops after at most 200 frames. The assert then fails the test if the condition
		// never came true.
		for (int i = 0; i < 200 && !done(); i++) EngineLoop.Step();
		Assert.True(done());
	}

	// The HUD's ammo box, bottom right.
	static string Ammo()
	{
		// Returns the text of the last Box in Drawn whose top is 35 px above the screen bottom.
		return IMGUIHost.Drawn.Last(i => i.Kind == "Box" && i.Rect.y == Screen.height - 35).Text;
	}

	static bool Shown(string text) { return IMGUIHost.Drawn.Any(i => i.Text == text); }

	static int Kills() { return (int)PhotonNetwork.player.CustomProperties["Kills"]; }

	// Holds a bot still at a spot (null: far off the line of fire).
	static MultiplayerAi Park(MultiplayerAi bot, Vector3? at)
	{
		// The AI script is disabled and the agent stopped before the move, so the bot neither
		// walks nor attacks.
		bot.enabled = false;
		bot.GetComponent<NavMeshAgent>().isStopped = true;
		// With no spot given, x is 90 plus 3 m per last digit of the view ID, at z 90. View ID
		// 1003 gives x 99. Bots sharing that digit share a spot.
		bot.transform.position = at ?? new Vector3(90 + 3 * (bot.GetComponent<PhotonView>().viewID % 10), 1, 90);
		return bot;
	}

	// The room's bots (YouVsBots), parked away.
	static MultiplayerAi[] ParkBots()
	{
		MultiplayerAi[] bots = Object.FindObjectsOfType<MultiplayerAi>();
		foreach (MultiplayerAi bot in bots) Park(bot, null);
		return bots;
	}

	// A still bot of the example's prefab.
	static MultiplayerAi Bot(Vector3 at, string prefab = "Bots/Bot")
	{
		// Going through PhotonNetwork gives the bot a PhotonView, which Park reads for the
		// fallback spot.
		return Park(PhotonNetwork.Instantiate(prefab, at, Quaternion.identity, 0).GetComponent<MultiplayerAi>(), at);
	}

	// ---- weapon switching ----

	[Fact]
	public void FirstWeaponIsTakenAndANumberKeySwitchesAfterSwitchTime()
	{
		WeaponManager manager = Match("DM");
		AudioSource audio = manager.GetComponent<AudioSource>();
		WeaponScript first = manager.allWeapons[0], second = manager.allWeapons[1];
		// After the match starts, slot 0 is out: TakeIn has played, along with one take-in sound.
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);
		Assert.Contains("TakeIn", Anim(first).Played);
		Assert.Equal(1, audio.playCount);
		Assert.Same(manager.takeInAudio, audio.lastPlayed);

		// This press lasts 0.1 s short of SwitchTime. The old weapon has played TakeOut but stays
		// active until the next 0.2 s carries past SwitchTime.
		Press(KeyCode.Alpha2, manager.SwitchTime - 0.1f);
		Assert.Equal("TakeOut", Anim(first).Played.Last());
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);
		EngineLoop.Run(0.2f);
		Assert.False(first.gameObject.activeSelf);
		Assert.True(second.gameObject.activeSelf);
		Assert.Equal("TakeIn", Anim(second).Played.Last());
		Assert.Equal(2, audio.playCount);
		Assert.Same(second, manager.SelectedWeapon);
		NoErrors();
	}

	[Fact]
	public void RoomRefusedSlotShowsNoticeAndWheelSkipsIt()
	{
		WeaponManager manager = Match("DM");
		// WEP03 is left out after the match has started, and the refusal still applies at the key
		// press.
		RoomMultiplayerMenu.roomAllowedWeapons = "[WEP01][WEP02][WEP04][WEP05]";
		Press(KeyCode.Alpha3, 0.7f);
		Assert.True(Shown(Refused));
		Assert.Equal(0, manager.index);
		Assert.False(manager.allWeapons[2].gameObject.activeSelf);
		Assert.True(manager.allWeapons[0].gameObject.activeSelf);

		Take(1);
		// From slot 1, M moves forward and skips refused slot 2, landing on 3. N comes back to 1,
		// and a positive scroll step then does what M did.
		Press(KeyCode.M, 0.7f);
		Assert.Equal(3, manager.index);
		Assert.True(manager.allWeapons[3].gameObject.activeSelf);
		Press(KeyCode.N, 0.7f);
		Assert.Equal(1, manager.index);
		Input.SetAxis("Mouse ScrollWheel", 0.1f);
		EngineLoop.Step();
		Input.SetAxis("Mouse ScrollWheel", 0f);
		EngineLoop.Run(0.7f);
		Assert.Equal(3, manager.index);
		Assert.True(manager.allWeapons[3].gameObject.activeSelf);
		Assert.False(manager.allWeapons[1].gameObject.activeSelf);
	}

	[Fact]
	public void NumberKeyPastTheLastWeaponSwitchesNothing()
	{
		WeaponManager manager = Match("DM");
		// Removing eight entries from index 2 leaves two slots. Alpha3 then points past the list:
		// nothing changes and no error is logged.
		manager.allWeapons.RemoveRange(2, 8);
		Press(KeyCode.Alpha3, 0.7f);
		Assert.Equal(0, manager.index);
		Assert.Same(Take(1), manager.SelectedWeapon);
		NoErrors();
	}

	[Fact]
	public void SlotTenStaysLockedWithoutThePortalUrl()
	{
		WeaponManager manager = Match("DM");
		// Ten slots, all allowed by the room: only the page URL check is left to refuse slot 10.
		List<WeaponScript> spare = manager.availableWeapons.Where(w => !manager.allWeapons.Contains(w)).ToList();
		// Five weapons are appended, first the spare ones not yet in a slot, then slots 1 onward,
		// so some entries may repeat.
		manager.allWeapons.AddRange(spare.Concat(manager.allWeapons.Skip(1)).Take(5));
		RoomMultiplayerMenu.roomAllowedWeapons = RoomMultiplayerMenu.AllWeapons;
		// The engine's page URL is empty, so slot 10 gets the full-game notice instead of the room
		// refusal.
		Assert.Equal("", Application.absoluteURL);

		Press(KeyCode.Alpha0, 0.7f);
		Assert.True(Shown("This Weapon Is Available Only At FULL Game !!!"));
		Assert.Equal(0, manager.index);
		Assert.False(manager.allWeapons[9].gameObject.activeSelf);
		Take(8);
		Assert.Equal(8, manager.index);
		// From slot 8, M skips the locked slot 9 and wraps around to slot 0.
		Press(KeyCode.M, 0.7f);
		Assert.Equal(0, manager.index);
		Assert.True(manager.allWeapons[0].gameObject.activeSelf);
	}

	// ---- HUD ----

	[Fact]
	public void HudCountsShellsGrenadesAndShowsKnifeAndWeaponBar()
	{
		WeaponManager manager = Match("DM");
		// The top bar draws one Box per slot above y 30, in slot order, each with its weapon name.
		Assert.Equal(manager.allWeapons.Select(w => w.weaponName),
			IMGUIHost.Drawn.Where(i => i.Kind == "Box" && i.Rect.y < 30).Select(i => i.Text));

		Take(1);
		// The top bar lights the weapon in hand alone.
		Assert.Equal(new[] { "Shotgun" }, IMGUIHost.Drawn.Where(i => i.Kind == "Box" && i.Rect.y < 30 && i.Color.a > 0.5f).Select(i => i.Text));
		// The shotgun shows loaded shells, then clips. One shot takes 8 to 7, and a 2.1 s reload
		// refills to 8 while using a clip.
		Assert.Equal("8 | 4", Ammo());
		Press(KeyCode.Mouse0);
		Assert.Equal("7 | 4", Ammo());
		Press(KeyCode.R, 2.1f);
		Assert.Equal("8 | 3", Ammo());

		Take(2);
		// The launcher shows a single count, and the knife shows infinity.
		Assert.Equal("5", Ammo());
		Press(KeyCode.Mouse0);
		Assert.Equal("4", Ammo());

		Take(3);
		Assert.Equal("∞", Ammo());
	}

	[Fact]
	public void MachineGunAmmoShowsItsOwnBulletsAndClips()
	{
		WeaponManager manager = Match("DM");
		// Slot 0 starts at 30 bullets and 5 clips, and a 0.2 s press fires once. Slot 4 is also
		// MACHINE_GUN type and shows its own counts, not slot 0's.
		Assert.Equal("30 | 5", Ammo());
		Press(KeyCode.Mouse0, 0.2f);
		Assert.Equal("29 | 5", Ammo());
		Take(1);
		Take(4);
		Assert.Equal(WeaponScript.gunType.MACHINE_GUN, manager.allWeapons[4].GunType);
		Assert.Equal("5 | 5", Ammo());
	}

	[Fact]
	public void ReloadWithNoClipsLeftDoesNothing()
	{
		WeaponManager manager = Match("DM");
		WeaponScript gun = manager.allWeapons[0];
		// With no clips, R waits past reloadTime yet bullets stay at 29 and no Reload clip plays.
		// Firing still works afterwards.
		gun.machineGun.clips = 0;
		Press(KeyCode.Mouse0, 0.2f);
		Press(KeyCode.R, gun.machineGun.reloadTime + 0.5f);
		Assert.Equal(29, gun.machineGun.bulletsLeft);
		Assert.Equal("29 | 0", Ammo());
		Assert.DoesNotContain("Reload", Anim(gun).Played);
		Press(KeyCode.Mouse0, 0.2f);
		Assert.Equal(28, gun.machineGun.bulletsLeft);
	}

	// ---- firing ----

	[Fact]
	public void GunsFireAtTheirRateWithSpreadAndReloadAfterReloadTime()
	{
		WeaponManager manager = Match("DM");
		WeaponScript gun = manager.allWeapons[0];
		// Bullets that drop onto the floor far off are gone before the burst ends: keep each one seen.
		var seen = new HashSet<Bullet>();
		Input.Hold(KeyCode.Mouse0);
		// Fifty single steps with the trigger held give 9 to 11 shots at the gun's rate, each a
		// Bullet whose shooter is the player.
		for (int i = 0; i < 50; i++) {
			EngineLoop.Step();
			seen.UnionWith(Object.FindObjectsOfType<Bullet>());
		}
		Input.Release(KeyCode.Mouse0);
		EngineLoop.Step();
		int shots = 30 - gun.machineGun.bulletsLeft;
		Assert.InRange(shots, 9, 11);
		Bullet[] bullets = seen.ToArray();
		Assert.Equal(shots, bullets.Length);
		Assert.All(bullets, b => Assert.Same(Player, b.shooter));
		// Every bullet points within 1.5 times errorAngle of world forward, and the directions are
		// not all equal, so spread is applied.
		Assert.All(bullets, b => Assert.InRange(Vector3.Angle(Vector3.forward, b.transform.forward), 0f, gun.errorAngle * 1.5f));
		Assert.True(bullets.Select(b => b.transform.forward).Distinct().Count() > 1);
		NoErrors();

		// Just short of reloadTime the count is unchanged. 0.4 s later the magazine is full and
		// one clip of the five is gone.
		Press(KeyCode.R, gun.machineGun.reloadTime - 0.2f);
		Assert.Equal(30 - shots, gun.machineGun.bulletsLeft);
		EngineLoop.Run(0.4f);
		Assert.Equal(30, gun.machineGun.bulletsLeft);
		Assert.Equal(4, gun.machineGun.clips);

		// After the pause no earlier Bullet remains, so one shell is seen to spawn exactly
		// ShotGun.fractions pellets.
		EngineLoop.Run(3.5f);
		WeaponScript shotgun = Take(1);
		Press(KeyCode.Mouse0);
		Assert.Equal(shotgun.ShotGun.fractions, Object.FindObjectsOfType<Bullet>().Length);
		Assert.Equal(7, shotgun.ShotGun.bulletsLeft);
		NoErrors();
	}

	[Fact]
	public void GrenadeFliesExplodesOnImpactDamagesAndPushes()
	{
		WeaponManager manager = Match("DM");
		// The crate is centred at z 15 and 1 m deep, so its near face is at z 14.5, which the
		// explosion check brackets. The parked bot stands 0.1 m in front of that face.
		var wall = new GameObject("Crate");
		wall.transform.position = new Vector3(10, 1.5f, 15);
		Prefabs.Box(wall, Vector3.zero, new Vector3(2, 3, 1));
		Rigidbody crate = wall.AddComponent<Rigidbody>();
		MultiplayerAi bot = Bot(new Vector3(14, 1, 14.4f));
		WeaponScript launcher = Take(2);

		Press(KeyCode.Mouse0, 0.04f);
		// One shot leaves 4 of the 5 rounds. The Projectile exists, but no ExplosionDamage does
		// yet.
		Assert.Equal(4, launcher.grenadeLauncher.ammoCount);
		Projectile grenade = Object.FindObjectOfType<Projectile>();
		Assert.NotNull(grenade);
		Assert.Null(Object.FindObjectOfType<ExplosionDamage>());
		Until(() => Object.FindObjectOfType<ExplosionDamage>() != null);
		Assert.InRange(Object.FindObjectOfType<ExplosionDamage>().transform.position.z, 14f, 14.6f);
		EngineLoop.Step();
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(grenade == null);
		// The bot is hurt but survives, the crate is pushed in +z, and the thrower keeps full hp.
		Assert.InRange(bot.health, 1f, 90f);
		Assert.True(crate.velocity.z > 0);
		Assert.Equal(100f, Player.GetComponent<PlayerDamage>().currentHp);
	}

	[Fact]
	public void BlastFallsOffToNothingAtTheEdgeAndSparesTheThrowerInDM()
	{
		WeaponManager manager = Match("DM");
		WeaponScript launcher = Take(2);
		// Straight down onto the floor 2 m ahead of the player, whose legs are 1.5 m from the blast.
		launcher.firePoint.position = new Vector3(10, 1.5f, 12);
		launcher.firePoint.rotation = Quaternion.Euler(90, 0, 0);
		// The blast lands at z 12. Bot edge is 4.9 m away and takes only 4 to 20 damage, while bot
		// outside is 5.8 m off and takes none, so the reach lies between the two distances.
		MultiplayerAi edge = Bot(new Vector3(10, 1, 16.9f));
		MultiplayerAi outside = Bot(new Vector3(15.8f, 1, 12));

		Press(KeyCode.Mouse0, 0.3f);
		Assert.InRange(Object.FindObjectOfType<ExplosionDamage>().transform.position.z, 11.9f, 12.1f);
		Assert.InRange(100f - edge.health, 4f, 20f);
		Assert.Equal(100f, outside.health);
		Assert.Equal(100f, Player.GetComponent<PlayerDamage>().currentHp);
		NoErrors();
	}

	[Fact]
	public void KnifeHurtsOnlyWhatIsInReach()
	{
		WeaponManager manager = Match("DM");
		WeaponScript knife = Take(3);
		// At z 11.7 the swing lands once for knife.damage. Moved to z 12.4, the next swing leaves
		// health where it was.
		MultiplayerAi bot = Bot(new Vector3(10, 1, 11.7f));
		Press(KeyCode.Mouse0, knife.knife.fireRate + 0.1f);
		Assert.Equal(100f - knife.knife.damage, bot.health);
		bot.transform.position = new Vector3(10, 1, 12.4f);
		Press(KeyCode.Mouse0, knife.knife.fireRate + 0.1f);
		Assert.Equal(100f - knife.knife.damage, bot.health);
		NoErrors();
	}

	[Fact]
	public void BulletsDealBodyAndHeadDamageCountTheKillOnceAndShowTheHitMarker()
	{
		WeaponManager manager = Match("YouVsBots");
		// The mode's own bots are parked away, then the first is brought back in line at z 16.
		// With errorAngle at 0, each shot flies straight.
		MultiplayerAi bot = ParkBots()[0];
		WeaponScript gun = manager.allWeapons[0];
		gun.errorAngle = 0;
		Bullet bullet = Resources.Load<GameObject>("Bullet").GetComponent<Bullet>();
		Park(bot, new Vector3(10, 1, 16));
		GameObject marker = RoomMultiplayerMenu.instance.HitMarker;

		// A bot already at 0 (as after a shell's first killing pellet) counts no second kill.
		bot.health = 0;
		Press(KeyCode.Mouse0, 0.2f);
		Assert.Equal(0, Kills());
		bot.health = 100;
		Press(KeyCode.Mouse0, 0.1f);
		// A body hit on a live bot takes AIDamageMin and shows the hit marker, which hides within
		// 0.2 s.
		Assert.Equal(100f - bullet.AIDamageMin, bot.health);
		Assert.True(marker.activeSelf);
		EngineLoop.Run(0.2f);
		Assert.False(marker.activeSelf);
		Assert.Equal(0, Kills());

		// The head: a hit that does not kill takes the body's damage, the killing one the head's.
		bot.transform.position = new Vector3(10, 0.7f, 16);
		// Starting at HeadShotDamageMin + 5, the first head hit takes only AIDamageMin. The second
		// kills, counts one kill and destroys the bot. With head 50 and body 20, health goes 55,
		// then 35, then -15.
		bot.health = bullet.HeadShotDamageMin + 5;
		Press(KeyCode.Mouse0, 0.1f);
		Assert.Equal(bullet.HeadShotDamageMin + 5 - bullet.AIDamageMin, bot.health);
		Assert.Equal(0, Kills());
		Press(KeyCode.Mouse0, 0.1f);
		Assert.Equal(5 - bullet.AIDamageMin, bot.health);
		Assert.Equal(1, Kills());
		Assert.True(bot == null);
		// Bullet and MultiplayerAi.ApplyNetworkScore each add this point today: at least one.
		Assert.True((int)PhotonNetwork.room.CustomProperties["Team1Score"] >= 1);
		NoErrors();
	}

	[Fact]
	public void OwnBulletsNeverHurtThePlayer()
	{
		WeaponManager manager = Match("DM");
		WeaponScript gun = manager.allWeapons[0];
		gun.errorAngle = 0;
		// The fire point sits in front of the player, facing back at them. The shot is spent, yet
		// leaves no Bullet and no damage.
		gun.firePoint.position = new Vector3(10, 1.5f, 13);
		gun.firePoint.rotation = Quaternion.Euler(0, 180, 0);
		Press(KeyCode.Mouse0, 0.1f);
		Assert.Equal(29, gun.machineGun.bulletsLeft);
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Assert.Equal(100f, Player.GetComponent<PlayerDamage>().currentHp);
	}

	[Fact]
	public void BulletHurtsAnotherPlayerThroughHitBoxAndFlashesItsProtection()
	{
		WeaponManager manager = Match("DM");
		manager.allWeapons[0].errorAngle = 0;
		// The second character is made with plain Instantiate and its weapons switched off. Its
		// SpawnProtection renderer starts fully transparent.
		GameObject other = Object.Instantiate(Resources.Load<GameObject>("Characters/Team2/Raider"), new Vector3(10, 1, 15), Quaternion.identity);
		other.GetComponentInChildren<WeaponManager>().gameObject.SetActive(false);
		Renderer flash = other.GetComponentInChildren<SpawnProtection>().GetComponent<Renderer>();
		EngineLoop.Step();
		Assert.Equal(0f, flash.material.color.a);

		Press(KeyCode.Mouse0, 0.06f);
		// Through its hit box the bullet takes BulletDamageMin. The flash alpha rises above 0.5
		// and falls back to 0 within 0.3 s.
		Assert.Equal(100f - Resources.Load<GameObject>("Bullet").GetComponent<Bullet>().BulletDamageMin, other.GetComponent<PlayerDamage>().currentHp);
		Assert.True(flash.material.color.a > 0.5f);
		EngineLoop.Run(0.3f);
		Assert.Equal(0f, flash.material.color.a);
	}

	// ---- weapon animations and scope ----

	[Fact]
	public void FireAndReloadClipsFollowShotsAndReloadTimeAndScopeHidesTheSniper()
	{
		WeaponManager manager = Match("DM");
		WeaponScript gun = manager.allWeapons[0];
		Hold(KeyCode.Mouse0, 0.5f);
		// Each shot in the half-second hold plays one Fire clip.
		Assert.Equal(30 - gun.machineGun.bulletsLeft, Anim(gun).Played.Count(n => n == "Fire"));

		WeaponScript shotgun = Take(1);
		Press(KeyCode.Mouse0);
		Press(KeyCode.R);
		Assert.Equal("Reload", Anim(shotgun).Played.Last());
		// The Reload speed is set so the clip spans reloadTime: speed is clip length divided by
		// reloadTime, so a 1.5 s clip with a 3 s reload runs at 0.5.
		Assert.Equal(Anim(shotgun)["Reload"].clip.length / shotgun.ShotGun.reloadTime, Anim(shotgun)["Reload"].speed, 3);

		EngineLoop.Run(2f);
		WeaponScript sniper = Take(4);
		Press(KeyCode.Mouse0);
		Assert.Equal("Fire", Anim(sniper).Played.Last());
		Press(KeyCode.R, 6f);
		Assert.False(Anim(sniper).isPlaying);
		// After its last Fire, the sniper reload plays a start clip, four middle clips and an end
		// clip, then stops.
		Assert.Equal(new[] { "Reload_1_3", "Reload_2_3", "Reload_2_3", "Reload_2_3", "Reload_2_3", "Reload_3_3" },
			Anim(sniper).Played.Skip(Anim(sniper).Played.LastIndexOf("Fire") + 1));

		GameObject model = sniper.GetComponent<SniperScope>().objectsToDeactivate[0];
		// Holding the right button aims: the scope texture is drawn and the first listed model
		// object is hidden. Releasing undoes both.
		Input.Hold(KeyCode.Mouse1);
		EngineLoop.Run(0.1f);
		Assert.True(sniper.aimed);
		Assert.Contains(IMGUIHost.Drawn, i => i.Kind == "DrawTexture" && i.Text == "SniperScope");
		Assert.False(model.activeSelf);
		Input.Release(KeyCode.Mouse1);
		EngineLoop.Run(0.1f);
		Assert.DoesNotContain(IMGUIHost.Drawn, i => i.Kind == "DrawTexture");
		Assert.True(model.activeSelf);
	}

	// ---- movement and body animation ----

	[Fact]
	public void KeysMoveThePlayerWithTheirBodyClipsAndHandsFollowTheWeapon()
	{
		Match("DM");
		Transform body = Player.transform;
		CharacterAnimation character = Player.GetComponentInChildren<CharacterAnimation>();
		List<string> played = Anim(character).Played;
		Vector3 from = body.position;

		Input.Hold(KeyCode.W);
		EngineLoop.Run(0.5f);
		// Walking covers about 2 m in 0.5 s. Shift doubles that, and crouching halves it, as the
		// later ranges check.
		Assert.InRange(body.position.z - from.z, 1.8f, 2.2f);
		Assert.Equal("WalkFront", played.Last());
		Input.Hold(KeyCode.LeftShift);
		from = body.position;
		EngineLoop.Run(0.5f);
		Assert.InRange(body.position.z - from.z, 3.6f, 4.4f);
		Assert.Equal("RunFront", played.Last());
		Input.Release(KeyCode.LeftShift);
		Input.Release(KeyCode.W);
		// Each side key held for 0.1 s sets its walk clip. With no key held, the body idles one
		// step later.
		var sides = new Dictionary<KeyCode, string> { { KeyCode.A, "WalkLeft" }, { KeyCode.D, "WalkRight" }, { KeyCode.S, "WalkBack" } };
		foreach (KeyValuePair<KeyCode, string> side in sides) {
			Input.Hold(side.Key);
			EngineLoop.Run(0.1f);
			Assert.Equal(side.Value, played.Last());
			Input.Release(side.Key);
		}
		EngineLoop.Step();
		Assert.Equal("StayIdle", played.Last());

		Input.Hold(KeyCode.C);
		EngineLoop.Step();
		Assert.Equal("CrouchIdle", played.Last());
		from = body.position;
		Input.Hold(KeyCode.W);
		EngineLoop.Run(0.5f);
		Assert.Equal("CrouchFront", played.Last());
		Assert.InRange(body.position.z - from.z, 0.8f, 1.2f);
		Input.Release(KeyCode.W);
		Input.Release(KeyCode.C);

		// The hand clip follows the state: GunIdle with the rifle, Null while prone, and KnifeIdle
		// once the knife is out.
		Assert.Equal("GunIdle", character.animationForHands);
		Press(KeyCode.Z);
		Assert.True(Player.GetComponent<FPScontroller>().prone);
		Assert.Equal("Null", character.animationForHands);
		Press(KeyCode.Z);
		Take(3);
		Assert.Equal("KnifeIdle", character.animationForHands);

		from = body.position;
		Press(KeyCode.Space, 0.2f);
		// A jump lifts the body over 0.5 m in 0.2 s and plays JumpPose. A second later it is back
		// at the start height to two decimals, idling.
		Assert.True(body.position.y > from.y + 0.5f);
		Assert.Equal("JumpPose", played.Last());
		EngineLoop.Run(1f);
		Assert.Equal(from.y, body.position.y, 2);
		Assert.Equal("StayIdle", played.Last());
	}

	[Fact]
	public void BodyClipsPlayWithoutAWeaponManager()
	{
		Match("DM");
		CharacterAnimation character = Player.GetComponentInChildren<CharacterAnimation>();
		// With weaponManager null, the body clips still play and no error is logged.
		character.weaponManager = null;
		Input.Hold(KeyCode.W);
		EngineLoop.Run(0.2f);
		Assert.Equal("WalkFront", Anim(character).Played.Last());
		NoErrors();
	}

	// ---- weapon pickup ----

	[Fact]
	public void WalkingOntoTheItemMakesItThePickAndFTakesItIntoTheSlot()
	{
		WeaponManager manager = Match("DM");
		WeaponPickUp pickUp = Player.GetComponent<WeaponPickUp>();
		GameObject item = Object.FindObjectOfType<WeaponItem>().gameObject;
		WeaponScript held = manager.allWeapons[0];

		Input.Hold(KeyCode.D);
		// Walking right passes over the item, which selects it and then clears it. Walking back
		// selects it again before F.
		Until(() => pickUp.WeaponToPick == item);
		Until(() => pickUp.WeaponToPick == null);
		Input.Release(KeyCode.D);
		Input.Hold(KeyCode.A);
		Until(() => pickUp.WeaponToPick == item);
		Input.Release(KeyCode.A);

		// F puts the item's weapon into slot 0 and takes it out after SwitchTime. The item is
		// destroyed, the pick is cleared, and the HUD shows the new name with full ammo.
		Press(KeyCode.F, manager.SwitchTime + 0.1f);
		WeaponScript taken = manager.allWeapons[0];
		Assert.Equal(Prefabs.ItemWeapon, taken.weaponName);
		Assert.True(taken.gameObject.activeSelf);
		Assert.False(held.gameObject.activeSelf);
		Assert.True(item == null);
		Assert.Null(pickUp.WeaponToPick);
		Assert.Equal("30 | 5", Ammo());
		Assert.True(Shown(Prefabs.ItemWeapon));
	}

	// ---- flashlight ----

	[Fact]
	public void GTurnsTheFlashlightOnAndOffWithAClick()
	{
		Match("DM");
		Flashlight torch = Player.GetComponentInChildren<Flashlight>();
		AudioSource click = torch.GetComponent<AudioSource>();
		Assert.False(torch.flashLight.enabled);
		// Each G press toggles the light and plays OnOffAudio once.
		Press(KeyCode.G);
		Assert.True(torch.flashLight.enabled);
		Assert.Equal(1, click.playCount);
		Assert.Same(torch.OnOffAudio, click.lastPlayed);
		Press(KeyCode.G);
		Assert.False(torch.flashLight.enabled);
		Assert.Equal(2, click.playCount);
	}

	// ---- player damage and death ----

	[Fact]
	public void BotBulletsAndMeleeLowerHpAndDeathRemovesThePlayer()
	{
		Match("YouVsBots");
		GameObject player = Player;
		PlayerDamage damage = player.GetComponent<PlayerDamage>();
		// The first of the mode's bots is parked, to serve later as the melee attacker.
		MultiplayerAi melee = ParkBots()[0];

		// The gunner is enabled 6 m ahead. Within 1.5 s its shots lower hp by a whole multiple of
		// AIDamageMin.
		MultiplayerAi gunner = Bot(new Vector3(10, 1, 16), "ZombieGunner");
		gunner.enabled = true;
		EngineLoop.Run(1.5f);
		Assert.True(damage.currentHp < 100f);
		Assert.Equal(0f, (100f - damage.currentHp) % Resources.Load<GameObject>("Bullet").GetComponent<Bullet>().AIDamageMin);
		Park(gunner, null);

		float hp = damage.currentHp;
		// Placed 1.2 m away, the melee bot takes between MinDamage and MaxDamage in a second, and
		// the player stays on the spectator list.
		Park(melee, new Vector3(10, 1, 11.2f)).enabled = true;
		EngineLoop.Run(1f);
		Assert.InRange(hp - damage.currentHp, melee.MinDamage, melee.MaxDamage);
		Assert.Contains(player, WaveHumanSpectatorManager.instance.players);

		// From 1 hp the next hit kills: the player object is destroyed, the room's Player reads
		// null, and the spectator list drops it.
		damage.currentHp = 1;
		EngineLoop.Run(2f);
		Assert.True(player == null);
		Assert.True(RoomMultiplayerMenu.instance.Player == null);
		Assert.DoesNotContain(WaveHumanSpectatorManager.instance.players, p => p == player);
	}

	[Fact]
	public void HitsOnAnotherClientsCopyGoToItsOwnerAndReplayedShotsHurtNobody()
	{
		Match("TDM");
		// A remote Team2 player owns a network copy of a Team2 character, which is registered as
		// spawned.
		PhotonPlayer owner = PhotonNetwork.AddRemotePlayer("Friend");
		owner.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "TeamName", "Team2" } });
		GameObject copy = PhotonNetwork.Instantiate("Characters/Team2/Raider", new Vector3(20, 1, 20), Quaternion.identity, 0);
		copy.GetComponent<PhotonView>().ownerId = owner.ID;
		copy.GetComponentInChildren<WeaponManager>().gameObject.SetActive(false);
		WaveHumanSpectatorManager.instance.PlayerSpawned(copy);
		PlayerDamage damage = copy.GetComponent<PlayerDamage>();
		GameObject explosion = Resources.Load<GameObject>("Explosion");

		// A blast here: the copy takes its team from its owner, so only another team's copy is hit.
		Object.Instantiate(explosion, new Vector3(20, 1, 18), Quaternion.identity);
		EngineLoop.Run(0.1f);
		// Damage to the copy is not applied locally. It goes to the owner as ApplyDamage RPCs.
		Assert.NotEmpty(owner.ReceivedRpcs);
		Assert.All(owner.ReceivedRpcs, rpc => Assert.StartsWith("ApplyDamage(", rpc));
		int sent = owner.ReceivedRpcs.Count;
		// Once the owner switches to Team1, a second blast at the same spot sends nothing more.
		owner.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "TeamName", "Team1" } });
		EngineLoop.Step();
		Object.Instantiate(explosion, new Vector3(20, 1, 18), Quaternion.identity);
		EngineLoop.Run(0.1f);
		Assert.Equal(sent, owner.ReceivedRpcs.Count);

		// A bot's melee on the master.
		Bot(new Vector3(20, 1, 21.2f)).enabled = true;
		// The bot's hit also arrives at the owner as an RPC, while the copy's own hp stays at 100.
		Until(() => owner.ReceivedRpcs.Count > sent);
		Assert.Equal(100f, damage.currentHp);

		// The copy replays its owner's shot into the local player: it shows, but hurts nobody.
		Transform firePoint = copy.GetComponent<PlayerNetworkController>().weaponSync.firePoint;
		firePoint.position = new Vector3(10, 1.6f, 13);
		firePoint.rotation = Quaternion.Euler(0, 180, 0);
		// The RPC goes to all with argument 0, firing from a point just in front of the local
		// player and aimed back at it.
		copy.GetPhotonView().RPC("RemoteMachineGun", PhotonTargets.All, 0f);
		EngineLoop.Run(0.06f);
		Assert.True(Player.GetComponentInChildren<SpawnProtection>().GetComponent<Renderer>().material.color.a > 0.5f);
		Assert.Equal(100f, Player.GetComponent<PlayerDamage>().currentHp);
	}
}
