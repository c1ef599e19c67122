/*
 * Runs the reward step after a battle: on activation it pushes the gacha screen, which hands out
 * pending rewards, and listens for screen transition ends. When the gacha screen finishes coming
 * in, a battle screen that is still loaded is closed. When the gacha screen finishes going out,
 * the listener is removed and, one fixed step later, player data is saved and control returns to
 * the builder, either directly or through a cloud transition that reloads it.
 */
using UnityEngine;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using System.Collections;

namespace ClashOfClickers.UI
{
	public class BuilderRewardScreenController : ScreenController 
	{
		private BuilderRewardScreenView _builderRewardScreenView;

		//Sets
		public override string SceneName { get { return("SCR_BuilderReward"); }}
		public override ScreenManager.PersistenceHint Persistence { get { return(ScreenManager.PersistenceHint.UnloadAlways); }}
		public static BuilderRewardScreenController ScreenController { get { return Singleton<ScreenManager>.Instance.GetScreen<BuilderRewardScreenController>(); }}

		//Properties
		public static bool IsActive {get;set;}

		public override void OnScreenLoaded()
		{	
			base.OnScreenLoaded ();

			// OnScreenActivate calls Init on this field, so the loaded view has to be a
			// BuilderRewardScreenView.
			_builderRewardScreenView = _screenView as BuilderRewardScreenView;
		}

		// Gets called when screen is about to be closed.
		public override void OnScreenClose()
		{

		}

		public override void OnScreenDestroy()
		{
		}

		public override void OnScreenActivate()
		{
			// Static flag readable from other code; OnScreenDeactivate clears it.
			IsActive = true;

            Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendScreen("RewardScreen", true);
            Reports.BreadCrumbsReport.Log("RewardScreen");

			_builderRewardScreenView.Init();
			// Runs after Init so the view is prepared before the gacha screen is pushed over it.
			OpenReward();
        }

		public override void OnScreenDeactivate()
		{
			IsActive = false;

		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);
		}

		//Private functions
		private void OpenReward()
		{
			// Push keeps this screen under the gacha screen; once the gacha prefab has loaded, the
			// callback starts dispensing pending gachas after 0.1 s.
			CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(new ScreenManager.ShowParameters(65, 0f, 0f, true, ScreenManager.ShowMode.Push, 0f, null, null), delegate {
				BuilderGachaScreenController gachaSC = CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>();
				gachaSC.GivePendingGachasDelayed(0.1f);
			}, false, new CocScreenManager.ScreenAssetType[1]);

			// Each activation adds one subscription, and only the gacha screen's transition-out
			// removes it, so until then CloseReward sees every screen's transition.
			Singleton<ScreenManager>.Instance.OnScreenTransitionEnd += CloseReward;
        }

		private void CloseReward(ScreenController screenController, bool isTransitionIn)
		{
			// Transitions of every other screen are ignored.
			if (screenController == BuilderGachaScreenController.ScreenController)
			{
				if (isTransitionIn) {
					CloseBattleDelayed();
				}
				else {
					// Unsubscribing here stops later gacha transitions from running the close
					// sequence again.
					Singleton<ScreenManager>.Instance.OnScreenTransitionEnd -= CloseReward;
					// Invoke finds the method by its string name, so this string must match
					// CloseRewardDelayed; the delay is one fixed timestep.
					this.Invoke("CloseRewardDelayed", Time.fixedDeltaTime);
				}
			}
		}
		private void CloseBattleDelayed()
		{
			//En caso que la batalla no se haya cerrado...
			//...cierro la pantalla de batalla
			if (CocScreenManager.Instance.IsScreenLoaded<BattleScreenController>())
			{
				CocScreenManager.Instance.CloseScreen(BattleScreenController.ScreenController, null, 0f);
			}
		}

		private void CloseRewardDelayed()
		{
			// The save happens before any screen switch.
			Singleton<UserManager>.Instance.SavePlayerData(false);

			//Si previamente estaba abierta, debemos dejar el modo de captura UI_PERSIST, 
			//sino en caso de que el jugador salga de la pantalla, se quedar√° activo.
			CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.NORMAL);

			//Si estoy viendo la pantalla de base no se necesita cambiar de pantalla
			if (CocScreenManager.Instance.IsScreenVisible<BuilderScreenController>())
			{
				// The builder is already showing, so only the manager is notified and this screen
				// fades out over 0.3 s.
				Singleton<GameBuilderManager>.Instance.NotifyCloseReward(this, System.EventArgs.Empty);

				CocScreenManager.Instance.CloseScreen((int) CocScreenManager.ScreenOrder.BUILDER_REWARD, new ScreenTransitionAlpha(), 0.3f);
			}
			else
			{
				// The cloud covers the switch; the builder starts loading 0.2 s after the cloud
				// callback fires.
				FXScreenController.ScreenController.StartCloudTransition (Singleton<TextsInGameData>.Instance.TRANSITION_TO_BUILDER , delegate {
					StartCoroutine (SwitchToBuilderDelayed (0.2f));
				});

				Singleton<GameBattleManager>.Instance.StartPostTransition();
			}      
		}

		private IEnumerator SwitchToBuilderDelayed(float seconds)
		{
            yield return new WaitForSeconds (seconds);

			// Replace swaps the builder in rather than stacking it, and everything in the callback
			// runs only after the prefab has loaded.
			CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderScreenController>(new ScreenManager.ShowParameters(0, 0f, 0f, true, ScreenManager.ShowMode.Replace, 0f, null, null), delegate {

					Singleton<GameBuilderManager>.Instance.NotifyCloseReward(this, System.EventArgs.Empty);

					CocScreenManager.Instance.CloseScreen((int) CocScreenManager.ScreenOrder.BUILDER_REWARD, new ScreenTransitionAlpha(), 0.3f);

					// In FTUE mode the second argument comes from the tutorial's prefight unlock
					// state; in normal mode it is always true.
					if (Singleton<GameBattleManager>.Instance.IsModeFtue())
					{
						BuilderScreenController.ScreenController.ConfigureBuilder(GameBuilderManager.BuilderMode.Ftue, Singleton<CocTutorialManager>.Instance.UnlockedPrefight);
					}
					else
					{
						BuilderScreenController.ScreenController.ConfigureBuilder(GameBuilderManager.BuilderMode.Normal, true);
					}

					//Pequeño arreglo para actualizar el reloj del templo al entrar
					BuilderScreenController.ScreenController.UpdateTemple();
				}, false, null);
		}

	}
}
