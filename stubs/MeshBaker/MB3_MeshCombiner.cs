// Stand-in for Mesh Baker's MB3_MeshCombiner (DigitalOpus.MB.Core): only the skinned-bounds helper.
using UnityEngine;

namespace DigitalOpus.MB.Core
{
    public abstract class MB3_MeshCombiner
    {
        // Sets smr.localBounds to the box enclosing the bone positions, in the renderer's local space.
        // Returns false (bounds untouched) when there is no bone to measure.
        public static bool UpdateSkinnedMeshApproximateBoundsFromBonesStatic(Transform[] bs, SkinnedMeshRenderer smr)
        {
            bool any = false;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            Transform t = smr.transform;
            for (int i = 0; bs != null && i < bs.Length; i++)
            {
                if (bs[i] == null)
                {
                    continue;
                }
                Vector3 p = t.InverseTransformPoint(bs[i].position);
                if (!any)
                {
                    min = p;
                    max = p;
                    any = true;
                    continue;
                }
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            if (!any)
            {
                return false;
            }
            Bounds b = smr.localBounds;
            b.center = (min + max) * 0.5f;
            b.size = max - min;
            smr.localBounds = b;
            return true;
        }
    }
}
