/*
 * Places a builder effect at its position plus a serialized offset in Init, and on finish hands
 * its transform and pool type back to FXBuilderSpawnManager; each Init call adds the offset again.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using UnityEngine;
using UnityEngine.UI;

public class BuilderFX : MonoBehaviour
{
    [SerializeField]
    private Vector3 _offsetPos;

    private FXBuilderSpawnManager _fxBuilderSpawnManager;

    public void Init(FXBuilderSpawnManager fxBuilderSpawnManager)
    {
        _fxBuilderSpawnManager = fxBuilderSpawnManager;
        transform.position = transform.position + _offsetPos;
    }

    public void WhenFinishFX(PoolObjType type)
    {
        _fxBuilderSpawnManager.ReleaseFX(type, transform);
    }
}
