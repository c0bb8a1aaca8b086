using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the animation of a FrontEnd button using 3 different animations, that
/// can work independently or together:
/// - Alpha Animation
/// - Size Animation
/// - Text-only Alpha Animation
/// </summary>
public class SharkSelectButton : FrontEndButton
{
    [SerializeField] private Types m_type;

    public Types type
    {
        get { return m_type; }
    }

    /// <summary>
    /// None is -1 so that Back starts at 0. The tier values follow in size order.
    /// </summary>
    public enum Types
    {
        None = -1,
        Back,
        Play,
        TierS,
        TierM,
        TierL,
        TierXL,
        TierXXL
    }
}
