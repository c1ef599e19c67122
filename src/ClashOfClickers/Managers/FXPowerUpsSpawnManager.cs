/*
 * Shows pooled visual effects for battle power-ups, resurrections and heroes standing in a healing
 * pond, driven by events from PowerupManager, GameBattleManager and the allies spawn manager. Init
 * must run before AddListeners, because the handlers use the dictionary and list that Init
 * creates. Every spawn goes through SpawnObjectOfType, which records the transform's pool type so
 * ReleaseAll can return the object later. ReleasePowerUpOfType releases a single effect. Healing
 * and pond effects also start screen masks through PondMaskController, and a mixed mask is added
 * while both are active.
 */
using System;
using System.Collections.Generic;
using ClashOfClickers.Pooling;
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
  public class FXPowerUpsSpawnManager : SpawnManager
  {
    /// <summary>
    /// Maps each live effect transform to the pool type it was taken from, since Release needs that
    /// type to find the pool object. If a transform is still a key, the next Add in
    /// SpawnObjectOfType throws, so release paths must remove it.
    /// </summary>
    private Dictionary<Transform, PoolObjType> _poolObjTransformDictionary;
    /// <summary>
    /// Hero-following healing effects, searched by position when a hero leaves a pond.
    /// </summary>
    private List<Transform> _healingTransforms;

    /// <summary>
    /// Mask names are the enum member names, so the same strings are used to start and to stop each
    /// mask.
    /// </summary>
    private static readonly string HealingFXName = PoolObjType.HealingFX.ToString();
    private static readonly string PondFXName = PoolObjType.PondFXAlly.ToString();
    private const string HealingAndPondFXName = "HealingAndPondFX";

    public FXPowerUpsSpawnManager()
    {
    }

    public override void Init()
    {
      base.Init();
      _poolObjTransformDictionary = new Dictionary<Transform, PoolObjType>();
      _healingTransforms = new List<Transform>();
    }

    public override void AddListeners()
    {
      // Removing before adding keeps each handler subscribed once, even if AddListeners runs
      // twice.
      PowerupManager.Instance.OnPowerupSpawn -= OnPowerUpSpawnHandler;
      PowerupManager.Instance.OnPowerupSpawn += OnPowerUpSpawnHandler;
      GameBattleManager.Instance.AlliesSpawnManager.OnResurrectedWarriorSpawn -= SpawnResurrectSpawnPointFX;
      GameBattleManager.Instance.AlliesSpawnManager.OnResurrectedWarriorSpawn += SpawnResurrectSpawnPointFX;
      GameBattleManager.Instance.OnHeroEnterHealingPond -= OnHeroEnterHealingPondHandler;
      GameBattleManager.Instance.OnHeroEnterHealingPond += OnHeroEnterHealingPondHandler;
      GameBattleManager.Instance.OnHeroExitHealingPond -= OnHeroExitHealingPondHandler;
      GameBattleManager.Instance.OnHeroExitHealingPond += OnHeroExitHealingPondHandler;
    }

    public override void RemoveListeners()
    {
      PowerupManager.Instance.OnPowerupSpawn -= OnPowerUpSpawnHandler;
      GameBattleManager.Instance.AlliesSpawnManager.OnResurrectedWarriorSpawn -= SpawnResurrectSpawnPointFX;
      GameBattleManager.Instance.OnHeroEnterHealingPond -= OnHeroEnterHealingPondHandler;
      GameBattleManager.Instance.OnHeroExitHealingPond -= OnHeroExitHealingPondHandler;
    }

    public override void ReleaseAll()
    {
      // Walks backward because Release removes the transform from _currentSpawns during the loop.
      for (var i = _currentSpawns.Count - 1; i > -1; i--)
      {
        PoolObjType poolObjType;
        _poolObjTransformDictionary.TryGetValue(_currentSpawns[i], out poolObjType);
        if (poolObjType != PoolObjType.None)
        {
          Release(poolObjType, _currentSpawns[i]);
        }
      }

      _poolObjTransformDictionary.Clear();
      _currentSpawns.Clear();
    }

    public void ReleasePowerUpOfType(PoolObjType type, Transform transform)
    {
      // Both sides' ponds start the masks (OnPowerUpSpawnHandler), so both stop them, by the mask
      // name they were started under.
      bool isPond = type == PoolObjType.PondFXAlly || type == PoolObjType.PondFXEnemy;
      // Healing effects stop HealingFXName and pond effects stop PondFXName, and either one also
      // ends the mixed mask if it is running. Meteor and resurrect types skip the masks entirely.
      if (isPond || type == PoolObjType.HealingPondFXAlly || type == PoolObjType.HealingFXEnemy)
      {
        if (PondMaskController.Instance.IsMaskActive(HealingAndPondFXName))
        {
          PondMaskController.Instance.StopPondMask(HealingAndPondFXName);
        }

        PondMaskController.Instance.StopPondMask(isPond ? PondFXName : HealingFXName);
      }

      // The key is dropped first, so this transform can be added again when the pool hands it out
      // later.
      _poolObjTransformDictionary.Remove(transform);
      Release(type, transform);
    }

    private void OnPowerUpSpawnHandler(PowerupManager sender, Event.PowerupManagerEventArgs e)
    {
      switch (e.PowerUp)
      {
        case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
          // Healing passes the pond mask as the restricted one and pond passes healing, so
          // whichever arrives second also starts the mixed mask.
          ConfigurePondMask(HealingFXName, BattleData.Instance.HealingGlowColors, PondFXName);
          SpawnBattlePositionPowerUp(e.IsPlayer ? PoolObjType.HealingPondFXAlly : PoolObjType.HealingFXEnemy, e.PowerupPosition, e.IsPlayer, e.DeckInd);
          break;
        case PowerupManager.PowerupList.METEOR_POWERUP:
          SpawnBattlePositionPowerUp(e.IsPlayer ? PoolObjType.MeteorFXAlly : PoolObjType.MeteorFXEnemy, e.PowerupPosition, e.IsPlayer, e.DeckInd);
          break;
        case PowerupManager.PowerupList.POND_POISON_POWERUP:
          ConfigurePondMask(PondFXName, BattleData.Instance.PondGlowColors, HealingFXName);
          SpawnBattlePositionPowerUp(e.IsPlayer ? PoolObjType.PondFXAlly : PoolObjType.PondFXEnemy, e.PowerupPosition, e.IsPlayer, e.DeckInd);
          break;
        case PowerupManager.PowerupList.RESURRECTION_POWERUP:
          // This spawns only the zone effect; the spawn-point effect comes separately from
          // OnResurrectedWarriorSpawn.
          SpawnResurrectZone(e.IsPlayer ? PoolObjType.ResurrectFXAlly : PoolObjType.ResurrectFXEnemy, e.PowerupPosition, e.IsPlayer, e.DeckInd);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Example: a pond mask is running when a healing power-up arrives, so restrictedMask is
    /// PondFXName and IsMaskActive is true. HealingAndPondFX then starts with the mixed colours
    /// before the healing mask starts.
    /// </summary>
    private void ConfigurePondMask(string newMask, BattleData.MaskGlowColor[] newGlowColors, string restrictedMask)
    {
      if (PondMaskController.Instance.IsMaskActive(restrictedMask))
      {
        PondMaskController.Instance.StartPondMask(HealingAndPondFXName, BattleData.Instance.MixedPondAndHealingGlowColors);
      }

      PondMaskController.Instance.StartPondMask(newMask, newGlowColors);
    }

    private void SpawnResurrectSpawnPointFX(Vector3 position)
    {
      var poolObj = SpawnObjectOfType(PoolObjType.ResurrectSpawnPointFX, position);
      poolObj.Obj.GetComponent<PowerUpFX>().Init(this, PoolObjType.ResurrectSpawnPointFX, null);
    }

    private void OnHeroEnterHealingPondHandler(Fighter sender, EventArgs e)
    {
      // The effect is initialised with the hero's transform as parent, so its position tracks the
      // hero, and the exit handler relies on that.
      _healingTransforms.Add((SpawnFighterFollowPowerUp(PoolObjType.HealingFX, sender.MyTransform).Obj.transform));
    }

    private void OnHeroExitHealingPondHandler(Fighter sender, EventArgs e)
    {
      // Matches on x and y only, by casting both positions to Vector2. If no effect matches, Find
      // returns null, nothing is finished, and removing null leaves the list unchanged.
      var healingTransform = _healingTransforms.Find(t => (Vector2)t.transform.position == (Vector2)sender.MyTransform.position);
      if (healingTransform != null)
        healingTransform.GetComponent<PowerUpFX>().OnFXFinished(PoolObjType.HealingFX);
      _healingTransforms.Remove(healingTransform);
    }

    private PoolObj SpawnBattlePositionPowerUp(PoolObjType type, Vector3 position, bool isPlayer, int deckInd)
    {
      var poolObj = SpawnObjectOfType(type, position);
      poolObj.Obj.GetComponent<PowerUpFX>().Init(isPlayer, deckInd, this, null);
      return poolObj;
    }

    /// <summary>
    /// Forwards to SpawnBattlePositionPowerUp with the same arguments.
    /// </summary>
    private void SpawnResurrectZone(PoolObjType type, Vector3 position, bool isPlayer, int deckInd)
    {
      SpawnBattlePositionPowerUp(type, position, isPlayer, deckInd);
    }

    private PoolObj SpawnFighterFollowPowerUp(PoolObjType type, Transform parent)
    {
      var poolObj = SpawnObjectOfType(type, parent.position);
      poolObj.Obj.GetComponent<PowerUpFX>().Init(this, type, parent);
      return poolObj;
    }

    private PoolObj SpawnObjectOfType(PoolObjType type, Vector3 position)
    {
      // The base Spawn also adds the transform to _currentSpawns, so the effect is tracked in both
      // collections.
      var poolObj = Spawn(type, position, Quaternion.identity);
      _poolObjTransformDictionary.Add(poolObj.Obj.transform, type);
      return poolObj;
    }
  }
}
