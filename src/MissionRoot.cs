/*
 * On destruction, removes its own GameObject from the shared OcclusionManager's occlusion roots.
 */
using UnityEngine;

public class MissionRoot : OcclusionRoot
{
    void OnDestroy()
    {
        GameObject go = this.gameObject;
        GameSingleton<OcclusionManager>.Instance.RemoveOcclusionRoot(ref go);
    }
}
