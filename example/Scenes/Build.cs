// Helpers that build scene content in code, as Unity's scene files and deserialiser would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The root objects each scene's builder made, by scene name (for the screen printout).</summary>
        public static readonly Dictionary<string, List<GameObject>> SceneRoots = new Dictionary<string, List<GameObject>>();
        public static readonly List<string> SceneOrder = new List<string>();
        static List<GameObject> s_current;

        /// <summary>Registers a scene builder; the roots it makes with Root are recorded under the scene's name.</summary>
        public static void Scene(string name, Action build)
        {
            Engine.RegisterScene(name, () =>
            {
                s_current = new List<GameObject>();
                SceneRoots[name] = s_current;
                SceneOrder.Remove(name);
                SceneOrder.Add(name);
                try
                {
                    build();
                }
                finally
                {
                    s_current = null;
                }
            });
        }

        /// <summary>A root object of the scene being built.</summary>
        public static GameObject Root(string name)
        {
            var go = new GameObject(name);
            if (s_current != null)
            {
                s_current.Add(go);
            }
            return go;
        }

        /// <summary>A child object at a local position.</summary>
        public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>The object's component of type T, added if missing (so RequireComponent never doubles one).</summary>
        public static T Add<T>(GameObject go) where T : Component
        {
            var c = go.GetComponent<T>();
            if (c == null)
            {
                c = go.AddComponent<T>();
            }
            return c;
        }

        /// <summary>Sets serialised fields by name (private ones of base classes too): Set(c, "m_a", 1, "m_b", x).</summary>
        public static T Set<T>(T target, params object[] nameValues)
        {
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                FieldInfo f = Field(target.GetType(), (string)nameValues[i]);
                f.SetValue(target, Convert(nameValues[i + 1], f.FieldType));
            }
            return target;
        }

        /// <summary>A new instance of a (possibly private) nested [Serializable] class, with fields set.</summary>
        public static object New(Type owner, string nested, params object[] nameValues)
        {
            Type t = owner.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic);
            return Set(Activator.CreateInstance(t, true), nameValues);
        }

        /// <summary>A ScriptableObject asset as Unity loads one: fields set first, then Awake and OnEnable.</summary>
        public static T Asset<T>(params object[] nameValues) where T : ScriptableObject
        {
            T asset = Set((T)Activator.CreateInstance(typeof(T), true), nameValues);
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                for (Type t = typeof(T); t != typeof(ScriptableObject); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(message, Fields, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        m.Invoke(asset, null);
                        break;
                    }
                }
            }
            return asset;
        }

        /// <summary>A blank audio clip of the given length.</summary>
        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 1000f), 1, 1000, false);
        }

        /// <summary>A child with a Text; with localise the text is a string id that LocaliseText translates.</summary>
        public static Text Label(GameObject parent, string name, string text, bool localise = true, float x = 0f, float y = 0f)
        {
            var go = Child(parent, name, x, y);
            var t = Add<Text>(go);
            t.text = text;
            if (localise)
            {
                Add<LocaliseText>(go);
            }
            return t;
        }

        static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, name);
        }

        // Enum names given as strings, and object[] for arrays of private element types.
        static object Convert(object value, Type type)
        {
            if (value is string s && type.IsEnum)
            {
                return Enum.Parse(type, s);
            }
            if (value is Array a && type.IsArray && !type.IsInstanceOfType(a))
            {
                Type e = type.GetElementType();
                Array r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(Convert(a.GetValue(i), e), i);
                }
                return r;
            }
            return value;
        }
    }
}
