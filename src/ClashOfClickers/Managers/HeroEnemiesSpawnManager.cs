/*
 * Spawns and despawns enemy heroes on GameBattleManager events through HeroSpawnManager with the
 * ENEMY army, placing each one at a random enemy spawn point and sounding a horn.
 */
using ClashOfClickers;
using ClashOfClickers.Event;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;
using UnityEngine;

namespace ClashOfClickers.Managers
{
  public class HeroEnemiesSpawnManager : HeroSpawnManager
  {
    private HeroEnemiesSpawnManager()
    {
    }

    public override void Init()
    {
      base.Init();
      _spawnDefaultPos = GameBattleManager.Instance.EnemyBasePos;
      _spawnDefaultRot = Quaternion.identity;
    }

    public void AddListeners()
    {
      GameBattleManager.Instance.OnDeadEnemy -= OnDeadEnemyHandler;
      GameBattleManager.Instance.OnDeadEnemy += OnDeadEnemyHandler;
      GameBattleManager.Instance.SpawnHeroEnemy -= SpawnHeroEnemyHandler;
      GameBattleManager.Instance.SpawnHeroEnemy += SpawnHeroEnemyHandler;
    }

    public void RemoveListeners()
    {
      GameBattleManager.Instance.OnDeadEnemy -= OnDeadEnemyHandler;
      GameBattleManager.Instance.SpawnHeroEnemy -= SpawnHeroEnemyHandler;
    }

    public void ReleaseAll()
    {
      ReleaseAll(PoolManager.Army.ENEMY);
    }

    private void OnDeadEnemyHandler(Fighter sender, System.EventArgs e)
    {
      // The is check also matches types derived from HeroEnemy.
      if (sender is HeroEnemy)
      {
        Release(PoolManager.Army.ENEMY, ((Hero)sender).HeroId);
      }
    }

    private void SpawnHeroEnemyHandler(GameBattleManager sender, SpawnHeroEventArgs e)
    {
      // Only heroes found in the enemy deck spawn. The entry is cast to HeroDeckEnemy, so any
      // other deck entry type throws InvalidCastException.
      var heroDeck = HeroesManager.Instance.GetHeroInDeck(HeroesManager.Instance.DeckEnemyHeroes, e.HeroId);
      if (heroDeck != null)
      {
        Spawn(((HeroDeckEnemy)heroDeck).HeroId);
      }
    }

    private void Spawn(int heroId)
    {
      Spawn(PoolManager.Army.ENEMY, heroId, GameBattleManager.Instance.EnemyRandomSpwanPoint, _spawnDefaultRot);
      // The horn plays whenever this runs, even when the pool had no object for the hero and
      // nothing was spawned.
      AudioManager.Instance.PlayAudio(Sounds.EnemyHorn, false, 1f, 0f);
    }
  }
}
