/*
 * Spawns warriors of three archetypes (A, B, C) from object pools, either in timed groups or as
 * resurrected units around a point, and counts how many of each were spawned. Derived classes
 * supply the remaining counts, the default spawn position and UpdateSpawning, and can use
 * SpawnGroup, an IEnumerator that waits between spawns and so runs as a coroutine. Each spawn
 * picks its archetype through GetArquetype, weighted by how many of each remain, and adds the new
 * Fighter to the shared _currentWarriors list. Resurrection starts in
 * OnRecoverAllTroopsModifierHandler, which turns dead counts into resurrected counts and runs
 * SpawnResurrectedWarriors. Init resets the counters and ReleaseAll empties the list.
 */
using ClashOfClickers.Event;
using ClashOfClickers.PowerUps;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public abstract class WarriorSpawnManager : SpawnManager
    {
        /// <summary>
        /// Both callbacks start as no-op lambdas, so they can be invoked without a null check.
        /// </summary>
        public Action<Vector3> OnResurrectedWarriorSpawn = a => { };
        public Action<Vector2> OnResurrectedAllWarriorsSpawn = a => { };
   
        public abstract int RemainingWarriorsA { get; }
        public abstract int RemainingWarriorsB { get; }
        public abstract int RemainingWarriorsC { get; }
        /// <summary>
        /// These totals rise only in SpawnGroup; units spawned by resurrection are not added to
        /// them.
        /// </summary>
        public int TotalSpawnedA => _totalSpawnedA;
        public int TotalSpawnedB => _totalSpawnedB;
        public int TotalSpawnedC => _totalSpawnedC;

        /// <summary>
        /// All six counters are reset to zero by Init, and GetTotalAlive subtracts each dead count
        /// from its matching spawned count.
        /// </summary>
        protected int _totalSpawnedA;
        protected int _totalSpawnedB;
        protected int _totalSpawnedC;
        protected int _totalDeadA;
        protected int _totalDeadB;
        protected int _totalDeadC;
        protected float _lastUpdateT;
        protected float _timeLastSpawnSound = 0;

        protected ClashOfClickers.Pooling.PoolObjType[] _warriorsPoolType;

        /// <summary>
        /// Holds every Fighter spawned through this manager, in spawn order, until ReleaseAll
        /// clears it. GetCurrentWarriors returns this same list object, so callers see later
        /// additions.
        /// </summary>
        protected List<Fighter> _currentWarriors = new List<Fighter>();

        public override void Init()
        {
            base.Init();

            _lastUpdateT = 0;
            _totalSpawnedA = 0;
            _totalSpawnedB = 0;
            _totalSpawnedC = 0;
            _totalDeadA = 0;
            _totalDeadB = 0;
            _totalDeadC = 0;
        }

        public List<Fighter> GetCurrentWarriors()
        {
            return _currentWarriors;
        }

        /// <summary>
        /// Returns null for an index outside 0..Count-1 instead of throwing.
        /// </summary>
        public Fighter GetWarrior(int ind)
        {
            if ((ind >= 0) && (ind < _currentWarriors.Count))
            {
                return _currentWarriors[ind];
            }
            return null;
        }

        public int GetTotalAlive()
        {
            return (_totalSpawnedA - _totalDeadA) + (_totalSpawnedB - _totalDeadB) + (_totalSpawnedC - _totalDeadC);
        }

        public override void ReleaseAll()
        {
            base.ReleaseAll();
            // Emptying the list after the base release makes later GetWarrior calls return null.
            _currentWarriors.Clear();
        }

        public abstract void UpdateSpawning(int spawnsPerGroup);

        /// <summary>
        /// Spawns spawningUnits warriors spaced evenly across spawningDuration seconds: for 5 units
        /// over 2 seconds it waits 0.4 s after each. An iteration outside the Playing state spawns
        /// nothing but still waits, so that unit is dropped rather than deferred.
        /// </summary>
        protected IEnumerator SpawnGroup(int spawningUnits, float spawningDuration)
        {
            WaitForSeconds waitSpawn = new WaitForSeconds(spawningDuration / spawningUnits);
        
            int spawnedUnits;
            for (spawnedUnits = 0; spawnedUnits < spawningUnits; spawnedUnits++)
            {
                if (TaldeNor.DesignPatterns.Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
                {
                    // Gives -1 when no warriors remain; then none of the branches below matches,
                    // no counter rises, and Spawn does nothing.
                    int archetype = GetArquetype(RemainingWarriorsA, RemainingWarriorsB, RemainingWarriorsC);
                    // Refreshed before every spawn because Spawn reads this field rather than the
                    // property.
                    _spawnDefaultPos = SpawnDefaultPosition;

                    if (archetype == 0 && RemainingWarriorsA > 0)
                    {
                        _totalSpawnedA += 1;
                        PlayUnitCreationSound(Sounds.AudioUnitACreation);
                    }
                    else if (archetype == 1 && RemainingWarriorsB > 0)
                    {
                        _totalSpawnedB += 1;
                        PlayUnitCreationSound(Sounds.AudioUnitBCreation);
                    }
                    else if (archetype == 2 && RemainingWarriorsC > 0)
                    {
                        _totalSpawnedC += 1;
                        PlayUnitCreationSound(Sounds.AudioUnitCCreation);
                    }

                    Spawn(archetype);
                }

                yield return waitSpawn;
            }
        }

        /// <summary>
        /// Takes a pooled object of the archetype's pool type at the default position and rotation,
        /// calls OnSpawn on its Fighter and records it. The pool type array is indexed by
        /// archetype, so 0, 1 and 2 map to A, B and C.
        /// </summary>
        void Spawn(int archetype)
        {
            if (archetype >= 0)
            {
                Pooling.PoolObj warrior = Spawn(_warriorsPoolType[archetype], _spawnDefaultPos, _spawnDefaultRot);
                Fighter newFighter = warrior.Obj.GetComponent<Fighter>();
                newFighter.OnSpawn();
                _currentWarriors.Add(newFighter);
            }
        }

        /// <summary>
        /// Picks an archetype with probability proportional to each positive count. Example: A=2,
        /// B=3, C=5 draws r from 0..9, since the int Range excludes its maximum; r 0-1 gives 0, 2-4
        /// gives 1, 5-9 gives 2. With only two positive counts the same split runs over those two,
        /// with one it is chosen outright, and with none the result is -1.
        /// </summary>
        protected int GetArquetype(int remainingUnitsA, int remainingUnitsB, int remainingUnitsC)
        {
            int archetype = -1;
            int r;

            if ((remainingUnitsA > 0) && (remainingUnitsB > 0) && (remainingUnitsC > 0))
            {
                r = UnityEngine.Random.Range(0, remainingUnitsA + remainingUnitsB + remainingUnitsC);
                if (r < remainingUnitsA)
                {
                    archetype = 0;
                }
                else if (r < remainingUnitsA + remainingUnitsB)
                {
                    archetype = 1;
                }
                else
                {
                    archetype = 2;
                }
            }
            else if ((remainingUnitsA > 0) && (remainingUnitsB > 0))
            {
                r = UnityEngine.Random.Range(0, remainingUnitsA + remainingUnitsB);
                if (r < remainingUnitsA)
                {
                    archetype = 0;
                }
                else
                {
                    archetype = 1;
                }
            }
            else if ((remainingUnitsB > 0) && (remainingUnitsC > 0))
            {
                r = UnityEngine.Random.Range(0, remainingUnitsB + remainingUnitsC);
                if (r < remainingUnitsB)
                {
                    archetype = 1;
                }
                else
                {
                    archetype = 2;
                }
            }
            else if ((remainingUnitsA > 0) && (remainingUnitsC > 0))
            {
                r = UnityEngine.Random.Range(0, remainingUnitsA + remainingUnitsC);
                if (r < remainingUnitsA)
                {
                    archetype = 0;
                }
                else
                {
                    archetype = 2;
                }
            }
            else if (remainingUnitsA > 0)
            {
                archetype = 0;
            }
            else if (remainingUnitsB > 0)
            {
                archetype = 1;
            }
            else if (remainingUnitsC > 0)
            {
                archetype = 2;
            }

            return archetype;
        }

        /// <summary>
        /// True while any archetype still has a positive remaining count.
        /// </summary>
        protected bool HasWarriorsLeft()
        {
            return (RemainingWarriorsA > 0) || (RemainingWarriorsB > 0) || (RemainingWarriorsC > 0);
        }

        /// <summary>
        /// Spawns the resurrected units one at a time at random points around areaPosition. Each
        /// iteration first announces the upcoming point through OnResurrectedWarriorSpawn, waits
        /// spawnTime, then spawns there, so the callback leads the unit by spawnTime. The next
        /// point is drawn only after that spawn.
        /// </summary>
        protected IEnumerator SpawnResurrectedWarriors(int resurrectedA, int resurrectedB, int resurrectedC, float area, float spawnTime, Vector2 areaPosition)
        {
            #region Initial spawn resurrected animation
            Vector2 randomPositionInsideArea = GetRandomPositionInsideArea(areaPosition, area);
            int total = resurrectedA + resurrectedB + resurrectedC;

            for (int i = 0; i < total; i++)
            {
                // The Vector2 is widened to the Vector3 the callback takes, with z set to 0.
                OnResurrectedWarriorSpawn(randomPositionInsideArea);
                yield return new WaitForSeconds(spawnTime);

                // Outside the Playing state the iteration still counts toward total, so that unit
                // is skipped and the per-archetype counts stay as they were.
                if (TaldeNor.DesignPatterns.Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
                {
                    // Weighted by the resurrected counts still owed, which drop by one as each
                    // unit appears.
                    int archetype = GetArquetype(resurrectedA, resurrectedB, resurrectedC);

                    if (archetype == 0)
                    {
                        resurrectedA--;
                        PlayUnitCreationSound(Sounds.AudioUnitACreation);
                    }
                    else if (archetype == 1)
                    {
                        resurrectedB--;
                        PlayUnitCreationSound(Sounds.AudioUnitBCreation);
                    }
                    else if (archetype == 2)
                    {
                        resurrectedC--;
                        PlayUnitCreationSound(Sounds.AudioUnitCCreation);
                    }

                    SpawnNewResurrectedUnit(_warriorsPoolType[archetype], randomPositionInsideArea);
                }
                randomPositionInsideArea = GetRandomPositionInsideArea(areaPosition, area);
            }

            // Fires once after the loop with the area centre, whether or not every unit was
            // spawned.
            OnResurrectedAllWarriorsSpawn(areaPosition);
            #endregion
        }

        /// <summary>
        /// Draws x and y independently within plus or minus area of position, a square of side
        /// 2*area, and redraws until the battlefield reports the point inside it. Example: position
        /// (1, 1) with area 2 gives points whose coordinates both lie in -1..3.
        /// </summary>
        protected Vector2 GetRandomPositionInsideArea(Vector2 position, float area)
        {
            Vector2 randomPositionInsideArea = new Vector2(position.x + UnityEngine.Random.Range(-area, area), position.y + UnityEngine.Random.Range(-area, area));

            while (!TaldeNor.DesignPatterns.Singleton<GameBattleManager>.Instance.IsWorldPointInsideBattleField(randomPositionInsideArea))
            {
                randomPositionInsideArea = new Vector2(position.x + UnityEngine.Random.Range(-area, area), position.y + UnityEngine.Random.Range(-area, area));
            }

            return randomPositionInsideArea;
        }

        /// <summary>
        /// Does nothing by default; derived classes can override it to play one of the given
        /// sounds.
        /// </summary>
        protected virtual void PlayUnitCreationSound(TaldeNor.Audio.AudioController[] unitCreationSounds) { }
        protected abstract Vector3 SpawnDefaultPosition { get; }

        /// <summary>
        /// Works like the group spawn but at an explicit point, and also starts the Fighter's
        /// resurrect animation after OnSpawn.
        /// </summary>
        protected void SpawnNewResurrectedUnit(ClashOfClickers.Pooling.PoolObjType poolObjType, Vector2 randomPosition)
        {
            Pooling.PoolObj warrior = Spawn(poolObjType, randomPosition, _spawnDefaultRot);
            Fighter newFighter = warrior.Obj.GetComponent<Fighter>();
            newFighter.OnSpawn();
            newFighter.SpriteControl.EnableResurrectAnim();
            _currentWarriors.Add(newFighter);
        }

        /// <summary>
        /// Each resurrected count is the dead count times the power-up's rate, truncated toward
        /// zero: 7 dead at rate 0.5 gives 3. The coroutine runs on this component and uses the
        /// power-up's area half-width, its delay between spawns and its centre position.
        /// </summary>
        protected void OnRecoverAllTroopsModifierHandler(BehaviourModifiersManager bm, BehaviourModifierEventArgs<ResurrectionPowerUpInfo> e)
        {
            float modRate = e.FinalValues.TotalUnitsResurrectedRate;
            int resurrectedA = (int)(_totalDeadA * modRate);
            int resurrectedB = (int)(_totalDeadB * modRate);
            int resurrectedC = (int)(_totalDeadC * modRate);

            StartCoroutine(SpawnResurrectedWarriors(resurrectedA, resurrectedB, resurrectedC, e.FinalValues.Area, e.FinalValues.SecondsBetweenSpawns, e.FinalValues.Position));
        }
    }
}
