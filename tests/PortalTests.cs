/*
 * Each test drives the portal GUI of a freshly built portal scene through text commands sent to
 * Host.Execute (set, click, key, call), then steps the engine and checks panels, texts, IMGUI
 * strings and the Idnet user. Account and SignIn prepare the server side. Reach walks the
 * four-step register flow with the answers in Valid, so the tests of later steps depend on those
 * answers still being accepted. The other tests cover login, the leaderboard's pages, modes and
 * score lines, achievements, the profile and logout shortcuts, the filtering of API errors and the
 * account and game data kept in player prefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The portal GUI in the example's portal scene, driven as a player would.</summary>
public class PortalTests : EngineTest
{
	/// <summary>
	/// xUnit makes a new instance for each test case, so every test builds and drives its own
	/// portal scene.
	/// </summary>
	readonly IdnetGui gui;

	public PortalTests()
	{
		gui = Scenes.Portal();
		// One frame runs so the scene's components have started before the first command is sent.
		EngineLoop.Step();
	}

	// One command of the start; it must not report an error.
	static void Do(string line)
	{
		string output = Host.Execute(line);
		// A command fails the test only if its output holds "error:" or "Error:"; other wording of
		// a failure goes unnoticed.
		Assert.DoesNotContain("error:", output);
		Assert.DoesNotContain("Error:", output);
	}

	static List<string> Drawn()
	{
		// Tests search this list for leaderboard, menu and profile strings, so a text must match
		// in full, markup included.
		return IMGUIHost.Drawn.Select(i => i.Text).ToList();
	}

	// An account on the portal's server, signed out again.
	static void Account(string email, string password, string nickname)
	{
		Idnet.I.Register(email, password, nickname, null);
		// Register leaves the new account signed in (SignIn relies on this), so the explicit
		// Logout is what makes these accounts signed out.
		Idnet.I.Logout();
		EngineLoop.Run(0.5f);
	}

	static void SignIn()
	{
		Idnet.I.Register("bob@example.com", "hunter22", "Bob", null);
		EngineLoop.Run(0.5f);
	}

	Button NextOrFinish()
	{
		// Next shows on steps 0 to 2 and Finish only on step 3 (see
		// DotsAndNavigationFollowTheStep), so this returns the button the current step uses.
		return (gui.NextButton.activeSelf ? gui.NextButton : gui.FinishButton).GetComponent<Button>();
	}

	int LitDot()
	{
		// The lit dot is the one whose green channel is below 0.5; FindIndex gives -1 when no dot
		// is lit, which fails the comparison with the step.
		return Array.FindIndex(gui.Dots, d => d.color.g < 0.5f);
	}

	// The answers of a register step (step 2: the avatar button; step 3: month and year indexes,
	// each picked after another entry, so going back to the placeholder is stored too).
	static void Answer(int step, string a, string b)
	{
		// With an empty avatar name on step 2 nothing is clicked, leaving the gender unpicked; a
		// step number above 3 sets nothing but still runs the frames.
		switch (step) {
		case 0: Do("set RegNickname " + a); break;
		case 1: Do("set RegEmail " + a); Do("set RegPassword " + b); break;
		case 2: if (a != "") Do("click " + a); break;
		case 3: Do("set MonthsList 1"); Do("set MonthsList " + a); Do("set YearList 1"); Do("set YearList " + b); break;
		}
		// These frames let the GUI check the new answers before a test reads whether Next or
		// Finish is interactable.
		EngineLoop.Run(0.04f);
	}

	/// <summary>
	/// One accepted answer pair per step, indexed by step; the register test expects GirlButton to
	/// be stored as "Female" and month index "3" as the birth month.
	/// </summary>
	static readonly string[][] Valid = {
		new[] { "Alice", "" }, new[] { "alice@example.com", "secret1" }, new[] { "GirlButton", "" }, new[] { "3", "20" }
	};

	// Opens the register form and answers each step before the given one, pressing Next.
	void Reach(int step)
	{
		Do("call IdnetGui.SetRegisterState");
		// Reach(0) only opens the form and Reach(3) stops with the last step showing; the
		// assertion makes a rejected Valid answer fail here instead of in a later check.
		for (int i = 0; i < step; i++) {
			Answer(i, Valid[i][0], Valid[i][1]);
			Assert.True(NextOrFinish().interactable);
			Do("click NextButton");
		}
	}

	[Fact]
	public void LoginFillsTheFieldsSignsInAndEscapeCloses()
	{
		Account("bob@example.com", "hunter22", "Bob");
		// The current user's email is set before the login state opens, and the check below shows
		// the email field is filled from it.
		Idnet.User.Current.Email = "bob@example.com";
		Do("call IdnetGui.SetLoginState");
		Assert.True(gui.LoginPanel.activeInHierarchy);
		Assert.Equal("Login", gui.LoginTitle.text);
		Assert.Equal("bob@example.com", gui.LoginEmailField.text);

		Do("set LoginPassword hunter22");
		Do("click LoginButton");
		Assert.True(Idnet.User.LoggedIn());
		Assert.Equal("Bob", Idnet.User.Current.Nickname);

		// Escape takes the state machine to ClosedState, which hides the login panel.
		Do("key Escape");
		Assert.Equal(typeof(IdnetGui.ClosedState), gui.Cfsm.ActiveType);
		Assert.False(gui.LoginPanel.activeSelf);
	}

	/// <summary>
	/// Every row logs in against Bob's account and expects both the dialog text and no signed-in
	/// user; empty fields are refused before the password is looked at.
	/// </summary>
	[Theory]
	[InlineData("", "", "Email & Password required")]
	[InlineData("bob@example.com", "wrong11", "Wrong password.")]
	[InlineData("nobody@example.com", "hunter22", "No account uses this email.")]
	public void LoginErrorsAreShown(string email, string password, string error)
	{
		Account("bob@example.com", "hunter22", "Bob");
		Do("call IdnetGui.SetLoginState");
		Do("set LoginEmail " + email);
		Do("set LoginPassword " + password);
		Do("click LoginButton");
		Assert.Equal(error, gui.LoginErrorDialog.text);
		Assert.False(Idnet.User.LoggedIn());
	}

	[Fact]
	public void RegisterFromTheLeaderboardSignsUpPostsTheScoreAndCloses()
	{
		// The score is posted while signed out, so the board offers "Register to submit"; after
		// registering, BestScore shows the score was carried to the new account.
		Idnet.I.PostHighscore(777);
		Idnet.I.Leaderboard("highscores");
		EngineLoop.Step();
		Do("click Register to submit");
		Assert.True(gui.RegisterPanel.activeInHierarchy);
		Assert.Equal(new[] { true, false, false, false }, gui.RegisterFlowStates.Select(s => s.activeSelf));

		Reach(3);
		// Index 0 of each list is the placeholder, so months have 12 entries after it; year option
		// k reads the current year minus (k - 1), e.g. option 71 is 70 years back.
		Assert.Equal(13, gui.MonthsList.options.Count);
		Assert.Equal(72, gui.YearList.options.Count);
		Assert.Equal(DateTime.Now.Year.ToString(), gui.YearList.options[1].text);
		Assert.Equal((DateTime.Now.Year - 70).ToString(), gui.YearList.options[71].text);
		// Going back to step 2 keeps the chosen avatar: GirlButton stays on its highlighted sprite
		// and BoyButton shows its disabled sprite.
		Do("click PreviousButton");
		Assert.Same(gui.GirlButton.spriteState.highlightedSprite, gui.GirlButton.image.sprite);
		Assert.Same(gui.BoyButton.spriteState.disabledSprite, gui.BoyButton.image.sprite);
		Do("click NextButton");
		Answer(3, "3", "20");
		Assert.True(NextOrFinish().interactable);
		Do("click FinishButton");

		Assert.True(Idnet.User.LoggedIn());
		Idnet.User user = Idnet.User.Current;
		// The month is stored as the index string and the year as the option's text; by the rule
		// above option 20 is the current year minus 19.
		Assert.Equal(new[] { "Alice", "alice@example.com", "Female", "3", gui.YearList.options[20].text },
			new[] { user.Nickname, user.Email, user.Gender, user.BirthMonth, user.BirthYear });
		Assert.Equal(777, user.BestScore);
		Assert.Equal(typeof(IdnetGui.ClosedState), gui.Cfsm.ActiveType);
		Assert.False(gui.RegisterPanel.activeSelf);
	}

	[Fact]
	public void ATakenEmailSendsTheFlowBackToItsStep()
	{
		// Alice's email already has an account, so finishing fails and the flow returns to step 1,
		// the email step, with the error in the register dialog.
		Account("alice@example.com", "other11", "Al");
		Reach(3);
		Answer(3, "3", "20");
		Do("click FinishButton");
		Assert.False(Idnet.User.LoggedIn());
		Assert.Equal(new[] { false, true, false, false }, gui.RegisterFlowStates.Select(s => s.activeSelf));
		Assert.Equal("This email is already registered.", gui.RegisterErrorDialog.text);
	}

	/// <summary>
	/// Rows cover the nickname minimum of 2, an email whose domain has no dot, mixed case that
	/// still passes, a 5-character password, no avatar, the month or year placeholder 0 and the
	/// last options 12 and 71; step-3 rows leave the error unchecked.
	/// </summary>
	[Theory]
	[InlineData(0, "A", "", false, "Nickname must be at least 2 letters")]
	[InlineData(0, "Al", "", true, "")]
	[InlineData(1, "alice@example", "secret1", false, "Please enter valid email address")]
	[InlineData(1, "Alice@Example.COM", "secret1", true, "")]
	[InlineData(1, "alice@example.com", "12345", false, "Password must be 6 or more long")]
	[InlineData(2, "", "", false, "")]
	[InlineData(2, "BoyButton", "", true, "")]
	[InlineData(3, "0", "20", false, "")]
	[InlineData(3, "3", "0", false, "")]
	[InlineData(3, "12", "71", true, "")]
	public void EachRegisterStepChecksItsAnswers(int step, string a, string b, bool passes, string error)
	{
		Reach(step);
		Answer(step, a, b);
		Assert.Equal(passes, NextOrFinish().interactable);
		// Only steps 0 to 2 have a Next handler to call; step 3 finishes through FinishButton
		// instead.
		if (step < 3 && !passes) {
			// The disabled button can't be clicked; its handler still refuses the step.
			Do("call IdnetGui.RegisterNext");
			Assert.True(gui.RegisterFlowStates[step].activeSelf);
			Assert.Equal(error, gui.RegisterErrorDialog.text);
		}
	}

	[Fact]
	public void DotsAndNavigationFollowTheStep()
	{
		Reach(0);
		for (int step = 0; step < 4; step++) {
			Assert.Equal(step, LitDot());
			Assert.Equal(step > 0, gui.PreviousButton.activeSelf);
			Assert.Equal(step < 3, gui.NextButton.activeSelf);
			Assert.Equal(step == 3, gui.FinishButton.activeSelf);
			Assert.Equal(step == 3, gui.RegBottomPanel2.activeSelf);
			Assert.Equal(step < 3, gui.RegBottomPanel1.activeSelf);
			// Each step is entered with its button disabled, before its answers are given.
			Assert.False(NextOrFinish().interactable);
			if (step < 3) {
				Answer(step, Valid[step][0], Valid[step][1]);
				Do("click NextButton");
			}
		}
		// After the loop step 3 shows, so Previous returns to step 2 and swaps Finish back for
		// Next.
		Do("click PreviousButton");
		Assert.Equal(2, LitDot());
		Assert.True(gui.NextButton.activeSelf);
		Assert.False(gui.FinishButton.activeSelf);
		Assert.True(gui.RegisterFlowStates[2].activeSelf);
		Assert.False(gui.RegisterFlowStates[3].activeSelf);
	}

	[Fact]
	public void SecretMenuOpensTheLeaderboardAndCloseShutsIt()
	{
		// This chord opens the secret menu state, whose IMGUI output includes the app id.
		Do("key Control+Alt+Shift+A");
		Assert.Equal(typeof(IdnetGui.SecretState), gui.Cfsm.ActiveType);
		Assert.Contains("Secret Menu", Drawn());
		Assert.Contains(Idnet.AppId, Drawn());

		Do("click Leaderboard");
		List<string> board = Drawn();
		Assert.Contains("LEADERBOARD", board);
		Assert.Contains("<color=grey>1.</color>", board);
		// Nicknames are cut to 14 characters: "CaptainLongNickname" is shown as "CaptainLongNic".
		Assert.Contains("CaptainLongNic", board);
		Assert.DoesNotContain("CaptainLongNickname", board);
		Assert.Contains("950", board);
		// The date uses dd MMM yyyy in the invariant culture, upper-cased, so the month name does
		// not depend on the machine's language.
		Assert.Contains("<color=grey>" + DateTime.Now.ToString("dd MMM yyyy", System.Globalization.CultureInfo.InvariantCulture).ToUpper() + "</color>", board);
		Assert.Contains("<color=grey>Recent score:</color><color=#335EA7>  None yet</color>", board);
		Assert.Contains("Register to submit", board);

		// Both flags are raised first, so the check after Close shows that closing the board
		// clears them.
		Idnet.I.TimerLeaderboard = Idnet.I.ReverseLeaderboard = true;
		Do("click Close");
		Assert.Equal(typeof(IdnetGui.ClosedState), gui.Cfsm.ActiveType);
		Assert.False(Idnet.I.TimerLeaderboard || Idnet.I.ReverseLeaderboard);
		Assert.Empty(Drawn());
	}

	[Fact]
	public void LeaderboardPagesAndModes()
	{
		SignIn();
		// This entry is dated three days ago: it is listed on the all-time board but is left out
		// once the Today mode is picked.
		Idnet.I.AddScore("Veteran", 5000, null, DateTime.Now.AddDays(-3));
		Idnet.I.Leaderboard("highscores");
		EngineLoop.Step();
		Assert.Contains("Veteran", Drawn());
		Assert.Contains("RightArrow", Drawn());
		Assert.DoesNotContain("LeftArrow", Drawn());

		Do("click RightArrow");
		Assert.Contains("page 2", Drawn());
		// Page 2 starts at rank 11, so pages hold ten rows; there is no arrow before the first
		// page or after the last.
		Assert.Contains("<color=grey>11.</color>", Drawn());
		Assert.Contains("LeftArrow", Drawn());
		Assert.DoesNotContain("RightArrow", Drawn());
		Do("click LeftArrow");
		Assert.Contains("page 1", Drawn());
		Assert.Contains("<color=grey>1.</color>", Drawn());

		Do("click RightArrow");
		// Picking Today from page 2 sends the board back to page 1.
		Do("click Today");
		Assert.Equal(Idnet.LeaderboardMode.Today, Idnet.I.LeaderboardModeValue);
		Assert.Contains("page 1", Drawn());
		Assert.DoesNotContain("Veteran", Drawn());
		Assert.Contains("CaptainLongNic", Drawn());
	}

	/// <summary>
	/// A timer board shows 83456 as 01:23:456 (1 min 23.456 s); signed out, the line reads "Recent
	/// score" in plain digits even for a timer board, and the "All Time" tab appears only when
	/// signed in.
	/// </summary>
	[Theory]
	[InlineData(true, false, "<color=grey>Personal best:</color><color=#335EA7> 83456</color>", "83456")]
	[InlineData(true, true, "<color=grey>Personal best:</color><color=#335EA7> 01:23:456</color>", "01:23:456")]
	[InlineData(false, true, "<color=grey>Recent score:</color><color=#335EA7> 83456</color>", "Register to submit")]
	public void PersonalBestAndScoresInTheBoardsForm(bool signedIn, bool timer, string best, string shown)
	{
		if (signedIn)
			SignIn();
		Idnet.I.TimerLeaderboard = timer;
		Idnet.I.PostHighscore(83456);
		Idnet.I.Leaderboard("highscores");
		EngineLoop.Step();
		Assert.Contains(best, Drawn());
		Assert.Contains(shown, Drawn());
		Assert.Equal(signedIn, Drawn().Contains("All Time"));
	}

	[Theory]
	[InlineData(false, true, 0, "")]
	[InlineData(true, true, 0, "No Achievements unlocked. ")]
	[InlineData(true, true, 1, "Congratulations! You have unlocked 1 achievement.")]
	[InlineData(true, true, 2, "Congratulations! You have unlocked 2 achievements.")]
	[InlineData(true, false, 0, "The developer has not set up any achievements.")]
	public void AchievementsShowTheirStateAndCount(bool signedIn, bool setUp, int unlocked, string status)
	{
		// Emptying GameAchievements stands for a game with no achievements; the "No Achievements
		// unlocked. " status keeps its trailing space.
		if (!setUp)
			Idnet.I.GameAchievements.Clear();
		if (signedIn)
			SignIn();
		// The first `unlocked` achievements are unlocked, so the rest are expected to be drawn as
		// "Locked" and the signed-out page to offer REGISTER.
		foreach (PlayerAchievement a in Idnet.I.GameAchievements.Take(unlocked))
			Idnet.I.UnlockAchievement(a.achievement);
		Do("key Control+Alt+Shift+A");
		Do("click Achievements");
		Assert.Equal(status, gui.StatusText);
		Assert.Equal(unlocked, Drawn().Count(t => t == "Unlocked"));
		Assert.Equal(Idnet.I.GameAchievements.Count - unlocked, Drawn().Count(t => t == "Locked"));
		Assert.Equal(!signedIn, Drawn().Contains("REGISTER"));
	}

	[Fact]
	public void ProfileShortcutShowsTheUserAndLogoutCloses()
	{
		SignIn();
		// Shift+P opens the profile when signed in; signed out, it opens the login panel instead,
		// as the end of this test checks.
		Do("key Shift+P");
		Assert.Contains("PROFILE", Drawn());
		Assert.Contains("bob@example.com", Drawn());
		Assert.Contains("Bob", Drawn());
		Do("click LOGOUT");
		Assert.False(Idnet.User.LoggedIn());
		// The closing status gains dots over time: no dots right after logout, three dots and a
		// closed GUI after 0.4 s.
		Assert.Equal("Logged out. Closing", gui.StatusText);
		EngineLoop.Run(0.4f);
		Assert.Equal("Logged out. Closing...", gui.StatusText);
		Assert.Equal(typeof(IdnetGui.ClosedState), gui.Cfsm.ActiveType);

		SignIn();
		// Shift+L signs the user out without going through the profile.
		Do("key Shift+L");
		Assert.False(Idnet.User.LoggedIn());
		EngineLoop.Run(0.4f);
		Do("key Shift+P");
		Assert.True(gui.LoginPanel.activeInHierarchy);
	}

	[Theory]
	[InlineData("Invalid api key", "")]
	[InlineData("Key expired", "")]
	[InlineData("Too many attempts", "Too many attempts")]
	public void ApiErrorsMentioningAKeyAreNotShown(string message, string shown)
	{
		Do("call IdnetGui.SetLoginState");
		// Interactable starts false to show that ApiException turns it back on; messages holding
		// "key" or "Key" leave the login dialog empty, others are shown as they are.
		gui.Interactable = false;
		gui.ApiException(new Exception(message));
		EngineLoop.Step();
		Assert.True(gui.Interactable);
		Assert.Equal(shown, gui.LoginErrorDialog.text);
	}

	[Fact]
	public void LocalAccountAndGameDataAreKeptAndCleared()
	{
		var prefs = new HGarterPlayerPrefs();
		Account("bob@example.com", "hunter22", "Bob");
		Do("call IdnetGui.SetLoginState");
		Do("set LoginEmail bob@example.com");
		Do("set LoginPassword hunter22");
		Do("click LoginButton");
		Do("key Escape");
		// After a login the account data holds the user JSON with the nickname and a second entry
		// of 64 characters.
		string[] account = prefs.GetAccountData();
		Assert.Contains("\"nickname\":\"Bob\"", account[0]);
		Assert.Equal(64, account[1].Length);

		// Each game keeps its data, a second string and its save events; an empty event array
		// reads back as null, like a game never stored.
		prefs.SetGameData("zombies", "{\"wave\":4}", "h1", new[] { "won", "lost" });
		prefs.SetGameData("racing", "{}", "h2", new string[0]);
		Assert.Equal(new[] { "{\"wave\":4}", "h1" }, prefs.GetGameData("zombies"));
		Assert.Equal(new[] { "won", "lost" }, prefs.GetSaveEvents("zombies"));
		Assert.Null(prefs.GetSaveEvents("racing"));
		Assert.Null(prefs.GetSaveEvents("chess"));

		// Clearing one game empties its data and events and the account data too, while the other
		// game's data stays.
		prefs.Clear("zombies");
		Assert.Equal(new[] { "", "" }, prefs.GetGameData("zombies"));
		Assert.Null(prefs.GetSaveEvents("zombies"));
		Assert.Equal(new[] { "", "" }, prefs.GetAccountData());
		Assert.Equal(new[] { "{}", "h2" }, prefs.GetGameData("racing"));
	}
}
