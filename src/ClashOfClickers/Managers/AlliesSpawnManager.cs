/*
 * Spawns the player's own warriors in a battle and returns them to their pools, on top of the
 * shared pooling and counters of WarriorSpawnManager. The number left to spawn for each archetype
 * is the unit amount the user owns minus how many of it have been spawned. Init sets the base
 * position and the pool types. UpdateSpawning is polled with a group size and starts a spawn
 * coroutine at most once per ally group interval while the battle is playing. Dead allies come
 * back through the OnDeadAlly event, go back to the pool for their archetype and are counted as
 * dead. AddListeners and RemoveListeners have to be paired, since a second += subscribes the
 * handlers twice.
 */
using ClashOfClickers.Pooling;
using TaldeNor;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class AlliesSpawnManager : WarriorSpawnManager
    {
        private AlliesSpawnManager()
        {
        }

        /// <summary>
        /// Not clamped: with 10 owned and 4 spawned this gives 6, but if the owned amount drops
        /// below the spawned count it goes negative.
        /// </summary>
        public override int RemainingWarriorsA
        {
            get
            {
               return Singleton<UserManager>.Instance.UnitAAmount - _totalSpawnedA;
            }
        }

        public override int RemainingWarriorsB
        {
            get
            {
                return Singleton<UserManager>.Instance.UnitBAmount - _totalSpawnedB;
            }
        }

        public override int RemainingWarriorsC
        {
            get
            {
             
                return Singleton<UserManager>.Instance.UnitCAmount - _totalSpawnedC;
            }
        }

        public override void Init()
        {
            base.Init();
            _spawnDefaultPos = Singleton<GameBattleManager>.Instance.AllyBasePos;
            _spawnDefaultRot = Quaternion.identity;
            // With zero, the first creation sound plays unless the app started less than 1.2 s of
            // unscaled time ago.
            _timeLastSpawnSound = 0;

            // Listed in archetype order A, B, C, the same ally pools that ReleaseAlly returns each
            // archetype to.
            _warriorsPoolType = new PoolObjType[]
                { PoolObjType.AllyA, PoolObjType.AllyB, PoolObjType.AllyC};
        }

        public override void UpdateSpawning(int spawnsPerGroup)
        {
            // Throttle: with a frequency of 3 s and the last update at 10 s, every poll before 13
            // s does nothing.
            if (Time.time - _lastUpdateT > Singleton<BattleData>.Instance.SpawnAllyGroupFrequency &&
              Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
            {
                if (spawnsPerGroup > 0 && HasWarriorsLeft())
                {
                    StartCoroutine(SpawnGroup(spawnsPerGroup, Singleton<BattleData>.Instance.SpawnAllyGroupFrequency));
                }

                // Moves forward even when no group was started because the size was zero or no
                // warriors were left, so the next try waits a full interval.
                _lastUpdateT = Time.time;
            }
        }

        public override void AddListeners()
        {
            Singleton<GameBattleManager>.Instance.OnDeadAlly += OnDeadAllyHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnRecoverAllPlayerTroopsModifier += OnRecoverAllTroopsModifierHandler;
        }

        public override void RemoveListeners()
        {
            Singleton<GameBattleManager>.Instance.OnDeadAlly -= OnDeadAllyHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnRecoverAllPlayerTroopsModifier -= OnRecoverAllTroopsModifierHandler;
        }

        public override void ReleaseAll()
        {
            // Walks backwards so the loop stays valid if releasing removes entries from
            // _currentSpawns. Each ally released here also adds to the dead count for its
            // archetype.
            for (var i = _currentSpawns.Count - 1; i >= 0; i--)
            {
                ReleaseAlly(_currentSpawns[i].GetComponent<Fighter>());
            }

            base.ReleaseAll();
        }

        void OnDeadAllyHandler(Fighter sender, System.EventArgs e)
        {
            // The event can carry fighters that are not WarriorAlly, and only allies are released
            // here.
            if (sender is WarriorAlly)
                ReleaseAlly(sender);
        }

        void ReleaseAlly(Fighter w)
        {
            // An archetype other than A, B or C is neither pooled nor counted, but it is still
            // removed from _currentWarriors below.
            switch (w.Arquetype)
            {
                case Fighter.FighterArquetype.A:
                    Release(PoolObjType.AllyA, w.transform);
                    _totalDeadA++;
                    break;
                case Fighter.FighterArquetype.B:
                    Release(PoolObjType.AllyB, w.transform);
                    _totalDeadB++;
                    break;
                case Fighter.FighterArquetype.C:
                    Release(PoolObjType.AllyC, w.transform);
                    _totalDeadC++;
                    break;
            }
            _currentWarriors.Remove(w);

        }

        protected override void PlayUnitCreationSound(AudioController[] unitCreationSounds)
        {
            //Just play the CreationSound if it's enought time since the last time.
            if (Time.unscaledTime - _timeLastSpawnSound > 1.2f)
            {
                _timeLastSpawnSound = Time.unscaledTime;

                // The int overload excludes its upper bound, so any clip in the array can be
                // picked.
                int sndIndex = Random.Range(0, unitCreationSounds.Length);
                AudioController creationSfx = unitCreationSounds[sndIndex];
                Singleton<AudioManager>.Instance.PlayAudioNewInstance(creationSfx, 1, 0, 1f);
            }
        }

        protected override Vector3 SpawnDefaultPosition
        {
            get
            {
                // Replaces the base default position with the ally spawn point from
                // GameBattleManager, which is separate from the _spawnDefaultPos set in Init.
                return Singleton<GameBattleManager>.Instance.AllyRandomSpawnPoint;
            }
        }
    }
}
