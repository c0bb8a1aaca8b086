/*
 * Passes trigger enter and exit events from one collider to its checkpoint, tagged as either box
 * or sphere.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class RaceCheckpointTrigger : MonoBehaviour
{
    public enum Types
    {
        Box = 0, Sphere
    }

    [SerializeField]
    private RaceCheckpoint m_controller;

    [SerializeField]
    private Collider m_collider;

    [SerializeField]
    private Types type;

    protected void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Collidable");
        m_collider.isTrigger = true;
    }

    protected void OnTriggerEnter(Collider coll)
    {
        // Any collider counts, since no filter is applied to what entered.
        m_controller.Entered(type);
    }

    protected void OnTriggerExit(Collider coll)
    {
        m_controller.Exited(type);
    }
}
