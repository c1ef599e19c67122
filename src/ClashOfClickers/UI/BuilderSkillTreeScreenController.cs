/*
 * Runs the builder skill tree screen inside the ScreenManager lifecycle. OnScreenLoaded caches the
 * view, and every later member dereferences it, so that callback must come first. Each activation
 * re-initialises the view. OnControlsActivate wires or unwires the button and notification
 * handlers. Page clicks switch pages through the view, and the buy click asks MetaSkillManager to
 * check and then buy the highlighted skill before refreshing the view. While ForceBuy is set, the
 * close button and the page buttons do nothing; the view calls back through ScreenController to
 * read ForceBuy and to raise the static OnSkillClicked event.
 */
using PluginsTemplate.Managers;
using ClashOfClickers.Managers;
using TaldeNor.UI;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
	/// <summary>
	/// Class <code>BuilderSkillTreeScreenController</code> extends 
	/// <see cref="AnimatedScreenController"/> and controls a
	/// BuilderSkillTreeScreen.
	/// </summary>
	public class BuilderSkillTreeScreenController : AnimatedScreenController
	{
		#region Events
		/// <summary>
		/// Raised by NotifySkillClicked each time the view highlights a node, including the
		/// highlight Init makes, so subscribers also fire on every screen load and activation.
		/// </summary>
		public delegate void SkillClickedEventHandler(object sender, EventArgs e);
		/// <summary>
		/// Being static, it can be subscribed without a screen instance, and subscribers stay
		/// attached when the screen itself goes away.
		/// </summary>
		public static event SkillClickedEventHandler OnSkillClicked;
		#endregion Events
		#region Non-Inspector Variables
		/// <summary>
		/// Null until OnScreenLoaded assigns it from the base view; calling the activation, input
		/// or animation members earlier throws a NullReferenceException.
		/// </summary>
		private BuilderSkillTreeScreenView _builderSkillTreeScreenView = null;
		#endregion Non-Inspector Variables
		#region Properties
		/// <summary>
		/// Get scene name of BuilderSkillTreeScreen.
		/// </summary>
		public override string SceneName { get { return("SCR_BuilderSkillTree"); } }

		public override ScreenManager.PersistenceHint Persistence { get { return(ScreenManager.PersistenceHint.UnloadAlways); } }

		/// <summary>
		/// Return instance of BuilderSkillTreeScreenController.
		/// Note: This could probably become part of a Singleton._BUT_,
		/// Since Screens have their own lifetime management, but not not real
		/// Singleton implementation (cannot be created outside ScreenManager),
		/// each ScreenController implements its own version of ScreenController
		/// property.
		/// </summary>
		public static BuilderSkillTreeScreenController ScreenController
		{
			// Looks the screen up through ScreenManager on every access rather than caching it;
			// the view relies on this for ForceBuy and NotifySkillClicked.
			get { return TaldeNor.DesignPatterns.Singleton<ScreenManager>.Instance.GetScreen<BuilderSkillTreeScreenController>(); }
		}
        /// <summary>
        /// When true, closing and page switching are ignored and the view shows the free-points
        /// text on the buy button instead of a price; buying itself stays enabled.
        /// </summary>
        public bool ForceBuy { get; set; }

        #endregion Properties
        #region Inspector Variables

        #endregion Inspector Variables

        #region Unity Methods
        public override void OnScreenLoaded()
		{
            base.OnScreenLoaded();

			// Gets BuilderSkillTreeScreenView at OnScreenLoaded
			// because ScreenView exists by that time for sure.
			_builderSkillTreeScreenView = _screenView as BuilderSkillTreeScreenView;
			// Init configures every node, opens the Experience page and highlights the first skill
			// after power-ups, which also raises OnSkillClicked.
			_builderSkillTreeScreenView.Init();
		}

		public override void OnScreenClose()
		{
		}

		public override void OnScreenDestroy()
		{
		}

		public override void OnScreenActivate()
		{
			// Running Init again resets the page and the highlighted skill on each activation and
			// redraws nodes and prices from current manager data.
			_builderSkillTreeScreenView.Init();

            // Analytics & BreadCrumbs
            AnalyticsManager.Instance.SendScreen("MenuSkillTree", true);
            Reports.BreadCrumbsReport.Log("MenuSkillTree");

            TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter, 1, 0, 1);
        }

		public override void OnScreenDeactivate()
		{
		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

			// Each handler is removed before it is added: removing an equal delegate (same target
			// and method) detaches any earlier copy, so repeated enable calls never stack handlers
			// and a click never fires twice.
			if(isEnable)
			{
				_builderSkillTreeScreenView.CloseButtonControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnCloseButtonClick);
				_builderSkillTreeScreenView.CloseButtonControlInput.OnInputClickEvent += new OnInputClickDelegate(OnCloseButtonClick);

                // Indices 0, 1 and 2 follow the order of MetaSkillsPages, so
                // PageSelectControlInputs needs at least three entries in that order.
                _builderSkillTreeScreenView.PageSelectControlInputs[0].OnInputClickEvent -= new OnInputClickDelegate(OnPageButtonExperienceClick);
                _builderSkillTreeScreenView.PageSelectControlInputs[0].OnInputClickEvent += new OnInputClickDelegate(OnPageButtonExperienceClick);

                _builderSkillTreeScreenView.PageSelectControlInputs[1].OnInputClickEvent -= new OnInputClickDelegate(OnPageButtonResourcesClick);
                _builderSkillTreeScreenView.PageSelectControlInputs[1].OnInputClickEvent += new OnInputClickDelegate(OnPageButtonResourcesClick);

                _builderSkillTreeScreenView.PageSelectControlInputs[2].OnInputClickEvent -= new OnInputClickDelegate(OnPageButtonCombatClick);
                _builderSkillTreeScreenView.PageSelectControlInputs[2].OnInputClickEvent += new OnInputClickDelegate(OnPageButtonCombatClick);

                _builderSkillTreeScreenView.BuySkillControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnBuySkillButtonClick);
                _builderSkillTreeScreenView.BuySkillControlInput.OnInputClickEvent += new OnInputClickDelegate(OnBuySkillButtonClick);

                // Keeps the page notification markers in step with CallToActionManager while the
                // controls are active.
                CallToActionManager.Instance.OnSkillTreeNotificationStateChanged -= OnSkillTreeNotificationStateChangedHandler;
                CallToActionManager.Instance.OnSkillTreeNotificationStateChanged += OnSkillTreeNotificationStateChangedHandler;
            }
			else
			{
				// Removing a handler that was never attached has no effect, so disabling before
				// any enable is harmless.
				_builderSkillTreeScreenView.CloseButtonControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnCloseButtonClick);

                _builderSkillTreeScreenView.PageSelectControlInputs[0].OnInputClickEvent -= new OnInputClickDelegate(OnPageButtonExperienceClick);
                _builderSkillTreeScreenView.PageSelectControlInputs[1].OnInputClickEvent -= new OnInputClickDelegate(OnPageButtonResourcesClick);
                _builderSkillTreeScreenView.PageSelectControlInputs[2].OnInputClickEvent -= new OnInputClickDelegate(OnPageButtonCombatClick);
                _builderSkillTreeScreenView.BuySkillControlInput.OnInputClickEvent -= new OnInputClickDelegate(OnBuySkillButtonClick);

                CallToActionManager.Instance.OnSkillTreeNotificationStateChanged -= OnSkillTreeNotificationStateChangedHandler;
            }
		}
		#endregion Unity Methods

		public void CloseSkillTree()
		{
            // ForceBuy keeps the screen open, and the visibility check stops a second close
            // request while it is already hidden.
            if (!ForceBuy && ScreenManager.Instance.IsScreenVisible<BuilderSkillTreeScreenController>())
            {
                TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose, false);
                // After a recent prestige, the builder HUD's open menu is closed as well as this
                // screen.
                if (PrestigeManager.Instance.RecentPrestigeDone)
                {
                    BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu(true, false);
                }
                CocScreenManager.Instance.CloseScreen(56);
            }
		}

		/// <summary>
		/// Goes through the same path as a tap on the node: it refreshes the view and raises
		/// OnSkillClicked. The id must be a valid index into the view's node array.
		/// </summary>
		public void HighlightSkill(int id)
		{
            _builderSkillTreeScreenView.OnTreeNodeClick(id);
        }

        public void EnableNotifications(bool enable)
        {
            _builderSkillTreeScreenView.EnableNotifications(enable);
        }

        public void NotifySkillClicked()
        {
            // Copying to a local first means the null check and the call use the same invocation
            // list, even if a subscriber detaches in between.
            SkillClickedEventHandler skillClickedHandler = OnSkillClicked;

            if (skillClickedHandler != null)
            {
                skillClickedHandler(this, EventArgs.Empty);
            }
        }
        #region Protected Methods

        /// <summary>
        /// Unlike the close button, the back button ignores ForceBuy and visibility and also resets
        /// the UI mode.
        /// </summary>
        public override void OnBackButtonClicked()
		{
			CloseMenu();
		}
        
		protected override void PlayInAnimation(bool useRotations, Action onFinishedCallback)
		{
			// The callback is passed through so the base controller learns when the panel
			// finishes; useRotations is not used.
			_builderSkillTreeScreenView.SkillTreePanel.Show(true, true, onFinishedCallback);
		}

		protected override void PlayOutAnimation(Action onFinishedCallback)
		{
			_builderSkillTreeScreenView.SkillTreePanel.Show(false, true, onFinishedCallback);
		}

		#endregion Protected Methods

		#region Private Methods

		private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			CloseSkillTree();
		}

        /// <summary>
        /// The three page handlers share one shape and differ only in the page they select.
        /// </summary>
        private void OnPageButtonExperienceClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (!ForceBuy)
            {
                TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu, false);
                _builderSkillTreeScreenView.ChangeToMetaSkillPage(BuilderSkillTreeScreenView.MetaSkillsPages.PAGE_EXPERIENCE);
            }
        }

        private void OnPageButtonResourcesClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (!ForceBuy)
            {
                TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu, false);
                _builderSkillTreeScreenView.ChangeToMetaSkillPage(BuilderSkillTreeScreenView.MetaSkillsPages.PAGE_RESOURCES);
            }
        }

        private void OnPageButtonCombatClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (!ForceBuy)
            {
                TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu, false);
                _builderSkillTreeScreenView.ChangeToMetaSkillPage(BuilderSkillTreeScreenView.MetaSkillsPages.PAGE_COMBAT);
            }
        }

        private void OnBuySkillButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Both the availability check and the purchase must succeed. Either failure plays the
            // disabled sound and leaves the view untouched.
            if(MetaSkillManager.Instance.CanBuyMetaSkill(_builderSkillTreeScreenView.HighlightedSkill))
            {
                if (MetaSkillManager.Instance.TryToBuyMetaSkill(_builderSkillTreeScreenView.HighlightedSkill))
                {
                    TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIBuySkill, false);
                    // The particles spawn at the highlighted node's RectTransform, scaled by the
                    // view's ParticlesScale.
                    FXScreenController.ScreenController.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_01, _builderSkillTreeScreenView.GetRectTransformOfHighlightedSkill(), _builderSkillTreeScreenView.ParticlesScale);
                    // Refreshes nodes, the info panel and the buy button, so the new level, the
                    // next price and the page markers show at once.
                    _builderSkillTreeScreenView.UpdateInfo();
                }
                else
                {
                    TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDisabled, false);
                }
            }
            else
            {
                TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonDisabled, false);
            }
        }

        private void OnSkillTreeNotificationStateChangedHandler(bool notificationEnabled)
        {
            EnableNotifications(notificationEnabled);
        }

        /// <summary>
        /// Pulls the current notification state on demand rather than waiting for a change event.
        /// </summary>
        private void CheckSkillTreeNotification()
        {
            EnableNotifications(CallToActionManager.Instance.IsSkillTreeNotificationActive());
        }

        #endregion Private Methods

        #region Done 17/09/2018

        /// <summary>
        /// Back-button close: plays the close sound, returns the UI to NORMAL mode, then closes
        /// through CocScreenManager with the same argument CloseSkillTree uses.
        /// </summary>
        private void CloseMenu()
		{
			TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose, false);
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
            CocScreenManager.Instance.CloseScreen(56);
		}

        #endregion Done 17/09/2018
    }
}
