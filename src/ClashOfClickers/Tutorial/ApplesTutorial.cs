/*
 * Guides the player through reviving a dead deck hero with apples by queuing steps in Configure
 * that run later, in order. The steps wait for the builder HUD, grant the apples, point at the
 * heroes button, wait for the heroes panel and its card cascade, then point in turn at the dead
 * hero's card, the hero info "use apple" button and the revive popup's button. Saving is switched
 * off in the first custom step and switched back on only in the last one. Controls are passed as
 * getter delegates, so each one is looked up only when its step runs and its screen exists.
 */
using UnityEngine;
using TaldeNor.UI;
using ClashOfClickers.UI;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Tutorial
{
    public class ApplesTutorial : CocTutorial
    {
        public ApplesTutorial(CocTutorial.CocTutorialParams cocTutorialParams) : base(cocTutorialParams)
        { 	
        }

        protected override void Configure()
        {
            // The dead hero id is read once, at configure time, so the same hero is granted apples
            // for, pointed at and revived even if the deck changes while the steps run.
            int deadHeroId = Singleton<HeroesManager>.Instance.GetDeckDeadHeroId();  
            // Stays null until the custom step before the card pointer runs. That is why the later
            // steps read it through lambdas instead of taking its value now.
            ControlInput deadHeroControlInput = null;

            //Esperamos a escena de builder HUD inicializada
            this.AddSteps_WaitScreenLoaded<BuilderHUDMenuScreenController>();

            //Inicialización: desactivamos el guardado y damos las manzanas necesarias para revivir al héroe muerto
            AddSteps_Custom((obj) =>
            {
                // The only place that sets ActiveSave back to true is the final custom step, so
                // saving stays off for the whole flow in between.
                Singleton<UserManager>.Instance.ActiveSave = false;
                Singleton<UserManager>.Instance.SavePlayerData(true);
                Singleton<AnalyticsManager>.Instance.SendEventPostTutorial("Apples", true);
                // Grants exactly the number of apples HeroesManager says this hero needs to
                // revive, computed from its ally data and tagged "Tutorial".
                Singleton<UserManager>.Instance.ModifyIdunApples(Singleton<HeroesManager>.Instance.GetApplesCountNecessaryToRevive(Singleton<UserManager>.Instance.GetAllyHeroDataById(deadHeroId)), "Tutorial");
            });
            AddSteps_ShowMessage(Singleton<TextsInGameData>.Instance.TUTORIAL_CONTEXT_APPLE_1, _tutorialData.GetOffset(0));                //1//
            AddSteps_MaskAndPointControlInput(GetHUDMenuHeroesButton, _tutorialData.GetPointer(0));

            //Esperamos a que pulse la opción
            AddSteps_WaitInput(GetHUDMenuHeroesButton);                                                                                  //2//

            //Esperamos a escena de panel de héroes 
            this.AddSteps_WaitScreenLoaded<BuilderPanelHeroesScreenController>();

            AddSteps_Custom((obj) =>
            {
                // The in-play rotation animation is turned off, and cards can't be dragged or
                // removed, so the only useful action left is tapping the card; dragging and
                // removing are re-enabled at the end.
                BuilderPanelHeroesScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
                BuilderPanelHeroesScreenController.ScreenController.EnableCardDragging(false);
                BuilderPanelHeroesScreenController.ScreenController.EnableCardRemoving(false);
            });

            //Quitamos mensaje y máscaras 
            AddSteps_DisableMaskAndPointer();
            AddSteps_HideMessage();

            //Esperamos a cinemática de apertura de hérores completada
            AddSteps_LockInput();
            AddSteps_WaitCustomEvent(SubscribeCustomEventHeroesMenuOpen);                                                              //3//
            AddSteps_UnlockInput();

            // Elegimos la carta a revivir
            AddSteps_Custom((obj) =>
            {
                // The card is looked up only after the cascade has finished, because
                // GetCardControlInput reads the card control from the panel view by hero id.
                deadHeroControlInput = GetCardControlInput(deadHeroId);
            });
            AddSteps_MaskAndPointControlInput(() => { return deadHeroControlInput; }, _tutorialData.GetPointer(1));                    

            AddSteps_WaitInput(() => { return deadHeroControlInput; });                                                                //4//

            //Esperamos a escena de confirmación de carta
            this.AddSteps_WaitScreenLoaded<BuilderHeroInfoScreenController>();
            AddSteps_Custom((obj) =>
            {
                BuilderHeroInfoScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
            });

            //Quitamos máscaras 
            AddSteps_DisableMaskAndPointer();

            //Seleccionamos la opción para revivir
            AddSteps_MaskAndPointControlInput(GetHeroInfoUseAppleButton, _tutorialData.GetPointer(2));
            AddSteps_WaitInput(GetHeroInfoUseAppleButton);                                                                              //5 //
            AddSteps_DisableMaskAndPointer();

            // Confirmamos
            PopupReviveHero popup = null;
            AddSteps_Custom((obj) =>
            {
                // The revive popup is fetched after the use-apple tap, when it has been opened;
                // the following lambdas read this captured variable when their steps run.
                popup = PopupsScreenController.GetPopup(PopupsScreenController.ReviveHeroPopup) as PopupReviveHero;
            });
            // Besides the button and pointer, two extra getters take the popup's revive and hero
            // focus targets.
            AddSteps_MaskAndPointControlInput(() => { return popup.UseAppleButton; }, _tutorialData.GetPointer(3), () => { return popup.FocusOnRevive; }, () => { return popup.FocusOnHero; });                        
            AddSteps_WaitInput(() => { return popup.UseAppleButton; });                                                                 //6 //

            //Desmarcamos la puntera
            AddSteps_DisableMaskAndPointer();

            //Ponemos el player a salvo
            AddSteps_Custom((obj) =>
            {
                Singleton<UserManager>.Instance.ActiveSave = true;

                //Pasos del Tutorial Completados
                Singleton<UserManager>.Instance.TutorialProgress.CompletedFreeTutorials[0] = true;
                Singleton<AnalyticsManager>.Instance.SendEventPostTutorial("Apples", false);
                BuilderPanelHeroesScreenController.ScreenController.EnableCardDragging(true);
                BuilderPanelHeroesScreenController.ScreenController.EnableCardRemoving(true);
            });
        }

        /////////////////////////////////
		//							  //
		//				HUD			  //
		//							  //
		/////////////////////////////////

        public ControlInput GetHUDMenuHeroesButton()
        {
            BuilderHUDMenuScreenView screenView = BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView;
            return screenView.ButtonHeroesControlInput;
        }

        public ControlInput GetHeroInfoUseAppleButton()
        {
            BuilderHeroInfoScreenView screenView = BuilderHeroInfoScreenController.ScreenController.View as BuilderHeroInfoScreenView;
            return screenView.UseAppleButtonControlInput;            
        }

        public ControlInput GetCardControlInput(int deadHeroId)
        {
            BuilderPanelHeroesScreenView screenView = BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView;
            return screenView.GetHeroCardControlById(deadHeroId).CardControlInput;
        }

        private void SubscribeCustomEventHeroesMenuOpen(bool subscribe, System.Object customData)
        {
			// Always removes the handler first, so repeated subscribe calls never register it
			// twice; with subscribe false this is all the method does.
			BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished -= OnHeroesOpenEventHandler;
			if (subscribe)
			{
				// If the panel's cards are already initialized, the cascade event has already
				// fired and won't come again, so the handler is called at once; otherwise it waits
				// for the event.
				if (BuilderPanelHeroesScreenController.ScreenController != null && (BuilderPanelHeroesScreenController.ScreenController.View as BuilderPanelHeroesScreenView).CardsInitialized)
				{
					OnHeroesOpenEventHandler();
				}
				else
				{
                    BuilderPanelHeroesScreenView.OnHeroesCascadeInitFinished += OnHeroesOpenEventHandler;
				}
			}
        }
        private void OnHeroesOpenEventHandler()
        {
            // Advances the tutorial manager's timeline by one step, which ends the wait queued by
            // AddSteps_WaitCustomEvent.
            Singleton<TutorialManager>.Instance.NextStep(_timeline);
        }
        
	}
}
