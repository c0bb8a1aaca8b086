/*
 * Plays a trail effect each time a CollectFood message arrives. OnEat resets the trail's texture
 * offset, time and local position to their starting values and enables the renderer, but only when
 * the trail isn't already showing, so repeat messages during playback are ignored. Update then
 * advances the trail time by m_timeSpeed and the local z position by m_scrollSpeed each frame, and
 * hides the trail once its time reaches m_endTime. With debug enabled, the inspector's offset and
 * time drive the renderer instead.
 */
using UnityEngine;
using System.Collections;

public class BloodTrailController : MonoBehaviour
{
    [SerializeField]
    private float m_scrollSpeed;

    [SerializeField]
    private float m_timeSpeed;

    private TrailRenderer m_renderer;
    [SerializeField]
    private float m_startOffset = 0.75f;
    [SerializeField]
    private float m_endOffset = -0.25f;
    [SerializeField]
    private float m_startTime;

    [SerializeField]
    private float m_endTime = 3;
    [SerializeField]
    private float m_disableTime = 0.5f;

    [SerializeField]
    private bool m_debugEnabled;
    [SerializeField]
    [Range(-1, 1)]
    private float m_debugOffset;
    [SerializeField]
    [Range(0, 5)]
    private float m_debugTime;

    private float m_offset;
    private float m_time;
    private bool m_detached = false;
    private Vector3 m_startLocalPos;

    private DataRef<Shark> m_shark = new DataRef<Shark>();
    // Use this for initialization
    void Start ()
    {
        // Captured once so that each OnEat can snap the trail back to where it started.
        m_startLocalPos = transform.localPosition;
        m_renderer = GetComponent<TrailRenderer>();
        m_renderer.enabled = false;
        MessageSystem.Receive<Message.Action>(Message.ID.CollectFood, OnEat);
        
    }
    void OnDestroy ()
    {
        // Unregistering here stops OnEat from being called after this component is destroyed.
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectFood, OnEat);
    }

    // Update is called once per frame
    void Update ()
    {
        if (m_renderer.enabled)
        {
            if (m_debugEnabled)
            {
                m_renderer.material.SetTextureOffset("_MainTex", new Vector2(m_debugOffset, 0));
                m_renderer.time = m_debugTime;
                // Returning here skips the time advance, so the trail stays visible until debug is
                // turned off.
                return;
            }

            m_offset += GameTime.deltaTime * m_scrollSpeed;
            m_time += GameTime.deltaTime * m_timeSpeed;
            m_renderer.time = m_time;
            Vector3 localPosition = transform.localPosition;
            localPosition.z += GameTime.deltaTime * m_scrollSpeed;
            transform.localPosition = localPosition;

            // With m_startTime 0, m_endTime 3 and m_timeSpeed 1, the trail hides after about three
            // seconds of GameTime.
            if (m_time >= m_endTime)
            {
                m_renderer.enabled = false;
            }
        }
	}

    void OnEat (Message.ID message, Message.Payload payload)
    {
        if (!m_renderer.enabled)
        {
            m_offset = m_startOffset;
            m_renderer.material.SetTextureOffset("_MainTex", new Vector2(m_offset, 0));
            m_time = m_startTime;
            m_renderer.time = m_time;
            transform.localPosition = m_startLocalPos;
            m_renderer.enabled = true;
        }
        
    }

    void AttachToShark()
    {
        if (m_shark.IsValid)
        {
            transform.SetParent(m_shark.Data.transform);
            m_detached = false;
            transform.localPosition = m_startLocalPos;
        }
    }
    IEnumerator WaitForDisable (float time)
    {
        m_detached = true;
        yield return new WaitForSeconds(time);
        m_renderer.enabled = false;
    }
}
