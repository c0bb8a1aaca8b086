/*
 * Turns game messages into HUD item activation. StartGame only sets a pending flag, and Update
 * waits for the health reference to become valid before it initialises and shows the plain and
 * health items, so the health items always start from real health data. SendExperienceData can
 * arrive at any time and re-initialises and shows every experience item from its payload. Every
 * frame all three arrays get UpdateItem, whether or not their items were activated yet.
 */
using UnityEngine;

/// <summary>
/// The external manager of the HUD overlays: in a game it activates them (Init) once the shark's
/// health is known, the experience items on each SendExperienceData, and updates every item each
/// frame.
/// </summary>
public class HUDItemManager : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Items activated with Init()")]
    private HUDItem[] m_items;
    [SerializeField]
    [Tooltip("Items activated with the shark's health")]
    private HUDItem[] m_healthItems;
    /// <summary>
    /// Passed with the health data to each health item's Init; defaults to 1.
    /// </summary>
    [SerializeField]
    private float m_healthUpperLimit = 1f;
    [SerializeField]
    [Tooltip("Items activated with the experience data")]
    private HUDItem[] m_experienceItems;

    private DataRef<PlayerHealth.Health> m_health = new DataRef<PlayerHealth.Health>();
    /// <summary>
    /// Set by StartGame and cleared once the items are initialised, so a later StartGame
    /// initialises them again.
    /// </summary>
    private bool m_initPending;

    protected void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.SendExperienceData, OnSendExperienceData);
    }

    protected void OnDestroy()
    {
        // Removes the same handlers that Start registered, so messages sent after destruction no
        // longer reach this object.
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SendExperienceData, OnSendExperienceData);
    }

    protected void Update()
    {
        // If the health never becomes valid, the items are never initialised, yet UpdateItems
        // below still runs on them each frame.
        if (m_initPending && m_health.IsValid)
        {
            m_initPending = false;
            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i].Init();
                m_items[i].SetActive(true);
            }
            for (int i = 0; i < m_healthItems.Length; i++)
            {
                m_healthItems[i].Init(m_health.Data, m_healthUpperLimit);
                m_healthItems[i].SetActive(true);
            }
        }

        UpdateItems(m_items);
        UpdateItems(m_healthItems);
        UpdateItems(m_experienceItems);
    }

    private void UpdateItems(HUDItem[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].UpdateItem();
        }
    }

    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        m_initPending = true;
    }

    private void OnSendExperienceData(Message.ID message, Message.Payload payload)
    {
        // The cast expects a SendExperienceData payload; any other payload type throws
        // InvalidCastException.
        Message.Payload.SendExperienceData data = (Message.Payload.SendExperienceData)payload;

        for (int i = 0; i < m_experienceItems.Length; i++)
        {
            // Each experience item is given the manager's own position along with the maximum,
            // minimum and current experience.
            m_experienceItems[i].Init(transform.position, data.MaxExperience, data.MinExperience, data.Experience);
            m_experienceItems[i].SetActive(true);
        }
    }
}
