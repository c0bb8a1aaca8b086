/*
 * Drives the fish system through a running test game and checks what it does frame by frame. Most
 * tests boot to the front end, or on into an Arcade game, then step the engine and check flocks,
 * fish states, pools, messages and shark bones. Shared helpers find a flock by its parent object's
 * name and test whether FishManager currently lists it as running. Tests that change static state
 * (RuleAgro.AgroFish, ThreadProbe.Threads, MessageSystem receivers) clear or restore it
 * themselves. Each test starts from TestGame.Start or TestGame.Reset, so none depends on another's
 * leftovers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class FishTests
{
    /// <summary>Boots like the example and runs until the main level (with its flocks) is up at the front end.</summary>
    static void StartAtFrontend()
    {
        TestGame.Start();
        // Waiting for a FishFlock as well as the Frontend state makes sure the main level's flocks
        // exist before any test looks them up by name.
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend && Object.FindObjectOfType<FishFlock>() != null));
    }

    static FishFlock Flock(string name)
    {
        // The lookup matches the flock's parent object's name, not the flock's own. LINQ First
        // throws if no flock matches, so a renamed parent fails the test at once.
        return Object.FindObjectsOfType<FishFlock>().First(f => f.transform.parent.name == name);
    }

    static bool Running(FishFlock flock)
    {
        // A flock object can sit in the scene without being in FishManager's list, as the turtle
        // and puffer tests rely on; only membership counts as running.
        return GameSingleton<FishManager>.Instance.FishFlock.Contains(flock);
    }

    /// <summary>Records which thread runs the fish behaviours.</summary>
    public class ThreadProbe : FishBehaviour<ThreadProbe>
    {
        /// <summary>
        /// Static, so every probe on every fish appends to one list; the thread test clears it
        /// before counting.
        /// </summary>
        public static readonly List<int> Threads = new List<int>();

        public override void Update(float dt)
        {
            Threads.Add(Thread.CurrentThread.ManagedThreadId);
        }
    }

    [Fact]
    public void BehavioursAreMadeByNameAndTheirFieldsSetByName()
    {
        StartAtFrontend();
        // An unknown behaviour name gives null rather than an exception.
        Assert.Null(IFishBehaviour.Create("NoSuchBehaviour"));

        IFishBehaviour move = IFishBehaviour.Create("MoveForwards");
        move.transform = new IFishBehaviour.Transform { rotation = Quaternion.identity };
        move.Set("m_speed", 4f);
        // Setting a field the behaviour lacks must be ignored: the next steps still run and the
        // speed set just before is kept.
        move.Set("m_noSuchField", 1f);
        move.Start();
        move.Update(0.5f);
        // Speed 4 for 0.5 s gives 2 along z, since identity rotation faces +z; checked to three
        // decimal places.
        Assert.Equal(2f, move.transform.position.z, 3);

        // The turn rate is the base class's m_turnSpeed: without it a fish never turns.
        foreach (float turnSpeed in new[] { 0f, 2f })
        {
            IFishBehaviour idle = IFishBehaviour.Create("RandomIdle");
            idle.transform = new IFishBehaviour.Transform { rotation = Quaternion.identity };
            idle.Set("m_turnSpeed", turnSpeed);
            idle.Start();
            for (int i = 0; i < 10; i++)
            {
                idle.Update(0.05f);
            }
            // Ten updates of 0.05 s: with turn speed 2 the heading must move more than 1 degree,
            // with 0 it must stay within 1.
            Assert.Equal(turnSpeed > 0f, Quaternion.Angle(Quaternion.identity, idle.transform.rotation) > 1f);
        }
    }

    [Fact]
    public void AFishSwimmingOnTheLevelTurnsTheShortWayRound()
    {
        StartAtFrontend();
        // Each new heading is at most 30 degrees away, also across north, so no frame turns the fish far.
        foreach (float start in new[] { 5f, 355f })
        {
            IFishBehaviour level = IFishBehaviour.Create("RandomDirectionOnLevel");
            level.transform = new IFishBehaviour.Transform { rotation = Quaternion.Euler(0f, start, 0f) };
            level.Set("m_turnSpeed", 1f);
            level.Set("m_maxDirectionChange", 30f);
            level.Set("m_changeDirectionMinTime", 1f);
            // Equal minimum and maximum times fix the change interval at 1 s, so 600 frames of
            // 1/60 s see about ten new headings.
            level.Set("m_changeDirectionMaxTime", 1f);
            level.Start();
            for (int i = 0; i < 600; i++)
            {
                float yaw = level.transform.rotation.eulerAngles.y;
                level.Update(1f / 60f);
                // DeltaAngle wraps, so a step from 359 to 1 degree counts as 2, not 358; each
                // frame may turn at most 10 degrees either way.
                Assert.InRange(Mathf.DeltaAngle(yaw, level.transform.rotation.eulerAngles.y), -10f, 10f);
            }
        }
    }

    [Fact]
    public void TheMainLevelsFlocksSpawnAndTheirFishSwim()
    {
        StartAtFrontend();
        FishFlock sardines = Flock("SardineFlock");
        Assert.True(Running(sardines) && sardines.IsActive && sardines.GeometryMeshRenderer.enabled);
        // FishCounter is a float; the sardine flock starts with six.
        Assert.Equal(6f, sardines.FishCounter);
        Assert.All(sardines.Fish, f => Assert.Equal(Fish.State.Idle, f.CurrentState));

        var before = sardines.Fish.Select(f => f.RootTransform.position).ToArray();
        Engine.Run(60);
        var after = sardines.Fish.Select(f => f.RootTransform.position).ToArray();
        // MoveForwards at 2 m/s: each fish swam about 2 m in a second.
        for (int i = 0; i < before.Length; i++)
        {
            // Sixty frames make about one second; the range leaves room for turning along the way.
            Assert.InRange(Vector3.Distance(before[i], after[i]), 1.5f, 2.1f);
        }
        // The mesh bounds follow the fish.
        Vector3 average = after.Aggregate(Vector3.zero, (a, b) => a + b) / after.Length;
        // flockAvgPos must lie within 0.5 of the plain mean of the fish positions.
        Assert.True(Vector3.Distance(sardines.flockAvgPos.Value, average) < 0.5f);
    }

    [Fact]
    public void AFlockForBiggerSharksWaitsUntilTheSharkQualifies()
    {
        StartAtFrontend();
        FishFlock turtles = Flock("TurtleFlock");
        Assert.False(Running(turtles));
        Engine.Run(400);
        // With the starting shark, 400 more frames still do not start the turtles.
        Assert.False(Running(turtles));

        // Changing only currentShark to Hammerhead is enough for the turtle flock to start within
        // 200 frames, with two of its fish active.
        GameSingleton<Gameplay>.Instance.currentShark = Shark.SharkType.Hammerhead;
        Assert.True(TestGame.RunUntil(() => Running(turtles), 200));
        Assert.Equal(2, turtles.Fish.Count(f => f.IsActive));
    }

    [Fact]
    public void AFlockWithNoChanceToSpawnNeverSpawns()
    {
        StartAtFrontend();
        FishFlock puffers = Flock("PufferFlock");
        // A spawn chance of 0 must make every roll fail.
        Example.Build.Set(puffers, "m_percentageChanceOfSpawn", 0);
        // Each time its occlusion cell shows the flock again it rolls its chance.
        for (int i = 0; i < 500; i++)
        {
            puffers.transform.parent.gameObject.SetActive(false);
            // Turning the parent off and on is how the test makes the flock hidden and shown
            // again; all 500 rolls must leave it stopped.
            puffers.transform.parent.gameObject.SetActive(true);
            Assert.False(Running(puffers));
        }
    }

    [Fact]
    public void AnEmptiedFlockComesBackAfterItsRespawnTime()
    {
        StartAtFrontend();
        FishFlock sardines = Flock("SardineFlock");
        Engine.Run(30);
        foreach (FishLogic fish in sardines.Fish)
        {
            fish.RootTransform.localScale = Vector3.zero;
            // Zero scale plus a counter decrement per fish is treated as that fish being gone,
            // leaving the flock at 0.
            sardines.FishCounter--;
        }
        Engine.Run(290);
        Assert.Equal(0f, sardines.FishCounter);

        Engine.Run(20);
        // Still empty 290 frames after emptying but refilled to six at full scale by 310, so the
        // respawn time falls between those two counts.
        Assert.Equal(6f, sardines.FishCounter);
        Assert.All(sardines.Fish, f => Assert.Equal(Vector3.one, f.RootTransform.localScale));
    }

    [Fact]
    public void APathFlockMovesRoundItsLoop()
    {
        StartAtFrontend();
        FishFlock flock = Flock("MahiMahiPath");
        // The fish were moved out under "Fish", so the moving flock does not carry them.
        Assert.Equal(0, flock.transform.childCount);
        Assert.Equal(4, flock.transform.parent.Find("Fish").childCount);

        // Reset puts the path back at its start so positions can be predicted.
        flock.GetComponent<MovePath>().Reset();
        Engine.Run(60);
        // 0.1 m a frame along the first side of the square, from (40, 0, 40) towards (40, 0, 80).
        Assert.True(Vector3.Distance(new Vector3(40f, 0f, 46f), flock.transform.position) < 0.3f);
        Engine.Run(600);
        // After 660 frames at 0.1 m the flock has gone 66 m: 40 m up the first side to (40, 0,
        // 80), then 26 m along the next side, giving x = 14.
        Assert.True(Vector3.Distance(new Vector3(14f, 0f, 80f), flock.transform.position) < 0.5f);
    }

    [Fact]
    public void APoolHandsOutItsObjectsAndTakesThemBack()
    {
        // Reset without booting the game: only the engine and the pool are needed.
        TestGame.Reset();
        GameObject prefab = Engine.Asset(() =>
        {
            var go = new GameObject("Bit");
            Example.Build.Set(go.AddComponent<Lifetime>(), "m_lifetime", 0.5f);
            return go;
        });
        ObjectPool.Prealloc(prefab, 2, true, true);
        GameObject a = ObjectPool.Instantiate(prefab), b = ObjectPool.Instantiate(prefab);
        Assert.True(a.activeSelf && b.activeSelf && a != b && ObjectPool.IsPooled(a));
        // Full and locked: the oldest live one is taken back and handed out again.
        Assert.Same(a, ObjectPool.Instantiate(prefab));

        // Lifetime's OnDepooled returns each after its lifetime.
        Engine.Run(40);
        // Forty frames outlast the 0.5 s lifetime; a returned object is inactive and reparented
        // under an object named ObjectPool(...).
        Assert.False(a.activeSelf || b.activeSelf);
        Assert.StartsWith("ObjectPool(", a.transform.parent.name);
        // Once both are back, the next one handed out is b.
        Assert.Same(b, ObjectPool.Instantiate(prefab));
        // A new scene takes the pool's objects with it; the prefab's pool starts afresh there.
        Engine.RegisterScene("Next", () => { });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        Engine.Step();
        // After the scene change the old pooled objects are gone, yet Instantiate must still give
        // a live, active object.
        GameObject c = ObjectPool.Instantiate(prefab);
        Assert.True(c != null && c.activeSelf);
    }

    [Fact]
    public void FishBehavioursRunOnTheMainThreadInFishManagersUpdate()
    {
        StartAtFrontend();
        new ThreadProbe();
        // The list is cleared after creating the instance, so only updates from flock fish are
        // counted.
        ThreadProbe.Threads.Clear();
        // Builds an additive scene holding one flock of three fish whose only behaviour is
        // ThreadProbe.
        Engine.RegisterScene("ProbeFlock", () => Example.MainLevel.FlockAt(new GameObject("Probes"), "ProbeFlock", new Vector3(0f, 0f, 10f),
            Example.MainLevel.FishPrefab("Probe", Fish.Type.Small, Edible.EdibleTypes.Sardine, 3, 0, 0, 0, 0, 0, null,
                new[] { Example.MainLevel.FishDoes("ThreadProbe") }, new object[0], new object[0]), 3, 4f));
        UnityEngine.SceneManagement.SceneManager.LoadScene("ProbeFlock", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Engine.Run(11);
        // Eleven frames of three fish give at most 33 updates; the lower bound allows one frame in
        // which the new flock has not yet run.
        Assert.InRange(ThreadProbe.Threads.Count, 30, 33);
        // Every recorded id must equal the test thread's, which is the one stepping the engine.
        Assert.All(ThreadProbe.Threads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
    }

    /// <summary>Starts an Arcade game as the player does (example/scripts/play-start.txt).</summary>
    static Shark StartArcade()
    {
        StartAtFrontend();
        foreach (string line in new[] { "frames 400", "look ArcadeButton", "frames 60", "click", "frames 120", "look PlayButton", "frames 60", "click", "head 0 0" })
        {
            Example.Program.Command(line);
        }
        // Waits up to 600 frames for the InGame state and a spawned Shark, then hands that shark
        // to the test.
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.InGame && Object.FindObjectOfType<Shark>() != null, 600));
        return Object.FindObjectOfType<Shark>();
    }

    [Fact]
    public void FishFleeFromANearSharkAndCooldownBringsThemBack()
    {
        StartArcade();
        var shark = new DataRef<Shark>();
        FishFlock sardines = Flock("SardineFlock");
        // When each sardine began to flee; the shark may eat one that flees, so the first back in Idle is checked.
        var fled = new Dictionary<FishLogic, int>();
        FishLogic back = null;
        Assert.True(TestGame.RunUntil(() =>
        {
            foreach (FishLogic f in sardines.Fish.Where(f => f.CurrentState == Fish.State.Fleeing && !fled.ContainsKey(f)))
            {
                // Each sardine must enter Fleeing only while within 8.5 of the shark on that
                // frame.
                Assert.True(Vector3.Distance(shark.Data.CurrentPosition, f.Transform.position) < 8.5f);
                fled[f] = Time.frameCount;
            }
            return (back = fled.Keys.FirstOrDefault(f => f.CurrentState == Fish.State.Idle && !f.Eaten)) != null;
        }, 1000));
        // Cooldown m_timeout 3 s.
        Assert.InRange(Time.frameCount - fled[back], 175, 185);
    }

    [Fact]
    public void TheSharkEatsTheCrabsTheyShrinkIntoItsMouthAndComeBack()
    {
        StartArcade();
        FishFlock crabs = Flock("CrabFlock");
        var score = new DataRef<Score>();
        int before = score.Data.Value;
        Assert.True(TestGame.RunUntil(() => crabs.Fish.Any(f => f.Eaten), 600));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "EatHard");
        Assert.True(TestGame.RunUntil(() => crabs.FishCounter == 0f, 120));
        // Eating every crab must raise the score by at least 75.
        Assert.True(score.Data.Value >= before + 75);
        Assert.All(crabs.Fish, f => Assert.Equal(Vector3.zero, f.RootTransform.localScale));
        Assert.True(Object.FindObjectsOfType<Lifetime>().Any(g => g.name == "FishGibs(Clone)"));

        // Within 320 more frames all three crabs are back and none is marked eaten.
        Assert.True(TestGame.RunUntil(() => crabs.FishCounter == 3f, 320));
        Assert.All(crabs.Fish, f => Assert.False(f.Eaten));
    }

    [Fact]
    public void FishThatShouldAttackStingBiteShootAndExplode()
    {
        StartArcade();
        var seen = new List<string>();
        // Records each message id, adding the biting fish's DisplayName when the payload is a
        // FishBite.
        Message.Action record = (id, payload) => seen.Add(id + (payload is Message.Payload.FishBite bite ? " " + bite.Fish.DisplayName : ""));
        var ids = new[] { Message.ID.FishBite, Message.ID.Explosion, Message.ID.ProjectileHit };
        foreach (Message.ID id in ids)
        {
            MessageSystem.Receive(id, record);
        }
        try
        {
            FishFlock jellies = Flock("JellyFlock");
            Assert.True(TestGame.RunUntil(() => jellies.Fish.Any(f => f.CurrentState == Fish.State.Attacking), 800));
            Engine.Run(900);
            Assert.Contains("FishBite Jellyfish", seen);
            Assert.Contains("FishBite Barracuda", seen);
            Assert.Contains("Explosion", seen);
            Assert.Contains("ProjectileHit", seen);
        }
        finally
        {
            foreach (Message.ID id in ids)
            {
                // Receivers are removed in finally so later tests never append to this list, even
                // after a failed assertion.
                MessageSystem.StopReceiving(id, record);
            }
        }
    }

    [Fact]
    public void AnActionThatDefersAPriorityActionRunsOnceAndThePriorityOneNext()
    {
        TestGame.Reset();
        new GameObject("ActionManager").AddComponent<ActionManager>();
        var ran = new List<string>();
        // While it runs, the first action defers another with priority true.
        ActionManager.Instance.DeferAction(() =>
        {
            ran.Add("first");
            ActionManager.Instance.DeferAction(() => ran.Add("priority"), true);
        });
        ActionManager.Instance.DeferAction(() => ran.Add("queued"));
        Engine.Run(4);
        // The priority action runs straight after the one that deferred it, ahead of the action
        // queued earlier.
        Assert.Equal(new[] { "first", "priority", "queued" }, ran);
    }

    [Fact]
    public void WithoutTheAggressionRuleAnAttackerFleesInstead()
    {
        StartArcade();
        RuleAgro.AgroFish = false;
        FishFlock jellies = Flock("JellyFlock");
        Assert.True(TestGame.RunUntil(() => jellies.Fish.Any(f => f.CurrentState != Fish.State.Idle), 800));
        // With aggression off, a jellyfish that reacts to the shark must not be Attacking.
        Assert.All(jellies.Fish, f => Assert.NotEqual(Fish.State.Attacking, f.CurrentState));
        RuleAgro.AgroFish = true;
    }

    [Fact]
    public void AFleeingJellyfishTurnsItsTopAwayFromTheShark()
    {
        StartArcade();
        RuleAgro.AgroFish = false;
        var shark = new DataRef<Shark>();
        FishFlock jellies = Flock("JellyFlock");
        // UpFaceAway (turn speed 2) then PulseUp: after 2 s of fleeing a jellyfish's top points away from the shark.
        var fled = new Dictionary<FishLogic, int>();
        bool turned = TestGame.RunUntil(() =>
        {
            foreach (FishLogic f in jellies.Fish.Where(f => f.CurrentState == Fish.State.Fleeing && !fled.ContainsKey(f)))
            {
                fled[f] = Time.frameCount;
            }
            // 120 frames is 2 s of fleeing; the top is rotation times up and must point within 20
            // degrees of the direction away from the shark.
            return fled.Keys.Any(f => f.CurrentState == Fish.State.Fleeing && Time.frameCount - fled[f] >= 120
                && Vector3.Angle(f.Transform.rotation * Vector3.up, f.Transform.position - shark.Data.CurrentPosition) < 20f);
        }, 800);
        // Restored before the assertion, so a failure does not leave aggression off for later
        // tests.
        RuleAgro.AgroFish = true;
        Assert.True(turned);
    }

    [Fact]
    public void TheClosestFlockInViewIsOutlinedAndAnInedibleOneMarked()
    {
        StartArcade();
        FlockOutlineController barracudas = Flock("BarracudaFlock").OutlineController;
        Assert.True(TestGame.RunUntil(() => barracudas.gameObject.activeSelf, 600));
        // One more step lets the outline's material colour be set before it is read.
        Engine.Step();
        Assert.Equal(Color.red, barracudas.GetComponent<Renderer>().material.color);
        Assert.NotNull(Object.FindObjectOfType<FlockInfoDisplay>());
        // The marker turns with the camera's yaw (its pitch stays locked).
        Example.Program.Command("head 8 0");
        Engine.Step();
        // After turning the view, the marker's yaw must match the camera's within a degree.
        Assert.InRange(Mathf.DeltaAngle(Camera.main.transform.eulerAngles.y, Object.FindObjectOfType<FlockInfoDisplay>().transform.eulerAngles.y), -1f, 1f);
        Example.Program.Command("head 0 0");
        // Passed by: it shrinks out and hides; the marker goes back to its pool.
        Assert.True(TestGame.RunUntil(() => !barracudas.gameObject.activeSelf && Object.FindObjectOfType<FlockInfoDisplay>() == null, 600));
    }

    [Fact]
    public void TheSharksTailSwingsItsFinTiltsInADiveAndItsHeadGlancesAtFishAhead()
    {
        StartArcade();
        System.Func<string, float> angle = bone =>
        {
            Transform t = Object.FindObjectOfType<Shark>().GetComponentsInChildren<Transform>().First(b => b.name == bone);
            // Fins are read about x, other bones about y; DeltaAngle from 0 maps the angle into
            // −180..180 so swings to either side keep their sign.
            return Mathf.DeltaAngle(0f, bone.Contains("Fin") ? t.localEulerAngles.x : t.localEulerAngles.y);
        };
        var tail = new List<float>();
        var head = new List<float>();
        var fins = new List<float>();
        var mirror = new List<float>();
        // Through the sardines and crabs at the start.
        for (int i = 0; i < 180; i++)
        {
            Engine.Step();
            tail.Add(angle("Tail0"));
            head.Add(angle("Head"));
            fins.Add(angle("FinLeft"));
            // Left plus right near zero shows the right fin mirrors the left.
            mirror.Add(angle("FinLeft") + angle("FinRight"));
        }
        // The tail swings to both sides (15 degrees, and as much again passed down the tail); the head turns to fish.
        Assert.True(tail.Min() < -20f && tail.Max() > 20f);
        Assert.Contains(head, a => Mathf.Abs(a) > 5f);
        // The pectoral fins swing five times the sampled turn (their rigidity), the right one (inverse) mirroring the left.
        Assert.True(fins.Max() > 40f);
        Assert.All(mirror, a => Assert.InRange(a, -0.1f, 0.1f));
        Example.Program.Command("head 0 30");
        Engine.Run(60);
        // Diving: the fin tilts by ten times the drop per frame.
        Assert.InRange(angle("TailFin"), -1.5f, -0.3f);
    }

    [Fact]
    public void PlanktonIsTakenFromItsPoolWhileAGameRuns()
    {
        StartAtFrontend();
        Engine.Run(60);
        Transform plankton = GameObject.Find("Plankton").transform;
        // At the front end nothing has been taken from the plankton pool.
        Assert.Equal(0, plankton.childCount);
        StartArcade();
        plankton = GameObject.Find("Plankton").transform;
        Engine.Run(150);
        // After 150 frames in an Arcade game about ten plankton are out.
        Assert.InRange(plankton.childCount, 9, 11);
    }
}
