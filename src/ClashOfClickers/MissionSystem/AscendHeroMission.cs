/*
 * Counts hero ascensions toward a mission by forwarding each HeroesManager.OnHeroAscended event to
 * the base Mission handler with the default event arguments.
 */
namespace ClashOfClickers.MissionSystem
{
    #region Using Directives
    using ClashOfClickers.Managers;
    using TaldeNor.DesignPatterns;
    #endregion

    public class AscendHeroMission : Mission
    {
        public AscendHeroMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission) 
            : base (id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made in the constructor, so each instance listens from creation.
            Singleton<HeroesManager>.Instance.OnHeroAscended += OnHeroAscendedHandler;
        }

        private void OnHeroAscendedHandler(object sender, System.EventArgs e)
        {
            OnMissionEventHandler(Mission.EventArgs.Default);
        }
    }
}
