// Stand-in for Unity's UI, events and pointer-event modules, which can't be had here: only the
// members this project calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Text : Component
    {
        public string text;
    }

    public class Toggle : Component
    {
        /// <summary>
        /// isOn is a plain field here: setting it raises no onValueChanged, as Unity's Toggle
        /// would.
        /// </summary>
        public bool isOn = true;
    }

    public class Slider : Component
    {
        public float minValue = 0;
        public float maxValue = 1;
        private float m_Value;

        // Clamped to minValue..maxValue.
        public float value
        {
            get { return m_Value; }
            set { m_Value = Math.Clamp(value, minValue, maxValue); }
        }
    }
}
