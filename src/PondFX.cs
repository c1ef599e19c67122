/*
 * Runs a poison pond effect whose phases are tracked by _fxstate. Spawn particles emit for
 * _pondSpawnTime, then the pond lasts until the poison duration taken from the caster side's
 * power-up data. At that point the object is returned to the pool and the battle manager is
 * notified. Init places the object at _depth and reads the duration. Update advances a single
 * timer and moves the state from INTRO to FX to OUTRO.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class PondFX : PowerUpFX
{
    private enum FXState
    {
        INTRO,
        FX,
        OUTRO
    }

    private FXState _fxstate;

    [SerializeField]
    private float _pondSpawnTime = 1.0f;

    [SerializeField]
    private float _depth = 110.0f;

    #region Spawn

    [SerializeField]
    private ParticleSystem _spawnParticleSystem;
    private ParticleSystem.EmissionModule _particleEmission;

    #endregion

    private float _effectTime;
    private float _secondsPassedSinceStart;

    private ClashOfClickers.Pooling.PoolObjType _poolObjectType;

    private void Update()
    {
        UpdateParticles();
    }

    public override void Init(bool isPlayer, int deckInd, FXPowerUpsSpawnManager fxPowerUpsSpawnManager, Transform transform)
    {
        base.Init(isPlayer, deckInd, fxPowerUpsSpawnManager, transform);
        InitEffects();

        PowerUpInfo powerUpInfo = isPlayer ? Singleton<PowerupManager>.Instance.GetAllyPowerupValues(PowerupManager.PowerupList.POND_POISON_POWERUP, deckInd)
            : Singleton<PowerupManager>.Instance.GetEnemyPowerupValues(PowerupManager.PowerupList.POND_POISON_POWERUP, deckInd);

        // The duration is read through a cast to FighterEffectOverTimePowerUpInfo for the given
        // deck slot.
        _effectTime = (powerUpInfo as FighterEffectOverTimePowerUpInfo).Duration;
        _poolObjectType = isPlayer ? ClashOfClickers.Pooling.PoolObjType.PondFXAlly : ClashOfClickers.Pooling.PoolObjType.PondFXEnemy;
    }

    public override void OnFXFinished(ClashOfClickers.Pooling.PoolObjType type)
    {
        _fxPowerUpsSpawnManager.ReleasePowerUpOfType(type, this.transform);
    }

    /// <summary>
    /// Aqui teniamos la posicion inicial, activabamos el particle system del spawn y reseteabamos el secondsPassedSinceStart
    /// </summary>
    protected override void InitEffects()
    {
        _fxstate = FXState.INTRO;

        _particleEmission = _spawnParticleSystem.emission;
        _particleEmission.enabled = true;

        // Keeps x and y and forces Z to _depth.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, _depth);
        _secondsPassedSinceStart = 0;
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

        // Both checks measure time since start, so the duration includes the spawn phase. Example:
        // _pondSpawnTime 1 and a duration of 5 stop emission at 1 s and release at 5 s. A duration
        // below 1 s makes both happen in the same frame.
        if (_fxstate == FXState.INTRO && _secondsPassedSinceStart >= _pondSpawnTime)
        {
            OnPondIntroFinished();

            _fxstate = FXState.FX;
        }

        if (_fxstate == FXState.FX && _secondsPassedSinceStart >= _effectTime)
        {
            // Released under the pool type of the side it was spawned for.
            OnFXFinished(_poolObjectType);
            // OUTRO matches neither check, so the release and the notification happen once per
            // use.
            _fxstate = FXState.OUTRO;
            Singleton<GameBattleManager>.Instance.NotifyOnPowerUpEnd(_poolObjectType, null);
        }
    }
}
