/*
 * Places crow reward objects from the pool and returns one when GameBuilderManager reports that a
 * crow has ended, matching it by the crow's Id.
 */
using UnityEngine;

using ClashOfClickers;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;

public class BuilderCrowRewardSpawnManager : SpawnManager
{
    public BuilderCrowRewardSpawnManager()
    {
    }

    public override void Init()
    {
        base.Init();
        _spawnDefaultRot = Quaternion.identity;
    }

    /// <summary>
    /// indCrow is passed to the base Spawn as the prefab index.
    /// </summary>
    public void Spawn(Vector3 spawnPosition, int indCrow)
    {
        this.Spawn(PoolObjType.BuilderCrow, spawnPosition, _spawnDefaultRot, indCrow);
    }

    public override void AddListeners()
    {
        GameBuilderManager.Instance.OnCrowEnd += this.OnCrowEndHandler;
    }

    public override void RemoveListeners()
    {
        GameBuilderManager.Instance.OnCrowEnd -= this.OnCrowEndHandler;
    }

    public override void ReleaseAll()
    {
        for (int i = _currentSpawns.Count - 1; i > -1; i--)
        {
            this.Release(PoolObjType.BuilderCrow, _currentSpawns[i]);
        }
    }

    /// <summary>
    /// Releases every spawn whose Crow component has this crowId; going from the end keeps the
    /// remaining indices valid if releasing shrinks the list.
    /// </summary>
    public void Release(int crowId)
    {
        for (int i = _currentSpawns.Count - 1; i > -1; i--)
        {
            if (_currentSpawns[i].GetComponent<Crow>().Id == crowId)
                this.Release(PoolObjType.BuilderCrow, _currentSpawns[i]);
        }
    }

    private void OnCrowEndHandler(Crow sender, CrowEndEventArgs e)
    {
        this.Release(e.CrowID);
    }
}
