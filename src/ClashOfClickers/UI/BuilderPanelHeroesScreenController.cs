/*
 * Runs the heroes panel, where heroes are moved between a scrolling stock list and a three-slot
 * deck. The stock list holds the ids from the user's sorted hero list that are not in the deck,
 * and scroll item i shows _stockHeroIds[i]. Tap-and-hold on a card starts a drag, and releasing it
 * on a deck slot writes the deck through HeroesManager, swapping cards when the hero came from
 * another slot. Releasing elsewhere, or on a disabled slot, cancels the drag. After every deck
 * change the stock list is rebuilt before the scroll and deck views refresh. Other code can
 * restrict interaction through the Enable* methods and can follow drags through the static events.
 */
using UnityEngine;
using System.Collections.Generic;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;
using PluginsTemplate.Managers;
using ClashOfClickers.Event;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Relies on AnimatedScreenController for AnimState, which gates clicks and drags, and for the
    /// in/out animation hooks overridden below.
    /// </summary>
    public class BuilderPanelHeroesScreenController : AnimatedScreenController
	{
		BuilderPanelHeroesScreenView _builderPanelHeroesScreenView;

		/// <summary>
		/// Null until the first UpdateStockHeroIds call, which is why OnScreenActivate rebuilds it
		/// before handing its Count to the view.
		/// </summary>
		List<int> _stockHeroIds = null;

		/// <summary>
		/// These flags start true and change only through the public Enable* methods. Clicking,
		/// starting or ending a drag, and removing from the deck each check one of them.
		/// </summary>
		bool _enabledCardClicking = true;
		bool _enabledCardDragging = true;
		bool _enabledCardRemoving = true;

		/// <summary>
		/// When a slot's flag is false, a release over that slot cancels the drag instead of
		/// placing the card.
		/// </summary>
		bool _enabledDropOnDeck0 = true;
		bool _enabledDropOnDeck1 = true;
		bool _enabledDropOnDeck2 = true;

		/// <summary>
		/// Holds the id of the hero being dragged, or -1 when no drag is active. HeroCardBeginDrag
		/// only starts a drag while this is negative, so at most one card drags at a time.
		/// </summary>
		int _currentDraggingHeroCard = -1;

		public delegate void MenuOpenEventHandler();
		public event MenuOpenEventHandler OnMenuOpen;

		/// <summary>
		/// These events are static, so subscribers need no reference to the screen. They stay
		/// subscribed after the screen unloads unless the subscribers remove themselves.
		/// </summary>
		public static event System.Action OnHeroStartDragging;
		public static event System.Action OnHeroCanceledDragging;
		public static event System.Action OnHeroDropedOnDeck0;
		public static event System.Action OnHeroDropedOnDeck1;
		public static event System.Action OnHeroDropedOnDeck2;

		public override string SceneName
		{
			get
			{
				return "SCR_BuilderPanelHeroes";
			}
		}

		public override TaldeNor.UI.ScreenManager.PersistenceHint Persistence
		{
			get
			{
				return TaldeNor.UI.ScreenManager.PersistenceHint.UnloadAlways;
			}
		}

		public static BuilderPanelHeroesScreenController ScreenController
		{
			get
			{
				return Singleton<ScreenManager>.Instance.GetScreen<BuilderPanelHeroesScreenController>();
			}
		}

		public override void OnScreenLoaded()
		{
			base.OnScreenLoaded();

			_builderPanelHeroesScreenView = _screenView as BuilderPanelHeroesScreenView;

			// Removing the handler before adding it keeps repeated loads from registering it
			// twice. OnScreenDestroy removes both handlers again.
			Singleton<HeroesManager>.Instance.OnHeroAdded -= OnHeroAddedEventHandler;
			Singleton<HeroesManager>.Instance.OnHeroAdded += OnHeroAddedEventHandler;

			Singleton<HeroesManager>.Instance.OnHeroRemoved -= OnHeroRemovedEventHandler;
			Singleton<HeroesManager>.Instance.OnHeroRemoved += OnHeroRemovedEventHandler;
		}

		public override void OnScreenClose()
		{
		}

		public override void OnScreenDestroy()
		{
			Singleton<HeroesManager>.Instance.OnHeroAdded -= OnHeroAddedEventHandler;
			Singleton<HeroesManager>.Instance.OnHeroRemoved -= OnHeroRemovedEventHandler;
		}

		public override void OnScreenActivate()
		{
			Singleton<AnalyticsManager>.Instance.SendScreen("MenuHeroes", true);
			Reports.BreadCrumbsReport.Log("MenuHeroes");

			// Must run before Init, because Init takes the stock count and ScrollCardConfigure
			// indexes into this list.
			UpdateStockHeroIds();

			_builderPanelHeroesScreenView.Init(HeroCardDown,
			                                   HeroCardClicked,
			                                   HeroCardTapAndHold,
			                                   HeroCardResetTapAndHold,
			                                   _stockHeroIds.Count,
			                                   ScrollCardConfigure, 
			                                   true);

			Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);

			NotifyOnMenuOpen();
		}

		public override void OnScreenDeactivate()
		{
			// Cancelling first keeps a half-finished drag from surviving the deactivation. Every
			// hero is then marked seen, so the unseen badges clear once the panel is left.
			CancelCardDrag();
			SetHeroesAsSeen();
		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

			if (isEnable)
			{
				// Each handler is removed before it is added, so calling this with true more than
				// once never stacks duplicate subscriptions.
				_builderPanelHeroesScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
				_builderPanelHeroesScreenView.CloseButtonControlInput.OnInputClickEvent += OnCloseButtonClick;

				_builderPanelHeroesScreenView.DeckButtonControlInput1.OnDropEvent -= OnDeckButton0Drop;
				_builderPanelHeroesScreenView.DeckButtonControlInput1.OnDropEvent += OnDeckButton0Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput2.OnDropEvent -= OnDeckButton1Drop;
				_builderPanelHeroesScreenView.DeckButtonControlInput2.OnDropEvent += OnDeckButton1Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput3.OnDropEvent -= OnDeckButton2Drop;
				_builderPanelHeroesScreenView.DeckButtonControlInput3.OnDropEvent += OnDeckButton2Drop;

				// Both a drop and a pointer release on a deck slot route to the same handler. A
				// release with no active drag does not change the deck, because DropOnDeck and
				// CancelCardDrag both return early when _currentDraggingHeroCard is negative.
				_builderPanelHeroesScreenView.DeckButtonControlInput1.OnInputUpEvent -= OnDeckButton0Drop;
				_builderPanelHeroesScreenView.DeckButtonControlInput1.OnInputUpEvent += OnDeckButton0Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput2.OnInputUpEvent -= OnDeckButton1Drop;
				_builderPanelHeroesScreenView.DeckButtonControlInput2.OnInputUpEvent += OnDeckButton1Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput3.OnInputUpEvent -= OnDeckButton2Drop;
				_builderPanelHeroesScreenView.DeckButtonControlInput3.OnInputUpEvent += OnDeckButton2Drop;

				// The deck block area cancels the drag on both a drop and a release, which returns
				// a dragged deck card to stock.
				_builderPanelHeroesScreenView.DeckBlockControlInput.OnDropEvent -= OnDeckBlockInputDrop;
				_builderPanelHeroesScreenView.DeckBlockControlInput.OnDropEvent += OnDeckBlockInputDrop;

				_builderPanelHeroesScreenView.DeckBlockControlInput.OnInputUpEvent -= OnDeckBlockInputUp;
				_builderPanelHeroesScreenView.DeckBlockControlInput.OnInputUpEvent += OnDeckBlockInputUp;

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput1.OnInputClickEvent -= OnDeckRemoveCard1Click;
				_builderPanelHeroesScreenView.DeckRemoveCardControlInput1.OnInputClickEvent += OnDeckRemoveCard1Click;

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput2.OnInputClickEvent -= OnDeckRemoveCard2Click;
				_builderPanelHeroesScreenView.DeckRemoveCardControlInput2.OnInputClickEvent += OnDeckRemoveCard2Click;

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput3.OnInputClickEvent -= OnDeckRemoveCard3Click;
				_builderPanelHeroesScreenView.DeckRemoveCardControlInput3.OnInputClickEvent += OnDeckRemoveCard3Click;

				// The revive and notification handlers are tied to control activation. The hero
				// added and removed handlers are tied to the screen's load and destroy instead.
				Singleton<HeroesManager>.Instance.OnHeroRevive -= OnHeroReviveEventHandler;
				Singleton<HeroesManager>.Instance.OnHeroRevive += OnHeroReviveEventHandler;

				Singleton<CallToActionManager>.Instance.OnHeroesNotificationStateChange -= OnHeroesNotificationStateChangedEventHandler;
				Singleton<CallToActionManager>.Instance.OnHeroesNotificationStateChange += OnHeroesNotificationStateChangedEventHandler;

				CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
				CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;
			}
			else
			{
				_builderPanelHeroesScreenView.CloseButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;

				_builderPanelHeroesScreenView.DeckButtonControlInput1.OnDropEvent -= OnDeckButton0Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput2.OnDropEvent -= OnDeckButton1Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput3.OnDropEvent -= OnDeckButton2Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput1.OnInputUpEvent -= OnDeckButton0Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput2.OnInputUpEvent -= OnDeckButton1Drop;

				_builderPanelHeroesScreenView.DeckButtonControlInput3.OnInputUpEvent -= OnDeckButton2Drop;

				_builderPanelHeroesScreenView.DeckBlockControlInput.OnDropEvent -= OnDeckBlockInputDrop;

				_builderPanelHeroesScreenView.DeckBlockControlInput.OnInputUpEvent -= OnDeckBlockInputUp;

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput1.OnInputClickEvent -= OnDeckRemoveCard1Click;

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput2.OnInputClickEvent -= OnDeckRemoveCard2Click;

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput3.OnInputClickEvent -= OnDeckRemoveCard3Click;

				Singleton<CallToActionManager>.Instance.OnHeroesNotificationStateChange -= OnHeroesNotificationStateChangedEventHandler;

				Singleton<HeroesManager>.Instance.OnHeroRevive -= OnHeroReviveEventHandler;

				CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
			}
		}

		public HeroCardControl GetHeroCardControl(int heroId)
		{
			return _builderPanelHeroesScreenView.GetHeroCardControlById(heroId);
		}

		public void DisableNotifications()
		{
			_builderPanelHeroesScreenView.DisableNotifications();
		}

		public void RefreshCardView(int heroIndex)
		{
			_builderPanelHeroesScreenView.RefreshCard(heroIndex);
		}

		/// <summary>
		/// The stock list must be rebuilt before RefreshItems, because the new count and the item
		/// indices both come from it.
		/// </summary>
		public void RefreshCardView()
		{
			UpdateStockHeroIds();
			_builderPanelHeroesScreenView.RefreshDeck(false, false);
			_builderPanelHeroesScreenView.HeroesScroll.RefreshItems(_stockHeroIds.Count);
		}

		public void EnableCardClicking(bool enable)
		{
			_enabledCardClicking = enable;
		}

		/// <summary>
		/// Lets callers allow drops on only some slots, for example deck0 only with (true, false,
		/// false).
		/// </summary>
		public void EnableDeckDropping(bool deck0, bool deck1, bool deck2)
		{
			_enabledDropOnDeck0 = deck0;
			_enabledDropOnDeck1 = deck1;
			_enabledDropOnDeck2 = deck2;
		}

		public void EnableCardDragging(bool enable)
		{
			_enabledCardDragging = enable;
		}

		public void EnableCardRemoving(bool enable)
		{
			_enabledCardRemoving = enable;
		}

		public void EnableScrolling(bool enable, bool resetContent = false)
		{
			_builderPanelHeroesScreenView.HeroesScroll.EnableScroll(enable, resetContent);
		}

		/// <summary>
		/// Does nothing for a hero in the deck. Otherwise it finds the hero's position in the stock
		/// list, so with a stock of [7, 3, 9] and heroId 9 it calls FocusOnItem(2).
		/// </summary>
		public void GoToPageThatContainsCardOfHeroWithId(int heroId, bool animate)
		{
			if (!Singleton<UserManager>.Instance.IsHeroInDeck(heroId))
			{
				for (int i = 0; i < _stockHeroIds.Count; i++)
				{
					if (_stockHeroIds[i] == heroId)
					{
						_builderPanelHeroesScreenView.HeroesScroll.FocusOnItem(i, animate);
					}
				}
			}
		}

		public override void OnBackButtonClicked()
		{
			CloseScreenController();
		}

		public void ShowRemoveButtons()
		{
			_builderPanelHeroesScreenView.SetupDeckRemoveButtons();
		}

		/// <summary>
		/// Hides all three remove buttons directly. ShowRemoveButtons leaves the choice of which
		/// ones appear to the view.
		/// </summary>
		public void HideRemoveButtons()
		{
			_builderPanelHeroesScreenView.DeckRemoveCardControlInput1.gameObject.SetActive(false);
			_builderPanelHeroesScreenView.DeckRemoveCardControlInput2.gameObject.SetActive(false);
			_builderPanelHeroesScreenView.DeckRemoveCardControlInput3.gameObject.SetActive(false);
		}

		protected override void PlayInAnimation(bool useRotations, System.Action onFinishedCallback)
		{
			// The builder's hidden elements are disabled only after the in-animation finishes and
			// the caller's callback has run.
			_builderPanelHeroesScreenView.HeroesPanel.Show(true, 
			                                               true, 
			                                               delegate
			                                               {
																onFinishedCallback();
																DisableBuilderHiddenElements();
																return;
			                                               }, 
			                                               useRotations);
		}

		protected override void PlayOutAnimation(System.Action onFinishedCallback)
		{
			_builderPanelHeroesScreenView.HeroesPanel.Show(false, true, onFinishedCallback, true);
			// The hidden elements are re-enabled right away, without waiting for the out-animation
			// to finish.
			EnableBuilderHiddenElements();
		}

		#region Events

		void OnCloseButtonClick(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			CloseScreenController();
		}

		/// <summary>
		/// Passes the target slot first and then the other two, so DropOnDeck can find whether the
		/// card came from another slot. The static event is raised whenever this slot is enabled,
		/// after DropOnDeck runs.
		/// </summary>
		void OnDeckButton0Drop(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			if(_enabledDropOnDeck0)
			{
				DropOnDeck(_currentDraggingHeroCard, 0, 1, 2);

				if (OnHeroDropedOnDeck0 != null)
					OnHeroDropedOnDeck0();	
			}
			else
			{
				CancelCardDrag();
			}
		}

		void OnDeckButton1Drop(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			if(_enabledDropOnDeck1)
			{
				DropOnDeck(_currentDraggingHeroCard, 1, 0, 2);

				if (OnHeroDropedOnDeck1 != null)
					OnHeroDropedOnDeck1();
			}
			else
			{
				CancelCardDrag();
			}
		}

		void OnDeckButton2Drop(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			if(_enabledDropOnDeck2)
			{
				DropOnDeck(_currentDraggingHeroCard, 2, 0, 1);

				if (OnHeroDropedOnDeck2 != null)
					OnHeroDropedOnDeck2();
			}
			else
			{
				CancelCardDrag();
			}
		}

		void OnDeckBlockInputDrop(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			CancelCardDrag();
		}

		void OnDeckBlockInputUp(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			CancelCardDrag();
		}

		/// <summary>
		/// Remove button 1 maps to deck index 0, and buttons 2 and 3 map to indices 1 and 2.
		/// </summary>
		void OnDeckRemoveCard1Click(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			RemoveFromDeck(0);
		}

		void OnDeckRemoveCard2Click(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			RemoveFromDeck(1);
		}

		void OnDeckRemoveCard3Click(TaldeNor.UI.IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
		{
			RemoveFromDeck(2);
		}

		/// <summary>
		/// The revive event's heroId is passed straight to RefreshCardView(int), which hands it to
		/// the view's RefreshCard as its index.
		/// </summary>
		void OnHeroReviveEventHandler(HeroesManager sender, System.EventArgs e, int heroId)
		{
			RefreshCardView(heroId);
		}

		void OnHeroAddedEventHandler(HeroesManager sender, HeroEventArgs e)
		{
			_builderPanelHeroesScreenView.RefreshDeck(false, false);
		}

		void OnHeroRemovedEventHandler(HeroesManager sender, HeroEventArgs e)
		{
			_builderPanelHeroesScreenView.RefreshDeck(false, false);
		}

		/// <summary>
		/// A heroId of -1 clears every card's notification. Any other id toggles only that hero's
		/// card, and it is skipped when the view returns no card for it.
		/// </summary>
		void OnHeroesNotificationStateChangedEventHandler(bool enabled, int heroId, bool enableAscendNotification)
		{
			if(heroId != -1)
			{
				HeroCardControl heroCard = GetHeroCardControl(heroId);

				if (heroCard != null)
				{
					heroCard.EnableNotification(enabled);
				}
			}
			else
			{
				DisableNotifications();
			}
		}

		/// <summary>
		/// Only FULL_SCREEN hides this screen's canvases. NORMAL and FULL_SCREEN_MENU show them,
		/// and any other mode leaves them as they are.
		/// </summary>
		void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
		{
			switch (mode)
			{
				case CocScreenManager.UIMode.NORMAL:
					_screenView.EnableAllCanvas(true);
					break;

				case CocScreenManager.UIMode.FULL_SCREEN:
					_screenView.EnableAllCanvas(false);
					break;

				case CocScreenManager.UIMode.FULL_SCREEN_MENU:
						_screenView.EnableAllCanvas(true);
					break;
				
				default:
					break;
			}
		}

		#endregion

		/// <summary>
		/// Scroll callback for one card object. Indices at or beyond the stock count are hidden, so
		/// the view can hold more card objects than there are stock heroes. The unseen badge
		/// follows HeroData.Seen, and the ascend alert follows HeroesManager.CanAscend.
		/// </summary>
		void ScrollCardConfigure(GameObject cardObject, int index, bool firstTimeShowing)
		{
			HeroCardControl heroCard = cardObject.GetComponent<HeroCardControl>();
			if (heroCard == null)
				return;

			if (index < _stockHeroIds.Count)
			{
				HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(_stockHeroIds[index]);
				cardObject.SetActive(true);

				heroCard.Configure(_stockHeroIds[index], 
				                   heroData, 
				                   _builderPanelHeroesScreenView.HeroesScroll.ScrollRect, 
				                   HeroCardClicked, 
				                   HeroCardDown, 
				                   null,
				                   null,
				                   HeroCardTapAndHold,
				                   HeroCardResetTapAndHold,
				                   _builderPanelHeroesScreenView.TapAndHoldDuration, true, null, true);	

				if(!heroData.Seen)
				{
					heroCard.EnableNotification(true);
				}
				else
				{
					heroCard.EnableNotification(false);
				}

				if(Singleton<HeroesManager>.Instance.CanAscend(heroData))
				{
					heroCard.EnableAscendAlert(true);
				}
				else
				{
					heroCard.EnableAscendAlert(false);
				}
			}
			else
			{
				cardObject.SetActive(false);
			}
		}							     

		void ShowHeroInfo(int heroId)
		{
			// Configures the info panel before pushing it, then plays a gacha sound chosen by the
			// hero's type cast to int.
			BuilderHeroInfoScreenController heroInfoScreenController = CocScreenManager.Instance.GetScreen<BuilderHeroInfoScreenController>();
			
			if(heroInfoScreenController != null)
			{
				heroInfoScreenController.ConfigurePanel(heroId);
				CocScreenManager.Instance.ShowScreen(heroInfoScreenController,
				                                     new TaldeNor.UI.ScreenManager.ShowParameters(34, 0f, 0f, false, TaldeNor.UI.ScreenManager.ShowMode.Push, 0f, null, null));

				Singleton<AudioManager>.Instance.PlayAudio(Singleton<HeroAssetsManager>.Instance.GetHeroGachaSound((int)Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId).Type), false);
			}
		}

		void HeroCardDown(int heroId)
		{
			_builderPanelHeroesScreenView.ShowTapAndHoldTimer(true, heroId);
		}

		/// <summary>
		/// Clicks are ignored unless the screen is fully open and clicking is enabled. The first
		/// click on an unseen hero marks it seen and clears its badge before the info screen opens.
		/// </summary>
		void HeroCardClicked(int heroId)
		{
			if(AnimState == AnimatedScreenController.State.Open)
			{
				if(_enabledCardClicking)
				{
					HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);

					if(!heroData.Seen)
					{
						heroData.Seen = true;
						GetHeroCardControl(heroId).EnableNotification(false);
					}

					ShowHeroInfo(heroId);
				}
			}
		}

		/// <summary>
		/// A completed tap-and-hold is the only way a drag starts, and only while the screen is
		/// fully open.
		/// </summary>
		void HeroCardTapAndHold(int heroId)
		{
			if(AnimState == AnimatedScreenController.State.Open)
			{
				HeroCardBeginDrag(heroId);
			}
		}

		void HeroCardResetTapAndHold(int heroId)
		{
			_builderPanelHeroesScreenView.ShowTapAndHoldTimer(false, heroId);
		}

		/// <summary>
		/// Starting a drag shows the deck slots as drop targets and hides the remove buttons, so
		/// they cannot be pressed mid-drag. The card then follows the finger.
		/// </summary>
		void HeroCardBeginDrag(int heroId)
		{
			if(_currentDraggingHeroCard < 0 && _enabledCardDragging)
			{
				_currentDraggingHeroCard = heroId;

				_builderPanelHeroesScreenView.ActivateDeckButtons(true);

				_builderPanelHeroesScreenView.DeckRemoveCardControlInput1.gameObject.SetActive(false);
				_builderPanelHeroesScreenView.DeckRemoveCardControlInput2.gameObject.SetActive(false);
				_builderPanelHeroesScreenView.DeckRemoveCardControlInput3.gameObject.SetActive(false);

				_builderPanelHeroesScreenView.MakeCardFollowFinger(heroId);

				Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);

				if(OnHeroStartDragging != null) 
					OnHeroStartDragging();
			}
		}

		void HeroCardEndDrag(int heroId)
		{
			// With dragging disabled this returns without resetting _currentDraggingHeroCard, so
			// the dragged id stays set.
			if(_enabledCardDragging)
			{
				_currentDraggingHeroCard = -1;

				_builderPanelHeroesScreenView.ActivateDeckButtons(false);

				_builderPanelHeroesScreenView.StopCardFollowFinger(heroId);
			}
		}

		/// <summary>
		/// Deck slots whose id is 0 or more count as occupied. Example: the deck holds [5, 8,
		/// empty] and hero 8 is dropped on slot 0, giving DropOnDeck(8, 0, 1, 2). Slot 1 holds 8,
		/// so the calls are RemoveHeroAllyDeck(1), then RemoveHeroAllyDeck(0) and
		/// AddHeroAllyDeck(1, 5), then RemoveHeroAllyDeck(0) and AddHeroAllyDeck(0, 8), which swaps
		/// 5 and 8.
		/// </summary>
		void DropOnDeck(int draggingCard, int droppedDeck, int secondDeck, int thirdDeck)
		{
			if(draggingCard >= 0)
			{
				if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[secondDeck] == draggingCard)
				{
					//second deck position has the card that is being dropped.
					
					Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(secondDeck);
					
					//if droppedDeck (1) has a card, this card is moved to second deck's old position (2).
					if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[droppedDeck] >= 0)
					{
						int droppedHeroId = Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[droppedDeck];
						
						Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(droppedDeck);
						
						Singleton<HeroesManager>.Instance.AddHeroAllyDeck(secondDeck, droppedHeroId);
					}
				}
				else if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[thirdDeck] == draggingCard)
				{
					//third deck position has the card that is being dropped.
					
					Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(thirdDeck);
					
					//if droppedDeck (1) has a card, this card is moved to third deck's old position (3).
					if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[droppedDeck] >= 0)
					{
						int droppedHeroId = Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[droppedDeck];
						
						Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(droppedDeck);
						
						Singleton<HeroesManager>.Instance.AddHeroAllyDeck(thirdDeck, droppedHeroId);
					}
				}
				
				// The target slot is cleared whether or not a swap happened. When a stock hero is
				// dropped on an occupied slot, that slot's hero is removed before the dragged hero
				// is added.
				Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(droppedDeck);
				Singleton<HeroesManager>.Instance.AddHeroAllyDeck(droppedDeck, draggingCard);
				
				HeroCardEndDrag(_currentDraggingHeroCard);
				
				// The stock list is rebuilt after the deck writes, so the hero just placed leaves
				// the scroll and any displaced hero comes back into it.
				UpdateStockHeroIds();
				_builderPanelHeroesScreenView.HeroesScroll.RefreshItems(_stockHeroIds.Count);
				
				_builderPanelHeroesScreenView.RefreshDeck(false, false);

				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIHeroesRock, false);
			}
		}

		/// <summary>
		/// If the dragged hero sits in a deck slot, cancelling removes it from that slot. Example:
		/// with a deck of [5, 8, empty], dragging 8 and releasing off the slots calls
		/// RemoveHeroAllyDeck(1), and 8 then reappears in stock after the rebuild.
		/// </summary>
		void CancelCardDrag()
		{
			if(_currentDraggingHeroCard >= 0)
			{
				if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[0] == _currentDraggingHeroCard)
				{
					Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(0);
				}
				else if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[1] == _currentDraggingHeroCard)
				{
					Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(1);
				}
				else if(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[2] == _currentDraggingHeroCard)
				{
					Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(2);
				}
				
				HeroCardEndDrag(_currentDraggingHeroCard);
				
				UpdateStockHeroIds();
				_builderPanelHeroesScreenView.HeroesScroll.RefreshItems(_stockHeroIds.Count);
				
				_builderPanelHeroesScreenView.RefreshDeck(false, false);
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDisabled, false);
			
				// This event fires only when a drag was actually active, unlike the per-slot drop
				// events.
				if(OnHeroCanceledDragging != null) 
					OnHeroCanceledDragging();
			}
		}

		void RemoveFromDeck(int deckIndex)
		{
			// Removing a slot returns its hero to the stock list through the rebuild that follows.
			// The sound is the same one used when a drag is cancelled.
			if(_enabledCardRemoving)
			{
				Singleton<HeroesManager>.Instance.RemoveHeroAllyDeck(deckIndex);
				
				UpdateStockHeroIds();
				_builderPanelHeroesScreenView.HeroesScroll.RefreshItems(_stockHeroIds.Count);
				
				_builderPanelHeroesScreenView.RefreshDeck(false, false);
				Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDisabled, false);
			}
		}

		/// <summary>
		/// Marks every ally hero as seen, including heroes in the deck, then asks
		/// CallToActionManager to re-evaluate the heroes notification.
		/// </summary>
		void SetHeroesAsSeen()
		{
			Dictionary<int, HeroData>.Enumerator allyHeroData = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
			while (allyHeroData.MoveNext())
			{
				if (!allyHeroData.Current.Value.Seen)
					allyHeroData.Current.Value.Seen = true;
			}
			
			Singleton<CallToActionManager>.Instance.CheckHeroesNotification();
		}

		void UpdateStockHeroIds()
		{
			// Reuses the existing list so the rebuild allocates nothing after the first call.
			// Order follows SortedHeroList, so with sorted ids [4, 2, 6] and 2 in the deck the
			// list becomes [4, 6].
			if (_stockHeroIds != null)
				_stockHeroIds.Clear();
			else
				_stockHeroIds = new List<int>();

			foreach (UserManager.HeroSortData heroSorted in Singleton<UserManager>.Instance.SortedHeroList)
			{
				if (!Singleton<UserManager>.Instance.IsHeroInDeck(heroSorted.Id))
				{
					_stockHeroIds.Add(heroSorted.Id);
				}
			}
		}

		void NotifyOnMenuOpen()
		{
			if (OnMenuOpen != null)
				OnMenuOpen();
		}

		void CloseScreenController()
		{
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose, false);
			// Closing resets the UI mode to NORMAL and hands the actual closing to the HUD menu
			// controller's CloseOpenMenu.
			ClashOfClickers.Managers.CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
			CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>().CloseOpenMenu(true, false);
		}
	}
}
