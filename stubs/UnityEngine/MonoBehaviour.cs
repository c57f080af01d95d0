// Stand-in for UnityEngine (headless engine): MonoBehaviour, coroutines, yield instructions, Invoke.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _signaled, _started, _blanksFilled;


        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c._root == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c._method == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal string _method;
        internal readonly System.Collections.Generic.Stack<IEnumerator> _stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool _done;
        internal object _wait;
        internal int _waitFrame;
        internal float _until;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _end = -1;
        readonly float _waitTime;
        public WaitForSecondsRealtime(float time) { _waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_end < 0) _end = Time.realtimeSinceStartup + _waitTime;
                if (Time.realtimeSinceStartup < _end) return true;
                _end = -1; return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        internal float _progress;
        internal Action _onActivate;
        internal Func<bool> _poll;
        public bool isDone { get { if (!_done && _poll != null && _poll()) Finish(); return _done; } }
        public float progress => isDone ? 1f : _progress;
        /// <summary>
        /// Setting this to false holds nothing back in this stub: isDone and progress ignore it. In
        /// Unity, a scene load waits at 0.9 progress until the flag is true again.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { _done = true; _progress = 1f; }
    }
}
