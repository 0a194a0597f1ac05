// Stand-in for DOTween (DG.Tweening): the tween list, driven by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.TweenUpdate += Update;
            Engine.Cleared += KillAll;
        }

        // Tweens created during this pass (e.g. in callbacks) wait for the next frame.
        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed)
                    continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.Remove();
                    continue;
                }
                // An exception in one tween's callback is logged and the other tweens go on, as in DOTween's safe mode.
                try
                {
                    t.Update(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas DOTween sets the initial capacity of its tweener and
        /// sequence pools here.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Float(null, getter, setter, endValue, duration);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Int(null, getter, setter, endValue, duration);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Vector(null, getter, setter, endValue, duration);

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Fade(null, getter, setter, endValue, duration);


        public static bool IsTweening(object target) => tweens.Exists(t => t.target == target);

        /// <summary>
        /// Returns nothing in this stub, whereas DOTween's Kill returns the number of tweens it
        /// killed.
        /// </summary>
        public static void Kill(object target, bool complete = false)
        {
            if (target == null)
                return;
            foreach (Tween t in tweens.FindAll(t => t.target == target))
                t.Kill(complete);
        }

        /// <summary>
        /// Takes no complete argument and returns nothing here, unlike DOTween.KillAll, which can
        /// complete the tweens first and returns how many it killed.
        /// </summary>
        public static void KillAll()
        {
            foreach (Tween t in tweens)
                t.killed = true;
            tweens.Clear();
        }

        // The start value is read when the tween starts (after its delay); relative and
        // speed-based settings are applied then too.
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T value, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance)
        {
            return new Tweener(target, duration, t =>
            {
                T start = getter();
                T end = t.relative ? add(start, value) : value;
                if (t.speedBased)
                    t.duration = distance(start, end) / t.duration;
                return p => setter(lerp(start, end, p));
            });
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float value, float duration) =>
            Make(target, getter, setter, value, duration, (a, b, p) => p >= 1 ? b : a + (b - a) * p, (a, b) => a + b, (a, b) => Math.Abs(b - a));

        internal static Tweener Int(object target, DOGetter<int> getter, DOSetter<int> setter, int value, float duration) =>
            Make(target, getter, setter, value, duration, (a, b, p) => (int)Math.Round(a + (b - a) * p), (a, b) => a + b, (a, b) => Math.Abs(b - a));

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 value, float duration) =>
            Make(target, getter, setter, value, duration, (a, b, p) => p >= 1 ? b : a + (b - a) * p, (a, b) => a + b, Vector3.Distance);

        internal static Tweener Colour(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color value, float duration) =>
            Make(target, getter, setter, value, duration,
                (a, b, p) => p >= 1 ? b : new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p), null, null);

        internal static Tweener Fade(object target, DOGetter<Color> getter, DOSetter<Color> setter, float alpha, float duration) =>
            Float(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, alpha, duration);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, Action callback, bool ignoreTimeScale = true)
        {
            Tweener t = new Tweener(null, delay, _ => p => { });
            t.unscaled = ignoreTimeScale;
            return t.OnComplete(callback);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // src imports this namespace without using it; a namespace exists only through a type.
    internal static class Imported
    {
    }
}
