/*
 * Boots the game and checks the splash state, music, skipping and main-menu labels. It also
 * exercises the canvas fader, the message system and the data provider apart from the boot. Each
 * test begins with TestGame.Start or TestGame.Reset. The worker-thread tests Join their thread
 * before stepping, so its Send has returned before the main thread checks what was delivered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    /// <summary>
    /// True when any Text in the scene holds exactly this string; a label that only contains it
    /// does not count.
    /// </summary>
    static bool Shows(string text)
    {
        return Object.FindObjectsOfType<Text>().Any(t => t.text == text);
    }

    [Fact]
    public void BootPlaysTheSplashThenShowsTheMainMenuWithFrontEndMusic()
    {
        TestGame.Start();
        // Thirty frames in, the game must still be in its splash state with a source playing the
        // loading music.
        Engine.Run(30);
        Assert.Equal(MainGame.GameState.Splash, TestGame.State);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "LoadingMusic");

        // RunUntil must report that the front end was reached; the labels and front-end music are
        // checked 120 frames later, not on the frame the state changes.
        Assert.True(TestGame.RunUntil(() => TestGame.State == MainGame.GameState.Frontend));
        Engine.Run(120);
        Assert.True(Shows("Arcade") && Shows("Explore") && Shows("Help"));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "FrontEndMusic");
    }

    [Fact]
    public void SpaceSkipsTheSplashItemThatWaitsForInput()
    {
        TestGame.Start();
        int straight = 0;
        // straight counts how often the condition is evaluated on a run with no key pressed, the
        // baseline for the skipped run below.
        Assert.True(TestGame.RunUntil(() => { straight++; return TestGame.State == MainGame.GameState.Frontend; }));

        TestGame.Start();
        Engine.Run(700);
        TestGame.Press(KeyCode.Space);
        // skipped starts at 701, covering the 700 frames run before the press and one more, so
        // both counts measure from the start.
        int skipped = 701;
        Assert.True(TestGame.RunUntil(() => { skipped++; return TestGame.State == MainGame.GameState.Frontend; }));
        // The skip must save more than 60: with straight at 1000, skipped must be at most 939.
        Assert.True(skipped < straight - 60);
    }

    [Fact]
    public void AFadeReachesItsEndValueAndCallsBackOnce()
    {
        TestGame.Reset();
        var go = new GameObject("Fade");
        var group = go.AddComponent<CanvasGroup>();
        var fader = go.AddComponent<CanvasGroupFader>();
        // The fader's private m_canvasGroup is set by reflection to the group added above, so the
        // fade writes into a CanvasGroup the test can read.
        typeof(CanvasGroupFader).GetField("m_canvasGroup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(fader, group);
        int calls = 0;
        // A fade from 0 to 1 over 0.5: 15 frames in, alpha must lie between its ends (0.3 to 0.7);
        // 60 frames later it must be exactly 1, with the callback run once.
        fader.Fade(0f, 1f, 0.5f, () => calls++);
        Engine.Run(15);
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        Engine.Run(60);
        Assert.Equal(1f, group.alpha);
        Assert.Equal(1, calls);

        // This fade back to 0 is cut off after 10 frames by a fade from the current alpha to 1;
        // its callback, which adds 10, must never run, so calls stays 1.
        fader.Fade(1f, 0f, 1f, () => calls += 10);
        Engine.Run(10);
        fader.Fade(fader.CurrentValue(), 1f, 0.2f);
        Engine.Run(60);
        Assert.Equal(1f, group.alpha);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void AMessageReachesEachReceiverAndNotARemovedOne()
    {
        TestGame.Reset();
        var got = new List<string>();
        Message.Action first = (id, payload) => got.Add("first " + id);
        Message.Action second = (id, payload) => got.Add("second " + id);
        // Both receivers of one id are called, in the order they registered, by the time the step
        // ends.
        MessageSystem.Receive(Message.ID.DebugTeleport, first);
        MessageSystem.Receive(Message.ID.DebugTeleport, second);
        MessageSystem.Send(Message.ID.DebugTeleport);
        Engine.Step();
        Assert.Equal(new[] { "first DebugTeleport", "second DebugTeleport" }, got);

        got.Clear();
        // Once first is removed, only second answers; second is removed before the assertion, so a
        // failing assertion cannot leave it registered.
        MessageSystem.StopReceiving(Message.ID.DebugTeleport, first);
        MessageSystem.Send(Message.ID.DebugTeleport);
        Engine.Step();
        MessageSystem.StopReceiving(Message.ID.DebugTeleport, second);
        Assert.Equal(new[] { "second DebugTeleport" }, got);
    }

    [Fact]
    public void AMessageFromAWorkerThreadArrivesOnTheNextFrameOnTheMainThread()
    {
        TestGame.Reset();
        // A send with false as third argument is made and stepped before the receiver exists, so
        // it cannot reach the list below.
        MessageSystem.Send(Message.ID.DebugTeleport, null, false);
        Engine.Step();
        int mainThread = Thread.CurrentThread.ManagedThreadId;
        var threads = new List<int>();
        Message.Action receiver = (id, payload) => threads.Add(Thread.CurrentThread.ManagedThreadId);
        MessageSystem.Receive(Message.ID.DebugTeleport, receiver);

        // Join ensures the worker's Send has returned; the receiver must not have run yet, and
        // must run once, on the main thread, when the next frame is stepped.
        var worker = new Thread(() => MessageSystem.Send(Message.ID.DebugTeleport));
        worker.Start();
        worker.Join();
        Assert.Empty(threads);
        Engine.Step();
        MessageSystem.StopReceiving(Message.ID.DebugTeleport, receiver);
        Assert.Equal(new[] { mainThread }, threads);
    }

    [Fact]
    public void AfterAWorkersFirstMessageTheMainThreadsMessagesStillArriveAtOnce()
    {
        TestGame.Reset();
        // Even after a worker has sent, a Send made on the main thread must reach the receiver at
        // once, with no step between.
        var worker = new Thread(() => MessageSystem.Send(Message.ID.DebugTeleport, null, false));
        worker.Start();
        worker.Join();
        int mainThread = Thread.CurrentThread.ManagedThreadId;
        var threads = new List<int>();
        Message.Action receiver = (id, payload) => threads.Add(Thread.CurrentThread.ManagedThreadId);
        MessageSystem.Receive(Message.ID.DebugTeleport, receiver);
        MessageSystem.Send(Message.ID.DebugTeleport);
        MessageSystem.StopReceiving(Message.ID.DebugTeleport, receiver);
        Assert.Equal(new[] { mainThread }, threads);
    }

    [Fact]
    public void AWorkersMessageWhoseReceiverThrowsIsDeliveredOnceAndTheNextOneStillArrives()
    {
        TestGame.Reset();
        MessageSystem.Send(Message.ID.DebugTeleport, null, false);
        Engine.Step();
        var got = new List<string>();
        Message.Action receiver = (id, payload) =>
        {
            got.Add(id.ToString());
            // Only DebugTeleport makes the receiver throw.
            if (id == Message.ID.DebugTeleport) throw new System.InvalidOperationException("receiver failed");
        };
        MessageSystem.Receive(Message.ID.DebugTeleport, receiver);
        MessageSystem.Receive(Message.ID.Explosion, receiver);
        var worker = new Thread(() => { MessageSystem.Send(Message.ID.DebugTeleport); MessageSystem.Send(Message.ID.Explosion); });
        worker.Start();
        worker.Join();
        // Over three frames DebugTeleport must be delivered exactly once despite throwing, and the
        // Explosion sent after it must still arrive.
        Engine.Run(3);
        MessageSystem.StopReceiving(Message.ID.DebugTeleport, receiver);
        MessageSystem.StopReceiving(Message.ID.Explosion, receiver);
        Assert.Equal(new[] { "DebugTeleport", "Explosion" }, got);
    }

    /// <summary>
    /// A type private to the tests, so no game code registers for it or provides it.
    /// </summary>
    class Published { }

    [Fact]
    public void DataIsStillProvidedAfterItsLastHandlerUnregistered()
    {
        System.Action<object> handler = data => { };
        // Unregistering the only handler must not drop the type: data provided afterwards must
        // come back as the same instance through a new DataRef.
        DataProvider.RegisterInterest(typeof(Published), handler);
        DataProvider.UnregisterInterest(typeof(Published), handler);
        var published = new Published();
        DataProvider.Provide(published);
        Assert.Same(published, new DataRef<Published>().Data);
    }
}
