/*
 * Turns a finished crow into one pending reward offer and settles that offer when the player takes
 * it. When GameBuilderManager raises OnCrowEnd during play, the handler looks up the crow's reward
 * definition and CreateNewReward picks one offering from it. That offering becomes the current one
 * and is announced through OnNewCrow. GiveReward hands out the current offering, updates crow
 * statistics and analytics for the chosen payment type, raises OnConsumedCrow, then clears it.
 * Only one offering is held at a time, and a new crow replaces it.
 */
using UnityEngine;
using System;
using ClashOfClickers.Event;
using TaldeNor.Utils;
using TaldeNor.DesignPatterns;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Documents;
using PluginsTemplate.Managers;

namespace ClashOfClickers.Managers
{
    public class OfferingCrowManager
    {
        public delegate void ConsumedCrowEventHandler(object sender, EventArgs e);
        public delegate void NewCrowEventHandler(object sender, NewCrowEventArgs e);

        private OfferingManager _offeringManager;
        /// <summary>
        /// Null when nothing is on offer, so GiveReward does nothing and returns null.
        /// </summary>
        private OfferingCrowData _currentOffering;

        public OfferingCrowData CurrentOffering
        {
            get
            {
                return _currentOffering;
            }
        }

        public event NewCrowEventHandler OnNewCrow;
        public event ConsumedCrowEventHandler OnConsumedCrow;

        /// <summary>
        /// Init must run before any crow ends, because CreateNewReward reads _offeringManager.
        /// </summary>
        public void Init(int secondsOffline)
        {
            _offeringManager = Singleton<OfferingManager>.Instance;

            // Removing the handler before adding it means repeated Init calls still leave a single
            // subscription, so one crow never creates two offers.
            Singleton<GameBuilderManager>.Instance.OnCrowEnd -= OnCrowEndHandler;
            Singleton<GameBuilderManager>.Instance.OnCrowEnd += OnCrowEndHandler;
        }

        public void UpdateCrowOffers()
        {
        }

        /// <summary>
        /// The reward ID comes from OfferingManager.ChooseRewardId, given the Crow dealer, the
        /// total number of crow offerings and the reward's OfferingsId list. When the lookup yields
        /// no document, no event is raised and the current offering becomes null, dropping any
        /// earlier pending offer.
        /// </summary>
        public void CreateNewReward(ClashOfClickers.Documents.DocBuilderCrowReward docBuilderCrowReward)
        {
            OfferingCrowData offer = null;
            DocOfferingCrow docOfferingCrow = Singleton<EconomyManager>.Instance.GetOfferingCrow(_offeringManager.ChooseRewardId(OfferingDealer.Crow, Singleton<EconomyManager>.Instance.GetOfferingsCrowCount(), docBuilderCrowReward.OfferingsId));
            if (docOfferingCrow != null)
            {
                offer = new OfferingCrowData(docOfferingCrow, docBuilderCrowReward.Id);

                if (OnNewCrow != null)
                {
                    OnNewCrow(this, new NewCrowEventArgs(offer));
                }
            }

            _currentOffering = offer;
        }

        public OfferingManager.RewardInfo GiveReward(OfferPaymentType payment)
        {
            OfferingManager.RewardInfo rewardInfo = null;

            // si offering es nulo, salimos inmediatamente sin hacer nada
            if (_currentOffering != null)
            {

                rewardInfo = _offeringManager.GiveReward(_currentOffering.DocOffer, payment, false);

                // Each payment type bumps its own counter in CrowStats and sends its own numeric
                // event code with the matching per-payment value; a payment type not listed here
                // still pays out and consumes the offer.
                if (payment == OfferPaymentType.FREE)
                {
                    Singleton<UserManager>.Instance.CrowStats.FreeTimes++;
                    Singleton<AnalyticsManager>.Instance.SendEventCrow(1, _currentOffering.CrowId, _currentOffering.DocOffer.Description, _currentOffering.DocOffer.ValFree);
                }
                else if (payment == OfferPaymentType.AD)
                {
                    Singleton<UserManager>.Instance.CrowStats.AdTimes++;
                    Singleton<AnalyticsManager>.Instance.SendEventCrow(2, _currentOffering.CrowId, _currentOffering.DocOffer.Description, _currentOffering.DocOffer.ValAd);
                }
                else if (payment == OfferPaymentType.HC)
                {
                    // Hard currency is charged here by passing the offer's price negated.
                    Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-(CocDouble)_currentOffering.DocOffer.PriceHc, "Crow");
                    Singleton<UserManager>.Instance.CrowStats.HCTimes++;
                    Singleton<AnalyticsManager>.Instance.SendEventCrow(3, _currentOffering.CrowId, _currentOffering.DocOffer.Description, _currentOffering.DocOffer.ValHc);
                }

                // Listeners are notified before the field is cleared, so they can still read
                // CurrentOffering for the offer just consumed.
                NotifyConsumedCrow();
                _currentOffering = null;
            }

            return rewardInfo;
        }

        private void NotifyConsumedCrow()
        {
            if (OnConsumedCrow != null)
            {
                OnConsumedCrow(this, EventArgs.Empty);
            }
        }
        private void OnCrowEndHandler(System.Object sender, CrowEndEventArgs e)
        {
            // Crows that end while the game is in any state other than Playing produce no offer.
            if (Singleton<GameBuilderManager>.Instance.State == GameBuilderManager.GameBuilderState.Playing)
            {
                CreateNewReward(Singleton<EconomyManager>.Instance.BuilderCrowReward(e.CrowID));
            }
        }

    }
}
