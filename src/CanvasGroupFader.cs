/*
 * Fades a UI group by reading and writing its CanvasGroup alpha, where 0 is invisible and 1 fully
 * opaque.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFader : Fader
{
    [SerializeField] private CanvasGroup m_canvasGroup;

    #region Abstract

    protected override void ApplyValue(float value)
    {
        m_canvasGroup.alpha = value;
    }

    public override float CurrentValue()
    {
        return m_canvasGroup.alpha;
    }

    #endregion
}
