/*
 * Runs timed boosters whose state is stored per booster in the user's data and whose definitions
 * come from the economy documents, both indexed by the same booster id. Init pads the stored list
 * to the number of defined boosters, sums the bonuses and starts a once-per-second check that
 * switches off expired boosters. Activation and deactivation both rebuild the per-type bonus
 * totals and then raise static events, which BuilderCrowRewardManager listens to. Times come from
 * UnbiasedTime, and the bonus for a type is the sum over all of its active boosters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User.BoostersData;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class BoosterManager : Singleton<BoosterManager>
    {
        public static event Action<int> OnBoosterActivated;
        public static event Action<int> OnBoosterDeactivated;

        /// <summary>
        /// Bonus sum for each booster type, indexed by the enum's integer value; there are five
        /// slots, so type values must fall between 0 and 4.
        /// </summary>
        private float[] _totalBonusPerBoosterType = new float[5];

        public void Init()
        {
            // Adds empty entries until the saved data has one per defined booster, so economy ids
            // can index it; surplus saved entries are kept.
            while (UserManager.Instance.BoostersStatus.Boosters.Count < EconomyManager.Instance.GetBoostersCount())
            {
                BoosterData boosterData = new BoosterData();
                UserManager.Instance.BoostersStatus.Boosters.Add(boosterData);
            }

            CalculateBonusValues();
            StartCoroutine(CheckBoostersDeactivationCoroutine());
        }

        public float GetBonusValue(DocBooster.EnumType boosterType)
        {
            return _totalBonusPerBoosterType[(int)boosterType];
        }

        public void ActivateBooster(int boosterId, float? bonusValue = null, float? boosterDuration = null)
        {
            DocBooster booster = GetBoosterDoc(boosterId);
            BoosterData boosterData = GetBoosterData(boosterId);
            // A null argument falls back to the booster document's bonus or duration.
            bonusValue = (bonusValue == null) ? booster.BonusValue : bonusValue;
            boosterDuration = (boosterDuration == null) ? booster.DurationInMinutes : boosterDuration;
            boosterData.Active = true;
            // The bonus is replaced, not added, so a second activation with another value
            // overrides the first.
            boosterData.BonusValue = (float)bonusValue;
            // Durations stack: if the booster is still running, the new time extends its current
            // end; otherwise it counts from now. For example, 10 minutes left plus a 30-minute
            // activation ends 40 minutes from now.
            DateTime startTime = (boosterData.EndTime <= UnbiasedTime.Instance.Now()) ? UnbiasedTime.Instance.Now() : boosterData.EndTime;
            boosterData.EndTime = startTime.AddMinutes((float)boosterDuration);
            CalculateBonusValues();
            if (OnBoosterActivated != null)
            {
                OnBoosterActivated(boosterId);
            }
        }

        public int GetActiveBoostersCount()
        {
            int count = 0;
            int boostersCount = UserManager.Instance.BoostersStatus.Boosters.Count;
            for (int i = 0; i < boostersCount; i++)
            {
                if (IsBoosterActive(i))
                {
                    count++;
                }
            }
            return count;
        }

        public bool IsBoosterActive(int boosterId)
        {
            BoosterData boosterData = GetBoosterData(boosterId);
            return boosterData.Active;
        }

        public bool IsBoosterTypeActive(DocBooster.EnumType boosterType)
        {
            int boostersCount = UserManager.Instance.BoostersStatus.Boosters.Count;
            for (int i = 0; i < boostersCount; i++)
            {
                DocBooster boosterDoc = GetBoosterDoc(i);
                if (boosterDoc.GetBoosterType() == boosterType && IsBoosterActive(i))
                {
                    return true;
                }
            }
            return false;
        }

        public TimeSpan GetBoosterRemainingTime(int boosterId)
        {
            BoosterData boosterData = GetBoosterData(boosterId);
            // This is negative once the end time has passed but before the coroutine has switched
            // the booster off.
            return boosterData.EndTime - UnbiasedTime.Instance.Now();
        }

        public bool IsBoosterLockingHorg(int boosterId)
        {
            DocBooster.EnumType boostertype = GetBoosterDoc(boosterId).GetBoosterType();
            // Only the two generation types return true; BuilderCrowRewardManager uses this to
            // stop and release its crows.
            return boostertype == DocBooster.EnumType.ExtraSwipeGeneration || boostertype == DocBooster.EnumType.ExtraComboGeneration;
        }

        private IEnumerator CheckBoostersDeactivationCoroutine()
        {
            // The count is read once when the coroutine starts and reused on every pass.
            int boostersCount = UserManager.Instance.BoostersStatus.Boosters.Count;
            while (true)
            {
                for (int i = 0; i < boostersCount; i++)
                {
                    BoosterData boosterData = GetBoosterData(i);
                    // A booster whose end time passed while the game was closed is switched off on
                    // the first pass after Init.
                    if (boosterData.Active && boosterData.EndTime <= UnbiasedTime.Instance.Now())
                    {
                        DeactivateBooster(i);
                    }
                }
                yield return new WaitForSeconds(1);
            }
        }

        private void CalculateBonusValues()
        {
            int boostersCount = UserManager.Instance.BoostersStatus.Boosters.Count;

            // Totals are cleared and summed again over all active boosters, so each call rebuilds
            // them from the stored data.
            for (int i = 0; i < _totalBonusPerBoosterType.Length; i++)
            {
                _totalBonusPerBoosterType[i] = 0;
            }

            for (int i = 0; i < boostersCount; i++)
            {
                BoosterData boosterData = GetBoosterData(i);
                if (boosterData.Active)
                {
                    _totalBonusPerBoosterType[(int)GetBoosterDoc(i).GetBoosterType()] += boosterData.BonusValue;
                }
            }
        }

        private void DeactivateBooster(int boosterId)
        {
            BoosterData boosterData = GetBoosterData(boosterId);
            boosterData.Active = false;
            // Zeroing the value keeps a later recalculation from counting it.
            boosterData.BonusValue = 0;

            CalculateBonusValues();

            if (OnBoosterDeactivated != null)
            {
                OnBoosterDeactivated(boosterId);
            }
        }

        private BoosterData GetBoosterData(int boosterId)
        {
            // Ids are positions in the stored list; an id past its end throws.
            return UserManager.Instance.BoostersStatus.Boosters[boosterId];
        }

        private DocBooster GetBoosterDoc(int boosterId)
        {
            return EconomyManager.Instance.GetBooster(boosterId);
        }
    }
}
