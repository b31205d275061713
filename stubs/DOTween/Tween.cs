// Stand-in for the DOTween plug-in (DG.Tweening.Tween, Tweener, DG.Tweening.Core.TweenerCore): tweens that advance on the engine frame loop.
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    /// <summary>
    /// A timed animation. It waits its delay, then runs its loops, each of `duration` seconds;
    /// the position inside a loop, passed through the ease, is applied to the target.
    /// </summary>
    public abstract class Tween
    {
        public object target;

        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true;
        public bool isIndependentUpdate;
        internal Sequence sequenceParent;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playCalled;
        internal float elapsedDelay;
        internal float fullPosition;
        internal int completedLoops;

        public TweenCallback onPlay, onUpdate, onComplete;

        protected Tween()
        {
            TweenManager.Add(this);
        }

        /// <summary>Length of all loops (infinite loops count as one inside a sequence).</summary>
        internal float FullDuration => loops < 0 ? (sequenceParent != null ? duration : float.PositiveInfinity) : duration * loops;

        /// <summary>Length of the tween inside a sequence, delay included.</summary>
        internal float SequencedLength => delay + FullDuration;

        /// <summary>Captures the start values, the first time the tween runs.</summary>
        internal virtual void Startup() { }

        /// <summary>Applies the given position inside one loop.</summary>
        internal abstract void ApplyPosition(float position, bool backwards);

        /// <summary>True when the tween's target has been destroyed: the tween then dies quietly.</summary>
        internal virtual bool TargetIsGone => target is UnityEngine.Object obj && obj == null;

        internal void Update(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
                return;
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                    return;
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(fullPosition + deltaTime, false);
        }

        /// <summary>Moves the tween to a position counted from the end of its delay, firing its callbacks.</summary>
        internal void Goto(float position, bool backwards)
        {
            if (!active)
                return;
            if (TargetIsGone)
            {
                TweenManager.Kill(this, false);
                return;
            }
            if (!backwards)
            {
                if (!startupDone)
                {
                    startupDone = true;
                    Startup();
                }
                if (!playCalled)
                {
                    playCalled = true;
                    onPlay?.Invoke();
                }
            }

            float full = FullDuration;
            if (position < 0f) position = 0f;
            if (position > full) position = full;
            bool reachedEnd = !backwards && position >= full;

            int loop;
            float inLoop;
            if (duration <= 0f)
            {
                loop = 0;
                inLoop = 0f;
            }
            else if (reachedEnd)
            {
                loop = (loops < 0 ? 1 : loops) - 1;
                inLoop = duration;
            }
            else
            {
                loop = (int)(position / duration);
                inLoop = position - loop * duration;
            }

            // Crossing into a later loop first ends the loop that was running.
            if (loop > completedLoops && duration > 0f)
            {
                ApplyLoop(completedLoops, duration, false);
                if (loopType == LoopType.Restart)
                    ApplyPosition(0f, true);
            }
            completedLoops = loop;
            fullPosition = position;

            if (duration <= 0f)
                ApplyPosition(0f, backwards);
            else
                ApplyLoop(loop, inLoop, backwards);

            if (!active)
                return;
            onUpdate?.Invoke();

            if (reachedEnd && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                onComplete?.Invoke();
                if (autoKill && sequenceParent == null)
                    TweenManager.Kill(this, false);
            }
            else if (!reachedEnd)
            {
                isComplete = false;
            }
        }

        private void ApplyLoop(int loop, float inLoop, bool backwards)
        {
            bool yoyoBack = loopType == LoopType.Yoyo && loop % 2 == 1;
            ApplyPosition(yoyoBack ? duration - inLoop : inLoop, backwards != yoyoBack);
        }

        /// <summary>Goes back to the start: delay, loops and values.</summary>
        internal void Rewind()
        {
            elapsedDelay = 0f;
            if (startupDone)
                ApplyPosition(0f, true);
            fullPosition = 0f;
            completedLoops = 0;
            isComplete = false;
            playCalled = false;
        }
    }

    /// <summary>A tween that animates one value of a target from its start value to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal bool isFrom;

        internal override void ApplyPosition(float position, bool backwards)
        {
            float t = duration > 0f ? position / duration : (backwards ? 0f : 1f);
            ApplyEased(EaseManager.Evaluate(easeType, t));
        }

        internal abstract void ApplyEased(float easedTime);

        /// <summary>Swaps start and end, and puts the target at its new start at once.</summary>
        internal abstract void SetFrom();
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tweener over a value of type T reached through a getter and a setter.</summary>
    public class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly System.Func<T, T, float, T> evaluate;
        internal T startValue;
        internal T endValue;

        /// <param name="evaluate">Value at the eased time, from the start value and the end value.</param>
        public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> evaluate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.evaluate = evaluate;
        }

        internal override void Startup()
        {
            if (!isFrom)
                startValue = getter();
        }

        internal override void SetFrom()
        {
            isFrom = true;
            startupDone = true;
            startValue = endValue;
            endValue = getter();
            setter(startValue);
        }

        internal override void ApplyEased(float easedTime)
        {
            setter(evaluate(startValue, endValue, easedTime));
        }
    }

    /// <summary>Keeps the running tweens and advances them once per engine frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                UnityEngine.EngineLoop.Updating += Update;
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween) => tweens.Remove(tween);

        private static void Update()
        {
            float deltaTime = UnityEngine.Time.deltaTime;
            float unscaledDeltaTime = UnityEngine.Time.unscaledDeltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && tween.sequenceParent == null)
                    tween.Update(tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
        }

        internal static void Kill(Tween tween, bool complete)
        {
            if (!tween.active || tween.sequenceParent != null)
                return;
            if (complete && !tween.isComplete && tween.loops >= 0)
            {
                tween.autoKill = false;
                tween.Goto(tween.FullDuration, false);
            }
            tween.active = false;
            tween.isPlaying = false;
            tweens.Remove(tween);
            if (tween is Sequence sequence)
                sequence.KillChildren();
        }

        internal static int KillTarget(object target, bool complete) => KillAll(complete, t => t.target == target);

        /// <summary>Kills the running top-level tweens (only those that match, when asked) and returns how many.</summary>
        internal static int KillAll(bool complete, System.Predicate<Tween> match = null)
        {
            Tween[] all = tweens.FindAll(t => t.sequenceParent == null && (match == null || match(t))).ToArray();
            foreach (Tween tween in all)
                Kill(tween, complete);
            return all.Length;
        }
    }
}
