// The portal scene: IdnetGui with its uGUI login and register panels (the four register steps,
// fields, dropdowns, buttons, dots), the IMGUI skin, styles and textures it draws with; the panels'
// events are wired to IdnetGui's callbacks the way the scene's inspector wires them. The portal's
// server holds a few players' scores and the game's achievements.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the whole portal tree under one root and returns its IdnetGui. The root stays
	/// inactive until every reference, listener, texture and style is set, so the component wakes
	/// with all of them in place; the server-side scores and achievements are added only after
	/// that.
	/// </summary>
	public static IdnetGui Portal()
	{
		var root = new GameObject("Idnet");
		root.SetActive(false);
		IdnetGui gui = root.AddComponent<IdnetGui>();
		// The Canvas child also becomes gui.Canvas, and the banner, ad placeholder, exclusive menu
		// and both panels hang under it.
		Transform canvas = PortalChild<Canvas>(root.transform, "Canvas").transform;
		canvas.gameObject.AddComponent<CanvasGroup>();
		gui.Canvas = canvas.gameObject;
		gui.IDnetToY8Banner = PortalChild<Image>(canvas, "IDnetToY8Banner", false).gameObject;
		gui.AdsPlaceholder = PortalChild<Image>(canvas, "AdsPlaceholder", false).gameObject;
		gui.ExclusiveMenu = PortalChild<Transform>(canvas, "ExclusiveMenu", false).gameObject;

		// The login panel is built inactive; inside it the title, fields, error text and buttons
		// are created active, so they show as soon as the panel is turned on.
		Transform login = PortalChild<Transform>(canvas, "LoginPanel", false);
		gui.LoginPanel = login.gameObject;
		gui.LoginTitle = PortalChild<Text>(login, "LoginTitle");
		gui.LoginEmailField = PortalChild<InputField>(login, "LoginEmail");
		gui.LoginPasswordField = PortalChild<InputField>(login, "LoginPassword");
		gui.LoginErrorDialog = PortalChild<Text>(login, "LoginError");
		// Each listener ignores the new text it receives and passes the field itself, so IdnetGui
		// reads the value from the field.
		gui.LoginEmailField.onValueChanged.AddListener(_ => gui.LoginEmail(gui.LoginEmailField));
		gui.LoginPasswordField.onValueChanged.AddListener(_ => gui.LoginPassword(gui.LoginPasswordField));
		PortalChild<Button>(login, "LoginButton").onClick.AddListener(gui.LoginFinish);
		PortalChild<Button>(login, "RegisterLink").onClick.AddListener(gui.SetRegisterState);

		Transform register = PortalChild<Transform>(canvas, "RegisterPanel", false);
		gui.RegisterPanel = register.gameObject;
		gui.RegisterTitle = PortalChild<Text>(register, "RegisterTitle");
		gui.RegisterErrorDialog = PortalChild<Text>(register, "RegisterError");
		// Four register steps are made. Only the first is active (i == 0), so the flow opens on
		// the nickname and first-name step.
		Transform[] steps = new Transform[4];
		for (int i = 0; i < steps.Length; i++)
			steps[i] = PortalChild<Transform>(register, "RegisterStep" + (i + 1), i == 0);
		// The array keeps step order, so index 0 is the nickname step and index 3 is the
		// birth-date step.
		gui.RegisterFlowStates = System.Array.ConvertAll(steps, s => s.gameObject);
		gui.RegNicknameField = PortalChild<InputField>(steps[0], "RegNickname");
		gui.RegFirstnameField = PortalChild<InputField>(steps[0], "RegFirstname");
		gui.RegEmailField = PortalChild<InputField>(steps[1], "RegEmail");
		gui.RegPasswordField = PortalChild<InputField>(steps[1], "RegPassword");
		gui.RegNicknameField.onValueChanged.AddListener(_ => gui.RegisterNickname(gui.RegNicknameField));
		gui.RegFirstnameField.onValueChanged.AddListener(_ => gui.RegisterFirstname(gui.RegFirstnameField));
		gui.RegEmailField.onValueChanged.AddListener(_ => gui.RegisterEmail(gui.RegEmailField));
		gui.RegPasswordField.onValueChanged.AddListener(_ => gui.RegisterPassword(gui.RegPasswordField));
		// The avatar buttons are on the third step, and each sends a fixed gender string.
		gui.BoyButton = PortalAvatar(steps[2], "BoyButton");
		gui.GirlButton = PortalAvatar(steps[2], "GirlButton");
		gui.BoyButton.onClick.AddListener(() => gui.RegisterGender("Male"));
		gui.GirlButton.onClick.AddListener(() => gui.RegisterGender("Female"));
		gui.MonthsList = PortalChild<Dropdown>(steps[3], "MonthsList");
		gui.YearList = PortalChild<Dropdown>(steps[3], "YearList");
		gui.MonthsList.onValueChanged.AddListener(_ => gui.RegisterBirthMonth(gui.MonthsList));
		gui.YearList.onValueChanged.AddListener(_ => gui.RegisterBirthYear(gui.YearList));

		// The starting layout matches step one: bottom panel 1, Next and Previous are active,
		// while bottom panel 2 and Finish start inactive.
		gui.RegBottomPanel1 = PortalChild<Transform>(register, "RegBottomPanel1").gameObject;
		gui.RegBottomPanel2 = PortalChild<Transform>(register, "RegBottomPanel2", false).gameObject;
		gui.NextButton = PortalChild<Button>(register, "NextButton").gameObject;
		gui.FinishButton = PortalChild<Button>(register, "FinishButton", false).gameObject;
		gui.PreviousButton = PortalChild<Button>(register, "PreviousButton").gameObject;
		gui.NextButton.GetComponent<Button>().onClick.AddListener(gui.RegisterNext);
		gui.FinishButton.GetComponent<Button>().onClick.AddListener(gui.RegisterFinish);
		gui.PreviousButton.GetComponent<Button>().onClick.AddListener(gui.RegisterPrevious);
		PortalChild<Button>(register, "LoginLink").onClick.AddListener(gui.SetLoginState);
		// There is one dot per register step, so the count follows steps.Length, which is 4.
		gui.Dots = new Image[steps.Length];
		for (int i = 0; i < gui.Dots.Length; i++)
			gui.Dots[i] = PortalChild<Image>(register, "Dot" + (i + 1));

		gui.BluePixel = Art.Texture("BluePixel");
		gui.GreenPixel = Art.Texture("GreenPixel");
		gui.GreyPixel = Art.Texture("GreyPixel");
		gui.CloseButtonTexture = Art.Texture("Close");
		gui.Y8AccountLogo = Art.Texture("Y8AccountLogo");
		gui.LeftArrow = Art.Texture("LeftArrow");
		gui.RightArrow = Art.Texture("RightArrow");
		gui.LoadingImage = Art.Texture("Loading");
		gui.Font = Art.Font("PortalFont");
		// The skin and the seven styles are empty apart from their names.
		gui.Skin = new GUISkin { name = "IdnetSkin" };
		gui.loginButStyle = new GUIStyle { name = "loginBut" };
		gui.registerButStyle = new GUIStyle { name = "registerBut" };
		gui.linkStyle = new GUIStyle { name = "link" };
		gui.responseStyle = new GUIStyle { name = "response" };
		gui.leaderboardeStyle = new GUIStyle { name = "leaderboard" };
		gui.leaderboardelinkStyle = new GUIStyle { name = "leaderboardLink" };
		gui.modeButtonStyle = new GUIStyle { name = "modeButton" };
		root.SetActive(true);

		// The portal's server side: other players' scores (12, so the board has two pages) and the
		// game's achievements.
		for (int i = 1; i <= 12; i++)
			Idnet.I.AddScore(i == 1 ? "CaptainLongNickname" : "Player" + i, 1000 - i * 50);
		// The scores were added above with 1000 - i * 50, so they run from 950 for
		// "CaptainLongNickname" (i = 1) down to 400 for "Player12".
		Idnet.I.AddAchievement("First Blood", "Kill one zombie", PlayerAchievement.Difficulty.Easy);
		Idnet.I.AddAchievement("Survivor", "Live through ten waves", PlayerAchievement.Difficulty.Hard);
		return gui;
	}

	// An avatar button: its Image shows the spriteState's disabled sprite, or highlighted when chosen.
	static Button PortalAvatar(Transform parent, string name)
	{
		Image image = PortalChild<Image>(parent, name);
		Button button = image.gameObject.AddComponent<Button>();
		// The button's target graphic is the same Image it sits on, so the state sprites are
		// swapped on that Image.
		button.targetGraphic = image;
		button.spriteState = new SpriteState { highlightedSprite = Art.Sprite(name + "On"), disabledSprite = Art.Sprite(name + "Off") };
		// The avatar starts out showing the Off sprite, the not-chosen look.
		image.sprite = button.spriteState.disabledSprite;
		return button;
	}

	/// <summary>A new child object of parent holding a T (a Transform: the plain object).</summary>
	static T PortalChild<T>(Transform parent, string name, bool active = true) where T : Component
	{
		// The child is made at the parent's origin, and active unless the caller passes false.
		GameObject go = Prefabs.Make(name, parent.gameObject, Vector3.zero, active);
		// When T is Transform, GetComponent returns the Transform that every GameObject already
		// has, so nothing is added and the plain object comes back. For any other type, a new
		// component is added.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}
}
