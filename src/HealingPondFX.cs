/*
 * Shows a healing pond whose sprites start at their authored alpha, stay for the divine-healing
 * duration read from the caster side's power-up data, then fade out and return to the pool. Awake
 * records each sprite's authored alpha. Init resets emission, depth, alpha and the fade handle.
 * Update counts time until the fade coroutine starts, once per use. The fade turns off spawn
 * emission, lerps every sprite toward transparent, then releases the object and notifies the
 * battle manager.
 */
using System.Collections;
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class HealingPondFX : PowerUpFX
{
    [SerializeField]
    private float _pondDissappearTime = 1.0f;

    [SerializeField]
    private float _depth = 110.0f;

    #region Spawn

    [SerializeField]
    private ParticleSystem _spawnParticleSystem;
    private ParticleSystem.EmissionModule _particleEmission;
    private Color _cachedColor;
    [SerializeField]
    private SpriteRenderer[] _spriteRenderers;
    private float[] _spriteRenderersMaxAlpha;

    #endregion

    private float _effectTime;
    private float _secondsPassedSinceStart;
    private Coroutine _fadeOutCoroutine;

    private PoolObjType _poolObjectType;

    private void Awake()
    {
        // Per-sprite maxima let ChangeSpriteAlpha fade each sprite from its own authored alpha
        // rather than from 1.
        _spriteRenderersMaxAlpha = new float[_spriteRenderers.Length];
        for (int i = 0; i < _spriteRenderers.Length; i++)
        {
            _spriteRenderersMaxAlpha[i] = _spriteRenderers[i].color.a;
        }
    }

    private void Update()
    {
        UpdateParticles();
    }

    public override void Init(bool isPlayer, int deckInd, FXPowerUpsSpawnManager fxPowerUpsSpawnManager, Transform transform)
    {
        base.Init(isPlayer, deckInd, fxPowerUpsSpawnManager, transform);
        InitEffects();

        PowerUpInfo powerUpInfo = isPlayer ? Singleton<PowerupManager>.Instance.GetAllyPowerupValues(PowerupManager.PowerupList.DIVINE_HEALING_POWERUP, deckInd)
            : Singleton<PowerupManager>.Instance.GetEnemyPowerupValues(PowerupManager.PowerupList.DIVINE_HEALING_POWERUP, deckInd);

        // The duration is read through a cast to FighterEffectOverTimePowerUpInfo for the given
        // deck slot.
        _effectTime = (powerUpInfo as  FighterEffectOverTimePowerUpInfo).Duration;
        // Clearing the handle lets a reused pooled instance start a new fade.
        _fadeOutCoroutine = null;
        _poolObjectType = isPlayer ? PoolObjType.HealingPondFXAlly : PoolObjType.HealingFXEnemy;
    }

    public override void OnFXFinished(PoolObjType type)
    {
        _fxPowerUpsSpawnManager.ReleasePowerUpOfType(type, this.transform);
    }

    /// <summary>
    /// Aqui teniamos la posicion inicial, activabamos el particle system del spawn y reseteabamos el secondsPassedSinceStart
    /// </summary>
    protected override void InitEffects()
    {
        _particleEmission = _spawnParticleSystem.emission;
        _particleEmission.enabled = true;

        // Keeps x and y and forces Z to _depth.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, _depth);
        _secondsPassedSinceStart = 0;
        // A lerp value of 0 gives each stored maximum, so the pond starts fully visible.
        ChangeSpriteAlpha(0);
    }

    /// <summary>
    /// Cuando el spawn animation terminaba, desactivabamos el particle system
    /// </summary>
    private void OnPondIntroFinished()
    {
        _particleEmission.enabled = false;
    }

    protected override void UpdateParticles()
    {
        _secondsPassedSinceStart += Time.deltaTime;

        // The null-handle check starts the fade only once, no matter how many frames pass after
        // the duration.
        if (_secondsPassedSinceStart >= _effectTime && _fadeOutCoroutine == null)
        {
            _fadeOutCoroutine = StartCoroutine(StartOutTransition());
        }
    }

    private IEnumerator StartOutTransition()
    {
        float time = 0f;
        OnPondIntroFinished();
        while (time < _pondDissappearTime)
        {
            // Example: with _pondDissappearTime 1 and a stored alpha of 0.8, at time 0.25 the
            // alpha is Lerp(0.8, 0, 0.25) = 0.6.
            ChangeSpriteAlpha(time / _pondDissappearTime);
            time += Time.deltaTime;
            yield return null;
        }
        OnFXFinished(_poolObjectType);
        Singleton<GameBattleManager>.Instance.NotifyOnPowerUpEnd(_poolObjectType, null);
        // Runs after the release call. A lerp value of 1 leaves every sprite at alpha 0.
        ChangeSpriteAlpha(1f);
    }

    private void ChangeSpriteAlpha(float lerpTime)
    {
        for(int i = 0; i < _spriteRenderers.Length; i++)
        {
            // Color is a struct, so the copy in _cachedColor is edited and then assigned back.
            _cachedColor = _spriteRenderers[i].color;
            _cachedColor.a = Mathf.Lerp(_spriteRenderersMaxAlpha[i], 0, lerpTime);
            _spriteRenderers[i].color = _cachedColor;
        }
    }
}
