// Stand-in for the id.net portal SDK (Idnet): accounts, sign-in, leaderboards and achievements kept
// in memory and shown through the scene's IdnetGui; no network, no browser login. Errors go to the
// GUI (IdnetGui.ApiException, or SetCurrentFlowState back to the register step at fault).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class Idnet {
	// Same order as IdnetGui's mode buttons (Today, 7 Days, 30 Days, All Time): it casts the index.
	public enum LeaderboardMode { Today, Last7Days, Last30Days, AllTime }

	public const string DefaultTable = "highscores";
	public const int PageSize = 10;
	// The register step that holds the email and password fields.
	const int EmailRegisterStep = 1;

	static Idnet instance;

	static Idnet() {
		EngineLoop.Resetting += () => {
			instance = null;
			AppId = "local-app-id";
			SdkVersion = "stand-in";
			ApiCallsCounter = 0;
		};
	}

	public static Idnet I {
		get {
			if (instance == null)
				instance = new Idnet();
			return instance;
		}
	}

	// Plain settings (the host may change them).
	public static string AppId { get; set; } = "local-app-id";
	public static string SdkVersion { get; set; } = "stand-in";
	// Every call that would reach the portal's server counts here.
	public static int ApiCallsCounter { get; private set; }

	public string GameName { get; set; } = "";
	public string RefererDomain { get; set; } = "localhost";
	public bool IsBlacklisted { get; set; }
	public bool IsSponsor { get; set; }
	public bool ShowRealAdvert { get; set; }
	public bool EnableY8ToIDnetBanner { get; set; }
	public bool EnableLocalhostTest { get; set; }
	// Scores are milliseconds of a timer (shown as mm:ss:fff).
	public bool TimerLeaderboard { get; set; }
	// Lower scores rank first.
	public bool ReverseLeaderboard { get; set; }

	public string LeaderboardTable { get; set; } = DefaultTable;
	public LeaderboardMode LeaderboardModeValue { get; set; } = LeaderboardMode.AllTime;
	// 1-based page of PageSize rows.
	public int LeaderboardPage { get; set; } = 1;
	// The page RefreshLeaderboard last fetched.
	public List<Highscore> Highscores { get; private set; } = new List<Highscore>();

	// Birth dropdown entries, filled by IdnetGui.SetDOBDropDowns.
	public List<string> MonthsList { get; private set; } = new List<string>();
	public List<string> YearList { get; private set; } = new List<string>();

	public int CurrentYear {
		get { return DateTime.Now.Year; }
	}

	// Kept by Register(Action<Exception>) and called once by CloseGui with LoginRegisterException.
	public Action<Exception> ClosedLoginRegister { get; set; }
	public Exception LoginRegisterException { get; set; }

	// Host side: the game's achievements (every user sees these, each with his own unlock state).
	public List<PlayerAchievement> GameAchievements = new List<PlayerAchievement>();

	class Account {
		public string Password;
		public User User;
	}

	readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	readonly List<Highscore> scores = new List<Highscore>();
	int nextPid = 1;
	User current = new User();
	IdnetGui gui;
	IdnetGui datesFilledFor;

	// The scene's IdnetGui (found again when it is gone). The first time a GUI is met its birth
	// dropdowns are filled.
	public IdnetGui Gui {
		get {
			if (gui == null)
				gui = UnityEngine.Object.FindObjectOfType<IdnetGui>();
			if (gui != null && !ReferenceEquals(datesFilledFor, gui) && gui.MonthsList != null && gui.YearList != null) {
				datesFilledFor = gui;
				gui.SetDOBDropDowns();
			}
			return gui;
		}
	}

	public bool IsShowingGui() {
		var g = Gui;
		return g != null && g.Cfsm.ActiveState != null && g.Cfsm.ActiveType != typeof(IdnetGui.ClosedState);
	}

	// Closes the GUI, then hands a pending register/login callback the exception (null on success)
	// and forgets it.
	public void CloseGui() {
		var g = Gui;
		if (g != null && g.Cfsm.ActiveType != typeof(IdnetGui.ClosedState))
			g.Cfsm.SetState<IdnetGui.ClosedState>();
		var callback = ClosedLoginRegister;
		if (callback == null)
			return;
		var exception = LoginRegisterException;
		ClosedLoginRegister = null;
		LoginRegisterException = null;
		callback(exception);
	}

	// Opens the register form; closedCallback is called when the GUI closes.
	public void Register(Action<Exception> closedCallback) {
		ClosedLoginRegister = closedCallback;
		LoginRegisterException = null;
		var g = Gui;
		if (g != null)
			g.Cfsm.SetState<IdnetGui.RegisterState>();
	}

	// The form's other answers (first name, gender, birth) are taken from User.Current, where the
	// GUI writes them.
	public void Register(string email, string password, string nickname, Action<User, Exception> callback) {
		ApiCallsCounter++;
		var key = EmailKey(email);
		if (accounts.ContainsKey(key)) {
			ShowError(new Exception("This email is already registered."), EmailRegisterStep);
			return;
		}
		var form = current;
		var user = new User();
		user.Email = key;
		user.Nickname = nickname;
		user.Firstname = form.Firstname;
		user.Gender = form.Gender;
		user.BirthMonth = form.BirthMonth;
		user.BirthYear = form.BirthYear;
		user.Pid = "user-" + nextPid++;
		accounts[key] = new Account { Password = password, User = user };
		SignIn(user);
		if (callback != null)
			callback(user, null);
	}

	public void Login(string email, string password, Action<User, Exception> callback) {
		ApiCallsCounter++;
		Account account;
		if (!accounts.TryGetValue(EmailKey(email), out account)) {
			ShowError(new Exception("No account uses this email."), -1);
			return;
		}
		if (account.Password != password) {
			ShowError(new Exception("Wrong password."), -1);
			return;
		}
		SignIn(account.User);
		if (callback != null)
			callback(account.User, null);
	}

	// Signs the user out, forgets the saved account and shows "Logged out" while the GUI closes.
	public void Logout() {
		if (!current.loggedIn)
			return;
		ApiCallsCounter++;
		current.loggedIn = false;
		current = new User();
		new HGarterPlayerPrefs().SetAccountData("", "");
		var g = Gui;
		if (g != null) {
			g.StatusText = "Logged out";
			g.Cfsm.SetState<IdnetGui.ClosingState>();
		}
	}

	// The profile of the signed-in user, or the login form.
	public void Profile() {
		var g = Gui;
		if (g == null)
			return;
		if (User.LoggedIn())
			g.Cfsm.SetState<IdnetGui.ProfileState>();
		else
			g.Cfsm.SetState<IdnetGui.LoginState>();
	}

	public void SecretWindow() {
		var g = Gui;
		if (g != null)
			g.Cfsm.SetState<IdnetGui.SecretState>();
	}

	public void Leaderboard(string table) {
		LeaderboardTable = string.IsNullOrEmpty(table) ? DefaultTable : table;
		LeaderboardPage = 1;
		var g = Gui;
		if (g != null)
			g.Cfsm.SetState<IdnetGui.LeaderboardState>();
		RefreshLeaderboard();
	}

	// Fetches the page LeaderboardPage of the current table for the current mode: each player's best
	// score in the mode's time span, best first; hands it to an open leaderboard.
	public void RefreshLeaderboard() {
		ApiCallsCounter++;
		if (LeaderboardPage < 1)
			LeaderboardPage = 1;
		var table = TableName(LeaderboardTable);
		var since = ModeStart(LeaderboardModeValue);
		var best = new Dictionary<string, Highscore>();
		foreach (var score in scores) {
			if (score.Table != table || score.Date < since)
				continue;
			Highscore kept;
			if (!best.TryGetValue(score.Pid, out kept) || Compare(score, kept) < 0)
				best[score.Pid] = score;
		}
		var rows = new List<Highscore>(best.Values);
		rows.Sort(Compare);
		var first = (LeaderboardPage - 1) * PageSize;
		var page = new List<Highscore>();
		for (var i = first; i < rows.Count && i < first + PageSize; i++)
			page.Add(rows[i]);
		Highscores = page;
		var g = Gui;
		if (g == null)
			return;
		var state = g.Cfsm.ActiveState as IdnetGui.LeaderboardState;
		if (state != null)
			state.LeaderboardsUpdated(Highscores);
	}

	public void PostHighscore(int score) {
		PostHighscore(score, DefaultTable);
	}

	// Keeps the score as the user's recent one; only a signed-in user's score enters the table.
	public void PostHighscore(int score, string table) {
		ApiCallsCounter++;
		current.CurrentScore = score;
		if (!current.loggedIn)
			return;
		scores.Add(new Highscore(score, current.Nickname, current.Pid, TableName(table), DateTime.Now));
		RefreshOpenLeaderboard();
	}

	public void ListAchievements() {
		ApiCallsCounter++;
		var g = Gui;
		if (g == null)
			return;
		g.Cfsm.SetState<IdnetGui.ListAchievementsState>();
		var state = g.Cfsm.ActiveState as IdnetGui.ListAchievementsState;
		if (state != null)
			state.AchievementListUpdated(current.Achievements);
	}

	// Removes the signed-in user's scores, unlocked achievements and recent score.
	public void DeleteAllProgress() {
		ApiCallsCounter++;
		var pid = current.Pid;
		if (pid != null)
			scores.RemoveAll(s => s.Pid == pid);
		foreach (var achievement in current.Achievements)
			achievement.HasUserUnlocked = false;
		current.CurrentScore = 0;
		RefreshOpenLeaderboard();
	}

	// Host side: a score from another player (by nickname), e.g. to fill the leaderboard.
	public void AddScore(string nickname, int score, string table = null, DateTime? date = null) {
		var pid = "player-" + nickname;
		scores.Add(new Highscore(score, nickname, pid, TableName(table), date ?? DateTime.Now));
		RefreshOpenLeaderboard();
	}

	// Host side: defines one of the game's achievements.
	public PlayerAchievement AddAchievement(string name, string description,
		PlayerAchievement.Difficulty difficulty = PlayerAchievement.Difficulty.Unknown) {
		var achievement = new PlayerAchievement(name, description, difficulty);
		GameAchievements.Add(achievement);
		return achievement;
	}

	// Host side: the current user unlocks the named achievement; false when there is none.
	public bool UnlockAchievement(string name) {
		foreach (var achievement in current.Achievements) {
			if (achievement.achievement == name) {
				achievement.HasUserUnlocked = true;
				return true;
			}
		}
		return false;
	}

	void SignIn(User user) {
		// A recent score made before signing in stays with the user, to be posted.
		if (current.CurrentScore != 0)
			user.CurrentScore = current.CurrentScore;
		current.loggedIn = false;
		user.loggedIn = true;
		current = user;
	}

	void ShowError(Exception error, int registerStep) {
		Debug.Log("Idnet: " + error.Message);
		var g = Gui;
		if (g == null)
			return;
		if (registerStep >= 0 && g.RegisterFlowStates != null && registerStep < g.RegisterFlowStates.Length)
			g.SetCurrentFlowState(registerStep, error);
		else
			g.ApiException(error);
	}

	void RefreshOpenLeaderboard() {
		var g = Gui;
		if (g != null && g.Cfsm.ActiveState is IdnetGui.LeaderboardState)
			RefreshLeaderboard();
	}

	int Compare(Highscore a, Highscore b) {
		var order = ReverseLeaderboard ? a.Score.CompareTo(b.Score) : b.Score.CompareTo(a.Score);
		return order != 0 ? order : a.Date.CompareTo(b.Date);
	}

	internal int BestScoreOf(User user) {
		if (user.Pid == null)
			return 0;
		var table = TableName(LeaderboardTable);
		Highscore best = null;
		foreach (var score in scores) {
			if (score.Pid == user.Pid && score.Table == table && (best == null || Compare(score, best) < 0))
				best = score;
		}
		return best == null ? 0 : (int)best.Score;
	}

	static DateTime ModeStart(LeaderboardMode mode) {
		switch (mode) {
			case LeaderboardMode.Today:
				return DateTime.Now.Date;
			case LeaderboardMode.Last7Days:
				return DateTime.Now.AddDays(-7);
			case LeaderboardMode.Last30Days:
				return DateTime.Now.AddDays(-30);
			default:
				return DateTime.MinValue;
		}
	}

	// null and the default names ("default", "Default") are the default table.
	static string TableName(string table) {
		if (string.IsNullOrEmpty(table) || table == "default" || table == "Default")
			return DefaultTable;
		return table;
	}

	static string EmailKey(string email) {
		return email == null ? "" : email.Trim().ToLowerInvariant();
	}

	public class User {
		// Never null: while nobody is signed in it is an anonymous user the forms write into.
		public static User Current {
			get { return I.current; }
		}

		public static bool LoggedIn() {
			return Current.loggedIn;
		}

		internal bool loggedIn;
		readonly List<PlayerAchievement> achievements = new List<PlayerAchievement>();

		// Empty, not null, until filled: the GUI's checks run on them (the email one needs a string).
		public string Email { get; set; } = "";
		public string Nickname { get; set; } = "";
		public string Firstname { get; set; } = "";
		public string Gender { get; set; } = "";
		// The month's dropdown index as text ("1" is January).
		public string BirthMonth { get; set; } = "";
		public string BirthYear { get; set; } = "";
		// The portal's player id; null until registered.
		public string Pid { get; internal set; }
		// The last score posted (kept when not signed in).
		public int CurrentScore { get; internal set; }

		// The user's best in the current leaderboard table.
		public int BestScore {
			get { return I.BestScoreOf(this); }
		}

		// The game's achievements with this user's unlock state.
		public List<PlayerAchievement> Achievements {
			get {
				foreach (var definition in I.GameAchievements) {
					if (!achievements.Exists(a => a.achievement == definition.achievement)) {
						var copy = new PlayerAchievement(definition.achievement, definition.description, definition.DifficultyValue);
						copy.IconTexture = definition.IconTexture;
						achievements.Add(copy);
					}
				}
				return achievements;
			}
		}

		// Keeps the signed-in account in the game's local store (HGarterPlayerPrefs); an anonymous
		// user saves nothing.
		public void SaveLocally() {
			if (!loggedIn)
				return;
			var data = JsonSerializer.Serialize(new Dictionary<string, string> {
				{ "pid", Pid },
				{ "email", Email },
				{ "nickname", Nickname },
				{ "firstname", Firstname },
				{ "gender", Gender },
				{ "birthMonth", BirthMonth },
				{ "birthYear", BirthYear }
			});
			var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data))).ToLowerInvariant();
			new HGarterPlayerPrefs().SetAccountData(data, hash);
		}
	}
}
