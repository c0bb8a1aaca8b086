/*
 * Builds one new LightProbeGroup holding the probe positions of every group in ProbeGroupsToMerge,
 * each moved into world space by its group's rotation and position. The new group either replaces
 * an existing group of that name or gets a numeric suffix until no group in the scene has its
 * name.
 */
using UnityEngine;

public class LightProbeMerge : MonoBehaviour
{
    [SerializeField]
    private string NameOfNewGroup;
    [Tooltip("If a probe exists, it will get replaced")]
    [SerializeField]
    private bool RemoveExistingProbeGroup = false;
    [SerializeField]
    private LightProbeGroup[] ProbeGroupsToMerge;

    public void MergeProbeGroups()
    {
        if (ProbeGroupsToMerge.Length == 0)
            return;

        string newGroupName = NameOfNewGroup;
        int nameRef = 1;

        if (RemoveExistingProbeGroup)
        {
            LightProbeGroup[] groups = FindObjectsOfType<LightProbeGroup>();
            for (int i = 0; i < groups.Length; ++i)
            {
                // Only the first group whose name matches is destroyed, and the new group then
                // reuses the plain name.
                if (groups[i].name == NameOfNewGroup)
                {
                    DestroyImmediate(groups[i].gameObject);
                    break;
                }
            }
        }
        else
        {
            bool nameTaken = false;
            // Each pass rescans all groups: for base name "Probes", a taken "Probes" tries
            // "Probes_1", then "Probes_2", and so on.
            do
            {
                nameTaken = false;
                LightProbeGroup[] groups = FindObjectsOfType<LightProbeGroup>();
                for (int i = 0; i < groups.Length; ++i)
                {
                    if (groups[i].name == newGroupName)
                    {
                        newGroupName = NameOfNewGroup + "_" + nameRef.ToString();
                        ++nameRef;
                        nameTaken = true;
                        break;
                    }
                }
            } while (nameTaken);
        }
        

        GameObject go = new GameObject();
        LightProbeGroup probeGroup = go.AddComponent<LightProbeGroup>();
        go.name = newGroupName;

        int probeTotal = 0;
        for (int i = 0; i < ProbeGroupsToMerge.Length; ++i)
            probeTotal += ProbeGroupsToMerge[i].probePositions.Length;

        Vector3[] probePositions = new Vector3[probeTotal];
        int posCount = 0;
        for (int i = 0; i < ProbeGroupsToMerge.Length; ++i)
        {
            for (int j = 0; j < ProbeGroupsToMerge[i].probePositions.Length; ++j)
            {
                // Adding and then subtracting the position cancels out, so the result is rotation
                // times the local position plus the group's position; scale is not applied.
                Vector3 local = ProbeGroupsToMerge[i].probePositions[j] + ProbeGroupsToMerge[i].transform.position;
                local -= ProbeGroupsToMerge[i].transform.position;
                local = ProbeGroupsToMerge[i].transform.rotation * local;
                local += ProbeGroupsToMerge[i].transform.position;
                probePositions[posCount++] = local;
            }
        }

        // The new GameObject sits at the origin with no rotation, so these world positions also
        // serve as its local probe positions.
        probeGroup.probePositions = probePositions;
    }
}
