/*
 * Keeps one live instance per popup type on a persistent overlay screen and stacks them as they
 * open. GetPopup clones a template the first time it is asked for and caches the clone by its
 * concrete type. GetAndShowPopup stacks this screen with the screen manager, pushes the clone on
 * _popupsStack and shows it. The types in _popupOrder may not open over another popup that is
 * still showing, so they wait in _pendingPopups. OnClosePopup undoes all of this, opens the next
 * pending popup, and continues a close-all chain. OnScreenLoaded has to run before any other
 * static member, because it sets the view and the dictionary those members read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Ads;
using PluginsTemplate.Managers;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

namespace ClashOfClickers.UI
{

    /// <summary>
    /// Nearly all state here is static, so it is shared through the class rather than held by the
    /// instance. The instance lifecycle only fills in the view reference and the dictionary, and
    /// wires up event handlers.
    /// </summary>
    public class PopupsScreenController : StackedScreenController
    {
        /// <summary>
        /// Set in OnScreenLoaded. Every popup property and both input-blocker methods dereference
        /// it, so they fail until the screen has loaded.
        /// </summary>
        private static PopupsScreenView _popupsScreenView;

        // PopupControl
        private static Stack<CocPopup> _popupsStack = new Stack<CocPopup>();
        /// <summary>
        /// Holds templates, not live instances, that are waiting to open. AddPopupToPendingQueue
        /// keeps it sorted by position in _popupOrder.
        /// </summary>
        private static List<CocPopup> _pendingPopups = new List<CocPopup>();
        /// <summary>
        /// Maps the runtime type of a template to its live clone, so at most one clone exists per
        /// type. It has no initializer and stays null until OnScreenLoaded. OnClosePopup removes
        /// the entry.
        /// </summary>
        private static Dictionary<System.Type, CocPopup> _currentPopups;
        /// <summary>
        /// These are the single popups that CanOpenPopup holds back. Their position sets which
        /// pending popup opens first: index 0 goes before index 3. Only these types can ever enter
        /// the pending list.
        /// </summary>
        private static Type[] _popupOrder = new Type[] { typeof(PopupOfflineEarnings), typeof(PopupNewRarityUnlocked), typeof(PopupSpecialOffer), typeof(PopupEnjoying) };
        /// <summary>
        /// Set by CloseAllPopUps. While it is true, each OnClosePopup call closes the new top
        /// popup. It is cleared once the stack is empty.
        /// </summary>
        private static bool _closeAll = false;

        /* Events */
        public delegate void PopUpClosedEventHandler();
        /// <summary>
        /// Starts with an empty delegate, so OnClosePopup can raise the event with no subscribers
        /// without a null check.
        /// </summary>
        public static event PopUpClosedEventHandler OnPopUpClosed = delegate ()
        {
        };

        public override string SceneName
        {
            get
            {
                return "SCR_Popups";
            }
        }

        public override ScreenManager.PersistenceHint Persistence => TaldeNor.UI.ScreenManager.PersistenceHint.KeepAlways;

        /// <summary>
        /// Looked up from ScreenManager on every access, not cached.
        /// </summary>
        public static PopupsScreenController ScreenController
        {
            get
            {
                return ScreenManager.Instance.GetScreen<PopupsScreenController>();
            }
        }
        public Transform PopupsScreenViewTransform
        {
            get
            {
                return _popupsScreenView.transform;
            }
        }
        /// <summary>
        /// Counts instantiated popups, not stacked ones. A popup created by GetAndShowPopup with
        /// open false, or one only queued as pending, still counts here but not in
        /// IsAnyPopupActive.
        /// </summary>
        public bool ThereIsPopUpOpen => _currentPopups.Count != 0;

        #region Popups' properties

        /// <summary>
        /// These static properties hand out the view's serialized templates, not live popups. Pass
        /// them to GetPopup or GetAndShowPopup, which clone them.
        /// </summary>
        public static PopupSettings SettingsPopup
        {
            get { return _popupsScreenView.SettingsPopup; }
        }

        public static PopupMorePotions MorePotionsPopup
        {
            get { return _popupsScreenView.MorePotionsPopup; }
        }
        public static PopupMoreApples MoreApplesPopup
        {
            get { return _popupsScreenView.MoreApplesPopup; }
        }
        public static PopupSpecialOffer SpecialOfferPopup
        {
            get { return _popupsScreenView.SpecialOfferPopup; }
        }
        public static PopupOfflineEarnings OfflineEarningsPopup
        {
            get { return _popupsScreenView.OfflineEarningsPopup; }
        }
        public static PopupDisband DisbandPopup
        {
            get { return _popupsScreenView.DisbandPopup; }
        }
        public static PopupPrestigeConfirmation PrestigeConfirmationPopup
        {
            get { return _popupsScreenView.PrestigeConfirmationPopup; }
        }
        public static PopupPrestigeResult PrestigeResultPopup
        {
            get { return _popupsScreenView.PrestigeResultPopup; }
        }
        public static PopupAffinityBonus AffinityBonusPopup
        {
            get { return _popupsScreenView.AffinityBonusPopup; }
        }
        public static PopupHeroUpgrade HeroUpgradePopup
        {
            get { return _popupsScreenView.HeroUpgradePopup; }
        }
        public static PopupHeroAscend HeroAscendPopup
        {
            get { return _popupsScreenView.HeroAscendPopup; }
        }
        public static PopupHealHero HealHeroPopup
        {
            get { return _popupsScreenView.HealHeroPopup; }
        }
        public static PopupReviveHero ReviveHeroPopup
        {
            get { return _popupsScreenView.ReviveHeroPopup; }
        }
        public static PopupConfirmFastForward ConfirmFastForwardPopup
        {
            get { return _popupsScreenView.ConfirmFastForwardPopup; }
        }
        public static PopupResultFastForward ResultFastForwardPopup
        {
            get { return _popupsScreenView.ResultFastForwardPopup; }
        }
        public static PopupEnjoying EnjoyingPopup
        {
            get { return _popupsScreenView.EnjoyingPopup; }
        }
        public static PopupMail MailPopup
        {
            get { return _popupsScreenView.MailPopup; }
        }
        public static PopupRate RatePopup
        {
            get { return _popupsScreenView.RatePopup; }
        }
        public static PopupCloseGame CloseGamePopup
        {
            get { return _popupsScreenView.CloseGamePopup; }
        }
        public static PopupCrowRewards CrowRewardsPopup
        {
            get { return _popupsScreenView.CrowRewardsPopup; }
        }
        public static PopupCrowAdResult CrowAdResultPopup
        {
            get { return _popupsScreenView.CrowAdResultPopup; }
        }
        public static PopupNewRarityUnlocked NewRarityUnlockedPopup
        {
            get { return _popupsScreenView.NewRarityUnlockedPopup; }
        }
        public static PopupStageInfo StageInfoPopup
        {
            get { return _popupsScreenView.StageInfoPopup; }
        }
        public static PopupBuyGacha BuyGachaPopup
        {
            get { return _popupsScreenView.BuyGachaPopup; }
        }
        public static PopupMoreGold MoreGoldPopup
        {
            get { return _popupsScreenView.MoreGoldPopup; }
        }
        public static PopupBuyGems BuyGemsPopup
        {
            get { return _popupsScreenView.BuyGemsPopup; }
        }
        public static CocPopup EnemyHeroInfoPopup
        {
            get { return _popupsScreenView.EnemyHeroInfoPopup; }
        }
        public static PopupQATest QATestPopup
        {
            get { return _popupsScreenView.QATestPopup; }
        }
        public static PopupLanguages LanguagesPopup
        {
            get { return _popupsScreenView.LanguagesPopup; }
        }
        public static PopupPrefightInfo PrefightInfoPopup
        {
            get { return _popupsScreenView.PrefightInfoPopup; }
        }
        public static PopupPurchaseWait PurchaseWaitPopup
        {
            get { return _popupsScreenView.PurchaseWaitPopup; }
        }
        public static PopupConfirmSkipMission ConfirmSkipMissionPopup
        {
            get { return _popupsScreenView.ConfirmSkipMissionPopup; }
        }

        #endregion Popups' properties

        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            // The as cast yields null if the loaded view is some other ScreenView type.
            _popupsScreenView = _screenView as PopupsScreenView;

            // Replacing the dictionary drops any clones registered before a reload.
            _currentPopups = new Dictionary<System.Type, CocPopup>();
        }
        public override void OnScreenClose()
        { }
        public override void OnScreenDestroy()
        { }
        public override void OnScreenActivate()
        { }
        public override void OnScreenDeactivate()
        { }

        /// <summary>
        /// Each handler is removed before it is added, so calling this with true more than once
        /// still leaves a single subscription. Calling it with false removes them all.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                OfferingManager.Instance.OfferingCrow.OnNewCrow -= OnNewCrowEventHandler;
                OfferingManager.Instance.OfferingCrow.OnNewCrow += OnNewCrowEventHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

                // Any ad about to show blocks input. Input is unblocked when a rewarded ad closes,
                // fails or does not finish loading.
                AdsManager.Instance.OnPreShowAd -= BlockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnClose -= UnblockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnFailed -= UnblockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnLoadIncomplete -= UnblockInput;

                AdsManager.Instance.OnPreShowAd += BlockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnClose += UnblockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnFailed += UnblockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnLoadIncomplete += UnblockInput;
            }
            else
            {
                OfferingManager.Instance.OfferingCrow.OnNewCrow -= OnNewCrowEventHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;

                AdsManager.Instance.OnPreShowAd -= BlockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnClose -= UnblockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnFailed -= UnblockInput;
                AdsManager.Instance.GetCallbacks(AdsManager.Instance.AnyAdId, AdType.Rewarded).OnLoadIncomplete -= UnblockInput;
            }
        }

        /// <summary>
        /// NORMAL and FULL_SCREEN_MENU turn the popup canvases on and FULL_SCREEN turns them off.
        /// Any other mode leaves them as they are.
        /// </summary>
        private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            switch (mode)
            {
                case CocScreenManager.UIMode.NORMAL:
                    _popupsScreenView.EnableAllCanvas(true);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN:
                    _popupsScreenView.EnableAllCanvas(false);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    _popupsScreenView.EnableAllCanvas(true);
                    break;
            }
        }

        /// <summary>
        /// Works as a pair with OnSpecialOfferGivenHandler: input stays blocked from the start of a
        /// special-offer purchase until the offer is given.
        /// </summary>
        private void OnSpecialOfferPurchaseStartedHandler(PurchasesManager purchasesManager, DocSpecialOffer specialOffer)
        {
            BlockInput();
        }

        private void OnSpecialOfferGivenHandler(PurchasesManager purchasesManager, DocSpecialOffer specialOffer)
        {
            UnblockInput();
        }

        /// <summary>
        /// Creates the clone lazily on first request. Because the key is the runtime type, two
        /// templates of the same concrete class share one clone. For example, EnemyHeroInfoPopup is
        /// declared as CocPopup, but it is keyed by whatever its actual class is.
        /// </summary>
        public static CocPopup GetPopup(CocPopup popupPrefab)
        {
            System.Type itemType = popupPrefab.GetType();

            if (_currentPopups.ContainsKey(itemType))
            {
                return _currentPopups[itemType];
            }
            else
            {
                InstantiatePopup(popupPrefab);

                return _currentPopups[itemType];
            }
        }

        /// <summary>
        /// There are three outcomes. If the clone is already showing, Show is called again with the
        /// new data and nothing is stacked. If it may open and open is true, it is stacked and
        /// shown; with open false it is only created. If it may not open, its template is queued
        /// and the clone is returned unshown.
        /// </summary>
        public static CocPopup GetAndShowPopup(CocPopup popupPrefab, bool open = true, bool animate = true, object customData = null)
        {
            System.Type popupType = popupPrefab.GetType();
            CocPopup popup = GetPopup(popupPrefab);

            if (popup.IsShowing)
            {
                popup.Show(open, animate, customData);
                return popup;
            }

            if (CanOpenPopup(popupType))
            {
                if (open)
                {
                    // Each push here pairs with the RemoveLatestScene call in OnClosePopup.
                    CocScreenManager.Instance.StackScene(ScreenController);
                    /* Push before showing it to avoid that HandleManager gets the incorrect handles when reacting to the ON of showingHandles. */
                    _popupsStack.Push(popup);

                    popup.Show(open, animate, customData);
                }
            }
            else
            {
                AddPopupToPendingQueue(popupPrefab);
            }

            return popup;
        }

        public static void OnFinishedClosingAnimation(CocPopup finishedPopup)
        {
            // Destroys the clone's GameObject after its closing animation has finished.
            UnityEngine.Object.Destroy(finishedPopup.gameObject);
        }

        public static bool IsPopupActive(CocPopup popupPrefab)
        {
            // True as soon as a clone of that type exists, whether or not it is showing.
            return _currentPopups.ContainsKey(popupPrefab.GetType());
        }

        /// <summary>
        /// Handles the back button. With nothing stacked it opens the close-game popup. Otherwise
        /// it closes only the top popup, and only if that popup's BackgroundControlInput is
        /// enabled; popups that disable it ignore back.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            if (_popupsStack.Count == 0)
            {
                /* If there aren't popups open, then open the close game popup. */
                GetAndShowPopup(CloseGamePopup);
            }
            else
            {
                /* First step: close the current open popup. */
                /* If it can be closeable. */
                if (_popupsStack.Peek().BackgroundControlInput.enabled)
                {
                    _popupsStack.Peek().Show(false);
                }
            }
        }

        public static void CloseAllPopUps()
        {
            // Only the top popup is closed here. OnClosePopup walks down the rest of the stack
            // because _closeAll is set.
            if (_popupsStack.Count > 0)
            {
                _closeAll = true;
                _popupsStack.Peek().Show(false);
            }
        }

        /* INPUT BLOCKER */
        public static bool IsAnyPopupActive()
        {
            return _popupsStack.Count > 0;
        }

        public static void BlockInput()
        {
            // Making the blocker the last sibling draws it above every popup under the view, so it
            // catches the UI raycasts.
            _popupsScreenView.InputBlocker.transform.SetAsLastSibling();
            _popupsScreenView.InputBlocker.SetActive(true);
        }

        public static void UnblockInput()
        {
            // Blocking is not counted. A single unblock clears the blocker no matter how many
            // BlockInput calls came before it.
            _popupsScreenView.InputBlocker.SetActive(false);
        }
        /* END INPUT BLOCKER */

        private static void InstantiatePopup(CocPopup popup)
        {
            // The clone is parented to the view and registered before Init. This means a lookup
            // made during Init already finds it.
            CocPopup instancedPopup = UnityEngine.Object.Instantiate(popup, _popupsScreenView.transform);
            _currentPopups.Add(popup.GetType(), instancedPopup);
            instancedPopup.Init();

            instancedPopup.OnClosePopup += OnClosePopup;
        }

        private void OnNewCrowEventHandler(System.Object sender, NewCrowEventArgs e)
        {
            /* If any tutorial is running, don't open a Crow Popup. */
            if (!CocTutorialManager.Instance.IsRunningAnyTutorial)
            {
                // The new crow's offering reaches the popup as its customData.
                GetAndShowPopup(CrowRewardsPopup, true, true, e.Offering);
            }
        }

        /// <summary>
        /// Runs each time a popup reports that it has closed. The clone is unregistered and
        /// unsubscribed, taken out of the stack, and one stacked scene is removed. Then the first
        /// pending popup gets a chance to open. A sender with no registered clone skips all of that
        /// but still drives the close-all chain and raises OnPopUpClosed.
        /// </summary>
        private static void OnClosePopup(CocPopup sender)
        {

            System.Type popupType = sender.GetType();
            if (_currentPopups.ContainsKey(popupType))
            {
                var popup = _currentPopups[popupType];
                popup.OnClosePopup -= OnClosePopup;
                _currentPopups.Remove(popupType);
                // A popup on top of the stack is popped. A popup that closes from lower down is
                // taken out of the stack while the others keep their order.
                if (_popupsStack.Count > 0 && _popupsStack.Peek() == sender)
                {
                    _popupsStack.Pop();
                }
                else if (_popupsStack.Contains(sender))
                {
                    RemoveFromStack(sender);
                }

                CocScreenManager.Instance.RemoveLatestScene();
                if (_pendingPopups.Count > 0)
                {
                    OpenPendingPopup();
                }
            }

            if (_closeAll)
            {
                if (_popupsStack.Count > 0)
                {
                    _popupsStack.Peek().Show(false);
                }
                else
                {
                    _closeAll = false;
                }
            }

            OnPopUpClosed();
        }

        private static void RemoveFromStack(CocPopup popup)
        {
            // A Stack enumerates from top to bottom, and its constructor pushes items in list
            // order. Example: top A, B, C at the bottom gives [A,B,C]. Removing B leaves [A,C],
            // reversing gives [C,A], and the rebuilt stack has A on top again.
            var kept = new List<CocPopup>(_popupsStack);
            kept.Remove(popup);
            kept.Reverse();
            _popupsStack = new Stack<CocPopup>(kept);
        }

        private static void AddPopupToPendingQueue(CocPopup popupPrefab)
        {
            // Templates are compared by reference, so asking for the same template twice queues it
            // once. Example: with NewRarityUnlocked (index 1) waiting, adding OfflineEarnings
            // (index 0) sorts OfflineEarnings to the front.
            if (!_pendingPopups.Contains(popupPrefab))
            {
                _pendingPopups.Add(popupPrefab);
                _pendingPopups.Sort((x, y) => _popupOrder.IndexOf(x.GetType()).CompareTo(_popupOrder.IndexOf(y.GetType())));
            }
        }

        private static void OpenPendingPopup()
        {
            // Removing the popup first and then showing it matters. If it still cannot open,
            // GetAndShowPopup adds it again, so it keeps waiting in the pending list.
            var pendingPopup = _pendingPopups[0];
            _pendingPopups.Remove(pendingPopup);
            PopupsScreenController.GetAndShowPopup(pendingPopup);
        }

        private static bool CanOpenPopup(System.Type popupType)
        {
            // A popup outside _popupOrder always opens. A single popup opens when the stack is
            // empty or when the top popup's clone is no longer showing. Example: OfflineEarnings
            // requested while a showing Settings popup is on top goes to the pending list.
            return !IsSinglePopup(popupType) || !IsAnyPopupActive() || (IsAnyPopupActive() && !_currentPopups[_popupsStack.Peek().GetType()].IsShowing);
        }

        private static bool IsSinglePopup(Type popupType)
        {
            // Only the four types listed in _popupOrder count as single.
            return _popupOrder.Contains(popupType);
        }

        private static string PopupsStackToString()
        {
            // Builds the text from top to bottom using object names, for example "Popups Stack
            // :Top:Below".
            string stackPopups = "Popups Stack ";
            var enumerator = _popupsStack.GetEnumerator();
            while (enumerator.MoveNext())
            {
                stackPopups += ":" + enumerator.Current.name;
            }
            return stackPopups;
        }
    }
}
