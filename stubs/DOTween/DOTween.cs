// Stand-in for DOTween (Demigiant): a small working tween engine on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    // Keeps the top-level tweens and advances them once a frame; the engine's reset clears them.
    internal static class TweenManager
    {
        private static readonly List<Tween> Tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.TweenUpdate += Update;
            Engine.Resetting += Clear;
        }

        internal static void Add(Tween tween)
        {
            Tweens.Add(tween);
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var tween in Tweens.ToArray())
            {
                if (tween.Active && tween.Owner == null && !tween.Paused)
                {
                    try
                    {
                        tween.Render(tween.Elapsed + dt, false);
                    }
                    catch (Exception e)
                    {
                        // As Unity logs a script's exception and goes on with the frame.
                        Engine.Errors.Add(e);
                        Console.Error.WriteLine(e);
                    }
                }
            }
            Tweens.RemoveAll(t => !t.Active || t.Owner != null);
        }

        private static void Clear()
        {
            foreach (var tween in Tweens.ToArray())
            {
                tween.Deactivate();
            }
            Tweens.Clear();
        }
    }

    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - p * p));
                case Ease.OutCirc:
                    return (float)Math.Sqrt(Math.Max(0f, 1f - (p - 1f) * (p - 1f)));
                case Ease.InOutSine:
                    return 0.5f * (1f - (float)Math.Cos(Math.PI * p));
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    float x = p * 2f;
                    if (x < 1f)
                    {
                        return 0.5f * x * x * ((s + 1f) * x - s);
                    }
                    x -= 2f;
                    return 0.5f * (x * x * ((s + 1f) * x + s) + 2f);
                // Any ease not listed above falls back to this OutQuad curve in this stub, while
                // DOTween gives each Ease value its own curve.
                default:
                    return p * (2f - p);
            }
        }
    }
}
