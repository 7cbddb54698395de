// Stand-in for the Unity engine: the uGUI components (Selectable, Button, Image, Slider) and RectTransformUtility.
using System;
using StandIn;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element that can be selected; its target Image defaults to the Image on its object.</summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private Image targetGraphic;

        public Image image
        {
            get => targetGraphic != null ? targetGraphic : GetComponent<Image>();
            set => targetGraphic = value;
        }

        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    /// <summary>Invokes onClick when clicked while active and enabled.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled)
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>A picture: sprite, colour (white by default) and fill amount (1 by default).</summary>
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        [Range(0f, 1f)] public float fillAmount = 1f;
    }

    /// <summary>A value between minValue and maxValue; onValueChanged fires when the value changes.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] private float current;

        /// <summary>Clamped to the range; a prefab setting it (asset mode) fires nothing.</summary>
        public float value
        {
            get => current;
            set
            {
                var clamped = Math.Max(minValue, Math.Min(maxValue, value));
                if (clamped == current)
                {
                    return;
                }
                current = clamped;
                if (!Engine.AssetMode)
                {
                    onValueChanged.Invoke(current);
                }
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>Screen to rect conversion; every rect sits at the origin, so a local point is the screen point.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint;
            return true;
        }
    }
}
