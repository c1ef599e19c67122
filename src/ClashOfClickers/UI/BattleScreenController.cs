/*
 * Runs the battle screen: when activated it prepares the view and terrain, loads enemy heroes into
 * the deck, creates hero and unit instances, and then shows the battle HUD. The HUD is shown
 * either at once or, when the battle was configured as coming from the builder, only after the
 * cloud exit transition ends. Each frame, Update advances the battle manager in its current state
 * and refreshes the HUD once it exists. Other code calls it for battlefield geometry, random
 * positions, hit tests, camera shake and power-up masks, all read from the view set in
 * OnScreenLoaded.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using System;

using ClashOfClickers.Managers;
using ClashOfClickers.Event;

namespace ClashOfClickers.UI
{
	public class BattleScreenController : ScreenController
	{
		#region members
		BattleScreenView _battleScreenView;
		BattleHUDScreenController _battleHUDScreenController;

		bool 	_transitionFromBuilder = false;

		const float MidPosRange = 0.3f;
		const float BasePosRange = 0.3f;

		/// <summary>
		/// Filled in OnScreenLoaded from four goal points of the view.
		/// </summary>
		Vector2[] _offensiveLimits;
		#endregion
		#region accesors
		public override string SceneName { get { return "SCR_Battle"; } }
		public override ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.UnloadAlways; } }
		public static BattleScreenController ScreenController { get { return ScreenManager.Instance.GetScreen<BattleScreenController>(); } }
		#endregion
		#region methods

		/// <summary>
		/// The view cast happens here, so every method that reads _battleScreenView needs the
		/// screen to be loaded first.
		/// </summary>
		public override void OnScreenLoaded()
		{
			base.OnScreenLoaded();
			_battleScreenView = _screenView as BattleScreenView;
			_offensiveLimits = new Vector2[]{(Vector2)_battleScreenView.GoalEnemyI, (Vector2)_battleScreenView.GoalEnemyD, (Vector2)_battleScreenView.GoalMidD, (Vector2)_battleScreenView.GoalMidI};
		}

		public override void OnScreenClose() { }
		public override void OnScreenDestroy() { }

		/// <summary>
		/// The order of steps matters: the view and the pre-transition state are set up before
		/// anything is spawned, and the HUD field stays null until it is shown.
		/// </summary>
		public override void OnScreenActivate()
		{
			Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendScreen("BattleScreen",true);
			Reports.BreadCrumbsReport.Log("BattleScreen");
			_battleScreenView.Init();
            
			Singleton<GameBattleManager>.Instance.StartPreTransition();

			_battleScreenView.TerrainSetup.Setup();
			// Each enemy hero is stored in the enemy deck at the same index it has in the user
			// manager's list.
			for(int i=0; i<Singleton<UserManager>.Instance.EnemyHeroes.Count;i++){
				Singleton<HeroesManager>.Instance.AddHeroEnemyDeck(i,(int)Singleton<UserManager>.Instance.EnemyHeroes[i].Type);
			}
			// Only the first three deck entries of each side are read, so both decks need at least
			// three heroes.
			int[] HeroesAlly = new int[]{Singleton<HeroesManager>.Instance.DeckPlayerHeroes[0].HeroId, Singleton<HeroesManager>.Instance.DeckPlayerHeroes[1].HeroId, Singleton<HeroesManager>.Instance.DeckPlayerHeroes[2].HeroId};
			int[] HeroesEnemy = new int[]{Singleton<HeroesManager>.Instance.DeckEnemyHeroes[0].HeroId, Singleton<HeroesManager>.Instance.DeckEnemyHeroes[1].HeroId, Singleton<HeroesManager>.Instance.DeckEnemyHeroes[2].HeroId};
			Singleton<PoolManager>.Instance.InstantiateHeroesForFight(HeroesAlly, HeroesEnemy);
			Singleton<PoolManager>.Instance.InstantiateUnitsForFight(
				new int[]{Singleton<UserManager>.Instance.UnitAAmount, Singleton<UserManager>.Instance.UnitBAmount,Singleton<UserManager>.Instance.UnitCAmount},
				new int[]{Singleton<EconomyManager>.Instance.EnemyAAmount, Singleton<EconomyManager>.Instance.EnemyBAmount,Singleton<EconomyManager>.Instance.EnemyCAmount}
			);

			
			#region transition
			// Set through ConfigureBattle, so that call must come before activation to have any
			// effect here.
			if(_transitionFromBuilder)
			{
				FXScreenController.ScreenController.ExitCloudTransition(()=>
				{
					Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendEventClouds(true, FXScreenController.ScreenController.TransitionDuration.ToString());
					// The HUD is loaded asynchronously inside the cloud callback, so it stays null
					// for some frames and Update skips it until then.
					CocScreenManager.Instance.LoadScreenPrefabAsync<BattleHUDScreenController>(()=>
					{
						_battleHUDScreenController = BattleHUDScreenController.ScreenController;
                        			CocScreenManager.Instance.ShowScreen(_battleHUDScreenController, new ScreenManager.ShowParameters(10));
					},true,CocScreenManager.ScreenAssetType.Skills);
					Singleton<GameBattleManager>.Instance.NotifyOnIniCloudsEnded();
				});
			}
			else
			#endregion
			{
				_battleHUDScreenController = BattleHUDScreenController.ScreenController;
				CocScreenManager.Instance.ShowScreen(_battleHUDScreenController, new ScreenManager.ShowParameters(10));
			}
			
			// Runs right away in both branches, without waiting for the clouds to end.
			_battleScreenView.ShipCustomizer.Init();
			
		}
		

		public override void OnScreenDeactivate() { }

		/// <summary>
		/// Removing the handler before adding it keeps it from being registered twice when controls
		/// are enabled more than once.
		/// </summary>
		public override void OnControlsActivate(bool isEnable)
		{
			if (isEnable) 
            {
				Singleton<GameBattleManager>.Instance.OnPowerUpEnd -= OnPowerUpEndHandler;
				Singleton<GameBattleManager>.Instance.OnPowerUpEnd += OnPowerUpEndHandler;
            }
            else 
            {
				Singleton<GameBattleManager>.Instance.OnPowerUpEnd -= OnPowerUpEndHandler;
            }
		}
		#region update
		void Update()
		{
			if (Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.PreTransition)
			{
				Singleton<GameBattleManager>.Instance.UpdatePreTransition(Time.deltaTime);

				// Null while the HUD is still loading after the cloud transition.
				if(_battleHUDScreenController != null)
				{
					_battleHUDScreenController.UpdateStartFight();
				}
				
			}
			else if(Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
			{
				Singleton<GameBattleManager>.Instance.UpdatePlaying(Time.deltaTime);

				if(_battleHUDScreenController != null)
				{
					_battleHUDScreenController.UpdateHUD();
				}
				

			}
			else if(Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.PostTransition)
			{
				Singleton<GameBattleManager>.Instance.UpdatePostTransition(Time.deltaTime);
				
			}
			else if(Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Win || Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Lost)
			{
				if(_battleHUDScreenController != null && BattleResultScreenController.ScreenController != null)
				{
				}
			}
		}
		#endregion
		#region external access
		/// <summary>
		/// Stores the builder-transition flag for the next OnScreenActivate and passes the reward
		/// flag and mode to the battle manager.
		/// </summary>
		public void ConfigureBattle(bool enableTransitionFromBuilder, bool enableReward, GameBattleManager.BattleMode mode)
		{
			InitTransition(enableTransitionFromBuilder);
			Singleton<GameBattleManager>.Instance.EnableReward = enableReward;
			Singleton<GameBattleManager>.Instance.SetMode(mode);
		}

		/// <summary>
		/// Needs the HUD to have been shown, since _battleHUDScreenController is used without a
		/// null check.
		/// </summary>
		public void EndPlaying()
		{
			_battleHUDScreenController.EndGame();
			CocScreenManager.Instance.LoadScreenPrefabAsync<BattleResultScreenController>(() => { CocScreenManager.Instance.ShowScreen(CocScreenManager.Instance.GetScreen<BattleResultScreenController>(), new ScreenManager.ShowParameters(15, 0f, 0f, false));},true,CocScreenManager.ScreenAssetType.Skills);
		}
		

		public Vector3 GetAllyBasePos()
		{
			return _battleScreenView.GoalAllyI + (_battleScreenView.GoalAllyD - _battleScreenView.GoalAllyI) * 0.5f;
		}

		public Vector3 GetAllyBaseRandom()
		{
			float randomPosX = UnityEngine.Random.Range(0, 2) != 0 ? UnityEngine.Random.Range(0.7f,1.0f) : UnityEngine.Random.Range(0.0f,BasePosRange);
			return _battleScreenView.GoalAllyI + (_battleScreenView.GoalAllyD - _battleScreenView.GoalAllyI) * randomPosX;
		}

		/// <summary>
		/// Same end-biased fraction as GetAllyBaseRandom, applied to the segment between the two
		/// ally spawn points.
		/// </summary>
		public Vector3 GetAllyRandomSpawnPoint()
		{
			float randomPosX = UnityEngine.Random.Range(0, 2) != 0 ? UnityEngine.Random.Range(0.7f,1.0f) : UnityEngine.Random.Range(0.0f,BasePosRange);
			return _battleScreenView.SpawnAllyI + (_battleScreenView.SpawnAllyD - _battleScreenView.SpawnAllyI) * randomPosX;
		}

		public Vector3 GetEnemyBasePos()
		{
			return _battleScreenView.GoalEnemyI + (_battleScreenView.GoalEnemyD - _battleScreenView.GoalEnemyI) * 0.5f;
		}

		public Vector3 GetEnemyBaseRandom()
		{			
			float randomPosX = UnityEngine.Random.Range(0, 2) != 0 ? UnityEngine.Random.Range(0.7f,1.0f) : UnityEngine.Random.Range(0.0f,BasePosRange);
			return _battleScreenView.GoalEnemyI + (_battleScreenView.GoalEnemyD - _battleScreenView.GoalEnemyI) * randomPosX;
		}

		public Vector3 GetEnemyRandomSpawnPoint()
		{			
			float randomPosX = UnityEngine.Random.Range(0, 2) != 0 ? UnityEngine.Random.Range(0.7f,1.0f) : UnityEngine.Random.Range(0.0f,BasePosRange);
			return _battleScreenView.SpawnEnemyI + (_battleScreenView.SpawnEnemyD - _battleScreenView.SpawnEnemyI) * randomPosX;
		}

		/// <summary>
		/// Uses MidPosRange for the lower band, so the middle of the segment is skipped as in the
		/// base methods.
		/// </summary>
		public Vector3 GetMidRandomPos()
		{			
			float randomPosX = UnityEngine.Random.Range(0, 2) != 0 ? UnityEngine.Random.Range(0.7f,1.0f) : UnityEngine.Random.Range(0.0f,MidPosRange);
			return _battleScreenView.GoalMidI + (_battleScreenView.GoalMidD - _battleScreenView.GoalMidI) * randomPosX;
		}

		/// <summary>
		/// Reads the spawn objects directly, so heroIndex must be a valid index into the view's
		/// ally spawn array.
		/// </summary>
		public Vector3 GetHeroSpawnPoint(int heroIndex)
		{
			return _battleScreenView.SpawnAlly[heroIndex].transform.position;
		}

		/// <summary>
		/// Converts from screen to world space with the main camera, then tests the world point
		/// against the battle limits polygon.
		/// </summary>
		public bool IsScreenPointInsideBattleField(Vector2 point)
		{
			return IsWorldPointInsideBattleField((Vector2)UnityEngine.Camera.main.ScreenToWorldPoint((Vector3)point));
		}

		public bool IsWorldPointInsideBattleField(Vector2 point)
		{
			return _battleScreenView.BattleLimitsCollider2D.OverlapPoint(point);
		}

		/// <summary>
		/// The argument is converted from screen space. The math reduces to p = world - GoalMidD,
		/// so the result is true only when the point lies above GoalMidD on the y axis. For
		/// example, with GoalMidD.y = 2, a point at world y 3 gives p.y = 1 and returns true.
		/// </summary>
		public bool IsPointInsideOffensive(Vector2 point)
		{
			Vector2 p1, p2 ,p;
			p1 = _battleScreenView.GoalMidI - _battleScreenView.GoalMidD;
			p2 = _battleScreenView.GoalMidI - Camera.main.ScreenToWorldPoint(point);
			p =p1 - p2;
			return (p.y > 0.0f);
		}

		/// <summary>
		/// x is drawn between the two mid goals and y between GoalMidD and GoalEnemyD.
		/// </summary>
		public Vector2 GetRandomPointInsideOffensiveArea()
		{
			Vector3 init = _battleScreenView.GoalMidI;
			return new Vector2(UnityEngine.Random.Range(init.x,_battleScreenView.GoalMidD.x), UnityEngine.Random.Range(_battleScreenView.GoalMidD.y,_battleScreenView.GoalEnemyD.y));
		}

		public void PlayCameraShake(ShakeEffect.Parameters parameters)
		{
			_battleScreenView.PlayCameraShake(parameters);
		}

		public void ShowPowerupModeSprite(bool show, bool animate, bool onlyDefensiveArea = false)
		{
			_battleScreenView.ShowPowerupModeSprite(show, animate, onlyDefensiveArea);
		}
		#endregion
		#endregion

		#region callbacks

		/// <summary>
		/// Only power-ups whose event carries shake parameters make the camera shake.
		/// </summary>
		void OnPowerUpEndHandler(object sender, PowerUpEventArgs e)
		{
			if(e.CameraShakeParameters != null)
			{
				PlayCameraShake(e.CameraShakeParameters);
			}
		}

		#endregion

		#region auxiliary methods
	
		void InitTransition(bool fromBuilder)
		{
			_transitionFromBuilder = fromBuilder;
		}
		#endregion
	}
}
