// Stand-in for UnityEngine.SceneManagement: scenes built from the host's table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Headless;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int _handle;
        internal string _name;
        internal int _index;
        public string name => _name;
        public int buildIndex => _handle == 0 ? -1 : _index;
        public bool isLoaded => IsValid();
        public bool IsValid() => _handle != 0;
        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => a._handle != b._handle;
        public bool Equals(Scene o) => _handle == o._handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => _handle;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> _table = new List<(string, Action)>();
        static int _nextHandle = 1;
        static Scene _active;
        static string _pending;
        static AsyncOperation _pendingOp;
        static bool _loading;
        internal static readonly Scene DontDestroyScene = new Scene { _handle = -1, _name = "DontDestroyOnLoad", _index = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;


        internal static void Register(string name, Action build)
        {
            int i = _table.FindIndex(s => s.name == name);
            if (i >= 0) _table[i] = (name, build); else _table.Add((name, build));
        }

        public static Scene GetActiveScene() => _active;

        static string NameOf(int index) => index >= 0 && index < _table.Count ? _table[index].name : null;

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex) ?? sceneBuildIndex.ToString());
        /// <summary>
        /// mode is ignored, so an Additive load still replaces the active scene, and sceneLoaded
        /// reports Single. In Unity an additive load keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame || _loading) _pending = sceneName;
            else Load(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex) ?? sceneBuildIndex.ToString());
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            _pendingOp = new AsyncOperation { _progress = 0.9f };
            var op = _pendingOp;
            op._onActivate = () => Load(sceneName);
            return op;
        }

        internal static void EndOfFrame()
        {
            if (_pendingOp != null && _pendingOp.allowSceneActivation)
            {
                var op = _pendingOp; _pendingOp = null;
                op._onActivate();
                op.Finish();
            }
            if (_pending != null) { var n = _pending; _pending = null; Load(n); }
        }

        static void Load(string name)
        {
            int index = _table.FindIndex(s => s.name == name);
            if (index < 0) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); return; }
            var old = _active;
            _loading = true;
            try
            {
                Engine.DropScene();
                _active = new Scene { _handle = _nextHandle++, _name = name, _index = index };
                Time.LevelLoaded();
                Engine.Build<object>(() => { _table[index].build(); return null; }, false);
                sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
            }
            finally { _loading = false; }
        }
    }
}
