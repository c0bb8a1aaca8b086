/*
 * Serves as the base for pickups. It forwards Collider enter and exit events to CollectOnEnter and
 * CollectOnExit, which subclasses override, but only while m_collected is false.
 */
using UnityEngine;

public abstract class Collectible : Collidable
{
    /// <summary>
    /// Subclasses set this to true to stop any further collect calls.
    /// </summary>
    protected bool m_collected;


    protected override void CollisionEnter(Collider coll)
    {
        if (!m_collected)
        {
            CollectOnEnter();
        }
    }

    protected override void CollisionExit(Collider coll)
    {
        if (!m_collected)
        {
            CollectOnExit();
        }
    }

    protected virtual void CollectOnEnter()
    { }

    protected virtual void CollectOnExit()
    { }
}
