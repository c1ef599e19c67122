/*
 * Fills one reward slot of a special-offer card with a main sprite, a label and an optional second
 * sprite; the second sprite is applied only when a secondary Image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
	public class ShopSpecialOfferSlotControl : MonoBehaviour
	{

		#region Configuration Methods

		[SerializeField] private Image _slotImage;
		[SerializeField] private Image _slotImageSecondary;
		[SerializeField] private Text _slotText;

		public void Configure(Sprite sprite, string text, Sprite secondSprite = null)
		{
			_slotImage.sprite			= sprite;
			_slotText.text				= text;

			if(_slotImageSecondary != null)
			{
				_slotImageSecondary.sprite	= secondSprite;
			}
		}

		#endregion Configuration Methods

	}
}
