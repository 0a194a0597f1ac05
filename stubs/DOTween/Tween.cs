// Stand-in for DOTween (DG.Tweening): tweens, their timing and callbacks, and the chain settings.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal bool yoyo, relative, speedBased, unscaled, started, killed;
        internal Action onStart, onStepComplete, onComplete;

        // Sums of frame times fall just short of round durations (5 x 0.02f < 0.1f).
        internal const float Slack = 1e-4f;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        internal abstract void Update(float dt);

        // Jumps to the end, raising OnStepComplete and OnComplete.
        internal abstract void Complete();

        internal void Remove()
        {
            killed = true;
            DOTween.tweens.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> begin;
        Action<float> apply;
        int stepsDone;

        // begin runs when the tween starts and returns the setter for a 0..1 position in a loop.
        internal Tweener(object target, float duration, Func<Tweener, Action<float>> begin) : base(target, duration)
        {
            this.begin = begin;
        }

        void Start()
        {
            started = true;
            apply = begin(this);
        }

        internal override void Update(float dt)
        {
            elapsed += dt;
            if (elapsed + Slack < delay)
                return;
            if (!started)
            {
                Start();
                onStart?.Invoke();
                if (killed)
                    return;
            }
            float pos = elapsed - delay;
            int cycles = duration > 0 ? (int)((pos + Slack) / duration) : loops < 0 ? stepsDone + 1 : loops;
            bool done = loops >= 0 && cycles >= loops;
            if (done)
            {
                apply(yoyo && loops % 2 == 0 ? 0 : 1);
            }
            else
            {
                float p = Math.Max(pos - cycles * duration, 0) / duration;
                apply(yoyo && cycles % 2 == 1 ? 1 - p : p);
            }
            if (done)
                cycles = loops;
            while (stepsDone < cycles && !killed)
            {
                stepsDone++;
                onStepComplete?.Invoke();
            }
            if (done && !killed)
            {
                Remove();
                onComplete?.Invoke();
            }
        }

        internal override void Complete()
        {
            Remove();
            if (!started)
                Start();
            apply(yoyo && loops % 2 == 0 ? 0 : 1);
            onStepComplete?.Invoke();
            onComplete?.Invoke();
        }
    }

    public static class TweenExtensions
    {
        // Kill(true) completes first; a tween that loops forever cannot complete and is only killed.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed)
                return;
            if (complete && t.loops >= 0)
                t.Complete();
            else
                t.Remove();
        }
    }

    public static class TweenSettingsExtensions
    {
        // Every ease runs as linear: only end values and timing matter here.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// Any loop type other than Yoyo restarts from the start value on each loop here, unlike
        /// DOTween's Incremental, which adds the change again on every loop.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.yoyo = loopType == LoopType.Yoyo;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        // The duration given is then a speed (units per second).
        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            t.speedBased = true;
            return t;
        }

        public static T OnStart<T>(this T t, Action action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, Action action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
