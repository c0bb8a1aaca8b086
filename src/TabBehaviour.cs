/*
 * Base for tab panels; TabSelection calls OnTabActive when its tab is selected.
 */
using UnityEngine;

public abstract class TabBehaviour : MonoBehaviour
{
    public virtual void OnTabActive()
    {
    }
}
