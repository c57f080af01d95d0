// Stand-in for UnityEngine (headless engine): GameObject, Component, Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_constructing;
        internal GameObject _gameObject;

        public Component() { _gameObject = s_constructing; }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name ?? ""; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => _gameObject.GetComponent(t);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);
        public Component[] GetComponents(Type t) => _gameObject.GetComponents(t);
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => _gameObject.GetComponentInChildren(t);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => _gameObject.GetComponentsInChildren(includeInactive, result);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => _gameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public Component GetComponentInParent(Type t) => _gameObject.GetComponentInParent(t);
        public T[] GetComponentsInParent<T>() => _gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string method) => _gameObject.SendMessage(method);
        public void SendMessage(string method, object value) => _gameObject.SendMessage(method, value);
        public void SendMessage(string method, SendMessageOptions options) => _gameObject.SendMessage(method, options);
        public void SendMessage(string method, object value, SendMessageOptions options) => _gameObject.SendMessage(method, value, options);
        public void BroadcastMessage(string method) => _gameObject.BroadcastMessage(method);
        public void BroadcastMessage(string method, object value) => _gameObject.BroadcastMessage(method, value);
        public void BroadcastMessage(string method, object value, SendMessageOptions options) => _gameObject.BroadcastMessage(method, value, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy && (!(this is MonoBehaviour mb) || mb._signaled);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _keep;
        internal int _blankDepth;
        internal Scene _scene;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _isAsset = Engine.AssetMode;
            _scene = SceneManager.GetActiveScene();
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) || components.Any(Engine.RequiresRect);
            Engine.Suspend++;
            try
            {
                AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
                if (!_isAsset) Engine.Register(this);
                foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
            finally { Engine.Suspend--; }
            Engine.Activate(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here. Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted and null becomes "Untagged". Unity rejects a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public bool CompareTag(string t) => _tag == t;
        public Scene scene => _transform.root.gameObject._scene;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed) return false;
                for (var t = _transform; t != null; t = t._parent) if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            if (value) Engine.Activate(this); else Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// There is no DisallowMultipleComponent check, so a second copy of such a type is added.
        /// Unity refuses it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (_destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (_transform != null && (type == typeof(Transform) || _transform.GetType() == type)) return _transform;
            }
            Engine.Suspend++;
            Component c;
            try
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
                var prev = Component.s_constructing;
                Component.s_constructing = this;
                try { c = (Component)Activator.CreateInstance(type, true); }
                finally { Component.s_constructing = prev; }
                c._gameObject = this;
                if (c is Transform t)
                {
                    if (_transform != null)
                    {
                        _transform.MoveTo(t);
                        _transform._destroyed = true;
                        _components[_components.IndexOf(_transform)] = t;
                    }
                    else _components.Insert(0, t);
                    _transform = t;
                }
                else _components.Add(c);
            }
            finally { Engine.Suspend--; }
            Engine.Activate(this);
            return c;
        }

        static IEnumerable<Component> Alive(IEnumerable<Component> cs) => cs.Where(c => !c._destroyed);
        internal IEnumerable<Component> LiveComponents => Alive(_components.ToArray());

        public T GetComponent<T>() { foreach (var c in LiveComponents) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => LiveComponents.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => LiveComponents.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => LiveComponents.Where(type.IsInstanceOfType).ToArray();

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (_destroyed || (!includeInactive && !activeInHierarchy)) yield break;
            yield return this;
            foreach (var ch in _transform._children.ToArray())
                foreach (var g in ch._gameObject.Descendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
                if (includeInactive || t._gameObject.activeInHierarchy) yield return t._gameObject;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.LiveComponents).OfType<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Descendants(includeInactive).SelectMany(g => g.LiveComponents).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
        public Component GetComponentInParent(Type type) => Ancestors(false).SelectMany(g => g.LiveComponents).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.LiveComponents).OfType<T>().ToArray();

        public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            if (!Engine.Send(this, method, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {method} has no receiver!");
        }
        public void BroadcastMessage(string method) => BroadcastMessage(method, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string method, object value) => BroadcastMessage(method, value, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string method, SendMessageOptions options) => BroadcastMessage(method, null, options);
        public void BroadcastMessage(string method, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var g in Descendants(false)) any |= Engine.Send(g, method, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"BroadcastMessage {method} has no receiver!");
        }
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var r in Engine.Roots())
                    if (r.name == parts[0] && r.activeInHierarchy)
                    {
                        var t = parts.Length == 1 ? r.transform : r.transform.Find(string.Join("/", parts.Skip(1)));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that was never defined just yields no match here, whereas Unity throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(g => g._tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g._tag == tag && g.activeInHierarchy).ToArray();
    }
}
