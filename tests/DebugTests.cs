/*
 * Brings the game or the example program to a known screen, drives its debug tools by key presses
 * and script commands, and checks what they change. The areas covered are the debug menu, the
 * cheats, the on-screen log, screenshots, both job queues, the thread-safe random and time
 * helpers, the occlusion cells and limbo, the JSON mesh handler and the tools-scene prototype.
 * StartAtFrontend and StartArcadeAtCheats set the scene up; MenuItems and Choose read and walk the
 * open menu page. Tests with worker threads sleep or poll with RunUntil before checking, so the
 * workers get time to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using JobResult = OBTARIX.Multithread.Multithread.JobResult;

public class DebugTests
{
    static void StartAtFrontend()
    {
        // Waits for the front end and for a CheatManager to exist, then runs 10 more frames before
        // the test goes on.
        TestGame.Start();
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend && UnityEngine.Object.FindObjectOfType<CheatManager>() != null));
        Engine.Run(10);
    }

    // The titles of the open debug menu page, top to bottom.
    static List<string> MenuItems()
    {
        // The children of Items are read in sibling order; each title is the first Text on the
        // child or below it.
        Transform items = UnityEngine.Object.FindObjectOfType<DebugMenu>().transform.Find("Items");
        return items.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text).ToList();
    }

    static void Choose(string title)
    {
        // Presses Down once per place the title sits below the top, then Return: for a title at
        // index 2, two Downs. The highlight must start at the top; a title not on the page gives
        // -1, no Down, and the top item is chosen.
        for (int i = MenuItems().IndexOf(title); i > 0; i--)
        {
            TestGame.Press(KeyCode.DownArrow);
            Engine.Step();
        }
        TestGame.Press(KeyCode.Return);
        Engine.Step();
    }

    [Fact]
    public void TheDebugMenuOpensOnItsKeyAndLeadsToTheCheatsAndTeleportPoints()
    {
        StartAtFrontend();
        // F1 opens the debug menu on its first page.
        TestGame.Press(KeyCode.F1);
        Engine.Step();
        Assert.Contains("Cheats", MenuItems());

        Choose("Cheats");
        // Subset only requires these titles to be present; the Cheats page may hold more.
        Assert.Subset(new HashSet<string> { "Teleport", "Respawn", "Spawn", "Toggle Shark", "Toggle movement" }, new HashSet<string>(MenuItems()));
        Choose("Teleport");
        Assert.Equal(new[] { "Reef", "Wreck", "Trench", "Reef Edge" }, MenuItems());
        // The highlight moves with the arrow keys and wraps round.
        TestGame.Press(KeyCode.UpArrow);
        // An item counts as highlighted when one of its Images named Highlight is enabled; Single
        // requires exactly one such item.
        var highlighted = UnityEngine.Object.FindObjectsOfType<DebugMenuItem>().Where(i => i.GetComponentsInChildren<Image>().Any(g => g.name == "Highlight" && g.enabled));
        Assert.Equal("Reef Edge", highlighted.Single().Text);
        // Left goes back one page, to Cheats, which lists Toggle movement.
        TestGame.Press(KeyCode.LeftArrow);
        Engine.Step();
        Assert.Contains("Toggle movement", MenuItems());
    }

    /// <summary>Starts an Arcade game as debug-cheats.txt does and opens the debug menu's Cheats.</summary>
    static void StartArcadeAtCheats(DataRef<Shark> published)
    {
        TestGame.Start();
        foreach (string line in new[] { "frames 700", "key Space", "frames 400", "look ArcadeButton", "frames 60", "click", "frames 120", "look PlayButton", "frames 60", "click", "head 0 0" })
        {
            // Each line is run as a command of the example program, in order, as the script file
            // would.
            Example.Program.Command(line);
        }
        // Waits up to 600 for the game to be under way with a shark published to the DataRef the
        // caller passed in.
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.InGame && published.IsValid, 600));
        TestGame.Press(KeyCode.F1);
        Engine.Step();
        Choose("Cheats");
    }

    [Fact]
    public void TheCheatsToggleTheSharkOffAndRespawnANewOneThatIsPublishedAndFollowed()
    {
        var published = new DataRef<Shark>();
        StartArcadeAtCheats(published);
        bool quit = false;
        // OnQuit records whether the respawn below makes the game quit.
        Engine.OnQuit = () => quit = true;
        Shark old = published.Data;
        Choose("Toggle Shark");
        // Toggle Shark deactivates the current shark but keeps the object.
        Assert.False(old.gameObject.activeSelf);

        TestGame.Press(KeyCode.LeftArrow);
        Engine.Step();
        Choose("Cheats");
        Choose("Respawn");
        Engine.Run(5);
        Assert.False(quit);
        // The old shark must compare as false, as Unity objects do once destroyed.
        Assert.False(old);
        Shark shark = published.Data;
        Assert.True(shark && shark.gameObject.activeInHierarchy);
        Assert.Equal(old.Type, shark.Type);
        // The respawn replaces the shark: one of the same type exists, active and published.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Shark>());
        // After 115 more frames the camera must be within 10 units of the new shark.
        Engine.Run(115);
        shark = published.Data;
        Assert.InRange(Vector3.Distance(UnityEngine.Object.FindObjectOfType<CameraFollow>().transform.position, shark.transform.position), 0f, 10f);
    }

    [Fact]
    public void TheOnScreenLogShowsLogLinesExceptTheIgnoredMessages()
    {
        StartAtFrontend();
        // Finds a Text holding exactly this line under a parent named Entries, or null when there
        // is none.
        Func<string, Text> entry = line => UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == line && t.transform.parent != null && t.transform.parent.name == "Entries");
        Debug.Log("before the toggle");
        // Before F3 the log line exists but is hidden.
        Assert.False(entry("before the toggle").enabled);

        TestGame.Press(KeyCode.F3);
        Debug.Log("after the toggle");
        Assert.True(entry("after the toggle").enabled);
        // IgnoreMessageLog gives the level's unanswered ResetToStartPosition a silent receiver.
        Assert.Null(entry("No recipient registered for message (ResetToStartPosition)"));
        // An id with no receiver, here -5, must still show its line.
        MessageSystem.Send((Message.ID)(-5), null);
        Assert.NotNull(entry("No recipient registered for message (-5)"));
        // After 610 frames the line has left the log.
        Engine.Run(610);
        Assert.Null(entry("after the toggle"));
    }

    [Fact]
    public void TheDebugScreenshotIsSavedUnderThePersistentFolderNamedByItsTime()
    {
        TestGame.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "debug-screenshot");
        Engine.PersistentDataPath = folder;
        Directory.CreateDirectory(folder);
        // The folder is emptied first, so Single below sees only the new screenshot.
        foreach (string old in Directory.GetFiles(folder))
        {
            File.Delete(old);
        }
        DebugManager.TakeScreenshot();
        // The file name must end in a dash, a year-month-day date, an underscore, six time digits,
        // a dot, three digits and .png.
        Assert.Matches(@"-\d{4}-\d\d-\d\d_\d{6}\.\d{3}\.png$", Directory.GetFiles(folder, "*.png").Single());
    }

    [Fact]
    public void TheToolsGridIsBuiltOnAWorkerAndAnimatedOnTheMainThreadThenThroughJobs()
    {
        TestGame.Reset();
        Example.Program.Start(Example.Tools.SceneName);
        Mesh mesh = GameObject.Find("Grid").GetComponent<MeshFilter>().mesh;
        // Sleep gives the worker time; the grid counts as built once its mesh holds 9 vertices,
        // within 200.
        Assert.True(TestGame.RunUntil(() => { Thread.Sleep(1); return mesh.vertices.Length == 9; }, 200));
        float y = mesh.vertices[0].y;
        Engine.Run(10);
        // Ten frames later the first vertex height must have changed, so the grid is animated.
        Assert.NotEqual(y, mesh.vertices[0].y);

        TestGame.Press(KeyCode.Space);
        y = mesh.vertices[0].y;
        // After Space the first vertex must move again, which the test name credits to jobs.
        Assert.True(TestGame.RunUntil(() => { Thread.Sleep(1); return mesh.vertices[0].y != y; }, 200));
    }

    [Fact]
    public void TheToolsGridIsLeftAloneUntilItsWorkerHasBuiltIt()
    {
        TestGame.Reset();
        // Busy workers hold the grid's creation job back for the first frames.
        var busy = new ManualResetEvent(false);
        // Fifty pool items block on busy, so the grid's creation job cannot start during the first
        // five frames.
        for (int i = 0; i < 50; i++)
        {
            ThreadPool.QueueUserWorkItem(_ => busy.WaitOne());
        }
        var errors = new List<string>();
        // Collects only exceptions written to the log.
        Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
        Example.Program.Start(Example.Tools.SceneName);
        Mesh mesh = GameObject.Find("Grid").GetComponent<MeshFilter>().mesh;
        Engine.Run(5);
        busy.Set();
        // While unbuilt the mesh must stay empty and nothing may throw; once released, its 9
        // vertices must appear.
        Assert.Empty(errors);
        Assert.Empty(mesh.vertices);
        Assert.True(TestGame.RunUntil(() => { Thread.Sleep(1); return mesh.vertices.Length == 9; }, 200));
    }

    [Fact]
    public void JobManagerRunsJobsOnWorkersAndCallsBackOnTheMainThreadWithSuccessOrFailure()
    {
        TestGame.Reset();
        new GameObject("Jobs").AddComponent<Multithread2>();
        var results = new Dictionary<int, JobResult>();
        var callbackThreads = new List<int>();
        int worker = 0;
        Action<int, JobResult> done = (id, result) => { results[id] = result; callbackThreads.Add(Thread.CurrentThread.ManagedThreadId); };
        int good = MT.JobManager.AddJob("good", () => worker = Thread.CurrentThread.ManagedThreadId, done);
        int bad = MT.JobManager.AddJob("bad", () => { throw new InvalidOperationException(); }, done);
        // The 200 ms sleep lets both jobs finish on workers, but no callback may run before the
        // main thread steps.
        Thread.Sleep(200);
        Assert.Empty(results);

        Engine.Step();
        // A job that returns gives Success, one that throws gives Failure; both callbacks run on
        // the main thread, and the good job ran on another thread.
        Assert.Equal(JobResult.Success, results[good]);
        Assert.Equal(JobResult.Failure, results[bad]);
        Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, worker);
        Assert.All(callbackThreads, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t));
        // Only the main thread may add jobs.
        int fromWorker = 0;
        var thread = new Thread(() => fromWorker = MT.JobManager.AddJob("late", () => { }));
        thread.Start();
        thread.Join();
        // AddJob called from a worker thread returns -1.
        Assert.Equal(-1, fromWorker);
        // A callback that throws is logged; it and the others each run once.
        int throws = 0, calls = 0;
        MT.JobManager.AddJob("throws", () => { }, (id, result) => { throws++; throw new InvalidOperationException(); });
        MT.JobManager.AddJob("after", () => { }, (id, result) => calls++);
        Thread.Sleep(200);
        // The sleep and three frames give both jobs time to finish and call back; each callback
        // must run once, even though the first throws.
        Engine.Run(3);
        Assert.Equal(1, throws);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TheJobQueueRunsNoMoreThreadsThanItsCapAndCallsEachJobBack()
    {
        TestGame.Reset();
        var queue = new GameObject("Multithread").AddComponent<OBTARIX.Multithread.Multithread>();
        // cap is two below the processor count, at least 1: 8 processors give 6, 2 give 1.
        int cap = Math.Max(1, SystemInfo.processorCount - 2);
        int running = 0, most = 0;
        var release = new ManualResetEvent(false);
        var results = new List<JobResult>();
        // cap + 2 jobs block on release and count how many run at once; most is updated under a
        // lock.
        for (int i = 0; i < cap + 2; i++)
        {
            queue.AddJob(() =>
            {
                int now = Interlocked.Increment(ref running);
                lock (results) most = Math.Max(most, now);
                release.WaitOne();
                Interlocked.Decrement(ref running);
            }, (id, result) => results.Add(result));
        }
        // The failing job is queued last, so it waits for a free slot.
        queue.AddJob(() => { throw new InvalidOperationException(); }, (id, result) => results.Add(result));
        Thread.Sleep(200);
        Engine.Step();
        // Exactly cap jobs may run while the others wait.
        Assert.Equal(cap, running);

        release.Set();
        // Once released, all cap + 3 callbacks must come within 2000: cap + 2 successes and one
        // failure, with no more than cap ever running together.
        Assert.True(TestGame.RunUntil(() => { Thread.Sleep(1); return results.Count == cap + 3; }, 2000));
        Assert.Equal(cap, most);
        Assert.Equal(cap + 2, results.Count(r => r == JobResult.Success));
        Assert.Single(results, JobResult.Failure);
    }

    [Fact]
    public void MTRandomAndTimeAnswerFromAnyThread()
    {
        TestGame.Reset();
        new GameObject("Jobs").AddComponent<Multithread2>();
        Engine.Run(30);
        var shared = new MT.Random();
        var values = new List<float>();
        float time = -1f;
        var threads = Enumerable.Range(0, 4).Select(i => new Thread(() =>
        {
            for (int k = 0; k < 1000; k++)
            {
                float a = MT.Rand.Range(2f, 3f), b = shared.Range(5, 7), c = MT.Rand.Value;
                // Values are stored three at a time under the lock, so a position mod 3 shows
                // which call gave it.
                lock (values) values.AddRange(new[] { a, b, c });
            }
            time = MT.Time.time;
        })).ToList();
        threads.ForEach(t => t.Start());
        threads.ForEach(t => t.Join());
        Assert.All(values.Where((v, i) => i % 3 == 0), v => Assert.InRange(v, 2f, 3f));
        // The integer Range(5, 7) must give only 5 and 6, and both must occur.
        Assert.Equal(new[] { 5f, 6f }, values.Where((v, i) => i % 3 == 1).Distinct().OrderBy(v => v));
        Assert.All(values.Where((v, i) => i % 3 == 2), v => Assert.InRange(v, 0f, 1f));
        // The time read on the workers must equal the main thread's Time.time, as no frame runs
        // between.
        Assert.Equal(Time.time, time);
    }

    static bool Shows(string chunk)
    {
        // Reads the chunk's own active flag under the World root of the main level, not whether
        // its parents are active.
        return Example.Build.SceneRoots[Example.MainLevel.SceneName].Single(r => r.name == "World").transform.Find(chunk).gameObject.activeSelf;
    }

    [Fact]
    public void OcclusionShowsTheWorldChunksAroundTheCameraAsItMoves()
    {
        StartAtFrontend();
        Transform camera = Camera.main.transform;
        Assert.True(Shows("Kelp Forest"));
        Assert.False(Shows("Shipwreck") || Shows("Deep Trench"));
        // At the start Kelp Forest is shown, the two other chunks and the far seabed renderer are
        // not.
        Assert.False(GameObject.Find("Seabed Far").GetComponent<MeshRenderer>().enabled);

        // At the front end Gameplay pins the player (and the camera on it) to a point: move that point.
        var pin = (Transform)typeof(Gameplay).GetField("m_pointToForce", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(UnityEngine.Object.FindObjectOfType<Gameplay>());
        // The private pin read by reflection is moved to (-250, 0, 300).
        pin.position = new Vector3(-250f, 0f, 300f);
        Engine.Run(4);
        // Four frames later the camera's x must be -250 to one decimal place, and the shown chunks
        // and seabed renderers must have swapped.
        Assert.Equal(-250f, camera.position.x, 1);
        Assert.True(Shows("Shipwreck"));
        Assert.False(Shows("Kelp Forest"));
        Assert.True(GameObject.Find("Seabed Far").GetComponent<MeshRenderer>().enabled);
        Assert.False(GameObject.Find("Seabed Near").GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void AFlockWhoseFishReachIntoAShownCellWaitsInLimboUntilNoneDo()
    {
        StartArcadeAtCheats(new DataRef<Shark>());
        // flocksInLimbo is private, read by reflection from the manager singleton.
        var limbo = (List<FishFlock>)typeof(OcclusionManager).GetField("flocksInLimbo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(GameSingleton<OcclusionManager>.Instance);
        Func<string, GameObject> flock = name => Example.Build.SceneRoots[Example.MainLevel.SceneName].Single(r => r.name == "Flocks").transform.Find(name).gameObject;
        FishFlock sardines = flock("SardineFlock").GetComponentInChildren<FishFlock>();

        // Reef Edge (-200, 40): the cells x 0..100 go, x -100..0 stay; the sardines (root at x 0) have fish at x < 0, the puffers none.
        Choose("Teleport");
        Choose("Reef Edge");
        // The sardines must enter limbo within 120 frames, still be there 60 frames later and stay
        // active, while the puffers are deactivated.
        Assert.True(TestGame.RunUntil(() => limbo.Contains(sardines), 120));
        Engine.Run(60);
        Assert.Contains(sardines, limbo);
        Assert.True(flock("SardineFlock").activeSelf);
        Assert.False(flock("PufferFlock").activeSelf);

        // Wreck (-250, 300): no shown cell holds a sardine any more.
        TestGame.Press(KeyCode.LeftArrow);
        Engine.Step();
        Choose("Teleport");
        Choose("Wreck");
        // Within 120 frames the sardines are deactivated and have left limbo.
        Assert.True(TestGame.RunUntil(() => !flock("SardineFlock").activeSelf, 120));
        Assert.DoesNotContain(sardines, limbo);
    }

    [Fact]
    public void AnOcclusionRootGoesToTheCellWhoseTriggerHoldsIt()
    {
        StartAtFrontend();
        var manager = GameSingleton<OcclusionManager>.Instance;
        Assert.NotNull(manager);
        // true includes inactive triggers; there must be 8 × 4 × 8 = 256 of them.
        var triggers = manager.GetComponentsInChildren<OcclusionTrigger>(true);
        Assert.Equal(8 * 4 * 8, triggers.Length);
        var cells = typeof(OcclusionManager).GetField("m_occlusionData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Two points near opposite corners and one inside; Single requires exactly one trigger box
        // to hold each.
        foreach (Vector3 p in new[] { new Vector3(-399f, -199f, -399f), new Vector3(150f, 20f, -30f), new Vector3(399f, 199f, 399f) })
        {
            var root = new GameObject("Root");
            root.transform.position = p;
            manager.AddOcclusionRoot(ref root);
            var holding = triggers.Single(t => t.GetComponent<BoxCollider>().bounds.Contains(p));
            // Each cell's m_objectList is read by reflection, indexed by the holding trigger's
            // Index.
            var lists = ((Array)cells.GetValue(manager)).Cast<object>().Select(d => (List<GameObject>)d.GetType().GetField("m_objectList").GetValue(d)).ToList();
            Assert.Contains(root, lists[holding.Index]);
        }

        // A grid centred away from the origin too.
        var shifted = new GameObject("ShiftedOcclusion");
        // m_occlusionCentrePos is set while the object is inactive, so it is in place before the
        // manager is activated.
        shifted.SetActive(false);
        var other = Example.Build.Set(shifted.AddComponent<OcclusionManager>(), "m_occlusionCentrePos", new Vector3(1000f, 0f, 0f));
        shifted.SetActive(true);
        var far = new GameObject("Root");
        far.transform.position = new Vector3(1100f, 50f, 50f);
        other.AddOcclusionRoot(ref far);
        var farHolding = other.GetComponentsInChildren<OcclusionTrigger>(true).Single(t => t.GetComponent<BoxCollider>().bounds.Contains(far.transform.position));
        var farLists = ((Array)cells.GetValue(other)).Cast<object>().Select(d => (List<GameObject>)d.GetType().GetField("m_objectList").GetValue(d)).ToList();
        Assert.Contains(far, farLists[farHolding.Index]);
    }

    [Fact]
    public void JsonMeshHandlerMergesEqualVerticesAndKeepsTheirFrames()
    {
        JsonMeshHandler mesh = Example.Tools.ReadJsonMesh("JsonMesh");
        Assert.Equal(new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(0f, 1f, 0f) }, mesh.Vertices);
        // The vertex (1, 1, 0) is the third unique one, index 2.
        Assert.Equal(2, mesh.GetUniqueIndexFromInitial(new Vector3(1f, 1f, 0f)));
        var placed = new Vector3[5];
        mesh.UpdateVertices(ref placed, 1, 0, Matrix4x4.TRS(new Vector3(0f, 10f, 0f), Quaternion.identity, Vector3.one));
        // The TRS moves y up by 10, so the vertex lands in slot 3 as (1, 11, 0.2).
        Assert.Equal(new Vector3(1f, 11f, 0.2f), placed[3]);
        // Two positions with the same hash code (y of opposite signs) stay two vertices.
        var sides = new JsonMeshHandler();
        sides.DigestVertexData(0, new Vector3(0f, 0.5f, 0f), Vector2.zero, Vector3.back);
        sides.DigestVertexData(1, new Vector3(0f, -0.5f, 0f), Vector2.zero, Vector3.back);
        // The second position keeps its own index, 1, rather than merging with the first.
        Assert.Equal(1, sides.GetUniqueIndexFromInitial(new Vector3(0f, -0.5f, 0f)));
    }

    [Fact]
    public void TheDownKeySlowsThePrototypeAndRollingTheHeadTurnsIt()
    {
        TestGame.Reset();
        Example.Program.Start(Example.Tools.SceneName);
        Transform player = GameObject.Find("Player").transform;
        // S is held and the head rolled 30 degrees for 60 frames.
        Example.Program.Command("hold S");
        Example.Program.Command("head 0 0 30");
        Engine.Run(60);
        // The prototype's speed must drop to 5.
        Assert.Equal(5f, player.GetComponent<HSVR.CameraController>().NormalSpeed);
        // Tilted 30 deg to the left, the rig turns left at a third of its roll speed (100 deg/s).
        Assert.InRange(Mathf.DeltaAngle(0f, player.eulerAngles.y), -36f, -30f);
    }

    [Fact]
    public void TheToolsScenePrototypeFliesWhereTheHeadLooksAndTheSharkFollowsWithItsTail()
    {
        TestGame.Reset();
        Example.Program.Start(Example.Tools.SceneName);
        Transform player = GameObject.Find("Player").transform, shark = GameObject.Find("Shark").transform, tail = shark.Find("Tail");
        Engine.HeadRotation = Quaternion.Euler(0f, 90f, 0f);
        Example.Program.Command("hold UpArrow");
        var swing = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            Engine.Step();
            // Angles above 180 are shifted down by 360, so the tail's swing reads as signed
            // degrees.
            swing.Add(tail.localEulerAngles.y > 180f ? tail.localEulerAngles.y - 360f : tail.localEulerAngles.y);
        }
        // With the head turned 90 degrees the prototype flies along +x, with z near 0.
        Assert.Equal(15f, player.GetComponent<HSVR.CameraController>().NormalSpeed);
        // The up arrow eases the Vertical axis to 1 within a third of a second: speed 10 to 15.
        Assert.InRange(player.position.x, 13f, 14.5f);
        Assert.InRange(Mathf.Abs(player.position.z), 0f, 0.01f);
        // The shark must stay within 2 units of the target tagged SharkTargetTransform, and its
        // tail must swing past 10 degrees each way.
        Assert.InRange(Vector3.Distance(shark.position, GameObject.FindWithTag("SharkTargetTransform").transform.position), 0f, 2f);
        Assert.True(swing.Max() > 10f && swing.Min() < -10f);

        // The mesh tools' objects: saved lightmap indices, merged probes.
        Assert.Equal(3, GameObject.Find("Rock").GetComponent<Renderer>().lightmapIndex);
        // SendMessage calls MergeProbeGroups by name on that object.
        GameObject.Find("LightProbeMerge").SendMessage("MergeProbeGroups");
        Assert.Equal("(5.0, 0.0, -1.0) (5.0, 1.0, 0.0) (0.0, 0.0, 11.0)",
            string.Join(" ", GameObject.Find("Merged Probes").GetComponent<LightProbeGroup>().probePositions));
    }
}
