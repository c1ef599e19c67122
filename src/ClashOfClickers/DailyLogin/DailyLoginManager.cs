/*
 * Runs a 21-day daily login reward track whose progress is stored on the user manager singleton.
 * Once economy data has loaded, a coroutine checks the state every second. While on cooldown,
 * reaching the stored next-day date makes the next reward claimable and moves the deadline to
 * tomorrow's midnight. While a reward waits unclaimed, reaching the deadline resets progress to
 * day 0. Claiming grants the reward for the current cycle and day, records hero cards and claim
 * counts, and switches to cooldown. After the last day, the cycle advances and progress restarts,
 * and events notify listeners at each step.
 */
using System;
using System.Collections;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using UnityEngine;

namespace ClashOfClickers.DailyLogin
{
    public class DailyLoginManager : Singleton<DailyLoginManager>
    {
        /// <summary>
        /// Days per cycle; reward indices are cycle * 21 + day, and the last day index is 20.
        /// </summary>
        public const int AmountOfDailyRewards = 21;
        /// <summary>
        /// Seconds between state checks in the polling coroutine.
        /// </summary>
        private const float UpdateStateTimeInterval = 1;

        /// <summary>
        /// Events start with empty handlers, so they can be invoked without a null check.
        /// </summary>
        public event Action OnNewDailyLoginDayBegan = () => {};
        public event Action<OfferingManager.RewardInfo> OnDailyLoginRewardClaimed = delegate(OfferingManager.RewardInfo info) {};
        public event Action OnDailyLoginProgressWasReset = () => { };
        
        public enum RewardState {OnCooldown, ReadyToClaim }

#region Want to test
        private IEnumerator Start()
        {
            yield return null;
            // The handler unsubscribes itself on the first load, so the polling coroutine is
            // started once.
            Singleton<EconomyManager>.Instance.OnLoadDataFinish += OnLoadDataFinishHandler;
        }
#endregion

    #region Queries
        public bool IsCurrentDailyLoginRewardClaimable()
        {
            return Singleton<UserManager>.Instance.DailyLoginRewardState == RewardState.ReadyToClaim;
        }

        public int GetCurrentDay()
        {
            // Days count from 0. While claimable, the current day is the one after the last claim
            // (last claimed 4 gives 5). On cooldown, it is the day just claimed. Fresh progress
            // (-1, ReadyToClaim) gives day 0.
            switch (Singleton<UserManager>.Instance.DailyLoginRewardState)
            {
                case RewardState.ReadyToClaim:
                    return Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed + 1;
                case RewardState.OnCooldown:
                default:
                    return Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed;
            }
        }

        public void ClaimCurrentDailyReward()
        {
            // Incrementing first makes the claimed day the new current one (-1 becomes 0 on the
            // first claim). The reward, hero record and register all use that value.
            Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed++;
            
            var earnedReward = GiveRewardOfDay(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed);
            
            SaveHeroRewardIfNecessary(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed);
            SwitchState(RewardState.OnCooldown);
            UpdateClaimedDaysRegister(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed);
            
            //I am using day instead of reward day because we disscuse about that is what would be most useful
            Singleton<AnalyticsManager>.Instance.SendEventDailyLogin(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed);

            // Day 0 on cooldown means this was the first claim. UpdateState ignores users with no
            // claim, so this starts the first countdown.
            if (GetCurrentDay() == 0)
            {
                SetNewEndingTime();
            }

            OnDailyLoginRewardClaimed(earnedReward);
            
            // Runs after the event, so listeners see day 20 as claimed before progress wraps to a
            // new cycle.
            UpdateProgressIfLastRewardWasClaimed();
        }
        public TimeSpan GetTimeUntilNextReward()
        {
            // Negative once the deadline has passed; the coroutine acts on it within about a
            // second.
            return Singleton<UserManager>.Instance.DailyLoginNextDayDate.Value - TimeUtil.Instance.Now();
        }

        public bool HasRewardBeenClaimed(int day)
        {
            // Any day up to the last claimed index counts as claimed; after a reset (-1), none do.
            return day <= Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed;
        }

        public bool DidTheUserClaimTheFirstReward()
        {
            return Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed >= 0;
        }

        public DocOfferingDailyLogin GetRewardForDay(int day)
        {
            // For example, cycle 2, day 5 reads economy reward 2 * 21 + 5 = 47.
            int index = ((Singleton<UserManager>.Instance.DailyLoginCycle * AmountOfDailyRewards) + day);
            return Singleton<EconomyManager>.Instance.GetDailyLoginReward(index);
        }
    #endregion

    #region Private methods
        private void OnLoadDataFinishHandler()
        {
            Singleton<EconomyManager>.Instance.OnLoadDataFinish -= OnLoadDataFinishHandler;
            StartCoroutine(UpdateStateCoroutine());
        }

