/*
 * Spawns and despawns ally heroes in response to GameBattleManager events, using
 * HeroSpawnManager's pooled spawn and release logic with the ALLY army.
 */
using ClashOfClickers;
using ClashOfClickers.Event;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
  public class HeroAlliesSpawnManager : HeroSpawnManager
  {
    private HeroAlliesSpawnManager()
    {
    }

    public override void Init()
    {
      base.Init();
      // The default position is the ally base, but Spawn below places heroes at a deck-based spawn
      // point instead.
      _spawnDefaultPos = GameBattleManager.Instance.AllyBasePos;
      _spawnDefaultRot = Quaternion.identity;
    }

    public void AddListeners()
    {
      GameBattleManager.Instance.OnDeadAlly -= OnDeadAllyHandler;
      GameBattleManager.Instance.OnDeadAlly += OnDeadAllyHandler;
      GameBattleManager.Instance.SpawnHeroAlly -= SpawnHeroAllyHandler;
      GameBattleManager.Instance.SpawnHeroAlly += SpawnHeroAllyHandler;
    }
    
    public void RemoveListeners()
    {
      GameBattleManager.Instance.OnDeadAlly -= OnDeadAllyHandler;
      GameBattleManager.Instance.SpawnHeroAlly -= SpawnHeroAllyHandler;
    }
    
    public void ReleaseAll()
    {
      ReleaseAll(PoolManager.Army.ALLY);
    }
    
    private void OnDeadAllyHandler(Fighter sender, System.EventArgs e)
    {
      // This is an exact type comparison, so only HeroAlly itself matches, not types derived from
      // it.
      if(sender.GetType() == typeof(HeroAlly))
      {
        Release(PoolManager.Army.ALLY, ((Hero)sender).HeroId);
      }
    }
    
    private void SpawnHeroAllyHandler(GameBattleManager sender, SpawnHeroEventArgs e)
    {
      Spawn(e.HeroId);
    }

    private void Spawn(int heroId)
    {
      // The position comes from the hero's index in the player deck, so each deck slot has its own
      // spawn point. Spawning a hero that is already in _currentHeroes makes the base Add throw.
      Spawn(PoolManager.Army.ALLY, heroId, GameBattleManager.Instance.GetHeroSpawnPoint(HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckPlayerHeroes, heroId)), _spawnDefaultRot);
    }
  }
}
