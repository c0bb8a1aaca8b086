using UnityEngine;
using System.Collections;

public class GlobalSceneManager : MonoBehaviour 
{
    [System.Serializable]
    private struct SceneData
    {
        public string LevelName;
        public bool HighPriority;
    }

    [SerializeField]
    private SceneData[] LoadSceneData = new SceneData[4];

    private int m_totalScenesLoaded = 0;

    private int m_waitScene = 5;

    private bool m_setupOcclusionMeshes = false;

    IEnumerator Start ()
    {
        int sceneIndex = 0;

        while ( sceneIndex < LoadSceneData.Length )
        {
            var loadop = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( LoadSceneData[sceneIndex].LevelName, UnityEngine.SceneManagement.LoadSceneMode.Additive );
            // Scenes load one at a time in array order; each load must finish before the next one
            // starts.
            yield return loadop;
            ++m_totalScenesLoaded;
            sceneIndex++;
        }
    }

    void Update()
    {
        if ( false == m_setupOcclusionMeshes && LoadSceneData.Length == m_totalScenesLoaded )
        {
            // If the scenes are loaded, delay the setup by 5 frames so the scene activation can take will complete.
            m_waitScene--;

            if ( m_waitScene <= 0 )
            {
                // This must be done once all scenes and their gameobjects
                // are valid!
                m_setupOcclusionMeshes = true;
                GameSingleton<OcclusionManager>.Instance.SetupMeshes();
            }
        }
    }
}