        private IEnumerator UpdateStateCoroutine()
        {
            while (true)
            {
                UpdateState();
                
                yield return new WaitForSeconds(UpdateStateTimeInterval);
            }
        }

        private void UpdateState()
        {
            // Users who have never claimed have no deadline yet, so nothing is checked.
            if (!DidTheUserClaimTheFirstReward())
            {
                return;
            }
            switch (Singleton<UserManager>.Instance.DailyLoginRewardState)
            {
                case RewardState.OnCooldown:
                    // Reaching the deadline opens the next reward and sets a new deadline at
                    // tomorrow's midnight, which is when it expires if left unclaimed.
                    CallIfTimeHasExpired(() =>
                    {
                        SwitchState(RewardState.ReadyToClaim);
                        SetNewEndingTime();
                    });
                    break;
                case RewardState.ReadyToClaim:
                    // Missing the deadline with a reward waiting sends the track back to day 0;
                    // the cycle number is kept.
                    CallIfTimeHasExpired(ResetProgress);
                    break;
            }
        }

        private void CallIfTimeHasExpired(Action action)
        {
            if (HasTimeOfNextDayExpired())
            {
                action();
            }
        }

        private void SetNewEndingTime()
        {
            // DateTime.Today is local midnight, so the deadline is the start of tomorrow whatever
            // the time of the claim.
            Singleton<UserManager>.Instance.DailyLoginNextDayDate = DateTime.Today.AddDays(1);
            OnNewDailyLoginDayBegan();
        }

        private OfferingManager.RewardInfo GiveRewardOfDay(int day)
        {
            var rewardInfo = GetRewardForDay(day);

            return Singleton<OfferingManager>.Instance.GiveReward(rewardInfo, User.OfferPaymentType.FREE, false);
        }

        private void UpdateProgressIfLastRewardWasClaimed()
        {
            // Day 20 is the last of 21. Claiming it advances the cycle and leaves day 0 claimable.
            if (Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed >= AmountOfDailyRewards-1)
            {
                IncreaseCycle();
                ResetProgress();
            }
        }

        private void ResetProgress()
        {
            ResetLastClaimedDay();
            SwitchState(RewardState.ReadyToClaim);
            Singleton<UserManager>.Instance.DailyLoginHeroRewards.Clear();
            OnNewDailyLoginDayBegan();
            OnDailyLoginProgressWasReset();
        }

        private void IncreaseCycle()
        {
            Singleton<UserManager>.Instance.DailyLoginCycle++;
            var totalAmountOfDailyRewards = Singleton<EconomyManager>.Instance.GetDailyLoginRewardCount();
            // Integer division: with 70 rewards, there are 3 full cycles. Going past the last one
            // holds the cycle at 2, so the final track repeats.
            var maxCycle = totalAmountOfDailyRewards / AmountOfDailyRewards;
            
            if (Singleton<UserManager>.Instance.DailyLoginCycle >= maxCycle)
            {
                Singleton<UserManager>.Instance.DailyLoginCycle = maxCycle - 1;
            }
        }

        private void SwitchState(RewardState newState)
        {
            Singleton<UserManager>.Instance.DailyLoginRewardState = newState;
        }

        private bool HasTimeOfNextDayExpired()
        {
            return TimeUtil.Instance.Now() >= Singleton<UserManager>.Instance.DailyLoginNextDayDate.Value;
        }

        private void ResetLastClaimedDay()
        {
            Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed = -1;
        }
        
        private void SaveHeroRewardIfNecessary(int day)
        {
            var rewardInfo = GetRewardForDay(day);
            
            if (rewardInfo.OfferKind == GlobalConstants.OfferHeroCard)
            {
                // The rarity is resolved now and saved with the day it was earned.
                var rarity = Singleton<HeroesManager>.Instance.GetRarityByAddingToMaxUnlockedRarity(rewardInfo.Subtype);
                var heroReward = new DailyLoginUserData.HeroReward(day, rarity);
                Singleton<UserManager>.Instance.DailyLoginHeroRewards.Add(heroReward);
            }
        }

        private void UpdateClaimedDaysRegister(int claimedDay)
        {
            // Counts how many times each day index has been claimed, across cycles and resets.
            if (Singleton<UserManager>.Instance.DailyLoginClaimedDaysRegister.ContainsKey(claimedDay) == true)
            {
                Singleton<UserManager>.Instance.DailyLoginClaimedDaysRegister[claimedDay] += 1;
            }
            else
            {
                Singleton<UserManager>.Instance.DailyLoginClaimedDaysRegister[claimedDay] = 1;
            }
        }

    #endregion
        
    }
}
