/*
 * Holds per-mission progress that is saved with Newtonsoft JSON and resets each prestige cycle.
 * PlayerStatistics wraps the saved list, reattaches the update callback that JSON does not store,
 * and creates missing entries on demand. On every prestige it ends the current cycle for all
 * missions, keeping the best cycle seen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.MissionSystem
{
    [System.Serializable]
    public class MissionStatistics
    {
        /// <summary>
        /// Private constructor for the JSON deserializer; new entries go through
        /// GenerateStatisticForMissionWithId.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private MissionStatistics() { }

        public string MissionId { get; set; }
        public CocDouble MaxProgressOnOneCycle { get; set; }
        public CocDouble CurrentProgressOnCycle { get; set; }
        public int TimesCompleted { get; set; }

        public delegate void StatisticUpdatedEventHandler(MissionStatistics updatedStatistics);

        /// <summary>
        /// Not serialized, so it is null after loading until PlayerStatistics assigns it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public StatisticUpdatedEventHandler StatisticUpdatedCallback { get; set; }

        public static MissionStatistics GenerateStatisticForMissionWithId(string missionId)
        {
            MissionStatistics s = new MissionStatistics();
            s.MissionId = missionId;
            s.MaxProgressOnOneCycle = 0;
            s.CurrentProgressOnCycle = 0;
            s.TimesCompleted = 0;
            return s;
        }

        public CocDouble GetMaxProgressReached()
        {
            return MaxProgressOnOneCycle > CurrentProgressOnCycle ? MaxProgressOnOneCycle : CurrentProgressOnCycle;
        }

        /// <summary>
        /// StatisticUpdatedCallback must be set before this is called, or invoking it throws.
        /// </summary>
        public void UpdateProgressOnCurrentCycle(CocDouble amount)
        {
            this.CurrentProgressOnCycle = this.CurrentProgressOnCycle + amount;
            StatisticUpdatedCallback(this);
        }

        /// <summary>
        /// Keeps the best cycle: with max 5 and current 8, max becomes 8 and current returns to 0;
        /// with max 9 it stays 9.
        /// </summary>
        public void ResetProgressOnCycle()
        {
            if (CurrentProgressOnCycle > MaxProgressOnOneCycle)
            {
                MaxProgressOnOneCycle = CurrentProgressOnCycle;
            }
            CurrentProgressOnCycle = 0;
        }

        public void CompleteMission()
        {
            ++TimesCompleted;
        }
    }

    public class PlayerStatistics
    {
        List<MissionStatistics> _playerStatistics;

        /// <summary>
        /// The saved list is kept by reference, so entries added later also appear in the caller's
        /// list.
        /// </summary>
        public PlayerStatistics(List<MissionStatistics> savedStatistics)
        {
            _playerStatistics = savedStatistics;

            foreach (MissionStatistics _missionStat in _playerStatistics)
            {
                _missionStat.StatisticUpdatedCallback = OnStatisticUpdatedHandler;
            }

            TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.GameBuilderManager>.Instance.OnPrestige += OnPrestigeHandler;
        }
        
        public MissionStatistics GetStatisticsOf(Mission mission)
        {
            return GetStatisticsOfMissionWithId(mission.Id);
        }

        /// <summary>
        /// An unknown ID yields a new zeroed entry that is added to the list and wired to the
        /// callback, so repeated calls return the same object.
        /// </summary>
        public MissionStatistics GetStatisticsOfMissionWithId(string missionId)
        {
            MissionStatistics statistics = _playerStatistics.Find(s => s.MissionId == missionId);

            if (statistics == null)
            {
                statistics = MissionStatistics.GenerateStatisticForMissionWithId(missionId);
                statistics.StatisticUpdatedCallback = OnStatisticUpdatedHandler;
                _playerStatistics.Add(statistics);
            }

            return statistics;
        }

        /// <summary>
        /// An updated entry missing from the list is logged as an error and added back.
        /// </summary>
        private void OnStatisticUpdatedHandler(MissionStatistics statistics)
        {
            if(!_playerStatistics.Contains(statistics))
            {
                Debug.LogError("Statistic not found");
                _playerStatistics.Add(statistics);
            }
        }

        private void OnPrestigeHandler(object sender, System.EventArgs e)
        {
            foreach (MissionStatistics mission in _playerStatistics)
            {
                mission.ResetProgressOnCycle();
            }
        }
    }
}
