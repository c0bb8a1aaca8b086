/*
 * A hidden boundary box that reacts when something enters it while facing against the box's right
 * axis. A Force180 box requests a forced turn and warns the player, and a Warning box only warns.
 * A static flag shared by every instance blocks further reactions after a turn request until a
 * FinishedRotatingShark message clears it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class OutOfBoundsCollider : Collidable
{
    [SerializeField] private Types                  m_type = Types.Warning;
    [SerializeField] private Vector3                m_exitPosOffset;
    [SerializeField] private Renderer               m_render;

    private static bool                             m_actionInProgress;

    protected enum Types
    {
        Force180,
        Warning
    }

    private Transform m_transform;

    #region Collidable

    protected override void Awake()
    {
        base.Awake();
        m_transform = transform;
        m_render.enabled = false;
        MessageSystem.Receive<Message.Action>(Message.ID.FinishedRotatingShark, On180Done);
    }

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FinishedRotatingShark, On180Done);
    }

    protected override void CollisionEnter(Collider coll)
    {
        if (m_actionInProgress)
            return;

        // A negative dot product means the entering object faces against this box's right; for
        // example, right (1,0,0) and forward (-1,0,0) give -1, which counts, while facing along
        // right does not.
        if (Vector3.Dot(m_transform.right, coll.transform.forward) < 0)
        {
            if (m_type == Types.Force180)
            {
                // The flag is set before sending so that no other box of this type triggers a
                // second turn.
                m_actionInProgress = true;
                SFXSystem.Send(SFXSystem.AudioCue.Disappointment);
                MessageSystem.Send(Message.ID.Force180Rotation, new Message.Payload.Force180Turn(m_transform.position), true);
                GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.WorldBoundsReached);
            }
            else
            {
                SFXSystem.Send(SFXSystem.AudioCue.Warning);
                GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.WorldBoundsApproaching);
            }
        }
    }

    #endregion

    private void On180Done(Message.ID message, Message.Payload payload)
    {
        m_actionInProgress = false;
    }
}
