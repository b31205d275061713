// Stand-in for the DOTween plug-in (DG.Tweening.DOTween, DOVirtual and the tween settings/control extension methods).
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>Kills every running tween (completing them first if asked) and returns how many.</summary>
        public static int KillAll(bool complete = false) => TweenManager.KillAll(complete);
    }

    public static class DOVirtual
    {
        /// <summary>Calls back once the delay has passed (in real time when ignoreTimeScale).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.DoAppendInterval(delay);
            sequence.isIndependentUpdate = ignoreTimeScale;
            // DOTween sends this callback through OnStepComplete, so a later OnComplete on the
            // returned tween adds a second callback there; in this stub the later OnComplete
            // replaces the delayed call.
            sequence.onComplete = callback;
            return sequence;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // A loop count below -1 is kept here as given, while DOTween turns it into -1
            // (infinite loops); a count of zero becomes one loop in both.
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        /// <summary>Runs the tween from the given value back to the target's current one.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.startupDone)
                t.SetFrom();
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.DoAppend(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.DoJoin(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.DoInsert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.DoAppendInterval(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => TweenManager.Kill(t, complete);

        /// <summary>Sends the tween to its end, calling OnComplete (infinite loops cannot complete).</summary>
        public static void Complete(this Tween t)
        {
            if (t.active && !t.isComplete && t.loops >= 0 && t.sequenceParent == null)
            {
                t.elapsedDelay = t.delay;
                t.Goto(t.FullDuration, false);
            }
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isComplete && t.sequenceParent == null)
                t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && t.isPlaying && t.sequenceParent == null)
            {
                t.isPlaying = false;
                t.playCalled = false;
            }
            return t;
        }

        /// <summary>Rewinds the tween to its start and plays it, waiting its delay again unless includeDelay is false.</summary>
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!t.active || t.sequenceParent != null)
                return;
            if (changeDelayTo >= 0f)
                t.delay = changeDelayTo;
            t.Rewind();
            if (!includeDelay)
                t.elapsedDelay = t.delay;
            t.isPlaying = true;
        }

        public static bool IsPlaying(this Tween t) => t.active && t.isPlaying;
    }
}
