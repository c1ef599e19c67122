/*
 * Runs the row of builder menu buttons (prestige, upgrades, ship, heroes, shop) and makes sure at
 * most one of their panel screens is open at a time. A button click, or a direct call to an
 * OpenOrClose method, goes through ShowNewMenuOrClose. That method closes the current panel or
 * blocks the builder HUD's input, then loads the requested screen now or asynchronously.
 * OnNextMenuLoaded shows it and records its channel in _openedMenuChannel. CloseOpenMenu reads
 * that channel to undo each panel's side effects. The view must be cast in OnScreenLoaded before
 * any other method runs, and handlers are hooked in OnControlsActivate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TaldeNor.UI;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Data;
using ClashOfClickers.Managers;
using UnityEngine.UI;
using ClashOfClickers.Documents;

namespace ClashOfClickers.UI
{
	public class BuilderHUDMenuScreenController : ScreenController
	{
        /// <summary>
        /// Signature of the static OnMenuOpened and OnMenuClosed events, which carry no arguments.
        /// </summary>
        public delegate void MenuActionEventHandler();
        /// <summary>
        /// Raised only when CloseOpenMenu is called with deactivateBackground true, so switching
        /// straight from one panel to another does not raise it.
        /// </summary>
        public static event MenuActionEventHandler OnMenuClosed;
        public static event MenuActionEventHandler OnMenuOpened;

        /// <summary>
        /// Static, so the value is shared by every instance and is read again on each
        /// OnScreenActivate.
        /// </summary>
        private static bool _showButtonsOnActivate = true;

        /// <summary>
        /// Channel of the panel being loaded, kept so OnNextMenuLoaded can use it when an
        /// asynchronous load calls back later.
        /// </summary>
        private int screenChannel;
        /// <summary>
        /// Controller of the panel being loaded, set by ShowNewMenuOrClose and shown by
        /// OnNextMenuLoaded.
        /// </summary>
        private ScreenController controller;

        // Public

        //-- Scene name

        public override string SceneName
        {
            get
            {
                return "SCR_BuilderHUDMenu";
            }
        }

        public override ScreenManager.PersistenceHint Persistence
        {
            // The screen manager is told to unload this screen whenever it is closed, so
            // OnScreenLoaded runs again on the next load.
            get { return ScreenManager.PersistenceHint.UnloadAlways; }
        }

        public static BuilderHUDMenuScreenController ScreenController
        {
            get
            {
                // Looks the screen up through the manager on each access, so the result depends on
                // the screen being registered there.
                return ScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>();
            }
        }

        public TaldeNor.UI.ControlInput UpgradesControlInput
        {
            get
            {
                return _builderHUDMenuScreenView.ButtonUpgradesControlInput;
            }
        }

        public TaldeNor.UI.ControlInput ShipControlInput
        {
            get
            {
                return _builderHUDMenuScreenView.ButtonShipControlInput;
            }
        }

        public TaldeNor.UI.ControlInput HeroesControlInput
        {
            get
            {
                return _builderHUDMenuScreenView.ButtonHeroesControlInput;
            }
        }

        public static bool ShowButtonsOnActivate
        {
            get
            {
                return _showButtonsOnActivate;
            }

            set
            {
                _showButtonsOnActivate = value;
            }
        }

        // Private
        private BuilderHUDMenuScreenView _builderHUDMenuScreenView;
        /// <summary>
        /// Channel of the panel currently shown, or 0 when none is open; IsMenuOpen and the button
        /// highlights both depend on it.
        /// </summary>
        private int _openedMenuChannel;
		
		// ScreenController implementation
		public override void OnScreenLoaded()
        {
			base.OnScreenLoaded();
            // The cast gives null if the assigned view is of another type, and every later member
            // reads this field.
            _builderHUDMenuScreenView = _screenView as BuilderHUDMenuScreenView;
            // A fresh load starts with no panel open.
            _openedMenuChannel = 0;
        }
		
		public override void OnScreenClose()
		{
		}
		
		public override void OnScreenDestroy()
		{
		}
		
		public override void OnScreenActivate()
		{
            // The view is initialised before the lock texts are hidden and the buttons shown.
            _builderHUDMenuScreenView.Init();

            // Depois de atualizar os novos status, desabilitar lock
            foreach (Text t in _builderHUDMenuScreenView.LockTexts)
            {
                t.gameObject.SetActive(false);
            }

            // The animate flag matches show: shown buttons animate in, hidden ones are hidden at
            // once.
            if (ShowButtonsOnActivate)
            {
                ShowButtons(true, true);
            }

            else
            {
                ShowButtons(false, false);
            }
        }
		
		public override void OnScreenDeactivate()
		{
            foreach (Text t in _builderHUDMenuScreenView.LockTexts)
            {
                t.gameObject.SetActive(false);
            }

            // Clears the open channel without closing any panel screen or unblocking the builder
            // HUD.
            _openedMenuChannel = 0;
        }

		// Implementation

        public override void OnControlsActivate(bool isEnable)
        {
			base.OnControlsActivate(isEnable);
            if (isEnable)
            {
                // Removing each handler before adding it keeps a repeated enable call from
                // subscribing the same handler twice.
                _builderHUDMenuScreenView.ButtonPrestigeControlInput.OnInputClickEvent -= OnButtonPrestigeClick;
                _builderHUDMenuScreenView.ButtonPrestigeControlInput.OnInputClickEvent += OnButtonPrestigeClick;

                _builderHUDMenuScreenView.ButtonUpgradesControlInput.OnInputClickEvent -= OnButtonUpgradesClick;
                _builderHUDMenuScreenView.ButtonUpgradesControlInput.OnInputClickEvent += OnButtonUpgradesClick;

                _builderHUDMenuScreenView.ButtonShipControlInput.OnInputClickEvent -= OnButtonShipClick;
                _builderHUDMenuScreenView.ButtonShipControlInput.OnInputClickEvent += OnButtonShipClick;

                _builderHUDMenuScreenView.ButtonHeroesControlInput.OnInputClickEvent -= OnButtonHeroesClick;
                _builderHUDMenuScreenView.ButtonHeroesControlInput.OnInputClickEvent += OnButtonHeroesClick;

                _builderHUDMenuScreenView.ButtonShopControlInput.OnInputClickEvent -= OnButtonShopClick;
                _builderHUDMenuScreenView.ButtonShopControlInput.OnInputClickEvent += OnButtonShopClick;

                GameBuilderManager.Instance.OnAllowBuilderMenu -= OnAllowBuilderMenuHandler;
                GameBuilderManager.Instance.OnAllowBuilderMenu += OnAllowBuilderMenuHandler;

                GameBuilderManager.Instance.OnNotificationBuilderMenu -= OnNotificationBuilderMenuHandler;
                GameBuilderManager.Instance.OnNotificationBuilderMenu += OnNotificationBuilderMenuHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;
                
                BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
                BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;
                BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;
                BoosterManager.OnBoosterDeactivated += OnBoosterDeactivatedHandler;
            }
            else
            {
                // Disabling removes every subscription made in the enable branch.
                _builderHUDMenuScreenView.ButtonPrestigeControlInput.OnInputClickEvent -= OnButtonPrestigeClick;
                _builderHUDMenuScreenView.ButtonUpgradesControlInput.OnInputClickEvent -= OnButtonUpgradesClick;
                _builderHUDMenuScreenView.ButtonShipControlInput.OnInputClickEvent -= OnButtonShipClick;
                _builderHUDMenuScreenView.ButtonHeroesControlInput.OnInputClickEvent -= OnButtonHeroesClick;
                _builderHUDMenuScreenView.ButtonShopControlInput.OnInputClickEvent -= OnButtonShopClick;
            
                GameBuilderManager.Instance.OnAllowBuilderMenu -= OnAllowBuilderMenuHandler;
                GameBuilderManager.Instance.OnNotificationBuilderMenu -= OnNotificationBuilderMenuHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;

                BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
                BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;
            }
        }

		public void CloseOpenMenu(bool deactivateBackground = true, bool force = false)
		{
            // With no panel open, nothing is closed, but the button colours and the shop booster
            // effect are still refreshed below.
            if (IsMenuOpen())
            {
                // During a screen transition or load the close is skipped unless force is true.
                if (!ScreenManager.Instance.IsInTransitionOrLoadingState() || force)
                {
                    switch (_openedMenuChannel)
                    {
                        case 30:
                            // The skill tree screen, on channel 56, is closed along with the
                            // prestige panel when it is visible.
                            if (CocScreenManager.Instance.IsScreenVisible<BuilderSkillTreeScreenController>())
                                CocScreenManager.Instance.CloseScreen(56);
                            CocScreenManager.Instance.CloseScreen(30);
                            break;
                        case 31:
                            CocScreenManager.Instance.CloseScreen(31);

                            // Each case undoes the side effects OnNextMenuLoaded added for its
                            // channel; here the manager is told the upgrades panel closed.
                            GameBuilderManager.Instance.NotifyOnCloseUpgrades();
                            break;
                        case 32:
                            CocScreenManager.Instance.CloseScreen(32);

                            // Reverses the builder-to-ship transition and hides the ship panel
                            // buttons that OnNextMenuLoaded turned on.
                            BuilderScreenController.ScreenController.PlayShipUpgradeToBuilder();
                            BuilderScreenController.ScreenController.ToggleButtonsForPanelShipUpgrades(false);
                            break;
                        case 33:
                            if (CocScreenManager.Instance.IsScreenVisible<BuilderHeroInfoScreenController>())
                            {
                                // The hero info screen on channel 34 goes with the heroes panel.
                                CocScreenManager.Instance.CloseScreen(34);
                            }

                            CocScreenManager.Instance.CloseScreen(33);
                            break;
                        case 35:
                            CocScreenManager.Instance.CloseScreen(35);        

                            GameBuilderManager.Instance.NotifyOnCloseShopPage ();
                            break;
                    }

                    _openedMenuChannel = 0;

                    // ShowNewMenuOrClose passes false when it swaps panels, which keeps the HUD
                    // input blocked and keeps OnMenuClosed from being raised between the two
                    // menus.
                    if (deactivateBackground)
                    {
                        CocScreenManager.Instance.GetScreen<BuilderHUDScreenController>().BlockInput(false);
                        NotifyMenuClosed();
                    }
                }
            }

            UpdateButtonsColor();

            UpdateStateOfBoosterEffectAtShopIcon();
		}

        public bool IsMenuOpen()
        {
            // Gives false while a new panel is still loading asynchronously, because
            // _openedMenuChannel stays 0 until OnNextMenuLoaded sets it.
            return _openedMenuChannel != 0;
        }

        public void ShowButtons(bool show, bool animate = true, float delay = 0.0f)
        {
            _builderHUDMenuScreenView.ShowButtons(show, animate, delay);
        }

        public void OpenOrClosePrestigeMenu(bool closeIfOpen = false)
        {
            // LockTexts index 0 belongs to this button, just as indexes 1 to 4 belong to upgrades,
            // ship, heroes and shop in the methods below.
            if (UserManager.Instance.AllowBuilderMenu[0] && !ScreenManager.Instance.IsInTransitionOrLoadingState())
            {
                ShowNewMenuOrClose<BuilderPanelPrestigeScreenController>(30, closeIfOpen);              
            }

            else if (!UserManager.Instance.AllowBuilderMenu [0] && !UserManager.Instance.TutorialProgress.CompletedFreeTutorials [2]) {
                _builderHUDMenuScreenView.LockTexts [0].gameObject.SetActive (true);
                AudioManager.Instance.PlayAudioNewInstance (Sounds.AudioUIButtonDisabled);
            }
        }

        public void OpenOrCloseUpgradesMenu(bool closeIfOpen = false)
        {
            // If the menu is allowed but a transition is running, neither branch runs and the
            // click does nothing.
            if (UserManager.Instance.AllowBuilderMenu[1] && !ScreenManager.Instance.IsInTransitionOrLoadingState())
            {
                ShowNewMenuOrClose<BuilderPanelUpgradesScreenController>(31, closeIfOpen);
            }

            else if (!UserManager.Instance.AllowBuilderMenu[1])
            {
                _builderHUDMenuScreenView.LockTexts[1].gameObject.SetActive(true);
            }
        }

        public void OpenOrCloseShipMenu(bool closeIfOpen = false)
        {
            if (UserManager.Instance.AllowBuilderMenu[2] && !ScreenManager.Instance.IsInTransitionOrLoadingState())
            {             
                // Ship panel on channel 32; OnNextMenuLoaded also starts the builder-to-ship
                // animation for this channel.
                ShowNewMenuOrClose<BuilderShipUpgradesScreenController>(32, closeIfOpen);            
            }

            else if (!UserManager.Instance.AllowBuilderMenu[2])
            {
                _builderHUDMenuScreenView.LockTexts[2].gameObject.SetActive(true);
            }
        }

        public void OpenOrCloseHeroesMenu(bool closeIfOpen = false)
        {
            if (UserManager.Instance.AllowBuilderMenu[3] && !ScreenManager.Instance.IsInTransitionOrLoadingState())
            {      
                // Heroes panel on channel 33, which ShowNewMenuOrClose displays in
                // FULL_SCREEN_MENU mode.
                ShowNewMenuOrClose<BuilderPanelHeroesScreenController>(33, closeIfOpen);                       
            }

            else if (!UserManager.Instance.AllowBuilderMenu[3])
            {
                _builderHUDMenuScreenView.LockTexts[3].gameObject.SetActive(true);
            }
        }

        public void OpenOrCloseShopMenu(bool closeIfOpen = false)
        {
            if (UserManager.Instance.AllowBuilderMenu[4] && !ScreenManager.Instance.IsInTransitionOrLoadingState())
            {               
                // Shop panel on channel 35; while it is open the booster effect on the shop icon
                // is hidden.
                ShowNewMenuOrClose<BuilderShopMainScreenController>(35, closeIfOpen);              
            }

            else if (!UserManager.Instance.AllowBuilderMenu[4])
            {
                _builderHUDMenuScreenView.LockTexts[4].gameObject.SetActive(true);
            }
        }

        private void OnButtonPrestigeClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Clicks pass closeIfOpen true, so pressing the button of the open panel closes it.
            OpenOrClosePrestigeMenu(true);
        }

        private void OnButtonUpgradesClick(IControlInput controlInput, PointerEventData eventData)
        {
            OpenOrCloseUpgradesMenu(true);
        }

        private void OnButtonShipClick(IControlInput controlInput, PointerEventData eventData)
        {
            OpenOrCloseShipMenu(true);
        }

        private void OnButtonHeroesClick(IControlInput controlInput, PointerEventData eventData)
        {
            OpenOrCloseHeroesMenu(true);
        }

        private void OnButtonShopClick(IControlInput controlInput, PointerEventData eventData)
        {
            OpenOrCloseShopMenu(true);
        }

        private void UpdateButtonsColor()
        {
            // Exactly one button is highlighted when a panel is open; with channel 0 none is.
            _builderHUDMenuScreenView.SetButtonPrestigeSelected(_openedMenuChannel == 30);
            _builderHUDMenuScreenView.SetButtonUpgradesSelected(_openedMenuChannel == 31);
            _builderHUDMenuScreenView.SetButtonShipSelected(_openedMenuChannel == 32);
            _builderHUDMenuScreenView.SetButtonHeroesSelected(_openedMenuChannel == 33);
            _builderHUDMenuScreenView.SetButtonShopSelected(_openedMenuChannel == 35);
        }

        private void OnAllowBuilderMenuHandler(object sender, System.EventArgs e)
        {
            // Runs when the builder manager reports a change to the allowed menus, so the view can
            // refresh the lock state of the buttons.
            _builderHUDMenuScreenView.SetupButtonsLocks();
        }

        private void OnNotificationBuilderMenuHandler(object sender, System.EventArgs e)
        {
            _builderHUDMenuScreenView.SetupButtonsNotifications();
        }

        private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            switch (mode)
            {
                case CocScreenManager.UIMode.NORMAL:
                    // Only FULL_SCREEN hides this screen's canvases; NORMAL and FULL_SCREEN_MENU
                    // both show them.
                    _builderHUDMenuScreenView.EnableAllCanvas(true);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN:
                    _builderHUDMenuScreenView.EnableAllCanvas(false);
                    break;                    
                case CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    _builderHUDMenuScreenView.EnableAllCanvas(true);
                    break;
            }
        }

        private void OnBoosterActivatedHandler(int boosterId)
        {
            // Both booster events lead to the same refresh, so the boosterId argument is not used.
            UpdateStateOfBoosterEffectAtShopIcon();
        }

        private void OnBoosterDeactivatedHandler(int boosterId)
        {
            UpdateStateOfBoosterEffectAtShopIcon();
        }

        private void ShowNewMenuOrClose<T>(int screenChannel, bool closeIfOpen = false) where T : AnimatedScreenController, new()
        {
            // Handles a different panel from the one open; a request for the same channel, or one
            // made during a transition, falls to the else branch.
            if (_openedMenuChannel != screenChannel && !ScreenManager.Instance.IsInTransitionOrLoadingState())
            {
                #region Fechar menu atual
                // A panel being replaced is closed without releasing the HUD input; with nothing
                // open, the HUD input is blocked here instead, so the HUD stays blocked for as
                // long as a panel is up.
                if (IsMenuOpen())
                {
                    CloseOpenMenu(false);
                }

                else
                {
                    BuilderHUDScreenController.ScreenController.BlockInput (true);

                }
                #endregion
                #region Carregar novo menu
                // Stored before loading, because the asynchronous callback cannot be given the
                // channel and reads these fields instead.
                this.screenChannel = screenChannel;

                // A screen that is already loaded is shown at once; otherwise OnNextMenuLoaded
                // runs when the prefab finishes loading.
                if (CocScreenManager.Instance.IsScreenLoaded<T>())
                {
                    controller = CocScreenManager.Instance.GetScreen<T>();
                    OnNextMenuLoaded();
                }
                else
                {
                    controller = CocScreenManager.Instance.LoadScreenPrefabAsync<T>(OnNextMenuLoaded,false);
                }
                #endregion
                #region Ajustar modo de camera
                // Shop and heroes panels use FULL_SCREEN_MENU; every other panel puts the UI back
                // to NORMAL.
                if (typeof(T) == typeof(BuilderShopMainScreenController) || typeof(T) == (typeof(BuilderPanelHeroesScreenController)))
                {
                    CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN_MENU);
                }

                else
                {
                    CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
                }
                #endregion
                #region Evento de abrir menu
                // Raised right after the load request, before the panel is shown when the load is
                // asynchronous.
                NotifyMenuOpened();
                #endregion
            }

            else
            {
                if (closeIfOpen)
                {
                    // The UI mode is reset before CloseOpenMenu runs, and that method may still
                    // skip the close while a transition is in progress.
                    CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
                    CloseOpenMenu(true);
                }
            }

            // The select sound plays on every call, including when neither branch did anything.
            AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

        private void OnNextMenuLoaded()
        {
            // The screen is shown on the channel stored by ShowNewMenuOrClose.
            CocScreenManager.Instance.ShowScreen(controller as AnimatedScreenController, new ScreenManager.ShowParameters(screenChannel));

            // The panel only counts as open from here on, which is what IsMenuOpen and the button
            // highlights go by.
            _openedMenuChannel = screenChannel;

            if (_openedMenuChannel == 31)
            {
                // Paired with NotifyOnCloseUpgrades in CloseOpenMenu.
                GameBuilderManager.Instance.NotifyOnOpenUpgrades();
            }       
            else if (_openedMenuChannel == 32)
            {
                // Paired with PlayShipUpgradeToBuilder and the false toggle in CloseOpenMenu.
                BuilderScreenController.ScreenController.PlayBuilderToShipUpgrade();
                BuilderScreenController.ScreenController.ToggleButtonsForPanelShipUpgrades(true);
            }
            
            UpdateButtonsColor();
            
            UpdateStateOfBoosterEffectAtShopIcon();
        }

        private void NotifyMenuClosed()
        {
            // The null check keeps the call from failing when no listener is subscribed.
            if (OnMenuClosed != null)
            {
                OnMenuClosed.Invoke();
            }
        }

        private void NotifyMenuOpened()
        {
            if (OnMenuOpened != null)
            {
                OnMenuOpened.Invoke();
            }
        }

        private void UpdateStateOfBoosterEffectAtShopIcon()
        {
            // The effect shows only while the ExtraHeroCards booster is active and the shop is not
            // open; with the booster active and channel 35 open, the result is false and the
            // effect is hidden.
            bool active = BoosterManager.Instance.IsBoosterTypeActive (DocBooster.EnumType.ExtraHeroCards)
                          && _openedMenuChannel != 35;

             _builderHUDMenuScreenView.BoosterEffect.SetActive(active);
         
        }
    }
}
