/*
 * Extends the UI Button with three visual states. Each state swaps the Image's overrideSprite and
 * toggles the Button's interactable flag and the sibling ControlInput. RequireComponent keeps both
 * components on the object. The properties fetch them once and cache them.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    [RequireComponent(typeof(TaldeNor.UI.ControlInput))]
    public class CocButton : Button
    {
        public enum State { ON, OFF, ALT }

        public Sprite OnSprite;
        public Sprite OffSprite;
        public Sprite AltSprite;

        private Image _image;
        private ControlInput _controlInput;

        /// <summary>
        /// Fetched lazily, so SetState works even if it runs before any other setup.
        /// </summary>
        public Image Image
        {
            get
            {
                if (_image == null) 
                {
                    _image = GetComponent<Image>();
                }
                return _image;
            }
        }

        public ControlInput ControlInput
        {
            get
            {
                if (_controlInput == null)
                {
                    _controlInput = GetComponent<ControlInput>();
                }
                return _controlInput;
            }
        }

        /// <summary>
        /// ALT shows AltSprite and enables ControlInput but leaves interactable unchanged. It keeps
        /// whatever ON or OFF last set.
        /// </summary>
        public void SetState(State state)
        {
            switch (state)
            {
                case State.ON:
                    Image.overrideSprite = OnSprite;
                    interactable = true;
                    ControlInput.Enabled = true;
                    break;
                case State.OFF:
                    Image.overrideSprite = OffSprite;
                    interactable = false;
                    ControlInput.Enabled = false;
                    break;
                case State.ALT:
                    Image.overrideSprite = AltSprite;                    
                    ControlInput.Enabled = true;
                    break;
            }
        }
    }
}
