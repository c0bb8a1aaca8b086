/*
 * Waits m_loadDelay seconds, loads the named scene additively and destroys its own object once
 * that load finishes. Unity runs Start as a coroutine because it returns IEnumerator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    [Tooltip("The next scene to load")]
    [SerializeField]
    string          m_nextSceneName;

    [SerializeField]
    [Tooltip("Delay before the next scene starts loading")]
    float           m_loadDelay         = 1.0f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(m_loadDelay);

        // Load next level
        yield return SceneManager.LoadSceneAsync(m_nextSceneName, LoadSceneMode.Additive);

        // Destroy loading GUI
        Destroy(gameObject);
    }
}
