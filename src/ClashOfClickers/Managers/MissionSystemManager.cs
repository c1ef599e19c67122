using System.Collections.Generic;
using ClashOfClickers.Documents;
using ClashOfClickers.MissionSystem;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// Keeps the missions the player is running, built from the mission data with the classes the
    /// conversion asset names, and the mission chest. A claimed or skipped mission is replaced by
    /// a new one; completed missions are queued to be notified. Their state lives in the user
    /// data, so a save holds the latest progress.
    /// </summary>
    public class MissionSystemManager : Singleton<MissionSystemManager>
    {
        #region Delegates

        public delegate void MissionCompleteEventHandler(Mission mission);
        public delegate void MissionReplacedEventHandler(Mission replacedMission, Mission newMission);
        public delegate void MissionSkippedEventHandler(Mission skippedMission, Mission newMission);

        #endregion

        #region Events

        public event MissionCompleteEventHandler OnMissionComplete = delegate { };
        public event MissionReplacedEventHandler OnMissionReplaced = delegate { };
        public event MissionSkippedEventHandler OnMissionSkipped = delegate { };

        #endregion

        #region Inspector variables

        [SerializeField] private StringTypeConversionDictionary _typeConversionDictionary;
        [SerializeField] private int _concurrentMissionsCount = 3;

        #endregion

        #region Private data

        private Mission[] _currentMissions;
        private PlayerStatistics _playerStatistics;
        private readonly Queue<Mission> _pendingCompletedMissionsToNotify = new Queue<Mission>();

        #endregion

        #region Properties

        public int ConcurrentMissionsCount
        {
            get { return _concurrentMissionsCount; }
        }

        public Mission[] CurrentMissions
        {
            get { return _currentMissions; }
        }

        public ChestMission ChestMission { get; private set; }

        public bool IsAnyMissionCompleted
        {
            get { return System.Array.Exists(_currentMissions, m => m.CurrentState == Mission.State.Complete); }
        }

        public bool ThereIsPendingCompletedMissionsToNotify
        {
            get { return _pendingCompletedMissionsToNotify.Count > 0; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Puts back the saved missions and chest; a mission the save lacks, or whose data is
        /// gone, is drawn anew.
        /// </summary>
        public void Init()
        {
            _playerStatistics = new PlayerStatistics(Singleton<UserManager>.Instance.PlayerMissionStatisctics);

            if (Singleton<UserManager>.Instance.ChestMission == null)
            {
                Singleton<UserManager>.Instance.ChestMission = new ChestMission.PersistenceData();
            }
            ChestMission = new ChestMission(Singleton<EconomyManager>.Instance.Missions.MissionChests, Singleton<UserManager>.Instance.ChestMission);

            Mission.PersistenceData[] savedMissions = Singleton<UserManager>.Instance.CurrentMissions;
            _currentMissions = new Mission[_concurrentMissionsCount];
            for (int i = 0; i < _currentMissions.Length; i++)
            {
                DocMission docMission = savedMissions != null && i < savedMissions.Length && savedMissions[i] != null ?
                    Singleton<EconomyManager>.Instance.Missions.Missions.Find(m => m.Id == savedMissions[i].Id) : null;

                if (docMission == null)
                {
                    _currentMissions[i] = GenerateMission();
                }
                else
                {
                    _currentMissions[i] = CreateMission(docMission, CreateRestriction(docMission));
                    _currentMissions[i].Persistence = savedMissions[i];
                }
            }
            SaveMissions();
        }

        /// <summary>
        /// Draws a fresh set of missions, for the player who has just reached the missions.
        /// </summary>
        public void SetFirstMissions()
        {
            for (int i = 0; i < _currentMissions.Length; i++)
            {
                _currentMissions[i] = null;
            }
            for (int i = 0; i < _currentMissions.Length; i++)
            {
                _currentMissions[i] = GenerateMission();
            }
            _pendingCompletedMissionsToNotify.Clear();
            SaveMissions();
        }

        /// <summary>
        /// Replaces a claimed mission with a new one; its points go to the chest.
        /// </summary>
        public Mission GenerateNewMissionToReplace(Mission mission)
        {
            Mission newMission = ReplaceMission(mission);
            ChestMission.AddPoints(mission.ChestMissionPoints);
            OnMissionReplaced(mission, newMission);
            return newMission;
        }

        /// <summary>
        /// Replaces a mission the player pays to skip.
        /// </summary>
        public void SkipMission(Mission mission)
        {
            Mission newMission = ReplaceMission(mission);
            OnMissionSkipped(mission, newMission);
        }

        /// <summary>
        /// A claimed tutorial mission's points go to the chest.
        /// </summary>
        public void TutorialMissionClaimed(TutorialData.Mission mission)
        {
            ChestMission.AddPoints(mission.ChestMissionPoints);
            Singleton<UserManager>.Instance.SavePlayerData();
        }

        public void ClearPendingNotifications()
        {
            _pendingCompletedMissionsToNotify.Clear();
        }

        public Mission DequeuePendingMissionCompletedToNotify()
        {
            return _pendingCompletedMissionsToNotify.Dequeue();
        }

        #endregion

        #region Private methods

        private Mission ReplaceMission(Mission mission)
        {
            int index = System.Array.IndexOf(_currentMissions, mission);
            _currentMissions[index] = GenerateMission();
            SaveMissions();
            return _currentMissions[index];
        }

        /// <summary>
        /// Draws at random one of the missions the player has reached by stage, is not running
        /// and whose restriction the player can meet.
        /// </summary>
        private Mission GenerateMission()
        {
            List<DocMission> candidates = Singleton<EconomyManager>.Instance.Missions.Missions.FindAll(m =>
                m.MinStageReachedToStartMission <= Singleton<UserManager>.Instance.RecordStage &&
                !System.Array.Exists(_currentMissions, current => current != null && current.Id == m.Id));

            while (candidates.Count > 0)
            {
                DocMission docMission = candidates[Random.Range(0, candidates.Count)];
                Restriction restriction = CreateRestriction(docMission);
                if (restriction.CanBeCompletedByPlayer())
                {
                    return CreateMission(docMission, restriction);
                }
                candidates.Remove(docMission);
            }

            Debug.LogError("No mission can be drawn");
            return null;
        }

        private Restriction CreateRestriction(DocMission docMission)
        {
            return (Restriction)System.Activator.CreateInstance(
                _typeConversionDictionary.GetRestrictionClassType(docMission.RestrictionType), docMission.RestrictionParameters);
        }

        private Mission CreateMission(DocMission docMission, Restriction restriction)
        {
            Mission mission = (Mission)System.Activator.CreateInstance(
                _typeConversionDictionary.GetMissionClassType(docMission.Type),
                docMission.Id, restriction, _playerStatistics.GetStatisticsOfMissionWithId(docMission.Id),
                docMission.MinStageReachedToStartMission, docMission.TargetAmountRange, docMission.RewardAmountRange,
                _typeConversionDictionary.GetRewardEnum(docMission.RewardType), docMission.ChestMissionPoints);
            mission.OnMissionCompleted += OnMissionCompletedHandler;
            return mission;
        }

        private void SaveMissions()
        {
            Singleton<UserManager>.Instance.CurrentMissions = System.Array.ConvertAll(_currentMissions, m => m.Persistence);
            Singleton<UserManager>.Instance.SavePlayerData();
        }

        /// <summary>
        /// Missions replaced earlier still hear their events but are no longer notified.
        /// </summary>
        private void OnMissionCompletedHandler(Mission mission)
        {
            if (System.Array.IndexOf(_currentMissions, mission) < 0)
            {
                return;
            }

            _pendingCompletedMissionsToNotify.Enqueue(mission);
            OnMissionComplete(mission);
        }

        #endregion
    }
}
