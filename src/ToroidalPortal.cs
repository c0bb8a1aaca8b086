/*
 * A trigger portal that maps a crossing object to the matching spot at its exit portal, keeping
 * the object's offset from this portal except on the flagged axes, which are zeroed.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ToroidalPortal : MonoBehaviour
{
    [SerializeField] private ToroidalPortal m_exit;
    [SerializeField] private Vector3        m_exitPosOffset;
    [SerializeField] private bool           x, y, z;

    private Transform       m_transform;

    public Transform cachedTransform
    {
        get { return m_transform; }
    }

    public ToroidalPortal exit
    {
        get { return m_exit; }
    }

    #region MonoBehaviour

    protected void Awake()
    {
        m_transform = transform;
        GetComponent<Collider>().isTrigger = true;

        if (m_exit == null)
        {
            Debug.LogError("Invalid portal exit. The \"" + gameObject.name + "\" portal will crash the game if crossed !!!");
            Application.Quit();
        }
    }

    #endregion

    public Vector3 GetNewPosition(Transform player)
    {
        Vector3 difference = m_transform.position - player.position;

        if (x) 
            difference.x = 0;

        if (y) 
            difference.y = 0;

        if (z) 
            difference.z = 0;

        // For example, a portal at (500,0,0) and a player at (495,10,0) with x set give a
        // difference of (0,-10,0), so an exit at (-500,0,0) with zero offset yields (-500,10,0).
        return m_exit.cachedTransform.position - difference - m_exitPosOffset;
    }
}
