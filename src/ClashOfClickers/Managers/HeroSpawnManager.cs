/*
 * Base for the ally and enemy hero managers. It positions pooled hero objects, calls their
 * OnSpawn, and keeps live heroes in a dictionary keyed by hero id plus a list for iteration.
 * Release deactivates the pooled object and drops it from both collections.
 */
using System.Collections.Generic;
using ClashOfClickers.Event;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
  public abstract class HeroSpawnManager : MonoBehaviour
  {
    protected float _lastUpdateT;
    /// <summary>
    /// Must stay in step with _currentHeroesValues, so every add and remove touches both.
    /// </summary>
    protected Dictionary<int, Fighter> _currentHeroes = new Dictionary<int, Fighter>();
    protected List<Fighter> _currentHeroesValues = new List<Fighter>();
    protected Vector3 _spawnDefaultPos = Vector3.zero;
    protected Quaternion _spawnDefaultRot = Quaternion.identity;

    protected HeroSpawnManager()
    {
    }

    public virtual void Init()
    {
      _lastUpdateT = 0f;
    }

    public List<Fighter> GetCurrentHeroes()
    {
      // Returns the live list itself, so callers see later spawns and releases.
      return _currentHeroesValues;
    }

    public Fighter GetHero(int heroId)
    {
      Fighter fighter = null;
      _currentHeroes.TryGetValue(heroId, out fighter);
      return fighter;
    }
    
    protected void Spawn(PoolManager.Army army, int heroId, Vector3 spawnPos, Quaternion spawnRot)
    {
      // If the pool has no object for this army and id, the call does nothing.
      Transform fighter = PoolManager.Instance.GetHeroInGame(army, heroId);
      if (fighter != null)
      {
        fighter.position = spawnPos;
        fighter.rotation = spawnRot;
        Fighter f = fighter.GetComponent<Fighter>();
        f.OnSpawn();
        _currentHeroes.Add(heroId, f);
        _currentHeroesValues.Add(f);
      }
    }

    protected void Release(PoolManager.Army army, int heroId)
    {
      Transform fighter = PoolManager.Instance.GetHeroInGame(army, heroId);
      if (fighter != null)
      {
        fighter.gameObject.SetActive(false);
        _currentHeroes.Remove(heroId);
        _currentHeroesValues.Remove(fighter.GetComponent<Fighter>());
      }
    }

    protected void ReleaseAll(PoolManager.Army army)
    {
      // The keys are copied first because Release removes entries from _currentHeroes while the
      // loop runs.
      List<int> currentHeroesIDs = new List<int>(_currentHeroes.Keys);
      for (int i = 0; i < currentHeroesIDs.Count; i++)
      {
        Release(army, currentHeroesIDs[i]);
      }
      _currentHeroes.Clear();
      _currentHeroesValues.Clear();
    }
  }
}
