// Stand-in for Unity UI (UnityEngine.UI), UnityEvents and TextMeshPro: the components keep their state; a click is
// onClick.Invoke(). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// This stub keeps only listeners added through AddListener, while Unity's UnityEvent also
    /// calls the persistent listeners set up in the Inspector.
    /// </summary>
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        Material own;

        public Color color { get; set; } = Color.white;

        public Material material
        {
            get => own ??= new Material { name = "Default UI Material" };
            set => own = value;
        }

        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>
        /// This is empty for every graphic in this stub, so no rect is resized; in Unity, Image and
        /// RawImage override it to size their RectTransform to the sprite or texture.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image
        {
            get => targetGraphic as Image ?? GetComponent<Image>();
            set => targetGraphic = value;
        }
    }

    public class Button : Selectable
    {
        [NonSerialized]
        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => clicked ??= new ButtonClickedEvent();
            set => clicked = value;
        }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Dropdown : Selectable
    {
        [NonSerialized]
        DropdownEvent changed = new DropdownEvent();

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged
        {
            get => changed ??= new DropdownEvent();
            set => changed = value;
        }

        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }
    }

    public class ScrollRect : Behaviour
    {
        public float horizontalNormalizedPosition { get; set; }
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
