/*
 * An outer boundary box paired with an inner one that reacts only when entered after the inner box
 * has recorded an entry, so passing the inner box and then this one triggers it, while entering
 * this one first does not. A Force180 box requests a forced turn at the inner box's position, and
 * a Warning box only warns. A static flag shared by every outer box blocks reactions until
 * FinishedRotatingShark arrives.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class OutOfBoundsOuterCollider : Collidable
{
    [SerializeField] private Types                  m_type = Types.Warning;
    [SerializeField] private Vector3                m_exitPosOffset;
    [SerializeField] private Renderer               m_render;
    [SerializeField] private OutOfBoundsInnerCollider m_innerPaired;

    private static bool                             m_actionInProgress;

    protected enum Types
    {
        Force180,
        Warning
    }

    public static bool actionInProgress
    {
        get { return m_actionInProgress; }
    }

    #region Virtuals

    protected override void Awake()
    {
        base.Awake();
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

        if (m_innerPaired.triggered)
        {
            // Cleared before reacting, so each reaction needs a fresh entry into the inner box.
            m_innerPaired.ResetState();
            if (m_type == Types.Force180)
            {
                m_actionInProgress = true;
                SFXSystem.Send(SFXSystem.AudioCue.Disappointment);
                // The inner box's position is sent, and OutOfBoundsTeleporter stores it as the
                // collider position.
                MessageSystem.Send(Message.ID.Force180Rotation, new Message.Payload.Force180Turn(m_innerPaired.transform.position), true);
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
        // Every instance receives this message, and each one clears the same static flag.
        m_actionInProgress = false;
    }
}
