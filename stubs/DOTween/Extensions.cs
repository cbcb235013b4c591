// Stand-in for DOTween's (Demigiant) TweenSettingsExtensions and TweenExtensions: settings, sequence building, Kill, Pause.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // Loops below -1 are kept here, whereas DOTween turns them into -1.
            t.Loops = loops == 0 ? 1 : loops;
            t.LoopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.Duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Extend(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.Duration, new Sequence.Marker { onComplete = callback });
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.Active)
            {
                return;
            }
            if (complete)
            {
                t.Render(t.Elapsed, true);
            }
            t.Deactivate();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.Paused = true;
            }
            return t;
        }
    }
}
