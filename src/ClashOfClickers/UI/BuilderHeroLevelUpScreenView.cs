/*
 * Shows a hero level-up: the hero card, the level, damage and health, and the gain for each. Init
 * runs once per load, and Configure stores the before and after values, writes the starting labels
 * and resets the animator. ActivateScreen lifts the particle sort orders and plays the animator,
 * and continue is enabled only when the animator reports it has finished. When either count-up
 * flag is set, a coroutine counts the level, then damage, then health up in sequence, each over
 * _statsCountAnimationDuration, under a looping sound. Tapping continue stops the coroutines and
 * the sound and calls back into the controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using TweenManager = TaldeNor.UI.TweenManager;

namespace ClashOfClickers.UI
{
	public class BuilderHeroLevelUpScreenView : ScreenView
	{
		#region fields

		[Header("Stats")]
		[SerializeField] private AnimatedText _level;
		[SerializeField] private AnimatedText _levelImprovement;
		[SerializeField] private AnimatedText _power;
		[SerializeField] private AnimatedText _powerImprovement;
		[SerializeField] private AnimatedText _life;
		[SerializeField] private AnimatedText _lifeImprovement;

		[Header("Animations")]
		[SerializeField] private CocAnimator _levelUpAnimator;
		[SerializeField] private float _timeToStartStatsCountAnimation;
		[SerializeField] private float _statsCountAnimationDuration;

		[SerializeField] private bool _updateGeneralStatWhenCountingUp;
		[SerializeField] private bool _updateImprovementLabelsWhenCountingUp;

		[Header("Controls")]
		[SerializeField] private PrefabInstantiator _cardHeroControlInstantiator;
		[SerializeField] private ControlInput _continueControlInput;

		[Header("Particles and Canvas")]
		[SerializeField] private Renderer[] _particleRenderers;
		[SerializeField] private Canvas _particleFrontCanvas;
		[SerializeField] private Image _background;
		[SerializeField] private Color[] _backgroundColorPerRarity;

		private HeroCardControl _heroCard;

		private int _previousLevel;
		private int _currentLevel;
		private DocTierLevel _previousStats;
		private DocTierLevel _currentStats;
		private int _heroRankMaxLevel;

		private const string LevelFormat = "{0}/{1}";
		private const string StatFormat = "x{0}";
		private const string StatImprovementFormat = "+{0}";

		/// <summary>
		/// Set in Init; invoked once per enabled tap of continue.
		/// </summary>
		private System.Action _playerTappedContinueCallback;		//!< Callback to be invoked when the player taps on continue button

		#endregion

		#region ScreenView

		public void Init(System.Action playerTappedContinueCallaback)
		{
			// Continue stays disabled until the animator finishes, so the player cannot leave
			// before the level-up animation ends.
			_continueControlInput.Enabled = false;
			_continueControlInput.OnInputClickEvent += OnContinueButtonClickedHandler;

			_playerTappedContinueCallback = playerTappedContinueCallaback;

			_heroCard = _cardHeroControlInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();

			_level.Init();
			_levelImprovement.Init();
			_power.Init();
			_powerImprovement.Init();
			_life.Init();
			_lifeImprovement.Init();
		}
		
		public void Configure(HeroData hero, DocTierLevel previousStats, DocTierLevel currentStats, int previousLevel, int heroRankMaxLevel)
		{
			_previousLevel = previousLevel;
			_currentLevel = hero.Level;
			_previousStats = previousStats;
			_currentStats = currentStats;
			_heroRankMaxLevel = heroRankMaxLevel;
			_heroCard.Configure(hero.Id, hero);
			
			InitStats();

			_levelUpAnimator.StopAndReset();

			// Indexed by rank, so the array needs one colour for each rank value.
			_background.color = _backgroundColorPerRarity[hero.Rank];
		}

		public void ActivateScreen()
		{
			SetSortingOrders();
			StartAnimation();
		}

		#endregion

		#region UI callbacks

		private void OnLevelUpAnimationFinishedHandler()
		{
			_continueControlInput.Enabled = true;
		}

		private void OnContinueButtonClickedHandler(IControlInput controlInput, PointerEventData eventData)
		{
			// Disabling first ignores further taps so the callback runs once; the coroutine's own
			// StopAudio is skipped once it is stopped, so the loop sound is stopped here.
			_continueControlInput.Enabled = false;

			StopAllCoroutines();
			Singleton<AudioManager>.Instance.StopAudio(Sounds.AudioUICountLoop);
			_playerTappedContinueCallback();
		}

		#endregion

		#region Private methods

		private void SetSortingOrders()
		{
			foreach (Renderer r in _particleRenderers)
			{
				// Particles sort one above the BUILDER_HERO_LEVEL_UP value and the front canvas
				// two above, so the front canvas draws over the particles.
				r.sortingOrder = ((int)Managers.CocScreenManager.ScreenOrder.BUILDER_HERO_LEVEL_UP + 1);
			}
			
			_particleFrontCanvas.sortingOrder = ((int)Managers.CocScreenManager.ScreenOrder.BUILDER_HERO_LEVEL_UP + 2);
		}

		private void StartAnimation()
		{
			// OnLevelUpAnimationFinishedHandler is the completion callback that re-enables
			// continue.
			_levelUpAnimator.Play(null, OnLevelUpAnimationFinishedHandler, true);

			// With both flags off no coroutine runs; InitStats already wrote the final values
			// (lerp 1).
			if (_updateGeneralStatWhenCountingUp || _updateImprovementLabelsWhenCountingUp)
			{
				StartCoroutine(StatsCountUpAnimation());
			}
		}

		private void InitStats()
		{
			// Lerp 0 shows the old values to count up from, and 1 shows the final values at once;
			// e.g. damage 100→120 gives "x100" with the flag on, "x120" with it off.
			float initialLerpValue = (_updateGeneralStatWhenCountingUp ? 0 : 1);

			// global stats
			SetLevelInfo(initialLerpValue);
			SetStatInfo(_power, (int)_previousStats.Damage, (int)_currentStats.Damage, initialLerpValue);
			SetStatInfo(_life, (int)_previousStats.Health, (int)_currentStats.Health, initialLerpValue);

			// improvement labels
			initialLerpValue = (_updateImprovementLabelsWhenCountingUp ? 0 : 1);
			SetStatImprovement(_levelImprovement, _previousLevel, _currentLevel, initialLerpValue);
			SetStatImprovement(_powerImprovement, (int)_previousStats.Damage, (int)_currentStats.Damage, initialLerpValue);
			SetStatImprovement(_lifeImprovement, (int)_previousStats.Health, (int)_currentStats.Health, initialLerpValue);
		}

		private void SetLevelInfo(float lerpValue)
		{
			// Mathf.Lerp clamps its factor to 0..1 and the cast truncates; e.g. 4→5 at 0.6 gives
			// 4.6 → 4, so the level changes only when the factor reaches 1.
			int lerpLevel = (int)Mathf.Lerp(_previousLevel, _currentLevel, lerpValue);
			_level.Text = string.Format(LevelFormat, lerpLevel, _heroRankMaxLevel);
		}

		private void SetStatInfo(AnimatedText statLabel, int previousStat, int currentStat, float lerpValue)
		{
			int lerpStat = (int)Mathf.Lerp(previousStat, currentStat, lerpValue);
			statLabel.Text = string.Format(StatFormat, lerpStat);
		}

		private void SetStatImprovement(AnimatedText improvementLabel, int previousStat, int currentStat, float lerpValue)
		{
			// The difference is scaled directly, not lerped, so Clamp01 is what stops overshoot;
			// e.g. gain 20 at 0.5 gives "+10".
			int lerpImprovement = (int)((currentStat - previousStat) * Mathf.Clamp01(lerpValue));
			improvementLabel.Text = string.Format(StatImprovementFormat, lerpImprovement);
		}

		private IEnumerator StatsCountUpAnimation()
		{
			// Delay before any counting begins.
			yield return new WaitForSeconds(_timeToStartStatsCountAnimation);
			
			// Looping; stopped at the end of this coroutine or by the continue handler.
			Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUICountLoop, true);

			float time = 0;
			
			_level.StartCountingUp();
			_levelImprovement.StartCountingUp();

			// The last frame can push lerpValue past 1; the labels clamp it so they stop at
			// the target. A duration of 0 skips the loop and leaves the start
			// values shown.
			while (time < _statsCountAnimationDuration)
			{
				yield return null;

				time += Time.deltaTime;
				float lerpValue = time / _statsCountAnimationDuration;

				if (_updateGeneralStatWhenCountingUp)
				{
					SetLevelInfo(lerpValue);
				}
				
				if (_updateImprovementLabelsWhenCountingUp)
				{
					SetStatImprovement(_levelImprovement, _previousLevel, _currentLevel, lerpValue);
				}
			}

			_level.StopCountingUp();
			_levelImprovement.StopCountingUp();

			// Yielding an IEnumerator runs it as a nested coroutine and waits for it, so damage
			// counts fully before health; e.g. a 0.5 s delay and 1 s duration take about 3.5 s in
			// all.
			yield return UpdateStat(_power, _powerImprovement, (int)_previousStats.Damage, (int)_currentStats.Damage);
			yield return UpdateStat(_life, _lifeImprovement, (int)_previousStats.Health, (int)_currentStats.Health);
			
			Singleton<AudioManager>.Instance.StopAudio(Sounds.AudioUICountLoop);
		}

		/// <summary>
		/// Counts one stat and its gain label together over the same duration, updating each label
		/// only if its flag is set.
		/// </summary>
		private IEnumerator UpdateStat(AnimatedText stat, AnimatedText statImprovement, int previousStat, int currentStat)
		{
			float time = 0;
			
			stat.StartCountingUp();
			statImprovement.StartCountingUp();
			
			while (time < _statsCountAnimationDuration)
			{
				yield return null;
				
				time += Time.deltaTime;
				float lerpValue = time / _statsCountAnimationDuration;
				
				if (_updateGeneralStatWhenCountingUp)
				{
					SetStatInfo(stat, previousStat, currentStat, lerpValue);
				}
				
				if (_updateImprovementLabelsWhenCountingUp)
				{
					SetStatImprovement(statImprovement, previousStat, currentStat, lerpValue);
				}
			}

			// Each label's counting state is ended after its own phase, before the next stat
			// starts.
			stat.StopCountingUp();
			statImprovement.StopCountingUp();
		}
		#endregion
	}
}
