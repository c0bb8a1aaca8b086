// Stand-in for Unity's UnityEngine.VR, UnityEngine.EventSystems and UnityEngine.Profiling namespaces (engine not available here).
namespace UnityEngine.VR
{
    public static class InputTracking
    {
        /// <summary>Makes the current head yaw the forward direction: the host's head pose loses its yaw.</summary>
        public static void Recenter()
        {
            Vector3 e = Engine.HeadRotation.eulerAngles;
            Engine.HeadRotation = Quaternion.Euler(e.x, 0f, e.z);
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components, a MonoBehaviour as in Unity.</summary>
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Nothing in the game calls it; the namespace must hold a type for the game's using directive.</summary>
    public static class Profiler
    {
    }
}
