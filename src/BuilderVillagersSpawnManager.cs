/*
 * Spawns villagers from the pool at given positions and keeps a typed list of their
 * BuilderVillager components next to the base list of transforms. The overridden Spawn and Release
 * keep that list in step, so SpawnAll and ReleaseAll both update it.
 */
using UnityEngine;
using System.Collections.Generic;

using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;

using TaldeNor.DesignPatterns;

public class BuilderVillagersSpawnManager : SpawnManager
{

    /// <summary>
    /// Live BuilderVillager components, added in Spawn and removed in Release.
    /// </summary>
    protected List<BuilderVillager> _currentBuilderVillagersSpawns = new List<BuilderVillager>();

    public BuilderVillagersSpawnManager()
    {
    }

    public override void Init()
    {
        base.Init();
        _spawnDefaultRot = Quaternion.identity;
    }

    /// <summary>
    /// Spawns one villager per position, in list order; an empty list spawns none.
    /// </summary>
    public void SpawnAll(List<Vector3> spawnPositions)
    {
        foreach (Vector3 posSpawn in spawnPositions)
        {
            this.Spawn(PoolObjType.Villager, posSpawn, _spawnDefaultRot);
        }

    }

    public override void AddListeners()
    {

    }

    public override void RemoveListeners()
    {

    }

    override public void ReleaseAll()
    {
        for (int i = _currentSpawns.Count - 1; i >= 0; i--)
        {
            this.Release(PoolObjType.Villager, _currentSpawns[i].transform);
        }
        _currentSpawns.Clear();
    }

    /// <summary>
    /// Returns the live list itself, not a copy, so callers see later spawns and releases.
    /// </summary>
    public List<BuilderVillager> GetCurrentBuilderVillagersSpawns()
    {
        return _currentBuilderVillagersSpawns;
    }

    protected override PoolObj Spawn(PoolObjType type, Vector3 spawnPos, Quaternion spawnRot, int indPrefab = -1)
    {
        PoolObj objPool = base.Spawn(type, spawnPos, spawnRot, indPrefab);
        this._currentBuilderVillagersSpawns.Add(objPool.Obj.GetComponent<BuilderVillager>());
        return objPool;
    }

    protected override void Release(PoolObjType type, Transform p)
    {
        base.Release(type, p);
        BuilderVillager builderVillager = p.GetComponent<BuilderVillager>();
        _currentBuilderVillagersSpawns.Remove(builderVillager);
    }
}
