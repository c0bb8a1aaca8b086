// Starts the game as the example does, with a clean engine and a save folder of its own.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    /// <summary>Resets the engine, then registers the example's scenes and boots at GameEntry (seeding the fish's random source).</summary>
    public static void Start()
    {
        Reset();
        Example.Program.Start();
    }

    /// <summary>A clean engine with no scene; the log stays off the console.</summary>
    public static void Reset()
    {
        Engine.Reset();
        Engine.LogToConsole = false;
        Engine.OnQuit = () => { };
        Engine.HeadRotation = Quaternion.identity;
        // Each test draws the engine's random numbers from the seed that a new process starts with.
        UnityEngine.Random.InitState(12345);
        // The published shark is a static of the game's: one left by an earlier test went with its scene.
        DataProvider.Provide<Shark>(null);
        // A new process starts with no receivers; some are only removed when a game ends.
        foreach (string map in new[] { "s_receivers", "s_coroutineReceivers" })
        {
            ((System.Collections.IDictionary)typeof(MessageSystem).GetField(map, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        }
        // A new process starts with an empty cheat list; the game loads its level, and so its CheatManager, once per process.
        ((System.Collections.IList)typeof(CheatMenu).GetField("m_optionList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CheatMenu.Menu)).Clear();
        // A boundary turn that a game's end cut short leaves the colliders' shared flag set.
        foreach (Type type in new[] { typeof(OutOfBoundsCollider), typeof(OutOfBoundsOuterCollider) })
        {
            type.GetField("m_actionInProgress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        }
    }

    /// <summary>Runs frames until the condition holds; false if it never did within maxFrames.</summary>
    public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return true;
            }
            Engine.Step();
        }
        return condition();
    }

    /// <summary>Whether the example's `screen` shows the text as the player sees it (near enough, not faded out).</summary>
    public static bool Sees(string text)
    {
        TextWriter console = Console.Out;
        var screen = new StringWriter();
        Console.SetOut(screen);
        try
        {
            Example.Program.Command("screen");
        }
        finally
        {
            Console.SetOut(console);
        }
        return screen.ToString().Contains("\"" + text + "\"");
    }

    /// <summary>Presses a key for one frame.</summary>
    public static void Press(KeyCode key)
    {
        Example.Program.Command("key " + key);
    }

    public static MainGame.GameState State
    {
        get { return GameSingleton<MainGame>.Instance.CurrentState; }
    }
}
