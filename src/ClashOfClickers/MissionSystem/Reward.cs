using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.MissionSystem
{
    /// <summary>
    /// What a mission pays when claimed: gems are paid as the multiplier itself, gold as the
    /// multiplier times the reward of the given stage, as the shop's gold packs are.
    /// </summary>
    public class Reward
    {
        public enum RewardType
        {
            Gems,
            Gold
        }

        private const string AnalyticsSource = "Missions";

        public RewardType Type { get; private set; }

        public CocDouble AmountMultiplier { get; set; }

        public Reward(RewardType type)
        {
            Type = type;
            AmountMultiplier = CocDouble.Zero;
        }

        /// <summary>
        /// The amount paid at the given stage.
        /// </summary>
        private CocDouble GetAmount(int stage)
        {
            return Type == RewardType.Gold ?
                AmountMultiplier * Singleton<EconomyManager>.Instance.GetRewardForStage(stage) : AmountMultiplier;
        }

        public void GiveReward(int stage)
        {
            if (Type == RewardType.Gold)
            {
                Singleton<GameBuilderManager>.Instance.ModifyResource2(GetAmount(stage), true, true, AnalyticsSource);
            }
            else
            {
                Singleton<GameBuilderManager>.Instance.ModifyResource3Hard(GetAmount(stage), AnalyticsSource);
            }
        }
    }
}
