using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    static readonly DataRef<Shark> s_shark = new DataRef<Shark>();

    static void Command(string line)
    {
        Example.Program.Command(line);
    }

    /// <summary>Boots with a fresh save, picks the mode in the main menu and Play in shark select, as play-start.txt does.</summary>
    static Shark StartGame(string mode = "Arcade")
    {
        SaveData.Instance.Reset();
        TestGame.Start();
        // God mode is a static that a mission entered in an earlier test may have left on.
        typeof(PlayerHealth).GetField("s_cheatGodMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        if (mode == "Explore")
        {
            Command("besttimes GreatWhite 6000 6000 60");
        }
        foreach (string line in new[] { "frames 700", "key Space", "frames 400", "look " + mode + "Button", "frames 60", "click", "frames 120", "look PlayButton", "frames 60", "click", "head 0 0" })
        {
            Command(line);
        }
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.InGame && s_shark.IsValid && Health(s_shark.Data) != null));
        // The rules' StartGame coroutines announce the shark a frame later.
        Engine.Run(2);
        return s_shark.Data;
    }

    static PlayerHealth.Health Health(Shark shark)
    {
        var health = shark.GetComponent<PlayerHealth>();
        return health != null ? health.Data : null;
    }

    static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == text && t.enabled && Visible(t.transform));
    }

    // No canvas group above at alpha 0.
    static bool Visible(Transform t)
    {
        return t == null || (t.GetComponent<CanvasGroup>() == null || t.GetComponent<CanvasGroup>().alpha > 0f) && Visible(t.parent);
    }

    static bool Playing(string clip)
    {
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
    }

    static bool InState(Shark shark, string state)
    {
        return shark.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    static T Field<T>(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return (T)f.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    static Transform Rig
    {
        get { return UnityEngine.Object.FindObjectOfType<CameraFollow>().transform; }
    }

    [Fact]
    public void PlayInArcadeStartsTheGameWithThePublishedSharkItsRulesAndTheInGameMusic()
    {
        Shark shark = StartGame();
        Assert.Equal(Shark.SharkType.Bullshark, shark.Type);
        Assert.Same(shark, GameSingleton<Gameplay>.Instance.selectedShark);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameMode>(), m => m.name == "Game Mode Arcade");
        // NewShark reached RuleFishFood: a full stomach; the rig follows this shark.
        Assert.Equal(100f, Health(shark).Value);
        Assert.Same(Rig.Find("default_targets/Target"), shark.TargetTransform);
        Assert.True(TestGame.RunUntil(() => Playing("InGameMusic"), 200));
        // Only the chosen shark stays; the other previews are gone.
        Engine.Run(60);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Shark>());
    }

    [Fact]
    public void TheHeadPoseTurnsTheRigAndTheSharkFollows()
    {
        Shark shark = StartGame();
        Engine.Run(60);
        Vector3 start = shark.transform.position;
        Assert.True(start.z > 5f && Mathf.Abs(start.x) < 0.5f);

        Command("head 40 0");
        Engine.Run(120);
        Assert.InRange(Rig.eulerAngles.y, 20f, 90f);
        Assert.True(shark.transform.position.x > start.x + 5f);
        Assert.True((shark.transform.position - Rig.position).magnitude < 8f);
    }

    [Fact]
    public void HoldingSpaceChargesALungeThatDrainsTheBoostWhichRefillsAfterwards()
    {
        Shark shark = StartGame();
        // Away from the sardines ahead, whose boost would refill the drain.
        Command("head -60 0");
        Engine.Run(60);
        Vector3 look = shark.LookatTransform.localPosition;
        Command("hold Space");
        Engine.Run(10);
        Assert.True(InState(shark, "BoostCharge"));
        Engine.Run(50);
        Assert.True(shark.Boosting);
        Assert.True(shark.BoostPublic.CurrentBoost < 2.5f);
        // The lunge pushes the shark's target point ahead of the rig.
        Assert.True(shark.TargetTransform.localPosition.z > 9f);
        Command("release Space");
        Engine.Run(2);
        float drained = shark.BoostPublic.CurrentBoost;
        Assert.False(shark.Boosting);
        // The look point the lunge pushed ahead is back where it rested.
        Assert.Equal(look, shark.LookatTransform.localPosition);
        Engine.Run(120);
        Assert.True(shark.BoostPublic.CurrentBoost > drained + 0.5f);
    }

    [Fact]
    public void ASwipeRollsTheSharkAndNTurnsSharkAndRigRoundBehindAFade()
    {
        Shark shark = StartGame();
        Command("swipe 120 0");
        Assert.True(InState(shark, "RollRight"));
        Assert.True(shark.SharkAnimationController.RollingAnimation);
        Assert.True(TestGame.RunUntil(() => !shark.SharkAnimationController.RollingAnimation, 120));
        Assert.True(InState(shark, "Idle"));

        Command("key N");
        Engine.Step();
        Assert.True(InState(shark, "180"));
        Assert.True(TestGame.RunUntil(() => FadeManager.Instance.GetFadeAlpha() > 0.9f, 120));
        Assert.True(TestGame.RunUntil(() => !shark.SharkAnimationController.Turn180Anim, 120));
        Engine.Run(60);
        Assert.InRange(Rig.eulerAngles.y, 170f, 190f);
        Assert.InRange(shark.transform.eulerAngles.y, 150f, 210f);
        Assert.True(FadeManager.Instance.GetFadeAlpha() < 0.1f);

        // Diving, the half turn is about the shark's own up, as the 180 clip turns it: its up stays where it was.
        Command("head 0 30");
        Engine.Run(120);
        Command("key N");
        Engine.Step();
        Vector3 up = shark.transform.up;
        Assert.True(TestGame.RunUntil(() => !shark.SharkAnimationController.Turn180Anim, 120));
        Assert.InRange(Vector3.Angle(up, shark.transform.up), 0f, 2f);
    }

    [Fact]
    public void SwimmingThroughTheSardinesEatsThemForScoreExperienceFoodAndBoost()
    {
        Shark shark = StartGame();
        var score = new DataRef<Score>();
        var experience = new DataRef<Experience>();
        shark.BoostPublic.CurrentBoost = 1f;
        Health(shark);
        shark.GetComponent<PlayerHealth>().Subtract(50f);
        Assert.True(TestGame.RunUntil(() => score.Data.Value > 0, 600));
        Assert.True(experience.Data.Value > 0);
        Assert.True(Health(shark).Value > 50f);
        Assert.True(shark.BoostPublic.CurrentBoost > 1f);
        Assert.True(InState(shark, "Bite"));
    }

    [Fact]
    public void TheSharkEatsOnlyAFishInReachAheadOfItsMouthAndOfItsEatLevel()
    {
        Shark shark = StartGame();
        Engine.Run(40);
        FishLogic[] fish = GameSingleton<FishManager>.Instance.FishFlock.SelectMany(f => f.Fish).ToArray();
        FishLogic sardine = fish.First(f => f.Data.CanBeEaten(shark));
        Assert.Contains(fish, f => !f.Data.CanBeEaten(shark));
        Transform mouth = Field<Transform>(shark, "m_mouthTransform");
        Vector3 at = Field<IFishBehaviour.Transform>(sardine, "m_targetTransform").position;
        Assert.True(shark.CanEat(sardine.Data, mouth.position + mouth.forward * 2f));
        Assert.True(shark.CanEat(sardine.Data, mouth.position + mouth.forward * 2f + mouth.right * 2f));
        Assert.False(shark.CanEat(sardine.Data, mouth.position + mouth.right * 2f));
        Assert.False(shark.CanEat(sardine.Data, mouth.position - mouth.forward * 2f));

        // Reach: the eat radius from the shark (3 m for the Bull shark).
        Command("head 0 -80");
        foreach (float behind in new[] { 4f, 1.5f })
        {
            for (int i = 0; i < 2; i++)
            {
                at = Field<IFishBehaviour.Transform>(sardine, "m_targetTransform").position;
                shark.transform.position = at - shark.transform.forward * behind;
                Engine.Step();
            }
            Assert.Equal(behind < 3f, sardine.Eaten);
        }
    }

    [Fact]
    public void EnoughExperienceLevelsUpToTheNextSharkWithAFanfareAndSavesTheUnlock()
    {
        Shark bull = StartGame();
        Command("head 0 -80");
        Assert.False(SaveData.Instance.IsSharkUnlocked(Shark.SharkType.Hammerhead));
        MessageSystem.Send(Message.ID.CollectExperience, new Message.Payload.CollectValue(bull.transform.position, 34));
        Engine.Run(60);
        Assert.Same(bull, s_shark.Data);

        MessageSystem.Send(Message.ID.CollectExperience, new Message.Payload.CollectValue(bull.transform.position, 1));
        Assert.True(TestGame.RunUntil(() => Playing("LevelUp"), 5));
        Assert.True(TestGame.RunUntil(() => s_shark.Data != bull, 120));
        Assert.Equal(Shark.SharkType.Hammerhead, s_shark.Data.Type);
        Assert.True(SaveData.Instance.IsSharkUnlocked(Shark.SharkType.Hammerhead));
        Assert.Equal(35, SaveData.Instance.SharksExperience);
        Assert.Equal(150f, Health(s_shark.Data).Value);
        Assert.True(TestGame.RunUntil(() => bull == null, 120));
        SaveData.Instance.Reset();
    }

    [Fact]
    public void HungerDrainsHealthAfterTheGracePeriodShowsStarvingThenCriticalAndKills()
    {
        Shark shark = StartGame();
        // Away from the fish and the missions: straight up.
        Command("head 0 -80");
        Engine.Run(240);
        Assert.Equal(100f, Health(shark).Value);
        Engine.Run(120);
        Assert.InRange(Health(shark).Value, 97f, 99.5f);
        Assert.True(TestGame.RunUntil(() => Health(shark).Fraction <= 0.3f, 5000));
        Engine.Run(5);
        Assert.True(Shows("You are starving!"));
        Assert.True(TestGame.RunUntil(() => Health(shark).Fraction <= 0.15f, 1000));
        Engine.Run(5);
        Assert.True(Shows("Health critical! Eat something!"));
        Assert.True(TestGame.RunUntil(() => !shark.IsAlive, 1000));
        Assert.True(Health(shark).Value <= 0f);
    }

    [Fact]
    public void AFishBiteAMineAHarpoonAndAToxicAreaEachTakeHealthAndShowOnTheShark()
    {
        Shark shark = StartGame();
        Engine.Run(10);
        Func<float> health = () => Health(shark).Value;
        float before = health();
        Fish biter = GameSingleton<FishManager>.Instance.FishFlock.SelectMany(f => f.Fish).First().Data;
        MessageSystem.Send(Message.ID.FishBite, new Message.Payload.FishBite(shark, biter, 10f));
        Assert.Equal(before - 10f, health(), 3);
        Engine.Run(2);
        Assert.True(InState(shark, "TakeDamage"));

        // The mine ahead of the shark: it collides, explodes and goes.
        before = health();
        GameObject mine = GameObject.Find("Mine");
        mine.transform.position = shark.transform.position + shark.transform.forward * 4f;
        Assert.True(TestGame.RunUntil(() => !mine.activeSelf, 60));
        Assert.Equal(before - 40f, health(), 3);

        // A harpoon fired at the shark (as a shooting fish's ProjectileSpawner does).
        before = health();
        var gun = GameObject.Find("HarpoonGun").GetComponent<ProjectileSpawner>();
        gun.transform.position = shark.transform.position + shark.transform.forward * 15f;
        gun.transform.rotation = Quaternion.LookRotation(-shark.transform.forward);
        gun.Fire();
        Assert.True(TestGame.RunUntil(() => health() < before, 60));
        Assert.Equal(before - Example.MainLevel.HarpoonDamage, health(), 3);

        // The toxic area poisons over its duration.
        before = health();
        GameObject.Find("ToxicArea").transform.position = shark.transform.position + shark.transform.forward * 3f;
        Engine.Run(30);
        Assert.True(health() < before - 1f);

        // Once that has worn off (and the shark may have levelled up), a second poisoning drains at its own 10 a
        // second (with hunger's), not on top of the first's.
        Engine.Run(200);
        shark = s_shark.Data;
        shark.GetComponent<PlayerHealth>().Replenish();
        before = health();
        GameObject.Find("ToxicArea").transform.position = shark.transform.position + shark.transform.forward * 3f;
        Engine.Run(60);
        Assert.InRange(before - health(), 10f, 15f);
    }

    [Fact]
    public void ZTakesAHundredHealthInAGame()
    {
        Shark shark = StartGame();
        TestGame.Press(KeyCode.Z);
        Assert.Equal(0f, Health(shark).Value);
        Assert.False(shark.IsAlive);
    }

    [Fact]
    public void DeathEndsTheGameAndTheResultsCountUpSaveTheNewHighscoreAndReturnToTheFrontEnd()
    {
        Shark shark = StartGame();
        var score = new DataRef<Score>();
        Assert.True(TestGame.RunUntil(() => score.Data.Value > 0, 600));
        int points = score.Data.Value;
        // An earlier highscore 2 below: the highscore counts up from it in steps under one.
        SaveData.Instance.SetHighscore(Shark.SharkType.Bullshark, points - 2);
        TestGame.Press(KeyCode.Z);
        Assert.True(InState(shark, "Death"));
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.EndGame, 600));
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Results, 300));
        Assert.Equal(points, SaveData.Instance.GetHighscore(Shark.SharkType.Bullshark));
        // The score counts up past the old highscore (0): the stamp shows with its sting.
        Assert.True(TestGame.RunUntil(() => TestGame.Sees("New highscore!") && Playing("HighScoreSting"), 600));
        Assert.True(TestGame.RunUntil(() => TestGame.Sees(points.ToString()), 120));
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend, 1200));
        // The count-up ends on the exact values.
        foreach (string item in new[] { "m_scoreField", "m_highscoreField" })
        {
            Assert.Equal(points.ToString(), Field<Text>(Field<ResultsItem>(ResultsManager.Instance, item), "m_text").text);
        }
        Engine.Run(120);
        Assert.True(Shows("Arcade"));
        SaveData.Instance.Reset();
    }

    [Fact]
    public void AtTwentyFramesASecondTheResultsCountUpStillEndsOnTheScore()
    {
        StartGame();
        var score = new DataRef<Score>();
        Assert.True(TestGame.RunUntil(() => score.Data.Value > 0, 600));
        int points = score.Data.Value;
        TestGame.Press(KeyCode.Z);
        try
        {
            Command("frametime 0.05");
            Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend, 600));
        }
        finally
        {
            Engine.FrameTime = 1f / 60f;
            SaveData.Instance.Reset();
        }
        foreach (string item in new[] { "m_scoreField", "m_highscoreField" })
        {
            Assert.Equal(points.ToString(), Field<Text>(Field<ResultsItem>(ResultsManager.Instance, item), "m_text").text);
        }
    }

    [Fact]
    public void AnArcadeGameEndsWhenItsTimeRunsOut()
    {
        Shark shark = StartGame();
        float started = Time.time;
        // Kept fed (as a mission's reward would), so only the clock can end it.
        Assert.False(TestGame.RunUntil(() =>
        {
            shark = UnityEngine.Object.FindObjectOfType<Shark>();
            shark.GetComponent<PlayerHealth>().Replenish();
            return TestGame.State != MainGame.GameState.InGame;
        }, (int)((Example.GameModes.ArcadeTime - 1f) * 60f)));
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.EndGame, 120));
        Assert.True(shark.IsAlive);
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Results, 300));
        // The results' time is the time limit's, counted once.
        Assert.True(TestGame.RunUntil(() => TestGame.Sees("01:30"), 300));
    }

    [Fact]
    public void ExploreHasNoTimeLimitAndHoldingCancelLeavesToTheFrontEnd()
    {
        try
        {
            Shark shark = StartGame("Explore");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<GameMode>(), m => m.name == "Game Mode Explore");
            Engine.Run((int)(Example.GameModes.ArcadeTime * 60f) + 120);
            Assert.Equal(MainGame.GameState.InGame, TestGame.State);
            Assert.True(shark.IsAlive);

            Command("button Cancel on");
            Engine.Run(50);
            Assert.Equal(MainGame.GameState.InGame, TestGame.State);
            Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend, 60));
            Command("button Cancel off");
        }
        finally
        {
            SaveData.Instance.Reset();
        }
    }

    [Fact]
    public void TheArcadeCountdownShowsOnTheTimerDisplayAndLeavesWithTheGame()
    {
        StartGame();
        Text timer = UnityEngine.Object.FindObjectOfType<UIDisplayManager>().transform.Find("Timer/Text").GetComponent<Text>();
        Assert.True(TestGame.RunUntil(() => timer.text == "01:25" && timer.color.a > 0f, 600));
        // Twice, in case the shark has levelled up.
        TestGame.Press(KeyCode.Z);
        Engine.Run(2);
        TestGame.Press(KeyCode.Z);
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Results, 900));
        Assert.False(TestGame.Sees(timer.text));
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend, 1500));
        Assert.False(TestGame.Sees(timer.text));
    }

    [Fact]
    public void EnteringAZoneInExploreShowsItsName()
    {
        try
        {
            StartGame("Explore");
            Text location = UnityEngine.Object.FindObjectOfType<UIDisplayManager>().transform.Find("LocationName/Text").GetComponent<Text>();
            Assert.True(TestGame.RunUntil(() => location.text == "Kelp Forest" && location.color.a > 0.5f, 900));
        }
        finally
        {
            SaveData.Instance.Reset();
        }
    }

    [Fact]
    public void TheBoundsWarnForceAHalfTurnResetTheCameraAndThePortalsWrapRound()
    {
        Shark shark = StartGame();
        Engine.Run(10);
        Transform rig = Rig;
        Action<Vector3> place = p =>
        {
            Vector3 offset = shark.transform.position - rig.position;
            rig.position = p;
            shark.transform.position = p + offset;
        };

        place(new Vector3(0f, 0f, 240f));
        // The HUD rides with the view, 240 m from the origin.
        Assert.True(TestGame.RunUntil(() => TestGame.Sees("Turn back!"), 120));

        place(new Vector3(0f, 0f, 270f));
        Assert.True(TestGame.RunUntil(() => rig.eulerAngles.y > 170f && rig.eulerAngles.y < 190f, 300));
        Assert.True(TestGame.RunUntil(() => rig.position.z < 200f, 120));

        // The sea floor: the camera collider's reset puts the rig at the nearest reset point.
        place(new Vector3(0f, -145f, 100f));
        Command("head 0 80");
        Assert.True(TestGame.RunUntil(() => rig.position.magnitude < 25f, 300));

        Command("head 90 0");
        Engine.Run(120);
        place(new Vector3(295f, 0f, 40f));
        Assert.True(TestGame.RunUntil(() => rig.position.x < 0f, 120));
        Assert.InRange(rig.position.x, -300f, -250f);
        Assert.InRange(rig.position.z, 30f, 60f);
        Assert.True((shark.transform.position - rig.position).magnitude < 10f);
        // Once out of the exit's wall, the next crossing wraps again.
        Assert.True(TestGame.RunUntil(() => rig.position.x > -296f, 120));
        place(new Vector3(295f, 0f, 40f));
        Assert.True(TestGame.RunUntil(() => rig.position.x < 0f, 120));
    }

    /// <summary>A save file written by hand in SaveData's layout, through the game's own encrypted file.</summary>
    class HandWrittenSave : EncryptedFile
    {
        public byte[] Content;

        protected override void WriteInner(BinaryWriter writer) { writer.Write(Content); }
        protected override bool ReadInner(BinaryReader reader) { return true; }
        protected override string Filename() { return "HSVR.bin"; }
        protected override string Salt() { return (string)typeof(SaveData).GetField("sk_salt", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
    }

    static void WaitForTheSaveThread()
    {
        Assert.True(TestGame.RunUntil(() => { System.Threading.Thread.Sleep(50); return !Field<bool>(SaveData.Instance, "m_needsSave"); }, 100));
    }

    [Fact]
    public void ASaveChangedInTheLastFrameIsWrittenWhenTheExampleQuitsAtItsScriptsEnd()
    {
        // The example run as a player runs it, in a folder of its own; the save file it leaves.
        Func<string, byte[]> run = script =>
        {
            string folder = Path.Combine(Path.GetTempPath(), "quit-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "script.txt"), script);
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + typeof(Example.Program).Assembly.Location + "\" script.txt")
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true,
            };
            using (var process = System.Diagnostics.Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            byte[] save = File.ReadAllBytes(Path.Combine(folder, "save", "HSVR.bin"));
            Directory.Delete(folder, true);
            return save;
        };
        // Quitting right after the change leaves the same file as waiting for the save thread's round first.
        Assert.Equal(run("besttimes GreatWhite 6000 6000 60\nsleep 1500\n"), run("besttimes GreatWhite 6000 6000 60\n"));
    }

    [Fact]
    public void TheSaveFileRoundTripsAndAFileChangedByHandFailsItsChecksum()
    {
        TestGame.Start();
        SaveData save = SaveData.Instance;
        try
        {
            save.Reset();
            save.UnlockShark(Shark.SharkType.Mako);
            save.SetHighscore(Shark.SharkType.Bullshark, 1234);
            save.SetBestTimes(Shark.SharkType.Hammerhead, new MissionBestTimes(70, 80, 90));
            save.SharksExperience = 321;
            WaitForTheSaveThread();
            string file = Field<string>(save, "playerFile");
            Assert.True(File.Exists(file));
            Assert.DoesNotContain("1234", File.ReadAllText(file));

            // Forget in memory only (no save is flagged), then read the file back.
            Field<bool[]>(save, "m_unlockedSharks")[2] = false;
            Field<int[]>(save, "m_highscores")[0] = 0;
            typeof(SaveData).GetField("m_sharksExperience", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(save, 0);
            Assert.True(save.Read());
            Assert.True(save.IsSharkUnlocked(Shark.SharkType.Mako));
            Assert.Equal(1234, save.GetHighscore(Shark.SharkType.Bullshark));
            Assert.Equal(80, save.GetBestTimes(Shark.SharkType.Hammerhead).eatBestTime);
            Assert.Equal(321, save.SharksExperience);

            // The same content with the Bull shark's highscore changed, and the old checksum.
            var stream = new MemoryStream();
            typeof(SaveData).GetMethod("WriteInner", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(save, new object[] { new BinaryWriter(stream) });
            byte[] content = stream.ToArray();
            BitConverter.GetBytes(99999).CopyTo(content, 12 + 1 + 4 + 5 * 12);
            var hand = new HandWrittenSave { Content = content };
            typeof(EncryptedFile).GetField("playerFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hand, file);
            hand.Write();
            Assert.False(save.Read());
            Assert.Equal(0, save.GetHighscore(Shark.SharkType.Bullshark));
            Assert.False(save.IsSharkUnlocked(Shark.SharkType.Mako));
        }
        finally
        {
            save.Reset();
        }
    }
}
