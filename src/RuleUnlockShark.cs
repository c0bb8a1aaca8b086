/*
 * While active, records the shark type carried by each LevelUp message's SpawnShark payload as
 * unlocked in SaveData.
 */
using UnityEngine;

[Rule(IRule.Type.UnlockShark)]
class RuleUnlockShark : Rule<RuleUnlockShark>
{
    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.LevelUp, OnLevelUp);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.LevelUp, OnLevelUp);
    }

    private void OnLevelUp(Message.ID message, Message.Payload payload)
    {
        var spawnShark = payload as Message.Payload.SpawnShark;
        // Other payload types are ignored; RuleUnlockSharkWithMissions sends LevelUp with a
        // SpawnShark payload.
        if (spawnShark != null)
        {
            SaveData.Instance.UnlockShark(spawnShark.Type);
        }
    }
}
