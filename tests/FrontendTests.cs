/*
 * Drives the game's front end the way a player would. Text commands such as "look", "click", "key"
 * and "head" go through Example.Program.Command, and Engine.Run or Engine.Step advances frames.
 * The tests then read the scene for menu state, colours, texts and colliders. Find resolves a
 * scene object or a path below it, Shown treats a menu as on screen only once it is enabled and
 * fully opaque, and Pick gazes then clicks with fixed frame waits. Tests that change process-wide
 * state (save data, thread culture, the store's purchase answer, frame time, the controller) put
 * it back in finally blocks, so later tests start from the defaults.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class FrontendTests
{
    /// <summary>
    /// Sends one command line to the same parser the HUD tests feed their script lines to.
    /// </summary>
    static void Do(string command)
    {
        Example.Program.Command(command);
    }

    // An active object by name, or a path below one (inactive objects too).
    static GameObject Find(string path)
    {
        // A count of 2 keeps everything after the first slash together, so
        // "HelpMenu/Credits/Text/Header" splits into "HelpMenu" and "Credits/Text/Header", and
        // Transform.Find then walks that relative path.
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject go = GameObject.Find(parts[0]);
        // The child lookup only runs when the root exists and a path was given; otherwise t stays
        // null.
        Transform t = go != null && parts.Length > 1 ? go.transform.Find(parts[1]) : null;
        // A bare name returns the root, or null if it is absent. A path returns the child or null,
        // and never the root.
        return parts.Length == 1 ? go : t != null ? t.gameObject : null;
    }

    /// <summary>
    /// A fading menu is already enabled but below alpha 1, so this stays false until the fade
    /// completes. It throws if the menu or either component is missing.
    /// </summary>
    static bool Shown(string menu)
    {
        var go = Find(menu);
        return go.GetComponent<UIMenu>().enabled && go.GetComponent<CanvasGroup>().alpha == 1f;
    }

    /// <summary>
    /// Throws if the object or its Text component is missing, rather than returning null.
    /// </summary>
    static string Text(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    // Boots, skips the comfort warning and waits for the main menu to have faded in.
    static void BootToMainMenu()
    {
        TestGame.Start();
        Engine.Run(700);
        TestGame.Press(KeyCode.Space);
        // The null check runs first because Shown would throw while the main menu does not exist
        // yet.
        Assert.True(TestGame.RunUntil(() => Find("MainMenu") != null && Shown("MainMenu")));
    }

    // Gaze at a button for a few frames, then the click.
    static void Pick(string button)
    {
        // The 20 frames of gaze give the button time to highlight (the first test checks this),
        // and the 60 frames after the click let the next menu fade in.
        Do("look " + button);
        Engine.Run(20);
        Do("click");
        Engine.Run(60);
    }

    [Fact]
    public void MainMenuHighlightsTheGazedButtonAndTheClickOpensSharkSelectOrHelp()
    {
        BootToMainMenu();
        Do("look ArcadeButton");
        Engine.Run(20);
        // Gaze alone highlights: the flag is set, and both the button and its description are
        // fully opaque.
        Assert.True(Find("ArcadeButton").GetComponent<MainMenuButton>().highlighted);
        Assert.Equal(1f, Find("ArcadeButton").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1f, Find("ArcadeButton/Description").GetComponent<Text>().color.a);
        Do("click");
        Engine.Run(60);
        Assert.True(Shown("SharkSelectMenu"));
        // The click both opens shark select and records Arcade as the game type.
        Assert.Equal(OptionSelection.SelectionType.Arcade, Gameplay.Instance.CurrentGameType);

        Pick("BackButton");
        Pick("HelpButton");
        Assert.True(Shown("HelpMenu"));
        // Opening help disables the main menu's UIMenu, so only the new menu takes input.
        Assert.False(Find("MainMenu").GetComponent<UIMenu>().enabled);
    }

    [Fact]
    public void GazeTimeoutSelectsAfterOneSecondOnTheSameButton()
    {
        BootToMainMenu();
        Example.Boot.SetFeatures(Features.Feature.MenuGazeHighlight, Features.Feature.MenuGazeTimeoutSelect);
        Do("look HelpButton");
        // At the default 1/60 s frame (restored elsewhere in this class), 50 frames are about 0.83
        // s, still under the timeout. The further 30 frames bring the total to about 1.33 s, past
        // it.
        Engine.Run(50);
        Assert.True(Find("MainMenu").GetComponent<UIMenu>().enabled);
        Engine.Run(30);
        Assert.True(Find("HelpMenu").GetComponent<UIMenu>().enabled);
    }

    [Fact]
    public void GazeTimeoutSelectsATierOnceHoweverLongTheGazeStays()
    {
        BootToMainMenu();
        Example.Boot.SetFeatures(Features.Feature.MenuGazeHighlight, Features.Feature.MenuGazeTimeoutSelect);
        Do("look ArcadeButton");
        Assert.True(TestGame.RunUntil(() => Shown("SharkSelectMenu"), 200));
        int selects = 0;
        // Audio cue messages sit at AudioCueStart plus the cue's value. The handler is registered
        // after shark select opens, so the earlier Arcade select is not counted.
        MessageSystem.Receive((Message.ID)((int)Message.ID.AudioCueStart + (int)SFXSystem.AudioCue.ButtonSelect), (id, payload) => selects++);
        Do("look TierMButton");
        // 180 frames are about 3 s, three times the timeout, yet exactly one select sound and one
        // tier change are expected.
        Engine.Run(180);
        Assert.Equal("Hammerhead", Text("SharkSelectMenu/SharkName"));
        Assert.Equal(1, selects);
    }

    [Fact]
    public void ExploreUnlocksOnceTheGreatWhitesCollectMissionHasABestTime()
    {
        BootToMainMenu();
        // While locked, the lock child shows and the collider is off, so gaze cannot hit the
        // button.
        Assert.True(Find("ExploreButton/Lock").activeSelf);
        Assert.False(Find("ExploreButton").GetComponent<BoxCollider>().enabled);
        try
        {
            // Only the first of the three best times is set, to 95; the other two stay at
            // NeverPlayedTime.
            SaveData.Instance.SetBestTimes(Shark.SharkType.GreatWhite, new MissionBestTimes(95, MissionBestTimes.NeverPlayedTime, MissionBestTimes.NeverPlayedTime));
            // Boots again so the main menu is built from the changed save.
            BootToMainMenu();
            Assert.False(Find("ExploreButton/Lock").activeSelf);
            Pick("ExploreButton");
            Assert.True(Shown("SharkSelectMenu"));
            Assert.Equal(OptionSelection.SelectionType.Explore, Gameplay.Instance.CurrentGameType);
            // Explore hides the mission status panel that Arcade shows.
            Assert.False(Find("SharkSelectMenu/MissionStatus").activeSelf);
        }
        finally
        {
            // A default MissionBestTimes puts Explore back to locked for the tests that follow.
            SaveData.Instance.SetBestTimes(Shark.SharkType.GreatWhite, new MissionBestTimes());
        }
    }

    [Fact]
    public void SharkSelectShowsFiveSharksSwitchesTiersGoesBackAndPlaysTheChosenShark()
    {
        BootToMainMenu();
        Pick("ArcadeButton");
        var sharks = Object.FindObjectsOfType<Shark>();
        Assert.Equal(5, sharks.Length);
        foreach (Shark shark in sharks)
        {
            Color tint = shark.GetComponentInChildren<SkinnedMeshRenderer>().material.color;
            // Only the START shark and unlocked sharks keep a white tint; any other shark's
            // material is tinted.
            Assert.Equal(shark.Type == Shark.SharkType.START || SaveData.Instance.IsSharkUnlocked(shark.Type), tint == Color.white);
        }
        Assert.Equal("Bull Shark", Text("SharkSelectMenu/SharkName"));
        Assert.True(Find("PlayButton").GetComponent<BoxCollider>().enabled);
        Assert.Equal(SaveData.Instance.GetHighscore(Shark.SharkType.START).ToString(), Text("SharkSelectMenu/MissionStatus/Highscore"));

        Pick("TierXXLButton");
        Assert.Equal("Great White", Text("SharkSelectMenu/SharkName"));
        Assert.Equal("The top predator of the ocean.", Text("SharkSelectMenu/SharkDescription"));
        // A locked shark shows the locked message, hides mission status, and makes Play both
        // unclickable and invisible.
        Assert.True(Find("SharkSelectMenu/LockedMessage").activeSelf);
        Assert.False(Find("SharkSelectMenu/MissionStatus").activeSelf);
        Assert.False(Find("PlayButton").GetComponent<BoxCollider>().enabled);
        Assert.Equal(0f, Find("PlayButton").GetComponent<CanvasGroup>().alpha);

        Pick("BackButton");
        // Two extra frames let the spawned sharks be removed before the scene is searched.
        Engine.Run(2);
        Assert.Empty(Object.FindObjectsOfType<Shark>());
        Assert.True(Shown("MainMenu"));

        Pick("ArcadeButton");
        // Tier S selects the START shark, which the in-game assertions below check.
        Pick("TierSButton");
        Pick("PlayButton");
        Assert.Equal(MainGame.GameState.InGame, TestGame.State);
        Assert.Equal(Shark.SharkType.START, Gameplay.Instance.selectedShark.Type);
        Assert.NotNull(Find("Game Mode Arcade"));
    }

    [Fact]
    public void HelpShowsTheHelpPanelTheCreditsRollFromTheCreditsFileAndBackReturns()
    {
        BootToMainMenu();
        Pick("HelpButton");
        Assert.True(Find("HelpMenu/HelpContent").activeSelf);
        Assert.False(Find("HelpMenu/Credits").activeSelf);
        // On the help panel the back button's collider is off. The later Pick of it only succeeds
        // after the credits tab is open.
        Assert.False(Find("HelpBackButton").GetComponent<BoxCollider>().enabled);

        Pick("CreditsTabButton");
        Assert.False(Find("HelpMenu/HelpContent").activeSelf);
        Assert.Equal("Credits", Text("HelpMenu/Credits/Text/Header"));
        // The credits roll through titles over time; "Programming" must appear within 400 frames.
        Assert.True(TestGame.RunUntil(() => Text("HelpMenu/Credits/Text/Title") == "Programming", 400));
        Assert.Equal("A. Developer\nB. Developer", Text("HelpMenu/Credits/Text/Names"));

        Pick("HelpBackButton");
        Assert.True(Shown("MainMenu"));
        Assert.False(Find("HelpMenu").GetComponent<UIMenu>().enabled);
    }

    [Fact]
    public void CreditsSavedWithWindowsLineEndingsRollTheSame()
    {
        TestGame.Start();
        TextAsset file = Resources.Load<TextAsset>("OBROFENCredits");
        // TextAsset.text has no setter, so the private backing field is rewritten on the loaded
        // asset. Every "\n" becomes "\r\n". This happens after Start and before the frontend reads
        // the credits, which is why the boot steps are written out here.
        typeof(TextAsset).GetField("m_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(file, file.text.Replace("\n", "\r\n"));
        Engine.Run(700);
        TestGame.Press(KeyCode.Space);
        Assert.True(TestGame.RunUntil(() => Find("MainMenu") != null && Shown("MainMenu")));
        Pick("HelpButton");
        Pick("CreditsTabButton");
        Assert.Equal("Credits", Text("HelpMenu/Credits/Text/Header"));
        Assert.True(TestGame.RunUntil(() => Text("HelpMenu/Credits/Text/Title") == "Programming", 400));
        // Names still joined by a bare "\n" show that the carriage returns are removed when the
        // credits are parsed.
        Assert.Equal("A. Developer\nB. Developer", Text("HelpMenu/Credits/Text/Names"));
    }

    // Boots with the machine's culture set to the given one.
    static void BootWithCulture(string name)
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            // Restoring the culture in finally keeps later tests off this culture even when the
            // boot assertion fails.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            BootToMainMenu();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    static void Keys(params string[] keys)
    {
        foreach (string key in keys)
        {
            Do("key " + key);
            // One frame per key, so each press is read on its own frame.
            Engine.Step();
        }
    }

    [Fact]
    public void TheLanguageComesFromTheLocaleAndTheDebugMenusCycleReRendersTheTexts()
    {
        BootWithCulture("fr-FR");
        Assert.Equal(LocalisationSystem.Language.French, LocalisationSystem.CurrentLanguage);
        Assert.Equal("Menu principal", Text("MainMenu/Title"));

        BootWithCulture("en-US");
        Assert.Equal("Main Menu", Text("MainMenu/Title"));
        // Debug menu: Languages, then its first option, Cycle.
        Keys("F1", "DownArrow", "Return", "Return", "F2");
        // Cycling from English (US) moves to the next language, German, and the already shown
        // texts are re-rendered.
        Assert.Equal(LocalisationSystem.Language.German, LocalisationSystem.CurrentLanguage);
        Assert.Equal("Hauptmenü", Text("MainMenu/Title"));
        Assert.Equal("Erkunden", Text("ExploreButton/Title"));
    }

    [Fact]
    public void TheDebugMenusLanguagePickReRendersTheTextsHiddenOnesTooAndEveryLanguageTranslatesEveryId()
    {
        BootWithCulture("en-US");
        // Debug menu: Languages, German (the option after Cycle, EnglishUK, EnglishUS).
        Keys("F1", "DownArrow", "Return", "DownArrow", "DownArrow", "DownArrow", "Return");
        Assert.Equal("Hauptmenü", Text("MainMenu/Title"));
        Assert.Equal("Hilfe", LocalisationSystem.Translate("STR_MainMenu_Help"));
        // An unknown id comes back as itself with its space removed: "STR_No Such_Id" gives
        // "STR_NoSuch_Id".
        Assert.Equal("STR_NoSuch_Id", LocalisationSystem.Translate("STR_No Such_Id"));

        // Spanish, while the demo banner is hidden: demo mode then shows it in Spanish.
        Keys("DownArrow", "Return", "F2");
        Assert.Equal("Menú principal", Text("MainMenu/Title"));
        ToggleDemoMode();
        // The banner was hidden when Spanish was chosen, yet it shows Spanish once demo mode
        // reveals it.
        Assert.Equal("Versión de demostración", Text("MainMenu/DemoBanner"));

        // Each language the game can select has each id of the table, with the English placeholders.
        string[] rows = Resources.Load<TextAsset>("Localisation").text.Split('\n');
        // Cycling MAX times visits each language once. Row 0 is the header, and empty rows, such
        // as one after a trailing newline, are skipped.
        for (int l = 0; l < (int)LocalisationSystem.Language.MAX; l++)
        {
            GameSingleton<LocalisationSystem>.Instance.CycleLanguage();
            foreach (string row in rows.Skip(1).Where(r => r.Length > 0))
            {
                string[] fields = row.Split('\t');
                string translation = LocalisationSystem.Translate(fields[0]);
                Assert.False(string.IsNullOrEmpty(translation), LocalisationSystem.CurrentLanguage + " " + fields[0]);
                // Column 3 holds the English text. Each translation must have as many single-digit
                // placeholders like {0} as the English one.
                Assert.Equal(Regex.Matches(fields[3], @"\{\d\}").Count, Regex.Matches(translation, @"\{\d\}").Count);
            }
        }
    }

    // The debug menu's first option toggles demo mode.
    static void ToggleDemoMode()
    {
        Keys("F1", "Return", "F2");
        // 150 frames let the main menu come back and fade in, as the Shown checks after this call
        // expect.
        Engine.Run(150);
    }

    [Fact]
    public void DemoModeShowsDemoObjectsAndAnArcadeGameEndsAtTheUpsellWhichTheStoreLeavesUnpaid()
    {
        BootToMainMenu();
        Assert.False(Find("MainMenu/DemoBanner").activeSelf);
        ToggleDemoMode();
        Assert.False(MainGame.IsFullGame);
        Assert.True(Find("MainMenu/DemoBanner").activeSelf);
        Assert.True(Shown("MainMenu"));

        Pick("ArcadeButton");
        Pick("PlayButton");
        Assert.Equal(MainGame.GameState.InGame, TestGame.State);
        // Up to 9000 frames (150 s at 60 frames per second) for the demo game to reach Results,
        // then up to 2000 more for the upsell.
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Results, 9000));
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Upsell, 2000));
        Engine.Run(60);

        Pick("BuyButton");
        Assert.Equal(MainGame.GameState.Upsell, TestGame.State);
        // With no purchase answer set, buying leaves the game in the upsell and still a demo.
        Assert.False(MainGame.IsFullGame);

        TestGame.Press(KeyCode.Backspace);
        Engine.Run(120);
        Assert.Equal(MainGame.GameState.Frontend, TestGame.State);
        Assert.True(Shown("MainMenu"));
    }

    [Fact]
    public void APaidStoreAnswerUnlocksTheFullGameFromTheUpsell()
    {
        BootToMainMenu();
        try
        {
            ToggleDemoMode();
            // Jumps straight to the upsell instead of playing a game to its end.
            GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.Upsell);
            MessageSystem.Send(Message.ID.DisplayUpsell);
            Engine.Run(120);
            // The store approves only the product whose id is "full_game".
            UnityPurchasing.TestPurchaseResult = product => product.definition.id == "full_game";
            Pick("BuyButton");
            Assert.True(TestGame.RunUntil(() => MainGame.IsFullGame, 120));
            Engine.Run(120);
            Assert.Equal(MainGame.GameState.Frontend, TestGame.State);
            Assert.False(Find("MainMenu/DemoBanner").activeSelf);
        }
        finally
        {
            // Cleared so other tests get the unpaid store again.
            UnityPurchasing.TestPurchaseResult = null;
        }
    }

    [Fact]
    public void SuspendPausesTheGameAndASlowFramerateShowsThePanelUntilAClick()
    {
        BootToMainMenu();
        Pick("ArcadeButton");
        Pick("PlayButton");
        Do("head 0 0");
        Engine.Run(60);
        Do("pause");
        // Pause stops both game time and all audio; resume restores both.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Do("resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);

        var panel = Find("CameraRoot/BadFrameratePanel");
        try
        {
            Engine.FrameTime = 0.03f;
            // With 0.03 s frames, 600 frames are 18 s without the panel, and by 700 frames (21 s)
            // it is up. The slow-frame threshold lies between the two.
            Engine.Run(600);
            Assert.False(panel.activeSelf);
            Engine.Run(100);
            Assert.True(panel.activeSelf);
            Assert.True(TestGame.Sees("The game is running slowly on this device."));
            Engine.Run(110);
            Do("click");
            // After 110 more frames (3.3 s) with the panel up, one click hides it.
            Assert.False(panel.activeSelf);
        }
        finally
        {
            Engine.FrameTime = 1f / 60f;
        }
    }

    [Fact]
    public void TheDaydreamControllerPointsTheReticleAndItsClickSelects()
    {
        BootToMainMenu();
        try
        {
            // Switches menu input from gaze to pointer highlight and pointer click.
            Example.Boot.SetFeatures(Features.Feature.MenuPointerHighlight, Features.Feature.MenuPointerClickSelect);
            Do("head 0 30");
            Do("point HelpButton");
            Engine.Run(5);
            Assert.True(Find("HelpButton").GetComponent<MainMenuButton>().highlighted);
            Do("point ArcadeButton");
            Engine.Run(5);
            Assert.True(Find("ArcadeButton").GetComponent<MainMenuButton>().highlighted);
            Do("gvr click");
            Engine.Run(60);
            Assert.True(Shown("SharkSelectMenu"));
        }
        finally
        {
            // Resets the controller's simulated state so later tests start without it.
            GvrController.Reset();
        }
    }
}
