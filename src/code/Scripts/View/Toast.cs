/*
 * A pooled on-screen message. Callers set colors, text, duration and placement, then Show moves it
 * under ToastManager's show canvas, applies the stored layout, plays the animator's enter state
 * and schedules Cancel after the duration. Cancel plays the exit state, moves the object back
 * under ToastManager and hands it back through ReturnToast. Placement is only recorded by the
 * SetPositionAndSize overloads and is applied to the RectTransform inside Show.
 */
using UnityEngine;

namespace View
{
    public class Toast : MonoBehaviour
    {
        public UnityEngine.UI.Image background;
        public UnityEngine.UI.Text toastStr;

        public enum Position
        {
            Bottom,
            Top,
            Custom
        }

        /// <summary>
        /// Durations are in seconds; a new toast uses the short one unless SetDuring changes it.
        /// </summary>
        public const float DuringLong = 3f;
        public const float DuringShor = 0.5f;

        /// <summary>
        /// Custom layout values match the bottom preset until the five-argument SetPositionAndSize
        /// overwrites them.
        /// </summary>
        private Vector2 _customAnchorMin = new Vector2(0, 0);
        private Vector2 _customAnchorMax = new Vector2(1, 0);
        private Vector2 _customPivot = new Vector2(0.5f, 0f);
        private Vector3 _customAnchoredPosition3D = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// A Vector3 assigned to a Vector2 field loses its z, leaving a height of 150, with the
        /// width taken from the stretched anchors.
        /// </summary>
        private Vector2 _customSizeDelta = new Vector3(0f, 150f);

        private float _duringTime = DuringShor;

        /// <summary>
        /// Top preset: anchors stretch across the parent's top edge, the pivot sits at top centre,
        /// and the height is 150.
        /// </summary>
        private static readonly Vector2 TopAnchorMin = new Vector2(0, 1);
        private static readonly Vector2 TopAnchorMax = new Vector2(1, 1);
        private static readonly Vector2 TopPivot = new Vector2(0.5f, 1f);
        private static readonly Vector3 TopAnchoredPosition3D = new Vector3(0f, 0f, 0f);
        private static readonly Vector2 TopSizeDelta = new Vector3(0f, 150f);

        private static readonly Vector2 BottomAnchorMin = new Vector2(0, 0);
        private static readonly Vector2 BottomAnchorMax = new Vector2(1, 0);
        private static readonly Vector2 BottomPivot = new Vector2(0.5f, 0f);
        private static readonly Vector3 BottomAnchoredPosition3D = new Vector3(0f, 0f, 0f);
        private static readonly Vector2 BottomSizeDelta = new Vector3(0f, 150f);

        private const string EnterKey = "enter";
        private const string ExitKey = "exit";

        private RectTransform _rectTransform;
        private Animator _mAnimator;
        /// <summary>
        /// Defaults to Bottom, the enum's first value, when no placement was set.
        /// </summary>
        private Position _showPosition;

        /// <summary>
        /// Set by Cancel so that a timed cancel and a manual cancel hand the toast back only once;
        /// Show clears it for reuse.
        /// </summary>
        private bool _isExit = false;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _mAnimator = GetComponent<Animator>();
        }

        public void SetColor(Color backColor, Color textColor)
        {
            background.color = backColor;
            toastStr.color = textColor;
        }

        public void SetDuring(float duringTime)
        {
            _duringTime = duringTime;
        }

        public void SetText(string str)
        {
            toastStr.text = str;
        }

        /// <summary>
        /// Only records the preset; the RectTransform changes at the next Show.
        /// </summary>
        public void SetPositionAndSize(Position showPosition)
        {
            _showPosition = showPosition;
        }

        public void SetPositionAndSize(Vector2 min, Vector2 max, Vector2 pivot, Vector3 anchoredPosition, Vector2 size)
        {
            // Any custom call switches placement to Custom, replacing an earlier preset.
            _showPosition = Position.Custom;
            _customAnchorMin = min;
            _customAnchorMax = max;
            _customPivot = pivot;
            _customAnchoredPosition3D = anchoredPosition;
            _customSizeDelta = size;
        }

        private void SetPositionAndSize()
        {
            switch (_showPosition)
            {
                // 顶部显示
                case Position.Top:
                    _rectTransform.anchorMin = TopAnchorMin;
                    _rectTransform.anchorMax = TopAnchorMax;
                    _rectTransform.pivot = TopPivot;
                    _rectTransform.anchoredPosition3D = TopAnchoredPosition3D;
                    _rectTransform.sizeDelta = TopSizeDelta;
                    break;
                // 底部显示
                case Position.Bottom:
                    _rectTransform.anchorMin = BottomAnchorMin;
                    _rectTransform.anchorMax = BottomAnchorMax;
                    _rectTransform.pivot = BottomPivot;
                    _rectTransform.anchoredPosition3D = BottomAnchoredPosition3D;
                    _rectTransform.sizeDelta = BottomSizeDelta;
                    break;
                //自定义大小
                case Position.Custom:
                    _rectTransform.anchorMin = _customAnchorMin;
                    _rectTransform.anchorMax = _customAnchorMax;
                    _rectTransform.pivot = _customPivot;
                    _rectTransform.anchoredPosition3D = _customAnchoredPosition3D;
                    _rectTransform.sizeDelta = _customSizeDelta;
                    break;
                // Reached only by values outside the enum, such as a cast integer; it logs an
                // error and uses the top preset.
                default:
                    Debug.LogError("检测到未定义位置，采用默认位置");
                    _rectTransform.anchorMin = TopAnchorMin;
                    _rectTransform.anchorMax = TopAnchorMax;
                    _rectTransform.pivot = TopPivot;
                    _rectTransform.anchoredPosition3D = TopAnchoredPosition3D;
                    _rectTransform.sizeDelta = TopSizeDelta;
                    break;
            }
        }

        public void Show()
        {
            _isExit = false;
            var toastTransform = transform;
            toastTransform.SetParent(ToastManager.Instance.showCanvas.transform);
            // Scale is reset after reparenting, because SetParent keeps the world scale by default
            // and the canvas may scale differently.
            toastTransform.localScale = Vector3.one;
            SetPositionAndSize();
            // The Animator is optional; without one the toast just appears and disappears.
            if (_mAnimator)
            {
                _mAnimator.Play(EnterKey);
            }
            // Cancel fires after the configured duration unless it is called earlier.
            Invoke(nameof(Cancel), _duringTime);
        }

        public void Cancel()
        {
            if (_isExit)
            {
                return;
            }
            // Clears the pending timed call when Cancel is called by hand, so the call cannot fire
            // on the toast after it is reused.
            CancelInvoke(nameof(Cancel));
            if (_mAnimator)
            {
                _mAnimator.Play(ExitKey);
            }
            _isExit = true;
            transform.SetParent(ToastManager.Instance.transform);
            ToastManager.Instance.ReturnToast(this);
        }
    }
}
