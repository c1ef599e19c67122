/*
 * Runs one battle as a singleton by holding the state, the countdown timer and the per-side spawn
 * managers, and by re-raising battle events to subscribers. The expected order of calls is Init
 * once to fetch the sibling components, then StartPreTransition, then StartPlaying, then
 * UpdatePlaying each frame until EndGame, and Reset to empty the pools afterwards. UpdatePlaying
 * advances spawning and the timer and ends the game when time runs out or no units remain. EndGame
 * starts a coroutine that records win or loss, sends analytics and rewards, and after one frame
 * raises the end result and hands control back to the screen controller. Arena geometry from
 * StartPlaying backs the IsAllyArea and IsEnemyArea side checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Event;
using ClashOfClickers.Pooling;
using static ClashOfClickers.UI.BattleScreenController;
using TaldeNor.DesignPatterns;
using UnityEngine;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Managers {
	/// <summary>
	/// Battle state, timer, arena geometry and spawn managers are held here and read by fighters
	/// and UI through the singleton instance.
	/// </summary>
	public class GameBattleManager : Singleton<GameBattleManager> {
		#region Enums
		/// <summary>
		/// Playing and Paused are set by StartPlaying, Pause and UnPause; Win and Lost are set only
		/// inside the end-game coroutine, and Stopped by Init, Reset and StopGame.
		/// </summary>
		public enum GameBattleState {
			PreTransition,
			PostTransition,
			Playing,
			Stopped,
			Win,
			Lost,
			Paused
		}

		/// <summary>
		/// The default value is Normal, so a battle is Normal until SetMode is called; Ftue makes
		/// EndGame treat every ending as a win.
		/// </summary>
		public enum BattleMode {
			Normal,
			Ftue,
		}
		#endregion

		#region Attributes
		#region GameBattle

		/// <summary>
		/// Starts as Stopped and stays so until StartPreTransition or StartPlaying changes it.
		/// </summary>
		private GameBattleState _gameBattleState = GameBattleState.Stopped;
		public GameBattleState State { get { return _gameBattleState; } }

		#region Arena Area - Constants
		/// <summary>
		/// Both base positions stay at zero until StartPlaying reads them from the screen
		/// controller, so the side checks before that see a zero direction.
		/// </summary>
		private Vector3 _allyBasePos = Vector3.zero;
		public Vector3 AllyBasePos { get { return _allyBasePos; } }
		private Vector3 _enemyBasePos = Vector3.zero;
		public Vector3 EnemyBasePos { get { return _enemyBasePos; } }
		/// <summary>
		/// Midpoint of the two bases, set in StartPlaying; the overlap region is centred on it.
		/// </summary>
		private Vector3 _halfBasePos = Vector3.zero;
		/// <summary>
		/// Unit vector from ally base to enemy base; every side test is a dot product along this
		/// axis.
		/// </summary>
		private Vector3 _dirBasePos = Vector3.zero;

		// Region area between allies and enemies to know who can attack to whom
		private float _overlapRegionOffset = 3.0f;
		/// <summary>
		/// The ally boundary lies half the offset past the midpoint toward the enemy, and the enemy
		/// boundary half the offset back toward the ally, leaving a band as wide as the offset
		/// where both sides count.
		/// </summary>
		private Vector3 _overlapRegionPosAlly = Vector3.zero;
		private Vector3 _overlapRegionPosEnemy = Vector3.zero;

		/// <summary>
		/// These getters forward to the screen controller, so each read may return a different
		/// random point.
		/// </summary>
		public Vector3 GetAllyBaseRandom { get { return ScreenController.GetAllyBaseRandom(); } }
		public Vector3 AllyRandomSpawnPoint { get { return ScreenController.GetAllyRandomSpawnPoint(); } }
		public Vector3 GetEnemyBaseRandom { get { return ScreenController.GetEnemyBaseRandom(); } }
		public Vector3 EnemyRandomSpwanPoint { get { return ScreenController.GetEnemyRandomSpawnPoint(); } }
		public Vector3 GetMidRandomPos { get { return ScreenController.GetMidRandomPos(); } }
		public Vector3 GetRandomPositionInsideOffensiveArea () => ScreenController.GetRandomPointInsideOffensiveArea ();
		#endregion

		#region Battle Data - Variables

		#region Warriors Lists
		/// <summary>
		/// Lists come straight from the spawn managers and are only available after Init has
		/// fetched those components.
		/// </summary>
		public List<Fighter> WarriorAlliesSpawned { get { return _alliesSpawnManager.GetCurrentWarriors (); } }
		public List<Fighter> WarriorEnemiesSpawned { get { return _enemiesSpawnManager.GetCurrentWarriors (); } }
		#endregion
		#region Heroes Lists
		public List<Fighter> HeroAlliesSpawned { get { return _heroAlliesSpawnManager.GetCurrentHeroes (); } }
		public List<Fighter> HeroEnemiesSpawned { get { return _heroEnemiesSpawnManager.GetCurrentHeroes (); } }
		#endregion

		#region Ally units data
		/// <summary>
		/// Counts only units still waiting to spawn; fighters already on the field do not keep this
		/// false, unlike NoUnitsOn, which also checks live spawns and heroes.
		/// </summary>
		public bool AllyOutOfUnits => AlliesRemainingA <= 0 && AlliesRemainingB <= 0 && AlliesRemainingC <= 0;
		public int AlliesTotalSpawnedA { get { return _alliesSpawnManager.TotalSpawnedA; } }
		public int AlliesTotalSpawnedB { get { return _alliesSpawnManager.TotalSpawnedB; } }
		public int AlliesTotalSpawnedC { get { return _alliesSpawnManager.TotalSpawnedC; } }
		public int AlliesRemainingA { get { return _alliesSpawnManager.RemainingWarriorsA; } }
		public int AlliesRemainingB { get { return _alliesSpawnManager.RemainingWarriorsB; } }
		public int AlliesRemainingC { get { return _alliesSpawnManager.RemainingWarriorsC; } }
		#endregion
		#region Enemy units data
		public bool EnemyOutOfUnits => EnemiesRemainingA <= 0 && EnemiesRemainingB <= 0 && EnemiesRemainingC <= 0;
		public int EnemiesTotalSpawnedA { get { return _enemiesSpawnManager.TotalSpawnedA; } }
		public int EnemiesTotalSpawnedB { get { return _enemiesSpawnManager.TotalSpawnedB; } }
		public int EnemiesTotalSpawnedC { get { return _enemiesSpawnManager.TotalSpawnedC; } }
		public int EnemiesRemainingA { get { return _enemiesSpawnManager.RemainingWarriorsA; } }
		public int EnemiesRemainingB { get { return _enemiesSpawnManager.RemainingWarriorsB; } }
		public int EnemiesRemainingC { get { return _enemiesSpawnManager.RemainingWarriorsC; } }
		#endregion

		/// <summary>
		/// Seconds left in the battle; set to the global countdown by StartPreTransition and
		/// StartPlaying and never drops below zero.
		/// </summary>
		private float _timer = 0;
		public float TimeRemaining { get { return _timer; } }
		/// <summary>
		/// Elapsed battle time, e.g. a countdown of 90 with 30 left gives 60; it is sent to
		/// analytics at the end of the battle.
		/// </summary>
		public float TimeWasted { get { return EconomyManager.GlobalParameters.BattleCountDown - _timer; } }

		/// <summary>
		/// Written only by the end-game coroutine and cleared again by StartPlaying.
		/// </summary>
		private bool _lastGameWon = false;
		public bool LastGameWon { get { return _lastGameWon; } }
		/// <summary>
		/// Passed to the reward calculation on a win; it is set from outside, not within this
		/// class.
		/// </summary>
		private bool _enableReward = false;
		public bool EnableReward { get { return _enableReward; } set { _enableReward = value; } }

		#endregion

		#region Events Battle
		/// <summary>
		/// Each event wraps a private delegate with explicit add and remove accessors, and the
		/// attribute hides the backing field from debugger views; the matching Notify method
		/// null-checks the delegate before invoking it.
		/// </summary>
		public delegate void BattleBeginEventHandler (GameBattleManager sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private BattleBeginEventHandler _OnBattleBegin;
		public event BattleBeginEventHandler OnBattleBegin {
			add {
				_OnBattleBegin += value;
			}
			remove {
				_OnBattleBegin -= value;
			}
		}

		public delegate void BeginAttackEventHandler (Fighter sender, AttackEventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private BeginAttackEventHandler _OnBeginAttack;
		public event BeginAttackEventHandler OnBeginAttack {
			add {
				_OnBeginAttack += value;
			}
			remove {
				_OnBeginAttack -= value;
			}
		}
		public delegate void EndAttackEventHandler (Fighter sender, AttackEventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private EndAttackEventHandler _OnEndAttack;
		public event EndAttackEventHandler OnEndAttack {
			add {
				_OnEndAttack += value;
			}
			remove {
				_OnEndAttack -= value;
			}
		}
		public delegate void DeadAllyEventHandler (Fighter sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private DeadAllyEventHandler _OnDeadAlly;
		public event DeadAllyEventHandler OnDeadAlly {
			add {
				_OnDeadAlly += value;
			}
			remove {
				_OnDeadAlly -= value;
			}
		}
		public delegate void DeadEnemyEventHandler (Fighter sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private DeadEnemyEventHandler _OnDeadEnemy;
		public event DeadEnemyEventHandler OnDeadEnemy {
			add {
				_OnDeadEnemy += value;
			}
			remove {
				_OnDeadEnemy -= value;
			}
		}
		public delegate void ReachedOffensiveAreaEventHandler (Fighter sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private ReachedOffensiveAreaEventHandler _ReachedOffensiveArea;
		public event ReachedOffensiveAreaEventHandler ReachedOffensiveArea {
			add {
				_ReachedOffensiveArea += value;
			}
			remove {
				_ReachedOffensiveArea -= value;
			}
		}

		/// <summary>
		/// Raised with the deck slot index, not the hero type, when the enemy AI picks a hero (see
		/// InitEnemyHeroes).
		/// </summary>
		public delegate void SpawnHeroAllyEventHandler (GameBattleManager sender, SpawnHeroEventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private SpawnHeroAllyEventHandler _SpawnHeroAlly;
		public event SpawnHeroAllyEventHandler SpawnHeroAlly {
			add {
				_SpawnHeroAlly += value;
			}
			remove {
				_SpawnHeroAlly -= value;
			}
		}

		public delegate void SpawnHeroEnemyEventHandler (GameBattleManager sender, SpawnHeroEventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private SpawnHeroEnemyEventHandler _SpawnHeroEnemy;
		public event SpawnHeroEnemyEventHandler SpawnHeroEnemy {
			add {
				_SpawnHeroEnemy += value;
			}
			remove {
				_SpawnHeroEnemy -= value;
			}
		}
		public delegate void BattleEndResultEventHandler (GameBattleManager sender, BattleEndResultEventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private BattleEndResultEventHandler _OnBattleEndResult;
		public event BattleEndResultEventHandler OnBattleEndResult {
			add {
				_OnBattleEndResult += value;
			}
			remove {
				_OnBattleEndResult -= value;
			}
		}

		public delegate void IniCloudsEndedEventHandler (object sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private IniCloudsEndedEventHandler _OnIniCloudsEnded;
		public event IniCloudsEndedEventHandler OnIniCloudsEnded {
			add {
				_OnIniCloudsEnded += value;
			}
			remove {
				_OnIniCloudsEnded -= value;
			}
		}

		public delegate void PowerUpEndEventHandler (object sender, PowerUpEventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private PowerUpEndEventHandler _OnPowerUpEnd;
		public event PowerUpEndEventHandler OnPowerUpEnd {
			add {
				_OnPowerUpEnd += value;
			}
			remove {
				_OnPowerUpEnd -= value;
			}
		}

		public delegate void HeroEnterHealingPondHandler (Fighter sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private HeroEnterHealingPondHandler _OnHeroEnterHealingPond;
		public event HeroEnterHealingPondHandler OnHeroEnterHealingPond {
			add {
				_OnHeroEnterHealingPond += value;
			}
			remove {
				_OnHeroEnterHealingPond -= value;
			}
		}

		public delegate void HeroExitHealingPondHandler (Fighter sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private HeroExitHealingPondHandler _OnHeroExitHealingPond;
		public event HeroExitHealingPondHandler OnHeroExitHealingPond {
			add {
				_OnHeroExitHealingPond += value;
			}
			remove {
				_OnHeroExitHealingPond -= value;
			}
		}

		public delegate void PowerUpTapAreaEventHandler (object sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private PowerUpTapAreaEventHandler _OnPowerUpTapArea;
		public event PowerUpTapAreaEventHandler OnPowerUpTapArea {
			add {
				_OnPowerUpTapArea += value;
			}
			remove {
				_OnPowerUpTapArea -= value;
			}
		}
		#region Pause
		public delegate void PauseEventHandler (object sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private PauseEventHandler _OnPause;
		public event PauseEventHandler OnPause {
			add {
				_OnPause += value;
			}
			remove {
				_OnPause -= value;
			}
		}

		public delegate void UnpauseEventHandler (object sender, EventArgs e);
		[System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
		private UnpauseEventHandler _OnUnpause;
		public event UnpauseEventHandler OnUnpause {
			add {
				_OnUnpause += value;
			}
			remove {
				_OnUnpause -= value;
			}
		}
		#endregion
		#endregion
		#endregion

		#region Managers
		#region Spawns

		/// <summary>
		/// Sibling components fetched by Init with GetComponent; every method that uses them needs
		/// Init to have run first.
		/// </summary>
		private AlliesSpawnManager _alliesSpawnManager;
		private EnemiesSpawnManager _enemiesSpawnManager;
		private HeroAlliesSpawnManager _heroAlliesSpawnManager;
		private HeroEnemiesSpawnManager _heroEnemiesSpawnManager;

		private NotificationSpawnManager _notificationSpawnManager;
		private FXBattleSpawnManager _fxBattleSpawnManager;
		private FXPowerUpsSpawnManager _fxPowerUpsSpawnManager;

		/// <summary>
		/// Enemy hero AI, created in Init, configured in StartPreTransition and ticked from
		/// UpdatePlaying.
		/// </summary>
		private IAUseInBattle _iaUseHeroes;

		public NotificationSpawnManager NotificationSpawnManager { get { return _notificationSpawnManager; } }

		public AlliesSpawnManager AlliesSpawnManager { get { return _alliesSpawnManager; } }
		public EnemiesSpawnManager EnemiesSpawnManager { get { return _enemiesSpawnManager; } }
		public FXBattleSpawnManager FXBattleSpawnManager { get { return _fxBattleSpawnManager; } }
		public HeroAlliesSpawnManager HeroAlliesSpawnManager { get { return _heroAlliesSpawnManager; } }
		public HeroEnemiesSpawnManager HeroEnemiesSpawnManager { get { return _heroEnemiesSpawnManager; } }

		#endregion

		#endregion

		#region Logic
		/// <summary>
		/// Left at its default of Normal unless SetMode is called.
		/// </summary>
		private BattleMode _battleMode;

		/// <summary>
		/// Stored and exposed only; nothing in this class reads it to block input.
		/// </summary>
		private bool _blockInteraction = false;

		#endregion

		#region Analytics
		public bool BlockInteraction { get { return _blockInteraction; } set { _blockInteraction = value; } }
		bool _showAttackTextAnimation = true;
		public bool ShowAttackTextAnimation { get { return _showAttackTextAnimation; } set { _showAttackTextAnimation = value; } }
		bool _showHudAnimation = true;
		public bool ShowHudAnimation { get { return _showHudAnimation; } set { _showHudAnimation = value; } }
		#endregion
		#endregion

		#region Methods
		/// <summary>
		/// Hides the base Start with an empty body, so setup happens only through the explicit Init
		/// call.
		/// </summary>
		new void Start () {
		}
		#region Updates Execution
		/// <summary>
		/// Per-frame battle step; the elapsed time comes from Time.deltaTime rather than from the
		/// incSeconds argument.
		/// </summary>
		public void UpdatePlaying (float incSeconds) {
			// NoUnits is true only when both sides are empty, so a battle with one side wiped out
			// keeps running until the timer reaches zero.
			if (_timer <= 0.0f || NoUnits ()) {
				EndGame (false);
			}
			else {
                // The cast truncates before the multiply, e.g. a modifier of 0.5 gives (int)1.5 =
                // 1, so the per-group count stays unchanged; a modifier of 1.0 gives 2 and doubles
                // it.
                _alliesSpawnManager.UpdateSpawning (spawnsPerGroup: (int)(1f + Singleton<BehaviourModifiersManager>.Instance.SpawnTroopsRatioPlayerModifierValue) * Singleton<BattleData>.Instance.AllyUnitsSpawnedPerGroup);
                _enemiesSpawnManager.UpdateSpawning (spawnsPerGroup: (int)(1f + Singleton<BehaviourModifiersManager>.Instance.SpawnTroopsRatioEnemyModifierValue) * Singleton<BattleData>.Instance.EnemyUnitsSpawnedPerGroup);
				// The timer and the base warning only advance while enemies are on the field, so
				// the countdown halts whenever the field has no live enemies or enemy heroes, even
				// if more are due to spawn.
				if ( !IsBattlefieldCleanOfEnemies() ) {
					_timer -= Time.deltaTime;
					// Clamped so TimeRemaining never goes negative; the next frame then sees zero
					// and ends the game.
					if ( _timer <= 0 ) {
						_timer = 0;
					}

					CheckForEnemyNextToBase ();
				}

				#region Special

				// The enemy hero AI ticks every playing frame, whether or not enemies are on the
				// field.
				_iaUseHeroes.UpdateIA ();

				#endregion
			}
		}

		/// <summary>
		/// Must follow StartPreTransition, which set up the unit spawners and the enemy hero AI;
		/// this method adds the arena geometry, the notification and FX spawners, and restarts the
		/// timer.
		/// </summary>
		public void StartPlaying () {
			_gameBattleState = GameBattleState.Playing;

			_allyBasePos = ScreenController.GetAllyBasePos ();
			_enemyBasePos = ScreenController.GetEnemyBasePos ();
			// Example: ally base (0,0,0) and enemy base (10,0,0) give midpoint (5,0,0) and
			// direction (1,0,0).
			_halfBasePos = 0.5f * (_allyBasePos + _enemyBasePos);
			_dirBasePos = (_enemyBasePos - AllyBasePos).normalized;

			// With the 3.0 offset in that example the ally boundary is at x = 6.5 and the enemy
			// boundary at x = 3.5.
			_overlapRegionPosAlly = _halfBasePos + _overlapRegionOffset / 2.0f * _dirBasePos;
			_overlapRegionPosEnemy = _halfBasePos - _overlapRegionOffset / 2.0f * _dirBasePos;

			_notificationSpawnManager.Init ();
			_fxBattleSpawnManager.Init ();
			_fxBattleSpawnManager.AddListeners ();
			_fxPowerUpsSpawnManager.Init ();
			_fxPowerUpsSpawnManager.AddListeners ();
			_timer = EconomyManager.GlobalParameters.BattleCountDown;
			_lastGameWon = false;
			AnalyticsManager.RestartFPSCalculation ();
			// Raised last, so listeners see the Playing state, the geometry and the full timer
			// already set.
			NotifyOnBattleBegin ();
		}

		public void UpdatePreTransition (float incSeconds) {
		}
		public void UpdatePostTransition (float incSeconds) {
		}
		/// <summary>
		/// Sets up the four unit spawners and their listeners before the battle starts; the
		/// matching RemoveListeners calls are in the end-game coroutine.
		/// </summary>
		public void StartPreTransition () {
			_gameBattleState = GameBattleState.PreTransition;
			_timer = EconomyManager.GlobalParameters.BattleCountDown;
			_alliesSpawnManager.Init ();
			_alliesSpawnManager.AddListeners ();
			_enemiesSpawnManager.Init ();
			_enemiesSpawnManager.AddListeners ();
			_heroAlliesSpawnManager.Init ();
			_heroAlliesSpawnManager.AddListeners ();
			_heroEnemiesSpawnManager.Init ();
			_heroEnemiesSpawnManager.AddListeners ();
			
			// Needs _iaUseHeroes, which Init creates.
			InitEnemyHeroes();
		}
		public void StartPostTransition () {
			_gameBattleState = GameBattleState.PostTransition;
			GameBuilderManager.Instance.StartPostTransition ();
		}
		/// <summary>
		/// Listeners are told before the battle FX pool is emptied.
		/// </summary>
		public void Pause () {
			_gameBattleState = GameBattleState.Paused;
			NotifyOnPause ();
			_fxBattleSpawnManager.ReleaseAll ();
		}
		/// <summary>
		/// Restores Playing without reinitialising anything, so it resumes with the timer and
		/// spawns as they were.
		/// </summary>
		public void UnPause () {
			_gameBattleState = GameBattleState.Playing;
			NotifyOnUnpause ();
		}
		/// <summary>
		/// In Ftue mode any ending counts as a win.
		/// </summary>
		public void EndGame (bool success) {
			if (IsModeFtue()) {
				success = true;
			}
			// The coroutine runs at once up to its first yield, so the win or loss bookkeeping and
			// the rewards are done before the battle count is incremented and saved below.
			StartCoroutine (EndGameCoroutine (success));
			UserManager.Instance.TotalBattles += 1;
			UserManager.Instance.SavePlayerData (false);
		}
		#endregion


		#region Init and Reset
		/// <summary>
		/// Must run before any other method here, since all spawn manager references and the hero
		/// AI are created here.
		/// </summary>
		public void Init () {
			_alliesSpawnManager = GetComponent<AlliesSpawnManager> ();
			_enemiesSpawnManager = GetComponent<EnemiesSpawnManager> ();
			_heroAlliesSpawnManager = GetComponent<HeroAlliesSpawnManager> ();
			_heroEnemiesSpawnManager = GetComponent<HeroEnemiesSpawnManager> ();
			_notificationSpawnManager = GetComponent<NotificationSpawnManager> ();
			_fxBattleSpawnManager = GetComponent<FXBattleSpawnManager> ();
			_fxPowerUpsSpawnManager = GetComponent<FXPowerUpsSpawnManager> ();

			_iaUseHeroes = new IAUseInBattle ();
			_gameBattleState = GameBattleState.Stopped;

			// Turns off automatic syncing of transform changes into 2D physics, so moved
			// transforms reach the physics world only when the simulation syncs them.
			Physics2D.autoSyncTransforms = false;
		}

		/// <summary>
		/// Returns every pooled unit, hero, notification and FX to its pool and clears the pool
		/// manager's hero and unit caches; the spawn managers' listeners are not touched here.
		/// </summary>
		public void Reset () {
			_gameBattleState = GameBattleState.Stopped;

			NotificationSpawnManager.ReleaseAll ();

			_alliesSpawnManager.ReleaseAll ();
			_enemiesSpawnManager.ReleaseAll ();
			_heroAlliesSpawnManager.ReleaseAll ();
			_heroEnemiesSpawnManager.ReleaseAll ();
			_fxBattleSpawnManager.ReleaseAll ();
			_fxPowerUpsSpawnManager.ReleaseAll ();

			PondMaskController.Instance.Reset ();
			UserManager.Instance.ResetUnits ();

			PoolManager.Instance.RemoveAllHeroes ();
			PoolManager.Instance.RemoveAllUnits ();
		}
		#endregion
		#region Boundaries
		/// <summary>
		/// True when pos lies on the ally side of the ally boundary; with the example geometry any
		/// x &lt;= 6.5 qualifies. The z is flattened so depth never affects the result.
		/// </summary>
		public bool IsAllyArea (Vector3 pos) {
			pos.z = EnemyBasePos.z;
			return (Vector3.Dot (_dirBasePos, pos - _overlapRegionPosAlly) <= 0.0f);
		}
		/// <summary>
		/// True when pos lies past the enemy boundary toward the enemy base, e.g. x &gt; 3.5;
		/// points with x between 3.5 and 6.5 are in both areas, so either side can attack there.
		/// </summary>
		public bool IsEnemyArea (Vector3 pos) {
			pos.z = EnemyBasePos.z;
			return (Vector3.Dot (_dirBasePos, pos - _overlapRegionPosEnemy) > 0.0f);
		}
		public Vector3 GetHeroSpawnPoint (int heroIndex) {
			return ScreenController.GetHeroSpawnPoint (heroIndex);
		}

		public bool IsWorldPointInsideBattleField (Vector2 point) {
			return ScreenController.IsWorldPointInsideBattleField (point);
		}
		#endregion

        #region Events
        public void NotifyOnBattleBegin () {
			if (_OnBattleBegin != null) {
				_OnBattleBegin (this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// The attacked warrior's id is wrapped in new event args on every call.
		/// </summary>
		public void NotifyBeginAttack (Fighter sender, int warriorAttackedID) { //notify when warrior damage
			if (_OnBeginAttack != null) {
                _OnBeginAttack(sender, new AttackEventArgs(warriorAttackedID));
			}
		}
		public void NotifyEndAttack (Fighter sender, int warriorAttackedID) { //notify when warrior damage
			if (_OnEndAttack != null) {
                _OnEndAttack(sender, new AttackEventArgs(warriorAttackedID));
			}
		}
		public void NotifyDeadAlly (Fighter sender) { //notify when warrior dead
			if (_OnDeadAlly != null) {
                _OnDeadAlly(sender, EventArgs.Empty);
			}
		}
		public void NotifyDeadEnemy (Fighter sender) {
			if (_OnDeadEnemy != null) {
                _OnDeadEnemy(sender, EventArgs.Empty);
			}
		}
		public void NotifyReachedOffensiveArea (Fighter sender) {
			if (_ReachedOffensiveArea != null) {
                _ReachedOffensiveArea(sender, EventArgs.Empty);
			}
		}
		public void NotifySpawnHeroAlly (int heroId) {
			if (_SpawnHeroAlly != null) {
                _SpawnHeroAlly(this, new SpawnHeroEventArgs(heroId));
			}
		}
		public void NotifySpawnHeroEnemy (int heroId) {
			if (_SpawnHeroEnemy != null) {
                _SpawnHeroEnemy(this, new SpawnHeroEventArgs(heroId));
			}
		}
		/// <summary>
		/// allyAliveUnits is passed through unchanged; the coroutine computes it as live allies
		/// plus reserves.
		/// </summary>
		public void NotifyOnBattleEndResult (bool battleWin, int allyAliveUnits) {
			if (_OnBattleEndResult != null) {
                _OnBattleEndResult(this, new BattleEndResultEventArgs(battleWin, allyAliveUnits));
			}
		}
		/// <summary>
		/// The camera shake parameters are optional and may be null.
		/// </summary>
		public void NotifyOnPowerUpEnd (PoolObjType type, ShakeEffect.Parameters cameraShakeParameters = null) {
			if (_OnPowerUpEnd != null) {
                _OnPowerUpEnd(this, new PowerUpEventArgs(type, cameraShakeParameters));
			}
		}
		public void NotifyOnHeroEnterHealingPond (Hero hero) {
			if (_OnHeroEnterHealingPond != null) {
                _OnHeroEnterHealingPond(hero, EventArgs.Empty);
			}
		}
		public void NotifyOnHeroExitHealingPond (Hero hero) {
			if (_OnHeroExitHealingPond != null) {
                _OnHeroExitHealingPond(hero, EventArgs.Empty);
			}
		}
		public void NotifyOnPowerUpTapArea () {
			if (_OnPowerUpTapArea != null) {
                _OnPowerUpTapArea(this, EventArgs.Empty);
			}
		}
		public void NotifyOnPause () {
			if (_OnPause != null) {
                _OnPause(this, EventArgs.Empty);
			}
		}
		public void NotifyOnUnpause () {
			if (_OnUnpause != null) {
                _OnUnpause(this, EventArgs.Empty);
			}
		}

		public void NotifyOnIniCloudsEnded () {
			if (_OnIniCloudsEnded != null) {
                _OnIniCloudsEnded(this, EventArgs.Empty);
			}
		}
		#endregion

		public void SetMode (BattleMode mode) {
			_battleMode = mode;
		}
		public bool IsModeNormal () {
			return _battleMode == BattleMode.Normal;
		}
		public bool IsModeFtue () {
			return _battleMode == BattleMode.Ftue;
		}
		#region Number of units
		/// <summary>
		/// Sums reserves only; fighters already on the field are not counted.
		/// </summary>
		public int GetAlliesRemaining () {
            return AlliesRemainingA + AlliesRemainingB + AlliesRemainingC;
        }
		public int GetEnemiesRemaining () {
            return EnemiesRemainingA + EnemiesRemainingB + EnemiesRemainingC;
        }
        #endregion
        public void StopGame () {
			_gameBattleState = GameBattleState.Stopped;
		}
        #region evaluate if enemy is near
        /// <summary>
        /// Shows the base warning while any enemy is within squared distance 75 of the ally base,
        /// i.e. closer than about 8.66 units, on the plane of the base's z.
        /// </summary>
        private void CheckForEnemyNextToBase () {
			List<Transform> totalEnemies = _enemiesSpawnManager.GetCurrentSpawns ();
			bool isEnemyNextToBase = false;
			// The loop stops at the first close enemy.
			for (int i = 0; i < totalEnemies.Count && !isEnemyNextToBase; ++i) {
				_posAux = totalEnemies[i].position;
				_posAux.z = AllyBasePos.z;
				if ((_posAux - AllyBasePos).sqrMagnitude < 75.0f) { //Evaluate Base Warning
					isEnemyNextToBase = true;
				}
			}
			// Called every time with the result, so the warning hides again once no enemy is
			// close.
			UI.BattleHUDScreenController.ScreenController.ShowWarningScreen (isEnemyNextToBase);
		}
		#endregion
		#endregion

		/// <summary>
		/// Scratch vector written by CheckForEnemyNextToBase; its value carries no meaning between
		/// calls.
		/// </summary>
		private Vector3 _posAux = Vector3.zero;

		#region Public Methods
		#region IA Actions
		public Fighter GetAllySpawned (int ind) {
			return _alliesSpawnManager.GetWarrior (ind);
		}
		public Fighter GetEnemySpawned (int ind) {
			return _enemiesSpawnManager.GetWarrior (ind);
		}
		#endregion
		#endregion

		#region Private Methods
		/// <summary>
		/// Converts the user's enemy hero list into an array of type ids and gives the AI a
		/// callback that turns a chosen type back into a deck slot.
		/// </summary>
		private void InitEnemyHeroes () {
			int[] enemyHeroes = new int[UserManager.Instance.EnemyHeroes.Count];
			for (int i = 0; i < enemyHeroes.Length; ++i) {
				enemyHeroes[i] = (int)UserManager.Instance.EnemyHeroes[i].Type;
			}

			// The lambda captures enemyHeroes, so a slot it marks -1 stays marked for later
			// callbacks; with two heroes of the same type, the first unmarked slot is taken and
			// each slot fires at most once.
			_iaUseHeroes.Init (enemyHeroes, (int chosenId) => {
				bool heroFound = false;
				for (int i = 0; i < enemyHeroes.Length && !heroFound; ++i) {
					if ( enemyHeroes[i] == chosenId ) {
						enemyHeroes[i] = -1;
						// The slot index i is sent, not the type id.
						NotifySpawnHeroEnemy (i);
						heroFound = true;
					}
				}
			},
			EconomyManager.Instance.GetIAEnemyUseHero (UserManager.Instance.Stage));
		}

        #region Endgame evaluations
        private bool NoUnits()
        {
			return NoUnitsAlly () && NoUnitsEnemy ();
        }
		/// <summary>
		/// The ally side also needs no spawnable ally hero left, which the heroes manager reports
		/// as -1.
		/// </summary>
		private bool NoUnitsAlly () {
			return (NoUnitsOn (_alliesSpawnManager, _heroAlliesSpawnManager))
				&& HeroesManager.Instance.CanSpawnSomeAllyHero() == -1;
		}
		private bool NoUnitsEnemy () {
			return NoUnitsOn (_enemiesSpawnManager, _heroEnemiesSpawnManager);
		}
		/// <summary>
		/// A side is empty only when it has no live warriors, no reserves of A, B or C, and no live
		/// heroes.
		/// </summary>
		private bool NoUnitsOn (WarriorSpawnManager warriorSpawnManager, HeroSpawnManager heroSpawnManager) {
			return (warriorSpawnManager.GetCurrentSpawns ().Count <= 0
				&& warriorSpawnManager.RemainingWarriorsA <= 0
				&& warriorSpawnManager.RemainingWarriorsB <= 0
				&& warriorSpawnManager.RemainingWarriorsC <= 0
				&& heroSpawnManager.GetCurrentHeroes ().Count <= 0);
		}
        #endregion

        /// <summary>
        /// Work before the yield runs in the same frame as EndGame: it stops the spawners, fixes
        /// the Win or Lost state and sends analytics and rewards; the result event and screen
        /// change come one frame later.
        /// </summary>
        private IEnumerator EndGameCoroutine (bool success) {
			PowerupManager.Instance.ResetAllPowerupsCooldown ();
			// Ally hero life is saved from the heroes still spawned, before any pool is emptied by
			// Reset.
			HeroesManager.Instance.SetPersistentLife (HeroAlliesSpawned);
			HeroesManager.Instance.ResetHeroEnemyDeck ();
			_alliesSpawnManager.RemoveListeners ();
			_alliesSpawnManager.StopAllCoroutines ();
			_enemiesSpawnManager.RemoveListeners ();
			_enemiesSpawnManager.StopAllCoroutines ();
			_heroAlliesSpawnManager.RemoveListeners ();
			_heroEnemiesSpawnManager.RemoveListeners ();
			_fxBattleSpawnManager.RemoveListeners ();
			_fxPowerUpsSpawnManager.RemoveListeners ();
			_gameBattleState = success ? GameBattleState.Win : GameBattleState.Lost;
			_lastGameWon = success;

			// Each of the three deck slots is read; a HeroId of -1 means an empty slot and gives
			// null, which the analytics report as level 0 and rank -1.
			HeroData firstHero = HeroesManager.Instance.DeckPlayerHeroes[0].HeroId != -1?UserManager.Instance.GetAllyHeroDataById(HeroesManager.Instance.DeckPlayerHeroes[0].HeroId) : null;
			HeroData secondHero = HeroesManager.Instance.DeckPlayerHeroes[1].HeroId != -1?UserManager.Instance.GetAllyHeroDataById(HeroesManager.Instance.DeckPlayerHeroes[1].HeroId) : null;
			HeroData thirdHero = HeroesManager.Instance.DeckPlayerHeroes[2].HeroId != -1?UserManager.Instance.GetAllyHeroDataById(HeroesManager.Instance.DeckPlayerHeroes[2].HeroId) : null;
			AnalyticsManager.Instance.SendEventEndBattle(_gameBattleState, UserManager.Instance.Stage, EconomyManager.Instance.GetEnemyUnitLevel(UserManager.Instance.Stage), UserManager.Instance.UnitLevel, HeroesManager.Instance.GetNumberOfHeroesInDeckPlayer(), UserManager.Instance.StageTries,
			AlliesTotalSpawnedA, UserManager.Instance.UnitAAmount, AlliesTotalSpawnedB, UserManager.Instance.UnitBAmount, AlliesTotalSpawnedC, UserManager.Instance.UnitCAmount, GetAnalHeroUsedState(HeroesManager.Instance.DeckPlayerHeroes[0], firstHero), firstHero == null ? 0 : firstHero.Level, firstHero == null ? -1 : firstHero.Rank,
			GetAnalHeroUsedState(HeroesManager.Instance.DeckPlayerHeroes[1], secondHero), secondHero == null ? 0 : secondHero.Level, secondHero == null ? -1 : secondHero.Rank, GetAnalHeroUsedState(HeroesManager.Instance.DeckPlayerHeroes[2], thirdHero), thirdHero == null ? 0 : thirdHero.Level, thirdHero == null ? -1 : thirdHero.Rank,
			EnemiesTotalSpawnedA, EconomyManager.Instance.GetEnemyWarriorAmount(Fighter.FighterArquetype.A, UserManager.Instance.Stage), EnemiesTotalSpawnedB, EconomyManager.Instance.GetEnemyWarriorAmount(Fighter.FighterArquetype.B, UserManager.Instance.Stage), EnemiesTotalSpawnedC, EconomyManager.Instance.GetEnemyWarriorAmount(Fighter.FighterArquetype.C, UserManager.Instance.Stage),
			TimeWasted, AnalyticsManager.GetAnalyticsFPSString(false));

			// A win updates progress, picks new heroes, computes rewards with EnableReward and
			// then grants them, in that order; a loss adds a loss and a stage try.
			if ( _gameBattleState == GameBattleState.Win ) {
				if (UserManager.Instance.Stage == 5) {
					AppsFlyerManager.Instance.SendCustomRichEvent("af_Win5");
				}
				UserManager.Instance.UpdateWinBattle ();
				HeroesManager.Instance.ChooseNewHeroes ();
				BattleRewardManager.Instance.CalculateBattleRewards (EnableReward);
				BattleRewardManager.Instance.GiveBattleRewards ();

				LeaderboardAchievementsManager.Instance.CheckAchievement (LeaderboardAchievementsManager.Achieve.Conquistador);
				LeaderboardAchievementsManager.Instance.ReportScore (UserManager.Instance.Stage);
			} else {
				UserManager.Instance.IncreaseLoses ();
				UserManager.Instance.IncreaseStageTries ();
			}
			yield return 0;
			// The remaining ally count is live warriors plus all three reserve counts; heroes are
			// not included.
			NotifyOnBattleEndResult (_gameBattleState == GameBattleState.Win, WarriorAlliesSpawned.Count + _alliesSpawnManager.RemainingWarriorsA + _alliesSpawnManager.RemainingWarriorsB + _alliesSpawnManager.RemainingWarriorsC);
			EconomyManager.Instance.UpdateSeedRandomUnits ();
			EconomyManager.Instance.CacheEnemyArmy ();
			ScreenController.EndPlaying ();
		}

		#region Endgame evaluations
		/// <summary>
		/// Looks only at live enemies and enemy heroes, so it is true between spawn waves even if
		/// reserves remain.
		/// </summary>
		private bool IsBattlefieldCleanOfEnemies () {
			return (_enemiesSpawnManager.GetTotalAlive () == 0) && (HeroEnemiesSpawned.Count == 0);
		}

		/// <summary>
		/// Returns 0 for an empty slot, 3 if the hero is in battle, 1 if it is alive but not in
		/// battle, and 2 otherwise; the in-battle check comes before the alive check.
		/// </summary>
		private int GetAnalHeroUsedState(HeroDeck heroDeck, HeroData heroData) {
			if (heroData == null) { return 0; }
			if (heroDeck.IsInBattle) { return 3; }
			if (heroData.IsAlive) { return 1; }
			return 2;
		}
        #endregion
        #endregion
    }
}
