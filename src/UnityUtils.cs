/*
 * Extension methods that return a component of type T from the GameObject itself first, then from
 * its children or its parents, or null when none is found.
 */
using UnityEngine;

public static class UnityUtils
{
    public static T GetComponentInSelfAndChildren<T>(this GameObject obj) where T : Behaviour 
    {
        T value = obj.GetComponent<T>();
        if (value == null)
            value = obj.GetComponentInChildren<T>();
        return value;
    }

    public static T GetComponentInSelfOrParent<T>(this GameObject obj) where T : Behaviour
    {
        T value = obj.GetComponent<T>();
        if (value == null)
            value = obj.GetComponentInParent<T>();
        return value;
    }
}
