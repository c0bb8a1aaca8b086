/*
 * An inner boundary box that records its first entry as a triggered flag, which its paired outer
 * box reads and resets; entries are ignored while an outer box's forced turn is in progress.
 */
using UnityEngine;

public class OutOfBoundsInnerCollider : Collidable
{
    [SerializeField] private Renderer m_render;

    private bool m_triggered;

    public bool triggered
    {
        get { return m_triggered; }
    }

    #region Virtuals

    protected override void Awake()
    {
        base.Awake();
        m_render.enabled = false;
    }

    protected override void CollisionEnter(Collider coll)
    {
        if (OutOfBoundsOuterCollider.actionInProgress)
            return;
        if (!m_triggered)
        {
            m_triggered = true;
        }
    }

    #endregion

    #region API

    public void ResetState()
    {
        m_triggered = false;
    }

    #endregion
}
