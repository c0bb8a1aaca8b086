// The game-mode prefabs "Arcade" and "Explore": which rules each mode plays by (GameMode.m_rules, RuleSpec[]).
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static class GameModes
    {
        /// <summary>Seconds an arcade game lasts.</summary>
        public const float ArcadeTime = 90f;

        /// <summary>The mode templates for Gameplay.m_gameModes (its StartGame picks one by name).</summary>
        public static GameMode[] Build()
        {
            return new[]
            {
                Mode("Arcade",
                    IRule.Type.LevelUpExperience, 0f, IRule.Type.FishFood, 5f, IRule.Type.FishDamage, 0f,
                    IRule.Type.TimeLimit, ArcadeTime, IRule.Type.CountScore, 0f, IRule.Type.CountDistance, 0f,
                    IRule.Type.CountFishEaten, 0f, IRule.Type.CountSharkLevel, 0f,
                    IRule.Type.LevelUpFanfare, 0f, IRule.Type.UnlockShark, 0f, IRule.Type.Boost, 1f,
                    IRule.Type.LookRotate, 1f, IRule.Type.Agro, 0f, IRule.Type.OutOfBounds, 0f, IRule.Type.HUDOverlay, 0f,
                    IRule.Type.TargetReticule, 0f, IRule.Type.DemoTimeLimit, 60f, IRule.Type.LogGameplay, 0f),
                Mode("Explore",
                    IRule.Type.UnlockSharkWithMissions, 0f, IRule.Type.LevelUpDiscovery, 0f, IRule.Type.UnlockShark, 0f,
                    IRule.Type.DisableHUDInExplore, 0f, IRule.Type.ShowLocationName, 0f, IRule.Type.CanExit, 0f,
                    IRule.Type.LookRotate, 1f, IRule.Type.RollRotate, 0.5f, IRule.Type.CameraLook, 0f, IRule.Type.SharkDistance, 8f,
                    IRule.Type.Boost, 1f, IRule.Type.OutOfBounds, 0f, IRule.Type.HUDOverlay, 0f, IRule.Type.CameraThroughObject, 0f,
                    IRule.Type.CountTotalGameTime, 0f, IRule.Type.CountFishEaten, 0f,
                    IRule.Type.RuleNoDrainDamage, 0f, IRule.Type.FakeFishDamage, 0f),
            };
        }

        // A template object named after the mode, holding a GameMode with the rules (type, float value pairs).
        static GameMode Mode(string name, params object[] rules)
        {
            var specs = new GameMode.RuleSpec[rules.Length / 2];
            for (int i = 0; i < specs.Length; i++)
            {
                specs[i] = new GameMode.RuleSpec { Type = (IRule.Type)rules[2 * i], FloatValue = (float)rules[2 * i + 1] };
            }
            return Engine.Asset(() => Set(Add<GameMode>(new GameObject(name)), "m_rules", specs));
        }
    }
}
