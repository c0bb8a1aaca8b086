/*
 * Shows a timed HUD message that fades in, stays for the data's time on screen, fades out, and
 * repeats for the data's loop count. Show fills in the text, the colour and a header chosen by
 * message type, then starts the fade-in and HideCoroutine. The fade-out's callback,
 * OnFadeOutCompleted, either starts the next loop or marks the message finished. Hide and
 * ForceHide both go through HideInternal, which clears the stored data and stops both this
 * component's coroutine and the fader's, so no pending loop continues.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

[RequireComponent(typeof(CanvasGroupFader))]
public class HUDMessage : MonoBehaviour
{
    [SerializeField]
    protected Text m_messageText;
    [SerializeField]
    protected Text m_messageHeaderText;

    [SerializeField]
    protected LocaliseText m_message;
    [SerializeField]
    protected LocaliseText m_messageHeader;

    [SerializeField]
    protected CanvasGroupFader m_fader;

    private int m_currentLoop;

    private bool m_inProgress;

    private HUDMessageData m_data;
    private Coroutine m_coroutine;






    public void Show(HUDMessageData data, string[] stringFormatParams = null)
    {
        // A call is ignored while a message of the same type is still in progress, so repeats
        // neither restart it nor change its text.
        if ((m_data == null) || (data.type != m_data.type) || !m_inProgress)
        {
            m_inProgress = true;
            m_data = data;

            // Loops count whole in-and-out cycles. A value of 2 shows the message twice, while 1,
            // 0 or a negative value shows it once, because OnFadeOutCompleted only continues while
            // the decremented count stays above zero.
            m_currentLoop = m_data.messageLoops;

            if (m_message != null)
            {
                if ((stringFormatParams != null) && (stringFormatParams.Length > 0))
                {
                    // With format parameters, the translated text is formatted here. Without them,
                    // the message ID goes to the LocaliseText component.
                    m_messageText.text = string.Format(LocalisationSystem.Translate(m_data.messageID), stringFormatParams);
                }
                else
                {
                    m_message.text = m_data.messageID;
                }
            }

            if (m_messageText != null)
            {
                m_messageText.color = m_data.color;
            }

            if (m_messageHeaderText != null)
            {
                m_messageHeaderText.color = m_data.color;
                m_messageHeaderText.text = string.Empty;
            }

            // Types without a case leave m_messageHeader as it was.
            switch (m_data.type)
            {
                case HUDMessageData.Types.MissionCompleted:
                case HUDMessageData.Types.MissionExplorationModeUnlocked:
                case HUDMessageData.Types.MissionNewSharkUnlocked:
                case HUDMessageData.Types.MissionTimeAttackCompleted:
                {
                    m_messageHeader.text = "STR_Congratulations";
                }
                break;

                case HUDMessageData.Types.MissionFailed:
                case HUDMessageData.Types.MissionTimeAttackFailed:
                {
                    m_messageHeader.text = "STR_Unlucky";
                }
                break;

                case HUDMessageData.Types.WorldBoundsApproaching:
                {
                    m_messageHeader.text = "STR_Warning";
                }
                break;
            }
            
            // Fading from the current alpha avoids a jump when a different message replaces one
            // that is already on screen.
            m_fader.Fade(m_fader.CurrentValue(), 1f, m_data.fadeInDuration);

            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
            }

            m_coroutine = StartCoroutine(HideCoroutine());
        }
    }


    /// <summary>
    /// Stops the pending hide, so the message stays at full alpha until hidden. The in-progress
    /// state and data are kept.
    /// </summary>
    public void ForceShow()
    {
        m_fader.ForceValue(1f);

        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
    }


    public void ForceHide()
    {
        HideInternal();

        m_fader.ForceValue(0f);
    }


    public void Hide()
    {
        // Falls back to a 0.2 second fade if nothing is showing. The fade starts after
        // HideInternal has stopped the fader, with no completion callback, so no further loops run.
        float fadeOutDuration = m_data == null ? 0.2f : m_data.fadeOutDuration;

        HideInternal();

        m_fader.Fade(m_fader.CurrentValue(), 0f, fadeOutDuration);
    }




    private IEnumerator HideCoroutine()
    {
        yield return new WaitForSeconds(m_data.timeOnScreen);

        // Cleared before the fade, so later code does not try to stop an already finished
        // coroutine.
        m_coroutine = null;
        m_fader.Fade(1f, 0f, m_data.fadeOutDuration, OnFadeOutCompleted);
    }


    private void OnFadeOutCompleted()
    {
        --m_currentLoop;

        if (m_currentLoop > 0)
        {
            m_fader.Fade(0f, 1f, m_data.fadeInDuration);

            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
            }

            m_coroutine = StartCoroutine(HideCoroutine());
        }
        else
        {
            m_inProgress = false;
        }
    }


    private void HideInternal()
    {
        m_currentLoop = 0;

        m_data = null;

        m_inProgress = false;

        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }

        m_fader.StopAllCoroutines();
    }
}
