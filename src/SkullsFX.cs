/*
 * Reparents a pooled skull effect under the Transform given to Init and remembers its previous
 * parent. OnFXFinished restores that parent before releasing the effect to the pool.
 */
using ClashOfClickers.Pooling;
using UnityEngine;

public class SkullsFX : PowerUpFX
{
    Transform _originalParent;

    public override void Init(ClashOfClickers.Managers.FXPowerUpsSpawnManager fxPowerUpsSpawnManager, PoolObjType poolObjType, Transform parent = null)
    {
        base.Init(fxPowerUpsSpawnManager, poolObjType, null);
        _originalParent = transform.parent;
        transform.parent = parent;
    }

    public override void OnFXFinished(PoolObjType type)
    {
        transform.parent = _originalParent;
        base.OnFXFinished(type);
    }
}
