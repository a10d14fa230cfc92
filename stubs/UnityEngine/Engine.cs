// The host's side of the Unity stand-in: the list of live objects, the script messages in
// Unity's order, frame stepping, Instantiate's copy, Destroy, scene loading, and the blank
// placeholders that stand in for scenes, popups and prefabs (engine assets are not written).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> destroyLater = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static bool buildingAsset;
        static string pendingScene;
        static bool pendingAdditive;

        /// <summary>The assemblies holding the game's own scripts: their fields are filled on
        /// placeholders, and scene and popup handlers are looked up there by name.</summary>
        public static readonly List<Assembly> GameAssemblies = new List<Assembly>();

        /// <summary>The host's scene loader; by default the scene named N is a placeholder carrying NHandler.</summary>
        public static Func<string, GameObject> SceneBuilder = name => Placeholder(name, FindGameType(name + "Handler"));

        /// <summary>Assets the host supplies as Unity's asset loader would (prefabs by path).</summary>
        public static readonly Dictionary<string, Func<Object>> AssetProviders = new Dictionary<string, Func<Object>>();

        /// <summary>Called at the end of each frame, after the scripts (the host's tween and input parts).</summary>
        public static event Action FrameEnded;

        public static string loadedLevelName { get; private set; } = "";

        internal static void Register(GameObject g)
        {
            g.isAsset = buildingAsset;
            objects.Add(g);
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.isAsset).ToList();

        public static Type FindGameType(string name) =>
            GameAssemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

        // ---- script messages -------------------------------------------------------------

        static MethodInfo Message(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messageCache[(type, name)] = m;
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Message(mb.GetType(), name);
            if (m == null) return;
            if (Invoke(mb, m, null) is IEnumerator routine) mb.StartCoroutine(routine);
        }

        static bool Quiet(GameObject g) => building > 0 || g.isAsset;

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken && !mb.destroyed) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Call(mb, "OnDisable");
        }

        /// <summary>The objects reached from g through children that are themselves active.</summary>
        static IEnumerable<GameObject> ActiveSubtree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.children.ToList())
                if (c.gameObject.activeSelfValue)
                    foreach (GameObject d in ActiveSubtree(c.gameObject)) yield return d;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !Quiet(c.gameObject) && c.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (Quiet(g) || g.destroyed || was == g.activeInHierarchy) return;
            foreach (GameObject d in ActiveSubtree(g).ToList())
                foreach (MonoBehaviour mb in d.components.OfType<MonoBehaviour>().ToList())
                {
                    if (was) { Sleep(mb); mb.StopAllCoroutines(); }
                    else Wake(mb);
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || Quiet(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb);
            else Sleep(mb);
        }

        /// <summary>Wakes a hierarchy built quietly (a placeholder or a copy), as Unity does when it appears.</summary>
        static void WakeAll(GameObject root)
        {
            if (root.isAsset || !root.activeInHierarchy) return;
            foreach (GameObject d in ActiveSubtree(root).ToList())
                foreach (MonoBehaviour mb in d.components.OfType<MonoBehaviour>().ToList())
                    Wake(mb);
        }

        // ---- frames -------------------------------------------------------------------------

        static List<MonoBehaviour> Running() =>
            LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(mb => mb.enabled && mb.awoken && !mb.destroyed).ToList();

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>One frame: Start, FixedUpdate, Update, Invoke and coroutines, LateUpdate, then
        /// the destroys and the scene load asked for during the frame.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> running = Running();
            foreach (MonoBehaviour mb in running)
                if (!mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once per Step, whatever deltaTime is, while Unity runs it
            // on its own fixed timestep, zero or several times in a frame.
            foreach (MonoBehaviour mb in running) if (mb.started && Runs(mb)) Call(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in running) if (mb.started && Runs(mb)) Call(mb, "Update");
            foreach (MonoBehaviour mb in LiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken).ToList())
                if (!mb.destroyed) mb.Tick();
            foreach (MonoBehaviour mb in running) if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
            FrameEnded?.Invoke();
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Steps frames until the given game time has passed.</summary>
        public static void Wait(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        static void EndOfFrame()
        {
            foreach (var later in destroyLater.Where(p => p.Key <= Time.time + 1e-5f).ToList())
            {
                destroyLater.Remove(later);
                toDestroy.Add(later.Value);
            }
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name, pendingAdditive);
            }
        }

        // ---- destroy ------------------------------------------------------------------------

        internal static void Destroy(Object o, bool immediate)
        {
            if ((object)o == null || o.destroyed) return;
            if (immediate) DestroyNow(o);
            else if (!toDestroy.Contains(o)) toDestroy.Add(o);
        }

        internal static void DestroyLater(Object o, float delay) { destroyLater.Add(new KeyValuePair<float, Object>(Time.time + delay, o)); }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
                foreach (Component c in g.components.ToList()) DestroyComponent(c);
                g.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.isAsset)
            {
                Sleep(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.destroyed = true;
        }

        // ---- Instantiate ------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is ScriptableObject so) return CloneScriptable(so);
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            // A Material, Mesh or other plain asset throws here, while Unity's Instantiate copies
            // any Object.
            if (root == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            bool wasAsset = buildingAsset;
            building++;
            buildingAsset = false;
            try
            {
                copy = CopyHierarchy(root, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map, 0);
                copy.name = root.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            }
            finally { building--; buildingAsset = wasAsset; }
            WakeAll(copy);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(from.name)
            {
                tag = from.tag, layer = from.layer, placeholder = from.placeholder, activeSelfValue = from.activeSelfValue
            };
            map[from] = g;
            map[from.transform] = g.transform;
            g.transform.localPosition = from.transform.localPosition;
            g.transform.localScale = from.transform.localScale;
            g.transform.localEulerAngles = from.transform.localEulerAngles;
            if (parent != null) g.transform.SetParent(parent, false);
            foreach (Component c in from.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.AttachTo(g);
                g.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in from.transform.children) CopyHierarchy(child.gameObject, g.transform, map);
            return g;
        }

        static ScriptableObject CloneScriptable(ScriptableObject so)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
            CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
            copy.name = so.name + "(Clone)";
            return copy;
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or delegates.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        static bool Serializable(Type t) =>
            t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t);

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                    Type et = a.GetType().GetElementType();
                    Array na = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map, depth), i);
                    return na;
                case IList list when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    Type lt = v.GetType().GetGenericArguments()[0];
                    foreach (object e in list) nl.Add(CopyValue(e, lt, map, depth));
                    return nl;
            }
            if (depth < 8 && Serializable(v.GetType()))
            {
                object n = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            // A value of a type not copied above, such as a dictionary or a class not marked
            // Serializable, ends up shared by the original and the copy. Unity does not serialize
            // these, so its copy keeps what the field's initializer set.
            return v;
        }

        // ---- placeholders -----------------------------------------------------------------

        /// <summary>A blank screen or part: a root named name carrying the component type (when
        /// there is one), its empty serialized fields filled with blank parts, woken once whole.</summary>
        public static GameObject Placeholder(string name, Type component)
        {
            GameObject root;
            building++;
            try
            {
                root = new GameObject(name) { placeholder = true };
                if (component != null) Fill(root.AddComponent(component));
            }
            finally { building--; }
            WakeAll(root);
            return root;
        }

        /// <summary>A placeholder that is an asset (a prefab): never updated, copied by Instantiate.</summary>
        public static GameObject PlaceholderAsset(string name, Type component)
        {
            bool was = buildingAsset;
            buildingAsset = true;
            try { return Placeholder(name, component); }
            finally { buildingAsset = was; }
        }

        internal static bool CanMakeBlank(Type t)
        {
            t = GameObject.ConcreteType(t);
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t != typeof(Transform);
        }

        internal static Component MakeBlankComponent(GameObject g, Type type)
        {
            Component c;
            building++;
            try { c = g.AddComponent(type); Fill(c); }
            finally { building--; }
            if (!g.isAsset && g.activeInHierarchy)
                foreach (MonoBehaviour mb in c.gameObject.GetComponentsInChildren<MonoBehaviour>()) if (!mb.awoken) Wake(mb);
            return c;
        }

        internal static GameObject MakeBlankChild(Transform parent, string name)
        {
            bool was = buildingAsset;
            buildingAsset = parent.gameObject.isAsset;
            try
            {
                var g = new GameObject(name) { placeholder = true };
                g.transform.SetParent(parent, false);
                return g;
            }
            finally { buildingAsset = was; }
        }

        static bool IsGameType(Type t) => GameAssemblies.Contains(t.Assembly);

        /// <summary>Fills the empty serialized fields of a game script, breadth first, so a field of
        /// a game script's type takes the one already in the screen. Each blank part (or each
        /// array of them) sits in a blank group of its own under the owner, as parts of a screen
        /// sit in groups that the scripts show, hide and move.</summary>
        static void Fill(Component c)
        {
            var queue = new Queue<(object target, GameObject owner, int depth)>();
            queue.Enqueue((c, c.gameObject, 0));
            while (queue.Count > 0)
            {
                var (target, owner, depth) = queue.Dequeue();
                if (!IsGameType(target.GetType()) || depth > 6) continue;
                foreach (FieldInfo f in SerializedFields(target.GetType()))
                {
                    object v = f.GetValue(target);
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); continue; }
                    if (ft.IsArray)
                    {
                        Type et = ft.GetElementType();
                        if ((v == null || ((Array)v).Length == 0) && Blankable(et))
                        {
                            Array a = Array.CreateInstance(et, 3);
                            GameObject group = MakeBlankChild(owner.transform, f.Name + "Group");
                            for (int i = 0; i < 3; i++) a.SetValue(Blank(et, group, f.Name + i, queue, depth, false), i);
                            f.SetValue(target, a);
                        }
                        continue;
                    }
                    if (v == null && Blankable(ft)) f.SetValue(target, Blank(ft, owner, f.Name, queue, depth, true));
                    else if (v != null && Serializable(ft) && !IsCollection(ft)) queue.Enqueue((v, owner, depth + 1));
                }
            }
        }

        static bool IsCollection(Type t) => typeof(IEnumerable).IsAssignableFrom(t);

        static bool Blankable(Type t) =>
            t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && CanMakeBlank(t) || t == typeof(Transform))
            || (Serializable(t) && !IsCollection(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);

        static object Blank(Type t, GameObject owner, string name, Queue<(object, GameObject, int)> queue, int depth, bool single)
        {
            if (single && typeof(MonoBehaviour).IsAssignableFrom(t) && IsGameType(t))
            {
                Component existing = owner.transform.root.gameObject.GetComponentsInChildren(t, true).FirstOrDefault();
                if (existing != null) return existing;
            }
            if (Serializable(t))
            {
                object n = Activator.CreateInstance(t, true);
                queue.Enqueue((n, owner, depth + 1));
                return n;
            }
            GameObject g = MakeBlankChild((single ? MakeBlankChild(owner.transform, name + "Group") : owner).transform, name);
            if (t == typeof(GameObject)) return g;
            if (t == typeof(Transform)) return g.transform;
            Component c = g.AddComponent(t);
            queue.Enqueue((c, g, depth + 1));
            return c;
        }

        // ---- scenes and assets --------------------------------------------------------------

        internal static void RequestScene(string name, bool additive)
        {
            pendingScene = name;
            pendingAdditive = additive;
        }

        /// <summary>Loads a scene at once: every object not kept across loads goes, then the builder makes the scene.</summary>
        public static GameObject LoadSceneNow(string name, bool additive = false)
        {
            if (!additive)
                foreach (GameObject g in LiveObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad))
                    DestroyNow(g);
            loadedLevelName = name;
            // Any name gives a scene here, built by SceneBuilder, while Unity reports an error for
            // a scene that is not in the build.
            return SceneBuilder(name);
        }

        internal static Object LoadAsset(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (assets.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset;
            if (AssetProviders.TryGetValue(path, out var provider)) asset = provider();
            else
            {
                // A path with no provider still yields a blank placeholder, never null, while
                // Unity's asset loading gives null for a path that holds no asset.
                string name = path.Substring(path.LastIndexOf('/') + 1);
                Type component = typeof(Component).IsAssignableFrom(type) && CanMakeBlank(type) ? type : FindGameType(name + "Handler");
                asset = PlaceholderAsset(name, component);
            }
            if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) asset = g.GetComponent(type);
            return assets[key] = asset;
        }

        /// <summary>Drops every object, asset and pending work, and turns the clock back: a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear();
            toDestroy.Clear();
            destroyLater.Clear();
            assets.Clear();
            pendingScene = null;
            building = 0;
            buildingAsset = false;
            FrameEnded = null;
            Time.time = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            loadedLevelName = "";
        }
    }
}
