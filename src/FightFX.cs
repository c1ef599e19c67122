/*
 * Battle effect that, when finished, re-centres between its fighters instead of returning to the
 * pool.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using UnityEngine;

public class FightFX : FinishFX
{
    public override void WhenFinishFX(PoolObjType type)
    {
        SetPosition();
    }
}
