// Stand-in for Unity's UnityEngine.UI controls: Selectable, ColorBlock, Button, Toggle, ToggleGroup, Slider and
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
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255), highlightedColor = new Color32(245, 245, 245, 255),
            pressedColor = new Color32(200, 200, 200, 255), disabledColor = new Color32(200, 200, 200, 128),
            colorMultiplier = 1f, fadeDuration = 0.1f,
        };
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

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
        ToggleGroup _group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return _group; }
            set { _group = value; if (_group != null && _isOn) _group.NotifyToggleOn(this); }
        }

        /// <summary>Turning it on turns the others of its group off; a change raises onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                if (!value && _group != null && !_group.allowSwitchOff && !_group.AnyOtherOn(this)) return;
                _isOn = value;
                if (_isOn && _group != null) _group.NotifyToggleOn(this);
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

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        IEnumerable<Toggle> Members()
        {
            foreach (var t in FindObjectsOfType<Toggle>()) if (t.group == this) yield return t;
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (var t in Members()) if (t != toggle && t.isOn) return true;
            return false;
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Members()) if (t != toggle && t.isOn) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float _value, _min, _max = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return _min; } set { _min = value; Set(_value, false); } }
        public float maxValue { get { return _max; } set { _max = value; Set(_value, false); } }
        public bool wholeNumbers { get; set; }

        /// <summary>Kept between minValue and maxValue; a change raises onValueChanged.</summary>
        public float value { get { return _value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(_min, _max) ? 0f : (_value - _min) / (_max - _min); }
            set { this.value = Mathf.Lerp(_min, _max, value); }
        }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(_min, _max), Mathf.Max(_min, _max));
            if (wholeNumbers) v = Mathf.Round(v);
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
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
