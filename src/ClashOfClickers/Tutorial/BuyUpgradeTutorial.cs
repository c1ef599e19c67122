/*
 * Teaches buying the first upgrade. It starts when the freemium bar begins its transition in,
 * shows the orbs HUD, starts a mission graphic at "0/1" and allows only the upgrades HUD button.
 * It then points at that button, waits for the upgrade rows to exist, points at the buy button of
 * row 0 and then at the panel's close button, and marks the mission "1/1". Input is locked around
 * animations and after the purchase, so the player can only press what the pointer shows. Every
 * row lookup uses index 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.UI;
using ClashOfClickers.UI;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Tutorial
{
    public class BuyUpgradeTutorial : CocTutorial
    {
        public BuyUpgradeTutorial(CocTutorial.CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
        { 	
        }

		protected override void Configure()
		{
			// Waits for the transition to begin, not for the screen to finish loading, so the HUD
			// changes below happen while the bar animates in.
			this.AddSteps_WaitTransitionBegin<BuilderHUDFreemiumBarScreenController>();

            //Hacemos aparecer el HUD de mejoras
            AddSteps_Custom((obj) =>
            {
                BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsAndBattleStuff(true, false);
                _screenController.InitTutorialMissionGraphic(Singleton<TextsInGameData>.Instance.TUTORIAL_MISSION_ORBUPGRADE, "0/1");                               
                ConfigAllowGenerateOnBuildings(true, false, false, true);
                // The second flag is the only button allowed, the upgrades button that is pointed
                // at next.
                ConfigAllowHudMenuButtons(false, true, false, false, false);
            });

            AddSteps_ShowMission();
                        // The Perfect variant also takes the button's transform, and the matching
                        // PerfectDisable call later receives the same transform.
                        AddSteps_PerfectMaskAndPointControlInput(GetHUDMenuUpgradesButton, _tutorialData.GetPointer(0), GetHUDMenuUpgradesButtonTransform);

            AddSteps_AnalyticsEvents("13", "TM");

            //Pulsamos el botón
            AddSteps_WaitInput(GetHUDMenuUpgradesButton);               //1
          
			//Esperamos a que levante cinemática		
		    AddSteps_LockInput();
            AddSteps_PerfectDisableMaskAndPointer(GetHUDMenuUpgradesButtonTransform);
            AddSteps_WaitCustomEvent(SubscribeCustomEventUpgradesMenuOpen);               //2				
            AddSteps_ShowMessage(Singleton<TextsInGameData>.Instance.TUTORIAL_CONTEXT_ORBUPGRADE, _tutorialData.GetOffset(0));               //.. esperamos

            AddSteps_Custom((obj) =>
            {
                BuilderPanelUpgradesScreenView screenView = BuilderPanelUpgradesScreenController.ScreenController.View as BuilderPanelUpgradesScreenView;
                // Row 0's info button is disabled so that taps go to buy; it is re-enabled right
                // after the purchase.
                screenView.UpgradeRowsList[0].EnableInfoButton(false);
                Singleton<AnalyticsManager>.Instance.SendEventTutorial("14", "TM_1");
            });

            //Marcamos el botón de pulsar para desbloquear una mejora
            AddSteps_PerfectMaskAndPointControlInput(GetUpgradeBuyButton, _tutorialData.GetPointer(1), GetUpgradeAreaTransform);
            
            //Desbloqueamos el input que habíamos metido antes de la cinemática
            AddSteps_UnlockInput();
            //Pulsamos el botón de mejorar
            AddSteps_WaitInput(GetUpgradeBuyButton);

            //Bloqueamos el input para que no pueda cambiar ninguna otra mejora
            AddSteps_LockInput();
            //Quitamos máscaras
            AddSteps_DisableMaskAndPointer();
            // Both disable calls run because the row area was masked with the Perfect variant,
            // which tracks its transform separately.
            AddSteps_PerfectDisableMaskAndPointer(GetUpgradeAreaTransform);
            AddSteps_HideMessage();

            AddSteps_Custom((obj) =>
            {
                BuilderPanelUpgradesScreenView screenView = BuilderPanelUpgradesScreenController.ScreenController.View as BuilderPanelUpgradesScreenView;
                screenView.UpgradeRowsList[0].EnableInfoButton(true);
            });

            //Enseñamos como funcionan las mejoras			            
            AddSteps_MaskAndPointControlInput(GetUpgradesCloseButton, _tutorialData.GetPointer(2), null, null, false, TutorialScreenView.PointerAnimationType.Tap, true);		//4

            AddSteps_CompleteMission("1/1");
            AddSteps_AnalyticsEvents("15", "TXMejoras");
            //Desbloqueamos el input para que pueda pulsar cualquier botón
            AddSteps_UnlockInput();
            AddSteps_WaitInput(GetUpgradesCloseButton);               //5

            AddSteps_AnalyticsEvents(null, null, "af_Tutorial_step_20");

            //Quitamos máscaras y puntero
            AddSteps_DisableMaskAndPointer();
        }

        //////////////////////////////////////
        //                                  //
        //                                  //
        //              CONTEXTO            //
        //                                  //
        //                                  //
        //////////////////////////////////////
        
        //            1            //
        /////////////////////////////

        private ControlInput GetHUDMenuUpgradesButton()
        {
            BuilderHUDMenuScreenView screenView = BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView;
			return screenView.ButtonUpgradesControlInput;
        }

        private Transform GetHUDMenuUpgradesButtonTransform()
        {
            BuilderHUDMenuScreenView screenView = BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView;
            return screenView.ButtonUpgradesControlInput.transform;
        }

        //               2             //
        /////////////////////////////////

        private ControlInput GetUpgradeBuyButton()
        {
            BuilderPanelUpgradesScreenView screenView = BuilderPanelUpgradesScreenController.ScreenController.View as BuilderPanelUpgradesScreenView;
            // Row 0 is the upgrade the tutorial teaches; all the row getters use the same index.
            return screenView.UpgradeRowsList[0].UpgradeBuyControlInput;
        }
        private Graphic GetUpgradeAreaGraphic()
        {
            BuilderPanelUpgradesScreenView screenView = BuilderPanelUpgradesScreenController.ScreenController.View as BuilderPanelUpgradesScreenView;
            return screenView.UpgradeRowsList[0].UpgradeRowArea;
        }
        private Transform GetUpgradeAreaTransform()
        {
            BuilderPanelUpgradesScreenView screenView = BuilderPanelUpgradesScreenController.ScreenController.View as BuilderPanelUpgradesScreenView;
            return screenView.UpgradeRowsList[0].UpgradeRowArea.transform;
        }

        //            3            //
        /////////////////////////////
        private ControlInput GetUpgradesCloseButton()
        {
            BuilderPanelUpgradesScreenView screenView = BuilderPanelUpgradesScreenController.ScreenController.View as BuilderPanelUpgradesScreenView;
            return screenView.CloseButtonControlInput;
        }

		/// <summary>
		/// Removes first so the handler never stacks. If the rows are already initialized, the wait
		/// finishes at once, because the event won't fire again; otherwise it waits for
		/// OnUpgradeRowsInitialized.
		/// </summary>
		private void SubscribeCustomEventUpgradesMenuOpen(bool subscribe, System.Object customData)
		{
			BuilderPanelUpgradesScreenController.ScreenController.OnUpgradeRowsInitialized -= OnTutorialEventFinished;
			if (subscribe)
			{
                if (BuilderPanelUpgradesScreenController.ScreenController.UpgradeRowsInitialized)
				{
					OnTutorialEventFinished();
				}
				else
				{
                    BuilderPanelUpgradesScreenController.ScreenController.OnUpgradeRowsInitialized += OnTutorialEventFinished;
				}
			}
		}			
    }
}
