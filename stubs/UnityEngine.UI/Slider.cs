// Stand-in for the Unity engine (UnityEngine.UI): Slider, Scrollbar and ScrollRect keep their values within their bounds and raise onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value); }
        }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        /// <summary>
        /// Only clamps; this stub has no whole-number rounding, which Unity's Slider applies when
        /// wholeNumbers is set.
        /// </summary>
        protected virtual void Set(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private int m_NumberOfSteps;

        public ScrollEvent onValueChanged = new ScrollEvent();

        /// <summary>Between 0 and 1, on one of the steps when there are more than one.</summary>
        public float value
        {
            get
            {
                float stepped = m_Value;
                if (m_NumberOfSteps > 1)
                    stepped = Mathf.Round(stepped * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return stepped;
            }
            set => Set(value);
        }

        public float size
        {
            get => m_Size;
            set => m_Size = Mathf.Clamp01(value);
        }

        public int numberOfSteps
        {
            get => m_NumberOfSteps;
            set { m_NumberOfSteps = value; Set(m_Value); }
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback = true)
        {
            float oldValue = value;
            m_Value = Mathf.Clamp01(input);
            if (sendCallback && oldValue != value)
                onValueChanged.Invoke(value);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        private Vector2 position;

        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        /// <summary>0 is left/bottom, 1 is right/top; the content cannot be moved beyond them.</summary>
        public Vector2 normalizedPosition
        {
            get => position;
            // Stores a clamped position and raises onValueChanged at once, without moving content;
            // Unity's ScrollRect moves the content within the viewport, derives the position from
            // their bounds and raises the event from LateUpdate.
            set
            {
                Vector2 newPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (newPosition == position)
                    return;
                position = newPosition;
                onValueChanged.Invoke(position);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => position.x;
            set => normalizedPosition = new Vector2(value, position.y);
        }

        public float verticalNormalizedPosition
        {
            get => position.y;
            set => normalizedPosition = new Vector2(position.x, value);
        }
    }
}
