using System.Collections.Generic;

namespace ClashOfClickers.Documents
{
    /// <summary>
    /// What a chest costs and gives up to one stage ("NewGachaRewards" sheet): price, gold and gems,
    /// how many raffled rewards it adds, and its fixed hero cards and ascend items per rarity.
    /// </summary>
    public class DocGachaPerStageRange
    {
        public CocDouble Price { get; set; }
        public float PriceFactor { get; set; }
        public int ExtraRewardSlots { get; set; }

        /// <summary>
        /// Gold given, as a factor of the battle reward of the stage.
        /// </summary>
        public float GoldRewardFactor { get; private set; }
        public int GemsReward { get; private set; }

        /// <summary>
        /// One entry per rarity, in the order they were added (rarity 0 first).
        /// </summary>
        public List<HeroGachaRewardInfo> HeroRewardInfos { get; private set; }
        public List<CollectibleGachaRewardInfo> CollectibleRewardInfos { get; private set; }

        public DocGachaPerStageRange()
        {
            Price = new CocDouble();
            HeroRewardInfos = new List<HeroGachaRewardInfo>();
            CollectibleRewardInfos = new List<CollectibleGachaRewardInfo>();
        }

        public void SetGoldRewardFactor(float goldRewardFactor)
        {
            GoldRewardFactor = goldRewardFactor;
        }

        public void SetGemsReward(int gemsReward)
        {
            GemsReward = gemsReward;
        }

        /// <summary>
        /// Adds the hero cards of the next rarity: each call is one rarity more than the last.
        /// </summary>
        public void AddHeroRewardInfo(int minCardsAmount, int maxCardsAmount, int minDivisions, int maxDivisions, FixedRewardAmountWeights amountWeights, int minLevel, int maxLevel, FixedRewardAmountWeights levelWeights)
        {
            HeroRewardInfos.Add(new HeroGachaRewardInfo(HeroRewardInfos.Count, minCardsAmount, maxCardsAmount, minDivisions, maxDivisions, amountWeights, minLevel, maxLevel, levelWeights));
        }

        /// <summary>
        /// Adds the ascend items of the next rarity: each call is one rarity more than the last.
        /// </summary>
        public void AddCollectibleRewardInfo(int minAmount, int maxAmount, int minDivisions, int maxDivisions, FixedRewardAmountWeights amountWeights)
        {
            CollectibleRewardInfos.Add(new CollectibleGachaRewardInfo(CollectibleRewardInfos.Count, minAmount, maxAmount, minDivisions, maxDivisions, amountWeights));
        }
    }
}
