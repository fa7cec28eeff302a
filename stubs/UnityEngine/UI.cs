// Stand-in for Unity's UnityEngine.UI (engine): Graphic, Text, Image, RawImage, Selectable, Button, Slider, InputField, CanvasScaler.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string value = "";
        public virtual string text { get => value; set => this.value = value ?? ""; }
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        /// <summary>
        /// Nothing here changes min or max, so the range stays 0 to 1; Unity's Slider lets minValue
        /// and maxValue be set.
        /// </summary>
        float min, max = 1f, current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value { get => current; set => Set(value); }

        public float normalizedValue
        {
            get => Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, current);
            set => Set(Mathf.Lerp(min, max, value));
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, min, max);
            if (current == clamped) return;
            current = clamped;
            onValueChanged.Invoke(clamped);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        string value = "";
        /// <summary>
        /// Setting text here only stores it; Unity's InputField also applies its character limit
        /// and raises onValueChanged.
        /// </summary>
        public string text { get => value; set => this.value = value ?? ""; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
