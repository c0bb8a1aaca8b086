/*
 * Unlocks sharks one at a time as missions complete. Start queues every shark type ranked after
 * the selected one; each LastMissionCompleted message skips types already unlocked and takes the
 * next, announcing it with a sound, a LevelUp message and a SpawnShark message, and making it the
 * current shark. Separately, each StartGame announces the selected shark through NewShark one
 * frame later.
 */
using System.Collections;
using System.Collections.Generic;

[Rule(IRule.Type.UnlockSharkWithMissions)]
class RuleUnlockSharkWithMissions : Rule<RuleUnlockSharkWithMissions>
{
    private List<Shark.SharkType> m_nextSharks = new List<Shark.SharkType>();

    public override void Start()
    {
        // START is inclusive and MAX exclusive; only types above the selected one enter the queue,
        // in ascending order, so selected type 2 with MAX 5 queues 3 and 4.
        for(int i=(int)Shark.SharkType.START; i<(int)Shark.SharkType.MAX; ++i)
        {
            if(i > (int)GameSingleton<Gameplay>.Instance.selectedShark.Type)
                m_nextSharks.Add((Shark.SharkType)(i));
        }

        MessageSystem.Receive<Message.Action>(Message.ID.LastMissionCompleted, OnLastMissionCompleted);
        MessageSystem.Receive<Message.Coroutine>(Message.ID.StartGame, OnGameStart);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.LastMissionCompleted, OnLastMissionCompleted);
        MessageSystem.StopReceiving<Message.Coroutine>(Message.ID.StartGame, OnGameStart);
    }

    private IEnumerator OnGameStart(Message.ID message, Message.Payload payload)
    {
        // Waits one frame, so NewShark is sent after the StartGame dispatch instead of during it.
        yield return null;
        MessageSystem.Send(Message.ID.NewShark, new Message.Payload.NewShark(GameSingleton<Gameplay>.Instance.selectedShark));
    }

    private void OnLastMissionCompleted(Message.ID message, Message.Payload payload)
    {
        // Sharks already unlocked, in an earlier session or by levelling up, are passed over.
        while (m_nextSharks.Count > 0 && SaveData.Instance.IsSharkUnlocked(m_nextSharks[0]))
            m_nextSharks.RemoveAt(0);

        if (m_nextSharks.Count > 0)
        {
            if (!SaveData.Instance.IsSharkUnlocked(m_nextSharks[0]))
            {
                SFXSystem.Send(SFXSystem.AudioCue.LevelUp, null);
                Message.Payload spawnShark = new Message.Payload.SpawnShark(m_nextSharks[0]);

                // One payload object goes to both messages; RuleUnlockShark's LevelUp handler is
                // what saves the unlock.
                MessageSystem.Send(Message.ID.LevelUp, spawnShark);
                MessageSystem.Send(Message.ID.SpawnShark, spawnShark);
                GameSingleton<Gameplay>.Instance.currentShark = m_nextSharks[0];
                // Dequeued so the next completed mission moves on to the following type.
                m_nextSharks.RemoveAt(0);
            }
        }
    }

}
