/*
 * Specializes Warrior for the opposing side. Stats come from the economy's enemy level and are
 * scaled by the enemy modifier arrays, and every side-dependent query targets the ally side of
 * GameBattleManager. Ally deaths clear a matching aim or attacker entry, and its own death is
 * reported through NotifyDeadEnemy.
 */
using System;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers
{
  public sealed class WarriorEnemy : Warrior
  {
    #region AI Overriden Methods

    protected override void AddListeners()
    {
      base.AddListeners();

      // Unsubscribing before subscribing keeps a handler from being attached twice when listeners
      // are added again.
      _gameBattleManagerInstance.OnDeadAlly -= OnDeadAllyHandler;
      _gameBattleManagerInstance.OnDeadAlly += OnDeadAllyHandler;

      Singleton<BehaviourModifiersManager>.Instance.OnSpeedEnemyModifier -= OnSpeedEnemyModifierHandler;
      Singleton<BehaviourModifiersManager>.Instance.OnSpeedEnemyModifier += OnSpeedEnemyModifierHandler;

      Singleton<BehaviourModifiersManager>.Instance.OnLifeEnemyModifier -= OnLifeEnemyModifierHandler;
      Singleton<BehaviourModifiersManager>.Instance.OnLifeEnemyModifier += OnLifeEnemyModifierHandler;

      Singleton<BehaviourModifiersManager>.Instance.OnDamageEnemyModifier -= OnDamageEnemyModifierHandler;
      Singleton<BehaviourModifiersManager>.Instance.OnDamageEnemyModifier += OnDamageEnemyModifierHandler;

      Singleton<BehaviourModifiersManager>.Instance.OnLifeZoneInstantAllEnemy -= OnLifeZoneInstantAllWarriorsHandler;
      Singleton<BehaviourModifiersManager>.Instance.OnLifeZoneInstantAllEnemy += OnLifeZoneInstantAllWarriorsHandler;
    }

    protected override void RemoveListeners()
    {
      base.RemoveListeners();

      // With no battle manager reference, the modifier events are not unsubscribed either.
      if (_gameBattleManagerInstance != null)
      {
        _gameBattleManagerInstance.OnDeadAlly -= OnDeadAllyHandler;
        Singleton<BehaviourModifiersManager>.Instance.OnSpeedEnemyModifier -= OnSpeedEnemyModifierHandler;
        Singleton<BehaviourModifiersManager>.Instance.OnLifeEnemyModifier -= OnLifeEnemyModifierHandler;
        Singleton<BehaviourModifiersManager>.Instance.OnDamageEnemyModifier -= OnDamageEnemyModifierHandler;
        Singleton<BehaviourModifiersManager>.Instance.OnLifeZoneInstantAllEnemy -= OnLifeZoneInstantAllWarriorsHandler;
      }
    }

    protected override void Init()
    {
      base.Init();

      // Enemy stats use EconomyManager.EnemyLevel rather than the user's unit level.
      int level = Singleton<EconomyManager>.Instance.EnemyLevel;
      DocUnitStats unitStats = Singleton<EconomyManager>.Instance.GetWarriorStats(level, GetType());

      // Damage is scaled straight from the stat row by this archetype's enemy modifier, e.g. 10
      // with 0.5 gives 15.
      _damage = unitStats.Damage * (1 + Singleton<BehaviourModifiersManager>.Instance.DamageEnemyUnitsModifierValues[(int)_arquetype]);
      _damageModifier = EconomyManager.GlobalParameters.DamageModifier;
      _defenseModifier = EconomyManager.GlobalParameters.DefenseModifier;

      _initialHP = unitStats.Hp;
      _hp = _initialHP * (1 + Singleton<BehaviourModifiersManager>.Instance.LifeEnemyUnitsModifierValues[(int)_arquetype]);
      // Max HP equals the boosted HP, so the life modifier sets the cap too.
      _maxHp = _hp;

      _initialUnitSpeed = EconomyManager.GlobalParameters.MovementSpeed;
      _unitSpeed = _initialUnitSpeed * (1 + Singleton<BehaviourModifiersManager>.Instance.SpeedEnemyUnitsModifierValues[(int)_arquetype]);

      tag = "EnemyUnit";

      _spriteControl.SelfAnimator.runtimeAnimatorController = Singleton<UnitAssetsManager>.Instance.GetEnemyBattleAnimatorController((int)Arquetype);

      // The searching state is assigned to _currentState directly, without going through
      // ChangeState.
      _currentState = Singleton<AIManager>.Instance.SearchingState;
    }

    protected override bool IsDefenseArea(Vector3 pos)
    {
      // Mirrors WarriorAlly: defense is the enemy area and offense the ally area.
      return _gameBattleManagerInstance.IsEnemyArea(pos);
    }

    protected override bool IsOffensiveArea(Vector3 pos)
    {
      return _gameBattleManagerInstance.IsAllyArea(pos);
    }

    protected override Vector3 GetDefenseBase()
    {
      return _gameBattleManagerInstance.EnemyBasePos;
    }

    protected override Vector3 GetOffensiveBase()
    {
      // Enemies march toward the ally base.
      return _gameBattleManagerInstance.AllyBasePos;
    }

    protected override List<Fighter> GetAllWarriorOpponentSpawned()
    {
      return _gameBattleManagerInstance.WarriorAlliesSpawned;
    }

    protected override List<Fighter> GetAllHeroOpponentSpawned()
    {
      return _gameBattleManagerInstance.HeroAlliesSpawned;
    }

    protected override void Dead()
    {
      base.Dead();
      // Base death handling runs first, then the manager is told an enemy died.
      _gameBattleManagerInstance.NotifyDeadEnemy(this);
    }

    protected override void EndedBattle()
    {
      // The enemy passes false to EndGame, the ally true.
      _gameBattleManagerInstance.EndGame(false);
    }

    protected override void UpdateParameters()
    {
      // Powerups use the enemy healing value and the enemy life zone values.
      ApplyPowerups(Singleton<BehaviourModifiersManager>.Instance.HealingTroopsEnemyModifierValue, Singleton<BehaviourModifiersManager>.Instance.LifeEnemyZoneModifierValues, false);
    }

    protected override Vector3 SetNewTargetIfHeroIsInBattle(Vector3 target)
    {
      // Passes the enemy heroes, this warrior's own side, when adjusting the target.
      return CalculateMoveDirection(target, Singleton<GameBattleManager>.Instance.HeroEnemiesSpawned);
    }

    protected override bool NoWarriorOpponentToSpawn()
    {
      // True only when all three ally remaining counters are zero.
      return _gameBattleManagerInstance.AlliesRemainingA == 0 && _gameBattleManagerInstance.AlliesRemainingB == 0 && _gameBattleManagerInstance.AlliesRemainingC == 0;
    }

    protected override void SetGoalPosition()
    {
      // The goal comes from GetAllyBaseRandom on the battle manager.
      _targetPosition = _gameBattleManagerInstance.GetAllyBaseRandom;
    }
    #endregion

    #region Event Handlers

    private void OnDeadAllyHandler(Fighter sender, EventArgs e)
    {
      // A dead ally ends the attack only if it is the one aimed at, matched by instance ID, and it
      // is removed from the attacker list whenever it is there.
      if (_attackerAimed != null)
      {
        if (_attackerAimed.GetInstanceID() == sender.GetInstanceID())
        {
          EndAttack();
        }
      }
      if (_attackers.Contains(sender))
      {
        RemoveAttacker(sender);
      }
    }

    private void OnSpeedEnemyModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e)
    { }

    private void OnLifeEnemyModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e)
    { }

    private void OnDamageEnemyModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e)
    { }
    #endregion
  }
}
