// The "OBROFENFrontend" scene: the front-end manager and its main, shark-select and help menus.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Program.Start finds the public static, parameterless Register below by reflection, and the
    /// "sharks" script command calls PrintSharks.
    /// </summary>
    public static class Frontend
    {
        public const string SceneName = "OBROFENFrontend";

        /// <summary>Menus stand this far in front of the camera's start point; the gaze ray reaches 100.</summary>
        const float MenuDistance = 8f;

        /// <summary>
        /// Cached after the first read of StringData, so every scene that uses it gets the same
        /// asset instance.
        /// </summary>
        static UIStringDataScriptable s_stringData;

        /// <summary>The UI string ids asset (shark names, HUD messages, mission panels), shared by the scenes that use it.</summary>
        public static UIStringDataScriptable StringData
        {
            get
            {
                if (s_stringData == null)
                {
                    // The shark entries pair START, START+1, … START+4 with the ids in this order,
                    // so the ids must follow the enum's order: for example, i = 2 gives START+2
                    // the ids STR_Shark_Mako_Name and STR_Shark_Mako_Description.
                    var sharks = new SharkStringData[5];
                    string[] ids = { "Bull", "Hammerhead", "Mako", "Tiger", "GreatWhite" };
                    for (int i = 0; i < 5; i++)
                    {
                        sharks[i] = new SharkStringData { shark = Shark.SharkType.START + i, nameId = "STR_Shark_" + ids[i] + "_Name", descriptionId = "STR_Shark_" + ids[i] + "_Description" };
                    }
                    var hud = new System.Collections.Generic.List<HUDMessageData>();
                    // One message per enum value, whose id is built from the value's name: a value
                    // named X gets "STR_HUD_X". Every message shares the same fade timings and
                    // white colour.
                    foreach (HUDMessageData.Types t in Enum.GetValues(typeof(HUDMessageData.Types)))
                    {
                        hud.Add(Set(new HUDMessageData(), "name", t.ToString(), "m_type", t, "m_messageID", "STR_HUD_" + t,
                            "m_fadeInDuration", 0.25f, "m_timeOnScreen", 3f, "m_fadeOutDuration", 0.5f, "m_color", Color.white));
                    }
                    var panels = new System.Collections.Generic.List<MissionPanelData>();
                    foreach (MissionPanelData.Types t in Enum.GetValues(typeof(MissionPanelData.Types)))
                    {
                        // Each panel type T gets five ids that share this prefix, such as
                        // STR_Mission_T_Header and STR_Mission_T_Tip.
                        string id = "STR_Mission_" + t + "_";
                        panels.Add(Set(new MissionPanelData(), "name", t.ToString(), "m_type", t, "m_headerID", id + "Header",
                            "m_descriptionID", id + "Description", "m_detailsID", id + "Details", "m_timeID", id + "Time", "m_tipID", id + "Tip"));
                    }
                    // Asset sets these fields before it runs Awake and OnEnable, so anything those
                    // methods build from the arrays already sees them.
                    s_stringData = Asset<UIStringDataScriptable>("m_sharkStrings", sharks, "m_hudMessages", hud.ToArray(), "m_missionPanels", panels.ToArray());
                }
                return s_stringData;
            }
        }

        public static void Register()
        {
            // Scene records the objects made with Root under this name, which the screen printout
            // uses to list the loaded scenes.
            Scene(SceneName, BuildScene);
        }

        static void BuildScene()
        {
            // Root is called only once here; everything else hangs beneath this object, except the
            // framerate panel, which goes under the camera.
            var root = Root("Frontend");
            var camStart = Child(root, "CamStartPoint");

            // Main menu: Arcade, Explore (behind a lock) and Help.
            var main = Menu(root, "MainMenu");
            Label(main, "Title", "STR_MainMenu_Title", true, 0f, 3f);
            // The explore button is built first because its lock label is its own child. The
            // button gets its type and lock afterwards, since Button returns the component.
            var explore = Button<ExplorationModeButton>(main, "ExploreButton", 0f, "STR_MainMenu_Explore", "STR_MainMenu_Explore_Description");
            var exploreLock = Label(explore.gameObject, "Lock", "(lock)", false, 0f, 1f).gameObject;
            Set(explore, "m_type", OptionSelection.SelectionType.Explore, "m_lock", exploreLock);
            // The array order fixes the button order Arcade, Explore, Help, placed at x = -3, 0
            // and 3.
            var mainMenu = Set(Add<UIMainMenu>(main), "m_buttons", new MainMenuButton[]
            {
                Set(Button<MainMenuButton>(main, "ArcadeButton", -3f, "STR_MainMenu_Arcade", "STR_MainMenu_Arcade_Description"), "m_type", OptionSelection.SelectionType.Arcade),
                explore,
                Set(Button<MainMenuButton>(main, "HelpButton", 3f, "STR_MainMenu_Help", "STR_MainMenu_Help_Description"), "m_type", OptionSelection.SelectionType.Settings),
            });
            // Link must follow Menu, because it fetches the Canvas and CanvasGroupFader that Menu
            // added, and GetComponent would give null without them.
            Link(main, mainMenu);
            // Shown only in the demo (DemoModeEnable).
            Add<DemoModeEnable>(Label(main, "DemoBanner", "STR_MainMenu_Demo", true, 0f, 4f).gameObject);

            // Shark select: Back, Play, the five tiers, the shark's name and description and its mission status.
            var select = Menu(root, "SharkSelectMenu");
            var selectButtons = new SharkSelectButton[7];
            string[] labels = { "STR_SharkSelect_Back", "STR_SharkSelect_Play", "STR_Shark_Bull_Name", "STR_Shark_Hammerhead_Name", "STR_Shark_Mako_Name", "STR_Shark_Tiger_Name", "STR_Shark_GreatWhite_Name" };
            for (int i = 0; i < 7; i++)
            {
                // The loop index becomes the button type, so labels must follow the enum's order.
                var type = (SharkSelectButton.Types)i;
                // Back goes to x = -5 and Play to x = 5. The five tiers use (i - 4) * 2, which
                // gives -4, -2, 0, 2 and 4 for i = 2 to 6, one row above the Back/Play row at y =
                // -3.
                float x = i < 2 ? (i == 0 ? -5f : 5f) : (i - 4) * 2f;
                selectButtons[i] = Set(Button<SharkSelectButton>(select, type + "Button", x, labels[i], null, i < 2 ? -3f : 3f), "m_type", type);
            }
            var status = Child(select, "MissionStatus", 4f, 0f);
            Label(status, "Header", "STR_SharkSelect_Missions");
            var sharkSelect = Add<OBROFENSharkSelect>(Child(root, "SharkSelect"));
            // The play button is the element at index 1, which is also in m_buttons. The name and
            // description labels are made with localise on, so Add returns the LocaliseText that
            // Label already attached rather than adding a second one.
            var selectMenu = Set(Add<UISharkSelectMenu>(select), "m_stringData", StringData, "m_sharkSelect", sharkSelect,
                "m_buttons", selectButtons, "m_playButton", selectButtons[1],
                "m_sharkNameLabel", Add<LocaliseText>(Label(select, "SharkName", "STR_Shark_Bull_Name", true, -4f, 0f).gameObject),
                "m_sharkDescriptionLabel", Add<LocaliseText>(Label(select, "SharkDescription", "STR_Shark_Bull_Description", true, -4f, -1f).gameObject),
                "m_lock", Label(select, "Lock", "(lock)", false, -4f, 1f).gameObject,
                "m_lockedSharkMessage", Label(select, "LockedMessage", "STR_SharkSelect_Locked", true, 4f, 0f).gameObject,
                "m_missionStatusPanel", status,
                "m_missionHuntLock", Label(status, "HuntLock", "(lock)", false, 2f, -3f).gameObject,
                "m_missionEatCompleted", Label(status, "EatCompleted", "STR_Help_EatCaption", true, 0f, -1f).gameObject,
                "m_missionRaceCompleted", Label(status, "RaceCompleted", "STR_Help_RaceCaption", true, 0f, -2f).gameObject,
                "m_missionHuntCompleted", Label(status, "HuntCompleted", "STR_Help_TreasureCaption", true, 0f, -3f).gameObject,
                "m_highscoreText", Label(status, "Highscore", "0", false, 0f, -4f));
            Link(select, selectMenu);
            Set(sharkSelect, "m_sharkSelectUI", selectMenu, "m_activeSharkTargetTransform", Child(root, "ActiveSharkTarget", 0f, -1f, 5f).transform);

            // Help: Back, Credits and Help tabs, the help panel and the credits roll.
            var help = Menu(root, "HelpMenu");
            var helpContent = Child(help, "HelpContent");
            Label(helpContent, "Controls", "STR_Help_Controls");
            var extra = Child(help, "HelpExtraContent", 0f, -2f);
            Label(extra, "Missions", "STR_Help_Missions");
            var credits = Child(help, "Credits");
            var creditsText = Child(credits, "Text");
            // The credits roll reads its lines from the OBROFENCredits text resource and slides
            // the three labels with the PositionAnimation on their shared parent.
            Set(Add<OBROFENCredits>(credits), "m_creditsFile", Resources.Load<TextAsset>("OBROFENCredits"),
                "m_header", Label(creditsText, "Header", "", false), "m_title", Label(creditsText, "Title", "", false, 0f, -1f),
                "m_names", Label(creditsText, "Names", "", false, 0f, -2f), "m_animation", Add<PositionAnimation>(creditsText),
                "m_textPositionUp", new Vector3(0f, 3f, 0f), "m_textPositionDown", new Vector3(0f, -3f, 0f),
                "m_slideInTime", 0.5f, "m_onScreenTime", 2f, "m_slideOutTime", 0.5f, "m_startAgainDelay", 1f);
            // Back sits at (-5, -3), the Credits tab at (2, 3) and the Help tab at (-2, 3). Fader
            // gives the extra help content its own CanvasGroup and fader, separate from the
            // menu's.
            var helpMenu = Set(Add<UIHelpMenu>(help), "m_buttons", new[]
            {
                Set(Button<HelpMenuButton>(help, "HelpBackButton", -5f, "STR_Help_Back", null, -3f), "m_type", HelpMenuButton.Types.Back),
                Set(Button<HelpMenuButton>(help, "CreditsTabButton", 2f, "STR_Help_CreditsTab", null, 3f), "m_type", HelpMenuButton.Types.CreditsTab),
                Set(Button<HelpMenuButton>(help, "HelpTabButton", -2f, "STR_Help_HelpTab", null, 3f), "m_type", HelpMenuButton.Types.HelpTab),
            }, "m_helpContentContainer", helpContent, "m_helpExtraContentFader", Fader(extra), "m_creditsContentContainer", credits);
            Link(help, helpMenu);

            // The front-end manager gets the camera start point and all three menus, which are
            // fully wired by this point.
            Set(Add<OBROFENFrontEndManager>(root), "m_camStartPoint", camStart.transform, "m_mainMenu", mainMenu,
                "m_sharkSelectMenu", selectMenu, "m_helpMenu", helpMenu);

            // The Daydream controller in the player's hand at the camera's start point; its reticle is the pointer ray.
            var controller = Child(camStart, "DaydreamController", 0f, -0.3f, 0f);
            Add<DayDreamController>(controller);
            Set(Add<DaydreamControllerManager>(controller), "m_reticleTransform", Child(controller, "Reticle").transform);

            // The slow-framerate warning in front of the eyes (under the camera, wherever the rig is), and the checker that shows it.
            var slow = Child(Camera.main.gameObject, "BadFrameratePanel", 0f, 0f, 2f);
            Add<Canvas>(slow);
            Label(slow, "Message", "STR_BadFramerate_Message");
            var checker = Set(Add<BadFrameratePanel>(slow), "m_dismissMessage", Label(slow, "Dismiss", "STR_BadFramerate_Dismiss", true, 0f, -1f));
            Set(Add<FramerateChecker>(root), "m_badFrameratePanel", checker);
        }

        /// <summary>Prints every shark in the scene (name, position, colour), then the selected shark, the game type and the game mode.</summary>
        public static void PrintSharks()
        {
            // Invariant culture keeps the decimal separator in positions the same on every
            // machine.
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            foreach (Shark shark in UnityEngine.Object.FindObjectsOfType<Shark>())
            {
                // The colour comes from the first SkinnedMeshRenderer under the shark; a shark
                // without one prints "-".
                var skin = shark.GetComponentInChildren<SkinnedMeshRenderer>();
                Vector3 p = shark.transform.position;
                Console.WriteLine(string.Format(inv, "shark: {0} at ({1:F1}, {2:F1}, {3:F1}) colour {4}", shark.Type, p.x, p.y, p.z, skin != null ? skin.material.color.ToString() : "-"));
            }
            Gameplay play = Gameplay.Instance;
            if (play != null)
            {
                // The current game mode is read from a non-public field through reflection.
                var mode = (GameMode)typeof(Gameplay).GetField("m_currentGameMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(play);
                Console.WriteLine("selected: {0}; game type {1}; game mode {2}", play.selectedShark != null ? play.selectedShark.Type.ToString() : "none",
                    play.CurrentGameType, mode != null ? mode.name : "none");
            }
        }

        // A menu object: a canvas whose group alpha its fader drives.
        static GameObject Menu(GameObject root, string name)
        {
            // Menus are placed MenuDistance (8) along z from the front-end root.
            var go = Child(root, name, 0f, 0f, MenuDistance);
            Add<Canvas>(go);
            Fader(go);
            return go;
        }

        static CanvasGroupFader Fader(GameObject go)
        {
            // Add reuses any CanvasGroup already on the object, so the fader drives that group
            // rather than a new one.
            return Set(Add<CanvasGroupFader>(go), "m_canvasGroup", Add<CanvasGroup>(go));
        }

        static void Link(GameObject go, UIMenu menu)
        {
            Set(menu, "m_canvas", go.GetComponent<Canvas>(), "m_fader", go.GetComponent<CanvasGroupFader>());
        }

        // A gaze button: collider on the selection layer, icon and title in a fading group, particles and an optional description label shown while highlighted.
        static T Button<T>(GameObject menu, string name, float x, string titleId, string descriptionId, float y = 0f) where T : FrontEndButton
        {
            // The collider gives the button something for the gaze or pointer to hit, and the
            // CanvasGroup fades its icon and title together.
            var go = Child(menu, name, x, y);
            var collider = Add<BoxCollider>(go);
            var group = Add<CanvasGroup>(go);
            Add<Image>(Child(go, "Icon"));
            Label(go, "Title", titleId);
            var particles = Add<ParticleSystem>(Child(go, "Particles"));
            var button = Set(Add<T>(go), "m_collider", collider, "m_buttonGroup", group, "m_particles", particles);
            // Buttons without a description id get no description label and have
            // m_useTextAnimation switched off. Buttons with one get a localised description at y =
            // -1 under the button.
            return descriptionId != null
                ? Set(button, "m_descriptionLabel", Label(go, "Description", descriptionId, true, 0f, -1f))
                : Set(button, "m_useTextAnimation", false);
        }
    }
}
