using UnityEngine;

/// <summary>
/// Runs in the editor as well. The caustics toggle is copied once at Start.
/// </summary>
[ExecuteInEditMode]
public class DebugCaustics : MonoBehaviour
{
    [SerializeField] private bool m_enableCaustics = true;

    bool m_currentCausticsVal;

    float m_prevBlendVal = 0.2f;

    // Use this for initialization
    void Start()
    {
        m_currentCausticsVal = m_enableCaustics;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
