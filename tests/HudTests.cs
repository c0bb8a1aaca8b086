/*
 * Checks the in-game HUD and the systems around it: overlays, messages, feedback text, music, the
 * pooled SFX, fog zones, the motion overlay and the first-person camera. Most tests start an
 * Arcade game through StartArcade, which plays the same command lines a player script would, and
 * return the spawned shark. Tests then damage the shark through PlayerHealth.Subtract or send
 * MessageSystem messages, step frames, and read CanvasGroup alphas, image fills and HUDItem
 * overlay states found below the FGOLHUDManager. The SFX pool tests skip the game: after
 * TestGame.Reset they build a bare SFXSystem, use Set to give it two sources and Clip to make
 * timed clips, then call Play directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Build;

public class HudTests
{
    /// <summary>Starts an Arcade game as the player does (example/scripts/play-start.txt).</summary>
    static Shark StartArcade(System.Action atBoot = null)
    {
        TestGame.Start();
        if (atBoot != null)
        {
            atBoot();
        }
        foreach (string line in new[] { "frames 700", "key Space", "frames 400", "look ArcadeButton", "frames 60", "click", "frames 120", "look PlayButton", "frames 60", "click", "head 0 0" })
        {
            Example.Program.Command(line);
        }
        // The game counts as started only once the state is InGame and a shark exists, within 600
        // frames.
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.InGame && Object.FindObjectOfType<Shark>() != null, 600));
        return Object.FindObjectOfType<Shark>();
    }

    static Transform Hud(string path)
    {
        // Transform.Find also reaches inactive children of the HUD, and returns null for a missing
        // path.
        return GameSingleton<FGOLHUDManager>.Instance.transform.Find(path);
    }

    static float Alpha(string path)
    {
        return Hud(path).GetComponent<CanvasGroup>().alpha;
    }

    static HUDItem Overlay(string name)
    {
        return Hud("Overlays/" + name).GetComponent<HUDItem>();
    }

    static bool Playing(string clip)
    {
        // Matches any playing source in the scene by clip name; sources with no clip are skipped.
        return Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
    }

    [Fact]
    public void TheHudShowsInAGameFollowsHealthAndShowsGameOverOnDeath()
    {
        Shark shark = StartArcade();
        Assert.True(TestGame.RunUntil(() => Alpha("Panel") == 1f, 120));
        PlayerHealth health = PlayerHealth.Get(shark);
        // Subtracting Value - 0.4 × Max leaves exactly 40% of Max. For example, Max 100 and Value
        // 100 give a subtraction of 60, leaving 40.
        health.Subtract(health.Data.Value - 0.4f * health.Data.Max);
        Engine.Step();
        // After a single frame the bar's fill equals the health fraction to 3 decimals.
        Assert.Equal(health.Data.Fraction, Hud("Panel/HealthFill").GetComponent<Image>().fillAmount, 3);

        health.Subtract(health.Data.Max);
        Engine.Run(90);
        Assert.Equal(0f, Alpha("Panel"));
        Assert.Equal(1f, Alpha("GameOverMessage"));
        Assert.Equal("Game over", Hud("GameOverMessage/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void TheGameEndingHidesTheHudAndTheReticuleAtOnce()
    {
        StartArcade();
        SpriteRenderer reticule = Object.FindObjectOfType<CameraTargetReticule>().GetComponent<SpriteRenderer>();
        Assert.True(TestGame.RunUntil(() => Alpha("Panel") == 1f, 120));
        Assert.Equal(70f, reticule.color.a);
        // As RuleTimeLimit ends it: the screen fades out, then EndGame hides the HUD without a fade.
        GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.EndGame, false);
        // The first frame with the panel below 1 already shows 0, so the hide is immediate and has
        // no partial fade.
        Assert.True(TestGame.RunUntil(() => Alpha("Panel") < 1f, 120));
        Assert.Equal(0f, Alpha("Panel"));
        Assert.Equal(0f, Alpha("TargetReticule"));
        Assert.Equal(0f, reticule.color.a);
    }

    [Fact]
    public void TogglingDemoModeInAGameReturnsToTheFrontEndWithNoHudError()
    {
        StartArcade();
        var errors = new System.Collections.Generic.List<string>();
        // Only LogType.Exception entries are kept; errors and warnings are ignored.
        Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text + trace); };
        Application.logMessageReceived += log;
        try
        {
            // The debug menu's first option, as in FrontendTests.
            foreach (KeyCode key in new[] { KeyCode.F1, KeyCode.Return, KeyCode.F2 })
            {
                TestGame.Press(key);
                Engine.Step();
            }
            Engine.Run(150);
        }
        finally
        {
            // Removed in finally so the handler does not collect from later tests.
            Application.logMessageReceived -= log;
        }
        Assert.Equal(MainGame.GameState.Frontend, TestGame.State);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheStarvingIndicatorFadesInBelowItsHealthBound()
    {
        Shark shark = StartArcade();
        PlayerHealth health = PlayerHealth.Get(shark);
        Engine.Run(5);
        HUDItem indicator = Overlay("StarvingIndicator");
        // From full health this leaves 35%, still above the bound. The next 6% leaves 29%, below
        // it.
        health.Subtract(0.65f * health.Data.Max);
        Engine.Run(5);
        Assert.Equal(HUDItem.OverlayState.inactive, indicator.OverlayStatePublic);
        health.Subtract(0.06f * health.Data.Max);
        Engine.Run(5);
        Text text = indicator.GetComponent<Text>();
        Assert.Equal(HUDItem.OverlayState.fadeIn, indicator.OverlayStatePublic);
        // A mid-range alpha five frames later means the overlay is part-way through its fade-in.
        Assert.InRange(text.color.a, 0.1f, 0.9f);
        // Its text is set while the overlay was still hidden.
        Assert.Equal("You are starving!", text.text);
        Assert.True(TestGame.RunUntil(() => indicator.OverlayStatePublic == HUDItem.OverlayState.active, 60));
        Assert.Equal(1f, text.color.a);
    }

    [Fact]
    public void SwimmingIntoSceneryFadesOutAndMovesTheViewPastIt()
    {
        Shark shark = StartArcade();
        // Up to y 38, then north into the rock (y 35 to 45, z 157 to 163).
        Example.Program.Command("head 0 -60");
        Engine.Run(320);
        Example.Program.Command("head 0 0");
        Transform rig = Object.FindObjectOfType<CameraFollow>().transform;
        // Up to 1200 frames for the swim to reach the rock and start the fade. At that point the
        // view is still in front of the rock, at z 150 to 158.
        Assert.True(TestGame.RunUntil(() => FadeManager.Instance.GetFadeState() == FadeManager.FadeState.FadeOut, 1200));
        Assert.InRange(rig.position.z, 150f, 158f);
        // The view moves only once the screen is fully dark.
        Assert.True(TestGame.RunUntil(() => rig.position.z > 160f, 60));
        Assert.Equal(1f, FadeManager.Instance.GetFadeAlpha());
        Assert.True(TestGame.RunUntil(() => FadeManager.Instance.GetFadeState() == FadeManager.FadeState.FadeIn, 60));
        // Once the screen fades back in, both the view and the shark are beyond the rock's far
        // face at z 163.
        Assert.InRange(rig.position.z, 163f, 170f);
        Assert.InRange(shark.transform.position.z, 163f, 170f);
    }

    [Fact]
    public void AHudMessageFadesInHoldsThenFadesOut()
    {
        TestGame.Start();
        // No game is started here; only the HUD manager has to exist.
        Assert.True(TestGame.RunUntil(() => Object.FindObjectOfType<FGOLHUDManager>() != null));
        Engine.Run(10);
        // ExitExplorationMode: fade in 0.25 s, 3 s on screen, fade out 0.5 s (Frontend.StringData).
        GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.ExitExplorationMode);
        // 8 frames are about 0.13 s, roughly half of the 0.25 s fade-in.
        Engine.Run(8);
        Assert.InRange(Alpha("ExitExploreMessage"), 0.4f, 0.7f);
        // 178 frames are about 2.97 s after the show; 198 frames are about 3.3 s.
        Engine.Run(170);
        Assert.Equal(1f, Alpha("ExitExploreMessage"));
        Engine.Run(20);
        Assert.InRange(Alpha("ExitExploreMessage"), 0.2f, 0.8f);
        Engine.Run(30);
        // 228 frames are 3.8 s, past the end of every phase.
        Assert.Equal(0f, Alpha("ExitExploreMessage"));
    }

    [Fact]
    public void HidingAHudMessageFadesItOutAndTheHuntKeysMessageHidesToo()
    {
        StartArcade();
        FGOLHUDManager hud = GameSingleton<FGOLHUDManager>.Instance;
        hud.ShowMessage(HUDMessageData.Types.ExitExplorationMode);
        Engine.Run(20);
        // HideMessage fades: 40 frames (0.67 s) cover the 0.5 s fade-out.
        hud.HideMessage(HUDMessageData.Types.ExitExplorationMode);
        Engine.Run(40);
        Assert.Equal(0f, Alpha("ExitExploreMessage"));

        hud.ShowMessage(HUDMessageData.Types.MissionHuntNeedKeys);
        Engine.Run(20);
        Assert.Equal(1f, Alpha("MissionMessage"));
        hud.ForceHideMessage(HUDMessageData.Types.MissionHuntNeedKeys);
        // ForceHideMessage reaches alpha 0 at once, with no frame stepped.
        Assert.Equal(0f, Alpha("MissionMessage"));
    }

    [Fact]
    public void TheOverlaysActivateInAGameAndFollowHealthDamageAndDeath()
    {
        Shark shark = StartArcade();
        PlayerHealth health = PlayerHealth.Get(shark);
        Engine.Run(5);
        health.Subtract(0.3f * health.Data.Max);
        Engine.Run(2);
        // At 70% health the overlay bar matches the fraction after two frames.
        Assert.Equal(health.Data.Fraction, Overlay("HealthBar").GetComponent<Image>().fillAmount, 3);

        MessageSystem.Send(Message.ID.DisplayDamage);
        Assert.True(TestGame.RunUntil(() => Overlay("DamageOverlay").OverlayStatePublic == HUDItem.OverlayState.active, 60));

        health.Subtract(health.Data.Max);
        Engine.Run(100);
        // On death the health bar goes inactive and the game-over overlay fades in to full alpha.
        Assert.Equal(HUDItem.OverlayState.inactive, Overlay("HealthBar").OverlayStatePublic);
        Assert.True(TestGame.RunUntil(() => Overlay("GameOverHUD").OverlayStatePublic == HUDItem.OverlayState.active, 60));
        Assert.Equal(1f, Overlay("GameOverHUD").GetComponentInChildren<Text>().color.a);
    }

    [Fact]
    public void AnOverlayFadesInStaysItsDurationFadesOutAndRests()
    {
        StartArcade();
        Engine.Run(5);
        HUDItem overlay = Overlay("DamageOverlay");
        Image image = overlay.GetComponent<Image>();
        // Fade in 0.5 s, 2 s on screen, fade out 0.5 s (HudOverlay).
        MessageSystem.Send(Message.ID.DisplayDamage);
        // 5 frames are in the fade-in, 45 frames (0.75 s) are in the hold, 165 frames (2.75 s) are
        // past the 2.5 s mark into the fade-out, and 205 frames (3.42 s) are past its end.
        Engine.Run(5);
        Assert.Equal(HUDItem.OverlayState.fadeIn, overlay.OverlayStatePublic);
        Assert.InRange(image.color.a, 0.2f, 0.8f);
        Engine.Run(40);
        Assert.Equal(HUDItem.OverlayState.active, overlay.OverlayStatePublic);
        Assert.Equal(1f, image.color.a);
        Engine.Run(120);
        Assert.Equal(HUDItem.OverlayState.fadeOut, overlay.OverlayStatePublic);
        Engine.Run(40);
        Assert.Equal(HUDItem.OverlayState.inactive, overlay.OverlayStatePublic);
        Assert.Equal(0f, image.color.a);
        // At rest the overlay's object is deactivated as well as transparent.
        Assert.False(overlay.gameObject.activeSelf);
    }

    [Fact]
    public void DamageWhileAnOverlayFadesOutBringsItBack()
    {
        StartArcade();
        Engine.Run(5);
        HUDItem overlay = Overlay("DamageOverlay");
        MessageSystem.Send(Message.ID.DisplayDamage);
        Assert.True(TestGame.RunUntil(() => overlay.OverlayStatePublic == HUDItem.OverlayState.fadeOut, 200));
        Engine.Run(10);
        // A second damage during the fade-out takes the overlay back to active at full alpha, not
        // through a new fade from zero.
        MessageSystem.Send(Message.ID.DisplayDamage);
        Assert.True(TestGame.RunUntil(() => overlay.OverlayStatePublic == HUDItem.OverlayState.active, 60));
        Assert.Equal(1f, overlay.GetComponent<Image>().color.a);
    }

    [Fact]
    public void GainingExperienceBringsTheHiddenProgressBarBack()
    {
        // A fresh save, so the Bull shark plays for experience.
        SaveData.Instance.Reset();
        Shark shark = StartArcade();
        Engine.Run(5);
        HUDItem bar = Overlay("ProgressBar");
        // The progress bar starts hidden and only shows once experience arrives.
        Assert.Equal(HUDItem.OverlayState.inactive, bar.OverlayStatePublic);
        // The payload carries the shark's position and an amount of 5.
        MessageSystem.Send(Message.ID.CollectExperience, new Message.Payload.CollectValue(shark.transform.position, 5));
        Assert.True(TestGame.RunUntil(() => bar.OverlayStatePublic == HUDItem.OverlayState.active, 60));
    }

    [Fact]
    public void DestroyedDamageOverlaysNoLongerAnswerDamage()
    {
        StartArcade();
        Engine.Run(5);
        HUDItem overlay = Overlay("DamageOverlay"), glow = Overlay("HealthBarGlow");
        Object.Destroy(overlay.gameObject);
        Object.Destroy(glow.gameObject);
        // Unity completes Destroy at the end of the frame, so one step is needed before the
        // message is sent.
        Engine.Step();
        MessageSystem.Send(Message.ID.DisplayDamage);
        // The destroyed objects' C# references remain readable, so their last state shows they did
        // not react.
        Assert.Equal(HUDItem.OverlayState.inactive, overlay.OverlayStatePublic);
        Assert.Equal(HUDItem.OverlayState.inactive, glow.OverlayStatePublic);
    }

    [Fact]
    public void ALevelUpShowsThePooledTextOverTheSharkThenReturnsIt()
    {
        Shark shark = StartArcade();
        MessageSystem.Send(Message.ID.TriggerLevelUpFanfare);
        // Single fails unless exactly one active feedback text exists.
        FeedbackTextItem item = Object.FindObjectsOfType<FeedbackTextItem>().Single();
        Engine.Run(60);
        Text text = item.GetComponent<Text>();
        Assert.Equal("Level up!", text.text);
        Assert.Equal(1f, text.color.a);
        // The text sits about 1.5 units from the shark, within ±0.1.
        Assert.InRange(Vector3.Distance(item.transform.position, shark.transform.position), 1.4f, 1.6f);
        Example.Program.Command("head 40 0");
        Engine.Step();
        // After the head turns 40, one frame is enough for the text to face along the camera's
        // forward, within 1°.
        Assert.InRange(Vector3.Angle(item.transform.forward, Camera.main.transform.forward), 0f, 1f);
        // From 2.5 s it fades out over 0.5 s, then goes back to its pool at 3 s.
        float alpha = 1f;
        // At most 130 frames (about 2.2 s, reaching just past 3 s from the fanfare). Each frame's
        // alpha must not rise above the previous one.
        for (int i = 0; i < 130 && item.gameObject.activeSelf; i++)
        {
            Assert.InRange(text.color.a, 0f, alpha);
            alpha = text.color.a;
            Engine.Step();
        }
        Assert.InRange(alpha, 0f, 0.1f);
        Assert.False(item.gameObject.activeSelf);

        MessageSystem.Send(Message.ID.TriggerLevelUpFanfare);
        // Assert.Same proves the second fanfare reuses the pooled item rather than creating
        // another.
        Assert.Same(item, Object.FindObjectsOfType<FeedbackTextItem>().Single());
    }

    [Fact]
    public void MusicFollowsTheStateWithItsStingsAndSfxCuesPlayFromThePool()
    {
        Shark shark = StartArcade();
        AudioSource music = Object.FindObjectOfType<MusicManager>().GetComponent<AudioSource>();
        Assert.Equal("GameReadySting", music.oneShotClip.name);
        Assert.True(TestGame.RunUntil(() => Playing("InGameMusic"), 200));
        Assert.False(Playing("FrontEndMusic"));

        SFXSystem.Send(SFXSystem.AudioCue.LevelUp);
        Assert.Contains(Object.FindObjectOfType<SFXSystem>().GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "LevelUp");

        // Death cuts the track and the sfx; the game-over sting (a one-shot of 3 s) plays on; then the results track.
        PlayerHealth.Get(shark).Subtract(1000f);
        Engine.Run(70);
        Assert.False(Playing("LevelUp"));
        Assert.Equal("GameOverSting", music.oneShotClip.name);
        Assert.Equal(0f, music.time);
        Engine.Run(150);
        // 70 frames plus 150 frames are about 3.7 s, past the 3 s sting, so the music source has
        // stopped.
        Assert.False(music.isPlaying);
        Assert.True(TestGame.RunUntil(() => Playing("ResultMusic"), 600));
    }

    [Fact]
    public void ABusyPoolReplacesOnlyALowerPrioritySound()
    {
        TestGame.Reset();
        var go = new GameObject("SFX");
        // A pool of two sources makes the replacement rule visible.
        Set(go.AddComponent<SFXSystem>(), "m_numberAudioSources", 2);
        Engine.Step();
        var sfx = go.GetComponent<SFXSystem>();
        AudioClip low = Clip("Low", 5f), medium = Clip("Medium", 5f), high = Clip("High", 5f), other = Clip("Other", 5f);
        sfx.Play(low, 0f, 1f, SFXSystem.Priority.Low);
        sfx.Play(medium, 0f, 1f, SFXSystem.Priority.Medium);
        sfx.Play(other, 0f, 1f, SFXSystem.Priority.Low);
        // The second Low sound finds no source with a lower priority than its own and is dropped,
        // so equal priority never replaces.
        Assert.Equal(new[] { "Low", "Medium" }, go.GetComponents<AudioSource>().Select(a => a.clip.name));
        sfx.Play(high, 0f, 1f, SFXSystem.Priority.High);
        sfx.Play(other, 0f, 1f, SFXSystem.Priority.High);
        // High replaces the Low sound. The second High then replaces Medium, which is now the
        // lowest, leaving High and Other.
        Assert.Equal(new[] { "High", "Other" }, go.GetComponents<AudioSource>().Select(a => a.clip.name));
    }

    [Fact]
    public void TwoTimedSoundsEachLoopUntilTheirOwnDuration()
    {
        TestGame.Reset();
        var go = new GameObject("SFX");
        Set(go.AddComponent<SFXSystem>(), "m_numberAudioSources", 2);
        Engine.Step();
        var sfx = go.GetComponent<SFXSystem>();
        // The 0.5 s clips loop until their given durations of 2 s and 1 s.
        sfx.Play(Clip("First", 0.5f), 0f, 1f, SFXSystem.Priority.Low, 2f);
        sfx.Play(Clip("Second", 0.5f), 0f, 1f, SFXSystem.Priority.Low, 1f);
        Engine.Run(90);
        // At 90 frames (1.5 s) only the 2 s sound still plays; at 150 frames (2.5 s) neither does.
        Assert.Equal(new[] { true, false }, go.GetComponents<AudioSource>().Select(a => a.isPlaying));
        Engine.Run(60);
        Assert.All(go.GetComponents<AudioSource>(), a => Assert.False(a.isPlaying));
    }

    [Fact]
    public void EnteringAZoneBlendsTheFogToItAndLeavingReturnsToTheGlobalZone()
    {
        StartArcade();
        var locations = new System.Collections.Generic.List<string>();
        Message.Action receiver = (id, payload) => locations.Add(((Message.Payload.EnterLocation)payload).Location);
        MessageSystem.Receive(Message.ID.EnterLocation, receiver);
        CameraFog fog = Camera.main.GetComponent<CameraFog>();
        ZoneDetector detector = Object.FindObjectOfType<ZoneDetector>();
        Assert.True(TestGame.RunUntil(() => detector.CurrentZone.Name == "KelpForest", 900));
        Engine.Run(30);
        // 30 frames into the zone the density is still between its start and target values, so the
        // fog blends rather than snapping.
        Assert.InRange(fog.Density, 0.021f, 0.049f);
        Engine.Run(100);
        // Stopped before the assertions, so later messages cannot change the list.
        MessageSystem.StopReceiving(Message.ID.EnterLocation, receiver);
        // Exactly one EnterLocation message, for the kelp forest, during the whole blend.
        Assert.Equal(new[] { "KelpForest" }, locations);
        Assert.Equal(0.05f, fog.Density, 4);
        Assert.Equal(2f, fog.StartDistance, 3);
        Assert.Equal(80f, Camera.main.farClipPlane, 2);
        Assert.Equal(0.8f, HSVR.CausticManager.CausticBlendFactor, 3);
        // The test also requires leaving the zone for the global "Ocean" zone within 900 frames.
        Assert.True(TestGame.RunUntil(() => detector.CurrentZone.Name == "Ocean", 900));
    }

    [Fact]
    public void WithoutAFogComponentTheDetectorStillEntersZonesAndLeavingTheResultsSnapsBack()
    {
        // DestroyImmediate removes the fog component before any frame runs, so the detector starts
        // without it.
        StartArcade(() => Object.DestroyImmediate(Camera.main.GetComponent<CameraFog>()));
        ZoneDetector detector = Object.FindObjectOfType<ZoneDetector>();
        Assert.True(TestGame.RunUntil(() => detector.CurrentZone.Name == "KelpForest", 900));
        Engine.Run(130);
        Assert.Equal(0.8f, HSVR.CausticManager.CausticBlendFactor, 3);
        // Leaving the results puts the global zone's values back at once.
        MessageSystem.Send(Message.ID.ExitResults);
        // The global value 0.5 is back at once, with no frame stepped.
        Assert.Equal(0.5f, HSVR.CausticManager.CausticBlendFactor, 3);
    }

    [Fact]
    public void TurningTheHeadMovesTheMotionOverlayAndKeypad2TogglesTheFirstPersonCamera()
    {
        StartArcade();
        MotionOverlay overlay = Object.FindObjectOfType<MotionOverlay>();
        Example.Program.Command("head 30 0");
        Engine.Run(3);
        Assert.True(overlay.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Right) > 0.1f);
        // Turning one way moves only that side's overlay; the other side stays at 0.
        Assert.Equal(0f, overlay.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Left));
        // A turn left and up across straight ahead (Euler 0 to 340) keeps its sides.
        Example.Program.Command("head 0 0");
        Engine.Run(120);
        Example.Program.Command("head -20 -20");
        Engine.Run(3);
        Assert.True(overlay.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Left) > 0.1f);
        Assert.True(overlay.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Up) > 0.05f);
        Assert.True(overlay.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Right) < 0.01f);
        Assert.True(overlay.GetOverlayTransitionAmount(MotionOverlay.OverlayType.Down) < 0.01f);

        TestGame.Press(KeyCode.Keypad2);
        // The key adds the first-person camera component at once, before any frame runs.
        Assert.NotNull(Camera.main.GetComponent<CameraFirstPerson>());
        Engine.Step();
        // Looking straight down, the down arrow stops at the pole and does not flip the view over.
        Example.Program.Command("head 0 89.8");
        Example.Program.Command("hold DownArrow");
        Engine.Run(30);
        Example.Program.Command("release DownArrow");
        // DeltaAngle maps a roll of about 359.9° to near 0, so the check is within 1° of no roll
        // either way.
        Assert.Equal(0f, Mathf.DeltaAngle(0f, Camera.main.transform.localEulerAngles.z), 1);
        TestGame.Press(KeyCode.Keypad2);
        // A second press removes the component again.
        Assert.Null(Camera.main.GetComponent<CameraFirstPerson>());
    }

    [Fact]
    public void DivingSwitchesTheAmbientDepthLoop()
    {
        StartArcade();
        Engine.Run(10);
        Assert.True(Playing("Depth1"));
        // The loop fades in over 1 s to its full volume.
        Engine.Run(60);
        // 70 frames (about 1.17 s) are past the 1 s fade-in, so the volume is exactly 1.
        Assert.Equal(1f, Object.FindObjectsOfType<AudioSource>().Single(a => a.isPlaying && a.clip.name == "Depth1").volume);
        Example.Program.Command("head 0 70");
        // Pitched steeply down, the shark dives, and within 1200 frames the deepest loop plays
        // below y -75.
        Assert.True(TestGame.RunUntil(() => Playing("Depth3"), 1200));
        Assert.True(Camera.main.transform.position.y < -75f);
    }
}
