// Stand-in for the DOTween tweening library: value tweens and the shortcuts the game uses, run in game time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct NoOptions { }
    public struct VectorOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only a few of DOTween's eases exist here, and their numeric values differ from DOTween's
    /// Ease enum, which starts with Unset.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutSine, OutBounce, InBack, OutBack, InOutBack }

    public abstract class Tween
    {
        internal UnityEngine.Object mTarget;
        internal float mDuration, mDelay, mElapsed;
        internal Ease mEase = Ease.OutQuad;
        internal TweenCallback mOnComplete;
        internal bool mStarted, mActive = true;

        internal abstract void Begin();
        internal abstract void Apply(float pT);

        /// <summary>
        /// Takes no complete argument, unlike DOTween's Kill(bool complete = false). The tween is
        /// flagged dead and dropped from the list on the next frame tick.
        /// </summary>
        public void Kill()
        {
            mActive = false;
        }

        public void Complete()
        {
            if (mActive)
            {
                DOTween.Guard(this, () => Step(float.MaxValue));
            }
        }

        // Moves the tween on by pDt; returns when done (the callback runs last).
        internal void Step(float pDt)
        {
            mElapsed = pDt == float.MaxValue ? float.MaxValue : mElapsed + pDt;
            if (mElapsed < mDelay)
            {
                return;
            }
            if (!mStarted)
            {
                mStarted = true;
                Begin();
            }
            float t = mDuration <= 0f ? 1f : Math.Min(1f, (mElapsed - mDelay) / mDuration);
            Apply(Evaluate(mEase, t));
            if (t >= 1f)
            {
                mActive = false;
                if (mOnComplete != null)
                {
                    mOnComplete();
                }
            }
        }

        internal static float Evaluate(Ease pEase, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            switch (pEase)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutSine: return (1f - (float)Math.Cos(Math.PI * t)) / 2f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
                case Ease.InOutBack:
                    float u = 2f * t;
                    return t < 0.5f
                        ? u * u * ((c2 + 1f) * u - c2) / 2f
                        : ((u - 2f) * (u - 2f) * ((c2 + 1f) * (u - 2f) + c2) + 2f) / 2f;
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1f / d) return n * t * t;
                    if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d;
                    return n * t * t + 0.984375f;
            }
            return t;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public static class DOTween
    {
        private static readonly List<Tween> mTweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.FrameTick += Tick;
            EngineHost.OnReset += () => mTweens.Clear();
        }

        public static TweenerCore<float, float, FloatOptions> To(Func<float> pGetter, Action<float> pSetter, float pEnd, float pDuration)
        {
            return Add(new TweenerCore<float, float, FloatOptions>(pGetter, pSetter, pEnd, pDuration, (a, b, t) => a + (b - a) * t, null));
        }

        public static TweenerCore<int, int, NoOptions> To(Func<int> pGetter, Action<int> pSetter, int pEnd, float pDuration)
        {
            return Add(new TweenerCore<int, int, NoOptions>(pGetter, pSetter, pEnd, pDuration, (a, b, t) => (int)Math.Round(a + (b - a) * t), null));
        }

        internal static T Add<T>(T pTween) where T : Tween
        {
            mTweens.Add(pTween);
            return pTween;
        }

        internal static void Guard(Tween pTween, Action pAction)
        {
            try
            {
                pAction();
            }
            catch (Exception e)
            {
                pTween.mActive = false;
                EngineHost.ReportException(e);
            }
        }

        internal static void KillTarget(UnityEngine.Object pTarget)
        {
            foreach (var tween in mTweens)
            {
                if (ReferenceEquals(tween.mTarget, pTarget))
                {
                    tween.mActive = false;
                }
            }
        }

        private static void Tick()
        {
            foreach (var tween in mTweens.ToArray())
            {
                if (tween.mActive && (object)tween.mTarget != null && tween.mTarget == null)
                {
                    tween.mActive = false;
                }
                if (tween.mActive)
                {
                    Guard(tween, () => tween.Step(Time.deltaTime));
                }
            }
            mTweens.RemoveAll(t => !t.mActive);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T pTween, Ease pEase) where T : Tween
        {
            pTween.mEase = pEase;
            return pTween;
        }

        public static T SetDelay<T>(this T pTween, float pDelay) where T : Tween
        {
            pTween.mDelay = pDelay;
            return pTween;
        }

        public static T OnComplete<T>(this T pTween, TweenCallback pCallback) where T : Tween
        {
            pTween.mOnComplete = pCallback;
            return pTween;
        }
    }

    public static class ShortcutExtensions
    {
        // As DOTween's safe mode: a shortcut on a missing target is killed with a warning.
        private static Tweener Checked(Tweener pTween, UnityEngine.Object pTarget)
        {
            if (pTarget == null)
            {
                pTween.mActive = false;
                EngineHost.Print("DOTween safe mode: the tween's target is missing");
            }
            return pTween;
        }

        private static Tweener Vector(Transform pTarget, Func<Vector3> pGetter, Action<Vector3> pSetter, Vector3 pEnd, float pDuration, Func<Vector3, Vector3, float, Vector3> pLerp = null)
        {
            return Checked(DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(pGetter, pSetter, pEnd, pDuration, pLerp ?? ((a, b, t) => a + (b - a) * t), pTarget)), pTarget);
        }

        private static Tweener Float(UnityEngine.Object pTarget, Func<float> pGetter, Action<float> pSetter, float pEnd, float pDuration)
        {
            var tween = DOTween.To(pGetter, pSetter, pEnd, pDuration);
            tween.mTarget = pTarget;
            return Checked(tween, pTarget);
        }

        public static Tweener DOScale(this Transform pTarget, float pEnd, float pDuration)
        {
            return Vector(pTarget, () => pTarget.localScale, v => pTarget.localScale = v, new Vector3(pEnd, pEnd, pEnd), pDuration);
        }

        public static Tweener DOScaleY(this Transform pTarget, float pEnd, float pDuration)
        {
            return Float(pTarget, () => pTarget.localScale.y, y =>
            {
                var s = pTarget.localScale;
                s.y = y;
                pTarget.localScale = s;
            }, pEnd, pDuration);
        }

        public static Tweener DOLocalMove(this Transform pTarget, Vector3 pEnd, float pDuration)
        {
            return Vector(pTarget, () => pTarget.localPosition, v => pTarget.localPosition = v, pEnd, pDuration);
        }

        /// <summary>
        /// Unlike DOTween, which shakes the scale back and forth with vibrato and elasticity
        /// parameters, this stub moves it out by pPunch along one half sine and back. At t = 0.5
        /// the scale is start + pPunch.
        /// </summary>
        public static Tweener DOPunchScale(this Transform pTarget, Vector3 pPunch, float pDuration)
        {
            return Vector(pTarget, () => pTarget.localScale, v => pTarget.localScale = v, Vector3.zero, pDuration,
                (a, b, t) => a + pPunch * (float)Math.Sin(Math.PI * t)).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this Image pTarget, float pEnd, float pDuration)
        {
            return Float(pTarget, () => pTarget.color.a, a =>
            {
                var c = pTarget.color;
                c.a = a;
                pTarget.color = c;
            }, pEnd, pDuration);
        }

        /// <summary>
        /// Returns nothing and takes no complete flag, unlike DOTween's DOKill, which returns the
        /// number of tweens killed.
        /// </summary>
        public static void DOKill(this Component pTarget)
        {
            DOTween.KillTarget(pTarget);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> mGetter;
        private readonly Action<T1> mSetter;
        private readonly Func<T1, T1, float, T1> mLerp;
        private readonly T1 mEnd;
        private T1 mStart;

        internal TweenerCore(Func<T1> pGetter, Action<T1> pSetter, T1 pEnd, float pDuration, Func<T1, T1, float, T1> pLerp, UnityEngine.Object pTarget)
        {
            mGetter = pGetter;
            mSetter = pSetter;
            mEnd = pEnd;
            mDuration = pDuration;
            mLerp = pLerp;
            mTarget = pTarget;
        }

        internal override void Begin()
        {
            mStart = mGetter();
        }

        internal override void Apply(float pT)
        {
            mSetter(mLerp(mStart, mEnd, pT));
        }
    }
}
