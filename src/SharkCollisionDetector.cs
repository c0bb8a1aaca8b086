/*
 * A trigger box that, during play, tells the shark to stop on entering an OutOfBounds-tagged
 * collider and to resume on leaving it. It starts disabled, is switched on only when a NewShark or
 * RelinkShark message carries a shark whose type matches m_shark, and is switched off at EndGame.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SharkCollisionDetector : MonoBehaviour
{
    [SerializeField] private Shark.SharkType m_shark;

    private BoxCollider m_collider;

    #region MonoBehaviour

    protected void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Default");
        m_collider          = GetComponent<BoxCollider>();
        m_collider.isTrigger= true;
        m_collider.enabled  = false;

        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.Receive<Message.Action>(Message.ID.NewShark, OnSharkReady);
        MessageSystem.Receive<Message.Action>(Message.ID.RelinkShark, OnSharkReady);
    }

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.NewShark, OnSharkReady);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.RelinkShark, OnSharkReady);
    }

    protected void OnTriggerEnter(Collider coll)
    {
        // The check is by tag string, so a boundary collider without the OutOfBounds tag never
        // stops the shark.
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame && coll.tag == "OutOfBounds")
            MessageSystem.Send(Message.ID.StopShark, new Message.Payload.BooleanPayload(true), true);
    }

    protected void OnTriggerExit(Collider coll)
    {
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame && coll.tag == "OutOfBounds")
            MessageSystem.Send(Message.ID.StopShark, new Message.Payload.BooleanPayload(false), true);
    }

    #endregion

    #region Listeners

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_collider.enabled  = false;
    }

    private void OnSharkReady(Message.ID message, Message.Payload payload)
    {
        // Each new or relinked shark decides again, and a different type disables this detector,
        // so with one detector per type only the matching one stays enabled.
        m_collider.enabled  = (((Message.Payload.NewShark)payload).Shark.Type == m_shark);
    }

    #endregion

    /// <summary>
    /// A manual override that the next shark message or EndGame replaces.
    /// </summary>
    public void Toggle(bool enable)
    {
        m_collider.enabled = enable;
    }
}
