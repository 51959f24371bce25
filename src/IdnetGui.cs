/*
 * Runs the account login, registration, profile, leaderboard, achievements and diagnostics screens
 * through a class-based state machine whose states all share one component. Login and registration
 * use uGUI panels that the component's Update drives. Every other state is drawn in immediate-mode
 * OnGUI through GuiState.ShowGui. The register panel steps through objects indexed by
 * CurrentRegisterState and polls values stored on Idnet.User.Current and PasswordField to enable
 * its Next or Finish button. Status text, its colour, interactability and the layout rectangles
 * are shared state that the screens read and overwrite. Server and API results come back through
 * ServerException, ApiException and LoginRegisterGuiCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Playtomic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity component that holds the state machine and every serialized reference. The nested GuiState
/// subclasses reach it through their Gui field, so they all read and write the same status text,
/// status colour and Interactable flag.
/// </summary>
public class IdnetGui : MonoBehaviour
{
    [Header("Login & Register panels")]
    public GameObject LoginPanel;
    public GameObject RegisterPanel;
    public GameObject IDnetToY8Banner;

    [Header("AdsPlaceholder")]
    public GameObject AdsPlaceholder;

    [Header("Exclusive Menu")]
    public GameObject ExclusiveMenu;

    [Header("Register Email & Password Fields")]
    public InputField RegEmailField;
    public InputField RegPasswordField;
    public InputField RegNicknameField;
    public InputField RegFirstnameField;

    [Header("Login Email & Password Fields")]
    public InputField LoginEmailField;
    public InputField LoginPasswordField;

    [Header("Register Navigation Buttons")]
    public GameObject NextButton;
    public GameObject FinishButton;
    public GameObject PreviousButton;

    [Header("Register Menu Gameobjects")]
    public GameObject Canvas;
    /// <summary>
    /// Step objects of the register flow, indexed by CurrentRegisterState. SetCurrentFlowState,
    /// RegisterNext and RegisterPrevious leave one of them active. ValidateEnteredData has rules
    /// for indices 0 to 3.
    /// </summary>
    public GameObject[] RegisterFlowStates;
    public Button BoyButton;
    public Button GirlButton;
    public Dropdown MonthsList;
    public Dropdown YearList;
    public Text LoginTitle;
    public Text RegisterTitle;
    public Text LoginErrorDialog;
    public Text RegisterErrorDialog;
    public GameObject RegBottomPanel1;
    public GameObject RegBottomPanel2;
    /// <summary>
    /// Progress dots of the register flow. EnableDot colours the dot for the current step red and
    /// the rest light grey.
    /// </summary>
    public Image[] Dots;
    /// <summary>
    /// Index of the visible register step. ValidateRegisterFlowSteps clamps it into
    /// 0..RegisterFlowStates.Length-1, and RegisterState.Exit returns it to 0.
    /// </summary>
    [HideInInspector] public int CurrentRegisterState;

    public readonly Color IdnetBlue = new Color(0.09375f, 0.328125f, 0.64453125f, 1);

    /// <summary>
    /// Awake registers one instance of each GuiState subclass here and starts in ClosedState. Other
    /// code switches screens with SetState&lt;T&gt;() and branches on ActiveType.
    /// </summary>
    public ClassFiniteStateMachine<GuiState> Cfsm = new ClassFiniteStateMachine<GuiState>();
    
    public Texture BluePixel;

    public Texture2D CloseButtonTexture;

    public Texture Y8AccountLogo;

    /// <summary>
    /// When false, ShowGui disables the immediate-mode controls and draws the loading image, and
    /// the uGUI states copy the flag onto the canvas group. AutoLoginState clears it;
    /// ServerException, ApiException and ClosingState set it back to true.
    /// </summary>
    public bool Interactable = true;

    /// <summary>
    /// The colour lives in responseStyle, the style ShowGui uses to draw StatusText, so setting it
    /// recolours the status line for every state.
    /// </summary>
    public Color StatusTextColor
    {
        get { return responseStyle.normal.textColor; }
        set { responseStyle.normal.textColor = value; }
    }

    public Texture GreenPixel;

    public Texture GreyPixel;
    
    public Font Font;

    
    /// <summary>
    /// Password typed in either panel or in the immediate-mode fields. It is kept here rather than
    /// on the user object, and LoginFinish and RegisterFinish pass it to the server calls.
    /// </summary>
    [HideInInspector] public string PasswordField = "";

    public Texture LeftArrow;

    public Texture LoadingImage;

    public Texture RightArrow;

    public GUISkin Skin;

    /// <summary>
    /// Message under the title. Each state's Enter sets or clears it, validators and error handlers
    /// overwrite it, and the login and register panels copy it into their error text every frame.
    /// </summary>
    public string StatusText = "";

    public GUIStyle loginButStyle;

    public GUIStyle registerButStyle;

    public GUIStyle linkStyle;

    public GUIStyle responseStyle;

    public GUIStyle leaderboardeStyle;

    public GUIStyle leaderboardelinkStyle;

    public GUIStyle modeButtonStyle;

    public class AutoLoginState : GuiState
    {
        public AutoLoginState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get { return "Browser Auto-Login"; }
        }

        /// <summary>
        /// Locks the screen while the browser login is attempted; Exit unlocks it again whichever
        /// state follows.
        /// </summary>
        protected override void Enter()
        {
            Gui.StatusTextColor = Color.grey;
            Gui.StatusText = "Attempting to login using the browser. Please wait.";
            Gui.Interactable = false;
        }

        protected override void CustomGui()
        {
            
        }

        protected override void Exit()
        {
            Gui.Interactable = true;
        }
    }

    public class LoginState : GuiState
    {
        public LoginState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get
            {
                var title = "Login";
                // The game name is appended only when it has 1 to 20 characters. A game named
                // "Tanks" gives "Login on Tanks", while a 25-character name gives plain "Login".
                if (!string.IsNullOrEmpty(Idnet.I.GameName) && Idnet.I.GameName.Length <= 20)
                    title += string.Format(" on {0}", Idnet.I.GameName);
                return title;
            }
        }

        protected override void Enter()
        {
            // Setup runs only when the panel is hidden, so re-entering while it is shown keeps
            // what was typed. The fields are refilled from the current user and PasswordField.
            if (!Gui.LoginPanel.activeSelf)
            {
                Gui.LoginPanel.SetActive(true);
                Gui.LoginTitle.text = Title;
                Gui.StatusText = string.Empty;
                Gui.InitialiseInputFields();
            }
        }

        protected override void CustomGui()
        {
            // Runs every frame from Update via ShowGui and mirrors the shared status text and
            // Interactable flag onto the uGUI panel.
            Gui.LoginErrorDialog.text = Gui.StatusText;
            Gui.Canvas.GetComponent<CanvasGroup>().interactable = Gui.Interactable;
        }

        protected override void Exit()
        {
            // The current user is saved locally whenever the login screen is left, whatever state
            // follows.
            Idnet.User.Current.SaveLocally();
        }
    }
    /// <summary>
    /// Diagnostics screen opened by the Ctrl or Cmd with Alt+Shift+A shortcut. It shows runtime
    /// values and offers cache, progress, leaderboard, achievement, logout and advert-placeholder
    /// actions.
    /// </summary>
    public class SecretState : GuiState
    {
        public SecretState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get { return "Secret Menu"; }
        }

        protected override void Enter()
        {
            Gui.StatusTextColor = Color.grey;
            Gui.StatusText = "";
        }

        protected override void CustomGui()
        {
            // Rows are placed at ScreenCenter.y - bottom, so lowering bottom by 22 moves each row
            // 22 pixels down: App Name sits at y-145, App Id at y-123 and Sdk-Version at y-101.
            var bottom = 145;
            UpdateRects();

            GUI.enabled = true;
            GUI.skin.label.fontSize = 12;

            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 95, 20),
                "App Name");
            
            // The value TextField returns is discarded, so these fields can be selected and copied
            // but edits are not kept.
            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.I.GameName);
            bottom -= 22;

            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 95, 20),
                "App Id");

            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.AppId);
            bottom -= 22;

            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 95, 20),
                "Sdk-Version");

            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.SdkVersion);
            bottom -= 22;

            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 100, 20),
                "Unity-Version");

            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Application.unityVersion);

            bottom -= 22;
            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 100, 20),
                "Api Calls Count");
            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.ApiCallsCounter.ToString());
            bottom -= 22;
            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 110, 20),
                "Y8 Network?");
            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.I.IsSponsor.ToString());
            bottom -= 22;
            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 110, 20),
                "Localhost test?");
            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.I.EnableLocalhostTest.ToString());
            bottom -= 22;
            GUI.Label(
                new Rect(ScreenCenter.x - 70f, ScreenCenter.y - bottom, 150, 20),
                "Blacklisted Domain?");
            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.I.IsBlacklisted.ToString());
            bottom -= 22;
            GUI.Label(
                new Rect(ScreenCenter.x - 50f, ScreenCenter.y - bottom, 100, 20),
                "Domain Name");
            GUI.TextField(new Rect(ScreenCenter.x + 48f, ScreenCenter.y - bottom, 175, 18), Idnet.I.RefererDomain);

            bottom -= 30;
            GUI.enabled = true;
            if (GUI.Button(new Rect(ScreenCenter.x - 78f, ScreenCenter.y - bottom, 170, 30),
                "Clear Unity's Cache", Gui.loginButStyle))
            {
                // Deletes every PlayerPrefs key of the application and saves at once.
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
            }
            
            if (GUI.Button(new Rect(ScreenCenter.x + 98f, ScreenCenter.y - bottom, 170, 30),
                "Reset IDnet Progress", Gui.loginButStyle))
            {
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
                // Does the same as the cache button, then also calls Idnet's own progress reset.
                Idnet.I.DeleteAllProgress();
            }
            bottom -= 38;
            if (GUI.Button(new Rect(ScreenCenter.x - 78f, ScreenCenter.y - bottom, 170, 30), "Leaderboard",
                Gui.loginButStyle))
            {
                // The table name arrives asynchronously. On success, an empty name opens a table
                // named "Table Not Found!!"; on failure nothing opens.
                LeaderboardsTable.GetTableName((tableName, response) =>
                {
                    if (response.success)
                    {
                        if (!string.IsNullOrEmpty(tableName))
                            Idnet.I.Leaderboard(tableName);
                        else
                            Idnet.I.Leaderboard("Table Not Found!!");
                    }
                });
            }

            if (GUI.Button(new Rect(ScreenCenter.x + 98f, ScreenCenter.y - bottom, 170, 30),
                "Achievements", Gui.loginButStyle))
            {
                Idnet.I.ListAchievements();
            }

            bottom -= 38;
            if (Idnet.User.LoggedIn())
            {
                if (GUI.Button(new Rect(ScreenCenter.x - 78f, ScreenCenter.y - bottom, 170f, 30),
                    "Logout", Gui.loginButStyle))
                {
                    Idnet.I.Logout();
                }

                // ShowRealAdvert false means the placeholder is showing, so the button offers to
                // disable it. Both buttons share one rectangle and only one is drawn per frame.
                if (!Idnet.I.ShowRealAdvert)
                {
                    if (GUI.Button(new Rect(ScreenCenter.x + 98f, ScreenCenter.y - bottom, 170f, 30),
                        "Disable Placeholder", Gui.loginButStyle))
                    {
                        Idnet.I.ShowRealAdvert = true;
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(ScreenCenter.x + 98f, ScreenCenter.y - bottom, 170f, 30),
                        "Enable Placeholder", Gui.loginButStyle))
                    {
                        Idnet.I.ShowRealAdvert = false;
                    }
                }
            }
            else
            {
                GUI.Label(new Rect(ScreenCenter.x + 0f, ScreenCenter.y - bottom, 300f, 30f),
                    "User not logged-in to id.net sdk");
            }
            
            bottom -= 38;
            // The warning appears once the counter reaches 150. Counting and any blocking are done
            // by Idnet.
            if (Idnet.ApiCallsCounter >= 150)
            {
                GUI.Label(new Rect(ScreenCenter.x - 80f, ScreenCenter.y - bottom, GUI_WIDTH_SmallRect, 30f),
                    "<color=red>Warning: Too many id.net Api calls in last 5 minutes,hence blocking next ones.</color>");
            }
           
            // These settings change the shared skin and stay in effect for every later
            // immediate-mode draw.
            GUI.skin.settings.selectionColor = Color.gray;
            GUI.skin.settings.doubleClickSelectsWord = true;
            GUI.skin.settings.cursorFlashSpeed = 1;
        }
    }

    public class RegisterState : GuiState
    {
        public RegisterState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get
            {
                var title = "Register";
                if (!string.IsNullOrEmpty(Idnet.I.GameName) && Idnet.I.GameName.Length <= 20)
                    title += string.Format(" on {0}", Idnet.I.GameName);
                return title;
            }
        }

        protected override void Enter()
        {
            // As with login, setup runs only when the panel is hidden. ValidateRegisterFlowSteps
            // runs first, so the buttons and dots match CurrentRegisterState before the panel
            // appears.
            if (!Gui.RegisterPanel.activeSelf)
            {
                Gui.ValidateRegisterFlowSteps();
                Gui.RegisterPanel.SetActive(true);
                Gui.RegisterTitle.text = Title;
                Gui.StatusText = string.Empty;
                Gui.InitialiseInputFields();
            }
        }

        protected override void CustomGui()
        {
            // Validation is polled on even frames only. No error flag is passed, so it enables or
            // disables Next and Finish without writing messages.
            if (Time.frameCount % 2 == 0)
                Gui.ValidateEnteredData();

            Gui.RegisterErrorDialog.text = Gui.StatusText;

            Gui.Canvas.GetComponent<CanvasGroup>().interactable = Gui.Interactable;
        }

        protected override void Exit()
        {
            // Leaving registration by any route returns the flow to its first step and shows that
            // step object, so the next visit starts over.
            Gui.SetCurrentFlowState(0);
            Idnet.User.Current.SaveLocally();
        }
    }

    public class ProfileState : GuiState
    {
        public ProfileState(IdnetGui gui)
            : base(gui)
        {
        }
        public override string Title
        {
            get { return "PROFILE"; }
        }

        /// <summary>
        /// Shows a fixed status message; the screen itself is read-only.
        /// </summary>
        protected override void Enter()
        {
            Gui.StatusTextColor = Color.grey;
            Gui.StatusText = "You are logged into to id.net.";
        }

        protected override void CustomGui()
        {
            // Switches the shared rects to the smaller 350x270 box on every frame this screen
            // draws.
            UpdateSmallRects();

            // readOnly true makes the email and nickname fields display the current values without
            // writing back, and no password field is drawn.
            var namerect = EmailNicknamePasswordFields(54, true, true);
            namerect.height *= 2;

            GUI.enabled = Gui.Interactable;

            // Logout goes through ClosingState rather than straight to ClosedState, so the status
            // line shows the closing dots first.
            if (GUI.Button(new Rect(ScreenCenter.x + 40f, ScreenCenter.y + 25f, 170, 30), "LOGOUT", Gui.loginButStyle))
            {
                Idnet.I.Logout();
                Gui.Cfsm.SetState<IdnetGui.ClosingState>();
            }
        }
    }

    public class LeaderboardState : GuiState
    {
        public LeaderboardState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get
            {
                // A null table or the "highscores" table shows the generic title; any other table
                // name is used as the title unchanged.
                if (Idnet.I.LeaderboardTable == null || Idnet.I.LeaderboardTable == "highscores")
                {
                    return "LEADERBOARD";
                }

                return Idnet.I.LeaderboardTable;
            }
        }

        protected override void Enter()
        {
            Gui.StatusTextColor = Color.grey;
            Gui.StatusText = "";
        }

        protected override void CustomGui()
        {
            UpdateRects();

            var highscores = Idnet.I.Highscores;

            var bottom = -15;
            // Pages hold 10 rows, so rank numbers continue across pages. Page 3 gives (3-1)*10+1 =
            // 21, and its rows read 21, 22 and onward.
            var firstListRankPosition = (Idnet.I.LeaderboardPage - 1) * 10 + 1;
            var maxListRankPosition = highscores.Count + (Idnet.I.LeaderboardPage - 1) * 10;
            var borderSpace = 85f;
            var dateSpace = 112f;
            // Width left for the nickname after two borders and the date column. With ContentRect
            // 380 wide this is 380-85-112-85 = 98.
            var nameSpace = ContentRect.width - borderSpace - dateSpace - borderSpace;

           
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.skin.label.fontSize = 12;
            // Only logged-in users get the period buttons; each button's index 0-3 maps onto
            // Idnet.LeaderboardMode.
            if (Idnet.User.LoggedIn())
            {
                var buttonWidths = ContentRect.width / 4.58f;
                DrawLeaderboardModeButton(ContentRect.y + bottom, buttonWidths, 18, "Today", 0);
                DrawLeaderboardModeButton(ContentRect.y + bottom, buttonWidths, 18, "7 Days", 1);
                DrawLeaderboardModeButton(ContentRect.y + bottom, buttonWidths, 18, "30 Days", 2);
                DrawLeaderboardModeButton(ContentRect.y + bottom, buttonWidths, 18, "All Time", 3);
            }

          
            bottom += 45;
            GUI.skin.label.fontSize = 20;
            GUI.skin.font = Gui.Font;
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
            Gui.leaderboardeStyle.alignment = TextAnchor.MiddleLeft;
            Gui.leaderboardeStyle.fontSize = 20;
            if (Idnet.User.LoggedIn())
            {
                // Timer boards hold times in milliseconds and show them as minutes, seconds and
                // milliseconds; other boards show the raw best score.
                if (!Idnet.I.TimerLeaderboard)
                {
                    GUI.Label(
                        new Rect(ContentRect.x + 62f, ContentRect.y + bottom + 0,
                            ContentRect.width / 1.3f, 36f),
                        "<color=grey>Personal best:</color>" + "<color=#335EA7> " +
                        Idnet.User.Current.BestScore + "</color>", Gui.leaderboardeStyle);
                }
                else
                {
                    // Uses the same minutes:seconds:milliseconds arithmetic as the timer rows
                    // below.
                    TimeSpan t = TimeSpan.FromSeconds(Idnet.User.Current.BestScore / 1000);
                    string answer =
                        string.Format("{0:D2}:{1:D2}:{2:D3}",
                            t.Minutes,
                            t.Seconds,
                            Idnet.User.Current.BestScore - Idnet.User.Current.BestScore / 1000 * 1000);
                    // A best time of zero shows the placeholder.
                    if (answer == "00:00:000")
                    {
                        GUI.Label(
                            new Rect(ContentRect.x + 62f, ContentRect.y + bottom + 0,
                                ContentRect.width / 1.3f, 36f),
                            "<color=grey>Personal best: --:--:--</color>",
                            Gui.leaderboardeStyle);
                    }
                    else
                    {
                        GUI.Label(
                            new Rect(ContentRect.x + 62f, ContentRect.y + bottom + 0,
                                ContentRect.width / 1.3f, 36f),
                            "<color=grey>Personal best:</color>" + "<color=#335EA7> " + answer + "</color>",
                            Gui.leaderboardeStyle);
                    }
                }
            }
            else
            {
                // Logged-out players have no personal best, so the current score is shown, or
                // "None yet" when it is zero.
                if (Idnet.User.Current.CurrentScore != 0)
                    GUI.Label(
                        new Rect(ContentRect.x + 62f, ContentRect.y + bottom + 0,
                            ContentRect.width / 1.3f, 36f),
                        "<color=grey>Recent score:</color>" + "<color=#335EA7> " +
                        Idnet.User.Current.CurrentScore + "</color>", Gui.leaderboardeStyle);
                else
                    GUI.Label(
                        new Rect(ContentRect.x + 62f, ContentRect.y + bottom + 0,
                            ContentRect.width / 1.3f, 36f),
                        "<color=grey>Recent score:</color>" + "<color=#335EA7>  None yet</color>",
                        Gui.leaderboardeStyle);
            }

            // Resets the shared styles changed for the header, so the rows below start from a
            // known alignment and size.
            Gui.leaderboardeStyle.alignment = TextAnchor.UpperLeft;
            Gui.leaderboardeStyle.fontSize = 0;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.color = Color.white;
            Gui.registerButStyle.fontSize = 16;
            // Drawn only for logged-out users. Clicking it closes this screen and starts
            // registration.
            if (highscores.Count >= 0 && !Idnet.User.LoggedIn() && GUI.Button(
                new Rect(ScreenCenter.x + 7.6f, ScreenCenter.y - 133f, 180, 30),
                "Register to submit",
                Gui.registerButStyle))
            {
                Idnet.I.CloseGui();
                UpdateSmallRects();
                
                // After a registration that succeeds and leaves the user logged in, a nonzero
                // current score is posted. It goes to the default board when the table is null,
                // "highscores", "default" or "Default", and otherwise to the named table.
                Idnet.I.Register(loginRegisterException =>
                {
                    if (loginRegisterException == null)
                    {
                        if (Idnet.User.LoggedIn())
                        {
                            Debug.Log("User logged in: Nickname: " + Idnet.User.Current.Nickname);
                            if (Idnet.User.Current.CurrentScore != 0)
                            {
                                if (Idnet.I.LeaderboardTable == null ||
                                    Idnet.I.LeaderboardTable == "highscores" ||
                                    Idnet.I.LeaderboardTable == "default" ||
                                    Idnet.I.LeaderboardTable == "Default")
                                {
                                    Idnet.I.PostHighscore(Idnet.User.Current.CurrentScore);
                                }
                                else
                                {
                                    Idnet.I.PostHighscore(Idnet.User.Current.CurrentScore, Idnet.I.LeaderboardTable);
                                } 
                            }
                        }
                    }
                });
            }

            Gui.registerButStyle.fontSize = 15;
            bottom += 42;
            for (var i = 0; i < highscores.Count; i++)
            {
                var nickname = highscores[i].Nickname;
                if (string.IsNullOrEmpty(nickname))
                    nickname = "Anonymous";

                var rankPosition = i;
                rankPosition += firstListRankPosition;
                // The row whose Pid matches the current user is drawn grey; all others are black.
                Gui.leaderboardeStyle.normal.textColor = Idnet.User.Current.Pid == highscores[i].Pid ? Color.grey : Color.black;
                GUI.Label(
                    new Rect(ContentRect.x + 31.481482f, ContentRect.y + bottom, 85f,
                        18f),
                    "<color=grey>" + rankPosition + ".</color>",
                    Gui.leaderboardeStyle);

               
                
                Gui.leaderboardelinkStyle.normal.textColor = Gui.IdnetBlue;
                Gui.leaderboardelinkStyle.fontSize = 14;
                
                // The raw MouseDown check opens the profile page for this row's Pid. The button
                // drawn below only renders the nickname, and its return value is ignored.
                Event e = Event.current;
                var r = new Rect(ContentRect.x + borderSpace -22.037037f, ContentRect.y + bottom, nameSpace,
                    18f);
                if (e.type == EventType.MouseDown && r.Contains(e.mousePosition))
                {
                    Application.OpenURL("https://account.y8.com/profiles/" + highscores[i].Pid);
                }

                // Nicknames longer than 14 characters are cut to their first 14. Empty ones were
                // already replaced by "Anonymous".
                if (nickname.Length > 14)
                {
                    nickname = nickname.Substring(0, 14);
                }
                
                GUI.Button(
                    new Rect(ContentRect.x + borderSpace - 22.037037f, ContentRect.y + bottom, nameSpace,
                        18f),
                    nickname,
                    Gui.leaderboardelinkStyle);
                

                Gui.leaderboardeStyle.alignment = TextAnchor.UpperRight;
                if (!Idnet.I.TimerLeaderboard)
                {
                    GUI.Label(
                        new Rect(ContentRect.x + borderSpace + nameSpace / 3 + nameSpace / 10, ContentRect.y + bottom,
                            112f, 18f),
                        highscores[i].Score.ToString(), Gui.leaderboardeStyle);
                }
                else
                {
                    // A score of 83456 gives 83456/1000 = 83 seconds, a span of 1 minute 23
                    // seconds, and 83456-83000 = 456 ms, shown as "01:23:456". Hours are not
                    // shown, so 3,700,000 ms reads "01:40:000".
                    int score = (int) highscores[i].Score;
                    TimeSpan t = TimeSpan.FromSeconds(score / 1000);
                    string answer =
                        string.Format("{0:D2}:{1:D2}:{2:D3}",
                            t.Minutes,
                            t.Seconds,
                            score - score / 1000 * 1000);

                   
                    GUI.Label(
                        new Rect(ContentRect.x + borderSpace + nameSpace / 3 + nameSpace / 10, ContentRect.y + bottom,
                            112f, 18f),
                        answer, Gui.leaderboardeStyle);
                    
                }

                Gui.leaderboardeStyle.alignment = TextAnchor.UpperRight;
                GUI.Label(
                    new Rect(ContentRect.x + 80.18868f + nameSpace + borderSpace, ContentRect.y + bottom,
                        85f, 18f),
                    "<color=grey>" + highscores[i].RDate.ToUpper() + "</color>",
                    Gui.leaderboardeStyle);
                Gui.leaderboardeStyle.alignment = TextAnchor.UpperLeft;

                bottom += 19;
            }

            // The paging controls sit at a fixed offset from the content top, whatever number of
            // rows was drawn.
            bottom = 273;
            Gui.leaderboardeStyle.normal.textColor = Color.black;
            GUI.skin.label.fontSize = 15;
            var visualCenter = ContentRect.width / 2.8f;
            GUI.Label(new Rect(ContentRect.x + visualCenter, ContentRect.y + bottom, 112, 36), "page " + Idnet.I.LeaderboardPage);
            GUI.skin.label.fontSize = 12;
           // The left arrow appears only past page 1. GUI.enabled is also tied to Interactable, so
           // it is disabled while the screen is locked.
           GUI.enabled = Gui.Interactable && firstListRankPosition > 1;
            visualCenter = ContentRect.width / 3.2f;
            if (firstListRankPosition > 1)
            {
                if (GUI.Button(
                    new Rect(ContentRect.x + visualCenter - 5 + 36, ContentRect.y + bottom + 11.2f,
                        Gui.LeftArrow.width,
                        Gui.LeftArrow.height), Gui.LeftArrow, Gui.linkStyle))
                {
                    Idnet.I.LeaderboardPage--;
                    Idnet.I.RefreshLeaderboard();
                }
            }

            // The right arrow shows only when a full page of 10 rows came back, so a last page of
            // exactly 10 rows still shows it.
            GUI.enabled = Gui.Interactable && highscores.Count >= 10;
            if (highscores.Count >= 10)
            {
                if (GUI.Button(
                    new Rect(ContentRect.x + visualCenter + visualCenter - 15, ContentRect.y + bottom + 11.2f,
                        Gui.RightArrow.width,
                        Gui.RightArrow.height), Gui.RightArrow, Gui.linkStyle))
                {
                    Idnet.I.LeaderboardPage++;
                    Idnet.I.RefreshLeaderboard();
                }
            }

            // Restores the enabled flag and the label alignment, so the controls ShowGui draws
            // after CustomGui are unaffected.
            GUI.enabled = Gui.Interactable;
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
        }

        /// <summary>
        /// Draws one period button, green when its index is the active mode and blue otherwise.
        /// Buttons are spaced 1.112 widths apart from a 10-pixel margin, so index 2 starts at
        /// ContentRect.x + 2.224*width + 10.
        /// </summary>
        void DrawLeaderboardModeButton(float bottom, float buttonWidths, int textHeight, string text, int index)
        {
            var pressed = (int)Idnet.I.LeaderboardModeValue == index;
            Gui.modeButtonStyle.normal.background = pressed ? (Texture2D)Gui.GreenPixel : (Texture2D) Gui.BluePixel;
            if (GUI.Button(
                new Rect(ContentRect.x + buttonWidths * index * 1.112f + 10f, bottom, buttonWidths,
                    textHeight * 1.7f),
                text, Gui.modeButtonStyle))
            {
                Idnet.I.LeaderboardModeValue = (Idnet.LeaderboardMode) index;
                // Clicking the already active mode keeps the current page and only refreshes it.
                if (!pressed)
                {
                    // Reset the page only when a new mode is requested
                    Idnet.I.LeaderboardPage = 1;
                }

                Idnet.I.RefreshLeaderboard();
            }
        }

        /// <summary>
        /// Clears the status and sets its colour to white when new scores arrive. The rows
        /// themselves are read from Idnet.I.Highscores each frame, not from this argument.
        /// </summary>
        public void LeaderboardsUpdated(List<Highscore> highscores)
        {
            Gui.StatusTextColor = Color.white;
            Gui.StatusText = "";
        }
    }

    /// <summary>
    /// Scrollable list of achievement cards, each showing an icon, title, description, difficulty
    /// bar and locked state. The data arrives through AchievementListUpdated.
    /// </summary>
    public class ListAchievementsState : GuiState
    {
        private const float SMALL_BORDER = 10f;
        private const float ACHIEVEMENT_HEIGHT = 85f;
        private const float ACHIEVEMENT_SPACE = 5f;
        private const int ACHIEVEMENT_BORDER = 5;
        private const int ACHIEVEMENT_BORDER_X2 = ACHIEVEMENT_BORDER * 2;

        /// <summary>
        /// Last list passed to AchievementListUpdated. It is null until then, and nothing is listed
        /// while it is null or empty.
        /// </summary>
        private List<PlayerAchievement> _achievements;
        private Rect _contentRect;
        private Vector2 _scrollDelta;
        private Rect _scrollViewRect;

        public ListAchievementsState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get { return "Achievements"; }
        }

        protected override void Enter()
        {
            Gui.StatusTextColor = Color.grey;
            Gui.StatusText = "";
        }

        protected override void CustomGui()
        {
            UpdateRects();

            // Logged-out players get a register button that closes this screen and starts
            // registration. Its callback only logs the nickname on success.
            if (!Idnet.User.LoggedIn())
            {
                if (GUI.Button(new Rect(ScreenCenter.x + 9f, ScreenCenter.y - 156f, 170, 30), "REGISTER",
                    Gui.registerButStyle))
                {
                    Idnet.I.CloseGui();
                    UpdateSmallRects();
                    
                    Idnet.I.Register(loginRegisterException =>
                    {
                        if (loginRegisterException == null)
                        {
                            if (Idnet.User.LoggedIn())
                            {
                                Debug.Log("User logged in: Nickname: " + Idnet.User.Current.Nickname);
                            }
                        }
                    });
                }
            }

            if (_achievements != null && _achievements.Count > 0)
            {
                DisplayAchievements(_achievements);
            }
        }


        private void DisplayAchievements(List<PlayerAchievement> achievements)
        {
            GUI.color = new Color(0.8f, 0.8f, 0.8f);
            GUI.Box(ContentRect, "");
            GUI.color = Color.white;

            // The vertical scrollbar is always shown. The inner rect height set in UpdateRects
            // decides how far the view scrolls.
            _scrollDelta = GUI.BeginScrollView(_scrollViewRect, _scrollDelta, _contentRect, false, true);

            var bounds = _contentRect;
            bounds.height = ACHIEVEMENT_HEIGHT;
            foreach (var achievement in achievements)
            {
                DrawAchievement(achievement, bounds);
                // Each card is 85 high with 5 between, so card n starts 90*n below the first.
                bounds.y += ACHIEVEMENT_HEIGHT + ACHIEVEMENT_SPACE;
            }

            GUI.EndScrollView();
        }

        private void DrawAchievement(PlayerAchievement achievement, Rect bounds)
        {
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
            // Locked achievements are drawn with controls disabled, which dims them.
            GUI.enabled = achievement.HasUserUnlocked;
            var previousFontSize = GUI.skin.label.fontSize;
            var previousAlignment = GUI.skin.label.alignment;

            GUI.color = new Color(0.1f, 0.1f, 0.1f);
            GUI.Box(bounds, "");

            // The icon side is the card height minus four borders, 85-10-10-5-10 = 50. This leaves
            // room under the icon for the difficulty bar and text.
            var scale = bounds.height - SMALL_BORDER - SMALL_BORDER - 5f - SMALL_BORDER;
            
            var iconRect = new Rect(bounds.x + 5f, bounds.y + 5f, scale, scale);
            GUI.color = Color.white;
            if (achievement.IconTexture == null)
            {
                GUI.Box(iconRect, achievement.IconTexture);
            }
            else
            {
                GUI.DrawTexture(iconRect, achievement.IconTexture);
            }

            GUI.skin.label.normal.textColor = Color.white;
            GUI.skin.label.fontSize = 12;

            GUI.color = Color.white;

            var titleX = scale + SMALL_BORDER;
            var titleRect = new Rect(bounds.x + titleX, bounds.y + ACHIEVEMENT_BORDER,
                bounds.width - titleX - ACHIEVEMENT_BORDER, 20);
            GUI.Label(titleRect, achievement.achievement);

            GUI.skin.label.normal.textColor = Color.white;
            GUI.skin.label.fontSize = 10;

            var descriptionRect = titleRect;
            descriptionRect.height = 50;
            descriptionRect.y += 20;
            GUI.Label(descriptionRect, achievement.description);

            var difficultyColor = AchievementColor(achievement.DifficultyValue);
            
            var difficultyRect = new Rect(bounds.x + 5, iconRect.y + iconRect.height + 5, iconRect.width,
                5f);
            // A 5-pixel bar under the icon, tinted by difficulty.
            GUI.color = difficultyColor;
            GUI.Box(difficultyRect, "");

            GUI.color = Color.white;
            var difficultyTextRect = new Rect(bounds.x + 5, bounds.y + (bounds.height - 20f),
                bounds.width - SMALL_BORDER, 20f);
            GUI.skin.label.fontSize = 10;
            GUI.skin.label.normal.textColor = difficultyColor;
            GUI.Label(difficultyTextRect, achievement.DifficultyValue.ToString());
            GUI.skin.label.normal.textColor = Color.white;
            GUI.skin.label.alignment = TextAnchor.MiddleRight;
            // One rect holds both the difficulty name on the left and the lock status
            // right-aligned.
            GUI.Label(difficultyTextRect, achievement.HasUserUnlocked ? "Unlocked" : "Locked");

            // Restores the font size and alignment and sets label text back to black, because
            // GUI.skin is shared with every other state.
            GUI.skin.label.fontSize = previousFontSize;
            GUI.skin.label.alignment = previousAlignment;
            GUI.skin.label.normal.textColor = Color.black;
        }

        /// <summary>
        /// Maps a difficulty to a colour. A value outside the four named cases throws, which stops
        /// the list from drawing.
        /// </summary>
        private static Color AchievementColor(PlayerAchievement.Difficulty difficultyValue)
        {
            switch (difficultyValue)
            {
                case PlayerAchievement.Difficulty.Easy:
                    return Color.green;
                case PlayerAchievement.Difficulty.Medium:
                    return Color.yellow;
                case PlayerAchievement.Difficulty.Hard:
                    return Color.red;
                case PlayerAchievement.Difficulty.Unknown:
                    return Color.grey;
                default:
                    throw new InvalidOperationException("No color for Difficulty " + difficultyValue);
            }
        }

        /// <summary>
        /// Called every frame from CustomGui and when a list arrives. With ContentRect at 380x300,
        /// the scroll view is 360x280 and the inner width is 340. Five achievements need 5*90 = 450
        /// &gt; 280, so the view scrolls; two need 180, so the inner height stays 280. The count
        /// comes from Idnet.User.Current.Achievements, not from the cached list.
        /// </summary>
        public override void UpdateRects()
        {
            base.UpdateRects();
            _scrollViewRect = ReduceByBorder(ContentRect, SMALL_BORDER);
            _contentRect = _scrollViewRect;
            _contentRect.width -= SMALL_BORDER * 2;
            _contentRect.height = Mathf.Max((Idnet.User.Current.Achievements.Count * (ACHIEVEMENT_HEIGHT + ACHIEVEMENT_SPACE)),
                _scrollViewRect.height);
        }

        private Rect ReduceByBorder(Rect startingRect, float border)
        {
            var doubleBorder = border * 2;
            return new Rect(startingRect.x + border, startingRect.y + border, startingRect.width - doubleBorder,
                startingRect.height - doubleBorder);
        }

        /// <summary>
        /// Stores the list, starts icon caching for each entry with this component, and counts
        /// unlocked entries to choose the status message.
        /// </summary>
        public void AchievementListUpdated(List<PlayerAchievement> achievements)
        {
            _achievements = achievements;
            var unlockedAchievements = 0;
            foreach (var achievement in _achievements)
            {
                achievement.AsyncCache(Gui);
                unlockedAchievements = achievement.HasUserUnlocked ? unlockedAchievements + 1 : unlockedAchievements;
            }

            UpdateRects();
            Gui.StatusTextColor = Color.grey;
            if (achievements.Count > 0)
            {
                if (unlockedAchievements == 0)
                {
                    Gui.StatusText = "No Achievements unlocked. ";
                }
                else if (unlockedAchievements == 1)
                {
                    Gui.StatusText = "Congratulations! You have unlocked " + unlockedAchievements + " achievement.";
                }
                else
                {
                    Gui.StatusText = "Congratulations! You have unlocked " + unlockedAchievements + " achievements.";
                }

                // Logged-out players see no unlock summary; an empty list still shows the setup
                // message.
                if (!Idnet.User.LoggedIn())
                {
                    Gui.StatusText = "";
                }
            }
            else
            {
                Gui.StatusText = "The developer has not set up any achievements.";
            }
        }
    }

    public class ListUserLevelsState : GuiState
    {
        private int _pageIndex;

        public ListUserLevelsState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get { return "User Levels"; }
        }

        /// <summary>
        /// Shows a loading message and resets the page index to 0 each time the screen opens.
        /// </summary>
        protected override void Enter()
        {
            Gui.StatusTextColor = Color.grey;
            Gui.StatusText = "Loading worldwide user maps...";
            _pageIndex = 0;
        }

        protected override void CustomGui()
        {
            ListUserLevels(Idnet.User.Current.Achievements, _pageIndex);
        }

        private void ListUserLevels(List<PlayerAchievement> achievements, int startIndex)
        {
        }
    }

    /// <summary>
    /// Idle state. Enter clears useGUILayout, which Update and OnGUI use as a flag to skip drawing,
    /// and Exit sets it back.
    /// </summary>
    public class ClosedState : GuiState
    {
        public ClosedState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get { return ""; }
        }

        protected override void Enter()
        {
            Gui.useGUILayout = false;
            Idnet.I.CloseGui();
        }

        protected override void Exit()
        {
            Gui.useGUILayout = true;
        }

        protected override void CustomGui()
        {
        }
    }

    public class ClosingState : GuiState
    {
        public ClosingState(IdnetGui gui)
            : base(gui)
        {
        }

        public override string Title
        {
            get { return "Idnet"; }
        }

        protected override void Enter()
        {
            // Appends to the message already shown. A status of "Done" becomes "Done. Closing"
            // and, once the coroutine finishes, "Done. Closing...".
            Gui.StatusText += ". Closing";
            Gui.Interactable = true;
            // The coroutine runs on the component. After three 0.1-second waits, about 0.3
            // seconds, it switches to ClosedState.
            Gui.StartCoroutine(CR_MoveToClosedState());
        }

        IEnumerator CR_MoveToClosedState()
        {
            for (var i = 0; i < 3; i++)
            {
                yield return new WaitForSeconds(0.1f);
                Gui.StatusText += ".";
            }

            Gui.Cfsm.SetState<IdnetGui.ClosedState>();
        }

        protected override void CustomGui()
        {
        }
    }

    /// <summary>
    /// Base of every screen. The layout rectangles and the screen centre are static, so all states
    /// share one set, decided by whichever state last called UpdateRects or UpdateSmallRects.
    /// Subclasses supply Title and CustomGui, and ShowGui wraps CustomGui with the box, status
    /// line, close button and logo.
    /// </summary>
    public abstract class GuiState : State
    {
        public const float GUI_WIDTH = 400;
        public const float GUI_HEIGHT = 400;
        public const float GUI_WIDTH_SmallRect = 350;
        public const float GUI_HEIGHT_SmallRect = 270;
        public const float CLOSE_BUTTON_WIDTH_HEIGHT = 25f;
        /// <summary>
        /// Height reserved at the top of the box for the title and status text before ContentRect
        /// begins.
        /// </summary>
        public const float STATUS_TEXT_END_OFFSET = 65f;

        public static Vector2 ScreenCenter;

        protected readonly IdnetGui Gui;

        public abstract string Title { get; }

        public static Rect BoxRect { get; private set; }

        public static Rect LineRect { get; private set; }

        public static Rect ContentRect { get; private set; }

        protected abstract void CustomGui();

        /// <summary>
        /// Returns true only when the window size changed, so Update rebuilds the rects once per
        /// resize. A 1280x720 screen gives (640-95, 360-3) = (545, 357).
        /// </summary>
        public static bool RefreshScreenCenter()
        {
            var newScreenCenter = new Vector2(Screen.width * .5f - 95f, Screen.height * .5f - 3f);
            if (newScreenCenter == ScreenCenter)
                return false;
            ScreenCenter = newScreenCenter;
            return true;
        }

        /// <summary>
        /// Passes null to the base State constructor; the behaviour comes from the overrides
        /// defined here.
        /// </summary>
        protected GuiState(IdnetGui gui) : base(null, null, null)
        {
            Gui = gui;
        }

        /// <summary>
        /// Draws labelled Email, optional Nickname and, unless readOnly, Password fields, writing
        /// edits straight into Idnet.User.Current and PasswordField. It returns a rect below the
        /// last field. Without a nickname, fieldRect.y ends 25+40+25+55 = 145 below ContentRect.y;
        /// with a nickname and readOnly it ends 25+40+25+40+55 = 185 below.
        /// </summary>
        protected Rect EmailNicknamePasswordFields(int yOffset = 54, bool includeNicknameField = false,
            bool readOnly = false)
        {
            GUI.enabled = Gui.Interactable;
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
            GUI.skin.label.fontSize = 15;
            var fieldRect = new Rect(ContentRect.x, ContentRect.y, ContentRect.width, 30);

            GUI.DrawTexture(new Rect(ScreenCenter.x - 51f, ScreenCenter.y - yOffset - 36f, 291.66666f, 1.4f),
                Gui.GreyPixel);

            GUI.Label(
                new Rect(ScreenCenter.x - 44f, ScreenCenter.y - yOffset, 95, 22),
                "Email");
            fieldRect.y += 25f;
            var email = GUI.TextField(new Rect(ScreenCenter.x + 43f, ScreenCenter.y - yOffset - 3, 190, 28),
                Idnet.User.Current.Email);
            if (!readOnly)
                Idnet.User.Current.Email = email;
            // Rows are placed at ScreenCenter.y - yOffset, so subtracting 40 moves the next row 40
            // pixels down.
            yOffset -= 40;
            fieldRect.y += 40f;
            if (includeNicknameField)
            {
                GUI.Label(new Rect(ScreenCenter.x - 44f, ScreenCenter.y - yOffset, 95, 22),
                    "Nickname");
                fieldRect.y += 25f;
                var nickname = GUI.TextField(new Rect(ScreenCenter.x + 43f, ScreenCenter.y - yOffset - 3, 190, 28),
                    Idnet.User.Current.Nickname);
                fieldRect.y += 40f;
                if (!readOnly)
                    Idnet.User.Current.Nickname = nickname;
                yOffset -= 40;

                GUI.DrawTexture(new Rect(ScreenCenter.x - 51f, ScreenCenter.y - yOffset + 74f, 291.66666f, 1.4f),
                    Gui.GreyPixel);
                
            }

            if (!readOnly)
            {
                GUI.Label(new Rect(ScreenCenter.x - 44f, ScreenCenter.y - yOffset, 95, 22),
                    "Password");
                fieldRect.y += 25f;
                Gui.PasswordField = GUI.PasswordField(
                    new Rect(ScreenCenter.x + 43f, ScreenCenter.y - yOffset - 3, 190, 28),
                    Gui.PasswordField, '*');

                if(!includeNicknameField)
                    GUI.DrawTexture(new Rect(ScreenCenter.x - 51f, ScreenCenter.y - yOffset + 110f, 291.66666f, 1.4f),
                    Gui.GreyPixel);
            }


            fieldRect.y += 55;

            // Font size 0 returns the skin label to its default size.
            GUI.skin.label.fontSize = 0;
            return fieldRect;
        }
        

        /// <summary>
        /// Entry point for drawing the active state. The login and register states only run
        /// CustomGui, which syncs their panel; every other state gets the full immediate-mode
        /// frame.
        /// </summary>
        public void ShowGui()
        {
            if (Idnet.I.Gui.Cfsm.ActiveType == typeof(LoginState) || Idnet.I.Gui.Cfsm.ActiveType == typeof(RegisterState))
            {
                CustomGui();
                return;
            }
            
            GUI.skin = Gui.Skin;
            GUI.skin.font = Gui.Font;
            GUI.skin.settings.cursorColor = Color.black;
            GUI.color = Color.white;
            
            // The box is drawn with the rects as they stand before CustomGui, which for most
            // states recalculates them during this same call.
            GUI.Box(BoxRect, Title);
            GUI.enabled = Gui.Interactable;
            CustomGui();
           
            GUI.color = Color.white;
            GUI.enabled = true;
            // loading image
            if (!Gui.Interactable)
            {
                GUI.DrawTexture(
                    new Rect(ScreenCenter.x + 70f, ScreenCenter.y - 0, 60f,
                        60f),
                    Gui.LoadingImage);
            }
            // The status text sits in a fixed 59-pixel band 47 pixels below the top of the box. It
            // is drawn after CustomGui, so it lies on top.
            GUI.TextArea(new Rect(BoxRect.x, BoxRect.y + 41f + 6f, BoxRect.width, 59f), Gui.StatusText,
                Gui.responseStyle);

            float closeButtonInset;
            float between = 0f;
            // The leaderboard box has extra top padding, so its close button and logo are placed
            // further in.
            if (Gui.Cfsm.ActiveType == typeof(LeaderboardState))
            {
                closeButtonInset = 14f;
                between = 10.5f;
            }
            else
            {
                closeButtonInset = 3f;
                between = 3f;
            }

            if (GUI.Button(
                new Rect(BoxRect.x + (BoxRect.width - CLOSE_BUTTON_WIDTH_HEIGHT - closeButtonInset),
                    BoxRect.y + (closeButtonInset + 9.259259f), CLOSE_BUTTON_WIDTH_HEIGHT, CLOSE_BUTTON_WIDTH_HEIGHT),
                Gui.CloseButtonTexture, GUIStyle.none))
            {
                // Besides closing, the close button clears the timer and reverse leaderboard
                // flags, so a later leaderboard starts with both off.
                Idnet.I.CloseGui();
                Idnet.I.TimerLeaderboard = false;
                Idnet.I.ReverseLeaderboard = false;
            }
            // The achievements screen has no logo link. Other screens open the account site on a
            // mouse-down over the logo and draw the logo as a button whose return value is
            // ignored.
            if (Gui.Cfsm.ActiveType != typeof(ListAchievementsState))
            {
                Event e = Event.current;
                Rect r = new Rect(
                    BoxRect.x + (BoxRect.width - Gui.Y8AccountLogo.width / 2 - between),
                    BoxRect.y + (BoxRect.height - Gui.Y8AccountLogo.height / 2 - between),
                    Gui.Y8AccountLogo.width / 2,
                    Gui.Y8AccountLogo.height / 2);
                
                if (e.type == EventType.MouseDown && r.Contains(e.mousePosition))
                {
                    Application.OpenURL("https://account.y8.com");
                }
                GUI.Button(new Rect(
                        BoxRect.x + (BoxRect.width - Gui.Y8AccountLogo.width / 2 - between),
                        BoxRect.y + (BoxRect.height - Gui.Y8AccountLogo.height / 2 - between),
                        Gui.Y8AccountLogo.width / 2,
                        Gui.Y8AccountLogo.height / 2), Gui.Y8AccountLogo,
                    Gui.linkStyle);
            }
        }

        /// <summary>
        /// Called by the state machine every frame. Rects are rebuilt only after a resize, large
        /// first and then small, so the small set remains until a state's CustomGui calls
        /// UpdateRects again.
        /// </summary>
        protected override void Update()
        {
            if (RefreshScreenCenter())
            {
                UpdateRects();
                UpdateSmallRects();
            }
        }

        /// <summary>
        /// Sets the box padding on the shared skin and lays out a 400x400 box. With ScreenCenter at
        /// (545, 357), the box sits at (444, 163) and the content at (454, 238), sized 380x300.
        /// </summary>
        public virtual void UpdateRects()
        {
            // adding border on top so that status and close button can be written or contained properly
            if (Gui.Cfsm.ActiveType == typeof(LeaderboardState))
            {
                Gui.Skin.box.padding = new RectOffset(5, 5, 20, 5);
            }
            else
            {
                Gui.Skin.box.padding = new RectOffset(5, 5, 10, 5);
            }

            BoxRect = new Rect(ScreenCenter.x - 101, ScreenCenter.y - 194, GUI_WIDTH, GUI_HEIGHT);
            ContentRect = new Rect(BoxRect.x + 10, BoxRect.y + STATUS_TEXT_END_OFFSET + 10,
                BoxRect.width - 20, BoxRect.height - STATUS_TEXT_END_OFFSET - 35);
        }
        
        /// <summary>
        /// Smaller 350x270 box, used by the profile screen and before registration starts; its
        /// content rect is 330x170.
        /// </summary>
        public virtual void UpdateSmallRects()
        {
            Gui.Skin.box.padding = new RectOffset(5, 5, 10, 5);
            BoxRect = new Rect(ScreenCenter.x - 80, ScreenCenter.y - 131, GUI_WIDTH_SmallRect, GUI_HEIGHT_SmallRect);
            ContentRect = new Rect(BoxRect.x + 10, BoxRect.y + STATUS_TEXT_END_OFFSET + 10,
                BoxRect.width - 20, BoxRect.height - STATUS_TEXT_END_OFFSET - 35);
        }
    }

    /// <summary>
    /// Registers one state per screen, then starts closed. The StateChanged handler hides the login
    /// panel, register panel and banner on each later transition.
    /// </summary>
    void Awake()
    {
        Cfsm.AddState(new ClosedState(this));
        Cfsm.AddState(new ClosingState(this));
        Cfsm.AddState(new AutoLoginState(this));
        Cfsm.AddState(new LoginState(this));
        Cfsm.AddState(new RegisterState(this));
        Cfsm.AddState(new ProfileState(this));
        Cfsm.AddState(new SecretState(this));
        Cfsm.AddState(new LeaderboardState(this));
        Cfsm.AddState(new ListAchievementsState(this));
        Cfsm.AddState(new ListUserLevelsState(this));
        Cfsm.SetState<ClosedState>();
        Cfsm.StateChanged += (previous, current) => CloseAllUGUIStates();
    }

    /// <summary>
    /// Runs the active state's Update and handles Escape. For the login and register states it
    /// calls ShowGui from here, because OnGUI returns early for those two; the same useGUILayout
    /// and null checks as in OnGUI apply.
    /// </summary>
    void Update()
    {
        Cfsm.UpdateActiveState();
        ShortcutKeysUGUI();

        if (Idnet.I.Gui.Cfsm.ActiveType == typeof(IdnetGui.LoginState) ||
            Idnet.I.Gui.Cfsm.ActiveType == typeof(IdnetGui.RegisterState))
        {
            if (!useGUILayout)
                return;

            if (Cfsm.ActiveState == null)
                return;
            Cfsm.ActiveState.ShowGui();
        }
    }

    /// <summary>
    /// Callback for login and register requests started from the panels. It does nothing unless
    /// Idnet.I.ClosedLoginRegister is set; otherwise it stores the exception on Idnet and closes
    /// the GUI.
    /// </summary>
    public void LoginRegisterGuiCallback(Idnet.User user, Exception exception)
    {
        if (Idnet.I.ClosedLoginRegister == null)
            return;
        Idnet.I.LoginRegisterException = exception;
        Idnet.I.CloseGui();
    }

    /// <summary>
    /// Shortcuts are read from the immediate-mode event before OnGUI tests useGUILayout, so they
    /// also work while the GUI is closed. Cmd or Ctrl with Alt+Shift+A opens the diagnostics
    /// window, Shift+P opens the profile, and Shift+L logs out. None of them fire while the login
    /// or register state is active.
    /// </summary>
    void ShortcutKeys()
    {
        Event e = Event.current;
        if ((e.type == EventType.KeyDown && e.command && e.alt && e.shift && e.keyCode == KeyCode.A) ||
            (e.type == EventType.KeyDown && e.control && e.alt && e.shift && e.keyCode == KeyCode.A))
        {
             Idnet.I.SecretWindow();
        }

        if (e.type == EventType.KeyDown && e.shift && e.keyCode == KeyCode.P)
        {
             Idnet.I.Profile();
        }

        if (e.type == EventType.KeyDown && e.shift && e.keyCode == KeyCode.L)
        {
            Idnet.I.Logout();
        }
    }

    /// <summary>
    /// Escape closes any GUI that is showing. It reads Input rather than Event, so it also works
    /// for the uGUI panels.
    /// </summary>
    void ShortcutKeysUGUI()
    {
        if (Idnet.I.IsShowingGui() && Input.GetKeyDown(KeyCode.Escape))
        {
            Idnet.I.CloseGui();
        }
    }  

    /// <summary>
    /// OnGUI runs once per GUI event, so the shortcuts and ShowGui can run several times in one
    /// frame. Login and Register are skipped here because Update drives them.
    /// </summary>
    void OnGUI()
    {
        if (Idnet.I.Gui.Cfsm.ActiveType == typeof(LoginState) ||
            Idnet.I.Gui.Cfsm.ActiveType == typeof(RegisterState))
        {
            return;
        }

        ShortcutKeys();

        if (!useGUILayout)
            return;

        if (Cfsm.ActiveState == null)
            return;
        Cfsm.ActiveState.ShowGui();
    }

    /// <summary>
    /// Any server failure unlocks the screen and replaces the status with a fixed red connection
    /// message.
    /// </summary>
    public void ServerException(ServerException serverException)
    {
        Interactable = true;
        StatusTextColor = Color.red;
        StatusText = "Please check your connection. The server may be down for maintenance.";
    }

    /// <summary>
    /// Always unlocks the screen. A null exception, or a message containing "key" or "Key", leaves
    /// the status unchanged; any other message is shown in IdnetBlue.
    /// </summary>
    public void ApiException(Exception exception)
    {
        Interactable = true;

        if (exception == null)
            return;
        
        if(exception.Message.Contains("key") || exception.Message.Contains("Key") == true)
            return;
        
        StatusTextColor = IdnetBlue;
        StatusText = exception.Message;
    }

    /// <summary>
    /// Hides both panels and the banner; the StateChanged handler set in Awake calls this on state
    /// changes.
    /// </summary>
    public void CloseAllUGUIStates()
    {
        LoginPanel.SetActive(false);
        RegisterPanel.SetActive(false);
        IDnetToY8Banner.SetActive(false);
    }

    
    
    /// <summary>
    /// Rebuilds both birth-date dropdowns. The year list is a "Year" placeholder followed by
    /// CurrentYear down to CurrentYear-70, 72 entries in all. The month list is a "Month"
    /// placeholder followed by 12 names, so an option's index equals its month number.
    /// </summary>
    public void SetDOBDropDowns()
    {
        Idnet.I.YearList.Clear();
        Idnet.I.MonthsList.Clear();
        MonthsList.ClearOptions();
        YearList.ClearOptions();
        Idnet.I.YearList.Add("Year");
        Idnet.I.MonthsList.Add("Month");

        for (int i = Idnet.I.CurrentYear ; i >= Idnet.I.CurrentYear - 70 ; i--)
        {
            Idnet.I.YearList.Add(i.ToString());
        }
        
        string[] strMonths = {"January", "Febrauary", "March", "April","May", "June", "July", "August", "September", "October", "November", "December"};
        Idnet.I.MonthsList.AddRange(strMonths);
        
        MonthsList.AddOptions(Idnet.I.MonthsList);
        YearList.AddOptions(Idnet.I.YearList);
    }

    /// <summary>
    /// Copies the current user's email, nickname and first name and the stored password into both
    /// panels, so switching between login and register keeps what was typed. The dropdowns return
    /// to their placeholder at index 0.
    /// </summary>
    private void InitialiseInputFields()
    {
        var emailStr = Idnet.User.Current.Email;
        var passStr = PasswordField;
        var nicknameStr = string.IsNullOrEmpty(Idnet.User.Current.Nickname) ? string.Empty : Idnet.User.Current.Nickname;
        var firstnameStr = string.IsNullOrEmpty(Idnet.User.Current.Firstname) ? string.Empty : Idnet.User.Current.Firstname;
        
        LoginEmailField.text = RegEmailField.text = emailStr;
        LoginPasswordField.text = RegPasswordField.text = passStr;
        RegNicknameField.text = nicknameStr;
        RegFirstnameField.text = firstnameStr;
        
        MonthsList.value = 0;
        YearList.value = 0;
        SetIDnetToY8Banner(Idnet.I.EnableY8ToIDnetBanner);
    }

    /// <summary>
    /// The optional flag chooses whether an error message is written. For this method and the
    /// gender, birth year and month checks, any non-null value writes it; ValidatePassword treats
    /// true and false differently. The periodic check passes null, so only explicit calls show
    /// messages.
    /// </summary>
    public bool ValidateNickname(string str, bool? showErrorDialog = null)
    {
        if ( !ValidateString(str) || str.Length < 2)
        {
            if (showErrorDialog != null)
                StatusText = "Nickname must be at least 2 letters";

            return false;
        }
        return true;
    }
    
    public bool ValidateFirstname(string str, bool? showErrorDialog = null)
    {
        // firstname is not mandatory
        return true;
    }
    
    /// <summary>
    /// With true, a failure writes the error; with false, a success clears the status; with null,
    /// neither happens. Null or empty strings fail the same way short ones do.
    /// </summary>
    public bool ValidatePassword(string str, bool? showErrorDialog = null)
    {
        if (!ValidateString(str) || str.Length < 6)
        {
            if (showErrorDialog == true)
                StatusText = "Password must be 6 or more long";

            return false;
        }

        if (showErrorDialog == false)
            StatusText = string.Empty;

        return true;
    }

    /// <summary>
    /// Accepts any string containing "Male" or "Female". Null or empty input fails silently, even
    /// when a message is requested.
    /// </summary>
    public bool ValidateGender(string str, bool? showErrorDialog = null)
    {
        if (!ValidateString(str))
            return false;

        if (!str.Contains("Male") && !str.Contains("Female"))
        {
            if (showErrorDialog != null)
                StatusText = "Please choose your Gender";
            
            return false;
        }

        return true;
    }
    
    public bool ValidateBirthYear(string str, bool? showErrorDialog = null)
    {
        if (!ValidateString(str))
            return false;

        // Rejects the "Year" placeholder, ignoring case; any other option text, such as "1990",
        // passes.
        if (str.ToLower().Contains("year"))
        {
            if (showErrorDialog != null)
                StatusText = "Please choose your birth year";
            
            return false;
        }

        return true;
    }
    
    public bool ValidateBirthMonth(string str, bool? showErrorDialog = null)
    {
        if (!ValidateString(str))
            return false;

        // Rejects the index "0" that RegisterBirthMonth stores for the placeholder, and any text
        // containing "month".
        if (str.ToLower().Contains("month") || str == "0")
        {
            if (showErrorDialog != null)
                StatusText = "Please choose your birth month";

            return false;
        }
        return true;
    }
    
    private bool ValidateEmail(string strIn, bool? showErrorDialog = null)
    {
        var result =
            Regex.IsMatch(strIn,
                @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$");
        if (!result && showErrorDialog != null)
            StatusText = "Please enter valid email address";
        return result;
    }

    private bool ValidateString(string str)
    {
        if (string.IsNullOrEmpty(str))
            return false;
        return true;
    }
    
    #region Login Gui Callbacks

    /// <summary>
    /// uGUI field callback that stores the login email as typed, without lowercasing it.
    /// </summary>
    public void LoginEmail(InputField email)
    {
        Idnet.User.Current.Email = email.text;
    }

    public void LoginPassword(InputField password)
    {
        PasswordField = password.text; 
    }

    #endregion

    #region Register Gui Callbacks
    
    /// <summary>
    /// Stores and checks the lowercased email. No flag is passed, so the check writes no message.
    /// </summary>
    public void RegisterEmail(InputField email)
    {
        Idnet.User.Current.Email = email.text.ToLower();
        ValidateEmail(email.text.ToLower());
    }

    /// <summary>
    /// Passing true below 6 characters shows the error while typing; passing false at 6 or more
    /// clears it once the length is met.
    /// </summary>
    public void RegisterPassword(InputField password)
    {
        PasswordField = password.text;

        if (password.text.Length < 6)
        {
            ValidatePassword(password.text, true);
        }
        else
        {
            ValidatePassword(password.text, false);
        }
    }

    /// <summary>
    /// Stores the choice from the gender buttons and highlights the matching avatar when the value
    /// passes validation.
    /// </summary>
    public void RegisterGender(string gender)
    {
        Idnet.User.Current.Gender = gender;
        if (ValidateGender(gender))
        {
            SetAvatar();
        }
    }

    /// <summary>
    /// Stores the chosen option text, such as "1990", or "Year" for the placeholder, which the
    /// step-3 check then rejects.
    /// </summary>
    public void RegisterBirthYear(Dropdown birthyear)
    {
        ValidateBirthYear(birthyear.options[birthyear.value].text);
        Idnet.User.Current.BirthYear = birthyear.options[birthyear.value].text;
    }

    public void RegisterBirthMonth(Dropdown birthmonth)
    {
        // The month is stored as its index, where 0 is the "Month" placeholder, which
        // ValidateBirthMonth rejects.
        var birthMonthIndex = birthmonth.value.ToString();
        ValidateBirthMonth(birthMonthIndex);
        Idnet.User.Current.BirthMonth = birthMonthIndex;
    }

    /// <summary>
    /// The nickname is stored whatever the result; the check runs without a flag, so it writes no
    /// message.
    /// </summary>
    public void RegisterNickname(InputField nickName)
    {
        ValidateNickname(nickName.text);
        Idnet.User.Current.Nickname = nickName.text;
    }

    public void RegisterFirstname(InputField firstName)
    {
        ValidateFirstname(firstName.text);
        Idnet.User.Current.Firstname = firstName.text;
    }

    #endregion


    // Register flow
    private void ResetNavigationButtons()
    {
        // Sets the baseline for every step: the status is cleared, Next is shown but disabled,
        // Previous is shown and enabled, and Finish and the second bottom panel are hidden.
        StatusText = string.Empty;
        FinishButton.SetActive(false);
        RegBottomPanel1.SetActive(true);
        RegBottomPanel2.SetActive(false);

        NextButton.SetActive(true);
        // Next stays disabled until the every-other-frame poll in RegisterState finds the step's
        // fields valid.
        NextButton.GetComponent<Button>().interactable = false;
        PreviousButton.SetActive(true);
        PreviousButton.GetComponent<Button>().interactable = true;
    }

    private void ResetDots()
    {
        for (var i = 0; i < Dots.Length; i++)
        {
            // Light grey marks an inactive dot.
            Dots[i].color = new Color32(221, 221, 221, 255);
        }
    }

    /// <summary>
    /// Greys every dot, then marks the one at dotNumber red; an out-of-range number leaves them all
    /// grey.
    /// </summary>
    private void EnableDot(int dotNumber)
    {
        ResetDots();
        for (var i = 0; i < Dots.Length; i++)
        {
            if (i.Equals(dotNumber))
                Dots[i].color = new Color32(234, 0, 0, 255);
        }
    }

    /// <summary>
    /// Clamps the step index into range and sets up navigation for it. The first step hides
    /// Previous. The last step replaces Next with a disabled Finish button and swaps the bottom
    /// panels. With four steps, index 3 gets Finish and index 0 hides Previous.
    /// </summary>
    public void ValidateRegisterFlowSteps()
    {
        ResetNavigationButtons();

        if (CurrentRegisterState < 0)
        {
            CurrentRegisterState = 0;
        }

        if (CurrentRegisterState > RegisterFlowStates.Length - 1)
        {
            CurrentRegisterState = RegisterFlowStates.Length - 1;
        }

        if (CurrentRegisterState.Equals(0))
        {
            PreviousButton.SetActive(false);
        }

        if (CurrentRegisterState.Equals(RegisterFlowStates.Length - 1))
        {
            NextButton.SetActive(false);
            FinishButton.SetActive(true);
            FinishButton.GetComponent<Button>().interactable = false;
            RegBottomPanel1.SetActive(false);
            RegBottomPanel2.SetActive(true);
        }

        EnableDot(CurrentRegisterState);
    }

    /// <summary>
    /// Touches the button only while it is shown, so on the last step, where Next is hidden, the
    /// call has no effect.
    /// </summary>
    private void EnableNextButton(bool value)
    {
        if (NextButton.activeSelf)
            NextButton.GetComponent<Button>().interactable = value;
    }

    private void EnableFinishButton(bool value)
    {
        if (FinishButton.activeSelf)
            FinishButton.GetComponent<Button>().interactable = value;
    }

    /// <summary>
    /// Checks only the current step's fields and toggles Next, or Finish on step 3. It returns
    /// false outside RegisterState, and indices above 3 pass.
    /// </summary>
    private bool ValidateEnteredData(bool? showErrorDialog = null)
    {
        if (Idnet.I.Gui.Cfsm.ActiveType != typeof(IdnetGui.RegisterState))
            return false;

        // Step 0 needs a nickname of two or more characters; the first name is always accepted.
        if (CurrentRegisterState.Equals(0))
        {
            if ( !ValidateNickname(Idnet.User.Current.Nickname, showErrorDialog)
                 || !ValidateFirstname(Idnet.User.Current.Firstname, showErrorDialog) )
            {
                EnableNextButton(false);
                return false;
            }
            EnableNextButton(true);
            return true;
        }

        // Step 1 needs an email matching the pattern and a password of six or more characters.
        if (CurrentRegisterState.Equals(1))
        {
            if (!ValidateEmail(Idnet.User.Current.Email, showErrorDialog)
                || !ValidatePassword(PasswordField, showErrorDialog))
            {
                EnableNextButton(false);
                return false;
            }
            EnableNextButton(true);
            return true;
        }

        // Step 2 needs a gender containing "Male" or "Female".
        if (CurrentRegisterState.Equals(2))
        {
            if (!ValidateGender(Idnet.User.Current.Gender, showErrorDialog))
            {
                EnableNextButton(false);
                return false;
            }
            EnableNextButton(true);
            return true;
        }
        
        // Step 3 needs a month index other than 0 and a chosen year; this step toggles Finish
        // instead of Next.
        if (CurrentRegisterState.Equals(3))
        {
            if (!ValidateBirthMonth(Idnet.User.Current.BirthMonth, showErrorDialog)
                || !ValidateBirthYear(Idnet.User.Current.BirthYear, showErrorDialog))
            {
                EnableFinishButton(false);
                return false;
            }
            EnableFinishButton(true);
            return true;
        }

        return true;
    }

    

    /// <summary>
    /// Shows only the given step and reruns the button setup. This overload also passes the
    /// exception to ApiException, which unlocks the screen and may show its message.
    /// </summary>
    public void SetCurrentFlowState(int currentflowstate, Exception exception)
    {
        CurrentRegisterState = currentflowstate;
        DisableAllRegisterFlowStates();
        ValidateRegisterFlowSteps();
        RegisterFlowStates[currentflowstate].SetActive(true);
        ApiException(exception);
    }

    public void SetCurrentFlowState(int currentflowstate)
    {
        CurrentRegisterState = currentflowstate;
        DisableAllRegisterFlowStates();
        ValidateRegisterFlowSteps();
        RegisterFlowStates[currentflowstate].SetActive(true);
    }

    /// <summary>
    /// Sends the registration with the stored email, PasswordField and nickname. Gender and birth
    /// date are stored on the user but not passed in this call.
    /// </summary>
    public void RegisterFinish()
    {
        Idnet.I.Register(Idnet.User.Current.Email, PasswordField, Idnet.User.Current.Nickname, LoginRegisterGuiCallback);
    }

    /// <summary>
    /// Requires a non-empty email and password before calling the server; login applies no format
    /// check.
    /// </summary>
    public void LoginFinish()
    {
        if (!ValidateString(Idnet.User.Current.Email) || !ValidateString(PasswordField))
        {
            StatusText = "Email & Password required";
            return;
        }

        Idnet.I.Login(Idnet.User.Current.Email, PasswordField, LoginRegisterGuiCallback);
    }

    public void SetLoginState()
    {
        Cfsm.SetState<IdnetGui.LoginState>();
    }

    public void SetRegisterState()
    {
        Cfsm.SetState<IdnetGui.RegisterState>();
    }

    /// <summary>
    /// Advances only when the current step validates with messages on, then hides the old step
    /// object and shows the new one. On reaching step 2 it restores the highlighted avatar from the
    /// stored gender.
    /// </summary>
    public void RegisterNext()
    {
        var canSwitch = ValidateEnteredData(true);
        if (!canSwitch) return;

        CurrentRegisterState++;
        ValidateRegisterFlowSteps();
        RegisterFlowStates[CurrentRegisterState - 1].SetActive(false);
        RegisterFlowStates[CurrentRegisterState].SetActive(true);
        if (CurrentRegisterState == 2)
        {
            LoadAvatar();
        }
    }

    /// <summary>
    /// Unlike SetAvatar, this accepts a null or empty gender and leaves both buttons unhighlighted.
    /// </summary>
    private void LoadAvatar()
    {
        ResetAvatar();
        if (!string.IsNullOrEmpty(Idnet.User.Current.Gender))
        {
            if (Idnet.User.Current.Gender.ToLower().Equals("female"))
            {
                GirlButton.gameObject.GetComponent<Image>().sprite = GirlButton.spriteState.highlightedSprite;
            }
            else if (Idnet.User.Current.Gender.ToLower().Equals("male"))
            {
                BoyButton.gameObject.GetComponent<Image>().sprite = BoyButton.spriteState.highlightedSprite;
            }
        }
    }

    /// <summary>
    /// RegisterGender calls this only after ValidateGender succeeded, so Gender is non-empty here.
    /// </summary>
    private void SetAvatar()
    {
        ResetAvatar();
        if (Idnet.User.Current.Gender.ToLower().Equals("female"))
        {
            GirlButton.gameObject.GetComponent<Image>().sprite = GirlButton.spriteState.highlightedSprite;
        }
        else if (Idnet.User.Current.Gender.ToLower().Equals("male"))
        {
            BoyButton.gameObject.GetComponent<Image>().sprite = BoyButton.spriteState.highlightedSprite;
        }
    }

    /// <summary>
    /// Both buttons show their disabled sprite before one is highlighted.
    /// </summary>
    private void ResetAvatar()
    {
        GirlButton.gameObject.GetComponent<Image>().sprite = GirlButton.spriteState.disabledSprite;
        BoyButton.gameObject.GetComponent<Image>().sprite = BoyButton.spriteState.disabledSprite;
    }

    /// <summary>
    /// Steps back without validating, so the step being left may hold incomplete data.
    /// </summary>
    public void RegisterPrevious()
    {
        CurrentRegisterState--;
        ValidateRegisterFlowSteps();
        RegisterFlowStates[CurrentRegisterState + 1].SetActive(false);
        RegisterFlowStates[CurrentRegisterState].SetActive(true);
        if (CurrentRegisterState == 2)
        {
            LoadAvatar();
        }
    }

    /// <summary>
    /// Shows or hides the banner and records the choice on Idnet. Both panels move to a local y of
    /// -36.4 when it is shown and back to 0 when it is hidden.
    /// </summary>
    public void SetIDnetToY8Banner(bool enable)
    {
        var idnetYPosition = 0f;
        
        if (enable)
        {
            idnetYPosition = -36.4f;
        }
        else
        {
            idnetYPosition = 0f;
        }

        IDnetToY8Banner.SetActive(enable);
        Idnet.I.EnableY8ToIDnetBanner = enable;
        LoginPanel.transform.localPosition = new Vector3(0f, idnetYPosition, 0f);
        RegisterPanel.transform.localPosition = new Vector3(0f, idnetYPosition, 0f);
    }

    /// <summary>
    /// Deactivates every step object; callers then activate the one they need.
    /// </summary>
    public void DisableAllRegisterFlowStates()
    {
        for (var i = 0; i < RegisterFlowStates.Length; i++)
        {
            RegisterFlowStates[i].SetActive(false);
        }
    }

}
