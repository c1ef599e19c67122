/*
 * Drives the totem's look and sound: a glow whose intensity fades when no combo is active, rune
 * particles and looped rune sounds scaled by combo level, rune and symbol sprites taken from the
 * horgr stage, and the animation that swaps to a new totem. SetupHorgr must run first. It picks
 * sprites, starts the two per-frame coroutines (or defers them to OnEnable) and subscribes to
 * manager events, which ResetHorg removes again. Several pieces of state are shared. AddGlow and
 * PlayAniPrestige write _horgrIntensity, which UpdateHorgr reads. AddRunes and the prefight
 * handler write _runesRate, which UpdateProgressParticles decays. _lastRunesCount and
 * _lastColorCount hold the stage currently on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.UI
{
public class HorgrController : MonoBehaviour
{
	[SerializeField] private SpriteRenderer _horgrBaseRenderer;
	[SerializeField] private SpriteRenderer _horgrSymbolRenderer;
	[SerializeField] private SpriteRenderer _horgrGlowSymbolRenderer;

	/// <summary>
	/// The decrease is applied per second, because it is scaled by Time.deltaTime. The increase is
	/// added once per AddGlow call.
	/// </summary>
	[SerializeField] private float _decreaseIntensityFactor;
	[SerializeField] private float _increaseIntensityFactor;
	/// <summary>
	/// Evaluated at _horgrIntensity every frame to give the alpha for the glow symbol, light and
	/// shadow.
	/// </summary>
	[SerializeField] private AnimationCurve _animGlowAlpha;

	[SerializeField] private ParticleSystem _prestigeParticles;
	[Space(10)]
	[SerializeField] private ParticleSystem[] _levelUpParticles;
	[SerializeField] private ParticleSystem _comboProgressParticles;
	[SerializeField] private GameObject _maxLevelUpParticles;
	[SerializeField] private ShakeEffect.Parameters _maxLevelUpShakeEffect;

#region HorgrAssets
	[Header("Horgr Assets")]
	[SerializeField] private HorgrData[] _horgrs;
	public HorgrController.HorgrData[] Horgrs { get { return _horgrs; } }
	/// <summary>
	/// Indexed by the colour count, clamped to the last entry, so counts past the end reuse the
	/// final colour.
	/// </summary>
	[SerializeField] private Color[] _glowLevelColors;
	[SerializeField] private SpriteRenderer _runesStones;
	/// <summary>
	/// The number of runes makes up one colour step. When the animated update fills them all, the
	/// rune count wraps to zero and the colour count goes up.
	/// </summary>
	[SerializeField] public SpriteRenderer[] _horgrRunes;
	[SerializeField] private SpriteRenderer _horgrLight;
	[SerializeField] private SpriteRenderer _horgrShadow;

	[Header("Horgr Runes Animation")]
	[SerializeField] private Animator _runeAnimationBackground;
	[SerializeField] private string _runeAnimationBackgroundTriggerForward;
	[SerializeField] private string _runeAnimationBackgroundTriggerBackward;
	[SerializeField] private float _runeAnimationWaitTimeSinceBackgroundFadesIn;
	[SerializeField] private HorgrLevelUpAnimationInfo _runeAnimation;
	[SerializeField] private HorgrLevelUpAnimationInfo _totemAnimation;
	[Header("Prestige Animation")]
	[SerializeField] private Material _glowTotemMaterial;
	[SerializeField] private Material _defaultTotemMaterial;
	[SerializeField] private string _glowTotemMaterialPropertyName;
	[SerializeField] private AnimationCurve _hideGlowAnimationCurve;
	[SerializeField] private float _hideGlowDuration;
	[SerializeField] private HorgrLevelUpAnimationInfo _prestigeAnimationTotem;
	[SerializeField] private Animator _prestigeBackgroundAnimator;
	[SerializeField] private string _activatePrestigeBackgroundTrigger;
	[SerializeField] private string _fadeOutPrestigeBackgroundTrigger;
	/// <summary>
	/// Measured from the start of the totem-change animation. The second wait in
	/// ChangeHorgrEndAnimation subtracts PeekTime so that the total matches this value.
	/// </summary>
	[SerializeField] private float _endPrestigeAnimationDelay;
	[SerializeField] private ShakeEffect _cameraShakeComponent;
	[SerializeField] private ShakeEffect.Parameters _changeHorgrShakeParameters;
#endregion

	/// <summary>
	/// horgrSymbols and horgrComboSymbols are indexed by colour count, clamped to their own
	/// lengths.
	/// </summary>
	[Serializable]
	public struct HorgrData
	{
		public Sprite horgrBase;
		public Sprite[] horgrSymbols;
		public Sprite[] horgrComboSymbols;
	}

	private float _horgrIntensity;

	/// <summary>
	/// Both are struct values. A new _runesRate.constant reaches the particle system only when it
	/// is assigned back to rateOverTime, which UpdateProgressParticles does every frame.
	/// </summary>
	private ParticleSystem.EmissionModule _runesEmission;
	private ParticleSystem.MinMaxCurve _runesRate;
	/// <summary>
	/// Emission rate per combo level; for example, level 3 gives 3 * 6 = 18 particles per second.
	/// </summary>
	[SerializeField] private int factor = 6;
	private int _lastPlayedAudio;

	private int _lastRunesCount;
	private int _lastColorCount;
	/// <summary>
	/// Unity stops an object's coroutines when it is disabled, so this flag makes OnEnable restart
	/// the two update loops.
	/// </summary>
	private bool _startCoroutinesOnEnable;
	private Coroutine _totemSpritesAnimation;

	private List<int> _totemIndexesAvailable;

	void Awake()
	{
		SetRunesParticleParams();
	}

	/// <summary>
	/// StopAllCoroutines runs before restarting so that the loops are never doubled.
	/// </summary>
	void OnEnable()
	{
		if (_startCoroutinesOnEnable)
		{
			StopAllCoroutines();
			StartCoroutine(UpdateHorgr());
			StartCoroutine(UpdateProgressParticles());
			_startCoroutinesOnEnable = false;
		}
	}

	void OnDisable()
	{
		_startCoroutinesOnEnable = true;
	}

	/// <summary>
	/// InitTotemIndexesAvailable must run before any change-totem event reaches SelectNextTotem.
	/// Coroutines cannot start on an inactive object, so starting them is deferred to OnEnable.
	/// Each handler is removed before it is added, so calling this again does not subscribe twice.
	/// </summary>
	public void SetupHorgr()
	{
		InitTotemIndexesAvailable();
		ChangeHorgrStoneSprites(UserManager.Instance.CurrentTotemIndex);
		InitLevelUpParticles();
		SetGlowAlpha(0);
		if (gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			StartCoroutine(UpdateHorgr());
			StartCoroutine(UpdateProgressParticles());
		}
		else
		{
			_startCoroutinesOnEnable = true;
		}

		StopAniPrestige();

		InitTotemSprites();
		// The light colour is set after InitTotemSprites has refreshed _lastColorCount.
		_horgrLight.color = _glowLevelColors[Mathf.Clamp(_lastColorCount, 0, _glowLevelColors.Length - 1)];

		GameBuilderManager.Instance.OnPrestigeStartAnim -= OnPrestigeStartAnimHandler;
		GameBuilderManager.Instance.OnPrestigeStartAnim += OnPrestigeStartAnimHandler;
		GameBuilderManager.Instance.OnPrestigeEndAnim -= OnPrestigeEndAnimHandler;
		GameBuilderManager.Instance.OnPrestigeEndAnim += OnPrestigeEndAnimHandler;
		GameBuilderManager.Instance.OnChangeHorgrAnimationBegin -= OnChangeHorgrAnimationBeginHandler;
		GameBuilderManager.Instance.OnChangeHorgrAnimationBegin += OnChangeHorgrAnimationBeginHandler;
		GameBuilderManager.Instance.OnPrefightActive -= OnPrefightActiveHandler;
		GameBuilderManager.Instance.OnPrefightActive += OnPrefightActiveHandler;
		BuilderHUDMenuScreenController.OnMenuClosed -= OnMenuClosedHandler;
		BuilderHUDMenuScreenController.OnMenuClosed += OnMenuClosedHandler;
		GameBuilderManager.Instance.ComboTotemManager.OnComboLevelDown -= OnComboLevelDown;
		GameBuilderManager.Instance.ComboTotemManager.OnComboLevelDown += OnComboLevelDown;
	}

	public void ResetHorg()
	{
		GameBuilderManager.Instance.OnPrestigeStartAnim -= OnPrestigeStartAnimHandler;
		GameBuilderManager.Instance.OnPrestigeEndAnim -= OnPrestigeEndAnimHandler;
		GameBuilderManager.Instance.OnChangeHorgrAnimationBegin -= OnChangeHorgrAnimationBeginHandler;
		GameBuilderManager.Instance.OnPrefightActive -= OnPrefightActiveHandler;
		BuilderHUDMenuScreenController.OnMenuClosed -= OnMenuClosedHandler;

		GameBuilderManager.Instance.ComboTotemManager.OnComboLevelDown -= OnComboLevelDown;
	}

	private void PlayAniPrestige()
	{
		_horgrIntensity = 1;
		_prestigeParticles.Play();
	}

	private void StopAniPrestige()
	{
		_prestigeParticles.Stop();
	}

	public void AddGlow()
	{
		_horgrIntensity += _increaseIntensityFactor;
	}

	public void AddRunes(int level)
	{
		// Combo level 1 maps to the first rune sound; higher levels clamp to the last. The looped
		// sound is switched when the index changes, or started when it is not playing (a first
		// combo, or after a fade or stop), avoiding a restart every call.
		int index = Mathf.Clamp(level - 1, 0, Sounds.ComboRunes.Length - 1);
		if (_lastPlayedAudio != index || !Sounds.ComboRunes[index].AudioSource.isPlaying)
		{
			AudioManager.Instance.StopAudio(Sounds.ComboRunes[_lastPlayedAudio]);
			AudioManager.Instance.PlayAudio(Sounds.ComboRunes[index], true, 1f, 0f);
		}
		_lastPlayedAudio = index;
		// Sets the emission target from the level, and UpdateProgressParticles then lowers it
		// frame by frame. Calling this repeatedly keeps the rate high.
		_runesRate.constant = level * factor;
	}

	public void LevelUpTotem()
	{
		AudioManager.Instance.PlayAudio(Sounds.ComboLevelUp, false, 1f, 0f);
		for (int i = 0; i < _levelUpParticles.Length; i++)
		{
			_levelUpParticles[i].Play();
		}
	}

	public void MaxLevelUpTotem()
	{
		AudioManager.Instance.PlayAudio(Sounds.ComboMaxLevel, false, 1f, 0f);
		// The max-level particles stay on for two seconds while the camera shakes.
		StartCoroutine(DisableParticleWhenAnimationFinish());
	}

	public void SetRunesStonesState(bool active)
	{
		_runesStones.gameObject.SetActive(active);
	}

	/// <summary>
	/// Assigning sharedMaterial points all three renderers at the same material asset, so later
	/// SetFloat calls on that material change all of them together.
	/// </summary>
	public void SetHorgrMaterial(Material material)
	{
		_horgrBaseRenderer.sharedMaterial = material;
		_horgrSymbolRenderer.sharedMaterial = material;
		_horgrGlowSymbolRenderer.sharedMaterial = material;
	}

	public void SetRunesMaterial(Material material)
	{
		_runesStones.sharedMaterial = material;
		foreach (SpriteRenderer rune in _horgrRunes)
		{
			rune.sharedMaterial = material;
		}
	}

	private void OnPrestigeStartAnimHandler(object sender, EventArgs e)
	{
		PlayAniPrestige();
	}

	private void OnPrestigeEndAnimHandler(object sender, EventArgs e)
	{
		StopAniPrestige();
	}

	/// <summary>
	/// The counts are reset to zero so the new totem starts at its first symbol with no runes. The
	/// sprite swap waits for the flash peak, and StartChangeHorgrAnimation unsubscribes itself so
	/// it runs once per change.
	/// </summary>
	private void OnChangeHorgrAnimationBeginHandler(object sender, EventArgs e)
	{
		SelectNextTotem();
		_lastColorCount = 0;
		_lastRunesCount = 0;
		_prestigeBackgroundAnimator.SetTrigger(_activatePrestigeBackgroundTrigger);
		FXScreenController.ScreenController.OnFlashImageOnPeek += StartChangeHorgrAnimation;
	}

	private void OnPrefightActiveHandler(object sender, EventArgs e)
	{
		GameBuilderManager.Instance.ComboTotemManager.CancelCombo();

		// Fades the current rune loop out over half a second and drops the emission target to
		// zero.
		AudioManager.Instance.StartFade(Sounds.ComboRunes[_lastPlayedAudio], 0f, 0.5f, true);
		_runesRate.constant = 0;
	}

	/// <summary>
	/// Intensity decays and is clamped to [0, 1] only while the combo level is zero or less. During
	/// a combo it holds its value and AddGlow can push it upward. For example, with a decrease
	/// factor of 0.5, an intensity of 1 reaches 0 after two seconds.
	/// </summary>
	IEnumerator UpdateHorgr()
	{
		while (true)
		{
			 SetGlowAlpha(_animGlowAlpha.Evaluate(_horgrIntensity));

			if (GameBuilderManager.Instance.ComboTotemManager.ComboLv <= 0)
			{
				_horgrIntensity -= _decreaseIntensityFactor * Time.deltaTime;
				_horgrIntensity = Mathf.Clamp(_horgrIntensity, 0, 1);
			}

			yield return null;
		}
	}

	IEnumerator UpdateProgressParticles()
	{
		while (true)
		{
			 // This drop is per frame, not per second. A rate of 12 (level 2, factor 6) falls
			 // below 0.5 after 116 frames, after which every rune sound still playing is faded.
			 _runesRate.constant -= .1f;
            _runesEmission.rateOverTime = _runesRate;

			if (_runesRate.constant < .5f)
			{
				for (int i = 0; i < Sounds.ComboRunes.Length; i++)
				{
					if (Sounds.ComboRunes[i].AudioSource.isPlaying)
					{
						AudioManager.Instance.StartFade(Sounds.ComboRunes[i], 0f, 0.5f, true);
					}
				}
			}

			yield return null;
		}
	}

	IEnumerator DisableParticleWhenAnimationFinish()
	{
		_maxLevelUpParticles.SetActive(true);
		_cameraShakeComponent.Play(_maxLevelUpShakeEffect);
		yield return new WaitForSeconds(2f);
		_maxLevelUpParticles.SetActive(false);
	}

	/// <summary>
	/// At an alpha of zero or below, the three renderers are disabled. Otherwise only their alpha
	/// changes, and the RGB values come from elsewhere, such as the light colour taken from
	/// _glowLevelColors.
	/// </summary>
	private void SetGlowAlpha(float alpha)
	{
		bool showGlow = alpha > 0;
		_horgrGlowSymbolRenderer.enabled = showGlow;
		_horgrLight.enabled = showGlow;
		_horgrShadow.enabled = showGlow;

		if (showGlow)
		{
			Color color = _horgrGlowSymbolRenderer.color;
			color.a = alpha;
			_horgrGlowSymbolRenderer.color = color;

			color = _horgrLight.color;
			color.a = alpha;
			_horgrLight.color = color;

			color = _horgrShadow.color;
			color.a = alpha;
			_horgrShadow.color = color;
		}
	}

	private void InitLevelUpParticles()
	{
		for (int i = 0; i < _levelUpParticles.Length; i++)
		{
			_levelUpParticles[i].Stop();
		}

		_maxLevelUpParticles.gameObject.SetActive(false);

		SetRunesParticleParams();
	}

	/// <summary>
	/// Reading rateOverTime gives a copy. Zeroing its constant and writing it back stops rune
	/// emission until AddRunes sets a new rate.
	/// </summary>
	private void SetRunesParticleParams()
	{
		_runesEmission = _comboProgressParticles.emission;
		_runesRate = _runesEmission.rateOverTime;
		_runesRate.constant = 0f;
		_runesEmission.rateOverTime = _runesRate;
	}

	/// <summary>
	/// Acts only on the last temple stage, and only when the stage has changed. If an animation is
	/// already running, it is stopped and the sprites snap to whatever counts that animation had
	/// reached. The new animation then continues from there.
	/// </summary>
	private void OnMenuClosedHandler()
	{
		if (BuilderScreenController.ScreenController.IsLastTempleStageActive())
		{
			int newRunesCount = GetCurrentRunesCount();
			int newColorCount = GetCurrentColorCount();

			if (_lastRunesCount != newRunesCount || _lastColorCount != newColorCount)
			{
				if (_totemSpritesAnimation != null) { StopCoroutine(_totemSpritesAnimation); UpdateTotemSprites(true); UpdateHorgrAnimationSpritesColor(); }
				_totemSpritesAnimation = StartCoroutine(UpdateTotemSpritesAnimated(newRunesCount, newColorCount));
			}
		}
	}

	private void InitTotemSprites()
	{
		_lastRunesCount = GetCurrentRunesCount();
		_lastColorCount = GetCurrentColorCount();

		UpdateTotemSprites(true);
		UpdateHorgrAnimationSpritesColor();
	}

	private void UpdateTotemSprites(bool updateRunes)
	{
		UpdateHorgrSymbol();
		if (updateRunes) { UpdateRunesSprites(); }
	}

	private void UpdateHorgrSymbol()
	{
		// For example, with 3 symbols and a colour count of 5, the clamp selects index 2.
		int totemColorIndex = Mathf.Clamp(_lastColorCount, 0, _horgrs[UserManager.Instance.CurrentTotemIndex].horgrSymbols.Length - 1);
		_horgrSymbolRenderer.sprite = _horgrs[UserManager.Instance.CurrentTotemIndex].horgrSymbols[totemColorIndex];

		totemColorIndex = Mathf.Clamp(_lastColorCount, 0, _horgrs[UserManager.Instance.CurrentTotemIndex].horgrComboSymbols.Length - 1);
		_horgrGlowSymbolRenderer.sprite = _horgrs[UserManager.Instance.CurrentTotemIndex].horgrComboSymbols[totemColorIndex];
	}

	private void UpdateRunesSprites()
	{
		Color color = _glowLevelColors[Mathf.Clamp(_lastColorCount, 0, _glowLevelColors.Length - 1)];

		// Only the first _lastRunesCount runes are shown, and all of them take the current colour.
		for (int i = 0; i < _horgrRunes.Length; i++)
		{
			if (i < _lastRunesCount)
			{
				_horgrRunes[i].gameObject.SetActive(true);
				_horgrRunes[i].color = color;
			}
			else
			{
				_horgrRunes[i].gameObject.SetActive(false);
			}
		}
	}

	private void UpdateHorgrAnimationSpritesColor()
	{
		UpdateHorgrAnimationSpritesColor(_runeAnimation);
		UpdateHorgrAnimationSpritesColor(_totemAnimation);
		UpdateHorgrAnimationSpritesColor(_prestigeAnimationTotem);
		_horgrLight.color = _glowLevelColors[Mathf.Clamp(_lastColorCount, 0, _glowLevelColors.Length - 1)];
	}

	private void UpdateHorgrAnimationSpritesColor(HorgrLevelUpAnimationInfo horgrAnimation)
	{
		Color color = _glowLevelColors[Mathf.Clamp(_lastColorCount, 0, _glowLevelColors.Length - 1)];

		foreach (SpriteRenderer sprite in horgrAnimation.Sprites)
		{
			sprite.color = color;
		}

		ParticleSystem.MainModule mainModule = horgrAnimation.Particles.main;
		mainModule.startColor = new ParticleSystem.MinMaxGradient(color);
	}

	/// <summary>
	/// Advances one rune at a time until the displayed counts equal the target. For example, with 4
	/// runes, going from (2, 0) to (1, 1) steps to 3 and then to 4, which wraps to (0, 1) and plays
	/// the totem animation, then steps to 1. A wrap plays the rune animation and then the totem
	/// animation, which recolours the effects and switches the symbol.
	/// </summary>
	IEnumerator UpdateTotemSpritesAnimated(int runesCount, int colorCount)
	{
		_runeAnimationBackground.SetTrigger(_runeAnimationBackgroundTriggerForward);
		yield return new WaitForSeconds(_runeAnimationWaitTimeSinceBackgroundFadesIn);

		while (_lastRunesCount != runesCount || _lastColorCount != colorCount)
		{
			if (++_lastRunesCount == _horgrRunes.Length)
			{
				_lastRunesCount = 0;
				_lastColorCount++;
			}

			yield return PlayHorgrLevelUpAnimation(_runeAnimation, true,  UpdateRunesSprites, Sounds.HorgrLevelUpRune);

			if (_lastRunesCount == 0)
			{
				UpdateHorgrAnimationSpritesColor();
				foreach (SpriteRenderer rune in _horgrRunes)
				{
					rune.gameObject.SetActive(false);
				}

				yield return PlayHorgrLevelUpAnimation(_totemAnimation, false, UpdateHorgrSymbol, Sounds.HorgrLevelUpTotem);
			}
		}

		_runeAnimationBackground.SetTrigger(_runeAnimationBackgroundTriggerBackward);
	}

	private IEnumerator PlayHorgrLevelUpAnimation(HorgrLevelUpAnimationInfo animationInfo, bool updateRunes, Action animationReachedPeekTimeCallback, AudioController audioController)
	{
		if (updateRunes)
		{
			// The effect is placed on the rune just lit. When the count has wrapped to zero, that
			// is the last rune.
			int currentAnimationRuneIndex = _lastRunesCount - 1;
			if (currentAnimationRuneIndex == -1) { currentAnimationRuneIndex = _horgrRunes.Length - 1; }
			animationInfo.Parent.transform.position = _horgrRunes[currentAnimationRuneIndex].transform.position;
		}

		animationInfo.Particles.Play();
		animationInfo.Animator.SetTrigger(animationInfo.AnimationTrigger);
		AudioManager.Instance.PlayAudio(audioController, false, 1f, 0f);

		// The callback runs at PeekTime. The second wait makes the whole animation take
		// AnimationTime.
		yield return new WaitForSeconds(animationInfo.PeekTime);
		animationReachedPeekTimeCallback.Invoke();
		yield return new WaitForSeconds(animationInfo.AnimationTime - animationInfo.PeekTime);
	}

	private int GetCurrentRunesCount()
	{
		// For example, stage 11 with a state change of 4 gives 3 runes and colour count 2.
		return BuilderScreenController.ScreenController.GetHorgrStage() % BuilderScreenController.ScreenController.GetHorgrStateChange();
	}

	private int GetCurrentColorCount()
	{
		return BuilderScreenController.ScreenController.GetHorgrStage() / BuilderScreenController.ScreenController.GetHorgrStateChange();
	}

	/// <summary>
	/// Resets both symbols to the first entry of the chosen totem.
	/// </summary>
	private void ChangeHorgrStoneSprites(int stone)
	{
		_horgrBaseRenderer.sprite = _horgrs[stone].horgrBase;
		_horgrSymbolRenderer.sprite = _horgrs[stone].horgrSymbols[0];
		_horgrGlowSymbolRenderer.sprite = _horgrs[stone].horgrComboSymbols[0];
	}

    
	private void StartChangeHorgrAnimation()
	{
		FXScreenController.ScreenController.OnFlashImageOnPeek -= StartChangeHorgrAnimation;
		UpdateHorgrAnimationSpritesColor();
		foreach (ParticleSystem particle in _levelUpParticles)
		{
			particle.Play();
		}

		SetHorgrMaterial(_glowTotemMaterial);
		// The glow is set to full before the fade in ChangeHorgrEndAnimation lowers it.
		_glowTotemMaterial.SetFloat(_glowTotemMaterialPropertyName, 1);
		
		_prestigeAnimationTotem.Animator.SetTrigger(_prestigeAnimationTotem.AnimationTrigger);
		_prestigeAnimationTotem.Particles.Play();
		_cameraShakeComponent.Play(_changeHorgrShakeParameters);
		
		StartCoroutine(ChangeHorgrEndAnimation());
	}

	private IEnumerator ChangeHorgrEndAnimation()
	{
		yield return new WaitForSeconds(_prestigeAnimationTotem.PeekTime);

		// The new totem's sprites are swapped in at the animation's peak. Because the counts were
		// reset to zero, this shows the first symbol and no runes.
		ChangeHorgrStoneSprites(UserManager.Instance.CurrentTotemIndex);
		UpdateTotemSprites(true);

		yield return new WaitForSeconds(_endPrestigeAnimationDelay - _prestigeAnimationTotem.PeekTime);

		_prestigeBackgroundAnimator.SetTrigger(_fadeOutPrestigeBackgroundTrigger);

		float time = 0;
		// The curve is evaluated at normalised time from 0 to 1. The property is then forced to
		// zero after the loop, since the last sample may not land exactly on the end.
		while (time < _hideGlowDuration)
		{
			yield return null;
			time += Time.deltaTime;
			float glow = _hideGlowAnimationCurve.Evaluate(time / _hideGlowDuration);
			_glowTotemMaterial.SetFloat(_glowTotemMaterialPropertyName, glow);
		}
		_glowTotemMaterial.SetFloat(_glowTotemMaterialPropertyName, 0);

		SetHorgrMaterial(_defaultTotemMaterial);
	}

	/// <summary>
	/// Draws a random unused totem index. When every index has been used, the used list is cleared
	/// and refilled, and the draw repeats until the result differs from the current totem. The
	/// chosen index is removed from the available list and added to UserManager's used list.
	/// </summary>
	private void SelectNextTotem()
	{
		int newIndex = -1;
		if (_totemIndexesAvailable.Count == 0)
		{
			UserManager.Instance.TotemIndexesUsed.Clear();
			InitTotemIndexesAvailable();
			do
			{
				newIndex = _totemIndexesAvailable[UnityEngine.Random.Range(0, _totemIndexesAvailable.Count)];
			} while (newIndex == UserManager.Instance.CurrentTotemIndex);
		}
		else
		{
			newIndex = _totemIndexesAvailable[UnityEngine.Random.Range(0, _totemIndexesAvailable.Count)];
		}

		UserManager.Instance.CurrentTotemIndex = newIndex;
		_totemIndexesAvailable.Remove(UserManager.Instance.CurrentTotemIndex);
		UserManager.Instance.TotemIndexesUsed.Add(UserManager.Instance.CurrentTotemIndex);
	}

	private void InitTotemIndexesAvailable()
	{
		// Rebuilt from UserManager's used list, so after a reload it skips totems that were
		// already shown.
		_totemIndexesAvailable = new List<int>();

		for (int i = 0; i < _horgrs.Length; i++)
		{
			if (!UserManager.Instance.TotemIndexesUsed.Contains(i))
			{
				_totemIndexesAvailable.Add(i);
			}
		}
	}

	private void OnComboLevelDown(int comboLevel)
	{
		// Every rune loop is stopped only when the combo level falls to zero.
		if (comboLevel == 0)
		{
			for (int i = 0; i < Sounds.ComboRunes.Length; i++)
			{
				AudioManager.Instance.StopAudio(Sounds.ComboRunes[i]);
			}
		}
	}

	/// <summary>
	/// PeekTime is how many seconds after the trigger the callback runs. AnimationTime is the total
	/// length of the animation.
	/// </summary>
	[Serializable]
	private class HorgrLevelUpAnimationInfo
	{
		public GameObject Parent;
		public ParticleSystem Particles;
		public Animator Animator;
		public string AnimationTrigger;
		public float PeekTime;
		public SpriteRenderer[] Sprites;
		public float AnimationTime;
	}
}
}
