/*
 * Runs the merge tab of the hero info screen. It shows a scroll of the controller's stock heroes;
 * tapping a card adds or removes its id in a merge list, updates the view's simulated hero, and
 * toggles the card's glow. Init must run before OnEnable or Refresh, because they use the list,
 * controller and view that Init sets. The merge list is exposed to the screen through
 * HeroesIdsToMerge and emptied by ClearHeroList. Economy change events recolor the price until
 * PauseHandlingC2ChangeEvent is called. A merge click leads either to a confirmation, to a direct
 * ConfirmMerge, or to a more-gold popup.
 */
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
	public class TabHeroInfoLevelUp : CocTabContent
	{
		[SerializeField]
		private GameObject _addHeroesWidget;

		[SerializeField]
		private GameObject _mergeButtonBase;

		[SerializeField]
		private CocButton _mergeButton;

		[SerializeField]
		private Text _mergeButtonText;

		[SerializeField]
		private Color _playerCanAffordMergePriceColor;

		[SerializeField]
		private Color _playerCanNotAffordMergePriceColor;

		[SerializeField]
		private CocInfiniteScroll _heroesScroll;

		/// <summary>
		/// Ids selected for merging, kept in tap order. Ids are added only when absent, so the list
		/// holds no duplicates.
		/// </summary>
		private List<int> _heroesIdsToMerge;

		private BuilderHeroInfoScreenController _heroInfoController;

		private BuilderHeroInfoScreenView _heroInfoView;

		public CocButton MergeButton
		{
			get
			{
				return _mergeButton;
			}
		}

		public CocInfiniteScroll HeroesScroll
		{
			get
			{
				return _heroesScroll;
			}
		}

		public List<int> HeroesIdsToMerge
		{
			get
			{
				return _heroesIdsToMerge;
			}
		}

		void Awake()
		{
			Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnEconomyC2ChangedHandler;
			Singleton<EconomyManager>.Instance.OnC2EconomyChange += OnEconomyC2ChangedHandler;
			_mergeButton.ControlInput.OnInputClickEvent -= OnMergeButtonClick;
			_mergeButton.ControlInput.OnInputClickEvent += OnMergeButtonClick;
		}

		/// <summary>
		/// The scroll is sized to the stock count at Init time, and ScrollCardConfigure is its
		/// per-card callback.
		/// </summary>
		public override void Init()
		{
		    _heroInfoController = BuilderHeroInfoScreenController.ScreenController;
		    _heroInfoView = _heroInfoController.View as BuilderHeroInfoScreenView;
			_heroesIdsToMerge = new List<int>();
		    _heroesScroll.Init(_heroInfoController.StockHeroIds.Count, ScrollCardConfigure, false);
		}

		private void OnDestroy()
		{
			_mergeButton.ControlInput.OnInputClickEvent -= OnMergeButtonClick;

			if (Singleton<EconomyManager>.Instance != null)
			{
				Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnEconomyC2ChangedHandler;
			}
		}
		
		void OnEnable()
		{
		    Refresh();
		}

        /// <summary>
        /// The add-heroes widget shows when nothing is selected and the merge button shows
        /// otherwise; a price is computed only when there is a selection.
        /// </summary>
        public override void Refresh()
        {
            _heroesScroll.RefreshItems();

            var heroesToMergeCount = _heroesIdsToMerge.Count;

            _addHeroesWidget.SetActive(heroesToMergeCount <= 0);
            _mergeButtonBase.SetActive(heroesToMergeCount > 0);
			
            if (heroesToMergeCount > 0)
            {
                var mergePrice = Singleton<HeroesManager>.Instance.GetMergePrice(_heroInfoView.CurrentHeroData, _heroesIdsToMerge);
                _mergeButtonText.text = mergePrice == 0 ? Singleton<TextsInGameData>.Instance.SHOP_GACHA_FREE_LABEL : mergePrice.ToPrettyString(2);
                _mergeButtonText.color = mergePrice > Singleton<UserManager>.Instance.Resource2 ? _playerCanNotAffordMergePriceColor : _playerCanAffordMergePriceColor;
			}
        }

		/// <summary>
		/// Glows are turned off before the list is cleared, since ShowGlow looks cards up by the
		/// ids still in the list. SimulatedHero is left unchanged.
		/// </summary>
		public void ClearHeroList()
		{
			var count = _heroesIdsToMerge.Count;

			for (var i = 0; i < count; i++)
			{
				ShowGlow(false, _heroesIdsToMerge[i]);
			}

			_heroesIdsToMerge.Clear();
		}

		/// <summary>
		/// Indexes past the stock count hide the card. The merge bonus is scaled by 100 and
		/// truncated to an int. For example, 0.25 gives "25", while 0.004 truncates to 0 and passes
		/// null, so no bonus label is set.
		/// </summary>
		private void ScrollCardConfigure(GameObject cardObject, int index, bool firstTimeShowing)
		{
			var heroCardControl = cardObject.GetComponent<HeroCardControl>();

			if (heroCardControl == null)
			{
				return;
			}

			if (index < _heroInfoController.StockHeroIds.Count)
			{
				cardObject.SetActive(true);
				var heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(_heroInfoController.StockHeroIds[index]);
				var bonusByMerge = _heroInfoView.CurrentHeroData != null ? (int)(Singleton<EconomyManager>.Instance.CalculateBonusByMerge(_heroInfoView.CurrentHeroData, heroData) * 100) : 0;
				heroCardControl.Configure(_heroInfoController.StockHeroIds[index], heroData, scrollRect: _heroesScroll.ScrollRect, onCardClickAction: HeroCardClicked, bonusByMerge: bonusByMerge != 0 ? bonusByMerge.ToString() : null);
				heroCardControl.ShowGlow(_heroesIdsToMerge.Contains(_heroInfoController.StockHeroIds[index]));

				// Opacity masks are applied only once the view has a simulated hero.
				if (_heroInfoView.SimulatedHero != null)
				{
					EnableOpacityMask(ShouldEnableOpacityMask(_heroInfoController.StockHeroIds[index]), _heroInfoController.StockHeroIds[index]);
				}
			}
			else
			{
				cardObject.SetActive(false);
			}
		}

		/// <summary>
		/// Taps are ignored unless the screen's animation state is Open, and the method relies on
		/// SimulatedHero being set. If a removed hero leaves a simulation that was at the level
		/// cap, the merge is re-simulated from the current hero data with the remaining ids.
		/// Otherwise that one hero is unsimulated. New heroes are added only while the simulated
		/// level is below the cap, so at the cap, taps on unselected cards only refresh the tab.
		/// </summary>
		private void HeroCardClicked(int heroId)
		{
			if(_heroInfoController.AnimState!=AnimatedScreenController.State.Open)
				return;

			if (_heroesIdsToMerge.Contains(heroId))
			{
				_heroesIdsToMerge.Remove(heroId);

				if (_heroInfoView.SimulatedHero.Level == GlobalConstants.NumLevelsInRarity[(int)_heroInfoView.SimulatedHero.Rank])
				{
					_heroInfoView.SimulatedHero = Singleton<HeroesManager>.Instance.SimulateMerge(_heroInfoView.CurrentHeroData, _heroesIdsToMerge);
				}
				else
				{
					_heroInfoView.SimulatedHero = Singleton<HeroesManager>.Instance.UnsimulateMerge(_heroInfoView.SimulatedHero, heroId, true);
				}

				ShowGlow(false, heroId);
			}
			else if (_heroInfoView.SimulatedHero.Level < GlobalConstants.NumLevelsInRarity[(int)_heroInfoView.SimulatedHero.Rank])
			{
				_heroesIdsToMerge.Add(heroId);
				_heroInfoView.SimulatedHero = Singleton<HeroesManager>.Instance.SimulateMerge(_heroInfoView.SimulatedHero, heroId, true);

				ShowGlow(true, heroId);
			}
			_heroInfoView.RefreshUpgrade(true);

			Refresh();
		}

		/// <summary>
		/// Searches the instantiated scroll items for the first card with this HeroId. Cards not
		/// currently instantiated are untouched, and ScrollCardConfigure reapplies their state when
		/// they appear.
		/// </summary>
		private void EnableOpacityMask(bool enable, int heroId)
		{
			for (var i = 0; i < _heroesScroll.Items.Count; i++)
			{
				var itemScroll = _heroesScroll.Items[i];
				var hero = itemScroll.GetComponent<HeroCardControl>();

				if (hero != null && hero.HeroId == heroId)
				{
					hero.EnableOpacityMask(enable);

					return;
				}
			}
		}

		private void ShowGlow(bool show, int heroId)
		{
			for (var i = 0; i < _heroesScroll.Items.Count; i++)
			{
				var itemScroll = _heroesScroll.Items[i];
				var hero = itemScroll.GetComponent<HeroCardControl>();

				if (hero != null && hero.HeroId == heroId)
				{
					hero.ShowGlow(show);

					return;
				}
			}
		}

		/// <summary>
		/// Receives a hero id. Selected cards are never masked; other cards are masked once the
		/// simulated hero reaches its level cap.
		/// </summary>
		private bool ShouldEnableOpacityMask(int heroIndex)
		{
			if (_heroesIdsToMerge.Contains(heroIndex))
			{
				return false;
			}
			
			return _heroInfoView.SimulatedHero.Level == GlobalConstants.NumLevelsInRarity[(int)_heroInfoView.SimulatedHero.Rank];
		}

		public void PauseHandlingC2ChangeEvent()
		{
			Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnEconomyC2ChangedHandler;
		}

		/// <summary>
		/// Adds the handler without removing it first, so calling this twice with no pause in
		/// between attaches it twice.
		/// </summary>
		public void UnpauseHandlingC2ChangeEvent()
		{
			Singleton<EconomyManager>.Instance.OnC2EconomyChange += OnEconomyC2ChangedHandler;
		}

		/// <summary>
		/// Recolors only the merge price text, checking affordability against Resource2.
		/// </summary>
		private void OnEconomyC2ChangedHandler(object sender, System.EventArgs e)
		{
			var mergePrice = Singleton<HeroesManager>.Instance.GetMergePrice(_heroInfoView.CurrentHeroData, _heroesIdsToMerge);
			_mergeButtonText.color = mergePrice > Singleton<UserManager>.Instance.Resource2 ? _playerCanNotAffordMergePriceColor : _playerCanAffordMergePriceColor;
		}

		/// <summary>
		/// When CanBuyMerge fails, the more-gold popup receives the merge price, and its success
		/// action retries the confirmation step.
		/// </summary>
		private void OnMergeButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
		    if (Singleton<HeroesManager>.Instance.CanBuyMerge(_heroInfoView.CurrentHeroData, _heroesIdsToMerge))
		    {
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
		        ShowMergeConfirmationIfNeeded();
		    }
		    else
		    {
				var popupInstance = PopupsScreenController.GetAndShowPopup(PopupsScreenController.MoreGoldPopup, true, true, Singleton<HeroesManager>.Instance.GetMergePrice(_heroInfoView.CurrentHeroData, _heroesIdsToMerge)) as PopupMoreGold;
				popupInstance.SetSuccessAction(ShowMergeConfirmationIfNeeded);

				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDismiss);
		    }
		}

		/// <summary>
		/// The confirmation popup gets null data; without confirmation the controller merges
		/// immediately.
		/// </summary>
		private void ShowMergeConfirmationIfNeeded()
		{
            if (_heroInfoController.AskForBuyMergeConfirmation)
            {
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.HeroUpgradePopup, true, true, null);
            }
            else
            {
                _heroInfoController.ConfirmMerge();
            }
        }
	}
}
