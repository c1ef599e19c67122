/*
 * Animates a meteor strike in three timed phases run by one coroutine: a wait of _cooldownTime, a
 * fall lasting _effectTime, and an explosion lasting _explosionDuration. During the fall, Update
 * grows the shadow from zero to full scale and moves the rock from a fixed start point to this
 * object's position. At impact the shadow and rock are hidden, the explosion is shown and the
 * battle manager is notified with camera shake parameters. After the explosion the object returns
 * to the pool under its ally or enemy type.
 */
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class MeteorFX : PowerUpFX
{
    private enum FXState
    {
        INTRO,
        FX,
        OUTRO
    }

    private FXState _fxstate;

    [SerializeField]
    private Transform _shadow;
    [SerializeField]
    private Transform _meteorRock;
    [SerializeField]
    private ParticleSystem _explosionParticleSystem;

    [SerializeField]
    private float _explosionDuration = 1.0f;

    [SerializeField]
    private float _effectTime;

    [SerializeField]
    private float _cooldownTime;

    [SerializeField]
    private ShakeEffect.Parameters _explossionCameraShakeParameters;
    /// <summary>
    /// World-space start point of the rock, used as the lerp origin on every frame of the fall.
    /// </summary>
    private Vector3 _meteorRockInitialPosition = new Vector3(0, 22, 0);

    private float _secondsPassedSinceStart;
    private float _secondsLerp;

    private ClashOfClickers.Pooling.PoolObjType _poolObjectType;

    private Vector3 vector3Zero = Vector3.zero, vector3One = Vector3.one;

    private void Update()
    {
        UpdateParticles();
    }

    public override void Init(bool isPlayer, int deckInd, FXPowerUpsSpawnManager fxPowerUpsSpawnManager, Transform transform)
    {
        base.Init(isPlayer, deckInd, fxPowerUpsSpawnManager, transform);
        InitEffects();
        // Set after InitEffects has started the coroutine. The coroutine reads it only after its
        // waits, so it already holds the new value by then.
        _poolObjectType = isPlayer ? ClashOfClickers.Pooling.PoolObjType.MeteorFXAlly : ClashOfClickers.Pooling.PoolObjType.MeteorFXEnemy;
    }

    public override void OnFXFinished(ClashOfClickers.Pooling.PoolObjType type)
    {
        _fxPowerUpsSpawnManager.ReleasePowerUpOfType(type, this.transform);
    }

    protected override void InitEffects()
    {
        // Activamos los sprites
        _shadow.gameObject.SetActive(true);
        _shadow.localScale = vector3Zero;
        _meteorRock.gameObject.SetActive(true);
        _meteorRock.position = _meteorRockInitialPosition;
        _explosionParticleSystem.gameObject.SetActive(false);

        // Configuramos los contadores de tiempo
        _secondsPassedSinceStart = 0.0f;
        _secondsLerp = 0;

        // A reused pooled instance may still be running an earlier lifecycle. Stopping it keeps a
        // single timeline.
        StopAllCoroutines();
        StartCoroutine(MeteorLifeCoroutine());
    }

    protected override void UpdateParticles()
    {
        // Incrementamos el secondsPassedSinceStart
        _secondsPassedSinceStart += Time.deltaTime;

        if(_fxstate == FXState.FX)
        {
            _secondsLerp += Time.deltaTime;

            // Escalamos la sombra
            _shadow.localScale = Vector3.Lerp(vector3Zero, vector3One, _secondsLerp / _effectTime);

            // Movemos la roca
            _meteorRock.position = Vector3.Lerp(_meteorRockInitialPosition, transform.position, _secondsLerp / _effectTime);
        }
    }

    private System.Collections.IEnumerator MeteorLifeCoroutine()
    {
        _fxstate = FXState.INTRO;
        yield return new WaitForSeconds(_cooldownTime);

        // Cuando pasa el cooldown, activamos la mecanica
        _fxstate = FXState.FX;
        yield return new WaitForSeconds(_effectTime);

        // Desactivamos la sombra
        _shadow.gameObject.SetActive(false);

        // Desactivamos la roca y activamos la explosion
        _meteorRock.gameObject.SetActive(false);
        _explosionParticleSystem.gameObject.SetActive(true);
        _fxstate = FXState.OUTRO;
        Singleton<GameBattleManager>.Instance.NotifyOnPowerUpEnd(_poolObjectType, _explossionCameraShakeParameters);

        yield return new WaitForSeconds(_explosionDuration);
        OnFXFinished(_poolObjectType);
    }
}
