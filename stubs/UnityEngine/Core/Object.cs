// Stand-in for Unity's Object, ScriptableObject and TextAsset (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object with an id counter and a destroyed flag, so == and the bool
    /// conversion treat destroyed objects as null. Destruction, cloning and finding hand off to
    /// Engine or scan its live GameObjects.
    /// </summary>
    public class Object
    {
        static int s_nextId;
        internal int m_id = ++s_nextId;
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        /// <summary>
        /// Ids count up from 1 for every object made here, unlike Unity, which gives negative ids
        /// to objects created at runtime.
        /// </summary>
        public int GetInstanceID() { return m_id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            return !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return (other == null || o != null) && this == o;
        }

        public override int GetHashCode() { return m_id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal Object CloneShallow()
        {
            Object o = (Object)MemberwiseClone();
            o.m_id = ++s_nextId;
            o.m_destroyed = false;
            return o;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, true, position, rotation); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject) || type == typeof(Object)) result.Add(go);
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        string m_text;

        internal TextAsset(string text)
        {
            m_text = text;
        }

        public string text { get { return m_text; } }
    }
}
