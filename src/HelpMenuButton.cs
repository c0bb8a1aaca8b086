using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the animation of a FrontEnd button using 3 different animations, that
/// can work independently or together:
/// - Alpha Animation
/// - Size Animation
/// - Text-only Alpha Animation
/// </summary>
public class HelpMenuButton : FrontEndButton
{
    [SerializeField] private Types m_type;

    public Types type
    {
        get { return m_type; }
    }

    /// <summary>
    /// This changes whether the button can be hit and whether it shows particles, without hiding
    /// it.
    /// </summary>
    public void ToggleInteraction(bool enable)
    {
        // Turning particles off here also stops the highlighted setter from playing them later.
        m_useParticles = m_collider.enabled = enable;

        if (!enable)
        {
            m_particles.Stop();
        }
    }

    /// <summary>
    /// The order must match the menu's m_buttons array, which is indexed by casting these values.
    /// </summary>
    public enum Types
    {
        Back,
        CreditsTab,
        HelpTab
    }
}
