// The main level's HUD (FGOLHUDManager and its pieces), the HUDItem overlays, the feedback text, the ambience and the zones.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static partial class MainLevel
    {
        /// <summary>
        /// The in-game HUD's manager, made on the first call 3 m before the eyes under the camera that the rig carries, so it
        /// rides with the player's view (AddMissions runs before AddHud and may call it to hand over the mission pieces:
        /// Set(HudManager(gameplay), "m_counter", counter, "m_timer", timer)).
        /// </summary>
        public static FGOLHUDManager HudManager(GameObject gameplay)
        {
            // The lookup makes this method return one shared manager however often it is called:
            // AddMissions and AddHud both reach it, and only the first call builds the HUD below.
            Transform existing = Camera.main.transform.Find("HUD");
            if (existing != null)
            {
                // If a child named "HUD" exists but has no FGOLHUDManager, GetComponent gives null
                // here.
                return existing.GetComponent<FGOLHUDManager>();
            }
            var hud = Child(Camera.main.gameObject, "HUD", 0f, 0f, 3f);
            Add<Canvas>(hud);
            var bars = Child(hud, "Panel");
            // The score text is a child named "Value" under "Score", which is the path PrintHud
            // reads as "Score/Value".
            var score = Add<HUDScore>(Child(bars, "Score", 0f, 1f));
            Set(score, "m_scoreText", Label(score.gameObject, "Value", "0", false));
            var refill = Add<ParticleSystem>(Child(bars, "RefillParticles"));
            var cage = Child(hud, "CageMessage", 0f, -1f);
            Label(cage, "Text", "STR_HUD_CageMessage");
            // Set returns the FGOLHUDManager it fills. The child names used here ("Panel",
            // "HealthFill", "BoostFill", "TargetReticule") are the ones PrintHud finds by name.
            // Renaming one here makes its Find return null there.
            return Set(Add<FGOLHUDManager>(hud), "m_stringData", Frontend.StringData, "m_hudFader", HudFader(bars),
                "m_targetReticule", HudFader(Child(hud, "TargetReticule")), "m_cageMessageFader", HudFader(cage),
                "m_healthFill", HudFill(bars, "HealthFill"), "m_boostFill", HudFill(bars, "BoostFill"), "m_refillParticles", refill,
                "m_score", score, "m_exitExploreModeMessage", HudMessage(hud, "ExitExploreMessage"),
                "m_gameOverMessage", HudMessage(hud, "GameOverMessage"), "m_healthMessage", HudMessage(hud, "HealthMessage"),
                "m_missionMessage", HudMessage(hud, "MissionMessage"), "m_worldBoundsMessage", HudMessage(hud, "WorldBoundsMessage"));
        }

        /// <summary>
        /// HudManager runs first so the overlays can be parented under the HUD object. AddZones
        /// comes after the HUD pieces and reads the Gameplay component's player object.
        /// </summary>
        static partial void AddHud(GameObject gameplay)
        {
            // When AddMissions has already run, this returns the manager it built, with the
            // mission counter and timer already attached.
            var manager = HudManager(gameplay);
            AddOverlays(manager.gameObject);
            AddFeedbackText(gameplay);
            AddAmbience(gameplay);
            AddZones(gameplay);
            // Scenery the camera collider moves the view out of: a rock north of the fish, 40 m up (tag Environment).
            var rock = Child(gameplay, "Rock", 0f, 40f, 160f);
            rock.tag = "Environment";
            // The box is 16 m wide, 10 m tall and 6 m deep, centred on the rock's position.
            Add<BoxCollider>(rock).size = new Vector3(16f, 10f, 6f);
        }

        /// <summary>The "hud" command: the HUD's fills and score, each overlay's state and alpha, the camera's fog and zone.</summary>
        public static void PrintHud()
        {
            // The invariant culture keeps decimal points as "." in every line, whatever the
            // machine's locale.
            var f = System.Globalization.CultureInfo.InvariantCulture;
            // With no registered manager, the panel, message, overlay and reticule lines are all
            // skipped. The motion and fog lines still print.
            var manager = GameSingleton<FGOLHUDManager>.Instance;
            if (manager != null)
            {
                // "Panel" carries the CanvasGroup from HudFader(bars), so its alpha is the whole
                // bar group's fade.
                var panel = manager.transform.Find("Panel");
                HudLine(string.Format(f, "hud: panel alpha {0:F2} health {1:F2} boost {2:F2} score {3}", panel.GetComponent<CanvasGroup>().alpha,
                    panel.Find("HealthFill").GetComponent<Image>().fillAmount, panel.Find("BoostFill").GetComponent<Image>().fillAmount,
                    panel.Find("Score/Value").GetComponent<Text>().text));
                // Inactive messages are included (true), but only those whose fader alpha is above
                // zero are printed, so fully hidden messages stay silent.
                foreach (HUDMessage message in manager.GetComponentsInChildren<HUDMessage>(true).Where(m => m.GetComponent<CanvasGroup>().alpha > 0f))
                {
                    HudLine(string.Format(f, "message: {0} alpha {1:F2} \"{2}\" \"{3}\"", message.name, message.GetComponent<CanvasGroup>().alpha,
                        message.transform.Find("Header").GetComponent<Text>().text, message.transform.Find("Text").GetComponent<Text>().text));
                }
                foreach (HUDItem item in manager.GetComponentsInChildren<HUDItem>(true))
                {
                    // The first Text anywhere under the item, inactive ones included.
                    // StarvingIndicator, GameOverHUD and TotalScore get one in AddOverlays; the
                    // bars, vignette and plain overlays have none.
                    var text = item.GetComponentsInChildren<Text>(true).FirstOrDefault();
                    // The Image is looked up only when there is no Text. A text overlay therefore
                    // prints its text's alpha and no fill, while an image overlay prints its image
                    // alpha and fillAmount.
                    var image = text == null ? item.GetComponent<Image>() : null;
                    // HudOverlay adds an Image to every overlay it builds, so for those items
                    // image is set whenever text is null.
                    HudLine(string.Format(f, "overlay: {0} {1} alpha {2:F2}{3}{4}", item.name, item.OverlayStatePublic,
                        image != null ? image.color.a : text.color.a, image != null ? string.Format(f, " fill {0:F2}", image.fillAmount) : "",
                        text != null ? " \"" + text.text + "\"" : ""));
                }
            }
            var motion = Object.FindObjectOfType<MotionOverlay>();
            if (motion != null)
            {
                // DeltaAngle turns the 0–360 local Euler angles into signed offsets: a local yaw
                // of 350 prints as -10.00.
                HudLine(string.Format(f, "motion overlay: left {0:F2} right {1:F2} up {2:F2} down {3:F2}; first-person camera {4}",
                    motion.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Left), motion.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Right),
                    motion.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Up), motion.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Down),
                    Camera.main.GetComponent<CameraFirstPerson>() != null ? string.Format(f, "on, looking yaw {0:F2} pitch {1:F2} against the rig",
                    Mathf.DeltaAngle(0f, Camera.main.transform.localEulerAngles.y), Mathf.DeltaAngle(0f, Camera.main.transform.localEulerAngles.x)) : "off"));
            }
            var reticule = Object.FindObjectOfType<CameraTargetReticule>();
            // The manager is required too, because the HUD side of this line reads the manager's
            // "TargetReticule" child.
            if (reticule != null && manager != null)
            {
                // The reticule's local z is printed as its distance ahead of its parent.
                HudLine(string.Format(f, "reticule: HUD alpha {0:F2}; camera reticule sprite alpha {1:F2}, {2:F0} m ahead", manager.transform.Find("TargetReticule").GetComponent<CanvasGroup>().alpha,
                    reticule.GetComponent<SpriteRenderer>().color.a, reticule.transform.localPosition.z));
            }
            var camera = Camera.main;
            // Camera.main can be null when no camera is tagged MainCamera. The guard keeps the fog
            // lookup from throwing.
            var fog = camera != null ? camera.GetComponent<CameraFog>() : null;
            var detector = Object.FindObjectOfType<ZoneDetector>();
            if (fog != null && detector != null)
            {
                // The caustic blend factor is read from a static on CausticManager, not from the
                // zone. "none" prints when the detector is in no zone.
                HudLine(string.Format(f, "fog: colour ({0:F2}, {1:F2}, {2:F2}) density {3:F3} planes {4:F1}-{5:F1}; far clip {6:F0}; caustics {7:F2}; zone {8}",
                    fog.Color.r, fog.Color.g, fog.Color.b, fog.Density, fog.StartDistance, fog.EndDistance, camera.farClipPlane,
                    HSVR.CausticManager.CausticBlendFactor, detector.CurrentZone != null ? detector.CurrentZone.Name : "none"));
            }
        }

        /// <summary>The "call Example.MainLevel.PrintFeedback" command: the pooled level-up text, shown (alpha, offset from the shark,
        /// its yaw and the camera's) or back in its pool.</summary>
        public static void PrintFeedback()
        {
            // FindObjectOfType skips inactive objects. While the pooled text is back in its pool,
            // the lookup gives null and the reference cached on an earlier call is kept, so the
            // inactive branch below can still name it.
            s_feedback = Object.FindObjectOfType<FeedbackTextItem>() ?? s_feedback;
            // Nothing prints until a feedback item has been seen at least once and the shark is
            // valid.
            if (s_feedback != null && s_shark.IsValid)
            {
                var text = s_feedback.GetComponent<Text>();
                // The offset is the text's position minus the shark's. The last angle is between
                // the text's forward and the camera's forward, so it reads 0 when the billboard
                // faces exactly along the view.
                HudLine(s_feedback.gameObject.activeSelf ? Format("feedback: {0} \"{1}\" alpha {2:F2} at the shark + {3}{4}; yaw {5:F0}, camera yaw {6:F0}, {7:F0} deg to the camera's view",
                    s_feedback.name, text.text, text.color.a, s_feedback.transform.position - s_shark.Data.transform.position,
                    s_feedback.GetComponent<LockHUDToShark>().enabled ? " (following)" : "", s_feedback.transform.eulerAngles.y,
                    Camera.main.transform.eulerAngles.y, Vector3.Angle(s_feedback.transform.forward, Camera.main.transform.forward))
                    : "feedback: " + s_feedback.name + " inactive, back in its pool");
            }
        }

        /// <summary>
        /// Cache of the last feedback item found, kept across calls so PrintFeedback can report it
        /// while it is inactive.
        /// </summary>
        static FeedbackTextItem s_feedback;

        static void HudLine(string line)
        {
            // Output goes to standard output, one line per call.
            System.Console.WriteLine(line);
        }

        /// <summary>A linear 0 to 1 curve (the fades' and overlays' curves).</summary>
        static AnimationCurve HudCurve()
        {
            // Both keys have in and out tangents of 1, which is the slope of the straight line
            // between them. The curve is therefore linear: 0.25 in gives 0.25 out.
            return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        }

        // The overlays under HUD/Overlays, activated and updated by the HUDItemManager.
        static void AddOverlays(GameObject hud)
        {
            // Every overlay below is a child of this container, which also receives the
            // HUDItemManager last.
            var overlays = Child(hud, "Overlays");
            // The glow is built before the bar because the bar's m_barGlow field needs the
            // finished glow.
            var healthGlow = HudOverlay<HealthBarGlow>(overlays, "HealthBarGlow", "m_opacityCurve", HudCurve(), "m_radialFill", true, "m_maxFill", 1f);
            var health = HudOverlay<HealthBar>(overlays, "HealthBar", "m_fillSprite", true, "m_maxFill", 1f, "m_glowUpperLimit", 0.3f, "m_barGlow", healthGlow);
            var progressGlow = HudOverlay<ProgressBarGlow>(overlays, "ProgressBarGlow", "m_opacityCurve", HudCurve(), "m_radialFill", true, "m_maxFill", 1f);
            // The progress bar owns a particle system in a sibling "LevelUpParticles" object.
            var progress = HudOverlay<ProgressBar>(overlays, "ProgressBar", "m_fillSprite", true, "m_maxFill", 1f, "m_barGlow", progressGlow,
                "m_particleSystem", Add<ParticleSystem>(Child(overlays, "LevelUpParticles")));
            var vignette = HudOverlay<VignetteOverlay>(overlays, "VignetteOverlay", "m_opacityCurve", HudCurve());
            // m_feedbackInfo holds one StarvingIndicator.FeedbackInfo, made by name through New.
            // Its HUDFeedbackItem uses the "STR_HUD_Starving" text, a health bound of 0.3 and a 2
            // s overlay.
            var starving = HudOverlay<StarvingIndicator>(overlays, "StarvingIndicator", "m_feedbackInfo", new object[]
            {
                New(typeof(StarvingIndicator), "FeedbackInfo", "m_feedbackItem", Set(new HUDFeedbackItem(), "m_feedbackTextID", "STR_HUD_Starving",
                    "m_extraFeedbackText", "", "m_healthBound", 0.3f, "m_overlayDuration", 2f)),
            });
            var text = Add<Text>(starving.gameObject);
            Add<LocaliseText>(starving.gameObject);
            // This replaces the Image that HudOverlay assigned with null and gives the indicator
            // this Text as its only overlay text.
            Set(starving, "m_overlayImage", null, "m_overlayText", new[] { text });
            var gameOver = HudOverlay<GameOverHUD>(overlays, "GameOverHUD");
            // The game-over text sits in a child named "Text", unlike the starving and score
            // texts, which are added to the overlay's own object.
            Set(gameOver, "m_overlayText", new[] { Label(gameOver.gameObject, "Text", "STR_HUD_GameOver") });
            // The score counts up over 1 s and is offset 1 unit up.
            var score = HudOverlay<TotalScoreController>(overlays, "TotalScore", "m_countUpDuration", 1f, "m_overlayOffset", new Vector3(0f, 1f, 0f));
            Set(score, "m_overlayImage", null, "m_overlayText", new[] { Add<Text>(score.gameObject) });
            // The manager gets three groups: general items (two of them built inline here), health
            // items with an upper limit of 0.5, and the progress bar as the only experience item.
            Set(Add<HUDItemManager>(overlays), "m_items", new HUDItem[] { starving, HudOverlay<SharkDamageOverlay>(overlays, "DamageOverlay"), gameOver, score,
                HudOverlay<TriggerOnWithHUD>(overlays, "TriggerOnWithHUD") },
                "m_healthItems", new HUDItem[] { health, vignette }, "m_healthUpperLimit", 0.5f, "m_experienceItems", new HUDItem[] { progress });
        }

        // An overlay with an image that fades in over 0.5 s, stays 2 s and fades out.
        static T HudOverlay<T>(GameObject parent, string name, params object[] fields) where T : HUDItem
        {
            var go = Child(parent, name);
            // Set is applied twice: first the shared defaults, then the caller's fields. A field
            // passed by the caller is set after the default with the same name.
            return Set(Set(Add<T>(go), "m_overlayImage", Add<Image>(go), "m_maxOpacity", 1f, "m_overlayDuration", 2f, "m_fadeOnInactivity", true,
                "m_fadeInDuration", 0.5f, "m_fadeInCurve", HudCurve(), "m_fadeOutDuration", 0.5f, "m_fadeOutCurve", HudCurve()), fields);
        }

        // The pooled level-up text that follows the shark and faces the camera.
        static void AddFeedbackText(GameObject gameplay)
        {
            // The prefab is built by the lambda handed to Engine.Asset, not placed in the scene
            // directly. The manager below spawns from it.
            var prefab = Engine.Asset(() =>
            {
                var go = new GameObject("LevelUpText");
                var text = Add<Text>(go);
                Add<LocaliseText>(go);
                // Timings in seconds: appears at 0.2, fades in over 0.5, detaches at 1, starts
                // fading out at 2.3 and is fully faded at 2.8, inside the 3 s lifetime.
                Set(Add<FeedbackTextItem>(go), "m_textAsset", text, "m_lifetime", 3f, "m_detachDelay", 1f, "m_appearDelay", 0.2f, "m_fadeOutDelay", 2.3f,
                    "m_fadeInDuration", 0.5f, "m_fadeInCurve", HudCurve(), "m_fadeOutDuration", 0.5f, "m_fadeOutCurve", HudCurve());
                // LockHUDToShark keeps the text 1.5 up from the shark. PrintFeedback reports
                // whether this component is enabled as "(following)".
                Set(Add<LockHUDToShark>(go), "m_offset", new Vector3(0f, 1.5f, 0f));
                Add<CameraFacingBillboard>(go);
                return go;
            });
            // One pooled feedback object, of type LevelUp.
            Set(Add<FeedbackTextManager>(Child(gameplay, "FeedbackText")), "m_feedbackObjects", new[]
            {
                New(typeof(FeedbackTextManager), "FeedbackObject", "m_prefab", prefab, "m_type", FeedbackTextManager.FeedbackType.LevelUp),
            });
        }

        // The depth sound bed: four depth loops between y 0 and -100, one location loop.
        static void AddAmbience(GameObject gameplay)
        {
            // Four clips named "Depth0" to "Depth3", each 30 s long.
            var depth = new AudioClip[4];
            for (int i = 0; i < depth.Length; i++)
            {
                depth[i] = Clip("Depth" + i, 30f);
            }
            // One music source and two SFX sources. Depth is bounded by y 0 at the top and y -100
            // at the bottom.
            Set(Add<AmbientSystem>(Child(gameplay, "AmbientSystem")), "m_numberOfMusicSources", 1, "m_numberOfSFXSources", 2,
                "m_maxDepthHeight", 0f, "m_minDepthHeight", -100f, "m_sfxCues", new[]
                {
                    New(typeof(AmbientSystem), "SFXCue", "name", "Depth", "m_clips", depth, "m_event", AmbientSystem.SFXEvent.Depth, "m_volume", 1f, "m_fadeOutDuration", 1f),
                    New(typeof(AmbientSystem), "SFXCue", "name", "Location", "m_clips", new[] { Clip("Caverns", 30f) }, "m_event", AmbientSystem.SFXEvent.Location, "m_volume", 1f, "m_fadeOutDuration", 1f),
                });
        }

        // The global zone and two named zones (trigger spheres), and the detector that rides on the player rig.
        static void AddZones(GameObject gameplay)
        {
            // Arguments in order: name, centre, radius, global flag, fog colour, density, fog
            // start/end planes, caustic blend, far clip. Ocean is the only global zone.
            HudZone(gameplay, "Ocean", Vector3.zero, 500f, true, new Color(0.1f, 0.3f, 0.4f), 0.02f, new Vector2(5f, 80f), 0.5f, -1f);
            // The kelp sphere is centred at z 60 with radius 20, so it covers z 40 to 80 along the
            // start line.
            HudZone(gameplay, "KelpForest", new Vector3(0f, 0f, 60f), 20f, false, new Color(0.1f, 0.4f, 0.2f), 0.05f, new Vector2(2f, 40f), 0.8f, 80f);
            // The abyss is centred at y -80 with radius 30, so it covers y -110 to -50. Its
            // caustic blend is 0.
            HudZone(gameplay, "Abyss", new Vector3(0f, -80f, 0f), 30f, false, new Color(0f, 0.05f, 0.1f), 0.1f, new Vector2(1f, 25f), 0f, 60f);
            // The caustic manager is given two blank textures for its two maps.
            Set(Add<HSVR.CausticManager>(Child(gameplay, "Caustics")), "CausticMap", new Texture2D(), "CausticMap2", new Texture2D());
            // The player object is read from Gameplay's private m_playerObject field by
            // reflection. It must already be set, and must have a "Rig" child, for the next line
            // to work.
            var player = (GameObject)typeof(Gameplay).GetField("m_playerObject", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(gameplay.GetComponent<Gameplay>());
            // Parenting under the rig makes the detector move with the player.
            var detector = Child(player.transform.Find("Rig").gameObject, "ZoneDetector");
            var sphere = Add<SphereCollider>(detector);
            sphere.radius = 0.5f;
            sphere.isTrigger = true;
            // Unity raises trigger events only when one of the two colliders has a Rigidbody. The
            // zones have none, so the detector carries a kinematic one.
            Add<Rigidbody>(detector).isKinematic = true;
            // Fog colour, ambient colour, density, planes, caustics and far clip each blend over 2
            // s when the zone changes.
            Set(Add<ZoneDetector>(detector), "m_fogColourBlendTime", 2f, "m_ambientColourBlendTime", 2f, "m_fogDensityBlendTime", 2f,
                "m_fogPlaneBlendTime", 2f, "m_causticBlendTime", 2f, "m_farClipBlendTime", 2f);
        }

        static Zone HudZone(GameObject gameplay, string name, Vector3 position, float radius, bool global, Color fog, float density, Vector2 planes, float caustics, float farClip)
        {
            var go = Child(gameplay, name, position.x, position.y, position.z);
            var sphere = Add<SphereCollider>(go);
            sphere.radius = radius;
            sphere.isTrigger = true;
            var gradient = new Gradient();
            // The gradient runs from the fog colour to half its brightness. For the ocean, (0.1,
            // 0.3, 0.4) runs to (0.05, 0.15, 0.2).
            gradient.colorKeys = new[] { new GradientColorKey(fog, 0f), new GradientColorKey(Color.Lerp(Color.black, fog, 0.5f), 1f) };
            // The ambient colours are the fog colour at full, 80 % and 50 % brightness. The
            // sea-bed level of -100 matches the ambient system's lowest depth.
            return Set(Add<Zone>(go), "m_name", name, "m_globalZone", global, "m_fogColour", fog, "m_fogGradient", gradient, "m_seaBedLevel", -100f,
                "m_ambientColours", new Zone.AmbientColours(fog, Color.Lerp(Color.black, fog, 0.8f), Color.Lerp(Color.black, fog, 0.5f)), "m_fogDensity", density, "m_fogPlanes", planes,
                "m_causticBlendFactor", caustics, "m_farClipPlane", farClip);
        }

        static CanvasGroupFader HudFader(GameObject go)
        {
            // The CanvasGroup sits on the same object as the fader. Its alpha is what PrintHud and
            // PrintMissions read.
            return Set(Add<CanvasGroupFader>(go), "m_canvasGroup", Add<CanvasGroup>(go));
        }

        static Image HudFill(GameObject parent, string name)
        {
            var image = Add<Image>(Child(parent, name));
            // Fills start full, so PrintHud shows 1.00 for health and boost until gameplay changes
            // them.
            image.fillAmount = 1f;
            return image;
        }

        // A HUD message: header and message texts (localised) in a fading group.
        static HUDMessage HudMessage(GameObject hud, string name)
        {
            var go = Child(hud, name);
            // The header sits 0.5 up. Both labels are made with true, and the code below reads a
            // LocaliseText from each of them.
            var header = Label(go, "Header", "", true, 0f, 0.5f);
            var text = Label(go, "Text", "", true);
            return Set(Add<HUDMessage>(go), "m_messageText", text, "m_messageHeaderText", header,
                "m_message", text.GetComponent<LocaliseText>(), "m_messageHeader", header.GetComponent<LocaliseText>(), "m_fader", HudFader(go));
        }
    }
}
