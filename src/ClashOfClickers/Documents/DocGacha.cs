using System;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Documents
{
    /// <summary>
    /// A chest ("Gachas" sheet). Its price and fixed rewards change with the stage: each
    /// "NewGachaRewards" row gives them up to a stage, and the row of the player's stage is used.
    /// </summary>
    public class DocGacha
    {
        public enum GachaTypeEnum
        {
            Totem,
            Tutorial,
            Shop,
        }

        public int GachaId { get; set; }

        /// <summary>
        /// One of the GachaTypeEnum names.
        /// </summary>
        public string GachaType { get; set; }
        public GachaTypeEnum GachaTypeE
        {
            get { return (GachaTypeEnum)Enum.Parse(typeof(GachaTypeEnum), GachaType); }
        }

        /// <summary>
        /// Name sent to analytics.
        /// </summary>
        public string AnalName { get; set; }
        public double MinutesCooldown { get; set; }
        public int MaxSaved { get; set; }
        public int IconIndex { get; set; }
        /// <summary>
        /// A GachaManager.GachaCurrency value.
        /// </summary>
        public int Currency { get; set; }
        public int LocName { get; set; }
        public int LocDescription { get; set; }

        public CocDouble Price => GetRangeForCurrentStage().Price;
        public float PriceFactor => GetRangeForCurrentStage().PriceFactor;
        public int ExtraRewardSlots => GetRangeForCurrentStage().ExtraRewardSlots;

        /// <summary>
        /// The battle reward of the stage (the record stage when the sheet says so) times the
        /// range's gold factor.
        /// </summary>
        public CocDouble GoldReward
        {
            get
            {
                int stage = _useRecordStageForGoldRewardCalculation ? Singleton<UserManager>.Instance.RecordStage : Singleton<UserManager>.Instance.Stage;
                return Singleton<EconomyManager>.Instance.GetRewardForStage(stage - 1) * GetRangeForCurrentStage().GoldRewardFactor;
            }
        }

        public CocDouble GemsReward => GetRangeForCurrentStage().GemsReward;

        public void SetUseRecordStageForGoldRewardCalculationTo(bool useRecordStage)
        {
            _useRecordStageForGoldRewardCalculation = useRecordStage;
        }

        /// <summary>
        /// Ranges must be added by ascending maxStage.
        /// </summary>
        public void AddGachaInfoForStage(int maxStage, DocGachaPerStageRange range)
        {
            _stageRanges.Add(new KeyValuePair<int, DocGachaPerStageRange>(maxStage, range));
        }

        /// <summary>
        /// The rewards every opening gives: gold and gems when above zero, then the drawn hero
        /// cards and ascend items of each rarity.
        /// </summary>
        public List<DocGachaReward> GetFixedRewards()
        {
            List<DocGachaReward> rewards = new List<DocGachaReward>();
            DocGachaPerStageRange range = GetRangeForCurrentStage();

            CocDouble gold = GoldReward;
            if (gold > 0)
            {
                rewards.Add(new DocGachaReward { GachaId = GachaId, Type = (int)GachaManager.GachaRewardType.SOFT2, Count = gold });
            }

            if (range.GemsReward > 0)
            {
                rewards.Add(new DocGachaReward { GachaId = GachaId, Type = (int)GachaManager.GachaRewardType.HARD_CURRENCY, Count = range.GemsReward });
            }

            foreach (HeroGachaRewardInfo heroInfo in range.HeroRewardInfos)
            {
                rewards.AddRange(heroInfo.GetRandomRewards());
            }

            foreach (CollectibleGachaRewardInfo collectibleInfo in range.CollectibleRewardInfos)
            {
                rewards.AddRange(collectibleInfo.GetRandomRewards());
            }

            return rewards;
        }

        /// <summary>
        /// (min, max) hero cards given per rarity.
        /// </summary>
        public List<KeyValuePair<int, int>> GetHeroCardsAmountRangePerRarity()
        {
            List<KeyValuePair<int, int>> ranges = new List<KeyValuePair<int, int>>();
            foreach (HeroGachaRewardInfo heroInfo in GetRangeForCurrentStage().HeroRewardInfos)
            {
                ranges.Add(new KeyValuePair<int, int>(heroInfo.MinAmount, heroInfo.MaxAmount));
            }
            return ranges;
        }

        /// <summary>
        /// (min, max) ascend items given per rarity.
        /// </summary>
        public List<KeyValuePair<int, int>> GetAscendObjectsAmountRangePerRarity()
        {
            List<KeyValuePair<int, int>> ranges = new List<KeyValuePair<int, int>>();
            foreach (CollectibleGachaRewardInfo collectibleInfo in GetRangeForCurrentStage().CollectibleRewardInfos)
            {
                ranges.Add(new KeyValuePair<int, int>(collectibleInfo.MinAmount, collectibleInfo.MaxAmount));
            }
            return ranges;
        }

        /// <summary>
        /// The first range whose maxStage is at or above the player's stage; past the last one, the
        /// last one.
        /// </summary>
        private DocGachaPerStageRange GetRangeForCurrentStage()
        {
            int stage = Singleton<UserManager>.Instance.Stage;
            for (int i = 0; i < _stageRanges.Count; i++)
            {
                if (stage <= _stageRanges[i].Key)
                {
                    return _stageRanges[i].Value;
                }
            }
            return _stageRanges[_stageRanges.Count - 1].Value;
        }

        private bool _useRecordStageForGoldRewardCalculation;
        private List<KeyValuePair<int, DocGachaPerStageRange>> _stageRanges = new List<KeyValuePair<int, DocGachaPerStageRange>>();
    }
}
