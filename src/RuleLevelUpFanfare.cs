/*
 * Triggers the level-up fanfare around a shark change during play. The start and end game messages
 * bound the active period. A spawn of any type except START sends the fanfare trigger and arms a
 * flag; the next NewShark message sends it again with the new shark sound and disarms the flag. A
 * NewShark without a spawn before it during play therefore plays nothing.
 */
using UnityEngine;
using System;

[RuleAttribute(IRule.Type.LevelUpFanfare)]
public class RuleLevelUpFanfare : Rule<RuleLevelUpFanfare>
{
    /// <summary>
    /// Armed by a qualifying spawn and cleared by the NewShark that follows, so each spawn gives at
    /// most one new shark sound.
    /// </summary>
    private bool m_canSendMessage;
    /// <summary>
    /// True between the StartGame and EndGame messages.
    /// </summary>
    private bool m_gameStarted;

    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.Receive<Message.Action>(Message.ID.SpawnShark, OnSpawnShark);
        MessageSystem.Receive<Message.Action>(Message.ID.NewShark, OnNewShark);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SpawnShark, OnSpawnShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.NewShark, OnNewShark);
    }

    private void OnSpawnShark(Message.ID message, Message.Payload payload)
    {
        if (!m_gameStarted)
        {
            // The respawning of the current shark when the game is restarting should not trigger the level up fanfare
            return;
        }

        var sharkMessage = payload as Message.Payload.SpawnShark;
        if (sharkMessage != null && sharkMessage.Type != Shark.SharkType.START)
        {
            m_canSendMessage = true;
            MessageSystem.Send(Message.ID.TriggerLevelUpFanfare);
        }
    }

    private void OnNewShark(Message.ID message, Message.Payload payload)
    {
        if (!m_gameStarted)
        {
            // The respawning of the current shark when the game is restarting should not trigger the level up fanfare
            return;
        }

        var sharkMessage = payload as Message.Payload.NewShark;
        if (sharkMessage != null && m_canSendMessage == true)
        {
            MessageSystem.Send(Message.ID.TriggerLevelUpFanfare);
            SFXSystem.Send(SFXSystem.AudioCue.NewShark);
            m_canSendMessage = false;
        }
    }

    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        m_gameStarted = true;
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_gameStarted = false;
    }
}
