// Stand-in for Unity's player loop, scene loading and object lifetime; the host drives it (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime = 1f / 60f;
        public static bool LogToConsole = true;
        public static string PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static Action OnQuit;
        public static Quaternion HeadRotation = Quaternion.identity;

        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        internal static int s_mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static Dictionary<Type, int> s_executionOrder = new Dictionary<Type, int>();
        static List<KeyValuePair<string, AsyncOperation>> s_loads = new List<KeyValuePair<string, AsyncOperation>>();
        static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static List<GameObject> s_buildList;
        static int s_building;
        static int s_assetMode;
        static int s_order;

        // ---- host API ----

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        public static void RegisterResource(string path, Object asset) { s_resources[path] = asset; }

        /// <summary>The project's Script Execution Order for a script type (Unity's default is 0).</summary>
        public static void SetExecutionOrder(Type script, int order) { s_executionOrder[script] = order; }

        public static T Asset<T>(Func<T> build)
        {
            s_assetMode++;
            try { return build(); }
            finally { s_assetMode--; }
        }

        public static void Boot(string firstScene)
        {
            s_mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            LoadNow(firstScene, SceneManagement.LoadSceneMode.Single);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            s_mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            Time.Advance(FrameTime);
            ProcessLoads();
            Input.NextFrame();
            foreach (GameObject cam in GameObject.FindGameObjectsWithTag("MainCamera")) cam.transform.localRotation = HeadRotation;

            List<Component> comps = new List<Component>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.m_deferred && go.activeInHierarchy) comps.AddRange(go.m_components);
            }
            // Unity's Script Execution Order setting: a lower order runs first (stable, default 0).
            if (s_executionOrder.Count > 0) comps = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(comps, c => s_executionOrder.ContainsKey(c.GetType()) ? s_executionOrder[c.GetType()] : 0));
            // Start before the physics step, as Unity does.
            foreach (Component c in comps)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // One destroyed before its first frame (e.g. in Awake) never starts.
                if (mb != null && !mb.m_started && Runs(mb) && !s_destroys.Exists(d => d.Value <= Time.time && (d.Key == mb || d.Key == mb.m_gameObject)))
                {
                    mb.m_started = true;
                    SendMessage(mb, "Start", null);
                }
            }
            // FixedUpdate and the physics step run exactly once per frame here, over the whole
            // frame's deltaTime, and are skipped when that is zero. Unity runs them at its fixed
            // timestep, which can be zero or several times in one frame.
            if (Time.deltaTime > 0f)
            {
                Phase(comps, "FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            Phase(comps, "Update");
            RunCoroutines(false);
            Phase(comps, "LateUpdate");
            foreach (Component c in comps)
            {
                if (!c.m_destroyed && c.EngineEnabled && c.m_gameObject.activeInHierarchy)
                {
                    try { c.OnEngineUpdate(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            RunCoroutines(true);
            ProcessDestroys();
        }

        // Like a phone app being suspended or resumed: focus and pause messages to every script.
        public static void Pause(bool paused)
        {
            foreach (string message in paused ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" })
            {
                foreach (GameObject go in LiveObjects())
                {
                    foreach (Component c in go.m_components.ToArray())
                    {
                        if (c is MonoBehaviour) SendMessage(c, message, message == "OnApplicationPause" ? paused : !paused);
                    }
                }
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_asset) MarkDestroyed(go);
                else if (go.transform.m_parent == null) DestroyGameObject(go);
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_resources.Clear();
            s_scenes.Clear();
            s_executionOrder.Clear();
            s_loads.Clear();
            s_destroys.Clear();
            s_buildList = null;
            s_building = 0;
            s_assetMode = 0;
            HeadRotation = Quaternion.identity;
            Application.s_logHandler = null;
            s_mainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.s_values.Clear();
            Physics.Reset();
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            go.m_order = ++s_order;
            if (s_assetMode > 0) go.m_asset = true;
            else if (s_building > 0)
            {
                go.m_deferred = true;
                s_buildList.Add(go);
            }
            s_objects.Add(go);
        }

        // Live scene objects (not assets, not destroyed), in creation order.
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_objects.Count; i++)
            {
                GameObject go = s_objects[i];
                if (!go.m_destroyed && !go.m_asset) yield return go;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_gameObject;
            if (go.m_asset || go.m_deferred) return;
            if (s_building > 0)
            {
                go.m_deferred = true;
                s_buildList.Add(go);
                return;
            }
            if (go.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                try { c.OnEngineAwake(); }
                catch (Exception e) { Debug.LogException(e); }
                if (c is MonoBehaviour) SendMessage(c, "Awake", null);
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.m_enabled && !b.m_enableSent && !b.m_destroyed && b.m_gameObject.activeInHierarchy)
            {
                b.m_enableSent = true;
                if (b is MonoBehaviour) SendMessage(b, "OnEnable", null);
            }
        }

        static void WakeTree(GameObject go)
        {
            if (!go.m_activeSelf || go.m_asset || go.m_deferred) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!c.m_destroyed && go.activeInHierarchy) Wake(c);
            }
            foreach (Transform t in go.transform.m_children.ToArray()) WakeTree(t.m_gameObject);
        }

        static void SleepTree(GameObject go, bool root)
        {
            if (!root && !go.m_activeSelf) return;
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.m_enableSent)
                {
                    b.m_enableSent = false;
                    if (b is MonoBehaviour) SendMessage(b, "OnDisable", null);
                }
            }
            foreach (Transform t in go.transform.m_children.ToArray()) SleepTree(t.m_gameObject, false);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now || go.m_asset) return;
            if (now)
            {
                WakeTree(go);
                return;
            }
            SleepTree(go, true);
            foreach (Coroutine c in s_coroutines)
            {
                if (!c.m_owner.m_gameObject.activeInHierarchy) c.Stop();
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.m_gameObject;
            if (go == null || !b.m_awoken || b.m_destroyed || go.m_asset || go.m_deferred || !go.activeInHierarchy) return;
            if (b.m_enabled != b.m_enableSent)
            {
                b.m_enableSent = b.m_enabled;
                if (b is MonoBehaviour) SendMessage(b, b.m_enabled ? "OnEnable" : "OnDisable", null);
            }
        }

        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go.m_transform;
            RectTransform rt = old as RectTransform;
            if (rt != null) return rt;
            rt = new RectTransform();
            rt.m_gameObject = go;
            rt.CopyLocal(old);
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            rt.m_children = old.m_children;
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            go.m_transform = rt;
            go.m_components[0] = rt;
            old.m_destroyed = true;
            return rt;
        }

        static bool Runs(Behaviour b)
        {
            return !b.m_destroyed && b.m_enabled && b.m_awoken && b.m_gameObject.activeInHierarchy;
        }

        static void Phase(List<Component> comps, string message)
        {
            foreach (Component c in comps)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_started && Runs(mb)) SendMessage(mb, message, null);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            int count = s_coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = s_coroutines[i];
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed || !c.m_owner.m_gameObject.activeInHierarchy) c.Stop();
                else if (c.Ready(endOfFrame)) c.Step();
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- messages ----

        static Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // The most derived declarations of a message: [0] without parameter, [1] with one parameter.
        static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> cache;
            if (!s_methods.TryGetValue(type, out cache)) s_methods[type] = cache = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (cache.TryGetValue(name, out found)) return found;
            found = new MethodInfo[2];
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && n <= 1 && found[n] == null && !m.IsGenericMethodDefinition) found[n] = m;
                }
            }
            cache[name] = found;
            return found;
        }

        // Calls a message method by name (private too); returns whether the target has one.
        internal static bool SendMessage(Object target, string name, object arg)
        {
            MethodInfo[] ms = FindMethods(target.GetType(), name);
            MethodInfo m = ms[1] != null && arg != null && ms[1].GetParameters()[0].ParameterType.IsInstanceOfType(arg) ? ms[1] : ms[0];
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m == ms[0] ? null : new object[] { arg });
                MonoBehaviour mb = target as MonoBehaviour;
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // including Awake and Update. Unity does this only for some messages, such as
                // Start.
                if (r is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> keep = new List<KeyValuePair<Object, float>>();
            for (int i = 0; i < s_destroys.Count; i++)
            {
                if (s_destroys[i].Value > Time.time) keep.Add(s_destroys[i]);
                else if (!s_destroys[i].Key.m_destroyed) DestroyNow(s_destroys[i].Key);
            }
            s_destroys = keep;
            s_objects.RemoveAll(go => go.m_destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component) DestroyComponent((Component)obj);
            else obj.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            SleepTree(go, true);
            CallOnDestroy(go);
            Transform p = go.transform.m_parent;
            if (p != null) p.m_children.Remove(go.transform);
            MarkDestroyed(go);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) EndComponent(c);
            foreach (Transform t in go.transform.m_children.ToArray()) CallOnDestroy(t.m_gameObject);
        }

        static void EndComponent(Component c)
        {
            if (c.m_destroyed) return;
            try { c.OnEngineDestroy(); }
            catch (Exception e) { Debug.LogException(e); }
            if (c.m_awoken && c is MonoBehaviour) SendMessage(c, "OnDestroy", null);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                StopCoroutines(c);
            }
            foreach (Transform t in go.transform.m_children) MarkDestroyed(t.m_gameObject);
        }

        static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.m_enableSent)
            {
                b.m_enableSent = false;
                if (b is MonoBehaviour) SendMessage(b, "OnDisable", null);
            }
            EndComponent(c);
            c.m_gameObject.m_components.Remove(c);
            c.m_destroyed = true;
            StopCoroutines(c);
        }

        static void StopCoroutines(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner == c) co.Stop();
            }
        }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, SceneManagement.LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_additive = mode == SceneManagement.LoadSceneMode.Additive;
            s_loads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        static void ProcessLoads()
        {
            List<KeyValuePair<string, AsyncOperation>> loads = s_loads;
            s_loads = new List<KeyValuePair<string, AsyncOperation>>();
            foreach (KeyValuePair<string, AsyncOperation> l in loads)
            {
                LoadNow(l.Key, l.Value.m_additive ? SceneManagement.LoadSceneMode.Additive : SceneManagement.LoadSceneMode.Single);
                l.Value.m_done = true;
            }
        }

        static void LoadNow(string name, SceneManagement.LoadSceneMode mode)
        {
            Action build;
            if (!s_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (GameObject go in new List<GameObject>(LiveObjects()))
                {
                    if (go.transform.m_parent == null && !go.m_dontDestroy) DestroyGameObject(go);
                }
            }
            List<GameObject> outer = s_buildList;
            List<GameObject> list = s_buildList = new List<GameObject>();
            s_building++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_building--;
                s_buildList = outer;
            }
            foreach (GameObject go in list) go.m_deferred = false;
            foreach (GameObject go in list)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!c.m_destroyed && !go.m_destroyed && go.activeInHierarchy) Wake(c);
                }
            }
        }

        // ---- resources ----

        internal static Object LoadResource(string path, Type type)
        {
            Object asset;
            if (s_resources.TryGetValue(path, out asset))
            {
                if (asset is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            // A path the host has not registered is read from a text file in a Resources folder
            // next to the running assembly, trying .txt, .json, .bytes and .csv in that order.
            // This happens only when a TextAsset fits the requested type; any other type gives
            // null. Unity loads from the built Resources assets instead.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in new string[] { ".txt", ".json", ".bytes", ".csv" })
            {
                string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"), path + ext);
                if (File.Exists(file))
                {
                    TextAsset text = new TextAsset(File.ReadAllText(file));
                    text.name = Path.GetFileName(path);
                    s_resources[path] = text;
                    return text;
                }
            }
            return null;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component) srcGo = ((Component)original).m_gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            if (srcGo == null)
            {
                Object copy = original.CloneShallow();
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.transform;
            rt.localPosition = place ? position : srcGo.transform.position;
            rt.localRotation = place ? rotation : srcGo.transform.rotation;
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                // Every instance field below the engine base types is copied, private and
                // [NonSerialized] ones included. Unity's Instantiate copies only serialized
                // fields, so in Unity a clone's other fields keep their initializer values.
                if (kv.Key is Component && kv.Key.GetType() != typeof(Transform)) CopyFields(kv.Key, kv.Value, map, 0);
            }
            if (!root.m_asset && !root.m_deferred && root.activeInHierarchy) WakeTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_activeSelf = src.m_activeSelf;
            if (src.transform is RectTransform) MakeRectTransform(go);
            go.transform.CopyLocal(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                if (c is Behaviour) ((Behaviour)nc).m_enabled = ((Behaviour)c).m_enabled;
                go.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform t in src.transform.m_children)
            {
                GameObject child = CloneTree(t.m_gameObject, map);
                child.transform.m_parent = go.transform;
                go.transform.m_children.Add(child.transform);
            }
            return go;
        }

        static bool IsStandInBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        static bool IsSerializableType(Type t)
        {
            return t.IsSerializable && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
                && !typeof(Object).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = dst.GetType(); t != null && !IsStandInBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null)
            {
                Object r;
                return map.TryGetValue(o, out r) ? r : o;
            }
            Type t = v.GetType();
            if (depth > 7) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                IList list = (IList)v;
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CopyValue(e, map, depth + 1));
                return copy;
            }
            if (!IsSerializableType(t) || t.Namespace == "UnityEngine") return v;
            object inst = t.IsValueType ? v : FormatterServices.GetUninitializedObject(t);
            CopyFields(v, inst, map, depth + 1);
            return inst;
        }

        // Unity's deserialiser gives null serialised arrays, lists and [Serializable] class fields a value.
        internal static void InitSerializedFields(object obj) { InitFields(obj, 0); }

        static void InitFields(object obj, int depth)
        {
            if (depth > 7) return;
            for (Type t = obj.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(obj);
                    if (v == null)
                    {
                        if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                        else if (IsList(ft)) v = Activator.CreateInstance(ft);
                        else if (ft.IsClass && !ft.IsAbstract && IsSerializableType(ft)) v = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : FormatterServices.GetUninitializedObject(ft);
                        else continue;
                        f.SetValue(obj, v);
                    }
                    if (ft.IsClass && !ft.IsArray && !IsList(ft) && IsSerializableType(ft)) InitFields(v, depth + 1);
                }
            }
        }
    }
}
