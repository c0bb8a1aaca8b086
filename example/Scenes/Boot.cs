// The boot scene "Game": one object holding GameEntry and the singletons that live for the whole run.
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class Boot
    {
        public const string SceneName = "Game";

        /// <summary>The key PlayerInput maps to the front-end select command (the splash skip key too).</summary>
        public const KeyCode SelectKey = KeyCode.Space;

        public static void Register()
        {
            Scene(SceneName, BuildScene);

            // Resources/Features: the input features of the build (gaze to highlight, click to select).
            SetFeatures(Features.Feature.MenuGazeHighlight, Features.Feature.MenuClickSelect);
        }

        /// <summary>The "Features" resource of a build made with these features (the game reads it once, so its cached mask is cleared).</summary>
        public static void SetFeatures(params Features.Feature[] features)
        {
            Engine.RegisterResource("Features", Engine.Asset(() =>
            {
                var go = new GameObject("Features");
                Set(go.AddComponent<Features>(), "m_daydreamFeatures", features);
                return go;
            }));
            typeof(Features).GetField("s_featureMask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, uint.MaxValue);
        }

        static object Key(KeyCode key, PlayerInput.Command command)
        {
            return New(typeof(PlayerInput), "Mapping", "m_keycode", key, "m_mode", "Down", "m_name", command.ToString(), "m_command", command);
        }

        static void BuildScene()
        {
            var root = Root("Game");
            Add<DontDestroyOnLoad>(root);
            Add<GameEntry>(root);
            Set(Add<MainGame>(root), "MainLevelName", MainLevel.SceneName);
            Add<StaticInitialiser>(root);
            Set(Add<PlayerInput>(root), "m_buttonMapping", new object[]
            {
                New(typeof(PlayerInput), "Mapping", "m_keycode", SelectKey, "m_mode", "Down",
                    "m_name", "FrontendSelect", "m_command", PlayerInput.Command.FrontendSelect),
                // The debug menu: F1 opens, F2 closes, arrows move, Return selects, Left goes back.
                Key(KeyCode.F1, PlayerInput.Command.DebugMenuOpen), Key(KeyCode.F2, PlayerInput.Command.DebugMenuClose),
                Key(KeyCode.UpArrow, PlayerInput.Command.DebugMenuUp), Key(KeyCode.DownArrow, PlayerInput.Command.DebugMenuDown),
                Key(KeyCode.Return, PlayerInput.Command.DebugMenuSelect), Key(KeyCode.LeftArrow, PlayerInput.Command.DebugMenuBack),
                // The on-screen debug log (MainLevel.Debug.cs): F3 switches it on and off.
                Key(KeyCode.F3, PlayerInput.Command.DebugToggleLog),
            });
            Set(Add<LocalisationSystem>(root), "m_localisationDataFilename", "Localisation", "m_fieldDelimiter", "\\t");
            Add<GameAnalytics>(root);
            Add<SuspendResume>(root);

            // The debug menu: a canvas whose item list is filled from the item prefab while it is open.
            var debug = Child(root, "DebugMenu");
            Add<Canvas>(debug);
            Set(Add<DebugMenu>(debug), "m_menuRoot", Child(debug, "Items").transform, "m_menuItemPrefab", Engine.Asset(() =>
            {
                var item = new GameObject("DebugMenuItem");
                Set(Add<DebugMenuItem>(item), "m_highlight", Add<Image>(Child(item, "Highlight")), "m_select", Add<Image>(Child(item, "Select")),
                    "m_textField", Label(item, "Text", "", false));
                return item;
            }));

            // The fade canvas in front of the eyes, with its loading spinner and bubbles.
            var fade = Child(root, "FadeManager");
            Add<Canvas>(fade);
            var fadeGroup = Add<CanvasGroup>(fade);
            var spinner = Child(fade, "Spinner");
            Add<UnityEngine.UI.Image>(spinner);
            var bubbles = Child(fade, "Bubbles");
            Add<ParticleSystem>(bubbles);
            Set(Add<FadeManager>(fade), "m_canvasGroup", fadeGroup, "m_spinner", spinner, "m_bubbles", bubbles, "m_fadeSpeed", 1f);

            // The camera root (the headset's camera) under the camera manager, with fog and the motion overlay.
            var cameras = Child(root, "CameraManager");
            var cameraRoot = Child(cameras, "CameraRoot");
            cameraRoot.tag = "MainCamera";
            Add<Camera>(cameraRoot);
            Add<AudioListener>(cameraRoot);
            Add<CameraFog>(cameraRoot);
            var overlay = Child(cameraRoot, "MotionOverlay", 0f, 0f, 0.5f);
            var sides = new MeshRenderer[4];
            string[] names = { "Left", "Right", "Up", "Down" };
            for (int i = 0; i < 4; i++)
            {
                var side = Child(overlay, names[i]);
                Add<MeshFilter>(side);
                sides[i] = Add<MeshRenderer>(side);
            }
            var motionOverlay = Set(Add<MotionOverlay>(overlay), "m_leftOverlay", sides[0], "m_rightOverlay", sides[1],
                "m_upOverlay", sides[2], "m_downOverlay", sides[3]);
            overlay.SetActive(false);
            // The target reticule ahead of the eyes (CameraTargetReticule: its sprite shows from StartGame to EndGame).
            var reticule = Child(cameraRoot, "CameraTargetReticule");
            Add<SpriteRenderer>(reticule).color = new Color(1f, 1f, 1f, 0f);
            Add<CameraTargetReticule>(reticule);
            Set(Add<CameraManager>(cameras), "GameCameraRoot", Add<CameraRoot>(cameraRoot), "m_motionOverlay", motionOverlay);

            // Loading music (looping) and the click of a skipped splash.
            var loading = Child(root, "LoadingAudio");
            var loadingSource = Add<AudioSource>(loading);
            loadingSource.playOnAwake = false;
            loadingSource.clip = Clip("LoadingMusic", 90f);
            Set(Add<LoadingAudio>(loading), "m_audio", loadingSource, "m_buttonClick", Clip("ButtonClick", 0.2f),
                "m_fader", Set(Add<VolumeFader>(loading), "m_audio", loadingSource));

            // Music tracks and stings.
            var music = Child(root, "MusicManager");
            var musicSource = Add<AudioSource>(music);
            musicSource.playOnAwake = false;
            Set(Add<MusicManager>(music), "m_audio", musicSource, "m_fader", Set(Add<VolumeFader>(music), "m_audio", musicSource),
                "m_fadeOutDuration", 1f,
                "m_frontEnd", Clip("FrontEndMusic", 120f), "m_ingame", Clip("InGameMusic", 120f),
                "m_missionEat", Clip("MissionEatMusic", 120f), "m_missionRace", Clip("MissionRaceMusic", 120f),
                "m_missionTreasureHunt", Clip("MissionTreasureHuntMusic", 120f), "m_result", Clip("ResultMusic", 60f),
                "m_gameReadySting", Clip("GameReadySting", 2f), "m_gameOverSting", Clip("GameOverSting", 3f),
                "m_sharkDeaths", new[] { Clip("SharkDeath", 2f) });

            // Sound effects: one cue per event, played from a small pool of sources.
            var cues = new System.Collections.Generic.List<object>();
            foreach (SFXSystem.AudioCue cue in System.Enum.GetValues(typeof(SFXSystem.AudioCue)))
            {
                cues.Add(New(typeof(SFXSystem), "SimpleAudioCue", "name", cue.ToString(), "m_event", cue,
                    "m_priority", SFXSystem.Priority.Medium, "m_clips", new[] { Clip(cue.ToString(), 0.5f) }));
            }
            Set(Add<SFXSystem>(Child(root, "SFXSystem")), "m_audioCues", cues.ToArray(), "m_numberAudioSources", 8);
        }
    }
}
