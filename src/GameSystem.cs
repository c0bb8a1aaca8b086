using UnityEngine;
// Base class for systems and managers
public class GameSystem : MonoBehaviour
{
    // Called on Awake
    protected void Awake()
    {
        // Keeps the system alive across scene loads.
        DontDestroyOnLoad( this.transform.gameObject );
    }

    // Called on Start
    protected void Start()
    {
    }

    // Called on every frame's Update
    protected void Update()
    {
    }
}
