/*
 * A screen view that relays clicks on one serialized ControlInput as its own parameterless
 * OnButtonClick event, dropping the pointer data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TaldeNor.UI;

namespace Game
{
	public class TemplateScreenView : ScreenView
	{
		#region Delegate

		public delegate void ButtonClickEventHandler();

		#endregion

		#region Public/Internal methods

		#region Events

		public event ButtonClickEventHandler OnButtonClick;

		#endregion

		#endregion

		#region Private atributes

        /// <summary>
        /// Must be assigned in the inspector; Start uses it without a null check.
        /// </summary>
        [SerializeField]
		ControlInput _button;

		#endregion

		#region UnityExtended methods

        void Start()
        {
			_button.OnInputClickEvent -= OnButtonClicked;
			_button.OnInputClickEvent += OnButtonClicked;
		}

		#endregion

        #region Private methods

		void OnButtonClicked(IControlInput controlInput, PointerEventData eventData)
        {
			// The event is null while nobody is subscribed, such as before the controller enables
			// controls, so clicks are dropped then.
			if(OnButtonClick != null)
			{
				OnButtonClick();
			}
        }

        #endregion
    }
}
