/*
 * Spawns enemy warriors of three archetypes in timed groups during battle and returns them to the
 * pool when they die or the battle is reset. Each remaining count is EconomyManager's enemy amount
 * minus what has already been spawned, and each release raises the matching dead counter. Init
 * must run first so that the pool types and the default position are set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;

using ClashOfClickers;
using ClashOfClickers.Managers;

using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
    public class EnemiesSpawnManager : WarriorSpawnManager
    {
        private EnemiesSpawnManager() : base() { }

        /// <summary>
        /// Example: with EnemyAAmount 10 and 4 already spawned, 6 remain; the amount is read fresh
        /// from EconomyManager on each access.
        /// </summary>
        override public int RemainingWarriorsA { get { return Singleton<EconomyManager>.Instance.EnemyAAmount - _totalSpawnedA; } }

        override public int RemainingWarriorsB { get { return Singleton<EconomyManager>.Instance.EnemyBAmount - _totalSpawnedB; } }

        override public int RemainingWarriorsC { get { return Singleton<EconomyManager>.Instance.EnemyCAmount - _totalSpawnedC; } }

        public override void Init()
        {
            base.Init();
            _spawnDefaultPos = Singleton<GameBattleManager>.Instance.EnemyBasePos;
            _spawnDefaultRot = Quaternion.identity;
            _warriorsPoolType = new PoolObjType[] { PoolObjType.EnemyA, PoolObjType.EnemyB, PoolObjType.EnemyC };
        }

        override public void UpdateSpawning(int spawnsPerGroup)
        {
            // Acts only when more than SpawnEnemyGroupFrequency seconds have passed since the last
            // check and the battle state is Playing.
            if (Time.time - _lastUpdateT > Singleton<BattleData>.Instance.SpawnEnemyGroupFrequency
                && Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
            {
                if (this.HasWarriorsLeft())
                {
                    StartCoroutine(this.SpawnGroup(spawnsPerGroup, Singleton<BattleData>.Instance.SpawnEnemyGroupFrequency));
                }

                // The timer restarts even when no warriors were left, so the next check waits
                // another full interval.
                _lastUpdateT = Time.time;
            }
        }

        override public void AddListeners()
        {
            Singleton<GameBattleManager>.Instance.OnDeadEnemy += this.OnDeadEnemyHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnRecoverAllEnemyTroopsModifier += this.OnRecoverAllTroopsModifierHandler;
        }

        override public void RemoveListeners()
        {
            Singleton<GameBattleManager>.Instance.OnDeadEnemy -= this.OnDeadEnemyHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnRecoverAllEnemyTroopsModifier -= this.OnRecoverAllTroopsModifierHandler;
        }

        override public void ReleaseAll()
        {
            for (int i = _currentSpawns.Count - 1; i >= 0; i--)
            {
                // Each enemy goes through ReleaseEnemy so that its dead counter and its
                // _currentWarriors entry are updated before base.ReleaseAll runs.
                this.ReleaseEnemy(_currentSpawns[i].GetComponent<Fighter>());
            }
            base.ReleaseAll();
        }

        #region HANDLERS
        private void OnDeadEnemyHandler(Fighter sender, EventArgs e)
        {
            // Only WarriorEnemy deaths are handled; other fighters that raise this event are
            // ignored.
            if (sender is WarriorEnemy) this.ReleaseEnemy(sender);
        }
        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Maps the archetype to its pool type, returns the object to the pool, counts the death
        /// and drops the fighter from _currentWarriors; an archetype outside A, B and C is only
        /// removed from the list.
        /// </summary>
        private void ReleaseEnemy(Fighter w)
        {
            switch (w.Arquetype)
            {
                case Fighter.FighterArquetype.A:
                    this.Release(PoolObjType.EnemyA, w.transform);
                    _totalDeadA++;
                    break;

                case Fighter.FighterArquetype.B:
                    this.Release(PoolObjType.EnemyB, w.transform);
                    _totalDeadB++;
                    break;

                case Fighter.FighterArquetype.C:
                    this.Release(PoolObjType.EnemyC, w.transform);
                    _totalDeadC++;
                    break;
            }

            _currentWarriors.Remove(w);
        }
        #endregion PRIVATE_METHODS

        /// <summary>
        /// Read from GameBattleManager's EnemyRandomSpwanPoint on each access instead of from the
        /// position stored in Init.
        /// </summary>
        override protected Vector3 SpawnDefaultPosition { get { return Singleton<GameBattleManager>.Instance.EnemyRandomSpwanPoint; } }
    }
}
