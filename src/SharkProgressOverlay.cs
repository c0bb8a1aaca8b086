/*
 * A HUD overlay that turns the shark's experience into a percentage between MinExperience and
 * MaxExperience. As a progress bar it fills a radial image or stretches its width on each gain,
 * and it stays visible. As a sprite overlay it shows the next sprite whenever progress crosses a
 * 25 percent step, fades in and fades out after OverlayDuration. Fading and state changes come
 * from HUDItem through m_opacityProgress and SwitchState.
 */
using UnityEngine;

public class SharkProgressOverlay : HUDItem
{
    [Tooltip("Shark Progress array of sprites.")]
    [SerializeField]
    Sprite[]        m_progressSpriteList;

    [Tooltip("Flag for if the UI object is a bar or a fish sprite")]
    [SerializeField]
    bool            m_isProgressBar = false;

    [Tooltip("Flag for Radial, or Bar")]
    [SerializeField]
    bool            m_radialFill = false;

    [SerializeField]
    [Tooltip("Rect Transform for the UI Image")]
    RectTransform   m_rectTransform = null;

    [Tooltip("Percentage of max fill")]
    [SerializeField]
    float           m_maxFill;

    /// <summary>
    /// The next percentage that changes the sprite, always a multiple of 25: 25 selects sprite 0,
    /// 50 sprite 1, and so on.
    /// </summary>
    float           m_currentExperienceBound = 25.0f;

    /// <summary>
    /// The last experience seen. Only a rise redraws anything; a fall is just recorded.
    /// </summary>
    float           m_currentExperience      = 0.0f;

    Transform       m_cameraPlacement;

    public override void UpdateItem()
    {
        // Always do this
        if(m_isProgressBar)
        {
            // The bar is refreshed every frame in any state. The second call in the inactive case
            // does nothing, because m_currentExperience already equals Experience.
            UpdateBasedOnExperience();
        }

        switch(OverlayStatePublic)
        {
            case OverlayState.inactive:
                {
                    if(m_isProgressBar)
                    {
                        // A progress bar goes straight to fadeIn at MaxOpacity, and the active
                        // case never fades it out.
                        m_opacityProgress = MaxOpacity;                         
                        SwitchState(OverlayState.fadeIn);
                    }

                    UpdateBasedOnExperience();

                    // Debug and editor builds can force the overlay in with the G key.
                    if(Debug.isDebugBuild || Application.isEditor)
                    {
                        if(Input.GetKeyDown(KeyCode.G))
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
                    // Only sprite overlays time out.
                    if(!m_isProgressBar)
                    {
                        // Not showing progress bar
                        if(GameTime.time - m_activeStartTime > OverlayDuration)
                        {
                            SwitchState(OverlayState.fadeOut);
                        }
                    }
                }
            break;
            default:
            break;
        }
    }

    private void UpdateWidthBasedOnExperience()
    {
    }

    void UpdateBasedOnHealth()
    {
        if(HealthData != null)
        {
            float maxHealth = HealthData.Max * UpperLimit;
            if(HealthData.Value < maxHealth)
            {
                m_opacityProgress = 1;
                SwitchState(OverlayState.fadeIn);
            }
        }
    }

    void UpdateBasedOnExperience()
    {
        if( m_currentExperience < Experience)
        {
            m_currentExperience = Experience;

            // With Min 100, Max 300 and Experience 250, progressPercent is 150 / 200 * 100 = 75.
            float expDifference = MaxExperience - MinExperience;
            float difference    = Experience - MinExperience;
            float progressPercent = (difference / expDifference) * 100;

            if(m_isProgressBar)
            {
                if(OverlayImage != null)
                {
                    // Exactly 100 percent resets the bar to empty, ready for the next size.
                    if(progressPercent == 100)
                    {
                        if(m_radialFill)
                        {
                            OverlayImage.fillAmount = 0;
                        }
                        else
                        {
                            // Linear Stretch
                            Vector2 sizeDelta = m_rectTransform.sizeDelta;
                            m_rectTransform.sizeDelta = new Vector2(0, sizeDelta.y);
                        }
                    }
                    else
                    {
                        if(m_radialFill)
                        {
                            // Clamp it n percentage of shark max size
                            float percentage = ((progressPercent / 100.0f) * m_maxFill);
                            // Radial fill is scaled by m_maxFill: 75 percent with m_maxFill 0.8
                            // gives a fillAmount of 0.6.
                            OverlayImage.fillAmount = percentage;
                        }
                        else
                        {
                            // Linear Stretch
                            Vector2 sizeDelta = m_rectTransform.sizeDelta;
                            // The width becomes the fraction itself, such as 0.75, and the height
                            // is kept.
                            m_rectTransform.sizeDelta = new Vector2((progressPercent / 100.0f), sizeDelta.y);
                        }
                    }
                }
            }
            else
            {
                // Nothing happens until progress reaches the current bound.
                if(progressPercent >= m_currentExperienceBound)
                {
                    if(WorldSpace)
                    {
                        m_cameraPlacement               = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
                        // In world space the overlay is placed OverlayOffset.z along the camera's
                        // forward and turned to face the camera.
                        transform.position              = m_cameraPlacement.position + (m_cameraPlacement.forward * OverlayOffset.z);
                        transform.LookAt(m_cameraPlacement);
                    }

                    // Bound 25 gives index 0, 50 gives 1, 75 gives 2 and 100 gives 3.
                    int spriteIndex = (int)((m_currentExperienceBound / 25.0f) - 1);
                    if(spriteIndex < m_progressSpriteList.Length)
                    {
                        if(OverlayImage != null)
                        {
                            OverlayImage.sprite         = m_progressSpriteList[spriteIndex];
                        }
                        else if(OverlaySprite != null)
                        {
                            OverlaySprite.sprite        = m_progressSpriteList[spriteIndex];
                        }

                        if(progressPercent >= 100)
                        {
                            // Reaching 100 percent starts the steps again at 25 for the next
                            // range.
                            m_currentExperienceBound    = 25;
                        }
                        else
                        {
                            // The bound jumps to the step above current progress: progress 60
                            // gives 25 * (2 + 1) = 75. A jump from 10 to 60 therefore shows sprite
                            // 0 and never the sprite for 50.
                            m_currentExperienceBound    = 25 * (Mathf.Floor(progressPercent / 25) + 1); 
                        }

                        m_opacityProgress = 1;
                        SwitchState(OverlayState.fadeIn);
                    }
                    else
                    {
                        // The bound is left unchanged, so this warning repeats on every later
                        // gain.
                        Debug.LogWarning("SharkProgressOverlay(): Line - 101: Overlay Sprite index was out of range, error caught.");
                    }
                }
            }
        }
        else if(m_currentExperience > Experience)
        {
            // The bound is not reset here, so later gains are compared against this lower value.
            m_currentExperience = Experience;   
        }
    }
}
