/*
 * Moves builder allies of three archetypes between the ship and the building, reusing an ally
 * already walking the other way before drawing a new one from the pool. Init reads each
 * archetype's spawn point from BuilderScreenController and creates two lists per archetype, one
 * for allies heading to the ship and one for allies heading to the building. Init must run before
 * any spawn or listener call. Boarding and cancel events from GameBuilderManager return allies to
 * the pool and remove them from both lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using ClashOfClickers.UI;

public class BuilderAlliesSpawnManager : SpawnManager
{
    /// <summary>
    /// Spawn point for each archetype, copied once in Init, so later changes on the screen
    /// controller are not picked up.
    /// </summary>
    private Vector3 _spawnADefaultPos;
    private Vector3 _spawnBDefaultPos;
    private Vector3 _spawnCDefaultPos;

    /// <summary>
    /// Allies walking toward the ship, keyed by pool type, oldest first; index 0 is the first one
    /// SpawnTowardsBuilding turns around.
    /// </summary>
    private Dictionary<PoolObjType, List<BuilderAlly>> _builderAllyTowardsShip;
    private Dictionary<PoolObjType, List<BuilderAlly>> _builderAllyTowardsBuilding;
    /// <summary>
    /// Shared scratch reference that holds the opposite-direction list between the lookup and the
    /// reuse step in both spawn methods.
    /// </summary>
    private List<BuilderAlly> _cachedBuilderAllyList = null;

    public BuilderAlliesSpawnManager()
    {
    }

    public override void Init()
    {
        _spawnADefaultPos = BuilderScreenController.ScreenController.InitialASpawnPosition;
        _spawnBDefaultPos = BuilderScreenController.ScreenController.InitialBSpawnPosition;
        _spawnCDefaultPos = BuilderScreenController.ScreenController.InitialCSpawnPosition;

        _builderAllyTowardsShip = new Dictionary<PoolObjType, List<BuilderAlly>>();
        _builderAllyTowardsShip.Add(PoolObjType.BuilderAllyA, new List<BuilderAlly>());
        _builderAllyTowardsShip.Add(PoolObjType.BuilderAllyB, new List<BuilderAlly>());
        _builderAllyTowardsShip.Add(PoolObjType.BuilderAllyC, new List<BuilderAlly>());

        _builderAllyTowardsBuilding = new Dictionary<PoolObjType, List<BuilderAlly>>();
        _builderAllyTowardsBuilding.Add(PoolObjType.BuilderAllyA, new List<BuilderAlly>());
        _builderAllyTowardsBuilding.Add(PoolObjType.BuilderAllyB, new List<BuilderAlly>());
        _builderAllyTowardsBuilding.Add(PoolObjType.BuilderAllyC, new List<BuilderAlly>());

        _spawnDefaultRot = Quaternion.identity;
    }

    public override void AddListeners()
    {
        // Removing before adding keeps a single subscription even when AddListeners is called more
        // than once.
        GameBuilderManager.Instance.OnBoardBuilderAlly -= this.OnBoardBuilderAllyHandler;
        GameBuilderManager.Instance.OnBoardBuilderAlly += this.OnBoardBuilderAllyHandler;

        GameBuilderManager.Instance.OnAllUnitsUnProduced -= this.OnCancelBuilderAllyHandler;
        GameBuilderManager.Instance.OnAllUnitsUnProduced += this.OnCancelBuilderAllyHandler;
    }

    public override void RemoveListeners()
    {
        GameBuilderManager.Instance.OnBoardBuilderAlly -= this.OnBoardBuilderAllyHandler;
        GameBuilderManager.Instance.OnAllUnitsUnProduced -= this.OnCancelBuilderAllyHandler;
    }

    /// <summary>
    /// arquetype must be BuilderAllyA, B or C, the keys created in Init. Example: with allies x and
    /// y heading to the building, a call reverses x, moves it into the ship list and leaves y; a
    /// new ally is spawned at the archetype's point and sent forward only when that list is empty.
    /// </summary>
    public void SpawnTowardsShip(PoolObjType arquetype)
    {
        _builderAllyTowardsBuilding.TryGetValue(arquetype, out _cachedBuilderAllyList);

        if (_cachedBuilderAllyList.Count > 0)
        {
            _builderAllyTowardsShip[arquetype].Add(_cachedBuilderAllyList[0]);
            _cachedBuilderAllyList[0].RevertPath();
            _builderAllyTowardsBuilding[arquetype].RemoveAt(0);
        }
        else
        {
            PoolObj pObj = null;

            if (arquetype == PoolObjType.BuilderAllyA)
            {
                pObj = this.Spawn(arquetype, _spawnADefaultPos, _spawnDefaultRot);
            }
            else if (arquetype == PoolObjType.BuilderAllyB)
            {
                pObj = this.Spawn(arquetype, _spawnBDefaultPos, _spawnDefaultRot);
            }
            else if (arquetype == PoolObjType.BuilderAllyC)
            {
                pObj = this.Spawn(arquetype, _spawnCDefaultPos, _spawnDefaultRot);
            }

            _builderAllyTowardsShip[arquetype].Add(pObj.Obj.GetComponent<BuilderAlly>());
            pObj.Obj.GetComponent<BuilderAlly>().MoveForward();
        }
    }

    /// <summary>
    /// Mirror of SpawnTowardsShip: turns around the oldest ally heading to the ship, or spawns a
    /// new one and sends it backwards.
    /// </summary>
    public void SpawnTowardsBuilding(PoolObjType arquetype)
    {
        _builderAllyTowardsShip.TryGetValue(arquetype, out _cachedBuilderAllyList);

        if (_cachedBuilderAllyList.Count > 0)
        {
            _builderAllyTowardsBuilding[arquetype].Add(_cachedBuilderAllyList[0]);
            _cachedBuilderAllyList[0].RevertPath();
            _builderAllyTowardsShip[arquetype].RemoveAt(0);
        }
        else
        {
            PoolObj pObj = null;

            if (arquetype == PoolObjType.BuilderAllyA)
            {
                pObj = this.Spawn(arquetype, _spawnADefaultPos, _spawnDefaultRot);
            }
            else if (arquetype == PoolObjType.BuilderAllyB)
            {
                pObj = this.Spawn(arquetype, _spawnBDefaultPos, _spawnDefaultRot);
            }
            else if (arquetype == PoolObjType.BuilderAllyC)
            {
                pObj = this.Spawn(arquetype, _spawnCDefaultPos, _spawnDefaultRot);
            }

            _builderAllyTowardsBuilding[arquetype].Add(pObj.Obj.GetComponent<BuilderAlly>());
            pObj.Obj.GetComponent<BuilderAlly>().MoveBackwards();
        }
    }

    override public void ReleaseAll()
    {
        // Walks backwards over the spawned transforms and releases each as a BuilderAlly, which
        // also removes it from the direction lists.
        for (int i = _currentSpawns.Count - 1; i >= 0; i--)
        {
            this.ReleaseBuilderUnit(_currentSpawns[i].GetComponent<BuilderAlly>());
        }
        _currentSpawns.Clear();
    }

    private void OnBoardBuilderAllyHandler(BuilderUnits sender, EventArgs e)
    {
        ReleaseBuilderUnit(sender);
    }

    /// <summary>
    /// The recovered resource amount is ignored; cancelling all production returns every ally to
    /// the pool.
    /// </summary>
    private void OnCancelBuilderAllyHandler(CocDouble resources1Recovered)
    {
        ReleaseAll();
    }

    /// <summary>
    /// Maps the unit's type to its pool type, returns the unit to the pool and removes it from both
    /// direction lists, since it may be in either; a type outside the three ally types does
    /// nothing.
    /// </summary>
    private void ReleaseBuilderUnit(BuilderUnits u)
    {
        switch (u.Type)
        {
            case BuilderUnits.UnitType.BuilderAllyA:
                this.Release(PoolObjType.BuilderAllyA, u.transform);
                _builderAllyTowardsShip[PoolObjType.BuilderAllyA].Remove(u as BuilderAlly);
                _builderAllyTowardsBuilding[PoolObjType.BuilderAllyA].Remove(u as BuilderAlly);
                break;
            case BuilderUnits.UnitType.BuilderAllyB:
                this.Release(PoolObjType.BuilderAllyB, u.transform);
                _builderAllyTowardsShip[PoolObjType.BuilderAllyB].Remove(u as BuilderAlly);
                _builderAllyTowardsBuilding[PoolObjType.BuilderAllyB].Remove(u as BuilderAlly);
                break;
            case BuilderUnits.UnitType.BuilderAllyC:
                this.Release(PoolObjType.BuilderAllyC, u.transform);
                _builderAllyTowardsShip[PoolObjType.BuilderAllyC].Remove(u as BuilderAlly);
                _builderAllyTowardsBuilding[PoolObjType.BuilderAllyC].Remove(u as BuilderAlly);
                break;
        }
    }
}
