/*
 * Provides the base for bone rotation behaviours and a name-keyed registry to create them.
 * AnimationBehaviour<T>'s static constructor registers a factory for T under its short class name,
 * Create looks a name up and builds a fresh instance, and the generic base lets behaviours run
 * coroutines on the MonoBehaviour assigned to Base.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class IAnimationBehaviour
{
    protected delegate IAnimationBehaviour BehaviourFactory();
    private class Initialiser : StaticInitialiser.Initialiser<IAnimationBehaviour> { }

    static Dictionary<string, BehaviourFactory> s_factories = new Dictionary<string, BehaviourFactory>();

    public MonoBehaviour Base;

    public virtual void Start(Quaternion startRotation)
    {

    }

    public virtual void Update()
    {

    }

    public virtual void PostUpdate()
    {

    }

    public virtual void Stop()
    {

    }

    public virtual void Init(Transform boneTransform, Quaternion startRotation, Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, float pendulumStartOffset)
    {

    }

    public virtual Quaternion GetRotation(Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, Vector3 bendRigidity, Quaternion rotationListItem)
    {
        return Quaternion.identity;
    }

    protected static void AddFactory(Type type, BehaviourFactory factory)
    {
        // Keyed by Type.Name, which has no namespace; a second registration under the same name
        // replaces the first.
        s_factories[type.Name] = factory;
    }

    public static IAnimationBehaviour Create(string type)
    {
        IAnimationBehaviour behaviour = null;
        if (s_factories.ContainsKey(type))
        {
            behaviour = s_factories[type]();
        }
        else
        {
            // Unknown names log and return null, which callers must handle.
            Debug.LogErrorFormat("Attempting to create behaviour of type {0}", type);
        }

        return behaviour;
    }
}


public class AnimationBehaviour<TBehaviour> : IAnimationBehaviour where TBehaviour : IAnimationBehaviour, new()
{
    static AnimationBehaviour()
    {
        AddFactory(typeof(TBehaviour), CreateInstance);
    }
    private static IAnimationBehaviour CreateInstance()
    {
        return (new TBehaviour());
    }

    protected void StartCoroutine(System.Collections.IEnumerator routine)
    {
        // Base must be assigned before this is called; AnimationLayer sets it before Init.
        if(Base == null)
        {
            Debug.LogError("Coroutine trying to start was null!.");
        }
        Base.StartCoroutine(routine);
    }
}
