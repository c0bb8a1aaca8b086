using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStart : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Loads the scene named "Game" as soon as this object starts.
        SceneManager.LoadScene("Game");
    }

}
