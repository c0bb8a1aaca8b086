/*
 * Tracks experience toward unlocking the next shark and triggers the level-up when a threshold is
 * reached. Start builds a level list sorted by threshold and starting at the selected shark,
 * decides whether progress is still being tracked, and publishes the Experience object. The game
 * start coroutine then drops the current level so that index 0 holds the next threshold, and each
 * collection compares against it. Saved experience is written on level-up and at game end.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[RuleAttribute(IRule.Type.LevelUpExperience)]
internal class RuleExperienceLevelUp : Rule<RuleExperienceLevelUp>
{
    private Experience m_experience = new Experience();
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    private List<SharkLevels.SharkLevel> m_levels;
    private SharkLevels.SharkLevel m_currentLevel;
    /// <summary>
    /// False when saved experience already reaches the next threshold; collections and end-of-game
    /// saving are then ignored.
    /// </summary>
    private bool m_playingToUnlockNextShark;

    public override void Start()
    {
        m_levels = new List<SharkLevels.SharkLevel>(SharkLevels.Levels);
        // Sorts ascending by threshold, then drops leading entries whose type orders below the
        // selected shark's, so index 0 is the level being played.
        m_levels.Sort((a, b) => a.Experience.CompareTo(b.Experience));

        while (m_levels[0].Type < GameSingleton<Gameplay>.Instance.selectedShark.Type)
        {
            m_levels.RemoveAt(0);
        }

        m_currentLevel = m_levels[0];
        // With a single remaining level, the current one doubles as the next.
        var nextLevel = m_levels.Count > 1 ? m_levels[1] : m_currentLevel;
        if (SaveData.Instance.SharksExperience < nextLevel.Experience)
        {
            m_experience.Value = m_currentLevel.Experience;
            m_playingToUnlockNextShark = true;

            MessageSystem.Send(
                Message.ID.SendExperienceData, new Message.Payload.SendExperienceData(
                    nextLevel.Experience, m_currentLevel.Experience, m_experience.Value));
        }
        else
        {
            m_playingToUnlockNextShark = false;

            // Progress is not tracked here, so a fixed progress triple is sent instead of real
            // thresholds.
            MessageSystem.Send(Message.ID.SendExperienceData, 
                new Message.Payload.SendExperienceData(1.0f, 0.0f, 0.99f));
        }

        DataProvider.Provide<Experience>(m_experience);
        MessageSystem.Receive<Message.Action>(Message.ID.CollectExperience, OnExperienceCollected);
        MessageSystem.Receive<Message.Coroutine>(Message.ID.StartGame, OnGameStart);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnGameEnd);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Coroutine>(Message.ID.StartGame, OnGameStart);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnGameEnd);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectExperience, OnExperienceCollected);
    }

    private IEnumerator OnGameStart(Message.ID message, Message.Payload payload)
    {
        // Need to give other rules time to register the sharks data
        yield return null; 

        MessageSystem.Send(Message.ID.RelinkShark, 
            new Message.Payload.NewShark(GameSingleton<Gameplay>.Instance.selectedShark));

        // Drops the current level so m_levels[0] becomes the next threshold that
        // OnExperienceCollected checks; m_currentLevel keeps the dropped entry.
        m_levels.RemoveAt(0);

        MessageSystem.Send(Message.ID.NewShark, 
            new Message.Payload.NewShark(GameSingleton<Gameplay>.Instance.selectedShark));
    }

    private void OnGameEnd(Message.ID message, Message.Payload payload)
    {
        if (m_playingToUnlockNextShark)
        {
            SaveData.Instance.SharksExperience = m_experience.Value;
        }
    }

    private void OnExperienceCollected(Message.ID message, Message.Payload payload)
    {
        Message.Payload.CollectValue collectValue = payload as Message.Payload.CollectValue;
        if (collectValue != null && m_shark.IsValid == true &&
            m_shark.Data.IsAlive == true && m_playingToUnlockNextShark)
        {
            m_experience.Value += collectValue.Value;

            if (m_levels.Count > 0)
            {
                MessageSystem.Send(
                    Message.ID.SendExperienceData, new Message.Payload.SendExperienceData(
                        m_levels[0].Experience, m_currentLevel.Experience, m_experience.Value));
            }

            // At most one level is gained per collection. Take thresholds 0, 100 and 250 with the
            // list at [100, 250]: a total of 60 only updates progress with (100, 0, 60). A total
            // of 110 levels up, makes 100 current, leaves [250] and sends (250, 100, 110).
            if (m_levels.Count > 0 && m_experience.Value >= m_levels[0].Experience)
            {
                // In the demo only levels flagged Demo unlock; otherwise experience keeps building
                // past the threshold with no level-up.
                if (MainGame.IsFullGame || m_levels[0].Demo)
                {
                    SFXSystem.Send(SFXSystem.AudioCue.LevelUp);
                
                    var payloadNewShark =
                        new Message.Payload.SpawnShark(m_levels[0].Type);

                    MessageSystem.Send(Message.ID.LevelUp, payloadNewShark);
                    MessageSystem.Send(Message.ID.SpawnShark, payloadNewShark);

                    SaveData.Instance.SharksExperience = m_experience.Value;

                    if (m_levels.Count > 0)
                    {
                        m_currentLevel = m_levels[0];
                        m_levels.RemoveAt(0);
                    }

                    if (m_levels.Count > 0)
                    {
                        MessageSystem.Send(
                            Message.ID.SendExperienceData, new Message.Payload.SendExperienceData(
                                m_levels[0].Experience, m_currentLevel.Experience, m_experience.Value));
                    }
                    else
                    {
                        // No levels remain, so the current threshold is sent as both bounds.
                        MessageSystem.Send(
                            Message.ID.SendExperienceData, new Message.Payload.SendExperienceData(
                                m_currentLevel.Experience, m_currentLevel.Experience, m_experience.Value));
                    }
                }
            }
        }
    }
}
