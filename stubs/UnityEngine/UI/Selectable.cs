// Stand-in for Unity's UnityEngine.UI controls: Selectable, ColorBlock, Button, Toggle, Slider and
// Dropdown. They keep their state and raise their events as Unity's do; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255), pressedColor = new Color32(200, 200, 200, 255),
            disabledColor = new Color32(200, 200, 200, 128),
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        /// <summary>Interactable, and no CanvasGroup above says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>A change raises onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                // Unlike Unity, no ToggleGroup is consulted, so switching one toggle on never
                // switches others off.
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(_isOn);
            }
        }

        void InternalToggle()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float _value, _min, _max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>
        /// Re-clamping after a bound change raises no event here; Unity's Slider sends
        /// onValueChanged when a new bound moves the value.
        /// </summary>
        public float minValue { get { return _min; } set { _min = value; Set(_value, false); } }
        public float maxValue { get { return _max; } set { _max = value; Set(_value, false); } }

        /// <summary>Kept between minValue and maxValue; a change raises onValueChanged.</summary>
        public float value { get { return _value; } set { Set(value, true); } }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(_min, _max), Mathf.Max(_min, _max));
            if (_value == v) return;
            _value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }

            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>The chosen option's index; a change raises onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                // With no options the value becomes 0 here; at play time Unity's Dropdown ignores
                // the set while the list is empty.
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
