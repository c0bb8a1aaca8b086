/*
 * After waiting m_delay frames, replaces this object with an instance of the prefab that takes
 * over its parent, position, rotation, scale and children, then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class InstantiatePrefab : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The prefab to instantiate")]
    private GameObject m_prefab;

    [SerializeField]
    [Tooltip("Delay the instantiation my this amount of frames")]
    private int m_delay;

    IEnumerator Start () 
    {
        for ( int i = 0; i < m_delay; ++i )
        {
            yield return null;
        }

        Transform t = transform;
        Transform inst = Instantiate( m_prefab ).transform;
        inst.name = m_prefab.name;
        inst.SetParent( t.parent, true );
        inst.position = t.position;
        inst.rotation = t.rotation;
        inst.localScale = t.localScale;

        while ( t.childCount > 0 )
        {
            // Reparenting removes the child from this transform, so index 0 always holds the next
            // one.
            t.GetChild( 0 ).SetParent( inst, true );
        }

        Destroy( this.gameObject );
    }
}
