/*
 * While enabled, a coroutine checks MainGame's current state every 0.8 seconds. The listed
 * renderers are enabled only when that state appears in m_activeStates. Disabling stops the
 * polling and leaves the renderers as they were last set.
 */
using UnityEngine;
using System.Collections;

public class GameModeEnableRenderer : MonoBehaviour
{
    //References
    [SerializeField] private Renderer[] m_renderers;
    [SerializeField] private MainGame.GameState[] m_activeStates;

    //Workaround
    private bool m_shouldBeActive;

    private void OnEnable()
    {
        StartCoroutine(GameStateCheck());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator GameStateCheck()
    {
        while (true)
        {
            // The flag is reset on each pass so that a state leaving the list turns the renderers
            // off. An empty m_activeStates keeps them always off.
            m_shouldBeActive = false;

            MainGame.GameState state = GameSingleton<MainGame>.Instance.CurrentState;
            {
                for (int i = 0; i < m_activeStates.Length; i++)
                {
                    if (m_activeStates[i] == state)
                    {
                        m_shouldBeActive = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < m_renderers.Length; i++)
            {
                m_renderers[i].enabled = m_shouldBeActive;
            }

            // The check runs once right away on enable, then every 0.8 seconds.
            yield return new WaitForSeconds(0.8f);
        }
    }
}
