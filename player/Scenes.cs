// The game's three scenes, built in code in place of Unity's scene files: the objects, their
// components, the fields a scene sets, and each button's wiring.
using System.Linq;
using Assets.Scripts.MyCustomComponents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The tournament prize of the sample database.</summary>
    public const string TournamentPrizeID = "t1";
    /// <summary>
    /// Each team id gets one flag whose sprite is a blank named after the id.
    /// </summary>
    static readonly string[] teams = { "ind", "aus", "pak", "eng", "nz", "sa" };
    /// <summary>
    /// Each result and prediction row gets one element per outcome in this order, each element
    /// named after its outcome; only prediction elements carry a Button, so "click 6" reaches the
    /// prediction row.
    /// </summary>
    static readonly string[] outcomes = { "W", "6", "4", "1", "2", "0" };

    public static void Register()
    {
        // Each scene name is paired with the method that builds that scene's objects.
        SceneManager.RegisterBuilder("VersionCheck", VersionCheckScene);
        SceneManager.RegisterBuilder("Activity", ActivityScene);
        SceneManager.RegisterBuilder("main", MainScene);
    }

    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root, where Engine.Roots lists it.
        go.transform.parent = parent?.transform;
        // An inactive object hides its whole subtree from Visible and Screen, whatever its
        // children's own flags are.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Creates the object and returns the component so its fields can be set by the caller.
    /// </summary>
    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component =>
        Obj(name, parent, active).AddComponent<T>();

    static Text Label(GameObject parent, string name, string text = "", bool active = true)
    {
        // The text defaults to empty, and Shows skips empty texts, so such a label prints nothing
        // until the game fills it.
        var label = Add<Text>(parent, name, active);
        label.text = text;
        return label;
    }

    static InputField Field(GameObject parent, string name) => Add<InputField>(parent, name);

    /// <summary>A button named after the field that holds it, or else after the method it calls.</summary>
    static Button Btn(GameObject parent, string name, params UnityAction[] calls)
    {
        // With no name the button is named after the first call's method, so Btn(panel, null,
        // versionCheck.Open) makes a button clicked as "click Open".
        var button = Add<Button>(parent, name ?? calls[0].Method.Name);
        // Listeners are added in the order given, and one click runs them in that order.
        foreach (UnityAction call in calls) button.onClick.AddListener(call);
        return button;
    }

    static GameObject Panel(GameObject parent, string name, string message, bool active = false)
    {
        // Panels start inactive unless asked otherwise, each with a "message" label as its first
        // child.
        var panel = Obj(name, parent, active);
        Label(panel, "message", message);
        return panel;
    }

    /// <summary>
    /// Adds a button named "Close" that hides only the object it was made on.
    /// </summary>
    static void Close(GameObject panel) => Btn(panel, "Close", () => panel.SetActive(false));

    static Sprite Blank(string name)
    {
        // A blank 64 by 64 texture, the whole of it used, pivot at the corner; the name set next
        // is what Shows prints.
        var sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0, 0));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// The camera is its own root with no text, so it adds nothing to the screen.
    /// </summary>
    static void MainCamera() => Add<Camera>(null, "Main Camera");

    static void VersionCheckScene()
    {
        MainCamera();
        var root = Obj("VersionCheck", null);
        // VersionCheck sits on the scene root, and the two dialogs below it start hidden because
        // Panel defaults to inactive.
        var versionCheck = root.AddComponent<VersionCheck>();
        Label(root, "title", "Checking for updates...");
        versionCheck.versionUpdateDialog = Panel(root, "versionUpdateDialog", "A new version is available. Please update.");
        // Its retry buttons are clicked as "Open" and "ReLoadScene", after the methods they call.
        Btn(versionCheck.versionUpdateDialog, null, versionCheck.Open);
        versionCheck.internetDialog = Panel(root, "internetDialog", "No internet connection. Please try again.");
        Btn(versionCheck.internetDialog, null, versionCheck.ReLoadScene);

        var userLogin = Add<UserLogin>(root, "UserLogin");
        versionCheck.userLogin = userLogin;
        // The three popups sit under the UserLogin object, each with one retry button named after
        // its Send method, such as "SendLoginRequest".
        userLogin.loginErrorPopup = Panel(userLogin.gameObject, "loginErrorPopup", "Could not sign in.");
        Btn(userLogin.loginErrorPopup, null, userLogin.SendLoginRequest);
        userLogin.getScoreErrorPopup = Panel(userLogin.gameObject, "getScoreErrorPopup", "Could not load your scores.");
        Btn(userLogin.getScoreErrorPopup, null, userLogin.SendScoreRequest);
        userLogin.updateTimePopup = Panel(userLogin.gameObject, "updateTimePopup", "Could not get the time.");
        Btn(userLogin.updateTimePopup, null, userLogin.SendTimeRequest);

        // ScoreSubmitter and TimeManager are separate roots outside the VersionCheck tree.
        Add<ScoreSubmitter>(null, "ScoreSubmitter");
        Add<TimeManager>(null, "TimeManager");
    }

    static void ActivityScene()
    {
        MainCamera();
        var root = Obj("Activity", null);
        // One loading panel, hidden at start, is shared by the login, sign-up and forgot-password
        // forms.
        var loading = Panel(root, "loading", "Please wait...");
        var login = Add<Login>(root, "Login");
        // Register and ForgotPassword start inactive, so the first screen shows only the login
        // form.
        var register = Add<Register>(root, "Register", false);
        var forgot = Add<ForgotPassword>(root, "ForgotPassword", false);

        login.signUp = register.gameObject;
        login.forgotPassword = forgot.gameObject;
        login.loading = loading;
        // The form holds fields and buttons, so it is not drawn as one part; each control gets its
        // own line.
        login.loginForm = Obj("loginForm", login.gameObject);
        login.emailField = Field(login.loginForm, "emailField");
        login.pwdField = Field(login.loginForm, "pwdField");
        login.loginButton = Btn(login.loginForm, "loginButton", login.StartLogin);
        login.registerButton = Btn(login.loginForm, "registerButton", login.Register);
        login.forgotPasswordButton = Btn(login.loginForm, "forgotPasswordButton", login.ForgotPassword);
        // autoLogin is hidden at start like any Panel, and logText is created inactive.
        login.autoLogin = Panel(login.gameObject, "autoLogin", "Signing you in...");
        login.logText = Label(login.gameObject, "logText", active: false);

        register.login = login;
        register.loading = loading;
        register.instructions = Panel(register.gameObject, "instructions", "Sign up to play", false);
        register.nameField = Field(register.gameObject, "nameField");
        register.emailField = Field(register.gameObject, "emailField");
        register.mobileField = Field(register.gameObject, "mobileField");
        register.pwdField = Field(register.gameObject, "pwdField");
        register.codeField = Field(register.gameObject, "codeField");
        register.certifyToggle = Add<Toggle>(register.gameObject, "certifyToggle");
        // This button and two fields share names with the login form's; since only one form is
        // active at a time, click and type find the visible one.
        register.registerButton = Btn(register.gameObject, "registerButton", register.StartRegister);
        register.closeButton = Btn(register.gameObject, "closeButton", register.ReturnToLogin);
        register.logText = Label(register.gameObject, "logText");
        register.errorPanel = Obj("errorPanel", register.gameObject, false);
        // Closing the error panel runs two listeners in order: it hides the panel, then hides the
        // sign-up logText.
        Btn(register.errorPanel, "Close", () => register.errorPanel.SetActive(false), () => register.logText.gameObject.SetActive(false));

        forgot.login = login;
        forgot.loading = loading;
        forgot.emailField = Field(forgot.gameObject, "emailField");
        forgot.requestButton = Btn(forgot.gameObject, "requestButton", forgot.StartFPProcess);
        forgot.loginButton = Btn(forgot.gameObject, "loginButton", forgot.ReturnToLogin);
        forgot.logText = Label(forgot.gameObject, "logText", active: false);
        // checkEmail hangs from the scene root rather than ForgotPassword, so it stays drawable
        // while ForgotPassword is inactive.
        forgot.checkEmail = Panel(root, "checkEmail", "Check your email to reset your password.");
        Btn(forgot.checkEmail, null, forgot.ReturnToLogin);

        var privacy = Add<PrivacyButton>(root, "privacy");
        // The privacy link is a button clicked as "OpenPrivacy".
        Btn(privacy.gameObject, null, privacy.OpenPrivacy);
        var platform = Add<PlatformSpecificText>(root, "platformText");
        // The Text shares the object with PlatformSpecificText and starts empty, so it prints
        // nothing until a string is set.
        platform.platformText = platform.gameObject.AddComponent<Text>();
        platform.androidString = "Get it on Google Play";
        platform.iosString = "Download on the App Store";
    }

    static void MainScene()
    {
        MainCamera();
        // The inactive prefabs root keeps the card and option templates off the screen and out of
        // reach of click.
        var prefabs = Obj("prefabs", null, false);
        var liveDB = Add<LiveDB>(null, "LiveDB");
        Add<DS.DataServiceHandler>(null, "DataServiceHandler");
        Add<FireBaseNotificationController>(null, "FireBaseNotificationController");
        var questionsManager = Add<QuestionsManager>(null, "QuestionsManager");
        var sound = Add<SoundManager>(null, "SoundManager");
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        // Five clips are made, each named after one sound.
        sound.clips = new[] { "click", "noGuess", "extra", "rightGuess", "wrongGuess" }.Select(n => new AudioClip { name = n }).ToArray();
        liveDB.allFlags = teams.Select(t => new Flag { teamID = t, flag = Blank(t) }).ToArray();

        // The menu and the SplashLoading object start active; the gameplay screen, questions
        // panel, how-to-play pages and both popups start hidden.
        var menu = Add<MatchSelectionController>(null, "mainMenu");
        var game = Add<GamePlayManager>(null, "gameplayScreen", false);
        var questions = Add<GameplayQuestionsHandler>(null, "questionsPanel", false);
        var howToPlay = Add<HowToPlay>(null, "howToPlay", false);
        var generalPopup = Popup("generalPopup");
        var prizePopup = Popup("prizePopup");
        var loading = Add<SplashLoading>(null, "loading");
        Label(loading.gameObject, "message", "Loading matches...");
        liveDB.mainMenu = menu;
        liveDB.gameplayManager = game;

        // The match list.
        Label(menu.gameObject, "title", "Matches");
        menu.parentContent = Obj("parentContent", menu.gameObject);
        menu.matchCardPrefab = MatchCardPrefab(prefabs);
        menu.generalPopup = generalPopup;
        menu.loading = loading.gameObject;
        menu.gameplayScreen = game.gameObject;
        menu.allCheckObjs = new[] { questions.gameObject, howToPlay.gameObject, generalPopup.gameObject, prizePopup.gameObject, loading.gameObject };
        // The menu and the gameplay screen each get an "OnOpenQuestionsMenu" button; both show the
        // same questions panel first, then call the manager.
        QuestionsButton(menu.gameObject, questions, questionsManager);
        // The notification badge is placed under the menu but stored on the questions handler.
        questions.notificationIdentifier = Obj("notificationIdentifier", menu.gameObject, false);
        questions.notificationCountText = Label(questions.notificationIdentifier, "notificationCountText");
        Btn(menu.gameObject, "HowToPlay", () => howToPlay.gameObject.SetActive(true));
        // The lucky draw reuses PrivacyButton, with a button clicked as "OpenLuckyDraw".
        var luckyDraw = Add<PrivacyButton>(menu.gameObject, "luckyDraw");
        Btn(luckyDraw.gameObject, null, luckyDraw.OpenLuckyDraw);
        var prizeSubmitter = Add<PrizeSubmitter>(null, "PrizeSubmitter");
        prizeSubmitter.prizeSuccessfulPopup = prizePopup;
        // The submit button passes the sample prize id "t1".
        Btn(menu.gameObject, "SubmitPrize", () => prizeSubmitter.SubmitPrize(TournamentPrizeID));

        // The gameplay screen.
        game.mainMenu = menu.gameObject;
        // The back button is clicked as "OnBackButtonPress".
        Btn(game.gameObject, null, game.OnBackButtonPress);
        game.gamePlayHeader = Header(game.gameObject);
        game.commentrySection = Add<GameplayCommentry>(game.gameObject, "commentary");
        // Three comment and three outcome labels share their names; the commentary has no
        // controls, so Draw prints all its non-empty texts on one line.
        game.commentrySection.ballcomments = Enumerable.Range(0, 3).Select(i => Label(game.commentrySection.gameObject, "ballcomment")).ToArray();
        game.commentrySection.ballOutcomes = Enumerable.Range(0, 3).Select(i => Label(game.commentrySection.gameObject, "ballOutcome")).ToArray();
        game.predictionPanel = Obj("predictionPanel", game.gameObject);
        // Slot 2 stays null and slot 3 is created after the prediction row, so the panel's
        // children run result, result, prediction, result, which is also their screen order.
        game.genRows = new[] { ResultRow(game.predictionPanel), ResultRow(game.predictionPanel), null, null };
        game.predictionRows = new[] { PredictionRow(game.predictionPanel) };
        game.genRows[3] = ResultRow(game.predictionPanel);
        game.gameplayMatchResults = Add<GameplayMatchResults>(game.gameObject, "matchResults", false);
        var results = game.gameplayMatchResults;
        results.winningTeamText = Label(results.gameObject, "winningTeamText");
        results.resultsText = Label(results.gameObject, "resultsText");
        results.manOfTheMatchHeaderText = Label(results.gameObject, "manOfTheMatchHeaderText", "Man of the Match");
        results.manOfTheMatchText = Label(results.gameObject, "manOfTheMatchText");
        results.noResultText = Label(results.gameObject, "noResultText");
        game.scoreFooter = Add<GameplayFooter>(game.gameObject, "footer");
        game.scoreFooter.prizeImage = Add<ImageURL>(game.scoreFooter.gameObject, "prizeImage");
        game.scoreFooter.scoreText = Label(game.scoreFooter.gameObject, "scoreText");
        game.scoreFooter.subTitle = Label(game.scoreFooter.gameObject, "subTitle");
        game.scoreFooter.fillImage = Add<Image>(game.scoreFooter.gameObject, "fillImage");
        QuestionsButton(game.gameObject, questions, questionsManager);
        // The tutorial starts hidden and has its own "Close" button.
        game.tutorialObject = Panel(game.gameObject, "tutorial", "Predict the ball after next: tap W, 6, 4, 1, 2 or 0.");
        Close(game.tutorialObject);
        game.sections = new GameObject[0];
        game.allCheckObjs = new[] { game.tutorialObject, questions.gameObject, howToPlay.gameObject, generalPopup.gameObject, prizePopup.gameObject };
        game.allPopUps = new GameObject[0];
        var viewport = Add<UIViewport>(null, "viewportCamera");
        // Both viewport corners are children of the gameplay screen, placed at fixed positions.
        viewport.topLeft = Obj("viewportTopLeft", game.gameObject).transform;
        viewport.topLeft.position = new Vector3(108, 1728, 0);
        viewport.bottomRight = Obj("viewportBottomRight", game.gameObject).transform;
        viewport.bottomRight.position = new Vector3(972, 1152, 0);

        // The questions panel.
        questionsManager.gameplayQuestionsHandler = questions;
        // The questions panel gets its own header, separate from the gameplay screen's.
        questionsManager.gameplayHeader = Header(questions.gameObject);
        questionsManager.gameplayManager = game;
        questionsManager.answeredQuestionsOfaMatch = new System.Collections.Generic.List<Question>();
        questions.mainQuestionsPanel = questions.gameObject;
        questions.currentButtonStates = new[] { Blank("currentOn"), Blank("currentOff") };
        questions.answeredButtonStates = new[] { Blank("answeredOn"), Blank("answeredOff") };
        // The current tab runs the handler's switch first, then the manager's PostQuestion.
        questions.currentButton = Btn(questions.gameObject, "currentButton", questions.OnCurrentButtonPressed, questionsManager.PostQuestion);
        questions.currentButton.gameObject.AddComponent<Image>();
        // The answered tab runs three listeners in order: the handler's switch,
        // PostAnsweredQuestion(0), then SetNextButtonTrue.
        questions.answeredButton = Btn(questions.gameObject, "answeredButton", questions.OnAnsweredButtonPressed,
            () => questionsManager.PostAnsweredQuestion(0), questionsManager.SetNextButtonTrue);
        questions.answeredButton.gameObject.AddComponent<Image>();
        questions.questionBG = Obj("questionBG", questions.gameObject);
        questions.questionText = Label(questions.questionBG, "questionText");
        questions.TimeText = Label(Obj("timeBox", questions.questionBG), "TimeText");
        var infoBox = Obj("infoBox", questions.questionBG);
        Label(infoBox, "pointsLabel", "Points:");
        questions.pointsText = Label(infoBox, "pointsText");
        questions.answerResultText = Label(infoBox, "answerResultText");
        questions.optionsParent = Obj("optionsParent", questions.questionBG).transform;
        questions.optionPrefab = OptionPrefab(prefabs);
        questions.optionBarNormal = Blank("bar");
        questions.optionCheck = Blank("check");
        questions.prevButton = Btn(questions.questionBG, "prevButton", questionsManager.PreviousAnsweredQuestion).gameObject;
        questions.nextButton = Btn(questions.questionBG, "nextButton", questionsManager.NextAnsweredQuestion).gameObject;
        // The submit button is clicked as "SubmitQuestion" and stays hidden until the game shows
        // it.
        questions.submitButton = Btn(questions.questionBG, null, questionsManager.SubmitQuestion).gameObject;
        questions.submitButton.SetActive(false);
        questions.noQuestionsAvailable = Panel(questions.gameObject, "noQuestionsAvailable", "No questions right now.");
        // This close button hides the panel, then calls TurnAnsweredQuestionsTabOff.
        Btn(questions.gameObject, "TurnAnsweredQuestionsTabOff", () => questions.gameObject.SetActive(false), questions.TurnAnsweredQuestionsTabOff);

        // Page 1 alone starts visible; each "NextPage" hides its own page and shows the next, so
        // only one such button is visible at a time.
        howToPlay.page1 = Panel(howToPlay.gameObject, "page1", "1. Pick a match from the list.", true);
        howToPlay.page2 = Panel(howToPlay.gameObject, "page2", "2. Predict each ball: W, 6, 4, 1, 2 or 0.");
        howToPlay.page3 = Panel(howToPlay.gameObject, "page3", "3. Answer questions and win prizes.");
        Btn(howToPlay.page1, "NextPage", () => { howToPlay.page1.SetActive(false); howToPlay.page2.SetActive(true); });
        Btn(howToPlay.page2, "NextPage", () => { howToPlay.page2.SetActive(false); howToPlay.page3.SetActive(true); });
        // Close hides the whole how-to-play object, pages included.
        Close(howToPlay.gameObject);
    }

    static PrizeSuccessfulPopup Popup(string name)
    {
        // Popups are hidden roots, each with an empty messageText and a "Close" button.
        var popup = Add<PrizeSuccessfulPopup>(null, name, false);
        popup.messageText = Label(popup.gameObject, "messageText");
        Close(popup.gameObject);
        return popup;
    }

    static void QuestionsButton(GameObject parent, GameplayQuestionsHandler questions, QuestionsManager manager) =>
        Btn(parent, "OnOpenQuestionsMenu", () => questions.gameObject.SetActive(true), manager.OnOpenQuestionsMenu);

    static GameplayHeader Header(GameObject parent)
    {
        // The header holds no controls, so its team texts and date print as one joined line.
        var header = Add<GameplayHeader>(parent, "header");
        header.team1Image = Add<ImageURL>(header.gameObject, "team1Image");
        header.team1Text = Label(header.gameObject, "team1Text");
        header.team1Detail = Label(header.gameObject, "team1Detail");
        header.team2Image = Add<ImageURL>(header.gameObject, "team2Image");
        header.team2Text = Label(header.gameObject, "team2Text");
        header.team2Detail = Label(header.gameObject, "team2Detail");
        header.timerImage = Add<Image>(header.gameObject, "timerImage");
        header.dateTimeText = Label(header.gameObject, "dateTimeText");
        return header;
    }

    static GameObject MatchCardPrefab(GameObject prefabs)
    {
        var card = Add<MatchCard>(prefabs, "SelectMatch");
        // The Button sits on the card itself, so a card is one line showing all of its texts.
        card.gameObject.AddComponent<Button>().onClick.AddListener(card.SelectMatch);
        card.flag1 = Add<ImageURL>(card.gameObject, "flag1");
        card.name1 = Label(card.gameObject, "name1");
        card.flag2 = Add<ImageURL>(card.gameObject, "flag2");
        card.name2 = Label(card.gameObject, "name2");
        card.timeText = Label(card.gameObject, "timeText");
        card.locationText = Label(card.gameObject, "locationText");
        card.statusText = Label(card.gameObject, "statusText");
        return card.gameObject;
    }

    static GameObject OptionPrefab(GameObject prefabs)
    {
        var option = Add<GameplayQuestionOptionsHandler>(prefabs, "SelectOption");
        option.gameObject.AddComponent<Button>().onClick.AddListener(option.SelectOption);
        option.emptyBox = Label(option.gameObject, "emptyBox", "[ ]").gameObject;
        // Only the empty box shows at first; the checked box is created inactive.
        option.checkedBox = Label(option.gameObject, "checkedBox", "[x]", false).gameObject;
        option.optionBar = Add<Image>(option.gameObject, "optionBar");
        option.optionDetailsText = Label(option.gameObject, "optionDetailsText");
        return option.gameObject;
    }

    static PredResultRow ResultRow(GameObject parent)
    {
        var row = Add<PredResultRow>(parent, "resultRow");
        row.ballNoText = Label(row.gameObject, "ballNoText");
        row.elementsInOrder = outcomes.Select(o =>
        {
            // In result rows only simpleText starts visible; the bold text and the three marks are
            // inactive until set.
            var element = Add<PredResultElement>(row.gameObject, o);
            element.simpleText = Label(element.gameObject, "simpleText");
            element.boldText = Label(element.gameObject, "boldText", active: false);
            element.selected = Label(element.gameObject, "selected", "(your pick)", false).gameObject;
            element.correctSelected = Label(element.gameObject, "correctSelected", "(correct)", false).gameObject;
            element.correctNotSelected = Label(element.gameObject, "correctNotSelected", "(result)", false).gameObject;
            return element;
        }).ToArray();
        return row;
    }

    static PredictionRow PredictionRow(GameObject parent)
    {
        var row = Add<PredictionRow>(parent, "predictionRow");
        row.ballNoText = Label(row.gameObject, "ballNoText");
        row.elementsInOrder = outcomes.Select(o =>
        {
            var element = Add<PredictionElement>(row.gameObject, o);
            // Each prediction element's Button is named after its outcome, such as "W" or "6".
            element.gameObject.AddComponent<Button>().onClick.AddListener(element.HandleClick);
            element.unSelected = Obj("unSelected", element.gameObject);
            element.simpleText = Label(element.unSelected, "simpleText");
            // The "selected" group with its "(your pick)" mark starts hidden, leaving the
            // unselected text showing.
            element.selected = Obj("selected", element.gameObject, false);
            element.boldText = Label(element.selected, "boldText");
            Label(element.selected, "mark", "(your pick)");
            return element;
        }).ToArray();
        return row;
    }
}
