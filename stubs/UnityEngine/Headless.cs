// Stand-in for UnityEngine (headless engine): the frame loop, object life cycle and the host's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Headless
{
    public static class Engine
    {
        #region Host API
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        public static void RegisterPrefab(string path, Func<Object> build) { _prefabBuilders[Norm(path)] = build; _prefabs.Remove(Norm(path)); }

        /// <summary>Raised once a frame before Update (other stand-ins deliver their callbacks here).</summary>
        public static event Action FrameUpdate;

        public static void Step(float deltaTime)
        {
            InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.NewFrame();
                RunStarts();
                // FixedUpdate and the physics step run exactly once per Step, whatever deltaTime
                // is. Unity runs them zero or more times per frame to keep a fixed timestep.
                ForEachRunning("FixedUpdate");
                Physics.Step(Time.deltaTime);
                ResumeCoroutines(w => w is WaitForFixedUpdate);
                Catch(() => FrameUpdate?.Invoke());
                RunStarts();
                ForEachRunning("Update");
                ResumeCoroutines(w => !(w is WaitForEndOfFrame) && !(w is WaitForFixedUpdate));
                RunInvokes();
                RunStarts();
                ForEachRunning("LateUpdate");
                ResumeCoroutines(w => w is WaitForEndOfFrame);
                RunDestroys();
            }
            finally { InFrame = false; }
            SceneManager.EndOfFrame();
        }

        public static void PressButton(string name) => Input.Set(name, true);
        public static void ReleaseButton(string name) => Input.Set(name, false);
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        public static void PressKey(KeyCode key) => Input.Set(key.ToString(), true);
        public static void ReleaseKey(KeyCode key) => Input.Set(key.ToString(), false);

        public static IReadOnlyList<string> OpenedUrls => Application._openedUrls;
        /// <summary>The device the game believes it runs on (null: this machine's desktop platform).</summary>
        public static RuntimePlatform? Platform { get => Application._platform; set => Application._platform = value; }
        public static bool QuitRequested => Application._quit;
        public static string PlayerPrefsPath { get => PlayerPrefs.Path; set => PlayerPrefs.Path = value; }

        public static IEnumerable<GameObject> AllGameObjects() => Live().ToList();
        #endregion

        #region Objects
        internal static bool InFrame;
        internal static int Suspend;
        internal static bool AssetMode => _assetDepth > 0;
        static int _assetDepth;
        static readonly List<GameObject> _roots = new List<GameObject>();

        internal static void Register(GameObject go) => _roots.Add(go);
        internal static void RootChanged(GameObject go)
        {
            if (go._isAsset) return;
            bool isRoot = go.transform._parent == null;
            if (isRoot && !_roots.Contains(go)) _roots.Add(go);
            if (!isRoot) _roots.Remove(go);
        }
        internal static int RootIndex(GameObject go) => Math.Max(0, _roots.IndexOf(go));
        internal static void SetRootIndex(GameObject go, int i) { if (_roots.Remove(go)) _roots.Insert(Mathf.Clamp(i, 0, _roots.Count), go); }
        internal static IEnumerable<GameObject> Roots() => _roots.ToArray();
        internal static IEnumerable<GameObject> Live() => Roots().SelectMany(r => r.Descendants(true));
        static IEnumerable<MonoBehaviour> Behaviours() => Live().SelectMany(g => g._components).OfType<MonoBehaviour>().ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive) =>
            Live().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.LiveComponents.Where(type.IsInstanceOfType).Cast<Object>());

        internal static bool RequiresRect(Type t) =>
            t.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().Any(r => r.m_Type0 == typeof(RectTransform) || r.m_Type1 == typeof(RectTransform) || r.m_Type2 == typeof(RectTransform));

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A non-root target marks its whole root object here. Unity's DontDestroyOnLoad only
            // works on root GameObjects and warns otherwise.
            go = go.transform.root.gameObject;
            go._keep = true;
            go._scene = SceneManager.DontDestroyScene;
        }
        #endregion

        #region Life cycle
        internal static void Activate(GameObject go)
        {
            if (Suspend > 0 || go._isAsset || !go.activeInHierarchy) return;
            ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy || go._isAsset) return;
            foreach (var c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                if (!mb._awoken)
                {
                    FillBlanks(mb);
                    mb._awoken = true;
                    Call(mb, "Awake");
                    if (!go.activeInHierarchy) return;
                }
                if (mb._enabled && !mb._signaled && !mb._destroyed)
                {
                    mb._signaled = true;
                    Call(mb, "OnEnable");
                    if (!go.activeInHierarchy) return;
                }
            }
            foreach (var ch in go.transform._children.ToArray()) ActivateTree(ch._gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                StopCoroutines(mb, _ => true);
                if (mb._signaled) { mb._signaled = false; Call(mb, "OnDisable"); }
            }
            foreach (var ch in go.transform._children.ToArray()) Deactivate(ch._gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb._gameObject == null) return;
            if (mb._enabled) Activate(mb._gameObject);
            else if (mb._signaled) { mb._signaled = false; Call(mb, "OnDisable"); }
        }

        /// <summary>Runs a scene or prefab builder with Awake deferred; then fills blank references and wakes the new objects.</summary>
        internal static T Build<T>(Func<T> build, bool asset)
        {
            Suspend++;
            if (asset) _assetDepth++;
            T result;
            try { result = build(); }
            finally { Suspend--; if (asset) _assetDepth--; }
            if (!asset && Suspend == 0)
            {
                foreach (var r in Roots()) FillBlanksTree(r);
                foreach (var r in Roots()) Activate(r);
            }
            return result;
        }

        static void FillBlanksTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray()) if (c is MonoBehaviour mb) FillBlanks(mb);
            foreach (var ch in go.transform._children.ToArray()) FillBlanksTree(ch._gameObject);
        }

        static bool IsStubType(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        yield return f;
        }

        /// <summary>
        /// Unlike Unity, which leaves an unassigned reference null, this creates a child GameObject
        /// named after each null serialized field of a GameObject, Transform or concrete Component
        /// type and assigns it. An object that is itself a third-level generated child fills
        /// nothing, so the chain stops there.
        /// </summary>
        static void FillBlanks(MonoBehaviour mb)
        {
            if (mb._blanksFilled) return;
            mb._blanksFilled = true;
            var go = mb._gameObject;
            if (go._blankDepth >= 3) return;
            foreach (var f in SerializedFields(mb.GetType(), typeof(MonoBehaviour)))
            {
                var ft = f.FieldType;
                if (IsStubType(f.DeclaringType) || f.GetValue(mb) != null) continue;
                if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) { f.SetValue(mb, Activator.CreateInstance(ft)); continue; }
                bool isGo = ft == typeof(GameObject);
                if (!isGo && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || ft.IsInterface
                    || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || ft.ContainsGenericParameters)) continue;
                Suspend++;
                try
                {
                    bool rect = go.transform is RectTransform || ft == typeof(RectTransform);
                    var child = new GameObject(f.Name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
                    child._blankDepth = go._blankDepth + 1;
                    child.transform.SetParent(go.transform, false);
                    object value = isGo ? child : typeof(Transform).IsAssignableFrom(ft) ? (object)child.transform : child.AddComponent(ft);
                    f.SetValue(mb, value);
                }
                finally { Suspend--; }
            }
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!_destroyQueue.Any(d => ReferenceEquals(d.obj, obj))) _destroyQueue.Add((obj, Time.time + t));
        }
        static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();

        static void RunDestroys()
        {
            var due = _destroyQueue.Where(d => d.time <= Time.time).ToList();
            _destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) if (d.obj) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.Descendants(true).ToList();
                foreach (var g in all) foreach (var c in g._components.ToArray())
                    if (c is MonoBehaviour mb && mb._signaled) { mb._signaled = false; Call(mb, "OnDisable"); }
                foreach (var g in all) foreach (var c in g._components.ToArray())
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Call(mb, "OnDestroy");
                foreach (var g in all)
                {
                    foreach (var c in g._components) { c._destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    g._destroyed = true;
                }
                go.transform._parent?._children.Remove(go.transform);
                _roots.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour mb)
                {
                    if (mb._signaled) { mb._signaled = false; Call(mb, "OnDisable"); }
                    if (mb._awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                comp._destroyed = true;
                comp._gameObject?._components.Remove(comp);
            }
            else obj._destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, _ => true);
            _invokes.RemoveAll(i => i.owner == (object)mb);
        }

        internal static void DropScene()
        {
            foreach (var r in Roots()) if (!r._keep) DestroyNow(r);
            _destroyQueue.RemoveAll(d => !d.obj);
        }
        #endregion

        #region Messages
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (_methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return _methods[(type, name, args)] = m;
        }

        internal static object Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static bool Send(GameObject go, string method, object value)
        {
            bool any = false;
            // Every live component is searched, including ones that are not MonoBehaviours,
            // whereas Unity's SendMessage only targets MonoBehaviours.
            foreach (var c in go.LiveComponents)
            {
                var m = (value != null ? FindMethod(c.GetType(), method, 1) : null) ?? FindMethod(c.GetType(), method, 0) ?? FindMethod(c.GetType(), method, 1);
                if (m == null) continue;
                any = true;
                try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            return any;
        }

        /// <summary>Sends a message with arguments to every live MonoBehaviour (OnApplicationQuit and the like).</summary>
        internal static void SendAll(string name, params object[] args)
        {
            foreach (var mb in Behaviours()) if (!mb._destroyed) Call(mb, name, args);
        }

        static void Catch(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static void RunStarts()
        {
            foreach (var mb in Behaviours())
                if (mb._signaled && !mb._started && !mb._destroyed)
                {
                    mb._started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
        }

        static void ForEachRunning(string name)
        {
            foreach (var mb in Behaviours())
                if (mb._signaled && mb._started && !mb._destroyed) Call(mb, name);
        }
        #endregion

        #region Coroutines and Invoke
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine, _method = method };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in _coroutines.Where(c => c._owner == (object)owner && match(c)).ToList()) { c._done = true; _coroutines.Remove(c); }
        }

        static void Advance(Coroutine co)
        {
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
                co._wait = y;
                co._waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co._until = Time.time + w._seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co._done = true; _coroutines.Remove(co); }

        static bool Ready(Coroutine co)
        {
            switch (co._wait)
            {
                case WaitForSeconds _: return Time.time >= co._until && Time.frameCount > co._waitFrame;
                case Coroutine c: return c._done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return true;
                case WaitForFixedUpdate _: return Time.frameCount > co._waitFrame;
                default: return Time.frameCount > co._waitFrame;
            }
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (var co in _coroutines.ToList())
                if (!co._done && phase(co._wait) && Ready(co) && !co._owner._destroyed) Advance(co);
        }

        class Invocation { public MonoBehaviour owner; public string name; public float time, rate; }
        static readonly List<Invocation> _invokes = new List<Invocation>();

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate) =>
            _invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + delay, rate = rate });
        internal static void CancelInvoke(MonoBehaviour owner, string name) => _invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => _invokes.Any(i => i.owner == (object)owner && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var inv in _invokes.ToList())
            {
                if (inv.time > Time.time || !_invokes.Contains(inv)) continue;
                if (inv.rate > 0) inv.time += Math.Max(inv.rate, 1e-4f); else _invokes.Remove(inv);
                if (!inv.owner._destroyed) Call(inv.owner, inv.name);
            }
        }
        #endregion

        #region Prefabs
        static readonly Dictionary<string, Func<Object>> _prefabBuilders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> _prefabs = new Dictionary<string, Object>();
        static string Norm(string path) => path.Replace('\\', '/').Trim('/');

        internal static Object LoadAsset(string path)
        {
            path = Norm(path);
            if (_prefabs.TryGetValue(path, out var o) && o) return o;
            if (!_prefabBuilders.TryGetValue(path, out var build)) return null;
            o = Build(build, true);
            if (o != null) o.name = o.name.Length == 0 ? path.Split('/').Last() : o.name;
            return _prefabs[path] = o;
        }
        internal static IEnumerable<string> AssetPaths(string folder)
        {
            folder = Norm(folder);
            return _prefabBuilders.Keys.Where(k => folder.Length == 0 || k.StartsWith(folder + "/")).ToList();
        }
        #endregion

        #region Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // Every non-readonly field is copied by reference, serialized or not. Unity's
                // Instantiate copies only serialized data and gives the clone its own copies of
                // serializable class and list values.
                foreach (var f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
                copy._destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject result;
            Suspend++;
            try
            {
                result = CopyTree(srcGo, map);
                foreach (var pair in map.ToList()) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                result.name = srcGo.name + "(Clone)";
                result._activeSelf = srcGo._activeSelf;
                var t = result.transform;
                if (parent != null) t.SetParent(parent, worldSpace && position == null);
                if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            finally { Suspend--; }
            Activate(result);
            return original is GameObject ? result : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[src] = go;
            map[src.transform] = go.transform;
            src.transform.CopyLocal(go.transform);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go._blankDepth = src._blankDepth;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var prev = Component.s_constructing;
                Component.s_constructing = go;
                Component copy;
                try { copy = (Component)Activator.CreateInstance(c.GetType(), true); }
                finally { Component.s_constructing = prev; }
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
            }
            foreach (var ch in src.transform._children)
            {
                if (ch._destroyed) continue;
                var cg = CopyTree(ch._gameObject, map);
                cg.transform._parent = go.transform;
                go.transform._children.Add(cg.transform);
                _roots.Remove(cg);
            }
            return go;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly || IsStubType(t)) yield return f;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            var stop = src is MonoBehaviour ? typeof(MonoBehaviour) : src is Behaviour ? typeof(Behaviour) : typeof(Component);
            for (var t = src.GetType(); t != null && t != stop; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
                    if (!serialized && !IsStubType(t)) continue;
                    if (f.IsInitOnly && !IsStubType(t)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, 0));
                }
            if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
        }

        static object CopyValue(object v, object fresh, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var mapped)) return mapped;
            var type = v.GetType();
            if (v is Object || type.IsPrimitive || type.IsEnum || v is string || type.IsValueType || depth > 8) return v;
            if (v is Events.UnityEventBase) return fresh ?? v;
            if (v is Delegate) return fresh;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), null, map, depth + 1), i);
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in list) copy.Add(CopyValue(e, null, map, depth + 1));
                return copy;
            }
            if (type.Attributes.HasFlag(TypeAttributes.Serializable) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var copy = Activator.CreateInstance(type, true);
                foreach (var f in SerializedFields(type, typeof(object))) f.SetValue(copy, CopyValue(f.GetValue(v), f.GetValue(copy), map, depth + 1));
                return copy;
            }
            return v;
        }
        #endregion
    }
}
