/*
 * Works out a stage-clear reward and grants it: Init or CalculateBattleRewards caches a
 * second-currency amount and a gacha index, which GiveBattleRewards then pays out, records in
 * analytics, queues in the user's pending rewards and saves. The public getters only return what
 * the last calculation cached, so a calculation must run before they are read.
 */
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class BattleRewardManager : Singleton<BattleRewardManager>
    {
        private int _gachaIndex;
        CocDouble _rewardC2 = (CocDouble)0;

        public int GachaIndex => _gachaIndex;
        public CocDouble RewardC2 => _rewardC2;

        public void Init()
        {
            CalculateBattleRewards(true);
        }

        /// <summary>
        /// Passing false refreshes only the currency amount and keeps the gacha index from the
        /// previous calculation.
        /// </summary>
        public void CalculateBattleRewards(bool enableGachaReward)
        {
            CacheBasicReward();

            if (enableGachaReward)
                CacheGachaReward();
        }

        public void GiveBattleRewards()
        {
            Singleton<GameBuilderManager>.Instance.UpdateResource2(_rewardC2, true, true, "GachaStage");
            // The balance string is read after UpdateResource2, so the event carries the balance
            // that already includes the reward.
            Singleton<AnalyticsManager>.Instance.SendEventBalanceCurrency(true, "GachaStage", "C2", Singleton<BattleRewardManager>.Instance.RewardC2.ToString(), Singleton<UserManager>.Instance.Resource2.ToString());

            Singleton<UserManager>.Instance.PendingRewards.Add(_gachaIndex);

            Singleton<UserManager>.Instance.SavePlayerData();
        }

        void CacheBasicReward()
        {
            // The stage number is reduced by one before the economy lookup.
            _rewardC2 = GetBasicReward(Singleton<UserManager>.Instance.Stage - 1);
        }

        void CacheGachaReward()
        {
            // The victory count is turned into an index that never goes below zero: 0 or fewer
            // victories give 0, and 3 victories give 2.
            _gachaIndex = Singleton<EconomyManager>.Instance.GetGachaPerStage(Singleton<UserManager>.Instance.Victories <= 0 ? 0 : Singleton<UserManager>.Instance.Victories -1).GachaId;
            if (!Singleton<GachaManager>.Instance.IsGachaTotem(_gachaIndex))
            {
                // Falls back to the first index, counting up from 0, that IsGachaTotem accepts.
                _gachaIndex = 0;
                while (!Singleton<GachaManager>.Instance.IsGachaTotem(_gachaIndex))
                    _gachaIndex++;
            }
        }

        CocDouble GetBasicReward(int stage)
        {
            // The multipliers stack. For example, a base of 100 with a totem modifier of 0.1, a
            // booster of 0.5 and a behaviour modifier of 0 gives 100 × 1.1 × 1.5 × 1 = 165.
            CocDouble rewardAmount = Singleton<EconomyManager>.Instance.GetRewardForStage(stage);

            //Apply totem modifier
            rewardAmount *= 1f + Singleton<EconomyManager>.Instance.GetPerkModifierValue(EconomyManager.PerkTypes.PerkTotemRewardModifier, 0, 0);

            //Apply offer modifier
            rewardAmount *= 1f + Singleton<BoosterManager>.Instance.GetBonusValue(Documents.DocBooster.EnumType.ExtraBattleReward);

            rewardAmount *= 1f + Singleton<BehaviourModifiersManager>.Instance.RewardProductionModifierValue;

            return rewardAmount;
        }
    }
}
