/*
 * Drives the start's menu scene through host commands, button clicks and engine steps, then checks
 * PlayerPrefs, the Photon connection, room and player properties, and which panels are active.
 * Menu builds the scene, can strip it down to one server menu, and runs the first frame. Command
 * runs a host command while capturing the console, and fails the test on any printed exception or
 * logged error. InRoom chains both to reach a created room. Each test starts from the reset in
 * EngineTest, so prefs exist only if the scene's first frame or the test itself wrote them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The menu scene of the start, driven as its buttons and the host's commands drive it.</summary>
public class MenuTests : EngineTest
{
	// The scene as the start builds it, after its first frame; its ServerChose holds the panels both
	// server menus share. Given one server menu, the other is removed before that frame, so the given
	// one alone does what is checked.
	static ServerChose Menu(Type serverMenu = null)
	{
		Scenes.Menu();
		ServerChose chose = Object.FindObjectOfType<ServerChose>();
		// The match is on the exact runtime type, so a subclass never counts as its base here.
		// With serverMenu null, both menus stay and both run.
		foreach (Behaviour menu in new Behaviour[] { chose, Object.FindObjectOfType<ServerQuanerio>() })
			if (serverMenu != null && menu.GetType() != serverMenu) Object.DestroyImmediate(menu);
		// One engine step runs the first frame. The default names and Char flags read by the tests
		// are already written after it.
		EngineLoop.Step();
		return chose;
	}

	// A command of the start, with what it prints (the engine prints logs and URLs as they happen):
	// no exception ("error:") and no logged error ("Error:").
	static string Command(string line)
	{
		// Console output goes to a private writer for this call only.
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		// The finally block restores the previous writer even when Execute throws, so later output
		// is not swallowed.
		try {
			// Execute's returned text is appended after whatever the engine printed during the
			// call, so one string holds both for callers to search.
			printed.Write(Host.Execute(line));
		} finally {
			Console.SetOut(console);
		}
		string output = printed.ToString();
		// The two spellings are checked separately because case matters. Either one in the output
		// fails the calling test at once.
		Assert.DoesNotContain("error:", output);
		Assert.DoesNotContain("Error:", output);
		return output;
	}

	/// <summary>
	/// Connects to the eu region with both server menus present, then creates a room of the given
	/// mode. It returns the static room menu instance.
	/// </summary>
	static RoomMultiplayerMenu InRoom(string mode)
	{
		Menu();
		Command("call ServerChose.eu");
		Command("call RoomMultiplayerMenu.CreateRoom " + mode);
		return RoomMultiplayerMenu.instance;
	}

	static List<m_CharacterData> Characters(int team)
	{
		// The template named Example is dropped, so index n here lines up with the picker's n-th
		// button, which skips it too.
		return Resources.LoadAll<m_CharacterData>("Characters/Team" + team).Where(c => c.gameObject.name != "Example").ToList();
	}

	static List<Transform> Buttons(GameObject content)
	{
		// Returns only direct children, in sibling order.
		return content.transform.Cast<Transform>().ToList();
	}

	/// <summary>
	/// Button layout the tests rely on: child 0 holds the icon Image, child 2 is the marker shown
	/// on the equipped character, and the first Text found below the button gives its label.
	/// </summary>
	static Sprite Icon(Transform button) { return button.GetChild(0).GetComponent<Image>().sprite; }

	static string Label(Transform button) { return button.GetComponentInChildren<Text>().text; }

	static bool Marked(Transform button) { return button.GetChild(2).gameObject.activeSelf; }

	[Fact]
	public void ServerChoiceConnectsSwapsPanelsAndSeedsDefaults()
	{
		ServerChose menu = Menu(typeof(ServerChose));
		// With only ServerChose present, the first frame writes each team's default name as
		// Player1..3 and sets that name's Char flag to 1. It opens on uiLobby and moreGames, with
		// lob hidden.
		string[] defaults = { menu.playerTeam1, menu.playerTeam2, menu.playerZombie };
		for (int n = 1; n <= 3; n++) {
			Assert.Equal(defaults[n - 1], PlayerPrefs.GetString("Player" + n));
			Assert.Equal(1, PlayerPrefs.GetInt("Char" + n + ": " + defaults[n - 1]));
		}
		Assert.True(menu.uiLobby.activeSelf && menu.moreGames.activeSelf && !menu.lob.activeSelf);

		// Choosing eu connects and swaps the lobby panels for lob.
		Command("call ServerChose.eu");
		Assert.True(PhotonNetwork.connected);
		Assert.Equal(CloudRegionCode.eu, PhotonNetwork.CloudRegion);
		Assert.True(menu.lob.activeSelf && !menu.uiLobby.activeSelf && !menu.moreGames.activeSelf);

		// serverChosen is set first so the disconnect call can be seen clearing it along with the
		// connection.
		ConnectMenu.serverChosen = true;
		Command("call ServerChose.chooseserverondisconect");
		Assert.False(PhotonNetwork.connected || ConnectMenu.serverChosen);
		Assert.True(menu.uiLobby.activeSelf && menu.moreGames.activeSelf && !menu.lob.activeSelf);

		Command("call ServerChose.OpenCharacterMenu");
		Assert.True(menu.CreateCharacterPanel.activeSelf && !menu.uiLobby.activeSelf);
		Command("call ServerChose.CloseCharacterMenu");
		Assert.True(!menu.CreateCharacterPanel.activeSelf && menu.uiLobby.activeSelf);
	}

	[Theory]
	[InlineData(typeof(ServerChose))]
	[InlineData(typeof(ServerQuanerio))]
	public void AMissingFlagIsSeededBesideAnExistingName(Type serverMenu)
	{
		// Player2 is saved before the scene starts. The saved name survives, yet the flag for the
		// default team-2 name is still written.
		PlayerPrefs.SetString("Player2", "Saved");
		ServerChose menu = Menu(serverMenu);
		Assert.Equal("Saved", PlayerPrefs.GetString("Player2"));
		Assert.Equal(1, PlayerPrefs.GetInt("Char2: " + menu.playerTeam2));

		// Deleting a flag after the first frame and stepping again shows the seeding also repeats
		// on later frames, for either server menu.
		PlayerPrefs.DeleteKey("Char1: " + menu.playerTeam1);
		EngineLoop.Step();
		Assert.Equal(1, PlayerPrefs.GetInt("Char1: " + menu.playerTeam1));
		Assert.Equal(menu.playerTeam1, PlayerPrefs.GetString("Player1"));
	}

	[Fact]
	public void PortalServerChoiceSignsInWithTheAppIdAndSceneVersion()
	{
		Garter portal = Garter.I;
		// The portal values must be in place before the menu starts. The space in the token is
		// escaped as %20 in the auth GET parameters.
		portal.AuthToken = "token 7";
		portal.GameIdValue = 42;
		portal.UniqueUserId = "user-7";
		portal.MultiplayerAppId = "app-7";
		portal.MultiplayerVersionPrefix = "3";
		ServerChose menu = Menu(typeof(ServerQuanerio));

		Command("call ServerQuanerio.eu");
		AuthenticationValues first = PhotonNetwork.AuthValues;
		Assert.Equal(CustomAuthenticationType.Custom, first.AuthType);
		Assert.Equal("u=token%207&g=42", first.AuthGetParameters);
		Assert.Equal("user-7", first.UserId);
		Assert.Equal("app-7", PhotonNetwork.PhotonServerSettings.AppID);
		// The game version is the prefix, a dot, then the active scene's build index.
		Assert.Equal("3." + SceneManagerHelper.ActiveSceneBuildIndex, PhotonNetwork.gameVersion);
		Assert.NotEqual(0, SceneManagerHelper.ActiveSceneBuildIndex);
		Assert.True(menu.lob.activeSelf && !menu.uiLobby.activeSelf);

		// A second region choice builds a fresh AuthenticationValues object with the same
		// parameters.
		Command("call ServerQuanerio.ru");
		Assert.NotSame(first, PhotonNetwork.AuthValues);
		Assert.Equal("u=token%207&g=42", PhotonNetwork.AuthValues.AuthGetParameters);
		Assert.Equal(CloudRegionCode.ru, PhotonNetwork.CloudRegion);
	}

	[Fact]
	public void CharacterPickerListsEachTeamAndSavesAClick()
	{
		Menu();
		Command("call ServerChose.OpenCharacterMenu");
		// One second lets the picker fill its contents and hide loadingPan.
		EngineLoop.Run(1);
		m_CharacterSlots slots = Object.FindObjectOfType<m_CharacterSlots>();
		Assert.False(slots.loadingPan.activeSelf);
		List<Transform> buttons = Buttons(slots.team1_content);
		Assert.Equal(Characters(1).Select(c => c.Icon), buttons.Select(Icon));

		string picked = Characters(1)[1].gameObject.name;
		// The click saves the name and flag, then rebuilds the lists, so buttons must be fetched
		// again before reading marks and labels.
		buttons[1].GetComponent<Button>().onClick.Invoke();
		EngineLoop.Run(1);
		Assert.Equal(picked, PlayerPrefs.GetString("Player1"));
		Assert.Equal(1, PlayerPrefs.GetInt("Char1: " + picked));
		buttons = Buttons(slots.team1_content);
		Assert.Equal(new[] { false, true }, buttons.Select(Marked));
		Assert.Equal(new[] { "Unequipped", "Equipped" }, buttons.Select(Label));
		Assert.False(slots.loadingPan.activeSelf);

		// A click on a new button while the rebuild still fills the other panels replaces it.
		buttons[0].GetComponent<Button>().onClick.Invoke();
		// After 0.3 s the rebuild is still under way when the next click lands. After it settles,
		// each team's content holds exactly one button per character.
		EngineLoop.Run(0.3f);
		Buttons(slots.team1_content)[1].GetComponent<Button>().onClick.Invoke();
		EngineLoop.Run(1);
		GameObject[] contents = { slots.team1_content, slots.team2_content, slots.team3_content };
		Assert.Equal(new[] { 1, 2, 3 }.Select(n => Characters(n).Count), contents.Select(c => Buttons(c).Count));
	}

	[Fact]
	public void PickerSkipsExampleAndLabelsEquippedUnequippedAndNeverPicked()
	{
		ServerChose menu = Menu();
		// The label text of the button prefab, which buttons never picked keep.
		string template = menu.CreateCharacterPanel.GetComponent<m_CharacterSlots>().team_prefab.GetComponentInChildren<Text>().text;
		// Only team 3's second character gets a flag, so it alone among the second buttons reads
		// Unequipped. The first button of each team is the seeded default.
		PlayerPrefs.SetInt("Char3: " + Characters(3)[1].gameObject.name, 1);
		Command("call ServerChose.OpenCharacterMenu");
		EngineLoop.Run(1);
		m_CharacterSlots slots = Object.FindObjectOfType<m_CharacterSlots>();
		GameObject[] contents = { slots.team1_content, slots.team2_content, slots.team3_content };
		for (int n = 1; n <= 3; n++) {
			Sprite example = Resources.Load<GameObject>("Characters/Team" + n + "/Example").GetComponentInChildren<m_CharacterData>().Icon;
			List<Transform> buttons = Buttons(contents[n - 1]);
			Assert.Equal(Characters(n).Count, buttons.Count);
			Assert.DoesNotContain(example, buttons.Select(Icon));
			Assert.Equal("Equipped", Label(buttons[0]));
			Assert.True(Marked(buttons[0]));
			Assert.False(Marked(buttons[1]));
			Assert.Equal(n == 3 ? "Unequipped" : template, Label(buttons[1]));
		}
	}

	[Fact]
	public void MaxAiPickerShowsTheStartChoiceAndRoomFollows()
	{
		ServerChose menu = Menu();
		// The picker lies inactive under lob before a server is chosen, hence the lookup that
		// includes inactive objects.
		ListHandlerMaxAi picker = menu.lob.GetComponentInChildren<ListHandlerMaxAi>(true);
		Command("call ServerChose.eu");
		// After connecting, the picker text and the room's maxAi both start at
		// numbers[startIndex]. Next and Previous move both by one entry.
		Assert.Equal(picker.numbers[picker.startIndex].ToString(), picker.text.text);
		Assert.Equal(picker.numbers[picker.startIndex], RoomMultiplayerMenu.instance.maxAi);
		Command("click Next");
		Assert.Equal(picker.numbers[picker.startIndex + 1].ToString(), picker.text.text);
		Assert.Equal(picker.numbers[picker.startIndex + 1], RoomMultiplayerMenu.instance.maxAi);
		Command("click Previous");
		Assert.Equal(picker.numbers[picker.startIndex], RoomMultiplayerMenu.instance.maxAi);
	}

	[Fact]
	public void MaxAiPickerStopsAtTheEnds()
	{
		ServerChose menu = Menu();
		ListHandlerMaxAi picker = menu.lob.GetComponentInChildren<ListHandlerMaxAi>(true);
		// -1 lies outside the array. The checks below show the picker then starts at numbers[0].
		picker.startIndex = -1;
		Command("call ServerChose.eu");
		int first = picker.numbers[0], last = picker.numbers[picker.numbers.Length - 1];
		Assert.Equal(first.ToString(), picker.text.text);
		picker.Previous();
		Assert.Equal(first.ToString(), picker.text.text);
		Assert.Equal(first, RoomMultiplayerMenu.instance.maxAi);
		// Length+1 presses of Next from the first entry overshoot the end, yet the value stays at
		// the last number. One Previous then gives the second to last.
		for (int i = 0; i <= picker.numbers.Length; i++) picker.Next();
		Assert.Equal(last.ToString(), picker.text.text);
		Assert.Equal(last, RoomMultiplayerMenu.instance.maxAi);
		picker.Previous();
		Assert.Equal(picker.numbers[picker.numbers.Length - 2], RoomMultiplayerMenu.instance.maxAi);
	}

	[Fact]
	public void RoomOfBotsThenTheTeamsPickSpawnsAtItsPoint()
	{
		// A team button before any room spawns nobody.
		Menu();
		RoomMultiplayerMenu room = RoomMultiplayerMenu.instance;
		room.SpawnPlayer("Team1");
		Assert.Null(room.Player);

		Command("call ServerChose.eu");
		Command("call RoomMultiplayerMenu.CreateRoom YouVsBots");
		// Player2 is set after the room exists. The spawn reads it then, so the second team-2
		// character is the one spawned.
		PlayerPrefs.SetString("Player2", Characters(2)[1].gameObject.name);
		Assert.Equal("YouVsBots", room.gameMode);
		// The static allowed-weapons string follows the room's AllowedWeapons property.
		Assert.Equal((string)PhotonNetwork.room.CustomProperties["AllowedWeapons"], RoomMultiplayerMenu.roomAllowedWeapons);
		Assert.Equal(0, PhotonNetwork.player.CustomProperties["Kills"]);
		// Unity's bool conversion counts destroyed entries as false, so only live bots are
		// counted.
		Assert.Equal(room.maxAi, room.aiAlive.Count(b => b));

		Command("call RoomMultiplayerMenu.SpawnPlayer Team2");
		Assert.Equal(Characters(2)[1].gameObject.name + "(Clone)", room.Player.name);
		Assert.Same(room.Player, room.Playerfind);
		Assert.Equal(room.team_2.spawnPoint.position, room.Player.transform.position);
		Assert.Equal("Team2", PhotonNetwork.player.CustomProperties["TeamName"]);
		Assert.Equal("Team2", room.Player.GetComponent<PlayerNetworkController>().playerTeam);
		Assert.Contains(room.Player, WaveHumanSpectatorManager.instance.players);

		// A second room after leaving the first brings maxAi bots again.
		Command("click Disconnect");
		Command("call ServerChose.eu");
		Command("call RoomMultiplayerMenu.CreateRoom YouVsBots");
		Assert.Equal(room.maxAi, room.aiAlive.Count(b => b));
	}

	[Fact]
	public void TheRoomHoldsItsModeZeroScoresAndAllowedWeapons()
	{
		Menu();
		// The instance's allowedWeapons is set before the room is made. It becomes both the room
		// property and the static copy.
		RoomMultiplayerMenu.instance.allowedWeapons = "[WEP01][WEP03]";
		Command("call ServerChose.eu");
		Command("call RoomMultiplayerMenu.CreateRoom TDM");
		var properties = PhotonNetwork.room.CustomProperties;
		Assert.Equal("TDM", properties["GameMode"]);
		foreach (string score in new[] { "Team1Score", "Team2Score", "Team3Score" })
			Assert.Equal(0, properties[score]);
		Assert.Equal("[WEP01][WEP03]", properties["AllowedWeapons"]);
		Assert.Equal("[WEP01][WEP03]", RoomMultiplayerMenu.roomAllowedWeapons);
		// A TDM room creates no bots.
		Assert.Empty(RoomMultiplayerMenu.instance.aiAlive);
	}

	[Theory]
	[InlineData("YouVsBots", 1)]
	[InlineData("TDM", 0)]
	public void ABotsDeathBringsOneNewBotOnlyInYouVsBots(string mode, int newBots)
	{
		RoomMultiplayerMenu room = InRoom(mode);
		List<GameObject> bots = room.aiAlive.ToList();
		// A TDM room has no bots, so nothing is destroyed there. In YouVsBots the first bot is
		// removed before RespawnAI.
		if (bots.Count > 0) PhotonNetwork.Destroy(bots[0]);
		// The 0.5 s delay fits inside the one-second run. The live count returns to the starting
		// number: one new bot in YouVsBots, none in TDM.
		room.RespawnAI(0.5f);
		EngineLoop.Run(1);
		Assert.Equal(newBots, room.aiAlive.Count(b => b && !bots.Contains(b)));
		Assert.Equal(bots.Count, room.aiAlive.Count(b => b));
	}

	[Fact]
	public void PortalAdIsAskedOnceAndMoreGamesOpensItsUrl()
	{
		Menu();
		EngineLoop.Run(1);
		// After a second of frames, AdRequests holds a single entry, 2.
		Assert.Equal(new[] { 2 }, Garter.I.AdRequests);
		// moreGames prints an OpenURL line with its argument. OpenDiscord prints none here.
		Assert.Contains("OpenURL: http://localhost/more", Command("call LinkMobile.moreGames http://localhost/more"));
		Assert.DoesNotContain("OpenURL", Command("call Link.OpenDiscord"));
	}
}
