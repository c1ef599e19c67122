/*
 * Base for pool-backed spawners. Spawn takes a free object from PoolManager, places and activates
 * it, marks it used and tracks its transform in _currentSpawns, and Release reverses each of those
 * steps.
 */
using System.Collections.Generic;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
  public abstract class SpawnManager : MonoBehaviour
  {
    protected List<Transform> _currentSpawns = new List<Transform>();
    protected Vector3 _spawnDefaultPos = Vector3.zero;
    protected Quaternion _spawnDefaultRot = Quaternion.identity;

    protected SpawnManager()
    {
    }

    public virtual void Init()
    {
    }

    public abstract void AddListeners();
    
    public abstract void RemoveListeners();
    
    public List<Transform> GetCurrentSpawns()
    {
      return _currentSpawns;
    }
    
    public virtual void ReleaseAll()
    {
      // Only forgets the tracked transforms; objects are not deactivated or returned to the pool
      // here.
      _currentSpawns.Clear();
    }

    protected virtual PoolObj Spawn(PoolObjType type, Vector3 spawnPos, Quaternion spawnRot, int indPrefab = -1)
    {
      var poolOj = PoolManager.Instance.GetFreeObj(type, indPrefab);
      // Position and rotation are set before SetActive, so the object is enabled already in place.
      poolOj.Obj.transform.position = spawnPos;
      poolOj.Obj.transform.rotation = spawnRot;
      poolOj.Obj.SetActive(true);
      poolOj.UseObj();
      _currentSpawns.Add(poolOj.Obj.transform);
      return poolOj;
    }
    
    protected virtual void Release(PoolObjType type, Transform p)
    {
      p.gameObject.SetActive(false);
      // The pool object is found by instance id. If none matches, the transform is still
      // deactivated and untracked.
      PoolObj poolObj = PoolManager.Instance.GetObjById(type, p.gameObject.GetInstanceID());
      if (poolObj != null)
      {
        poolObj.UnuseObj();
      }
      _currentSpawns.Remove(p);
    }
  }
}
