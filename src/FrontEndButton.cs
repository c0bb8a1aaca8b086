/*
 * Animates a menu button between a resting look and a highlighted look. Each effect has its own
 * flag: it can fade the canvas group, scale the rect transform, fade the label's alpha and play
 * particles. The owning menu calls Initialize once to set the resting values, the scale target and
 * the duration. The menu then sets highlighted as raycasts hit or leave the button; the setter
 * restarts the timer, and Update interpolates toward the new state until the duration has passed.
 * Toggle switches the collider and the component together, so a disabled button neither gets hit
 * nor animates.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the animation of a frontend button by providing some default animations
/// that work independently or together.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class FrontEndButton : MonoBehaviour
{
    #region Inspector Fields
    /// <summary>
    /// Enabled and disabled by Toggle; subclasses also switch it on its own, as
    /// HelpMenuButton.ToggleInteraction does.
    /// </summary>
    [SerializeField] protected BoxCollider m_collider = null;

    [SerializeField] private Text m_descriptionLabel = null;
    [SerializeField] protected CanvasGroup m_buttonGroup = null;
    [SerializeField] private RectTransform m_buttonRectTransform = null;
    [SerializeField] protected ParticleSystem m_particles = null;

    [SerializeField] private bool m_useIconAlphaAnimation = true;
    [SerializeField] private bool m_useIconScaleAnimation = true;
    [SerializeField] private bool m_useTextAnimation = true;
    /// <summary>
    /// Checked by the highlighted setter; HelpMenuButton.ToggleInteraction turns it off, so a
    /// disabled button no longer starts particles.
    /// </summary>
    [SerializeField] protected bool m_useParticles = true;
    #endregion

    #region Private Fields
    /// <summary>
    /// True while a transition is running. Update sets it by comparing current values with the
    /// target ones, and clears it once the time factor reaches 1.
    /// </summary>
    private bool m_animating = false;
    private bool m_highlighted = false;

    private Color m_color;
    private float m_animationsDuration;
    private float m_startIconAlpha;
    private float m_startTextAlpha;
    /// <summary>
    /// Seconds since highlighted was last set, advanced only while animating.
    /// </summary>
    private float m_time;
    private float m_timeFactor;

    private Vector3 m_originalScale;
    /// <summary>
    /// Target scale, derived in Initialize from m_originalScale; for example, an original of
    /// (1,1,1) with a factor of 1.25 gives (1.25,1.25,1.25).
    /// </summary>
    private Vector3 m_highlightedScale;
    #endregion

    #region Properties
    public bool highlighted
    {
        get { return m_highlighted; }
        set
        {
            m_highlighted = value;

            // Restarting the timer makes each change of state play the full transition from its
            // starting endpoint.
            m_time = 0f;

            if (m_useParticles)
            {
                if (m_highlighted)
                {
                    m_particles.Play();
                }
                else
                {
                    m_particles.Stop();
                }
            }
        }
    }
    #endregion

    #region Awake, Update, Initialize & Toggle
    /// <summary>
    /// Initializes this instance of <see cref="FrontEndButton"/>
    /// </summary>
    protected void Awake()
    {
        // Moves the button onto the layer named by the front-end manager, so menu raycasts on that
        // layer can reach its collider.
        gameObject.layer = LayerMask.NameToLayer(OBROFENFrontEndManager.InteractableLayerName);

        if (m_useIconScaleAnimation && m_buttonRectTransform != null)
        {
            // Captured here so that Initialize, which the menus call from their Start, can derive
            // the highlighted scale from it.
            m_originalScale = m_buttonRectTransform.localScale;
        }

        ParticleSystem.EmissionModule emission = m_particles.emission;

        // Emission is switched on but the system is stopped, so particles appear only after the
        // highlighted setter calls Play.
        emission.enabled = true;

        m_particles.Stop();
    }

    protected void Update()
    {
        // Nothing to animate when every effect is off.
        if (!m_useIconAlphaAnimation && !m_useIconScaleAnimation && !m_useParticles && !m_useTextAnimation)
        {
            return;
        }

        // Only the first enabled effect, checked in the order alpha, scale, text, decides whether
        // a transition is needed. The other effects follow along because they all share the same
        // time factor.
        if (!m_animating)
        {
            if (m_highlighted)
            {
                if (m_useIconAlphaAnimation)
                {
                    m_animating = m_buttonGroup.alpha != 1f;
                }
                else if (m_useIconScaleAnimation)
                {
                    m_animating = m_buttonRectTransform.localScale != m_highlightedScale;
                }
                else if (m_useTextAnimation)
                {
                    m_animating = m_descriptionLabel.color.a != 1f;
                }
            }
            else
            {
                if (m_useIconAlphaAnimation)
                {
                    m_animating = m_buttonGroup.alpha != m_startIconAlpha;
                }
                else if (m_useIconScaleAnimation)
                {
                    m_animating = m_buttonRectTransform.localScale != m_originalScale;
                }
                else if (m_useTextAnimation)
                {
                    m_animating = m_descriptionLabel.color.a != m_startTextAlpha;
                }
            }
        }

        if (m_animating)
        {
            m_time += Time.deltaTime;

            // A zero or negative duration jumps straight to the end in a single frame.
            if (m_animationsDuration > 0f)
            {
                // Example: with a duration of 0.15 and frames of 0.05 s, the factor runs 0.33,
                // 0.67 and 1.0, so the transition ends on the third frame. An overshoot such as
                // 1.07 is clamped by Lerp and Slerp.
                m_timeFactor = m_time / m_animationsDuration;
            }
            else
            {
                m_timeFactor = 1f;
            }

            if (m_timeFactor >= 1f)
            {
                m_animating = false;
            }

            if (m_useIconAlphaAnimation && m_buttonGroup != null)
            {
                // Runs from the resting alpha to 1 when highlighted and the other way otherwise.
                // It always moves between these fixed endpoints, not from the current value.
                m_buttonGroup.alpha = Mathf.Lerp(m_highlighted ? m_startIconAlpha : 1f, m_highlighted ? 1f : m_startIconAlpha, m_timeFactor);
            }

            if (m_useTextAnimation && m_descriptionLabel != null)
            {
                m_color = m_descriptionLabel.color;
                m_color.a = Mathf.Lerp(m_highlighted ? m_startTextAlpha : 1f, m_highlighted ? 1f : m_startTextAlpha, m_timeFactor);
                m_descriptionLabel.color = m_color;
            }

            if (m_useIconScaleAnimation && m_buttonRectTransform != null)
            {
                // For scales that differ only in size, as Initialize produces, Slerp changes the
                // vector's length linearly between the two endpoints.
                m_buttonRectTransform.localScale = Vector3.Slerp(m_highlighted ? m_originalScale : m_highlightedScale, m_highlighted ? m_highlightedScale : m_originalScale, m_timeFactor);
            }
        }
    }

    /// <summary>
    /// Initializes the start values before doing the animations.
    /// </summary>
    /// <param name="startIconAlpha">Alpha value for the starting icon.</param>
    /// <param name="scaleModifierFactor">Value to multiply for the offset scalling animation.</param>
    /// <param name="animationsDuration">Animation durations.</param>
    public void Initialize(float startIconAlpha, float startTextAlpha, float scaleModifierFactor, float animationsDuration)
    {
        if (m_useIconAlphaAnimation)
        {
            // Applies the resting alpha at once and keeps it as the endpoint Update returns to.
            m_buttonGroup.alpha = m_startIconAlpha = startIconAlpha;
        }

        if (m_useTextAnimation)
        {
            m_color = m_descriptionLabel.color;
            m_color.a = m_startTextAlpha = startTextAlpha;
            m_descriptionLabel.color = m_color;
        }

        // Uses m_originalScale from Awake, which stays at its default when the scale animation is
        // off or the rect transform is missing.
        m_highlightedScale = m_originalScale * scaleModifierFactor;
        m_animationsDuration = animationsDuration;
    }

    /// <summary>
    /// Enables or disables this menu hability to be interacted with.
    /// It does not hide it unless a flag is set to true.
    /// </summary>
    /// <param name="enable">(<b>true</b>) enables interaction (<b>false</b>) disables interaction</param>
    /// <param name="forceHide">If <b>true</b> it forces the menu to be invisible.</param>
    public virtual void Toggle(bool enable, bool forceHide = false)
    {
        m_collider.enabled = enable;
        // Disabling the component also stops Update, so a running transition freezes where it is
        // until the button is enabled again.
        enabled = enable;

        if (forceHide)
        {
            // Only the icon group is hidden; the label's alpha is left as it is.
            m_buttonGroup.alpha = 0f;
        }
    }
    #endregion
}
