/*
 * Counts shark spawns to report the shark size reached. The counter starts at -1, so the first
 * spawn makes it 0, and results receive it only once at least one spawn has happened; three spawns
 * report size 2.
 */
using UnityEngine;
using System;

[RuleAttribute(IRule.Type.CountSharkLevel)]
internal class RuleCountSharkLevel : Rule<RuleCountSharkLevel>
{
    private int m_sharkLevel = -1;

    public override void Start ()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.SpawnShark, OnNewShark);
        GameSingleton<ResultsManager>.Instance.UpdateResults += OnUpdateResults;
    }

    public override void Stop()
    {
        GameSingleton<ResultsManager>.Instance.UpdateResults -= OnUpdateResults;
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SpawnShark, OnNewShark);
    }

    private void OnNewShark(Message.ID message, Message.Payload payload)
    {
        m_sharkLevel++;
    }

    private void OnUpdateResults(ref ResultsManager.ResultsInfo info)
    {
        if (m_sharkLevel > -1)
        {
            info.AddSharkSize(m_sharkLevel);
        }
    }
}
