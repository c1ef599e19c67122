/*
 * Base class for pooled power-up effects: either Init overload stores the spawn manager, and
 * OnFXFinished gives this transform back to it under the given pool type.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using UnityEngine;

public class PowerUpFX : MonoBehaviour
{
    protected FXPowerUpsSpawnManager _fxPowerUpsSpawnManager;

    public virtual void Init(bool isPlayer, int deckInd, FXPowerUpsSpawnManager fxPowerUpsSpawnManager, Transform transform = null)
    {
        _fxPowerUpsSpawnManager = fxPowerUpsSpawnManager;
    }

    public virtual void Init(FXPowerUpsSpawnManager fxPowerUpsSpawnManager, PoolObjType poolObjType, Transform transform = null)
    {
        _fxPowerUpsSpawnManager = fxPowerUpsSpawnManager;
    }

    public virtual void OnFXFinished(PoolObjType type)
    {
        // A destroyed Unity component compares equal to null, so an effect that was already
        // destroyed is not released.
        if (this != null)
        {
            _fxPowerUpsSpawnManager.ReleasePowerUpOfType(type, this.transform);
        }
    }

    protected virtual void InitEffects() { }

    protected virtual void UpdateParticles() { }
}
