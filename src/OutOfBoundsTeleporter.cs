/*
 * Moves this object, and the shark if one is linked, after a forced 180 turn. Force180Rotation
 * stores the boundary position and arms a request, and the next RotatingShark message consumes
 * that request. The move happens only in the InGame state.
 */
using UnityEngine;

public class OutOfBoundsTeleporter : MonoBehaviour
{
    private bool m_force180Requested, m_repositioned;
    private Transform m_transform;
    private Vector3 m_colliderPosition;

    [SerializeField] private float m_distanceFromCollision = 100f;

    private DataRef<Shark>      m_shark = new DataRef<Shark>();

    #region MonoBehaviour

    protected void Awake()
    {
        m_transform = transform;
        MessageSystem.Receive<Message.Action>(Message.ID.Force180Rotation, On180Forced);
        MessageSystem.Receive<Message.Action>(Message.ID.RotatingShark, OnRotatingShark);
    }

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.Force180Rotation, On180Forced);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.RotatingShark, OnRotatingShark);
    }

    #endregion

    #region Listeners

    private void On180Forced(Message.ID message, Message.Payload payload)
    {
        m_colliderPosition = ((Message.Payload.Force180Turn)payload).colliderPosition;
        m_force180Requested = true;
    }

    private void OnRotatingShark(Message.ID message, Message.Payload payload)
    {
        if (m_force180Requested)
        {
            m_force180Requested = false;
            Vector3 centerPosWorld = m_transform.position;
            // The subtraction gives back the current position, so the result is that position
            // moved m_distanceFromCollision toward the world origin; for example, at (300,0,0)
            // with 100 it lands at (200,0,0), and at the origin itself it does not move.
            Vector3 diffPos = m_colliderPosition - centerPosWorld;
            Vector3 newCenterPos = m_colliderPosition - diffPos;
            Vector3 offset = -newCenterPos.normalized * m_distanceFromCollision;

            ResetCamera(newCenterPos + offset);
        }
    }

    #endregion

    private void ResetCamera(Vector3 position)
    {
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
        {
            m_transform.position = position;

            if (m_shark.IsValid)
            {
                Transform sharkTransform = m_shark.Data.transform;
                sharkTransform.position = position;
                // The shark takes this object's rotation so that the two stay aligned after the
                // jump.
                sharkTransform.rotation = m_transform.rotation;
            }
        }
    }
}
