// Stand-in for Unity UI (uGUI): graphics, buttons, sliders, scrollbars, canvas groups and layout rebuilds.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Fades a UI subtree and tells whether it takes pointer input.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _blocksRaycasts = true;

        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp(value, 0f, 1f); }
        public bool blocksRaycasts { get => _blocksRaycasts; set => _blocksRaycasts = value; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Anything drawn on a canvas, tinted by a color.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public Color color { get => _color; set => _color = value; }
    }

    /// <summary>
    /// A graphic showing a sprite.
    /// </summary>
    public class Image : Graphic
    {
        [SerializeField] private Sprite _sprite;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
    }

    /// <summary>
    /// A control that can be switched to non-interactable.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable { get => _interactable; set => _interactable = value; }

        /// <summary>
        /// True when the control is enabled, interactable and shown in the hierarchy.
        /// </summary>
        public bool IsInteractable() => _interactable && enabled && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Raises onClick when clicked while interactable.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] private UnityEvent _onClick = new UnityEvent();

        public UnityEvent onClick => _onClick;

        public void OnPointerClick(PointerEventData p_eventData)
        {
            if (IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// A value held between minValue and maxValue; onValueChanged is raised only when it changes.
    /// </summary>
    public class Slider : Selectable
    {
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;
        [SerializeField] private UnityEvent<float> _onValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged => _onValueChanged;

        public float minValue
        {
            get => _minValue;
            set { _minValue = value; Set(_value); }
        }

        public float maxValue
        {
            get => _maxValue;
            set { _maxValue = value; Set(_value); }
        }

        public float value
        {
            get => _value;
            set => Set(value);
        }

        private void Set(float p_value)
        {
            float clamped = Mathf.Clamp(p_value, _minValue, _maxValue);
            if (clamped == _value)
            {
                return;
            }

            _value = clamped;
            _onValueChanged.Invoke(_value);
        }
    }

    /// <summary>
    /// Scroll position from 0 to 1.
    /// </summary>
    public class Scrollbar : Selectable
    {
        [SerializeField] private float _value;

        public float value { get => _value; set => _value = Mathf.Clamp(value, 0f, 1f); }
    }

    /// <summary>
    /// Which RectTransform properties a layout drives.
    /// </summary>
    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPosition = 1,
        Anchors = 2,
        Pivot = 4,
        SizeDelta = 8,
        Rotation = 16,
        Scale = 32
    }

    /// <summary>
    /// Remembers which rects a layout currently drives.
    /// </summary>
    public struct DrivenRectTransformTracker
    {
        private List<RectTransform> _driven;

        public int Count => _driven?.Count ?? 0;

        public void Add(Object p_driver, RectTransform p_rect, DrivenTransformProperties p_properties)
        {
            (_driven ??= new List<RectTransform>()).Add(p_rect);
        }

        public void Clear() => _driven?.Clear();
    }

    /// <summary>
    /// Base of layouts that place their children when a rebuild runs.
    /// </summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        protected DrivenRectTransformTracker m_Tracker;

        /// <summary>
        /// A layout that wakes asks for a rebuild at the end of the frame, as the engine's does on enable.
        /// </summary>
        private void Awake()
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }

        public abstract void CalculateLayoutInputHorizontal();
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
    }

    /// <summary>
    /// Runs the layout groups under a rect, at once or at the end of the frame.
    /// </summary>
    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> _pending = new List<RectTransform>();

        static LayoutRebuilder()
        {
            EngineLoop.OnLateFrame += RebuildPending;
        }

        public static void MarkLayoutForRebuild(RectTransform p_rect)
        {
            if (p_rect != null && !_pending.Contains(p_rect))
            {
                _pending.Add(p_rect);
            }
        }

        public static void ForceRebuildLayoutImmediate(RectTransform p_rect)
        {
            if (p_rect == null)
            {
                return;
            }

            LayoutGroup[] groups = p_rect.GetComponentsInChildren<LayoutGroup>();
            foreach (LayoutGroup group in groups)
            {
                if (group.enabled)
                {
                    group.CalculateLayoutInputHorizontal();
                    group.SetLayoutHorizontal();
                    group.CalculateLayoutInputVertical();
                    group.SetLayoutVertical();
                }
            }
        }

        private static void RebuildPending()
        {
            RectTransform[] pending = _pending.ToArray();
            _pending.Clear();
            foreach (RectTransform rect in pending)
            {
                ForceRebuildLayoutImmediate(rect);
            }
        }
    }
}
