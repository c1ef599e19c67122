/*
 * Counts upgrade evolutions toward a mission and passes along the index of the upgrade that
 * evolved.
 */
namespace ClashOfClickers.MissionSystem
{
    #region Using Directives
    using ClashOfClickers.Managers;
    using TaldeNor.DesignPatterns;
    #endregion

    public class BuyPerkMission : Mission
    {
        /// <summary>
        /// One arguments object, built with 1d, is created per mission and reused. Each event
        /// overwrites its "UpgradeIndex" entry before forwarding it.
        /// </summary>
        Mission.EventArgs _eventArgs;

        public BuyPerkMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission) 
            : base (id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            _eventArgs = new Mission.EventArgs(1d);
            Singleton<EconomyManager>.Instance.OnUpgradeEvolve += OnUpgradeEvolveHandler;
        }

        private void OnUpgradeEvolveHandler(int upgradeIndex)
        {
            _eventArgs.Arguments["UpgradeIndex"] = upgradeIndex;
            OnMissionEventHandler(_eventArgs);
        }
    }
}
