/*
 * Shows a floating text that starts transparent, fades in, fades out and goes back to ObjectPool,
 * timed by coroutines. OnDepooled re-enables LockHUDToShark and starts three timers from the same
 * moment: one disables that component again, one returns the object to the pool, and one starts
 * the fade-in, which then starts the timer for the fade-out. Both fades record their start in
 * m_fadeStartTime and change only the text's alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Pooled level-up text: starts transparent, fades in after a delay, stops following the shark,
/// fades out a delay after it appeared, then returns itself to the pool after its lifetime.
/// </summary>
public class FeedbackTextItem : MonoBehaviour
{
    /// <summary>
    /// Seconds from OnDepooled until the object is returned to ObjectPool, counted apart from the
    /// fade timers, so a value below appear delay plus fade-out delay plus fade-out duration
    /// returns it before it has faded.
    /// </summary>
    [SerializeField] private float m_lifetime = 0.0f;
    [SerializeField] private float m_detachDelay = 0.0f;
    [SerializeField] private float m_appearDelay = 0.0f;
    [SerializeField] private float m_fadeOutDelay = 0.0f;
    [SerializeField] private float m_fadeInDuration = 0.0f;
    [SerializeField] private AnimationCurve m_fadeInCurve = null;
    [SerializeField] private float m_fadeOutDuration = 0.0f;
    [SerializeField] private AnimationCurve m_fadeOutCurve = null;
    [SerializeField] private Text m_textAsset;
    [SerializeField] private Vector3 m_velocity = Vector3.zero;

    private float m_fadeStartTime = 0.0f;
    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private void OnDepooled()
    {
        LockHUDToShark lockToShark = GetComponent<LockHUDToShark>();

        if (lockToShark != null)
        {
            lockToShark.enabled = true;
        }

        //Sets the opacity to zero on the text.
        Color color = m_textAsset.color;
        m_textAsset.color = new Color(color.r, color.g, color.b, 0.0f);

        // Each coroutine waits from this same moment: with appear delay 0.2 and detach delay 0.5
        // the text starts fading in at 0.2 s and stops following at 0.5 s.
        StartCoroutine(WaitForAppear());
        StartCoroutine(WaitForDetach());
        StartCoroutine(WaitForDespawn());
    }

    private IEnumerator WaitForDespawn()
    {
        yield return new WaitForSeconds(m_lifetime);
        ObjectPool.Destroy(this.gameObject);
    }

    private IEnumerator WaitForDetach()
    {
        yield return new WaitForSeconds(m_detachDelay);

        LockHUDToShark lockToShark = GetComponent<LockHUDToShark>();

        if (lockToShark != null)
        {
            lockToShark.enabled = false;
        }
    }

    private IEnumerator WaitForAppear()
    {
        yield return new WaitForSeconds(m_appearDelay);
        StartFadeOn();
    }

    private IEnumerator WaitForFadeOut()
    {
        yield return new WaitForSeconds(m_fadeOutDelay);
        StartFadeOut();
    }

    private void StartFadeOn()
    {
        m_fadeStartTime = GameTime.time;
        StartCoroutine(FadeInAlpha());
        // The fade-out wait begins here, so it counts from the fade-in start: appear delay 0.2 and
        // fade-out delay 1.0 start the fade-out 1.2 s after OnDepooled.
        StartCoroutine(WaitForFadeOut());
    }

    private void StartFadeOut()
    {
        m_fadeStartTime = GameTime.time;
        StartCoroutine(FadeOutAlpha());
    }

    public virtual IEnumerator FadeInAlpha()
    {
        while ((m_fadeStartTime - GameTime.time) <= m_fadeInDuration)
        {
            float timeTaken = GameTime.time - m_fadeStartTime;
            // Fraction of the fade elapsed: 0.1 s into a 0.4 s fade gives 0.25, which is then
            // looked up on m_fadeInCurve.
            float percentage = timeTaken / m_fadeInDuration;

            float valueOnCurve = m_fadeInCurve.Evaluate(percentage);

            Color meshColor = m_textAsset.color;
            // Mathf.Lerp clamps its t to 0..1, so curve values outside that range give alpha 0 or
            // 1; red, green and blue are kept.
            m_textAsset.color = new Color(meshColor.r,
                                          meshColor.g,
                                          meshColor.b,
                                          Mathf.Lerp(0, 1, valueOnCurve));
            yield return null;
        }
    }

    public virtual IEnumerator FadeOutAlpha()
    {
        while ((m_fadeStartTime - GameTime.time) <= m_fadeOutDuration)
        {
            float timeTaken = GameTime.time - m_fadeStartTime;
            float percentage = timeTaken / m_fadeOutDuration;

            float valueOnCurve = m_fadeOutCurve.Evaluate(percentage);

            Color meshColor = m_textAsset.color;
            // Same lookup on m_fadeOutCurve but from 1 down to 0, so a curve value of 0.25 gives
            // alpha 0.75.
            m_textAsset.color = new Color(meshColor.r,
                                          meshColor.g,
                                          meshColor.b,
                                          Mathf.Lerp(1, 0, valueOnCurve));
            yield return null;
        }
    }
}
