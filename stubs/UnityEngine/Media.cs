// Stand-in for UnityEngine audio, animation and particles (headless engine): state only, plays are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        float _playingUntil = -1;
        internal readonly List<AudioClip> _played = new List<AudioClip>();
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => _playingUntil >= 0 && (loop || Time.unscaledTime < _playingUntil);

        void Start(AudioClip c)
        {
            if (c == null) return;
            _played.Add(c);
            float end = Time.unscaledTime + c.length / System.Math.Max(0.01f, System.Math.Abs(pitch));
            if (end > _playingUntil) _playingUntil = end;
        }
        public void Play() { _playingUntil = -1; Start(clip); }
        public void Stop() => _playingUntil = -1;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// The volumeScale argument is ignored in this stub, so a one-shot plays at the source
        /// volume, unlike Unity, which scales the clip's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => Start(clip);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var s = go.AddComponent<AudioSource>();
            s.clip = clip; s.volume = volume; s.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        readonly HashSet<string> _triggers = new HashSet<string>();
        internal readonly List<string> _played = new List<string>();
        /// <summary>
        /// This stub only stores the trigger name and nothing ever consumes it, unlike Unity, where
        /// a transition that uses the trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);
        public void SetBool(string name, bool value) => _params[name] = value;
        public bool GetBool(string name) => _params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => _params[name] = value;
        public float GetFloat(string name) => _params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => _params[name] = value;
        public int GetInteger(string name) => _params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void Play(string stateName) => _played.Add(stateName);
        /// <summary>
        /// The layer argument is ignored in this stub; Unity plays the state on the given layer.
        /// </summary>
        public void Play(string stateName, int layer) => Play(stateName);
    }

    public sealed class ParticleSystem : Component
    {
        float _until = -1;
        public struct MainModule
        {
            internal ParticleSystem _ps;
            public float duration { get => _ps._duration; set => _ps._duration = value; }
            public bool loop { get => _ps._loop; set => _ps._loop = value; }
        }
        float _duration = 5f;
        bool _loop;
        public MainModule main => new MainModule { _ps = this };
        public float duration => _duration;
        public bool isPlaying => _until >= 0 && (_loop || Time.time < _until);
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            _until = Time.time + _duration;
            if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            _until = -1;
            if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) c.Stop(false);
        }
    }

    public enum TouchScreenKeyboardType { Default = 0 }

    /// <summary>The on-screen keyboard: opened by the game, typed into and closed by the host or a test.</summary>
    public sealed class TouchScreenKeyboard
    {
        public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }
        public static bool isSupported => false;
        public static Rect area => Current != null && Current.active ? new Rect(0, 0, Screen.width, Screen.height * 0.4f) : new Rect();
        internal static TouchScreenKeyboard Current;
        public string text { get; set; }
        public bool active { get; set; }
        public Status status { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            return Current = new TouchScreenKeyboard { text = text, active = true, status = Status.Visible };
        }

        /// <summary>The player types the text and presses Done (host or test); false when no keyboard is open.</summary>
        public static bool Submit(string text)
        {
            if (Current == null || !Current.active || Current.status != Status.Visible) return false;
            Current.text = text;
            Current.status = Status.Done;
            Current.active = false;
            return true;
        }
    }
}
