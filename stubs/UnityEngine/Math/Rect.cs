// Stand-in for Unity's Rect (engine not available here).
namespace UnityEngine
{
    public struct Rect
    {
    }
}
