/*
 * Specializes Warrior for the player's side. It reads stats from the user's unit level, scales
 * them by the player modifier arrays, and points every side-dependent query (areas, bases,
 * opponent lists, remaining spawns) at the enemy side of GameBattleManager. It listens for enemy
 * deaths so it can drop a dead target or attacker, and on its own death it reports to the manager.
 * WarriorEnemy mirrors it with the sides swapped.
 */
using System;
using System.Collections.Generic;
using ClashOfClickers.Event;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers
{
    public sealed class WarriorAlly : Warrior
    {
        #region AI Overriden Methods

        protected override void AddListeners()
        {
            base.AddListeners();

            // Unsubscribing before subscribing keeps each handler attached once even if
            // AddListeners runs more than once.
            _gameBattleManagerInstance.OnDeadEnemy -= OnDeadEnemyHandler;
            _gameBattleManagerInstance.OnDeadEnemy += OnDeadEnemyHandler;

            Singleton<BehaviourModifiersManager>.Instance.OnSpeedPlayerModifier -= OnSpeedPlayerModifierHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnSpeedPlayerModifier += OnSpeedPlayerModifierHandler;

            Singleton<BehaviourModifiersManager>.Instance.OnLifePlayerModifier -= OnLifePlayerModifierHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnLifePlayerModifier += OnLifePlayerModifierHandler;

            Singleton<BehaviourModifiersManager>.Instance.OnDamagePlayerModifier -= OnDamagePlayerModifierHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnDamagePlayerModifier += OnDamagePlayerModifierHandler;

            Singleton<BehaviourModifiersManager>.Instance.OnLifeZoneInstantAllPlayer -= OnLifeZoneInstantAllWarriorsHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnLifeZoneInstantAllPlayer += OnLifeZoneInstantAllWarriorsHandler;
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            // All unsubscriptions, including the modifier ones, are skipped when the battle
            // manager reference is null.
            if (_gameBattleManagerInstance != null)
            {
                _gameBattleManagerInstance.OnDeadEnemy -= OnDeadEnemyHandler;
                Singleton<BehaviourModifiersManager>.Instance.OnSpeedPlayerModifier -= OnSpeedPlayerModifierHandler;
                Singleton<BehaviourModifiersManager>.Instance.OnLifePlayerModifier -= OnLifePlayerModifierHandler;
                Singleton<BehaviourModifiersManager>.Instance.OnDamagePlayerModifier -= OnDamagePlayerModifierHandler;
                Singleton<BehaviourModifiersManager>.Instance.OnLifeZoneInstantAllPlayer -= OnLifeZoneInstantAllWarriorsHandler;
            }
        }

        protected override void Init()
        {
            base.Init();

            // Stats are looked up by the user's unit level and the runtime type of this warrior.
            int level = Singleton<UserManager>.Instance.UnitLevel;
            DocUnitStats unitStats = Singleton<EconomyManager>.Instance.GetWarriorStats(level, GetType());

            _initialDamage = unitStats.Damage;
            // The archetype's modifier is added to 1 and multiplied in, e.g. base damage 10 with
            // modifier 0.2 gives 12; a modifier of 0 leaves the base value.
            _damage = _initialDamage * (1 + Singleton<BehaviourModifiersManager>.Instance.DamagePlayerUnitsModifierValues[(int)_arquetype]);
            _damageModifier = EconomyManager.GlobalParameters.DamageModifier;
            _defenseModifier = EconomyManager.GlobalParameters.DefenseModifier;

            _initialHP = unitStats.Hp;
            _hp = _initialHP * (1 + Singleton<BehaviourModifiersManager>.Instance.LifePlayerUnitsModifierValues[(int)_arquetype]);
            // Max HP is the boosted value, so a life modifier raises the cap as well as the
            // starting HP.
            _maxHp = _hp;

            _initialUnitSpeed = EconomyManager.GlobalParameters.MovementSpeed;
            _unitSpeed = _initialUnitSpeed * (1 + Singleton<BehaviourModifiersManager>.Instance.SpeedPlayerUnitsModifierValues[(int)_arquetype]);

            tag = "AllyUnit";

            _spriteControl.SelfAnimator.runtimeAnimatorController = Singleton<UnitAssetsManager>.Instance.GetAllyBattleAnimatorController((int)Arquetype);

            // Init ends by entering the searching state through ChangeState.
            ChangeState(Singleton<AIManager>.Instance.SearchingState);
        }

        /// <summary>
        /// Defense is the ally area and offense the enemy area; WarriorEnemy swaps both.
        /// </summary>
        protected override bool IsDefenseArea(Vector3 pos)
        {
            return _gameBattleManagerInstance.IsAllyArea(pos);
        }

        protected override bool IsOffensiveArea(Vector3 pos)
        {
            return _gameBattleManagerInstance.IsEnemyArea(pos);
        }

        protected override Vector3 GetDefenseBase()
        {
            return _gameBattleManagerInstance.AllyBasePos;
        }

        protected override Vector3 GetOffensiveBase()
        {
            return _gameBattleManagerInstance.EnemyBasePos;
        }

        protected override List<Fighter> GetAllWarriorOpponentSpawned()
        {
            return _gameBattleManagerInstance.WarriorEnemiesSpawned;
        }

        protected override List<Fighter> GetAllHeroOpponentSpawned()
        {
            return _gameBattleManagerInstance.HeroEnemiesSpawned;
        }

        protected override void Dead()
        {
            base.Dead();
            // Base death handling runs first, then the manager is told this ally died.
            _gameBattleManagerInstance.NotifyDeadAlly(this);
        }

        protected override void EndedBattle()
        {
            // The ally passes true to EndGame; WarriorEnemy passes false.
            _gameBattleManagerInstance.EndGame(true);
        }

        protected override void UpdateParameters()
        {
            // Powerups use the player's healing value and per-zone life values.
            ApplyPowerups(Singleton<BehaviourModifiersManager>.Instance.HealingTroopsPlayerModifierValue, Singleton<BehaviourModifiersManager>.Instance.LifePlayerZoneModifierValues, false);
        }

        protected override Vector3 SetNewTargetIfHeroIsInBattle(Vector3 target)
        {
            // Passes the allied heroes, not the opponents, to CalculateMoveDirection.
            return CalculateMoveDirection(target, Singleton<GameBattleManager>.Instance.HeroAlliesSpawned);
        }

        protected override bool NoWarriorOpponentToSpawn()
        {
            // True only when all three enemy remaining counters are zero.
            return _gameBattleManagerInstance.EnemiesRemainingA == 0 && _gameBattleManagerInstance.EnemiesRemainingB == 0 && _gameBattleManagerInstance.EnemiesRemainingC == 0;
        }

        protected override void SetGoalPosition()
        {
            // The goal is taken from the enemy base through GetEnemyBaseRandom.
            _targetPosition = _gameBattleManagerInstance.GetEnemyBaseRandom;
        }

        #endregion

        #region Event Handlers

        private void OnDeadEnemyHandler(Fighter sender, EventArgs e)
        {
            // Instance IDs are compared, so only the exact dead enemy ends the current attack. The
            // attacker list is checked separately, since the dead unit may be in it even when it
            // is not the one aimed at.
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

        private void OnSpeedPlayerModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e)
        { }

        private void OnLifePlayerModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e)
        { }

        private void OnDamagePlayerModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e)
        { }

        #endregion
    }
}
