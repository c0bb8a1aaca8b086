// Stand-in for Unity's GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject: each object starts with a Transform and keeps its components in
    /// a list, which the component lookups walk in order. activeInHierarchy is found by walking up
    /// the parents. The static finds scan Engine.LiveObjects and return only active matches.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_asset;
        internal bool m_deferred;
        internal bool m_dontDestroy;
        internal int m_order;
        int m_layer;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any number is stored as the layer, unlike Unity, which rejects a layer outside 0 to 31.
        /// </summary>
        public int layer { get { return m_layer; } set { m_layer = value; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type named by each RequireComponent attribute is added, unlike
                // Unity, which also adds the second and third.
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            if (type == typeof(RectTransform)) return Engine.MakeRectTransform(this);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            Engine.InitSerializedFields(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
            {
                if (c is T) list.Add((T)(object)c);
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                CollectInChildren(child.m_gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                T c = t.m_gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour && Engine.SendMessage(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The name is compared whole, unlike Unity, which treats a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }
    }
}
