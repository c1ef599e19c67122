/*
 * Keeps the player's merchant offer list, stored in the user's pending merchant offerings, filled
 * and up to date. A timer stamp on the user advances one interval per added offer. An offer goes
 * in at the front when the interval has elapsed and the list is below the per-refresh count, which
 * also serves as the list's capacity. Index-based queries let callers unlock, price, claim or
 * remove offers, and each change is announced through an event. Init must run before anything that
 * adds an offer, because it caches the offering manager that picks new offers.
 */
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Tutorial;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class OfferingMerchantManager
    {
        public delegate void OffersRefreshedEventHandler(object sender, EventArgs e);
        public event OffersRefreshedEventHandler OnOffersRefreshed;

        public delegate void OfferConsumedEventHandler(object sender, MerchantOfferEventArgs e);
        public event OfferConsumedEventHandler OnOfferConsumed;

        public delegate void OfferRemovedEventHandler(object sender, MerchantOfferEventArgs e);
        public event OfferRemovedEventHandler OnOfferRemoved;

        public delegate void OfferAddedEventHandler(object sender, MerchantOfferEventArgs e);
        public event OfferAddedEventHandler OnOfferAdded;

        public delegate void OfferUnlockedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Starts with an empty handler, so UnlockOffer can raise it without a null check; the
        /// other events are checked before they are raised.
        /// </summary>
        public event OfferUnlockedEventHandler OnOfferUnlocked = delegate { };

        private OfferingManager _offeringManager;

        public OfferingMerchantManager()
        {

        }

        /// <summary>
        /// Caches the offering manager used by AddNewOffer and GiveReward, then immediately adds
        /// one offer if one is due.
        /// </summary>
        public void Init()
        {
            _offeringManager = Singleton<OfferingManager>.Instance;
            AddOfferIfNeeded();
        }

        /// <summary>
        /// Adds at most one offer per call, so several overdue intervals are caught up across
        /// successive calls rather than in one.
        /// </summary>
        public void UpdateMerchandantOffers()
        {
            AddOfferIfNeeded();
        }

        /// <summary>
        /// Negative once the interval has passed, and zero when no refresh has been recorded.
        /// Either value counts as due in AddOfferIfNeeded.
        /// </summary>
        public TimeSpan GetNextRefreshRemainingTimeSpan()
        {
            return Singleton<UserManager>.Instance.LastTimeMerchantRefreshed != null ? (Singleton<UserManager>.Instance.LastTimeMerchantRefreshed.GetValueOrDefault().AddMinutes(EconomyManager.GlobalParameters.MerchantMinutesBetweenRefresh) - TimeUtil.Instance.Now()) : new TimeSpan();
        }

        /// <summary>
        /// Orders the stored list in place by each offer document's Order value, ascending. Indices
        /// held by callers change after sorting.
        /// </summary>
        public void SortOffers()
        {
            Singleton<UserManager>.Instance.PendingMerchantOfferings.Sort(delegate (PendingMerchantOfferingData a, PendingMerchantOfferingData b)
            {
                DocOfferingMerchandant offeringMerchandant = Singleton<EconomyManager>.Instance.GetOfferingMerchandant(a.OfferingId);
                DocOfferingMerchandant offeringMerchandant2 = Singleton<EconomyManager>.Instance.GetOfferingMerchandant(b.OfferingId);
                return offeringMerchandant.Order.CompareTo(offeringMerchandant2.Order);
            });
        }

        /// <summary>
        /// Time until the next offer plus one interval for each further offer still missing. With
        /// capacity 4, one offer held, 30-minute intervals and 10 minutes to the next refresh, the
        /// result is 10 + (4-1-1)*30 = 70 minutes.
        /// </summary>
        public TimeSpan GetNextFullMerchantTimeSpan()
        {
            if (IsFull())
            {
                return new TimeSpan();
            }
            TimeSpan nextRefreshRemainingTimeSpan = GetNextRefreshRemainingTimeSpan();
            int merchantNewOffersPerRefresh = EconomyManager.GlobalParameters.MerchantNewOffersPerRefresh;
            int currentOffersCount = GetCurrentOffersCount();
            // Now().AddMinutes(x) minus Now() turns the minute count into a TimeSpan.
            TimeSpan remainingOffersTimeSpan = TimeUtil.Instance.Now().AddMinutes((merchantNewOffersPerRefresh - currentOffersCount - 1) * EconomyManager.GlobalParameters.MerchantMinutesBetweenRefresh) - TimeUtil.Instance.Now();
            return nextRefreshRemainingTimeSpan.Add(remainingOffersTimeSpan);
        }

        public int GetCurrentOffersCount()
        {
            return Singleton<UserManager>.Instance.PendingMerchantOfferings.Count;
        }

        public bool IsFull()
        {
            return Singleton<UserManager>.Instance.PendingMerchantOfferings.Count >= EconomyManager.GlobalParameters.MerchantNewOffersPerRefresh;
        }

        /// <summary>
        /// Counts only offers whose document reports a positive time; offers without one are left
        /// out.
        /// </summary>
        public int GetTemporalCurrentOffersCount()
        {
            int num = 0;
            foreach (PendingMerchantOfferingData pendingOffer in Singleton<UserManager>.Instance.PendingMerchantOfferings)
            {
                if (Singleton<EconomyManager>.Instance.GetOfferingMerchandant(pendingOffer.OfferingId).GetTime(false) > 0f)
                {
                    num++;
                }
            }
            return num;
        }

        public bool ExistsOfferOfType(int offeringType)
        {
            foreach (PendingMerchantOfferingData pendingOffer in Singleton<UserManager>.Instance.PendingMerchantOfferings)
            {
                if (Singleton<EconomyManager>.Instance.GetOfferingMerchandant(pendingOffer.OfferingId).OfferKind == offeringType)
                {
                    return true;
                }
            }
            return false;
        }

        public bool ExistsOfferOfSubType(int offeringSubType)
        {
            foreach (PendingMerchantOfferingData pendingOffer in Singleton<UserManager>.Instance.PendingMerchantOfferings)
            {
                if (Singleton<EconomyManager>.Instance.GetOfferingMerchandant(pendingOffer.OfferingId).Subtype == offeringSubType)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Resolves a list position to its offer document. The index is not range-checked here.
        /// </summary>
        public DocOfferingMerchandant GetPendingOffer(int pendingOfferIndex)
        {
            return Singleton<EconomyManager>.Instance.GetOfferingMerchandant(Singleton<UserManager>.Instance.PendingMerchantOfferings[pendingOfferIndex].OfferingId);
        }

        /// <summary>
        /// Positions at or beyond the end are ignored.
        /// </summary>
        public void RemovePendingOffer(int offerIndex)
        {
            if (offerIndex >= Singleton<UserManager>.Instance.PendingMerchantOfferings.Count)
            {
                return;
            }
            // If the list was full, the timer was not advancing. It restarts from now, so the next
            // offer arrives one full interval after a slot opens rather than at once.
            if (Singleton<UserManager>.Instance.PendingMerchantOfferings.Count >= EconomyManager.GlobalParameters.MerchantNewOffersPerRefresh)
            {
                Singleton<UserManager>.Instance.LastTimeMerchantRefreshed = new DateTime?(TimeUtil.Instance.Now());
            }
            Singleton<UserManager>.Instance.PendingMerchantOfferings.RemoveAt(offerIndex);
            if (OnOfferRemoved != null)
            {
                OnOfferRemoved(this, null);
            }
        }

        /// <summary>
        /// An ad value takes precedence over a hard-currency price. Only offers with neither are
        /// treated as free.
        /// </summary>
        public static OfferPaymentType GetOfferType(DocOfferingMerchandant docOffer)
        {
            if (docOffer.Val2x > 0f)
            {
                return OfferPaymentType.AD;
            }
            if (docOffer.PriceHc > 0)
            {
                return OfferPaymentType.HC;
            }
            return OfferPaymentType.FREE;
        }

        public bool IsOfferLocked(int offerIndex)
        {
            return IsOfferInState(offerIndex, MerchandOfferingState.LOCKED);
        }

        public bool IsOfferReadyToClaim(int offerIndex)
        {
            return IsOfferInState(offerIndex, MerchandOfferingState.READY_TO_CLAIM);
        }

        public bool IsOfferClaimed(int offerIndex)
        {
            return IsOfferInState(offerIndex, MerchandOfferingState.CLAIMED);
        }

        /// <summary>
        /// Used to make a LOCKED (ad-type) offer claimable. No bounds or state check is done.
        /// </summary>
        public void UnlockOffer(int offerIndex)
        {
            Singleton<UserManager>.Instance.PendingMerchantOfferings[offerIndex].State = MerchandOfferingState.READY_TO_CLAIM;
            OnOfferUnlocked(this, EventArgs.Empty);
        }

        public CocDouble GetOfferPrice(int offerIndex)
        {
            DocOfferingMerchandant pendingOffer = GetPendingOffer(offerIndex);
            return pendingOffer.PriceHc;
        }

        /// <summary>
        /// Free and ad offers have a price of 0, so they pass whenever the hard-currency balance is
        /// not below zero.
        /// </summary>
        public bool CanBuyOffer(int offerIndex)
        {
            return Singleton<UserManager>.Instance.Resource3Hard >= GetOfferPrice(offerIndex);
        }

        /// <summary>
        /// Returns null and changes nothing unless the offer is ready to claim and affordable.
        /// </summary>
        public OfferingManager.RewardInfo TryClaimOffer(int offerIndex, bool isReward2x)
        {
            OfferingManager.RewardInfo result = null;
            if (IsOfferReadyToClaim(offerIndex) && CanBuyOffer(offerIndex))
            {
                // The document is captured before removal, so the consumed event can still report
                // its kind afterwards.
                DocOfferingMerchandant pendingOffer = GetPendingOffer(offerIndex);
                CocDouble offerPrice = GetOfferPrice(offerIndex);
                // Zero-price offers skip the currency update entirely.
                if (offerPrice > 0.0)
                {
                    Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-offerPrice, "Merchant " + pendingOffer.Description);
                }
                result = GiveReward(pendingOffer, isReward2x);
                // Marked CLAIMED just before removal. The entry leaves the list right away and may
                // restart the timer if the list was full.
                Singleton<UserManager>.Instance.PendingMerchantOfferings[offerIndex].State = MerchandOfferingState.CLAIMED;
                RemovePendingOffer(offerIndex);
                if (OnOfferConsumed != null)
                {
                    OnOfferConsumed(this, new MerchantOfferEventArgs(pendingOffer.OfferKind));
                }
            }
            return result;
        }

        public CocDouble GetRefreshOffersPrice()
        {
            return EconomyManager.GlobalParameters.MerchantRefreshOffersPrice;
        }

        public bool CanPayRefreshOffers()
        {
            return Singleton<UserManager>.Instance.Resource3Hard >= GetRefreshOffersPrice();
        }

        /// <summary>
        /// Charges the refresh price only when the balance covers it, then replaces every offer.
        /// </summary>
        public bool TryBuyRefreshOffers()
        {
            if (CanPayRefreshOffers())
            {
                Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-GetRefreshOffersPrice(), "Merchant Refresh");
                RefreshAllOffers();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skipped during the forced tutorial. Advancing the stamp from its previous value rather
        /// than from now keeps the offers on a fixed schedule. With no stamp, the base is the
        /// default DateTime, so offers keep being added on later calls until the list is full.
        /// </summary>
        private void AddOfferIfNeeded()
        {
            if (!Singleton<CocTutorialManager>.Instance.IsRunningForcedTutorial && !IsFull() && GetNextRefreshRemainingTimeSpan().TotalMilliseconds <= 0.0)
            {
                Singleton<UserManager>.Instance.LastTimeMerchantRefreshed = new DateTime?(Singleton<UserManager>.Instance.LastTimeMerchantRefreshed.GetValueOrDefault().AddMinutes(EconomyManager.GlobalParameters.MerchantMinutesBetweenRefresh));
                AddNewOffer();
                if (OnOfferAdded != null)
                {
                    OnOfferAdded(this, null);
                }
            }
        }

        /// <summary>
        /// Fills up to the per-refresh count, but AddNewOffer may add nothing when no document
        /// matches. The list can therefore end up shorter than capacity.
        /// </summary>
        private void RefreshAllOffers()
        {
            Singleton<UserManager>.Instance.PendingMerchantOfferings.Clear();
            for (int i = 0; i < EconomyManager.GlobalParameters.MerchantNewOffersPerRefresh; i++)
            {
                AddNewOffer();
            }
            // Restarts the timer from now, so the next single offer comes one interval after the
            // refresh.
            Singleton<UserManager>.Instance.LastTimeMerchantRefreshed = new DateTime?(TimeUtil.Instance.Now());
            if (OnOffersRefreshed != null)
            {
                OnOffersRefreshed(this, null);
            }
        }

        /// <summary>
        /// Asks the offering manager to choose an id among the merchant offerings. Ad offers start
        /// LOCKED and all others start ready to claim.
        /// </summary>
        private void AddNewOffer()
        {
            int rewardId = _offeringManager.ChooseRewardId(OfferingDealer.Merchandant, Singleton<EconomyManager>.Instance.GetOfferingsMerchandantCount());
            DocOfferingMerchandant offerDoc = Singleton<EconomyManager>.Instance.GetOfferingMerchandant(rewardId);
            if (offerDoc != null)
            {
                MerchandOfferingState state = ((GetOfferType(offerDoc) == OfferPaymentType.AD) ? MerchandOfferingState.LOCKED : MerchandOfferingState.READY_TO_CLAIM);
                // Inserting at index 0 puts the newest offer first and shifts every existing
                // offer's index by one.
                Singleton<UserManager>.Instance.PendingMerchantOfferings.Insert(0, new PendingMerchantOfferingData(rewardId, state));
            }
        }

        /// <summary>
        /// Hands the reward to the offering manager with the offer's payment type, then reports an
        /// analytics event using the offer's FREE-type value.
        /// </summary>
        private OfferingManager.RewardInfo GiveReward(DocOfferingMerchandant docOffer, bool isReward2x = false)
        {
            OfferingManager.RewardInfo result = _offeringManager.GiveReward(docOffer, GetOfferType(docOffer), isReward2x);
            Singleton<AnalyticsManager>.Instance.SendEventMerchant(true, isReward2x, docOffer.Description, docOffer.GetValue(OfferPaymentType.FREE, isReward2x));
            return result;
        }

        /// <summary>
        /// Out-of-range indices at or beyond the end read as not in the given state instead of
        /// throwing.
        /// </summary>
        private bool IsOfferInState(int offerIndex, MerchandOfferingState state)
        {
            return offerIndex < Singleton<UserManager>.Instance.PendingMerchantOfferings.Count && Singleton<UserManager>.Instance.PendingMerchantOfferings[offerIndex].State == state;
        }
    }
}
