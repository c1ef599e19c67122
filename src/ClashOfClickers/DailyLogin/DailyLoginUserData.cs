/*
 * Serializable daily login progress: the next-day deadline, the reward state, the last claimed day
 * index and the cycle, plus hero card rewards with the day each was earned. The defaults describe
 * a fresh user: a reward ready to claim, nothing claimed (-1) and cycle 0.
 */
using System;
using System.Collections.Generic;
using ClashOfClickers.Managers;

namespace ClashOfClickers.DailyLogin
{
    [Serializable]
    public class DailyLoginUserData
    {
        [Serializable]
        public class HeroReward
        {
            public HeroReward(int dayItWasReceived, int rarity)
            {
                DayItWasReceived = dayItWasReceived;
                Rarity = rarity;
            }
        
            public int DayItWasReceived { get; private set; }
            public int Rarity { get; private set; }
        }

        public DateTime? DailyLoginNextDayDate;
        public DailyLoginManager.RewardState DailyLoginRewardState = DailyLoginManager.RewardState.ReadyToClaim;
        public int LastDailyLoginRewardClaimed = -1;
        public int Cycle;
        /// <summary>
        /// Created on first access through HeroRewards, so callers never get null.
        /// </summary>
        private List<HeroReward> _heroRewards;

        public List<HeroReward> HeroRewards
        {
            get
            {
                if (_heroRewards == null)
                {
                    _heroRewards = new List<HeroReward>();
                }
                return _heroRewards;
            }
        }
    }
}
