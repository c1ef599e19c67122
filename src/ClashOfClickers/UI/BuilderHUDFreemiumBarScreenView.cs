/*
 * Holds the serialized references to the HUD widgets and the resources panel and exposes them
 * read-only to the controller. ShowResources slides the resources panel vertically between Y 0 and
 * _animationOutY with a quartic ease over 0.3 s. UpdateLocalizedLabels picks the prestige points
 * tooltip text from a user flag and runs from Init and on every localization event.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Managers;
using TweenManager = TaldeNor.UI.TweenManager;

namespace ClashOfClickers.UI
{
	public class BuilderHUDFreemiumBarScreenView : ScreenView
	{
		#region fields

		[SerializeField] private Graphic _resourcesWidgetGraphic;
		/// <summary>
		/// Anchored Y of the hidden position; Y 0 is the shown position.
		/// </summary>
		[SerializeField] private float _animationOutY = 500f;

		[Header("Widgets")]
		[SerializeField] private WidgetOrbs _widgetOrbs;
		[SerializeField] private WidgetGold _widgetGold;
		[SerializeField] private WidgetGems _widgetGems;
		[SerializeField] private WidgetShip _widgetShip;
		[SerializeField] private WidgetStage _widgetStage;
		[SerializeField] private WidgetPrestigePoints _widgetPrestigePoints;
		[SerializeField] private WidgetSettings _widgetSettings;
		[SerializeField] private WidgetMissions _widgetMissions;

		[SerializeField] private Text _prestigePointsTooltipText;
		[SerializeField] private Graphic _focusOnPrestigePoints;
		[SerializeField] private Graphic _focusOnResourcesHC;
		#endregion

		#region Getters and Setters

		public WidgetOrbs WidgetOrbs
		{
			get { return _widgetOrbs; }
		}

		public WidgetGold WidgetGold
		{
			get { return _widgetGold; }
		}

		public WidgetGems WidgetGems
		{
			get { return _widgetGems; }
		}

		public WidgetShip WidgetShip
		{
			get { return _widgetShip; }
		}

		public WidgetStage WidgetStage
		{
			get { return _widgetStage; }
		}

		public WidgetPrestigePoints WidgetPrestigePoints
		{
			get { return _widgetPrestigePoints; }
		}

		public WidgetSettings WidgetSettings
		{
			get { return _widgetSettings; }
		}

		public WidgetMissions WidgetMissions
		{
			get { return _widgetMissions; }
		}

		public Graphic FocusOnPrestigePoints
		{
			get { return _focusOnPrestigePoints; }
		}

		public Graphic FocusOnResourcesHC
		{
			get { return _focusOnResourcesHC; }
		}

		#endregion

		public void Init()
		{
			UpdateLocalizedLabels();
		}

		public void ShowResources(bool activate)
		{
			// Only Y is tweened; the current X is kept so the panel moves straight up or down.
			Vector2 currentSize = _resourcesWidgetGraphic.rectTransform.anchoredPosition;
			float x = currentSize.x;

			// E.g. with 500: activate true tweens Y 500→0 (in), false tweens 0→500 (out).
			float beginY = !activate ? 0 : _animationOutY;
			float endY = !activate ? _animationOutY : 0;

			// Any running tween is stopped first, so a call made mid-animation restarts from the
			// fixed beginY instead of competing with the old tween.
			Singleton<TweenManager>.Instance.TryStopPositionCurve(_resourcesWidgetGraphic);
			Singleton<TweenManager>.Instance.NewPositionCurve(_resourcesWidgetGraphic, new Vector2(x, beginY), new Vector2(x, endY), 0.3f, TweenManager.Easing.EaseInOutQuart);
		}

		public void ActivateResources(bool activate)
		{
			// Toggles the GameObject with no tween, unlike ShowResources.
			_resourcesWidgetGraphic.gameObject.SetActive(activate);
		}

		public void UpdateLocalizedLabels()
		{
			// Texts are re-read from TextsInGameData on each call, so a language change is picked
			// up; flag 0 true selects the prestige description, otherwise the KEEP_PLAYING text.
			bool hasPlayedPVP = Singleton<UserManager>.Instance.AllowBuilderMenu[0];

			_prestigePointsTooltipText.text = hasPlayedPVP ? Singleton<TextsInGameData>.Instance.TOOLTIP_PRESTIGE_POINTS_DESCRIPTION : Singleton<TextsInGameData>.Instance.KEEP_PLAYING;
		}
	}
}
