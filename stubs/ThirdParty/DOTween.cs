// Replacement for DOTween (DG.Tweening): the tweens src uses, animated over the engine's frames.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float _duration;
        internal float _elapsed;
        internal bool _started;
        internal bool _killed;

        /// <summary>False once the tween has completed or been killed.</summary>
        public bool IsActive()
        {
            return !_killed;
        }

        /// <summary>
        /// Takes no complete flag, unlike DOTween's Kill(bool complete = false). The target is
        /// always left where the tween last put it, and the runner drops the tween on its next
        /// frame update.
        /// </summary>
        public void Kill()
        {
            _killed = true;
        }

        internal abstract bool TargetGone { get; }
        internal abstract void Begin();
        internal abstract void Apply(float eased);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ScaleTweener : Tweener
    {
        private readonly Transform _target;
        private readonly Vector3 _end;
        private Vector3 _start;

        public ScaleTweener(Transform target, Vector3 end, float duration)
        {
            _target = target;
            _end = end;
            _duration = duration;
        }

        internal override bool TargetGone => _target == null;
        internal override void Begin() => _start = _target.localScale;
        internal override void Apply(float eased) => _target.localScale = Vector3.Lerp(_start, _end, eased);
    }

    public static class ShortcutExtensions
    {
        /// <summary>Scales the transform uniformly to endValue over duration seconds.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Add(new ScaleTweener(target, new Vector3(endValue, endValue, endValue), duration));
        }
    }

    /// <summary>Advances every live tween once a frame, in the order they were made (DOTween's default ease, OutQuad).</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static TweenRunner()
        {
            Engine.FrameUpdate += Update;
        }

        public static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        private static void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (tween._killed || tween.TargetGone)
                {
                    tween._killed = true;
                    _tweens.Remove(tween);
                    continue;
                }
                if (!tween._started)
                {
                    tween._started = true;
                    tween.Begin();
                }
                tween._elapsed += Time.deltaTime;
                float t = tween._duration <= 0 ? 1f : Mathf.Clamp01(tween._elapsed / tween._duration);
                tween.Apply(t * (2f - t));
                if (t >= 1f)
                {
                    tween._killed = true;
                    _tweens.Remove(tween);
                }
            }
        }
    }
}
