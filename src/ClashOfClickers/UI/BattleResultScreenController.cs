/*
 * Runs the battle result screen: on activation it reads whether the battle was won, starts the
 * matching view animation and then resets the battle manager, and the stored result later decides
 * which panels the in and out animations show. The continue button either goes to the builder
 * reward screen when a reward is pending, or plays a cloud transition and, after a short delay,
 * swaps the battle screens for the builder screen. The click handler stays subscribed only while
 * controls are enabled.
 */
using ClashOfClickers.Managers;
using TaldeNor;
using TaldeNor.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Tutorial;
using PluginsTemplate.Managers;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI {
    public class BattleResultScreenController : AnimatedScreenController {

        public override string SceneName { get { return "SCR_BattleResult"; } }

        public override ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.UnloadAlways; } }

        /// <summary>
        /// Looks the screen up through ScreenManager on each access instead of caching it.
        /// </summary>
        public static BattleResultScreenController ScreenController {
            get { return ScreenManager.Instance.GetScreen<BattleResultScreenController>(); }
        }

        private BattleResultScreenView _battleResultScreenView;

        /// <summary>
        /// Set before GameBattleManager.Reset is called, so PlayInAnimation and PlayOutAnimation
        /// don't depend on the manager's state after the reset.
        /// </summary>
        private bool _lastBattleWin;

        public override void OnScreenLoaded() {
            base.OnScreenLoaded();
            _battleResultScreenView = _screenView as BattleResultScreenView;
        }

        public override void OnScreenClose() {

        }

        public override void OnScreenDestroy() {
        }

        public override void OnScreenActivate() {
            AnalyticsManager.Instance.SendScreen("ResultScreen");
            Reports.BreadCrumbsReport.Log("ResultScreen");
            _battleResultScreenView.Init();

            // Read here because Reset is called at the end of this method.
            _lastBattleWin = GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Win;
            if (_lastBattleWin) _battleResultScreenView.StartVictoryAnimation();
            else _battleResultScreenView.StartDefeatAnimation();
            _battleResultScreenView.UpdateHeroesInfo();
            AudioManager.Instance.StartFade(Sounds.AudioBattleMusic, 0.0f);
            // Called last so the win flag and the view calls above still see the finished battle's
            // data.
            GameBattleManager.Instance.Reset();
        }

        public override void OnScreenDeactivate() {

        }

        public override void OnControlsActivate(bool isEnable) {
            base.OnControlsActivate(isEnable);

            if (isEnable) {
                // Removing before adding means repeated enables leave exactly one subscription.
                _battleResultScreenView.ContinueButton.OnInputClickEvent -= OnContinueButtonClick;
                _battleResultScreenView.ContinueButton.OnInputClickEvent += OnContinueButtonClick;
            }
            else {
                _battleResultScreenView.ContinueButton.OnInputClickEvent -= OnContinueButtonClick;
            }
        }

        protected override void PlayInAnimation(bool useRotations, System.Action onFinishedCallback) {
            _battleResultScreenView.ShowPanels(_lastBattleWin, true, true, onFinishedCallback);
        }

        protected override void PlayOutAnimation(System.Action onFinishedCallback) {
            _battleResultScreenView.ShowPanels(_lastBattleWin, false, true, onFinishedCallback);
        }

        private void OnContinueButtonClick(IControlInput controlInput, PointerEventData eventData) {
            // Disabled at once so a second tap cannot start either flow twice; nothing in this
            // class turns it back on.
            _battleResultScreenView.ContinueButton.Enabled = false;

            if (UserManager.Instance.IsRewardPending) {

                // The reward path closes screen 15 and the HUD, then shows the reward screen with
                // ReplaceAll.
                CocScreenManager.Instance.CloseScreen(15);

                CocScreenManager.Instance.CloseScreen(BattleHUDScreenController.ScreenController);

                CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderRewardScreenController>(
                    new ScreenManager.ShowParameters(
                        62,
                        0, 0,
                        true,
                        ScreenManager.ShowMode.ReplaceAll, 0,
                        null, null));
            }
            else {


                FXScreenController.ScreenController.StartCloudTransition(TextsInGameData.Instance.TRANSITION_TO_BUILDER, () => {
                    

                    // The builder switch waits for the transition's completion callback plus
                    // another 0.2 s.
                    StartCoroutine(SwitchToBuilderDelayed(0.2f));
                });

                // Called right after the transition starts, not from its completion callback.
                GameBattleManager.Instance.StartPostTransition();
            }

        }

        /// <summary>
        /// Closes the battle screen and requests an async load of the builder screen; the load
        /// callback sets the builder mode before showing it with Replace. The FTUE branch passes
        /// the tutorial prefight unlock flag and normal mode always passes true. Screen 15 and the
        /// HUD are closed right after the load is requested, without waiting for it to finish.
        /// </summary>
        IEnumerator SwitchToBuilderDelayed(float seconds) {
            yield return new WaitForSeconds(seconds);

            CocScreenManager.Instance.CloseScreen(BattleScreenController.ScreenController);

            CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderScreenController>(() => {
                if (GameBattleManager.Instance.IsModeFtue())
                    BuilderScreenController.ScreenController.ConfigureBuilder(
                            GameBuilderManager.BuilderMode.Ftue, CocTutorialManager.Instance.UnlockedPrefight);
                else
                    BuilderScreenController.ScreenController.ConfigureBuilder(
                        GameBuilderManager.BuilderMode.Normal, true);

                CocScreenManager.Instance.ShowScreen(BuilderScreenController.ScreenController,
                    new ScreenManager.ShowParameters(
                        0,
                        0, 0,
                        true,
                        ScreenManager.ShowMode.Replace, 0,
                        null, null));
            });

            CocScreenManager.Instance.CloseScreen(15);

            CocScreenManager.Instance.CloseScreen(BattleHUDScreenController.ScreenController);

        }
    }
}
