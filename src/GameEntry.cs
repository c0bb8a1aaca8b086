using UnityEngine;

// The entry point for code that needs to be executed it will load the rest of the main
// game systems.
public class GameEntry : MonoBehaviour
{
    private void Start()
    {
        // Capping at 60 fps keeps frame timing consistent before the splash state loads the rest
        // of the game.
        Application.targetFrameRate = 60;
        MainGame.Instance.SetState(MainGame.GameState.Splash, true);
    }
}
