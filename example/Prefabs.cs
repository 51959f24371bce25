// The prefabs the game loads from Resources, built once per engine reset as assets (not in the scene):
//   Characters/Team1..3/<name>  the players (two each and "Example"): Soldier, Ranger / Raider, Scout /
//                               Ghoul, Stalker
//   Bots/Bot                    the YouVsBots bot (RoomMultiplayerMenu.botPrefab): a networked zombie
//                               with a marker (FloatingImage) showing its name while it sees the player
//   Zombie, ZombieGunner        Survival's zombie kinds (loaded by their names at the root)
//   WaveAI/NORMAL/Zombie, WaveAI/NORMAL/ZombieGunner   Wave Survival's kinds (m_WaveManager)
//   ZombieRagdoll               what a dead zombie turns into (loaded by its name at the root)
//   Enemies/Walker, Enemies/Gunner   single-player enemies (AI)
//   Bullet, Grenade, Explosion, Ground (the bullet's impact on objects tagged "Ground"),
//   Items/Assault Rifle         a WeaponItem (the weapon of that name waits in each player's WeaponManager)
// Layout: a character's pivot is the middle of its body (it stands at y = 1) and bots stand at the same
// height. Its CharacterController covers the legs up to just above the pivot (height 1.1, center
// -0.45): that box on the root (tagged "Player") meets the AI's line of sight at pivot height, and the
// point a bot's marker looks at (position + height - 0.2) lies in the upper hit box. The hit boxes
// (tagged "Capsule", with HitBox) stick out of it, so bullets fired at a player's body hit them; fire
// points sit inside their owner's boxes, where rays do not hit them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Prefabs
{
	public const string ItemWeapon = "Assault Rifle";

	public static void Register()
	{
		if (Resources.Load<GameObject>("Bots/Bot")) return;
		using (EngineLoop.Assets()) {
			skins = Skins();
			GameObject impact = Impact();
			GameObject bullet = Bullet(impact);
			GameObject explosion = Explosion();
			GameObject grenade = Grenade(explosion);
			GameObject ragdoll = Ragdoll();
			Resources.Register("Ground", impact);
			Resources.Register("Bullet", bullet);
			Resources.Register("Explosion", explosion);
			Resources.Register("Grenade", grenade);
			Resources.Register(ragdoll.name, ragdoll);

			string[][] names = { new[] { "Soldier", "Ranger" }, new[] { "Raider", "Scout" }, new[] { "Ghoul", "Stalker" } };
			for (int team = 1; team <= 3; team++) {
				foreach (string name in names[team - 1])
					Resources.Register("Characters/Team" + team + "/" + name, Character(name, team, bullet, grenade));
				Resources.Register("Characters/Team" + team + "/Example", Character("Example", team, bullet, grenade));
			}

			Resources.Register("Bots/Bot", Marked(Bot("Bot", false, bullet, ragdoll)));
			GameObject zombie = Bot("Zombie", false, bullet, ragdoll), gunner = Bot("ZombieGunner", true, bullet, ragdoll);
			Resources.Register(zombie.name, zombie);
			Resources.Register(gunner.name, gunner);
			Resources.Register("WaveAI/NORMAL/" + zombie.name, zombie);
			Resources.Register("WaveAI/NORMAL/" + gunner.name, gunner);
			Resources.Register("Enemies/Walker", Enemy("Walker", false, bullet, ragdoll));
			Resources.Register("Enemies/Gunner", Enemy("Gunner", true, bullet, ragdoll));
			Resources.Register("Items/" + ItemWeapon, Item(ItemWeapon));
		}
	}

	// ---- shared helpers (the scenes use them too) ----

	public static GameObject Make(string name, GameObject parent, Vector3 localPosition, bool active = true)
	{
		var go = new GameObject(name);
		if (!active) go.SetActive(false);
		if (parent) go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
	{
		var box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	static Animation Animated(GameObject go, params AnimationClip[] clips)
	{
		var animation = go.AddComponent<Animation>();
		foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
		animation.clip = clips[0];
		return animation;
	}

	static GameObject Model(GameObject parent, string material)
	{
		var model = Make("Model", parent, Vector3.zero);
		model.AddComponent<MeshRenderer>().sharedMaterial = new Material(material);
		return model;
	}

	// A gun that only spawns bullets (the AI's, and a player's third-person copy).
	static WeaponSync Gun(GameObject parent, string name, Vector3 localPosition, GameObject bullet)
	{
		var gun = Make(name, parent, localPosition);
		var sync = gun.AddComponent<WeaponSync>();
		sync.firePoint = Make("FirePoint", gun, new Vector3(0, 0, 0.1f)).transform;
		sync.bullet = bullet;
		return sync;
	}

	// ---- bullets, grenade, effects ----

	static GameObject Impact()
	{
		var impact = Make("Ground", null, Vector3.zero);
		impact.AddComponent<AudioSource>();
		impact.AddComponent<PlayRandomSound>().audioClips = new[] { Art.Sound("ImpactGround1", 0.3f), Art.Sound("ImpactGround2", 0.3f) };
		impact.AddComponent<EnableRandomChild>();
		for (int i = 1; i <= 2; i++) Model(Make("Hole" + i, impact, Vector3.zero, false), "BulletHole");
		impact.AddComponent<WaitForDestroy>().lifeTime = 2f;
		return impact;
	}

	static GameObject Bullet(GameObject impact)
	{
		var bullet = Make("Bullet", null, Vector3.zero);
		bullet.AddComponent<Bullet>().impactObjects = new List<GameObject> { impact };
		return bullet;
	}

	static GameObject Explosion()
	{
		var explosion = Make("Explosion", null, Vector3.zero);
		explosion.AddComponent<ParticleSystem>();
		explosion.AddComponent<AudioSource>();
		explosion.AddComponent<PlayRandomSound>().audioClips = new[] { Art.Sound("Explosion", 1.5f) };
		explosion.AddComponent<ExplosionDamage>().explosionPower = 500f;
		return explosion;
	}

	static GameObject Grenade(GameObject explosion)
	{
		var grenade = Make("Grenade", null, Vector3.zero);
		grenade.AddComponent<Rigidbody>();
		Box(grenade, Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f));
		var projectile = grenade.AddComponent<Projectile>();
		projectile.explosion = explosion;
		projectile.objectsToDestroy = new GameObject[0];
		var smoke = Make("Smoke", grenade, Vector3.zero);
		smoke.AddComponent<ParticleSystem>();
		smoke.AddComponent<DestroyAfter>().destroyAfter = 3f;
		return grenade;
	}

	static GameObject Item(string weaponName)
	{
		var item = Make(weaponName, null, Vector3.zero);
		Box(item, Vector3.zero, new Vector3(0.8f, 0.8f, 0.8f), true);
		item.AddComponent<MeshRenderer>().sharedMaterial = new Material("WeaponItem");
		item.AddComponent<WeaponItem>();
		return item;
	}

	// ---- the players ----

	static GameObject Character(string name, int team, GameObject bullet, GameObject grenade)
	{
		var root = Make(name, null, Vector3.zero);
		root.tag = "Player";
		root.AddComponent<PhotonView>();
		var controller = root.AddComponent<CharacterController>();
		controller.height = 1.1f;
		controller.center = new Vector3(0, -0.45f, 0);
		controller.radius = 0.4f;
		root.AddComponent<FPScontroller>();
		root.AddComponent<PlayerDamage>();
		root.AddComponent<WeaponPickUp>();
		root.AddComponent<m_CharacterData>().Icon = Art.Sprite(name + "Icon");
		var network = root.AddComponent<PlayerNetworkController>();
		network.grenadeProjectile = grenade;
		network.weaponSync = Gun(root, "ThirdPersonGun", new Vector3(0.2f, 0.4f, 0.2f), bullet);

		// Hit boxes: the upper body (which also shows the spawn protection's flash) and the legs.
		var upper = Make("Capsule", root, new Vector3(0, 0.6f, 0));
		upper.tag = "Capsule";
		Box(upper, Vector3.zero, new Vector3(1f, 0.8f, 1f));
		upper.AddComponent<HitBox>();
		upper.AddComponent<MeshRenderer>().sharedMaterial = new Material("SpawnProtection");
		var protection = upper.AddComponent<SpawnProtection>();
		protection.Team = "Team" + team;
		protection.HitClip = Art.Sound("ProtectionHit", 0.3f);
		var legs = Make("Legs", root, new Vector3(0, -0.6f, 0));
		legs.tag = "Capsule";
		Box(legs, Vector3.zero, new Vector3(1f, 0.8f, 1f));
		legs.AddComponent<HitBox>();

		var weapons = Make("Weapons", root, new Vector3(0, 0.5f, 0));
		weapons.AddComponent<AudioSource>();
		var manager = weapons.AddComponent<WeaponManager>();
		manager.takeInAudio = Art.Sound("TakeIn", 0.5f);
		weapons.AddComponent<AmmoDisplay>().guiStyle = new GUISkin();
		WeaponScript machineGun = Weapon(weapons, "Machine Gun", WeaponScript.gunType.MACHINE_GUN, bullet, grenade);
		WeaponScript shotgun = Weapon(weapons, "Shotgun", WeaponScript.gunType.SHOTGUN, bullet, grenade);
		WeaponScript launcher = Weapon(weapons, "Grenade Launcher", WeaponScript.gunType.GRENADE_LAUNCHER, bullet, grenade);
		WeaponScript knife = Weapon(weapons, "Knife", WeaponScript.gunType.KNIFE, bullet, grenade);
		WeaponScript sniper = Weapon(weapons, "Sniper Rifle", WeaponScript.gunType.MACHINE_GUN, bullet, grenade);
		sniper.machineGun.fireRate = 1.5f;
		sniper.machineGun.bulletsPerClip = sniper.machineGun.bulletsLeft = 5;
		sniper.machineGun.reloadTime = 3f;
		sniper.errorAngle = 0f;
		// Not in a slot: the one the WeaponItem of that name hands over.
		WeaponScript rifle = Weapon(weapons, ItemWeapon, WeaponScript.gunType.MACHINE_GUN, bullet, grenade);
		// Slots 6 to 10; the tenth opens only on the licensed portal's page.
		WeaponScript pistol = Weapon(weapons, "Pistol", WeaponScript.gunType.MACHINE_GUN, bullet, grenade);
		var more = new List<WeaponScript> { pistol };
		foreach (string slot in new[] { "SMG", "Carbine", "LMG", "Minigun" })
			more.Add(Weapon(weapons, slot, WeaponScript.gunType.MACHINE_GUN, bullet, grenade));
		manager.allWeapons = new List<WeaponScript> { machineGun, shotgun, launcher, knife, sniper };
		manager.allWeapons.AddRange(more);

		var body = Make("Body", root, Vector3.zero);
		var clips = new CharacterAnimation.animations {
			jumpPose = Art.Clip("JumpPose"), stayIdle = Art.Clip("StayIdle"), crouchIdle = Art.Clip("CrouchIdle"),
			walkFront = Art.Clip("WalkFront"), walkBack = Art.Clip("WalkBack"), walkLeft = Art.Clip("WalkLeft"), walkRight = Art.Clip("WalkRight"),
			runFront = Art.Clip("RunFront"), crouchFront = Art.Clip("CrouchFront"), crouchLeft = Art.Clip("CrouchLeft"),
			crouchRight = Art.Clip("CrouchRight"), crouchBack = Art.Clip("CrouchBack"),
			pistolIdle = Art.Clip("PistolIdle"), knifeIdle = Art.Clip("KnifeIdle"), gunIdle = Art.Clip("GunIdle")
		};
		Animated(body, clips.stayIdle, clips.jumpPose, clips.crouchIdle, clips.walkFront, clips.walkBack, clips.walkLeft, clips.walkRight,
			clips.runFront, clips.crouchFront, clips.crouchLeft, clips.crouchRight, clips.crouchBack, clips.pistolIdle, clips.knifeIdle, clips.gunIdle);
		var animation = body.AddComponent<CharacterAnimation>();
		animation.Animations = clips;
		animation.weaponManager = manager;
		animation.twoHandedWeapons = new List<WeaponScript> { machineGun, shotgun, launcher, sniper, rifle };
		animation.twoHandedWeapons.AddRange(more.GetRange(1, 4));
		animation.pistols = new List<WeaponScript> { pistol };
		animation.knivesNades = new List<WeaponScript> { knife };

		var flashlight = Make("Flashlight", root, new Vector3(0, 0.5f, 0.2f));
		var light = flashlight.AddComponent<Light>();
		flashlight.AddComponent<AudioSource>();
		var torch = flashlight.AddComponent<Flashlight>();
		torch.flashLight = light;
		torch.OnOffAudio = Art.Sound("FlashlightClick", 0.2f);
		return root;
	}

	static WeaponScript Weapon(GameObject weapons, string name, WeaponScript.gunType type, GameObject bullet, GameObject grenade)
	{
		var go = Make(name, weapons, Vector3.zero);
		GameObject model = Model(go, name);
		var weapon = go.AddComponent<WeaponScript>();
		weapon.GunType = type;
		weapon.weaponName = name;
		weapon.firePoint = Make("FirePoint", go, new Vector3(0, 0, 0.3f)).transform;
		weapon.player = weapons.transform.root.gameObject;
		weapon.machineGun.bullet = bullet;
		weapon.ShotGun.bullet = bullet;
		weapon.grenadeLauncher.projectile = grenade;
		go.AddComponent<WeaponSync_Catcher>();
		if (name == "Sniper Rifle") {
			Animated(go, Art.Clip("Idle"), Art.Clip("Reload_1_3", 0.5f), Art.Clip("Reload_2_3", 0.5f), Art.Clip("Reload_3_3", 0.5f),
				Art.Clip("Fire", 0.3f), Art.Clip("TakeIn", 0.5f), Art.Clip("TakeOut", 0.5f));
			go.AddComponent<SniperAnimation>();
			var scope = go.AddComponent<SniperScope>();
			scope.scopeTexture = Art.Texture("SniperScope");
			scope.objectsToDeactivate = new[] { model };
		} else {
			Animated(go, Art.Clip("Idle"), Art.Clip("Reload", 1.5f), Art.Clip("Fire", 0.2f), Art.Clip("TakeIn", 0.5f), Art.Clip("TakeOut", 0.5f));
			go.AddComponent<WeaponAnimation>();
		}
		return weapon;
	}

	// ---- zombies: networked bots (MultiplayerAi) and single-player enemies (AI) share a body ----

	static TextureGroup[] Skins()
	{
		var groups = new TextureGroup[2];
		for (int i = 0; i < groups.Length; i++) {
			groups[i] = new TextureGroup {
				head = Art.Texture("ZombieHead" + (i + 1)), body = Art.Texture("ZombieBody" + (i + 1)),
				hands = Art.Texture("ZombieHands" + (i + 1)), legs = Art.Texture("ZombieLegs" + (i + 1))
			};
		}
		return groups;
	}

	static TextureGroup[] skins;

	// The model's four renderers, dressed by randomTexture.
	static GameObject Dressed(GameObject root)
	{
		var model = Make("Model", root, new Vector3(0, -1f, 0));
		var parts = new Renderer[4];
		string[] names = { "Head", "Body", "Hands", "Legs" };
		for (int i = 0; i < parts.Length; i++)
			parts[i] = Make(names[i], model, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
		var texture = root.AddComponent<randomTexture>();
		texture.textureGroups = skins;
		texture.head = parts[0];
		texture.body = parts[1];
		texture.hands = parts[2];
		texture.legs = parts[3];
		return model;
	}

	static GameObject Ragdoll()
	{
		var ragdoll = Make("ZombieRagdoll", null, Vector3.zero);
		ragdoll.AddComponent<PhotonView>();
		Dressed(ragdoll);
		ragdoll.AddComponent<WaitForDestroy>().lifeTime = 10f;
		return ragdoll;
	}

	sealed class ZombieClips
	{
		public Clip[] clips;
		public WalkClip[] walk, run;
		public AttackClip[] attack;
	}

	// The body: a box up to 1.6 above the ground with the head bone above it, the animated, dressed
	// model, a gun for a gunner, and the clips the AI plays by name.
	static GameObject Zombie(string name, bool gunner, GameObject bullet, out Animation animation, out ZombieClips clips)
	{
		var root = Make(name, null, Vector3.zero);
		var agent = root.AddComponent<NavMeshAgent>();
		agent.speed = 3f;
		agent.stoppingDistance = gunner ? 8f : 1.5f;
		Box(root, new Vector3(0, -0.2f, 0), new Vector3(0.8f, 1.6f, 0.8f));
		Box(Make("Bone.003", root, new Vector3(0, 0.8f, 0)), Vector3.zero, new Vector3(0.5f, 0.4f, 0.5f));
		GameObject model = Dressed(root);
		if (gunner) Gun(root, "Gun", new Vector3(0, 0.4f, 0.2f), bullet);

		clips = new ZombieClips();
		clips.walk = new[] { new WalkClip { name = "Walk", animationClip = Art.Clip("ZombieWalk"), wrapMode = WrapMode.Loop, speed = 1f, walkSpeed = 3f } };
		clips.run = new[] { new WalkClip { name = "Run", animationClip = Art.Clip("ZombieRun", 0.8f), wrapMode = WrapMode.Loop, speed = 1f, walkSpeed = 6f } };
		clips.attack = new[] { new AttackClip { name = "Attack", animationClip = Art.Clip("ZombieAttack"), wrapMode = WrapMode.Once, speed = 1f, secondsToDoAttack = 0.5f } };
		clips.clips = new Clip[] {
			clips.run[0],
			new Clip { name = "React", animationClip = Art.Clip("ZombieReact", 0.5f), wrapMode = WrapMode.Once, speed = 1f },
			new Clip { name = "Reload", animationClip = Art.Clip("ZombieReload", 1.5f), wrapMode = WrapMode.Once, speed = 1f },
		};
		animation = Animated(model, clips.walk[0].animationClip, clips.run[0].animationClip,
			clips.attack[0].animationClip, clips.clips[1].animationClip, clips.clips[2].animationClip);
		return root;
	}

	static GameObject Bot(string name, bool gunner, GameObject bullet, GameObject ragdoll)
	{
		Animation animation;
		ZombieClips clips;
		GameObject root = Zombie(name, gunner, bullet, out animation, out clips);
		root.AddComponent<PhotonView>();
		var ai = root.AddComponent<MultiplayerAi>();
		ai.state = AiStates.Idle;
		ai.usesGuns = gunner;
		ai.ragdoll = ragdoll;
		ai.animation = animation;
		ai.clips = clips.clips;
		ai.walkClips = clips.walk;
		ai.attackClips = clips.attack;
		ai.distanceToNextPatrolPoint = 10;
		ai.soundVolume = 1f;
		ai.aggroSoundDistance = 15f;
		ai.hitReactSound = Art.Sound("ZombieReact", 0.5f);
		ai.attackSounds = new[] { Art.Sound("ZombieAttack1", 0.5f), Art.Sound("ZombieAttack2", 0.5f) };
		ai.aggroSounds = new[] { Art.Sound("ZombieAggro1"), Art.Sound("ZombieAggro2") };
		return root;
	}

	// A label over the bot that FloatingImage moves onto the canvas and shows while the bot sees the player.
	static GameObject Marked(GameObject bot)
	{
		var marker = Make("Marker", bot, Vector3.zero);
		marker.AddComponent<CanvasRenderer>();
		var floating = marker.AddComponent<FloatingImage>();
		floating.anchorGo = bot;
		floating.offset = new Vector3(0, 1.2f, 0);
		floating.DontShowWhenBlocked = true;
		Make("Label", marker, Vector3.zero).AddComponent<Text>().text = bot.name;
		return bot;
	}

	static GameObject Enemy(string name, bool gunner, GameObject bullet, GameObject ragdoll)
	{
		Animation animation;
		ZombieClips clips;
		GameObject root = Zombie(name, gunner, bullet, out animation, out clips);
		var ai = root.AddComponent<AI>();
		ai.health = 100;
		ai.damage = 10;
		ai.usesGuns = gunner;
		ai.run = true;
		ai.AggroRadius = 20;
		ai.distanceToNextPatrolPoint = 15;
		ai.ragdoll = ragdoll;
		ai.clips = clips.clips;
		ai.walkClips = clips.walk;
		ai.runClips = clips.run;
		ai.attackClips = clips.attack;
		ai.soundVolume = 1f;
		ai.hitReactSound = Art.Sound("ZombieReact", 0.5f);
		ai.attackSounds = new[] { Art.Sound("ZombieAttack1", 0.5f) };
		ai.aggroSounds = new[] { Art.Sound("ZombieAggro1") };
		return root;
	}
}
