/*
 * Positions a pooled battle effect and returns it to FXBattleSpawnManager when finished. Init
 * stores the manager and optional fighters, then SetPosition puts the effect at the midpoint of
 * the first two fighters with random jitter, or keeps its position when there are none, and adds
 * the serialized offset.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using UnityEngine;
using UnityEngine.UI;

public class FinishFX : MonoBehaviour
{
    [SerializeField]
    private Vector3 _offsetPos;
    [SerializeField]
    private bool _offsetZFixed = false;
    [HideInInspector]
    public Fighter[] warriors;
    [SerializeField]
    private float _randomAmplitudeFactorOffset;

    protected FXBattleSpawnManager _fxBattleSpawnManager;
    protected Vector3 _halfPos;

    public void Init(FXBattleSpawnManager fxBattleSpawnManager, Fighter[] warriors = null)
    {
        _fxBattleSpawnManager = fxBattleSpawnManager;
        this.warriors = warriors;
        SetPosition();
    }

    public void SetPosition()
    {
        if (warriors != null)
        {
            // Needs at least two fighters whenever the array is set.
            _halfPos = warriors[0].transform.position + warriors[1].transform.position;
            _halfPos = _halfPos / 2;
            // Jitter reaches half the factor each way: a factor of 1 shifts x and y by -0.5 to
            // 0.5.
            _halfPos.x += _randomAmplitudeFactorOffset * (Random.value - 0.5f);
            _halfPos.y += _randomAmplitudeFactorOffset * (Random.value - 0.5f);
            transform.position = _halfPos;
        }
        Vector3 offsetPos = transform.position;
        offsetPos += _offsetPos;
        // With this set, z becomes the offset's z instead of position plus offset.
        if (_offsetZFixed)
        {
            offsetPos.z = _offsetPos.z;
        }
        transform.position = offsetPos;
    }

    public virtual void WhenFinishFX(PoolObjType type)
    {
        _fxBattleSpawnManager.ReleaseFX(type, transform);
    }
}
