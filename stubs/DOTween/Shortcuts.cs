// Stand-in for DOTween's (Demigiant) ShortcutExtensions and DOTweenModuleUI: the DO... calls on transforms, materials and UI.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.position;
                return k => target.position = TweenMath.Lerp(s, endValue, k, snapping);
            });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Axis(target, 0, false, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Axis(target, 1, false, endValue, duration, snapping);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Axis(target, 2, false, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.localPosition;
                return k => target.localPosition = TweenMath.Lerp(s, endValue, k, snapping);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Axis(target, 0, true, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Axis(target, 1, true, endValue, duration, snapping);
        }

        // Fast mode: each euler angle turns the short way round to its end value.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is never read, so every RotateMode turns as Fast in this stub.
            // DOTween honours the other modes; for example, FastBeyond360 can turn past 360
            // degrees.
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.eulerAngles;
                var e = TweenMath.ShortEnd(s, endValue);
                return k => target.eulerAngles = TweenMath.Lerp(s, e, k, false);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Here too the mode argument is ignored in this stub, unlike DOTween.
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.localRotation.eulerAngles;
                var e = TweenMath.ShortEnd(s, endValue);
                return k => target.localRotation = Quaternion.Euler(TweenMath.Lerp(s, e, k, false));
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.localScale;
                return k => target.localScale = TweenMath.Lerp(s, endValue, k, false);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        // Moves from the current position through the waypoints at an even speed, straight between points.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are never read in this stub. A
            // CatmullRom path is walked as straight segments here, whereas DOTween curves it
            // through the waypoints.
            return TweenMath.Make(target, duration, () =>
            {
                var points = new Vector3[path.Length + 1];
                var lengths = new float[points.Length];
                points[0] = target.position;
                Array.Copy(path, 0, points, 1, path.Length);
                for (int i = 1; i < points.Length; i++)
                {
                    var d = new Vector3(points[i].x - points[i - 1].x, points[i].y - points[i - 1].y, points[i].z - points[i - 1].z);
                    lengths[i] = lengths[i - 1] + (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
                }
                return k => target.position = TweenMath.OnPath(points, lengths, k);
            });
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration)
        {
            return TweenMath.MakeColor(target, duration, () => target.GetColor(property), c => target.SetColor(property, c), endValue);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.anchoredPosition;
                return k => target.anchoredPosition = TweenMath.Lerp(s, endValue, k, snapping);
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Make(target, duration, () =>
            {
                float s = target.anchoredPosition.x;
                return k => target.anchoredPosition = new Vector2(TweenMath.Lerp(s, endValue, k, snapping), target.anchoredPosition.y);
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenMath.Make(target, duration, () =>
            {
                var s = target.sizeDelta;
                return k => target.sizeDelta = TweenMath.Lerp(s, endValue, k, snapping);
            });
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenMath.MakeColor(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return DOColor((Graphic)target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration)
        {
            return DOColor((Graphic)target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
            {
                float s = target.color.a;
                return k =>
                {
                    var c = target.color;
                    target.color = new Color(c.r, c.g, c.b, TweenMath.Lerp(s, endValue, k, false));
                };
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return TweenMath.Make(target, duration, () =>
            {
                float s = target.fillAmount;
                return k => target.fillAmount = TweenMath.Lerp(s, endValue, k, false);
            });
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return TweenMath.Make(target, duration, () =>
            {
                float s = target.horizontalNormalizedPosition;
                return k => target.horizontalNormalizedPosition = TweenMath.Lerp(s, endValue, k, snapping);
            });
        }
    }

    // Unclamped interpolation (eases such as InOutBack overshoot), optional snapping to whole numbers.
    internal static class TweenMath
    {
        internal static Tweener Make(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            return new Tweener(target, duration, setup);
        }

        internal static TweenerCore<Color, Color, ColorOptions> MakeColor(UnityEngine.Object target, float duration, Func<Color> get, Action<Color> set, Color end)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, duration, () =>
            {
                var s = get();
                return k => set(new Color(Lerp(s.r, end.r, k, false), Lerp(s.g, end.g, k, false), Lerp(s.b, end.b, k, false), Lerp(s.a, end.a, k, false)));
            });
        }

        // Tweens one axis of the (local) position, leaving the others to whoever else moves them.
        internal static Tweener Axis(Transform target, int axis, bool local, float end, float duration, bool snapping)
        {
            return Make(target, duration, () =>
            {
                var p0 = local ? target.localPosition : target.position;
                float s = axis == 0 ? p0.x : axis == 1 ? p0.y : p0.z;
                return k =>
                {
                    var p = local ? target.localPosition : target.position;
                    float v = Lerp(s, end, k, snapping);
                    p = new Vector3(axis == 0 ? v : p.x, axis == 1 ? v : p.y, axis == 2 ? v : p.z);
                    if (local)
                    {
                        target.localPosition = p;
                    }
                    else
                    {
                        target.position = p;
                    }
                };
            });
        }

        internal static float Lerp(float a, float b, float k, bool snap)
        {
            float v = a + (b - a) * k;
            return snap ? (float)Math.Round(v) : v;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float k, bool snap)
        {
            return new Vector2(Lerp(a.x, b.x, k, snap), Lerp(a.y, b.y, k, snap));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k, bool snap)
        {
            return new Vector3(Lerp(a.x, b.x, k, snap), Lerp(a.y, b.y, k, snap), Lerp(a.z, b.z, k, snap));
        }

        internal static Vector3 ShortEnd(Vector3 s, Vector3 e)
        {
            return new Vector3(s.x + ShortDelta(s.x, e.x), s.y + ShortDelta(s.y, e.y), s.z + ShortDelta(s.z, e.z));
        }

        private static float ShortDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        // Point at eased progress k along the polyline; k outside 0..1 runs on past the first or last point.
        internal static Vector3 OnPath(Vector3[] points, float[] lengths, float k)
        {
            float total = lengths[lengths.Length - 1];
            if (points.Length < 2 || total <= 0f)
            {
                return points[points.Length - 1];
            }
            float d = k * total;
            int i = 1;
            while (i < points.Length - 1 && d > lengths[i])
            {
                i++;
            }
            float segment = lengths[i] - lengths[i - 1];
            float f = segment > 0f ? (d - lengths[i - 1]) / segment : 1f;
            return Lerp(points[i - 1], points[i], f, false);
        }
    }
}
