/*
 * Picks the notification text colour each time the object is enabled, from which booster is active
 * and whether a combo is running.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers
{
	public class OrbTapNotificationController : MonoBehaviour
	{
		[SerializeField] private Text _text;
		[SerializeField] private Color _normalColor;
		[SerializeField] private Color _tapBoosterColor;
		[SerializeField] private Color _comboBoosterColor;

		private void OnEnable()
		{
			// The combo-booster colour wins only when its bonus is positive and the combo level is
			// above zero. Otherwise the tap-booster colour is used if its bonus is positive.
			// Because the colour is chosen only here, a booster that changes while the text is
			// showing has no effect until the object is re-enabled.
			if (BoosterManager.Instance.GetBonusValue(Documents.DocBooster.EnumType.ExtraComboGeneration) > 0f && GameBuilderManager.Instance.ComboTotemManager.ComboLv > 0)
			{
				_text.color = _comboBoosterColor;
			}
			else if (BoosterManager.Instance.GetBonusValue(Documents.DocBooster.EnumType.ExtraSwipeGeneration) > 0f)
			{
				_text.color = _tapBoosterColor;
			}
			else
			{
				_text.color = _normalColor;
			}
		}
	}
}
