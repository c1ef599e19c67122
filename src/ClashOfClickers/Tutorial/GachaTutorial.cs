/*
 * Guides the player through opening the shop, buying the gacha at TutorialData.GachaIndexReplaced,
 * and waiting for its reward animation to start and for the gacha screen to deactivate.
 * gachaRowControl is stored by one custom step and read by later ones, so their order matters. Buy
 * confirmation is turned off for this purchase and turned back on in the final step. The subscribe
 * helpers always remove OnTutorialEventFinished first and add it again only when subscribing.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using ClashOfClickers.Data;

namespace ClashOfClickers.Tutorial
{
	public class GachaTutorial : CocTutorial
	{
		public GachaTutorial(CocTutorialParams cocTutorialParams) : base(cocTutorialParams) {}
		protected override void Configure()
		{			
			//////////////////////////
			///
			/// GACHA

			ShopGachaCellControl gachaRowControl = null;


			AddSteps_Custom(delegate(object a) {
				ConfigAllowHudMenuButtons(false, true, true, true, true);
				ConfigAllowGenerateOnBuildings(true, true, true, true);
				ConfigAllowGenerateOnBuildings(false, false, false, false);
			});
			
			
			/// CONTEXTO
			AddSteps_ShowMessage(
				TextsInGameData.Instance.TUTORIAL_CONTEXT_CHEST,
				_tutorialData.GetOffset(0));
			
			AddSteps_PerfectMaskAndPointControlInput(
				GetOpenShopMenuButton, 
				_tutorialData.GetPointer(0),
				GetOpenShopMenuButtonTransform);
			
			AddSteps_WaitInput(
				GetOpenShopMenuButton,
				"71",
				"TShop");
			
			
			/// ABRIR MENU TIENDA
			AddSteps_WaitScreenLoaded<BuilderShopMainScreenController>();
			
			AddSteps_Custom(delegate(object a) {
				BuilderShopMainScreenController.ScreenController.UseRotationsInPlayInAnimation = false;
			});
			
			AddSteps_PerfectDisableMaskAndPointer(
				GetOpenShopMenuButtonTransform);
			
			
			AddSteps_HideMessage();
			AddSteps_LockInput();
			
			// Input stays locked until the shop reports it is open.
			AddSteps_WaitCustomEvent(SubscribeCustomEventShopMenuOpen);
			
			AddSteps_UnlockInput();
			

			/// OBTENER GACHA MAGICO
			AddSteps_Custom(delegate(object a) {
				BuilderShopMainScreenController.ScreenController.UseRotationsInPlayInAnimation = true;
				int gachaIndexReplaced = TutorialData.Instance.GachaIndexReplaced;

				// The cell index comes from the tutorial data, not from a fixed position.
				Transform gachaCell = (BuilderShopMainScreenController.ScreenController.View as BuilderShopMainScreenView).GetGachaCellTransform(gachaIndexReplaced);
				gachaRowControl = gachaCell.GetComponent<ShopGachaCellControl>();
				gachaRowControl.AskForBuyConfirmation = false;

				// When the price exceeds the hard-resource balance, the full price is passed, not
				// the shortfall: price 100 with a balance of 30 calls ModifyResource3Hard(100).
				if (GachaManager.Instance.GetGachaPrice(gachaIndexReplaced) > UserManager.Instance.Resource3Hard)
					UserManager.Instance.ModifyResource3Hard(
						GachaManager.Instance.GetGachaPrice(gachaIndexReplaced));
			});

			AddSteps_AnalyticsEvents(
				"72",
				"TChest_Magical",
				null);


			/// TOCAR COMPRAR MAGICA
			AddSteps_Custom(delegate(object a) {
				// Scrolling is off while the cell is masked and is turned back on after the cell
				// returns to its origin below.
				BuilderShopMainScreenController.ScreenController.DisableScroll();
			});

			AddSteps_PerfectMaskAndPointControlInput(
				delegate() { return gachaRowControl.BuyOneCocButton;; },
				_tutorialData.GetPointer(1),
				delegate() { return gachaRowControl.transform;; });

			
			AddSteps_WaitInput(
				delegate() { return gachaRowControl.BuyOneCocButton;; });

			 
			AddSteps_Custom(delegate(object a) {
				// Returns the cell transform that was passed to the mask step above.
				_screenController.PerfectReturnObjectToOrigin(gachaRowControl.transform);
				BuilderShopMainScreenController.ScreenController.EnableScroll();
			});


			AddSteps_DisableMaskAndPointer();

			
			AddSteps_Custom(delegate(object a) {
				gachaRowControl.ShowFreeBuyOneGacha = false;
				AnalyticsManager.Instance.SendEventTutorial("73", "ChestRewardStart_5", false);
			});
			
			/// ESPERAR ANIMACION GENERAR UNIDADES
			AddSteps_WaitCustomEvent(SubscribeCustomEventGachaAnimationStarted);
			
			
			/// ESPERAR A QUE TERMINE LA ANIMACIÓN
			AddSteps_WaitCustomEvent(SubscribeCustomEventGachaDeactivate);
			
			
			/// FINALIZAR
			AddSteps_Custom(delegate(object a) {
				AnalyticsManager.Instance.SendEventTutorial("74", "ChestRewardEnd_5", false);
				// UI mode is set back to normal and the open menu is closed before confirmation is
				// restored.
				CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);
				BuilderHUDMenuScreenController.ScreenController.CloseOpenMenu(true, true);
				
				AnalyticsManager.Instance.SendEventTutorial("75", "TXShop", false);


				gachaRowControl.AskForBuyConfirmation = true;
			});
		}



		
		ControlInput GetOpenShopMenuButton() 
		{ 
			return (((BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView).ButtonShopControlInput));	
		}	
		
		Transform GetOpenShopMenuButtonTransform() 
		{ 
			return (((BuilderHUDMenuScreenController.ScreenController.View as BuilderHUDMenuScreenView).ButtonShopControlInput.transform));	
		}


		void SubscribeCustomEventShopMenuOpen(bool subscribe, object customData)
		{
			BuilderShopMainScreenView.OnShopOpen -= OnTutorialEventFinished;

			if (subscribe)
				BuilderShopMainScreenView.OnShopOpen += OnTutorialEventFinished;
		}

		void SubscribeCustomEventGachaAnimationStarted(bool subscribe, object customData)
		{
			// This event is taken from the screen controller instance, while the deactivate event
			// below is a static on the class.
			BuilderGachaScreenController.ScreenController.OnGachaAnimationStarted -= OnTutorialEventFinished;
			
			if (subscribe)
				BuilderGachaScreenController.ScreenController.OnGachaAnimationStarted += OnTutorialEventFinished;
		}
		
		void SubscribeCustomEventGachaDeactivate(bool subscribe, object customData)
		{
			BuilderGachaScreenController.OnGachaScreenDeactivate -= OnTutorialEventFinished;
			
			if (subscribe)
				BuilderGachaScreenController.OnGachaScreenDeactivate += OnTutorialEventFinished;
		}
	}
}
