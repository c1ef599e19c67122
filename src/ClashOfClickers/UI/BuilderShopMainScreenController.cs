/*
 * Controls the builder shop screen. Activation initializes the view with a section to focus and
 * subscribes to gacha notification changes; callers choose that section beforehand through a
 * static property. Enabling controls subscribes to the close button and to localization, special
 * offer, UI mode and offer-given events. The handlers forward to the view: they refresh on a
 * language change, switch canvases by UI mode, hide the special offer cell once that offer is
 * given and toggle gacha notification icons. Closing plays a sound, resets the UI mode and closes
 * the builder HUD menu.
 */
using System;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using I2.Loc;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using Reports;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
    public class BuilderShopMainScreenController : AnimatedScreenController
    {
        #region Constants

        /// <summary>
        /// Section ids passed to the view's Shop to switch to and focus on; Gacha is the fallback
        /// when no section was requested.
        /// </summary>
        public const string GachaSectionId = "Gacha";
        public const string ItemsSectionId = "Items";
        public const string GemsSectionId = "Gems";
        public const string GoldSectionId = "Gold";

        #endregion

        #region Private Fields

        private BuilderShopMainScreenView _builderShopMainScreenView;

        #endregion

        #region Properties

        public override string SceneName => "SCR_BuilderShopMain";
        public override ScreenManager.PersistenceHint Persistence => ScreenManager.PersistenceHint.UnloadAlways;
        public static BuilderShopMainScreenController ScreenController => ScreenManager.Instance.GetScreen<BuilderShopMainScreenController>();
        public int LastSelectedGachaIndex { get; set; }
        
        /// <summary>
        /// This is static so it can be set before the screen exists; Init reads it and the view's
        /// FocusOnSection clears it, so a request applies to one activation only.
        /// </summary>
        public static string SectionIdToFocusOnNextActivation { get; set; }

        #endregion

        #region ScreenController implementation
        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            _builderShopMainScreenView = _screenView as BuilderShopMainScreenView;
        }
        public override void OnScreenClose()
        { }

        public override void OnScreenDestroy()
        { }

        public override void OnScreenActivate()
        {
            _builderShopMainScreenView.Init(SectionIdToFocusOnNextActivation);
            // Unlike the other events, this subscription follows screen activation rather than
            // controls, and OnScreenDeactivate removes it.
            CallToActionManager.Instance.OnGachaNotificationStateChanged -= OnGachaNotificationStateChangedHandler;
            CallToActionManager.Instance.OnGachaNotificationStateChanged += OnGachaNotificationStateChangedHandler;
            
            AnalyticsManager.Instance.SendScreen("MenuShopMain", true);

            BreadCrumbsReport.Log("MenuShopMain");


            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter, 1, 0, 1);
        }

        public override void OnScreenDeactivate()
        {
            CallToActionManager.Instance.OnGachaNotificationStateChanged -= OnGachaNotificationStateChangedHandler;
            // Leaving the shop clears the user's flag for the pack alert.
            UserManager.Instance.ShouldShowAlertOfPackInShop = false;
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Removing each handler before adding it keeps a single subscription however often
                // controls are enabled.
                _builderShopMainScreenView.CloseButton.ControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _builderShopMainScreenView.CloseButton.ControlInput.OnInputClickEvent += OnCloseButtonClick;
                LocalizationManager.OnLocalizeEvent -= OnLocalize;
                LocalizationManager.OnLocalizeEvent += OnLocalize;

                EventManager.OnSpecialOfferChange -= OnSpecialOfferChangeHandler;
                EventManager.OnSpecialOfferChange += OnSpecialOfferChangeHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

                PurchasesManager.Instance.OnSpecialOfferGiven -= OnSpecialOfferGivenHandler;
                PurchasesManager.Instance.OnSpecialOfferGiven += OnSpecialOfferGivenHandler;
            }
            else
            {
                _builderShopMainScreenView.CloseButton.ControlInput.OnInputClickEvent -= OnCloseButtonClick;
                LocalizationManager.OnLocalizeEvent -= OnLocalize;
                EventManager.OnSpecialOfferChange -= OnSpecialOfferChangeHandler;
                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                PurchasesManager.Instance.OnSpecialOfferGiven -= OnSpecialOfferGivenHandler;
            }
        }

        public void Refresh()
        {
            _builderShopMainScreenView.Refresh();
        }

        public override void OnTransitionEnd(bool isTransitionIn)
        {
        }

        public void EnableGachaNotificationIcon(int gachaIndex, bool enabled)
        {
            // The view field is set only in OnScreenLoaded, so calls that come before loading are
            // dropped.
            if(_builderShopMainScreenView != null)
            {
                _builderShopMainScreenView.EnableGachaNotification(gachaIndex, enabled);
            }            
        }

        public void EnableScroll()
        {
            _builderShopMainScreenView.EnableScroll();
        }

        public void DisableScroll()
        {
            _builderShopMainScreenView.DisableScroll();
        }

        public override void OnBackButtonClicked()
        {
            CloseScreenController();
        }

        public void FocusOn(string sectionId)
        {
            // No animation delay: the shop scrolls to the section as soon as the focus runs.
            _builderShopMainScreenView.FocusOnSection(sectionId, 0f);
        }
        #endregion

        #region AnimatedScreenController

        protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
        {
            // useRotations is passed through to the panel, and the builder's hidden elements are
            // disabled only after the show finishes.
            _builderShopMainScreenView.ShopPanel.Show(true, true, () =>
            {
                onFinishedCallback();
                DisableBuilderHiddenElements();
            }, useRotations);
        }

        protected override void PlayOutAnimation(Action onFinishedCallback)
        {
            _builderShopMainScreenView.ShopPanel.Show(false, true, onFinishedCallback);
            // Hidden builder elements come back as soon as the hide starts, not when it finishes.
            EnableBuilderHiddenElements();
        }

        #endregion

        #region Private Methods
        private void OnGachaNotificationStateChangedHandler(int gachaIndex)
        {
            // The event carries only the index, so the icon state is read back from
            // CallToActionManager.
            EnableGachaNotificationIcon(gachaIndex, CallToActionManager.Instance.IsGachaNotificationActive(gachaIndex));
        }

        private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            // FULL_SCREEN turns the canvases off, NORMAL and FULL_SCREEN_MENU turn them on, and
            // any other mode changes nothing.
            switch (mode)
            {
                case CocScreenManager.UIMode.NORMAL:
                    _builderShopMainScreenView.EnableAllCanvas(true);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN:
                    _builderShopMainScreenView.EnableAllCanvas(false);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    _builderShopMainScreenView.EnableAllCanvas(true);
                    break;
            }
        }

        private void OnSpecialOfferChangeHandler(object sender, EventArgs e)
        {
        }

        private void OnSpecialOfferGivenHandler(PurchasesManager purchaseManager, DocSpecialOffer offer)
        {
            // The cell is hidden only when it exists, is active in the hierarchy and shows the
            // same offer document as the one given; ShowSpecialOffer(false) turns off the
            // switcher's third cell.
            if (_builderShopMainScreenView.SpecialOfferCell != null &&
               _builderShopMainScreenView.SpecialOfferCell.gameObject.activeInHierarchy &&
                _builderShopMainScreenView.SpecialOfferCell.OfferDoc == offer)
            {
                _builderShopMainScreenView.ShowSpecialOffer(false);
            }
        }

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            CloseScreenController();
        }

        /// <summary>
        /// Shared by the back button and the close button, so both play the same sound, reset the
        /// UI mode and close the menu.
        /// </summary>
        private void CloseScreenController()
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
            BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu();
        }

        private void OnLocalize()
        {
            // A language change re-renders the shop and switcher texts through Refresh.
            _builderShopMainScreenView.Refresh();
        }

        private void CheckGachaNotifications()
        {
            // Indices run from 0 to GetGachasCount minus one, and only gachas that GachaManager
            // marks as shop gachas get their notification icon synced.
            for(int i = 0; i < EconomyManager.Instance.GetGachasCount(); i++)
            {

                if (GachaManager.Instance.IsGachaShop(i))
                {
                    EnableGachaNotificationIcon(i, CallToActionManager.Instance.IsGachaNotificationActive(i));
                }
            }
        }

        #endregion
    }
}
