/*
 * A health vignette. While inactive, health below the UpperLimit fraction of max sets the opacity
 * from m_opacityCurve and fades in; once active longer than OverlayDuration it fades out, and the
 * next inactive frame checks health again.
 */
using UnityEngine;

public class VignetteOverlay : HUDItem
{
    [SerializeField]
    [Tooltip("Overlay Opacity increase")]
    AnimationCurve          m_opacityCurve;

    public override void UpdateItem()
    {
        switch(OverlayStatePublic)
        {
            case OverlayState.inactive:
            {
                UpdateBasedOnHealth();

                // Debug and editor builds can force full opacity with the F key.
                if(Debug.isDebugBuild || Application.isEditor)
                {
                    if(Input.GetKeyDown(KeyCode.F))
                    {
                        m_opacityProgress = 1;                         
                        SwitchState(OverlayState.fadeIn);
                    }
                }
            }
            break;
            case OverlayState.fadeIn:
            {
            }
            break;
            case OverlayState.fadeOut:
            {
            }
            break;
            case OverlayState.active:
            {
                if(GameTime.time - m_activeStartTime > OverlayDuration)
                {
                    SwitchState(OverlayState.fadeOut);
                }
            }
            break;
            default:
            break;
        }
    }

    void UpdateBasedOnHealth()
    {
        if(HealthData != null)
        {
            float healthLimit = HealthData.Max * UpperLimit;
            if(HealthData.Value < healthLimit)
            {
                float remainder = healthLimit - HealthData.Value;
                // The curve receives the share of the limit that is missing: Max 100 and
                // UpperLimit 0.5 give a limit of 50, and Value 20 leaves 30, so it evaluates at
                // 0.6. The * 100 and / 100 cancel out.
                m_opacityProgress = m_opacityCurve.Evaluate(((remainder * 100.0f) / healthLimit) / 100.0f);

                SwitchState(OverlayState.fadeIn);
            }
        }
    }
}
