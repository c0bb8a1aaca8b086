/*
 * Shows a hidden spark renderer for one animation when a FishBite message names a fish displayed
 * as "Jellyfish", and ignores further bites while one is running. The animation moves the chosen
 * texture offset from zero toward m_animationRate in proportion to elapsed time over m_duration,
 * then hides the renderer again. Start subscribes and caches the material instance; OnDestroy
 * unsubscribes and destroys that instance.
 */
using System.Collections;
using UnityEngine;

public class SparkController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The amount of time it takes for the spark to complete it's animation.")]
    private float m_duration;

    [Tooltip("The max values that the uv's will scroll to.")]
    [SerializeField]
    private Vector2 m_animationRate;

    [Tooltip("The texture property name (default = _MainTex")]
    [SerializeField]
    private string m_textureName = "_MainTex";

    private Vector2 m_uvOffset = Vector2.zero;

    private Renderer m_renderer = null;

    private Material m_material = null;

    private bool m_active = false;

    private void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.FishBite, OnFishBite);

        m_renderer = gameObject.GetComponent<Renderer>();
        // Accessing material creates a per-renderer instance, which this component destroys in
        // OnDestroy.
        m_material = m_renderer.material;

        m_renderer.enabled = false;
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FishBite, OnFishBite);
        Destroy(m_material);
    }

    private void StartSpark()
    {
        m_active = true;
        m_renderer.enabled = true;
        StartCoroutine(Animate(GameTime.time));
    }

    private IEnumerator Animate(float startTime)
    {
        // E.g. with a 2 s duration, 0.5 s in gives an offset of a quarter of the rate. The loop
        // exits before progress reaches 1, and a duration of zero or less hides the renderer at
        // once.
        while((GameTime.time - startTime) < m_duration)
        {
            float timeTaken = GameTime.time - startTime;
            float progress = timeTaken / m_duration;
            m_uvOffset = m_animationRate * progress;
            m_material.SetTextureOffset(m_textureName, m_uvOffset);
            yield return null;
        }
        m_renderer.enabled = false;
        m_active = false;
    }

    private void OnFishBite(Message.ID message, Message.Payload payload)
    {
        Message.Payload.FishBite fishBite = payload as Message.Payload.FishBite;
        // m_active is cleared only when Animate finishes, so a bite during an animation does not
        // start a second coroutine.
        if(fishBite.Fish.DisplayName == "Jellyfish" && !m_active)
        {
            StartSpark();
        }
    }
}
