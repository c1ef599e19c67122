/*
 * Shows battle effects: a fight effect between two fighters, a death effect when an ally or enemy
 * dies, and hero damage and death effects. Each spawned effect's transform is mapped to its pool
 * type so that ReleaseAll can return it to the right pool. Fight effects are also kept in a list
 * so that a fighter's death can find and remove the fight it was in. FinishFX components receive
 * this manager when they are initialised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ClashOfClickers;
using ClashOfClickers.Pooling;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
    public class FXBattleSpawnManager : SpawnManager
    {
        /// <summary>
        /// Maps each live effect's transform to its pool type; the Spawn methods and death handlers
        /// add entries, and the release paths remove them.
        /// </summary>
        private Dictionary<Transform, PoolObjType> _listPoolObj;
        /// <summary>
        /// Fight effects in progress, each holding the two fighters it joins in its warriors array.
        /// </summary>
        private List<FinishFX> _listPoolWarriors;
        /// <summary>
        /// When true, ReleaseFX, SpawnFightFX and both death handlers return without doing
        /// anything; Init sets it to false.
        /// </summary>
        private bool _blockPool;

        public FXBattleSpawnManager() { }

        public override void Init()
        {
            base.Init();
            _listPoolObj = new Dictionary<Transform, PoolObjType>();
            _listPoolWarriors = new List<FinishFX>();
            _blockPool = false;
        }

        public override void AddListeners()
        {
            Singleton<GameBattleManager>.Instance.OnDeadAlly -= this.OnDeadAllyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadAlly += this.OnDeadAllyHandler;

            Singleton<GameBattleManager>.Instance.OnDeadEnemy -= this.OnDeadEnemyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadEnemy += this.OnDeadEnemyHandler;
        }

        public override void RemoveListeners()
        {
            Singleton<GameBattleManager>.Instance.OnDeadAlly -= this.OnDeadAllyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadEnemy -= this.OnDeadEnemyHandler;
        }

        public override void ReleaseAll()
        {
            for (int i = _currentSpawns.Count - 1; i > -1; i--)
            {
                PoolObjType objType;

                // The type is looked up and the mapping removed before the transform goes back to
                // its pool.
                if (_listPoolObj.TryGetValue(_currentSpawns[i], out objType))
                {
                    _listPoolObj.Remove(_currentSpawns[i]);
                }

                this.Release(objType, _currentSpawns[i]);
            }
            // The fight effects were released above: none may still block or be released again.
            _listPoolWarriors.Clear();
        }

        public void ReleaseFX(PoolObjType type, Transform t)
        {
            if (_blockPool) return;

            _listPoolObj.Remove(t);
            this.Release(type, t);
        }

        /// <summary>
        /// Allows at most one fight effect per fighter: if either fighter already appears in a
        /// running fight effect, nothing is spawned. Example: while A and B are fighting, a call
        /// for B and C is skipped until the A and B effect is gone.
        /// </summary>
        public void SpawnFightFX(Transform t, Fighter warriorA, Fighter warriorB)
        {
            if (_blockPool) return;

            for (int i = 0; i < _listPoolWarriors.Count; i++)
            {
                if (warriorA == _listPoolWarriors[i].warriors[0]
                    || warriorA == _listPoolWarriors[i].warriors[1]
                    || warriorB == _listPoolWarriors[i].warriors[0]
                    || warriorB == _listPoolWarriors[i].warriors[1])
                {
                    return;
                }
            }

            PoolObj poolObj = this.Spawn(PoolObjType.BattleFXFight, t.position, Quaternion.identity);
            poolObj.Obj.transform.GetComponent<FinishFX>().Init(this, new Fighter[] { warriorA, warriorB });
            _listPoolObj.Add(poolObj.Obj.transform, poolObj.Type);
            _listPoolWarriors.Add(poolObj.Obj.transform.GetComponent<FinishFX>());
        }

        /// <summary>
        /// Hero effects are mapped for ReleaseAll but not listed as fights, so they never block
        /// SpawnFightFX.
        /// </summary>
        public void SpawnHeroDeadFX(Transform transform)
        {
            PoolObj poolObj = this.Spawn(PoolObjType.BattleHeroDead, transform.position, Quaternion.identity);
            poolObj.Obj.transform.GetComponent<FinishFX>().Init(this);
            _listPoolObj.Add(poolObj.Obj.transform, poolObj.Type);
        }

        public void SpawnHeroDamageAllyFX(Transform transform)
        {
            PoolObj poolObj = this.Spawn(PoolObjType.BattleHeroDamageAlly, transform.position, Quaternion.identity);
            poolObj.Obj.transform.GetComponent<FinishFX>().Init(this);
            _listPoolObj.Add(poolObj.Obj.transform, poolObj.Type);
        }

        public void SpawnHeroDamageEnemyFX(Transform transform)
        {
            PoolObj poolObj = this.Spawn(PoolObjType.BattleHeroDamageEnemy, transform.position, Quaternion.identity);
            poolObj.Obj.transform.GetComponent<FinishFX>().Init(this);
            _listPoolObj.Add(poolObj.Obj.transform, poolObj.Type);
        }

        #region EVENT HANDLERS
        private void OnDeadAllyHandler(Fighter sender, System.EventArgs e)
        {
            if (_blockPool) return;

            FinishFX pool = null;

            // Scans all fight effects; if the fighter appears in more than one, the last match is
            // the one released.
            for (int i = 0; i < _listPoolWarriors.Count; i++)
            {
                if (sender == _listPoolWarriors[i].warriors[0] || sender == _listPoolWarriors[i].warriors[1])
                {
                    pool = _listPoolWarriors[i];
                }
            }

            if (pool != null)
            {
                // The fight effect is released and dropped from both collections before the death
                // effect spawns at the fighter's position.
                this.Release(PoolObjType.BattleFXFight, pool.transform);
                _listPoolWarriors.Remove(pool);
                _listPoolObj.Remove(pool.transform);
            }

            PoolObj poolObj = this.Spawn(PoolObjType.BattleBattleDead, sender.transform.position, Quaternion.identity);
            poolObj.Obj.transform.GetComponent<FinishFX>().Init(this);
            _listPoolObj.Add(poolObj.Obj.transform, poolObj.Type);
        }

        /// <summary>
        /// Same steps as OnDeadAllyHandler, but the fighter is matched with Equals instead of ==.
        /// </summary>
        private void OnDeadEnemyHandler(Fighter sender, System.EventArgs e)
        {
            if (_blockPool) return;

            FinishFX pool = null;
            for (int i = 0; i < _listPoolWarriors.Count ; i++)
            {
                if(sender.Equals(_listPoolWarriors[i].warriors[0]) || sender.Equals(_listPoolWarriors[i].warriors[1]))
                {
                    pool = _listPoolWarriors[i];
                }
            }

            if (pool != null)
            {
                this.Release(PoolObjType.BattleFXFight, pool.transform);
                _listPoolWarriors.Remove(pool);
                _listPoolObj.Remove(pool.transform);
            }

            PoolObj poolObj = this.Spawn(PoolObjType.BattleBattleDead, sender.transform.position, Quaternion.identity);

            poolObj.Obj.transform.GetComponent<FinishFX>().Init(this);
            // Dictionary.Add throws on a key that is already present, so a reused transform that
            // is still mapped is logged with its Free value first.
            if (_listPoolObj.ContainsKey(poolObj.Obj.transform))
            {
                Debug.LogError(poolObj.Free, this);
            }
            _listPoolObj.Add(poolObj.Obj.transform, poolObj.Type);
        }
        #endregion
    }
}
