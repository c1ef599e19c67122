/*
 * Adds popup behaviour to CocPanel. The first Init deactivates the object, and Show wires or
 * unwires the background click handler. Hiding raises OnClosePopup before the out animations
 * start. Once they finish, the object is either deactivated or handed to PopupsScreenController,
 * depending on DontDestroyOnClose.
 */
using Facebook.Unity;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
	public class CocPopup : CocPanel
	{
		public delegate void OnClosePopupEventHandler(CocPopup sender);
		public event OnClosePopupEventHandler OnClosePopup;

		protected bool _initPopup;
		[SerializeField]
		protected ControlInput _backgroundControlInput;

		[SerializeField]
		protected bool _closeOnBackgroundClick = true;

		private bool _useRotationsInAnimations = true;

		private bool _dontDestroyOnClose;


		public ControlInput BackgroundControlInput
		{
			get { return _backgroundControlInput; }
		}

		public bool UseRotationsInAnimations
		{
			get { return _useRotationsInAnimations; }
			set { _useRotationsInAnimations = value; }
		}

        public bool DontDestroyOnClose
        {
            get { return _dontDestroyOnClose; }
            set { _dontDestroyOnClose = value; }
        }

        public override void Init()
		{
			if (!_initPopup)
			{
				_initPopup = true;

				base.Init();

				gameObject.SetActive(false);
			}
			
		}

		public virtual void OnControlsActivate(bool isEnable)
		{
            
            if (isEnable)
            {
                // Removing the handler before adding it keeps repeated activations from
                // subscribing it twice.
                _backgroundControlInput.OnInputClickEvent -= OnBackgroundButtonClick;
                _backgroundControlInput.OnInputClickEvent += OnBackgroundButtonClick;
            }
            else
            {
                _backgroundControlInput.OnInputClickEvent -= OnBackgroundButtonClick;
            }
		}

		public virtual void Show(bool show = true, bool animate = true, object customData = null)
		{
            if (!_initPopup)
            {
                Init();
            }

            if (show)
            {
                // Four arguments select CocPanel's Show overload, with the rotation flag taken
                // from UseRotationsInAnimations.
                Show(show, animate, null, _useRotationsInAnimations);
                OnControlsActivate(true);
            }
            else
            {
                // Listeners hear about the close as it starts, before any out animation plays.
                if (OnClosePopup != null)
                {
                    OnClosePopup(this);
                }

                OnControlsActivate(false);
                Show(show, animate, () =>
                {
                    if (DontDestroyOnClose)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        PopupsScreenController.OnFinishedClosingAnimation(this);
                    }
                }, _useRotationsInAnimations);
                    
                }
		}

		[ContextMenu("Show Popup")]
		private void ShowInPlay()
		{
			// Invoke finds the method by its name string, so that string must match myShow.
			Invoke("myShow", 0.5f);
		}

		private void myShow()
		{
			Show(true, true, null, true);
		}

		private void OnBackgroundButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (_closeOnBackgroundClick)
			{
				// Clicks while opening or closing are ignored, so a close only starts from the
				// Open state.
				if (PanelState == State.Open)
				{
					Show(false);	
				}
			}
		}
	}
}
