/*
 * Removes its GameObject m_lifetime seconds after it starts.
 */
using UnityEngine;

public class DebugMessage : MonoBehaviour
{
    [SerializeField]
    private float m_lifetime;

    private void Start()
    {
        Destroy(this.gameObject, m_lifetime);
    }
}
