// Stand-in for DOTween's (Demigiant) tween classes: Tween, Tweener, TweenerCore and Sequence, rendered at a local time.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Frame steps summed in floats fall a hair short of the times they add up to.
        private const float Epsilon = 1e-4f;
        public TweenCallback onComplete;
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopType = LoopType.Restart;
        internal Ease Ease = Ease.OutQuad;
        internal bool Active = true;
        internal bool Paused;
        internal bool Started;
        internal bool Complete;
        internal float Elapsed;
        internal Sequence Owner;
        internal bool HasTarget;
        internal UnityEngine.Object Target;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        // Time taken inside a sequence: delay plus every loop (an infinite one counts once).
        internal float Span => Delay + Duration * Math.Max(Loops, 1);

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(float k);

        internal virtual void Deactivate()
        {
            Active = false;
        }

        // Shows the tween at `time` since it was created (delay included); toEnd jumps to its end.
        internal void Render(float time, bool toEnd)
        {
            if (!Active || Complete)
            {
                return;
            }
            if (HasTarget && Target == null)
            {
                Deactivate();
                return;
            }
            Elapsed = time;
            if (!toEnd && time < Delay - Epsilon)
            {
                return;
            }
            if (!Started)
            {
                Started = true;
                Startup();
            }
            float t = Math.Max(0f, time - Delay);
            bool done = toEnd || (Loops >= 0 && t >= Duration * Loops - Epsilon);
            int loop = done ? Math.Max(Loops, 1) - 1 : (Duration > 0 ? (int)(t / Duration) : 0);
            float p = done || Duration <= 0 ? 1f : t / Duration - loop;
            if (LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                p = 1f - p;
            }
            Apply(EaseCurve.Evaluate(Ease, p));
            if (done)
            {
                Complete = true;
                if (Owner == null)
                {
                    Deactivate();
                }
                onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> setup;
        private Action<float> apply;

        // setup runs when the tween starts: it reads the start value and returns the setter for eased progress k.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            HasTarget = true;
            Target = target;
            Duration = duration;
            this.setup = setup;
        }

        internal override void Startup()
        {
            apply = setup();
        }

        internal override void Apply(float k)
        {
            apply(k);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            Ease = Ease.Linear;
        }

        internal void Add(float at, Tween tween)
        {
            // As in DOTween, a sequence is locked once updated: a tween added then plays on its own, a callback never runs.
            if (Elapsed > 0f)
            {
                if (tween is Marker)
                {
                    tween.Deactivate();
                }
                return;
            }
            tween.Owner = this;
            items.Add(new KeyValuePair<float, Tween>(at, tween));
            // A nested tween with infinite loops keeps -1 here, whereas DOTween changes it to a
            // single loop when it is added to a sequence.
            Duration = Math.Max(Duration, at + tween.Span);
        }

        internal void Extend(float interval)
        {
            Duration += interval;
        }

        internal override void Apply(float k)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Value.Render(k * Duration - items[i].Key, k >= 1f);
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var item in items)
            {
                item.Value.Deactivate();
            }
        }

        // A zero-length step whose completion is an AppendCallback's callback.
        internal sealed class Marker : Tween
        {
            internal override void Apply(float k)
            {
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore(UnityEngine.Object target, float duration, Func<Action<float>> setup) : base(target, duration, setup)
        {
        }
    }
}
