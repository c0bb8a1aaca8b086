/*
 * Drives a reticule sprite from game-state messages. Start subscribes to StartGame and EndGame and
 * places the reticule at the default local depth. StartGame sets the sprite's alpha to the default
 * value, and EndGame sets it to zero. OnDestroy removes both subscriptions with the same handlers
 * that were registered.
 */
using UnityEngine;

public class CameraTargetReticule : MonoBehaviour
{
    [Tooltip("Default Z value when there's nothing to collide with")]
    [SerializeField]
    private float m_defaultZValue = 20.0f;

    [Tooltip("Offset on Z value once colliding with something")]
    [SerializeField]
    private float m_collisionZOffset = 20.0f;

    [Tooltip("Default alpha when not colliding with anything")]
    [SerializeField]
    private float m_defaultAlphaValue = 70.0f;

    [Tooltip("Alpha value when colliding")]
    [SerializeField]
    private float m_collisionAlphaValue = 128.0f;

    private SpriteRenderer m_sprite;
    private float m_currentZValue;
    private float m_targetZValue;

    private float m_currentAlphaValue;
    private float m_targetAlphaValue;

    private bool m_gameStarted;

    void Start()
    {
        // Both handlers must be unsubscribed in OnDestroy; otherwise the message system would keep
        // calling into a destroyed component.
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);

        m_sprite = GetComponent<SpriteRenderer>();

        // Local position, so the reticule sits straight ahead of its parent along its Z axis,
        // m_defaultZValue units out.
        Vector3 reticulePosition = new Vector3(0.0f, 0.0f, m_defaultZValue);
        this.transform.localPosition = reticulePosition;

    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
    }

    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        // Color is a struct, so it is copied, altered and written back; assigning to
        // m_sprite.color.a directly would not compile.
        Color c = m_sprite.color;
        c.a = m_defaultAlphaValue;
        m_sprite.color = c;

        m_gameStarted = true;
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        Color c = m_sprite.color;
        // Zero alpha makes the sprite invisible without disabling the renderer or the object.
        c.a = 0;
        m_sprite.color = c;

        m_gameStarted = false;
    }
}
