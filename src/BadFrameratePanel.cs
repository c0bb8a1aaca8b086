/*
 * Shows a panel that halts the shark and lets the player dismiss it after a real-time delay. Show
 * pauses the shark, sends StopShark with true, turns on god mode and turns off fish aggression. It
 * then starts a coroutine that, after m_timeToWaitBeforeAllowDismission seconds, reveals a pulsing
 * dismiss message. Once m_allowDismiss is set, Update pulses the message alpha and LateUpdate
 * waits for a left click, Space or a controller click, then hides the panel and reverses each of
 * those changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections;

public class BadFrameratePanel : MonoBehaviour
{
    [SerializeField]
    private Text m_dismissMessage;
    [SerializeField]
    private float m_fadeDuration = 3.5f;
    [SerializeField]
    private float m_timeToWaitBeforeAllowDismission = 3f;

    private DataRef<PlayerHealth> m_playerHealth = new DataRef<PlayerHealth>();
    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private bool m_allowDismiss;

    private Color m_color;

    private Coroutine m_coroutine;
    private float m_pulseTimer;





    protected void Update()
    {
        if (m_allowDismiss)
        {
            // m_fadeDuration works as the pulse speed in radians per second: at 3.5, a full cycle
            // of 2π takes about 1.8 seconds.
            m_pulseTimer += (Time.deltaTime * m_fadeDuration);

            // Wrapping at one full period of 2π keeps the phase small without changing the sine
            // value.
            if (m_pulseTimer > 6.2831855f)
            {
                m_pulseTimer -= 6.2831855f;
            }

            m_color = m_dismissMessage.color;
            // The alpha follows the sine. It rises from 0 to 1 and back, then goes negative for
            // the second half of each cycle.
            m_color.a = Mathf.Sin(m_pulseTimer);

            m_dismissMessage.color = m_color;
        }     
    }


    protected void LateUpdate()
    {
        if (m_allowDismiss)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) || GvrController.ClickButtonUp)
            {
                gameObject.SetActive(false);

                if (m_shark.IsValid)
                {
                    m_shark.Data.ToggleSharkFunctionalities(true);
                    MessageSystem.Send(Message.ID.StopShark, new Message.Payload.BooleanPayload(false), true);

                    m_playerHealth.Data.ToggleGodMode(false);

                    RuleAgro.AgroFish = true;
                }
            }
        }
    }






    public void Show()
    {
        m_allowDismiss = false;

        m_dismissMessage.gameObject.SetActive(false);
        gameObject.SetActive(true);

        // Stopping an earlier wait makes a repeated Show restart the full delay, so an older
        // coroutine cannot allow dismissal early.
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }

        m_coroutine = StartCoroutine(WaitToAllowDismissCoroutine());

        if (m_shark.IsValid)
        {
            m_shark.Data.ToggleSharkFunctionalities(false);
            MessageSystem.Send(Message.ID.StopShark, new Message.Payload.BooleanPayload(true), true);

            m_playerHealth.Data.ToggleGodMode(true);

            RuleAgro.AgroFish = false;
        }
    }




    private IEnumerator WaitToAllowDismissCoroutine()
    {
        // This is a real-time wait, so the delay runs out whatever the time scale is set to.
        yield return new WaitForSecondsRealtime(m_timeToWaitBeforeAllowDismission);

        m_coroutine = null;

        // Restarting the phase at 0 makes the message fade in from zero alpha when it first
        // appears.
        m_pulseTimer = 0f;
        m_allowDismiss = true;

        m_dismissMessage.gameObject.SetActive(true);
    }
}
