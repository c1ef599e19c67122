/*
 * Drives the game's onboarding as a chain of lessons keyed by the player's saved tutorial state.
 * Awake builds two tables: one maps each lesson class to its data asset path, the other maps each
 * state to a builder setup and the action that starts it. Init loads the tutorial and builder
 * screens, then runs the lesson for the current state. Each lesson reports back through
 * OnTutorialFinished, which advances and saves the state and reloads the screens before starting
 * the next lesson. At FREE_TIME the manager instead listens for the builder screen becoming active
 * and starts optional lessons once their conditions are met.
 */
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ClashOfClickers.Tutorial
{
	public class CocTutorialManager : Singleton<CocTutorialManager>
	{
		#region Fields

		/// <summary>
		/// Set only once both screen prefabs have loaded, and passed to every lesson through its
		/// params, so lessons must start after that load completes.
		/// </summary>
		TutorialScreenController _tutorialScreenController;
		Action _onPendingScreensLoadedCallback;
		/// <summary>
		/// Counts outstanding async screen loads; OnScreenNeededLoaded fires the stored callback
		/// when it reaches zero.
		/// </summary>
		int _pendingScreensToLoad;

		/// <summary>
		/// A state with no entry here makes RunTutorial do nothing.
		/// </summary>
		Dictionary<TutorialState, RunTutConfig> _tutStarters;
		Dictionary<Type, string> _tutResourcesPaths;

		/// <summary>
		/// The lesson object now running, or null between lessons; it keeps optional lessons from
		/// overlapping and marks a free lesson as running.
		/// </summary>
		CocTutorial _currentTutorial;

		/// <summary>
		/// Per-state setup that RunTutorial applies before a lesson starts: the builder mode and
		/// prefight flag go to the builder screen, the bar flag goes to AllowFremiumBar, and then
		/// the action runs.
		/// </summary>
		class RunTutConfig
		{
			public RunTutConfig(GameBuilderManager.BuilderMode builderMode, bool showPrefight, bool enableFremiumBar, Action runTutorialAction)
			{
				this.builderMode = builderMode;
				this.showPrefight = showPrefight;
				this.enableFremiumBar = enableFremiumBar;
				this.runTutorialAction = runTutorialAction;
			}

			public GameBuilderManager.BuilderMode builderMode { get; private set; }
			public bool showPrefight { get; private set; }
			public bool enableFremiumBar { get; private set; }
			public Action runTutorialAction { get; private set; }
		}

		#endregion

		#region Properties

		public bool IsRunningAnyTutorial
		{
			get
			{
				return IsRunningForcedTutorial || IsRunningFreeTutorial;
			}
		}

		/// <summary>
		/// Relies on the enum's order: every state declared before FREE_TIME counts as forced,
		/// whether or not a lesson object exists.
		/// </summary>
		public bool IsRunningForcedTutorial
		{
			get
			{
				return UserManager.Instance.CurrentTutorial < TutorialState.FREE_TIME;
			}
		}

		/// <summary>
		/// FREE_TIME alone is not enough; an optional lesson object must also be live.
		/// </summary>
		public bool IsRunningFreeTutorial
		{
			get
			{
				return UserManager.Instance.CurrentTutorial == TutorialState.FREE_TIME && _currentTutorial != null;
			}
		}

		public bool IsTutorialFinished
		{
			get
			{
				return UserManager.Instance.CurrentTutorial == TutorialState.DONE;
			}
		}

		/// <summary>
		/// Unlock checks compare against the ordered enum, so a flag stays on for every later
		/// state; here prefight opens only once the state has moved past WIN_BATTLE_2.
		/// </summary>
		public bool UnlockedPrefight
		{
			get
			{
				return UserManager.Instance.CurrentTutorial > TutorialState.WIN_BATTLE_2;
			}
		}

		public bool UnlockedHeroesInBattle
		{
			get
			{
				return UserManager.Instance.CurrentTutorial >= TutorialState.USE_HERO;
			}
		}

		public bool UnlockedAutomaticReward
		{
			get
			{
				return UserManager.Instance.CurrentTutorial > TutorialState.BATTLE_REWARD_1;
			}
		}

		public bool UnlockedMissions
		{
			get
			{
				return UserManager.Instance.CurrentTutorial >= TutorialState.MISSIONS;
			}
		}

		/// <summary>
		/// Unlike the other unlock checks, this reads the prestige lesson's completion flag rather
		/// than the state order, so it stays false until that optional lesson is marked done.
		/// </summary>
		public bool UnlockedPrestige
		{
			get
			{
				return UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.PRESTIGE_1_BUILDING_POPUP];
			}
		}

		public bool IsRunningTutorialThatNeedsNotificationsOverMask
		{
			get
			{
				return UserManager.Instance.CurrentTutorial == TutorialState.TAP_SWIPE_ORB_1
					|| UserManager.Instance.CurrentTutorial == TutorialState.TAP_SWIPE_ORB_2
					|| UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_1
					|| UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_2
					|| UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_3
					|| UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_4;
			}
		}

		#endregion

		#region Singleton

		protected override void Awake()
		{
			base.Awake();

			// Each lesson class used with RunTutorialForced needs an entry here, or the dictionary
			// lookup there throws KeyNotFoundException.
			_tutResourcesPaths = new Dictionary<Type, string>
			{
                { typeof(TapSwipeOrbsTutorial),     "TutorialsData/TapSwipeOrbsTutorialData" },
                { typeof(RecruitUnitsTutorial),     "TutorialsData/RecruitUnitsTutorialData" },
                { typeof(WinBattleTutorial),        "TutorialsData/WinBattleTutorialData" },
                { typeof(BattleRewardTutorial),     "TutorialsData/BattleRewardTutorialData" },
                { typeof(BuyUpgradeTutorial),       "TutorialsData/BuyUpgradeTutorialData" },
                { typeof(UpgradeShipTutorial),      "TutorialsData/UpgradeShipTutorialData" },
                { typeof(EquipHeroTutorial),        "TutorialsData/EquipHeroTutorialData" },
                { typeof(UseHeroTutorial),          "TutorialsData/UseHeroTutorialData" },
                { typeof(LevelUpTutorial),          "TutorialsData/LevelUpTutorialData" },
                { typeof(RankUpTutorial),           "TutorialsData/RankUpTutorialData" },
                { typeof(MissionTutorial),          "TutorialsData/MissionsTutorialData" },
                { typeof(GachaTutorial),            "TutorialsData/GachaTutorialData" },
                { typeof(FinalTutorial),            "TutorialsData/FinalTutorialData" },
                { typeof(ApplesTutorial),           "TutorialsData/ApplesTutorialData" },
                { typeof(PotionsTutorial),          "TutorialsData/PotionsTutorialData" },
                { typeof(PrestigeTutorial),         "TutorialsData/PrestigeTutorialData" },
            };

			// Forced steps use the Ftue builder and show the prefight from BATTLE_REWARD_2 on;
			// FREE_TIME and DONE switch the builder to Normal mode.
			_tutStarters = new Dictionary<TutorialState, RunTutConfig>
			{
				{ TutorialState.TAP_SWIPE_ORB_1,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<TapSwipeOrbsTutorial>) },

				{ TutorialState.RECRUIT_UNITS_1,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<RecruitUnitsTutorial>) },

				{ TutorialState.WIN_BATTLE_1,       new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<WinBattleTutorial>) },

				{ TutorialState.BATTLE_REWARD_1,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<BattleRewardTutorial>) },

				{ TutorialState.TAP_SWIPE_ORB_2,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<TapSwipeOrbsTutorial>) },

				{ TutorialState.BUY_UPGRADE,        new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<BuyUpgradeTutorial>) },

				{ TutorialState.UPGRADE_SHIP,       new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<UpgradeShipTutorial>) },

				{ TutorialState.RECRUIT_UNITS_2,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<RecruitUnitsTutorial>) },

				{ TutorialState.WIN_BATTLE_2,       new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, false, false, RunTutorialForced<WinBattleTutorial>) },

				{ TutorialState.BATTLE_REWARD_2,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<BattleRewardTutorial>) },

				{ TutorialState.EQUIP_HERO,         new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<EquipHeroTutorial>) },

				{ TutorialState.RECRUIT_UNITS_3,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<RecruitUnitsTutorial>) },

				{ TutorialState.USE_HERO,           new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<UseHeroTutorial>) },

				{ TutorialState.BATTLE_REWARD_3,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<BattleRewardTutorial>) },

				{ TutorialState.LEVELUP_1,          new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<LevelUpTutorial>) },

				{ TutorialState.RECRUIT_UNITS_4,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<RecruitUnitsTutorial>) },

				{ TutorialState.WIN_BATTLE_3,       new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<WinBattleTutorial>) },

				{ TutorialState.BATTLE_REWARD_4,    new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<BattleRewardTutorial>) },

				{ TutorialState.LEVELUP_2,          new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<LevelUpTutorial>) },

				{ TutorialState.RANKUP,             new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<RankUpTutorial>) },

				{ TutorialState.MISSIONS,			new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<MissionTutorial>) },

				{ TutorialState.GACHA,              new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<GachaTutorial>) },

				{ TutorialState.FINAL,				new RunTutConfig(GameBuilderManager.BuilderMode.Ftue, true, false, RunTutorialForced<FinalTutorial>) },


				{ TutorialState.FREE_TIME,   new RunTutConfig(GameBuilderManager.BuilderMode.Normal, true, false, RunTutorialFreeTime) },

				{ TutorialState.DONE,		new RunTutConfig(GameBuilderManager.BuilderMode.Normal, true, true, EndTutorial) },
			};
		}

		#endregion

		#region Public Methods

		public void Init()
		{
			// Screens load first so that the lesson receives a tutorial screen controller.
			LoadNeededScreensAndDo(RunCurrentTutorial);
		}

		#endregion

		#region Private Methods

		void LoadNeededScreensAndDo(Action callback)
		{
			_onPendingScreensLoadedCallback = callback;

			// Example: the counter starts at 2, the first load callback brings it to 1 and the
			// second to 0, and only then is the screen shown and the callback run.
			_pendingScreensToLoad = 2;
			CocScreenManager.Instance.LoadScreenPrefabAsync<TutorialScreenController>(OnScreenNeededLoaded);
			CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderScreenController>(OnScreenNeededLoaded);
		}

		void OnScreenNeededLoaded()
		{
			_pendingScreensToLoad--;
			if(_pendingScreensToLoad == 0)
			{
				_tutorialScreenController = TutorialScreenController.ScreenController;
				// Pushes the tutorial screen with 80 as the first parameter, the same value
				// EndTutorial passes to CloseScreen.
				CocScreenManager.Instance.ShowScreen(_tutorialScreenController, new ScreenManager.ShowParameters(80, 0f, 0f, true, ScreenManager.ShowMode.Push, 0f, null, null));
				_onPendingScreensLoadedCallback();
			}
		}

		void RunCurrentTutorial()
		{
			if (UserManager.Instance.CurrentTutorial != TutorialState.DONE)
			{
				RunTutorial(UserManager.Instance.CurrentTutorial);
			}
			else
			{
				// The last free lesson moved the state on to DONE: the tutorial screen shown again
				// for it closes.
				EndTutorial();
			}
		}

		/// <summary>
		/// Does nothing once the state is DONE; otherwise it advances and saves the state, then
		/// reloads both screens before starting the new state's lesson.
		/// </summary>
		void RunNextTutorial()
		{
			if (UserManager.Instance.CurrentTutorial != TutorialState.DONE)
			{
				UserManager.Instance.GoToNextTutorial();
				UserManager.Instance.SavePlayerData();

				LoadNeededScreensAndDo(RunCurrentTutorial);
			}
		}

		void RunTutorial(TutorialState tutorialState)
		{
			if (tutorialState != TutorialState.DONE && _tutStarters.ContainsKey(tutorialState))
			{
				RunTutConfig tutorialConfig = _tutStarters[tutorialState];

				// The same flag fills all three bar slots.
				GameBuilderManager.Instance.AllowFremiumBar(new bool[] { tutorialConfig.enableFremiumBar, tutorialConfig.enableFremiumBar, tutorialConfig.enableFremiumBar });

				BuilderScreenController builderScreenController = CocScreenManager.Instance.GetScreen<BuilderScreenController>();
				builderScreenController.ConfigureBuilder(tutorialConfig.builderMode, tutorialConfig.showPrefight);

				tutorialConfig.runTutorialAction();
			}
		}

		/// <summary>
		/// Called by the lesson itself through the OnFinished param. It restores saving and the
		/// initial popups, which were switched off while the lesson ran, before moving on; at
		/// FREE_TIME it rechecks the optional lessons instead of advancing.
		/// </summary>
		void OnTutorialFinished(CocTutorial finishedTutorial)
		{
			UserManager.Instance.ActiveSave = true;
			_currentTutorial = null;
			BuilderHUDScreenController.ShouldCheckInitialPopups = true;

			if (UserManager.Instance.CurrentTutorial != TutorialState.FREE_TIME)
			{
				RunNextTutorial();
			}
			else
			{
				RunTutorialFreeTime();
			}
		}

		void RunTutorialForced<T>() where T : CocTutorial
		{
			// Saving and the builder HUD's initial popups stay off until OnTutorialFinished
			// restores them.
			UserManager.Instance.ActiveSave = false;
			BuilderHUDScreenController.ShouldCheckInitialPopups = false;

			Type tutorialType = typeof(T);

			// Resources.Load returns null when no asset exists at the path, and the lesson then
			// receives null data.
			CocTutorialData tutorialData = Resources.Load<CocTutorialData>(_tutResourcesPaths[tutorialType]);

			CocTutorial.CocTutorialParams tutorialParams = new CocTutorial.CocTutorialParams()
			{
				State = UserManager.Instance.CurrentTutorial,
				ScreenController = _tutorialScreenController,
				TutorialData = tutorialData,
				OnFinished = OnTutorialFinished,
			};

			// Each lesson class needs a public constructor taking exactly one CocTutorialParams;
			// otherwise GetConstructor returns null and Invoke throws.
			ConstructorInfo ci = tutorialType.GetConstructor(new Type[] { typeof(CocTutorial.CocTutorialParams) });
			_currentTutorial = ci.Invoke(new object[] { tutorialParams }) as CocTutorial;
			_currentTutorial.Run();
		}

		void RunTutorialFreeTime()
		{
			// Opens the builder fully for free play, except that the first menu slot opens only
			// once the prestige lesson is done.
			GameBuilderManager.Instance.AllowGenerationOnBuildings(new bool[] { true, true, true }, true);
			GameBuilderManager.Instance.AllowBuilderMenu(new bool[] { UnlockedPrestige, true, true, true, true }, true);
			GameBuilderManager.Instance.AllowFremiumBar(new bool[] { true, true, true });

			// Counts the optional lessons not yet marked done. Example: with apples done and
			// potions and prestige not done, the count is 2, so the handler stays attached.
			int freeTutorialsToRun = 0;
			freeTutorialsToRun += UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.APPLES_BUILDING_POPUP] ? 0 : 1;	// apples
			freeTutorialsToRun += UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.BATTERIES_BUILDING_POPUP] ? 0 : 1;	// potions
			freeTutorialsToRun += UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.PRESTIGE_1_BUILDING_POPUP] ? 0 : 1;	// prestige

            if (freeTutorialsToRun > 0)
			{
				// Removing before adding keeps exactly one subscription, since this method runs
				// again after each optional lesson finishes.
				BuilderScreenController.OnBuilderScreenActivate -= CheckIfShouldRunFreeTutorials;
				BuilderScreenController.OnBuilderScreenActivate += CheckIfShouldRunFreeTutorials;
			}
			else
			{
				// All three are done, so the handler is detached and the state advances past
				// FREE_TIME.
				BuilderScreenController.OnBuilderScreenActivate -= CheckIfShouldRunFreeTutorials;
				RunNextTutorial();
			}
		}

		/// <summary>
		/// Starts at most one optional lesson per builder activation, checking apples, then
		/// potions, then prestige; none starts while another lesson object is live.
		/// </summary>
		void CheckIfShouldRunFreeTutorials(object sender, EventArgs e)
		{
			if (_currentTutorial != null)
			{
				return;
			}

			if (CheckIfShouldRunFreeTutorialApples())
			{
				RunTutorialForced<ApplesTutorial>();
			}
			else if (CheckIfShouldRunFreeTutorialPotions())
			{
				RunTutorialForced<PotionsTutorial>();
			}
			else if (CheckIfShouldRunFreeTutorialPrestige())
			{
				RunTutorialForced<PrestigeTutorial>();
			}
		}

		bool CheckIfShouldRunFreeTutorialApples()
		{
			// A player who already used apples is treated as having learned them: the flag is set,
			// so this lesson never runs and the count in RunTutorialFreeTime drops.
			if (UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.APPLES_BUILDING_POPUP] || UserManager.Instance.TotalUsedApples > 0)
			{
				UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.APPLES_BUILDING_POPUP] = true;
				return false;
			}

			// Runs only when the deck holds a dead hero; a negative id counts as none.
			return HeroesManager.Instance.GetDeckDeadHeroId() >= 0;
		}

		bool CheckIfShouldRunFreeTutorialPotions()
		{
			// Using either potion size counts as learned, in the same way as the apples check.
			if (UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.BATTERIES_BUILDING_POPUP] || UserManager.Instance.TotalUsedLifePotionM > 0 || UserManager.Instance.TotalUsedLifePotionS > 0)
			{
				UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.BATTERIES_BUILDING_POPUP] = true;
				return false;
			}

			// Needs a wounded hero in the deck.
			return HeroesManager.Instance.GetDeckWoundedHeroId() >= 0;
		}

		bool CheckIfShouldRunFreeTutorialPrestige()
		{
			// Unlike the other two checks, this one never sets the flag itself.
			if (UserManager.Instance.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.PRESTIGE_1_BUILDING_POPUP])
			{
				return false;
			}

			// Runs once the stage reaches the configured threshold, or when prestige progress is
			// already at Part2.
			return UserManager.Instance.Stage >= TutorialData.Instance.StagePrestigeTutorial || UserManager.Instance.TutorialProgress.Prestige == TutorialProgressClass.PrestigeProgress.Part2;
		}

		void EndTutorial()
		{
			// Reached from RunCurrentTutorial when the reloaded screens find the state at DONE.
			CocScreenManager.Instance.CloseScreen(80);
		}

		#endregion

	}
}
