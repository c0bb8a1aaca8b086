/*
 * Exposes a sting audio cue, set in the Inspector, as a read-only property.
 */
using UnityEngine;

#pragma warning disable 0649 // [SerializeField]

public class EnemyStingAccessor : MonoBehaviour
{
    #region Data
	
	[SerializeField] private SFXSystem.AudioCue m_stingCue;

    #endregion Data

    #region Creation

    #endregion Creation

    #region Methods

	public SFXSystem.AudioCue StingCue { get { return m_stingCue; } }

    #endregion Methods
}
