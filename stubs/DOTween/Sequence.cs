// Stand-in for the DOTween plug-in (DG.Tweening.Sequence): a timeline of tweens played as one.
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline: each nested tween sits at a start time; moving the sequence's position moves
    /// every nested tween that the position has reached (in order going forward, in reverse order
    /// going back, so that a rewind restores the values that were there first).
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private readonly List<float> startTimes = new List<float>();
        private readonly List<bool> reached = new List<bool>();
        private float lastInsertTime;
        private float lastPosition;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void DoInsert(float atPosition, Tween tween)
        {
            // DOTween refuses, with a warning, to add a tween that is inactive or already nested
            // in a sequence. This stub inserts any tween it is given and only takes it off the
            // manager's list.
            Core.TweenManager.Remove(tween);
            tween.sequenceParent = this;
            tween.isPlaying = true;
            children.Add(tween);
            startTimes.Add(atPosition);
            reached.Add(false);
            lastInsertTime = atPosition;
            if (atPosition + tween.SequencedLength > duration)
                duration = atPosition + tween.SequencedLength;
        }

        internal void DoAppend(Tween tween) => DoInsert(duration, tween);

        internal void DoJoin(Tween tween) => DoInsert(lastInsertTime, tween);

        internal void DoAppendInterval(float interval) => duration += interval;

        internal override bool TargetIsGone => false;

        internal override void ApplyPosition(float position, bool backwards)
        {
            if (easeType != Ease.Linear && duration > 0f)
                position = EaseManager.Evaluate(easeType, position / duration) * duration;

            if (position >= lastPosition && !backwards)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    float local = position - startTimes[i];
                    Tween child = children[i];
                    if (local < 0f || !child.active || (reached[i] && child.isComplete))
                        continue;
                    if (local < child.delay)
                        continue;
                    reached[i] = true;
                    child.Goto(local - child.delay, false);
                }
            }
            else
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    Tween child = children[i];
                    if (!reached[i] || !child.active)
                        continue;
                    float local = position - startTimes[i] - child.delay;
                    if (local >= child.FullDuration && position > 0f)
                        continue;
                    child.Goto(local, true);
                    if (local <= 0f)
                    {
                        reached[i] = false;
                        child.playCalled = false;
                        child.completedLoops = 0;
                    }
                }
            }
            lastPosition = position;
        }

        internal void KillChildren()
        {
            foreach (Tween child in children)
            {
                child.active = false;
                child.isPlaying = false;
            }
        }
    }
}
