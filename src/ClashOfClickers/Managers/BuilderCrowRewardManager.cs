/*
 * Times and spawns builder crows, one crow at a time, with one countdown per crow prefab in the
 * pool. Each frame, the countdowns of crows allowed to spawn run down while the builder game is
 * playing in normal mode with no gacha screen or tutorial showing. A crow spawns when its
 * countdown drops below zero and at least a second has passed since the last spawn.
 * GameBuilderManager events report the rest: an ending crow has its countdown and flag reset and
 * is released, and a tapped crow is counted for an achievement. Boosters that BoosterManager
 * reports as locking Horg stop all crows until any booster ends.
 */
using ClashOfClickers.Event;
using ClashOfClickers.Pooling;
using ClashOfClickers.Tutorial;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class BuilderCrowRewardManager : Singleton<BuilderCrowRewardManager>
    {
        /// <summary>
        /// Per crow id, whether its countdown may run and it may spawn; cleared on spawn and set
        /// again when the crow ends.
        /// </summary>
        private bool[] _canSpawnCrow;

        /// <summary>
        /// Seconds left before each crow id spawns, drawn between that crow's min and max from
        /// EconomyManager.
        /// </summary>
        private float[] _enableTime;
        private int _numCrowIds;

        private float _lastCrowT = 0;
        private const float _coolDown = 1; // 1 second cooldown between crows

        /// <summary>
        /// True while a crow is out; it blocks every countdown, so only one crow shows at a time.
        /// </summary>
        private bool _crowActive = false;

        /// <summary>
        /// Fixed world position where every crow spawns.
        /// </summary>
        private Vector3 _spawnPosition = new Vector3(-10f, 0f, -25f);

        private void Update()
        {
            UpdateTimer();
        }

        public void Init()
        {
            // Array sizes follow the number of crow prefabs in the pool, so crow ids are indices
            // into these arrays.
            _numCrowIds = Singleton<PoolManager>.Instance.GetAllPrefab(PoolObjType.BuilderCrow).Count;
            _canSpawnCrow = new bool[_numCrowIds];
            _enableTime = new float[_numCrowIds];

            ResetAllCanSpawn(true);
            ResetAllTimer();

            // Each unsubscribe-then-subscribe pair keeps a repeated Init from registering a
            // handler twice.
            Singleton<GameBuilderManager>.Instance.OnCrowTapped -= OnCrowTappedHandler;
            Singleton<GameBuilderManager>.Instance.OnCrowTapped += OnCrowTappedHandler;

            Singleton<GameBuilderManager>.Instance.OnCrowEnd -= OnCrowEndHandler;
            Singleton<GameBuilderManager>.Instance.OnCrowEnd += OnCrowEndHandler;

            BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
            BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;

            BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;
            BoosterManager.OnBoosterDeactivated += OnBoosterDeactivatedHandler;
        }

        public void ResetAllCrow() {
            for (int i = 0; i < _numCrowIds; i++)
            {
                ResetCrow(i);
            }
        }

        public void ResetCrow(int id) {
            ResetTimer(id);
            ResetCanSpawn(id);
            // State is reset first, then the crow is released through the spawn manager.
            Singleton<GameBuilderManager>.Instance.BuilderCrowRewardSpawnManager.Release(id);
        }

        public void SpawnCrow(int id) {
            _crowActive = true;
            Singleton<GameBuilderManager>.Instance.BuilderCrowRewardSpawnManager.Spawn(_spawnPosition, id);
            _canSpawnCrow[id] = false;
            // Starts the cooldown that UpdateTimer measures.
            _lastCrowT = Time.time;
        }

        private void OnBoosterActivatedHandler(int boosterId)
        {
            if(Singleton<BoosterManager>.Instance.IsBoosterLockingHorg(boosterId))
            {
                ResetAllCanSpawn(false);
                Singleton<GameBuilderManager>.Instance.BuilderCrowRewardSpawnManager.ReleaseAll();
                // The released crows end here, so none holds the one-crow lock once the booster ends.
                _crowActive = false;
            }
        }

        private void OnBoosterDeactivatedHandler(int boosterId)
        {
            // Any booster ending, locking or not, sets every spawn flag back to true; countdowns
            // keep the values they had.
            ResetAllCanSpawn(true);
        }

        private void UpdateTimer() {
            for (int i = 0; i < _numCrowIds; i++)
            {
                // Every condition must hold for a countdown to tick. The cooldown counts from
                // spawn, so a crow spawned at t=10 that ends at t=10.5 lets countdowns resume only
                // after t=11.
                if(!_crowActive && 
                    Time.time - _lastCrowT > _coolDown && 
                    _canSpawnCrow[i] && 
                    Singleton<GameBuilderManager>.Instance.State == GameBuilderManager.GameBuilderState.Playing && 
                    Singleton<GameBuilderManager>.Instance.IsModeNormal() && 
                    !CocScreenManager.Instance.IsScreenVisible<BuilderGachaScreenController>() &&
                    !Singleton<CocTutorialManager>.Instance.IsRunningAnyTutorial)
                {
                    _enableTime[i] -= Time.deltaTime;
                    // Spawning sets _crowActive, so later ids in the same loop stop counting down
                    // this frame; the countdown is drawn again only when the crow ends, through
                    // ResetCrow.
                    if (_enableTime[i] < 0)
                    {
                        SpawnCrow(i);
                    }
                }
            }
        }

        private void ResetAllTimer() {
            // The null check makes this do nothing before Init has created the arrays.
            if(_enableTime != null){
                for (int i = 0; i < _enableTime.Length; i++)
                {
                    _enableTime[i] = UnityEngine.Random.Range(Singleton<EconomyManager>.Instance.BuilderCrowReward(i).MinTimeInSeconds,
                    Singleton<EconomyManager>.Instance.BuilderCrowReward(i).MaxTimeInSeconds);
                }
            }
        }

        private void ResetTimer(int id){
            if (_enableTime != null && id >= 0 && id < _enableTime.Length){

                _enableTime[id] = UnityEngine.Random.Range(Singleton<EconomyManager>.Instance.BuilderCrowReward(id).MinTimeInSeconds,
                    Singleton<EconomyManager>.Instance.BuilderCrowReward(id).MaxTimeInSeconds);
            }
        }
        private void ResetCanSpawn(int id)
        {
            if(_canSpawnCrow != null && id >= 0 && id < _canSpawnCrow.Length){
                _canSpawnCrow[id] = true;
                // This also clears the one-crow lock, so ending any crow frees the next spawn.
                _crowActive = false;
            }
        }

        private void ResetAllCanSpawn(bool canSpawn) {
            if(_canSpawnCrow != null){
                for (int i = 0; i < _canSpawnCrow.Length; i++)
                {
                    _canSpawnCrow[i] = canSpawn;
                }
            }
        }
        
        private void OnCrowTappedHandler()
        {
            // Counts the tap on the user, then checks the Scarecrow achievement.
            Singleton<UserManager>.Instance.NumberCrowsTapped++;
            Singleton<LeaderboardAchievementsManager>.Instance.CheckAchievement(LeaderboardAchievementsManager.Achieve.Scarecrow);
        }

        private void OnCrowEndHandler(object sender, CrowEndEventArgs e)
        {
            ResetCrow(e.CrowID);
        }
    }
}
