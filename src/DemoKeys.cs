using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[Author("Jane Doe", Version = "v1.0", Email = "jane.doe@studio.example")]
public class DemoKeys : MonoBehaviour
{
    DataRef<CameraFollow> m_camera = new DataRef<CameraFollow>();
    DataRef<SharkSpawner> m_shark = new DataRef<SharkSpawner>();
    DataRef<PlayerHealth> m_health = new DataRef<PlayerHealth>();

    private void Awake()
    {
        Destroy(this.gameObject);
    }

    IEnumerator Start()
    {
        // Waits until the camera reference resolves.
        while (!m_camera.IsValid)
        {
            yield return null;
        }
    }

    void OnDestroy()
    {
        // Restores the time scale so a pause does not outlast this object.
        Time.timeScale = 1f;
    }

    void Update()
    {
        /* Disable shark and IPicture camera movement so you can just look around */
        if (Input.GetKeyDown(KeyCode.S) && m_camera.IsValid && m_shark.IsValid)
        {
            m_camera.Data.ToggleMovement();
            m_shark.Data.CurrentShark.ToggleMovement();
        }

        /* Take a screenshot */
        if (Input.GetKeyDown(KeyCode.P))
        {
            DebugManager.TakeScreenshot();
        }

        /* Disable IPicture camera movement so you can just look around */
        if (Input.GetKeyDown(KeyCode.T) && m_camera.IsValid)
        {
            m_camera.Data.ToggleMovement();
        }


        /* Disable spawning shark*/
        if (Input.GetKeyDown(KeyCode.Y) && m_shark.IsValid)
        {
            m_shark.Data.ToggleShark();
        }


        /* Disable the shark's movement, which is easier especially for F2, to check camra movement*/

        if (Input.GetKeyDown(KeyCode.U) && m_shark.IsValid)
        {
            m_shark.Data.CurrentShark.ToggleMovement();
        }


        /* Pause Game */
        if (Input.GetKeyDown(KeyCode.I))
            Time.timeScale = Time.timeScale > 0 ? 0f : 1f;


        /* Enable godmode */
        if (Input.GetKeyDown(KeyCode.G) && m_health.IsValid)
        {
            m_health.Data.ToggleGodMode();
        }

        /* Toggle field of view */
        if (Input.GetKeyDown(KeyCode.F) && m_camera.IsValid)
        {
            m_camera.Data.ToggleFOV();
        }

        /* Cycle language */
        if (Input.GetKeyDown(KeyCode.L) && GameSingleton<LocalisationSystem>.Instance)
        {
            GameSingleton<LocalisationSystem>.Instance.CycleLanguage();
        }

        /* Unlock */

        if (Input.GetKeyDown(KeyCode.J))
        {
            GameSingleton<MainGame>.Instance.Unlock();
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
            // F2 wipes all player prefs and resets save data.
            PlayerPrefs.DeleteAll();
            SaveData.Instance.Reset();
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            // Lock all 5
            for (int i = 3; i < 8; i++)
            {
                SaveData.Instance.LockShark((Shark.SharkType)i);
            }
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            // Unlock all 5
            for (int i = 3; i < 8; i++)
            {
                SaveData.Instance.UnlockShark((Shark.SharkType)i);
            }
        }
    }
}
