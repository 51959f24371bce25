/*
 * Checks the example's small effect components and its save records. The effects covered are
 * one-shot and looping sounds, debris impact sounds, timed self-destruction, the hit marker,
 * random child selection, networked cleanup, the spawn-protection flash, a floating screen marker
 * and a press handler. Components are made through Build so their fields are set before the object
 * activates. Time advances through EngineLoop.Step and EngineLoop.Run, and object lifetimes are
 * read through Unity's implicit bool conversion, which turns false once an object is destroyed.
 * The XML helpers round-trip XmlSaveData and the wave containers, and Prefab registers named
 * resources so Wave can resolve the names in its saved JSON.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class EffectsTests : EngineTest
{
	static T Build<T>(string name, System.Action<T> setup = null) where T : Component
	{
		var go = new GameObject(name);
		// Adding the component while the object is inactive lets setup fill its fields before
		// Awake and OnEnable run on activation.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	static Audio NewAudio()
	{
		return Build<Audio>("Audio");
	}

	static AudioSource Sound(string clip)
	{
		// Played sounds are found by the object name "SOUND_" plus the clip name. Returning null
		// when absent lets tests check that a sound is gone.
		GameObject go = GameObject.Find("SOUND_" + clip);
		return go ? go.GetComponent<AudioSource>() : null;
	}

	static BoxCollider Box(string name, Vector3 position, Vector3 size)
	{
		var box = new GameObject(name).AddComponent<BoxCollider>();
		box.transform.position = position;
		box.size = size;
		return box;
	}

	// ---- sounds ----

	[Fact]
	public void SoundPlaysAtItsPositionAndIsGoneAfterTheClip()
	{
		Scenes.Match("DM");
		EngineLoop.Step();
		Audio.instance.PlaySound(Audio.instance.WinSound, 0.3f, new Vector3(4, 1, 2));
		EngineLoop.Step();
		AudioSource source = Sound("Win");
		Assert.True(source.isPlaying);
		Assert.Equal(new Vector3(4, 1, 2), source.transform.position);
		Assert.Equal(0.3f, source.volume);
		// The sound must still exist 3.04 s after it starts and be gone by 3.1 s.
		EngineLoop.Run(3.04f);
		Assert.NotNull(Sound("Win"));
		EngineLoop.Run(0.06f);
		Assert.Null(Sound("Win"));
	}

	[Fact]
	public void SoundVolumeIsClampedToTheMaximumUnlessIgnored()
	{
		Audio audio = NewAudio();
		// A fresh Audio is expected to clamp volume to 0..0.5: -0.4 becomes 0, 0.8 becomes 0.5,
		// and the extra true argument keeps 0.8.
		audio.PlaySound(new AudioClip("Low", 1f), -0.4f, Vector3.zero);
		audio.PlaySound(new AudioClip("High", 1f), 0.8f, Vector3.zero);
		audio.PlaySound(new AudioClip("Free", 1f), 0.8f, Vector3.zero, true);
		Assert.Equal(0f, Sound("Low").volume);
		Assert.Equal(0.5f, Sound("High").volume);
		Assert.Equal(0.8f, Sound("Free").volume);
	}

	[Fact]
	public void LoopingSoundIsCappedAtHalfAndStays()
	{
		Audio audio = NewAudio();
		// Even with MaxAudioVolume raised to 1, a requested 0.9 loop ends at 0.5, and after 3 s it
		// is still looping and playing.
		audio.MaxAudioVolume = 1f;
		audio.PlaySoundLoop(new AudioClip("Engine", 1f), 0.9f, new Vector3(0, 2, 0));
		EngineLoop.Run(3f);
		AudioSource source = Sound("Engine");
		Assert.Equal(0.5f, source.volume);
		Assert.True(source.loop && source.isPlaying);
	}

	[Fact]
	public void MissingClipPlaysNothing()
	{
		Audio audio = NewAudio();
		// Null clips must create no AudioSource and log nothing.
		audio.PlaySound(null, 0.3f, Vector3.zero);
		audio.PlaySoundLoop(null, 0.3f, Vector3.zero);
		EngineLoop.Step();
		Assert.Empty(Object.FindObjectsOfType<AudioSource>());
		Assert.Empty(Debug.Output);
	}

	[Fact]
	public void RandomSoundPlaysOneOfItsClipsAtStart()
	{
		var clips = new[] { new AudioClip("A", 1f), new AudioClip("B", 1f), new AudioClip("C", 1f) };
		var sources = new List<AudioSource>();
		for (int i = 0; i < 20; i++) {
			var go = new GameObject("Ambience");
			go.SetActive(false);
			sources.Add(go.AddComponent<AudioSource>());
			go.AddComponent<PlayRandomSound>().audioClips = clips;
			go.SetActive(true);
		}
		// After one step every source plays and has played once. With uniform picks, the chance
		// that one of the three clips never appears across 20 sources is about 3 × (2/3)^20 ≈
		// 0.0009.
		EngineLoop.Step();
		Assert.All(sources, s => Assert.True(s.isPlaying && s.playCount == 1));
		// Taking the distinct clips and ordering them by name lets the set used be compared with
		// A, B, C in order.
		Assert.Equal(clips, sources.Select(s => s.clip).Distinct().OrderBy(c => c.name));
	}

	[Theory]
	[InlineData(50.5f, 1)]
	[InlineData(50f, 0)]
	public void DebrisSoundsOnlyForImpactsFasterThan50(float speed, int plays)
	{
		// The floor's top is at y = 1. The debris box's bottom starts at y = 2.5 with gravity off,
		// so it strikes at exactly its set speed; at 50 units/s the 1.5 gap closes in 0.03 s, well
		// inside 0.2 s.
		Box("Floor", new Vector3(0, 0.5f, 0), new Vector3(10, 1, 10));
		var debris = Build<DebrisScript>("Debris", d => {
			d.transform.position = new Vector3(0, 3, 0);
			d.gameObject.AddComponent<BoxCollider>();
			Rigidbody body = d.gameObject.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.velocity = new Vector3(0, -speed, 0);
			d.audioSource = d.gameObject.AddComponent<AudioSource>();
			d.debrisSounds = new[] { new AudioClip("Crash", 1f) };
		});
		EngineLoop.Run(0.2f);
		Assert.True(debris.transform.position.y < 1.6f);
		// At 50.5 the sound plays once and at exactly 50 it does not, so only speeds strictly
		// above 50 sound.
		Assert.Equal(plays, debris.audioSource.playCount);
	}

	// ---- timed effects ----

	[Fact]
	public void DestroyAfterRemovesItsObjectAfterItsTime()
	{
		Scenes.Match("DM");
		DestroyAfter standard = Build<DestroyAfter>("Shell");
		// A crate to land on (the floor's top at y = 0 ties with the ground plane: no impact there).
		Box("Crate", new Vector3(20, 0.5f, 40), new Vector3(2, 1, 2));
		// The grenade drops from y = 4 onto the crate, whose top is at y = 1.
		GameObject grenade = Object.Instantiate(Resources.Load<GameObject>("Grenade"), new Vector3(20, 4, 40), Quaternion.identity);
		GameObject smoke = grenade.transform.Find("Smoke").gameObject;
		// The grenade must be gone by 2.94 s while its Smoke child remains until just past that,
		// gone by 3.04 s. The default DestroyAfter outlives 14.94 s (2.94 + 0.1 + 11.9) and is
		// gone by 15.04 s.
		EngineLoop.Run(2.94f);
		Assert.False(grenade);
		Assert.True(smoke);
		EngineLoop.Run(0.1f);
		Assert.False(smoke);
		EngineLoop.Run(11.9f);
		Assert.True(standard);
		EngineLoop.Run(0.1f);
		Assert.False(standard);
	}

	[Fact]
	public void HitEffectHidesLifeTimeAfterEveryEnable()
	{
		Scenes.Match("DM");
		GameObject marker = RoomMultiplayerMenu.instance.HitMarker;
		// Each showing must last past 0.18 s and end by 0.22 s.
		for (int shown = 0; shown < 2; shown++) {
			marker.SetActive(true);
			EngineLoop.Run(0.18f);
			Assert.True(marker.activeSelf);
			EngineLoop.Run(0.04f);
			Assert.False(marker.activeSelf);
		}
		marker.SetActive(true);
		EngineLoop.Run(0.1f);
		// Switching off after 0.1 s and on again restarts the timer: 0.18 s after the second
		// enable, 0.28 s after the first, the marker is still up.
		marker.SetActive(false);
		marker.SetActive(true);
		EngineLoop.Run(0.18f);
		Assert.True(marker.activeSelf);
		EngineLoop.Run(0.04f);
		Assert.False(marker.activeSelf);
	}

	[Fact]
	public void EnableRandomChildTurnsOnOneChild()
	{
		GameObject prefab;
		using (EngineLoop.Assets()) {
			// All three children start inactive, so any child active after instantiation was
			// switched on by EnableRandomChild.
			prefab = new GameObject("Gibs");
			prefab.AddComponent<EnableRandomChild>();
			for (int i = 0; i < 3; i++) {
				var child = new GameObject("Gib" + i);
				child.transform.SetParent(prefab.transform);
				child.SetActive(false);
			}
		}
		var chosen = new HashSet<string>();
		for (int i = 0; i < 12; i++) {
			GameObject gibs = Object.Instantiate(prefab);
			// Each copy must have exactly one active child, and over 12 copies each of the three
			// must be chosen at least once.
			Transform[] on = gibs.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
			Assert.Single(on);
			chosen.Add(on[0].name);
		}
		Assert.Equal(3, chosen.Count);
	}

	// The zombie ragdoll (a networked object) and the bullet impact "Ground" (a local one).
	[Fact]
	public void WaitForDestroyNetworkDestroysItsOwnersObjectInARoom()
	{
		Scenes.Match("DM");
		PhotonPlayer other = PhotonNetwork.AddRemotePlayer("Other");
		GameObject mine = PhotonNetwork.Instantiate("ZombieRagdoll", new Vector3(20, 1, 40), Quaternion.identity, 0);
		GameObject theirs = PhotonNetwork.Instantiate("ZombieRagdoll", new Vector3(25, 1, 40), Quaternion.identity, 0);
		// Giving the second ragdoll the other player's id leaves only mine owned locally.
		theirs.GetComponent<PhotonView>().ownerId = other.ID;
		int id = mine.GetComponent<PhotonView>().viewID;
		// The own ragdoll outlives 9.94 s and is gone by 10.04 s with its view id no longer found.
		// The other player's ragdoll still stands 5 s later, and nothing is logged.
		EngineLoop.Run(9.94f);
		Assert.True(mine);
		EngineLoop.Run(0.1f);
		Assert.False(mine);
		Assert.Null(PhotonView.Find(id));
		EngineLoop.Run(5f);
		Assert.True(theirs);
		Assert.Empty(Debug.Output);
	}

	[Theory]
	[InlineData("SpWave", true)]
	[InlineData("SpClearArea", false)]
	[InlineData("SpClearZoneObject", false)]
	[InlineData("SpClearZoneTime", false)]
	public void WaitForDestroyOfflineDestroysLocallyExceptInClearModes(string mode, bool destroyed)
	{
		Scenes.Single(mode);
		GameObject impact = Object.Instantiate(Resources.Load<GameObject>("Ground"), new Vector3(10, 0, 20), Quaternion.identity);
		// The impact outlives 1.94 s; only in SpWave is it gone by 2.04 s, while in the three
		// clear modes it stays.
		EngineLoop.Run(1.94f);
		Assert.True(impact);
		EngineLoop.Run(0.1f);
		Assert.Equal(destroyed, !impact);
	}

	[Fact]
	public void SpawnProtectionFlashesOnAHitAndFadesIn02Seconds()
	{
		Scenes.Match("DM");
		EngineLoop.Step();
		var shield = RoomMultiplayerMenu.instance.Player.GetComponentInChildren<SpawnProtection>();
		Material material = shield.GetComponent<Renderer>().material;
		// At rest the shield is fully transparent. After GetHit it turns red with alpha near 0.9,
		// falls to 0.25..0.45 after 0.1 s and reaches 0 after another 0.1 s.
		Assert.Equal(0f, material.color.a);
		shield.GetHit();
		EngineLoop.Step();
		Assert.Equal(Color.red.r, material.color.r);
		Assert.InRange(material.color.a, 0.85f, 0.95f);
		EngineLoop.Run(0.1f);
		Assert.InRange(material.color.a, 0.25f, 0.45f);
		EngineLoop.Run(0.1f);
		Assert.Equal(0f, material.color.a);
	}

	// ---- floating marker and press handler ----
	// Camera at (0, 1, 0) looking along +z, a player at (0, 0, 5), a bot anchor further on.

	static FloatingImage Marker(Vector3 anchorAt, bool dontShowWhenBlocked)
	{
		// The scene holds a canvas for the marker to join and a main camera at (0,1,0) in default
		// orientation, facing +z. It also holds a player whose controller centre sits at (0,1,5),
		// the menu that points at that player, and a unit box as anchor. The marker tracks the
		// anchor plus (0,1,0).
		new GameObject("Canvas").AddComponent<Canvas>();
		var camera = new GameObject("Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 1, 0);
		var player = new GameObject("Player") { tag = "Player" };
		player.transform.position = new Vector3(0, 0, 5);
		player.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
		Build<RoomMultiplayerMenu>("Room").Player = player;
		GameObject anchor = Box("Bot", anchorAt, Vector3.one).gameObject;
		return Build<FloatingImage>("Marker", m => {
			m.gameObject.AddComponent<CanvasRenderer>();
			new GameObject("Name").transform.SetParent(m.transform);
			m.anchorGo = anchor;
			m.offset = new Vector3(0, 1, 0);
			m.DontShowWhenBlocked = dontShowWhenBlocked;
		});
	}

	static bool Shown(FloatingImage marker)
	{
		// Alpha above 0 and the active state of the first child, the Name object, must agree, so a
		// half-hidden marker fails here.
		bool shown = marker.GetComponent<CanvasRenderer>().GetAlpha() > 0f;
		Assert.Equal(shown, marker.transform.GetChild(0).gameObject.activeSelf);
		return shown;
	}

	[Fact]
	public void MarkerFollowsItsAnchorOnScreenUntilTheAnchorIsGone()
	{
		FloatingImage marker = Marker(new Vector3(3, 0, 12), false);
		GameObject anchor = marker.anchorGo;
		EngineLoop.Step();
		// After one step the marker is reparented under the canvas and shown.
		Assert.Same(Object.FindObjectOfType<Canvas>().transform, marker.transform.parent);
		Assert.True(Shown(marker));
		anchor.transform.position = new Vector3(-2, 0, 20);
		EngineLoop.Step();
		// The marker sits at the camera's screen projection of the anchor plus offset, (-2,1,20).
		Assert.Equal(Camera.main.WorldToScreenPoint(new Vector3(-2, 1, 20)), marker.transform.position);
		anchor.transform.position = new Vector3(-2, 0, -20);
		EngineLoop.Step();
		// At z = -20 the anchor is behind the camera, so the marker hides.
		Assert.False(Shown(marker));
		Object.Destroy(anchor);
		// Once its anchor is destroyed, the marker must destroy itself within 0.04 s.
		EngineLoop.Run(0.04f);
		Assert.False(marker);
	}

	[Theory]
	[InlineData("out of view")]
	[InlineData("behind a wall")]
	[InlineData("player not hit")]
	public void BlockableMarkerHidesUnlessThePlayerIsFirstOnTheLine(string hidden)
	{
		FloatingImage marker = Marker(new Vector3(3, 0, 12), true);
		EngineLoop.Step();
		Assert.True(Shown(marker));
		// One case moves the anchor behind the camera. Another places a unit wall around
		// (1.5,1,8.5), the midpoint between the player's controller centre (0,1,5) and the marked
		// point (3,1,12). The third puts the player on layer 2, Unity's Ignore Raycast layer, so
		// rays cannot hit it.
		if (hidden == "out of view")
			marker.anchorGo.transform.position = new Vector3(3, 0, -12);
		else if (hidden == "behind a wall")
			Box("Wall", new Vector3(1.5f, 1.4f, 8.5f), Vector3.one);
		else
			RoomMultiplayerMenu.instance.Player.layer = 2;
		EngineLoop.Step();
		Assert.False(Shown(marker));
		Object.Destroy(marker.anchorGo);
		EngineLoop.Run(0.04f);
		Assert.False(marker);
	}

	[Fact]
	public void PressHandlerFiresOnPointerDown()
	{
		var handler = Build<PressHandler1>("FireButton");
		int presses = 0;
		handler.OnPress.AddListener(() => presses++);
		((IPointerDownHandler)handler).OnPointerDown(new PointerEventData(null));
		Assert.Equal(1, presses);
	}

	// ---- save record and saved waves ----

	static string ToXml<T>(T value)
	{
		var writer = new StringWriter();
		new XmlSerializer(typeof(T)).Serialize(writer, value);
		return writer.ToString();
	}

	static T FromXml<T>(string xml)
	{
		return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
	}

	[Fact]
	public void SaveDataWritesSpacedAttributesAndReadsBackEqual()
	{
		var data = new XmlSaveData {
			levelName = "Docks", spGameMode = "SpWave", saveTime = new System.DateTime(2024, 5, 1, 12, 30, 0),
			spanTime = 93.5, maxAi = 8, kills = 12, loadout = new[] { 1, 4, 7 }, nadeCount = 2,
			gunOneBullets = 30, gunTwoClips = 3, pos = new[] { 1.5f, 0f, -2f }, playerPos = new Vector3(1.5f, 0, -2),
			playerHealth = 75, currentWave = 4, waves = "[]", aiToKill = 20, killRemain = 6
		};
		string xml = ToXml(data);
		XElement root = XElement.Parse(xml);
		// XmlSerializer encodes spaces in attribute names as _x0020_, so names are decoded before
		// lookup. Arrays and the Vector3 come out as space-separated values.
		var attributes = root.Attributes().ToDictionary(a => System.Xml.XmlConvert.DecodeName(a.Name.LocalName), a => a.Value);
		Assert.Equal("Docks", attributes["Level name"]);
		Assert.Equal("1 4 7", attributes["Loadout"]);
		Assert.Equal("1.5 0 -2", attributes["Player pos"]);
		Assert.Equal("6", attributes["Kills remaining"]);
		// playerPos is also written as a child element with x, y and z.
		Assert.Equal("-2", root.Element("playerPos").Element("z").Value);
		XmlSaveData back = FromXml<XmlSaveData>(xml);
		// Serializing the read-back record must reproduce the same XML text.
		Assert.Equal(xml, ToXml(back));
		Assert.Equal(new Vector3(1.5f, 0, -2), back.playerPos);
	}

	[Fact]
	public void SavedWavesContainerReadsBackEqual()
	{
		var container = new XmlSaveWavesContainer(new[] {
			new XmlSaveWaves("Wave 1", new[] { JsonUtility.ToJson(new XmlWaveAi("Walker", 3)) }),
			new XmlSaveWaves("Wave 2", new string[0])
		});
		XmlSaveWavesContainer back = FromXml<XmlSaveWavesContainer>(ToXml(container));
		Assert.Equal(new[] { "Wave 1", "Wave 2" }, back.xsw.Select(w => w.msg));
		// The AI JSON strings survive the round trip unchanged, and the empty array comes back
		// empty.
		Assert.Equal(container.xsw[0].Ai, back.xsw[0].Ai);
		Assert.Empty(back.xsw[1].Ai);
	}

	static GameObject Prefab(string path)
	{
		using (EngineLoop.Assets()) {
			var go = new GameObject(path);
			// Registers the object under path so Wave can resolve an entry's prefab name to it.
			Resources.Register(path, go);
			return go;
		}
	}

	static string Entry(string prefab, int count)
	{
		return JsonUtility.ToJson(new XmlWaveAi(prefab, count));
	}

	[Fact]
	public void WaveFromSavedJsonMergesEntriesOfTheSamePrefab()
	{
		GameObject walker = Prefab("Walker"), runner = Prefab("Runner");
		// Entries for the same prefab merge in first-seen order: Walker 3 and Walker 2 give 5, and
		// Runner stays at 1 after Walker.
		var wave = new Wave("Wave 3", new[] { Entry("Walker", 3), Entry("Runner", 1), Entry("Walker", 2) });
		Assert.Equal("Wave 3", wave.msg);
		Assert.Equal(new[] { walker, runner }, wave.Ai.Select(a => a.prefab));
		Assert.Equal(new[] { 5, 1 }, wave.Ai.Select(a => a.numberToSpawn));
	}

	[Fact]
	public void CopiedWaveHasItsOwnCounts()
	{
		GameObject walker = Prefab("Walker");
		var source = new Wave("Wave 1", new[] { Entry("Walker", 4) });
		var spawns = new List<Transform> { new GameObject("Spawn").transform };
		var copy = new Wave(source.msg, source.Ai, new AudioClip("Horn", 1f), spawns);
		// Decrementing the copy leaves the source at 4 and the copy at 3, while both keep the same
		// prefab object.
		copy.Ai[0].numberToSpawn--;
		Assert.Equal(4, source.Ai[0].numberToSpawn);
		Assert.Equal(3, copy.Ai[0].numberToSpawn);
		Assert.Same(walker, copy.Ai[0].prefab);
		Assert.Equal("Wave 1", copy.msg);
	}

	[Fact]
	public void SaveKeepsTheLastWokenInstance()
	{
		Build<Save>("Save 1");
		// After two Save objects wake, Instance is the later one.
		Save last = Build<Save>("Save 2");
		Assert.Same(last, Save.Instance);
	}
}
