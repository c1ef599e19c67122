using System.Collections.Generic;
using ClashOfClickers.MissionSystem;

namespace ClashOfClickers.Documents
{
    public partial class User
    {
        #region Mission system

        /// <summary>
        /// All stay null in a new profile; UserManager and the mission system create them when
        /// first used.
        /// </summary>
        public List<MissionStatistics> PlayerMissionStatistics;
        public Mission.PersistenceData[] CurrentMissions;
        public Mission.State[] TutorialMissionsState;
        public ChestMission.PersistenceData[] ChestMission;

        #endregion
    }
}
