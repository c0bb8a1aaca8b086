/*
 * Instantiates classes through reflection when this component is constructed. Every concrete,
 * non-generic subclass of IInitialiser in IInitialiser's assembly is created and its Initialise is
 * called. A subclass of Initialiser<T> then creates one instance of each such subclass of T.
 * Activator.CreateInstance needs a public parameterless constructor on every type found.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

public class StaticInitialiser : MonoBehaviour
{
    ////////////////////////////////////////
    // Collects the types at runtime using reflection.
    ////////////////////////////////////////
    public abstract class IInitialiser
    {
        public abstract void Initialise();

        public static Type[] Collect<T>()
        {
            // Only T's own assembly is searched, and IsSubclassOf excludes T itself.
            IEnumerable<Type> types =
                from myType in Assembly.GetAssembly(typeof(T)).GetTypes()
                where myType.IsClass && !myType.IsAbstract && !myType.IsGenericType && myType.IsSubclassOf(typeof(T))
                select myType;
            return types.ToArray();
        }
    }

    ////////////////////////////////////////
    // The create function which automatically creates all classes in a range
    ////////////////////////////////////////
    public abstract class Initialiser<T> : IInitialiser
    {
        public override void Initialise()
        {
            foreach (Type type in Collect<T>())
            {
                // The created instances are not kept, so any effect must come from their
                // constructors.
                Activator.CreateInstance(type);
            }
        }
    }

    public StaticInitialiser()
    {
        foreach (Type type in IInitialiser.Collect<IInitialiser>())
        {
            IInitialiser obj = (IInitialiser)Activator.CreateInstance(type);
            obj.Initialise();
        }
    }
}
