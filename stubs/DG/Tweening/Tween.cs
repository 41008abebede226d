// A small replacement for DOTween (DG.Tweening), written from the game's calls: tweens with ease,
// delay, loops and OnComplete, advanced once a frame by an object of their own, and DOTween's static
// IsTweening and Kill.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these seven eases exist in this stub; DOTween's Ease has many more, such as InOutQuad
    /// or OutElastic.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InCubic, OutBack, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        // Takes the start value and gives the setter for an eased fraction.
        internal Func<Action<float>> begin;
        private Action<float> _set;
        private float _time;
        private int _completedLoops;
        private bool _complete;

        public bool active { get; internal set; } = true;
        public bool playedOnce { get; private set; }
        public float position { get; private set; }
        public bool IsComplete() => _complete;
        public int CompletedLoops() => _completedLoops;

        internal void Step(float pDeltaTime)
        {
            _time += pDeltaTime;
            if (_time < delay)
            {
                return;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                _set = begin();
            }
            float lRun = _time - delay;
            if (loops > 0 && lRun >= duration * loops - 0.00001f)
            {
                _completedLoops = loops;
                position = duration;
                _set(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
                active = false;
                _complete = true;
                onComplete?.Invoke();
                return;
            }
            _completedLoops = (int)(lRun / duration);
            position = lRun - _completedLoops * duration;
            float lFraction = position / duration;
            _set(Evaluate(loopType == LoopType.Yoyo && _completedLoops % 2 == 1 ? 1f - lFraction : lFraction));
        }

        internal void Complete()
        {
            if (active && loops > 0)
            {
                Step(delay + duration * loops - _time);
            }
        }

        private float Evaluate(float pFraction)
        {
            const float lBack = 1.70158f;
            float lOut = pFraction - 1f;
            switch (ease)
            {
                case Ease.Linear: return pFraction;
                case Ease.InSine: return 1f - MathF.Cos(pFraction * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(pFraction * MathF.PI / 2f);
                case Ease.InOutSine: return (1f - MathF.Cos(pFraction * MathF.PI)) / 2f;
                case Ease.InCubic: return pFraction * pFraction * pFraction;
                case Ease.OutBack: return 1f + (lBack + 1f) * lOut * lOut * lOut + lBack * lOut * lOut;
                default: return 1f - lOut * lOut;
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T pTween, Ease pEase) where T : Tween
        {
            pTween.ease = pEase;
            return pTween;
        }

        public static T SetDelay<T>(this T pTween, float pDelay) where T : Tween
        {
            pTween.delay = pDelay;
            return pTween;
        }

        // -1 loops for ever; 0 plays once, as 1 does.
        public static T SetLoops<T>(this T pTween, int pLoops, LoopType pLoopType = LoopType.Restart) where T : Tween
        {
            pTween.loops = pLoops == 0 ? 1 : pLoops;
            pTween.loopType = pLoopType;
            return pTween;
        }

        public static T OnComplete<T>(this T pTween, TweenCallback pCallback) where T : Tween
        {
            pTween.onComplete = pCallback;
            return pTween;
        }
    }

    // The object that advances the tweens each frame, in the order they were made.
    internal class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        private void Update()
        {
            foreach (Tween lTween in tweens.ToList())
            {
                if (lTween.active)
                {
                    Host.Run(() =>
                    {
                        lTween.Step(Time.deltaTime);
                        return true;
                    });
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class DOTween
    {
        private static DOTweenComponent _component;

        internal static List<Tween> tweens
        {
            get
            {
                if (!_component)
                {
                    _component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                }
                return _component.tweens;
            }
        }

        internal static Tween[] Of(object pTarget) => tweens.Where(t => t.active && ReferenceEquals(t.target, pTarget)).ToArray();

        public static bool IsTweening(object pTarget) => pTarget != null && Of(pTarget).Length > 0;

        /// <summary>
        /// Returns nothing and takes no flag to complete the tweens first, while DOTween's Kill
        /// returns how many tweens it killed and can complete them.
        /// </summary>
        public static void Kill(object pTarget)
        {
            foreach (Tween lTween in Of(pTarget))
            {
                lTween.active = false;
            }
        }
    }
}
