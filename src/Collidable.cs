/*
 * Serves as the base for collidable objects. Awake puts the object on the "Collidable" layer and
 * makes its required Collider a trigger. Unity's trigger and collision callbacks are then routed
 * to overridable CollisionEnter and CollisionExit overloads, which do nothing by default.
 */
using UnityEngine;

//Abstract class created with the aim of granting all the collidable objects of the game

[RequireComponent (typeof(Collider))]
public abstract class Collidable : MonoBehaviour 
{
    protected Collider m_collider;

    protected virtual void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Collidable");

        m_collider = GetComponent<Collider>();
        // With a trigger collider the OnTrigger callbacks are the ones that deliver contacts.
        // Subclasses that override Awake must call this base method to keep this setup and
        // m_collider.
        m_collider.isTrigger = true;
    }

    //Main Methods
    protected virtual void OnCollisionEnter(Collision coll)
    {
        // This passes a Collision, so it reaches the Collision overload, not the Collider overload
        // that Collectible and MissionTrigger override.
        CollisionEnter(coll);
    }

    protected virtual void OnCollisionExit(Collision coll)
    {
        CollisionExit(coll);
    }

    protected virtual void OnTriggerEnter(Collider coll)
    {
        CollisionEnter(coll);
    }

    protected virtual void OnTriggerExit(Collider coll)
    {
        CollisionExit(coll);
    }

    //Useful methods
    protected virtual void CollisionEnter(Collider coll)
    { }

    protected virtual void CollisionEnter(Collision coll)
    { }

    protected virtual void CollisionExit(Collider Coll)
    { }

    protected virtual void CollisionExit(Collision Coll)
    { }
}
