/*
 * Plays a healing particle effect for a set time while attached under a target transform, then
 * stops emission and returns the object to the pool through the spawn manager. Init remembers the
 * pool parent, reparents to the target, adds the offset and starts the particles. Update advances
 * a timer that triggers one finish once it passes _effectTime. The release is delayed so that live
 * particles can fade, and OnDisable releases straight away if the object is disabled before the
 * timer runs out.
 */
using System.Collections;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class HealingFX : PowerUpFX
{
    [SerializeField]
    private float _effectTime;
    [SerializeField]
    private ParticleSystem _particleSystem;
    [SerializeField]
    private Vector3 _offset;

    private float _secondsPassed;
    private bool _finished;
    private Transform _originalParent;

    private void Update()
    {
        UpdateParticles();
    }

    private void OnDisable()
    {
        // Only an early disable releases here. With _effectTime 3, a disable at 1.5 s releases
        // now, while at 3.2 s the DisableParticles path has already handled it.
        if (_fxPowerUpsSpawnManager != null && _secondsPassed <= _effectTime)
        {
            _particleSystem.Stop();
            transform.parent = _originalParent;
            _fxPowerUpsSpawnManager.ReleasePowerUpOfType(PoolObjType.HealingFX, this.transform);
        }
    }

    public override void Init(FXPowerUpsSpawnManager fxPowerUpsSpawnManager, PoolObjType type, Transform parent)
    {
        base.Init(fxPowerUpsSpawnManager, type, this.transform);
        // Stored before reparenting so that both release paths can put the object back under its
        // pool parent.
        _originalParent = this.transform.parent;
        transform.parent = parent;
        // Setting parent keeps the world position, so the offset is added to the position relative
        // to the new parent.
        this.transform.localPosition += _offset;
        InitEffects();
    }

    public override void OnFXFinished(PoolObjType type)
    {
        StartCoroutine(DisableParticles(type));
    }

    protected override void InitEffects()
    {
        _secondsPassed = 0;
        _finished = false;
        _particleSystem.Play();
    }

    protected override void UpdateParticles()
    {
        _secondsPassed += Time.deltaTime;
        // The flag keeps OnFXFinished and the end notification to one per use.
        if (_secondsPassed > _effectTime && !_finished)
        {
            _finished = true;
            OnFXFinished(PoolObjType.HealingFX);
            Singleton<GameBattleManager>.Instance.NotifyOnPowerUpEnd(PoolObjType.HealingFX, null);
        }
    }

    private IEnumerator DisableParticles(PoolObjType type)
    {
        _particleSystem.Stop();
        // Stop halts emission only. The longer wait during play leaves time for existing particles
        // to die out before the object is pooled.
        if (Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
        {
            yield return new WaitForSeconds(2f);
        }
        else
        {
            yield return new WaitForSeconds(.1f);
        }

        transform.parent = _originalParent;
        _fxPowerUpsSpawnManager.ReleasePowerUpOfType(type, transform);
    }
}
