/*
 * Keeps a SkinnedMeshRenderer's bounds following its bones by recomputing approximate bounds from
 * the cached bone transforms every frame, through the mesh combiner's static helper.
 */
using UnityEngine;
using DigitalOpus.MB.Core;

public class MB2_UpdateSkinnedMeshBoundsFromBones : MonoBehaviour
{
    SkinnedMeshRenderer smr;
    Transform[] bones;

    void Start()
    {
        smr = GetComponent<SkinnedMeshRenderer>();
        if (smr == null)
        {
            Debug.LogError("Need to attach MB2_UpdateSkinnedMeshBoundsFromBones script to an object with a SkinnedMeshRenderer component attached.");
            // Leaving smr null makes Update skip all work.
            return;
        }
        bones = smr.bones;
        smr.updateWhenOffscreen = true;
        smr.updateWhenOffscreen = false;
    }

    void Update()
    {
        if (smr != null)
        {
            MB3_MeshCombiner.UpdateSkinnedMeshApproximateBoundsFromBonesStatic(bones, smr);
        }
    }
}
