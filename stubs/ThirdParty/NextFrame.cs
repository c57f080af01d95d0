// Stand-in support (not a library API): runs the third-party stand-ins' callbacks on the next frame of the headless engine.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

namespace ThirdParty.Headless
{
    /// <summary>Callbacks queued now run at the start of the next frame, as the real SDKs answer later.</summary>
    internal static class NextFrame
    {
        private static readonly List<Action> _queue = new List<Action>();

        static NextFrame()
        {
            Engine.FrameUpdate += Run;
        }

        public static void Call(Action action)
        {
            _queue.Add(action);
        }

        private static void Run()
        {
            var due = _queue.ToArray();
            _queue.Clear();
            foreach (var action in due)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
