/*
 * Turns offers from dealers such as the merchant and the crow into granted rewards and display
 * text. Init builds a table of reward actions indexed by an offer's kind, and GiveReward
 * dispatches into it. Each action reads the offer's value for the payment type, scales it by the
 * dealer bonus, and applies it through the user, economy, hero, builder or booster managers before
 * returning a RewardInfo. OfferingInfoFuncs and GetOfferingLocalizedDescription format the same
 * scaled amounts for display. Init must run before Update drives the merchant and crow
 * sub-managers, and before GiveReward or ChooseRewardId, which pick offers by weighted raffle and
 * rely on the merchant sub-manager.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

using static ClashOfClickers.Documents.User;
using ClashOfClickers.Documents;

using TaldeNor.DesignPatterns;
using TaldeNor.UI;

using ClashOfClickers.UI;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// This Manager is the entry point for all the Sheepy offers (merchant, crow). If you need to interact with offers, you should use this Manager.
    /// </summary>
    public class OfferingManager : Singleton<OfferingManager>
    {
        #region Event handlers

        /// <summary>
        /// Receives the amount already scaled by the dealer bonus and rounded up, as granted to the
        /// user.
        /// </summary>
        public delegate void ItemRewardGivenEventHandler(int amount);

        /// <summary>
        /// Each event starts with an empty handler, so the reward actions can raise it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event ItemRewardGivenEventHandler OnIdunAppleRewardGiven = (a) => { };
        public event ItemRewardGivenEventHandler OnLifePotionSRewardGiven = (a) => { };
        public event ItemRewardGivenEventHandler OnLifePotionMRewardGiven = (a) => { };

        #endregion

        #region Variables and Properties
        /// <summary>
        /// Indexed by DocOffering.OfferKind, so the position of each entry is the offer kind it
        /// handles. The field is null until Init fills it.
        /// </summary>
        public Func<DocOffering, OfferPaymentType, bool, RewardInfo>[] OfferingActions;

        /// <summary>
        /// What merchandant offers are available for buy.
        /// </summary>
        public List<PendingMerchantOfferingData> PendingOffersMerchandant
        {
            // Hands back UserManager's own list instance, so changes made through this property
            // change the user's pending offers.
            get { return Singleton<UserManager>.Instance.PendingMerchantOfferings; }
        }

        /// <summary>
        /// Counts every offer that is not CLAIMED, and gives 0 for an empty list.
        /// </summary>
        public int PendingOffersMerchandantCount
        {
            get
            {
                int count = 0;
                foreach (PendingMerchantOfferingData pendingOffer in Singleton<UserManager>.Instance.PendingMerchantOfferings)
                {
                    if (pendingOffer.State != MerchandOfferingState.CLAIMED) count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Set once Init has created both sub-managers. Until then, Update does nothing.
        /// </summary>
        private bool _managerInitialized;
        private OfferingMerchantManager _offeringMerchantManager;
        private OfferingCrowManager _offeringCrowManager;

        public OfferingMerchantManager OfferingMerchant
        {
            get { return _offeringMerchantManager; }
        }

        public OfferingCrowManager OfferingCrow
        {
            get { return _offeringCrowManager; }
        }


        /// <summary>
        /// Display strings indexed by offer kind, in the same order as OfferingActions, so a shown
        /// amount matches the granted one. arg is the subtype, arg2 the raw value and of the
        /// dealer. For example, a merchant with a modifier of 0.5 and arg2 of 3 gives Ceil(3 × 1.5)
        /// = Ceil(4.5), shown as "+5".
        /// </summary>
        public Func<int, float, OfferingDealer?, string>[] OfferingInfoFuncs =
        {
        (arg, arg2, of) => Instance.CalculateResource1(arg2, of).ToPrettyString(),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) => "+" + Instance.CalculateResource3Hc((int) arg2, of).ToPrettyString(),
        (arg, arg2, of) => Instance.CalculateResource2(arg2, of).ToPrettyString(2),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) => "+" + Mathf.Ceil(arg2 * Instance.GetDealerBonus(of)),
        (arg, arg2, of) =>
        {
            // Booster entry. Subtypes 0 and 1 show a percentage: arg2 0.25 with bonus 1 gives
            // "+25%". Subtypes 2 to 4 show a multiplier of arg2 plus one: arg2 1 with bonus 1
            // gives "x2".
            switch (arg)
            {
                case 0:
                    return "+" + (arg2 * Instance.GetDealerBonus(of) * 100).ToString("#") + "%";
                case 1:
                    return "+" + (arg2 * Instance.GetDealerBonus(of) * 100).ToString("#") + "%";
                case 2:
                    return "x" + ((arg2 + 1) * Instance.GetDealerBonus(of)).ToString("#");
                case 3:
                    return "x" + ((arg2 + 1) * Instance.GetDealerBonus(of)).ToString("#");
                case 4:
                    return "x" + ((arg2 + 1) * Instance.GetDealerBonus(of)).ToString("#");
                    
            }
            return "ERROR";
        }
    };
        #endregion

        #region Initialization

        /// <summary>
        /// Builds the reward action table, then creates the merchant and crow sub-managers. Only
        /// the crow manager receives the seconds elapsed since the user's last builder session.
        /// </summary>
        public void Init()
        {
            OfferingActions = new Func<DocOffering, OfferPaymentType, bool, RewardInfo>[]
            {
                (docOffering, paymentType, isRewardX2) =>
                {
                    // GetValue selects the amount for the payment type, and for the doubled reward
                    // when isRewardX2 is set.
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    // The dealer bonus is applied inside CalculateResource1, so the RewardInfo
                    // carries the unscaled factor rather than the granted amount.
                    Singleton<GameBuilderManager>.Instance.ModifyResource1(CalculateResource1(val, docOffering.Dealer));
                    return new RewardInfo(docOffering, val);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    // The result is rounded up to a whole count. For example, 3 × 1.5 = 4.5 grants
                    // 5 apples.
                    val = Mathf.Ceil(val * GetDealerBonus(docOffering.Dealer));
                    Singleton<UserManager>.Instance.ModifyIdunApples((int) val, GetOfferingDealerString(docOffering.Dealer));
                    OnIdunAppleRewardGiven((int)val);
                    return new RewardInfo(docOffering, val);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    val = Mathf.Ceil(val * GetDealerBonus(docOffering.Dealer));
                    Singleton<UserManager>.Instance.ModifyLifePotionS((int) val, GetOfferingDealerString(docOffering.Dealer));
                    OnLifePotionSRewardGiven((int)val);
                    return new RewardInfo(docOffering, val); 
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    // CalculateResource3Hc scales by the bonus, but the RewardInfo keeps the raw
                    // value.
                    Singleton<GameBuilderManager>.Instance.ModifyResource3Hard(CalculateResource3Hc(val, docOffering.Dealer), GetOfferingDealerString(docOffering.Dealer));
                    return new RewardInfo(docOffering, val);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    Singleton<GameBuilderManager>.Instance.ModifyResource2(CalculateResource2(val, docOffering.Dealer), true, true, GetOfferingDealerString(docOffering.Dealer));
                    return new RewardInfo(docOffering, val); 
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    val = Mathf.Ceil(val * GetDealerBonus(docOffering.Dealer));
                    Singleton<UserManager>.Instance.ModifyLifePotionM((int) val, GetOfferingDealerString(docOffering.Dealer));
                    OnLifePotionMRewardGiven((int)val);
                    return new RewardInfo(docOffering, val); 
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    // Get a random collectible
                    int collectiblesCount = Singleton<EconomyManager>.Instance.GetCollectiblesCount();
                    // Holds the highest rarity index, so the offer's subtype is clamped into the
                    // range 0 to that index.
                    int raritiesCount = Singleton<EconomyManager>.Instance.GetCollectiblesRaritiesCount() - 1;
                    int rarity = Mathf.Clamp(docOffering.Subtype, 0, raritiesCount);
                    DocCollectible doc;
                    int collectibleIndex;
                    // Draws random collectibles until one has the clamped rarity. The loop only
                    // ends if at least one collectible has that rarity.
                    do
                    {
                        collectibleIndex = Random.Range(0, collectiblesCount);
                        doc = Singleton<EconomyManager>.Instance.GetCollectible(collectibleIndex);
                    } while (doc.Rarity != rarity);

                    // The collectible's Id doubles as its inventory item value.
                    UserInventory.Items item = (UserInventory.Items)doc.Id;
                    // The value is truncated to an int before the bonus is applied. For example,
                    // 2.7 becomes 2, and 2 × 1.5 rounds up to 3.
                    int count = (int)docOffering.GetValue(paymentType, isRewardX2);
                    count = Mathf.CeilToInt(count * GetDealerBonus(docOffering.Dealer));

                    // The inventory notifications fire before ModifyUserInventoryItem changes the
                    // stored count.
                    Singleton<EconomyManager>.Instance.NotifyOnInventoryItemChanged();
                    Singleton<EconomyManager>.Instance.NotifyOnInventoryItemObtained(item, count);
                    Singleton<UserManager>.Instance.ModifyUserInventoryItem(item, count, GetOfferingDealerString(docOffering.Dealer));
                    return new RewardInfo(docOffering, count, doc.Id);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    // Get a random hero from the offering rarity
                    int heroCount = Singleton<EconomyManager>.Instance.GetHeroesCount();
                    // Rarity is taken relative to the highest rarity already unlocked. The hero id
                    // is drawn uniformly from 0 to heroCount − 1, whatever the rarity.
                    int rarity = Singleton<HeroesManager>.Instance.GetRarityByAddingToMaxUnlockedRarity(docOffering.Subtype);
                    int randomHeroId = Random.Range(0, heroCount); 
                    float val = docOffering.GetValue(paymentType, isRewardX2);
                    val = Mathf.Ceil(val * GetDealerBonus(docOffering.Dealer));
                    Singleton<HeroesManager>.Instance.AddHero(randomHeroId, rarity, (int) val);
                    return new RewardInfo(docOffering, val, randomHeroId);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    // Give pending gachas
                    int count = (int)docOffering.GetValue(paymentType, isRewardX2);
                    count = Mathf.CeilToInt(count * GetDealerBonus(docOffering.Dealer));
                    // Queues the subtype once per gacha in PendingRewards. Then it loads the gacha
                    // screen, whose load callback switches to full-screen mode and hands out the
                    // queued gachas.
                    for (int i = 0; i < count; i++)
                    {
                        Singleton<UserManager>.Instance.PendingRewards.Add(docOffering.Subtype);
                    }
                    CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderGachaScreenController>(
                        new ScreenManager.ShowParameters(),
                        () =>
                        {
                            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN);
                            CocScreenManager.Instance.GetScreen<BuilderGachaScreenController>().GivePendingGachas();
                        },
                        false,
                        new CocScreenManager.ScreenAssetType[1]);
                    return new RewardInfo(docOffering, count);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    // Unlike the collectible entry, the subtype is itself the inventory item, and
                    // it is returned as the RewardInfo Id.
                    UserInventory.Items item = (UserInventory.Items)docOffering.Subtype;
                    int count = (int)docOffering.GetValue(paymentType, isRewardX2);
                    count = Mathf.CeilToInt(count * GetDealerBonus(docOffering.Dealer));

                    Singleton<EconomyManager>.Instance.NotifyOnInventoryItemChanged();
                    Singleton<EconomyManager>.Instance.NotifyOnInventoryItemObtained(item, count);
                    Singleton<UserManager>.Instance.ModifyUserInventoryItem(item, count, GetOfferingDealerString(docOffering.Dealer));
                    return new RewardInfo(docOffering, count, docOffering.Subtype);
                },
                (docOffering, paymentType, isRewardX2) =>
                {
                    // The booster strength is scaled but not rounded, and its duration comes from
                    // GetTime for the normal or doubled reward.
                    float val = docOffering.GetValue(paymentType, isRewardX2) * GetDealerBonus(docOffering.Dealer);
                    float time = docOffering.GetTime(isRewardX2);
                    Singleton<BoosterManager>.Instance.ActivateBooster(docOffering.Subtype, val, time);
                    return new RewardInfo(docOffering, val);
                }
            };
            _managerInitialized = true;
            // The difference in seconds is truncated to an int and passed only to the crow
            // manager's Init below.
            TimeSpan timeTotalOffline = TimeUtil.Instance.Now() - Singleton<UserManager>.Instance.LastBuilderSessionDate;
            int secondsOffline = (int)timeTotalOffline.TotalSeconds;
            _offeringMerchantManager = new OfferingMerchantManager();
            _offeringMerchantManager.Init();
            _offeringCrowManager = new OfferingCrowManager();
            _offeringCrowManager.Init(secondsOffline);
        }

        #endregion

        #region Updating Management

        /// <summary>
        /// Runs every frame once Init has completed, advancing the merchant offers before the crow
        /// offers.
        /// </summary>
        private void Update()
        {
            if (_managerInitialized)
            {
                _offeringMerchantManager.UpdateMerchandantOffers();
                _offeringCrowManager.UpdateCrowOffers();
            }
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Bases resource 1 on its passive generation, using 1 when that is zero or below, then
        /// multiplies by the dealer bonus and the offer factor. For example, a generation of 200, a
        /// bonus of 1.5 and a factor of 3 give 900.
        /// </summary>
        public CocDouble CalculateResource1(float factorVal, OfferingDealer? dealer)
        {
            CocDouble resourceVal = Singleton<EconomyManager>.Instance.GetPassiveResourceGeneration(1);
            resourceVal = (resourceVal > 0 ? resourceVal : 1) * GetDealerBonus(dealer);
            return resourceVal * factorVal;
        }

        /// <summary>
        /// Takes the enemy army reward at the user's record stage, multiplied by the dealer bonus.
        /// For the crow it is also multiplied by 1 plus the minigame modifier. That product is
        /// rounded up before the factor is applied: a reward of 100 with a modifier of 0.2 gives
        /// 120, and a factor of 2 gives 240.
        /// </summary>
        public CocDouble CalculateResource2(float factorVal, OfferingDealer? dealer)
        {
            CocDouble val =
                Singleton<EconomyManager>.Instance.CalculateEnemyArmyRewardAtStage(
                    Singleton<UserManager>.Instance.RecordStage) * GetDealerBonus(dealer) *
                (!(dealer == OfferingDealer.Crow) ? 1.0f : 1.0f + Singleton<BehaviourModifiersManager>.Instance.ResMinigameRewardModifierValue);
            return val.Ceil() * factorVal;
        }

        /// <summary>
        /// Hard currency is simply the factor scaled by the dealer bonus, with no economy lookup.
        /// </summary>
        public CocDouble CalculateResource3Hc(float factorVal, OfferingDealer? dealer)
        {
            return factorVal * GetDealerBonus(dealer);
        }

        /// <summary>
        /// Only the merchant gets a bonus, of 1 plus the video currency modifier. Every other
        /// dealer, and null, gets 1.
        /// </summary>
        public float GetDealerBonus(OfferingDealer? dealer)
        {
            float multiplier = 1.0f;
            if (dealer == OfferingDealer.Merchandant)
            {
                multiplier += Singleton<BehaviourModifiersManager>.Instance
                    .ResVideoCurrencyModifierValue;
            }
            return multiplier;
        }
        #endregion
        #region Rewards

        /// <summary>
        /// An OfferKind outside the table's bounds throws IndexOutOfRangeException when the array
        /// is indexed.
        /// </summary>
        public RewardInfo GiveReward(DocOffering docOffering, OfferPaymentType paymentType = OfferPaymentType.FREE,
            bool isRewardX2 = false)
        {
            return OfferingActions[docOffering.OfferKind](docOffering, paymentType, isRewardX2);
        }

        /// <summary>
        /// Grants resource 1 using the global alternative-reward factor, scaled like a normal
        /// resource 1 offer from the same dealer.
        /// </summary>
        public void GiveAlternativeReward(OfferingDealer dealer)
        {
            Singleton<GameBuilderManager>.Instance.ModifyResource1(
                CalculateResource1(EconomyManager.GlobalParameters.OrbMultiplierRewardAlternativeToBoosterOffer, dealer));
        }

        #endregion

        #region Getters

        /// <summary>
        /// Gacha offers use the shop gacha name instead of a template. Other kinds fill the
        /// localized template with the same scaled amounts the reward actions grant. Kind 6 shows
        /// collectible rarity text for the subtype, and kind 7 shows hero rarity text for val2.
        /// Kinds 8 and 9, and any kind not listed, return the template unformatted.
        /// </summary>
        public string GetOfferingLocalizedDescription(int offeringKind, int subType, float val, float val2, OfferingDealer dealer)
        {
            // Gatcha are over the regular offerings
            if (offeringKind == GlobalConstants.OfferGacha)
                return Singleton<TextsInGameData>.Instance.GetShopGachaName(subType);

            // Get offering
            string text = Singleton<TextsInGameData>.Instance.GetOfferingDescription(offeringKind, subType);
            switch (offeringKind)
            {
                case 0:
                    return string.Format(text, CalculateResource1(val, dealer).ToPrettyString(), val2);
                case 1:
                    return string.Format(
                        text, Mathf.CeilToInt(val * GetDealerBonus(dealer)).ToString(), val2);
                case 2:
                    return string.Format(
                        text, Mathf.CeilToInt(val * GetDealerBonus(dealer)).ToString(), val2);
                case 3:
                    return string.Format(text, CalculateResource3Hc((int)val, dealer).ToPrettyString(), val2);
                case 4:
                    return string.Format(text, CalculateResource2(val, dealer).ToPrettyString(), val2);
                case 5:
                    return string.Format(text, Mathf.CeilToInt(val * GetDealerBonus(dealer)).ToString(), val2);
                case 6:
                    return string.Format(text, Mathf.CeilToInt(val * GetDealerBonus(dealer)).ToString(), Singleton<TextsInGameData>.Instance.GetInventoryItemRarity(subType));
                case 7:
                    return string.Format(text, Mathf.CeilToInt(val * GetDealerBonus(dealer)).ToString(), Singleton<TextsInGameData>.Instance.GetHeroRarity((int)val2));
                case 10:
                {
                    // The booster strength is scaled before the subtype switch. Subtype 0 shows
                    // minutes from seconds: val 0.5 and val2 90 give "50" and "1.5". Subtypes 2
                    // and 3 multiply val2 by 60, so 0.5 shows "30". Subtype 4 and any other
                    // subtype fall through to the raw template.
                    val *= GetDealerBonus(dealer);
                    switch (subType)
                    {
                        case 0:
                        {
                            float development = val;
                            float time = val2/60;
                            return string.Format(
                                text, (development * 100).ToString("#"), time.ToString("0.#"));
                        }
                        case 1:
                        {
                            float production = val;
                            float time = val2;
                            return string.Format(
                                text, (production * 100).ToString("#"), time.ToString("0.#"));
                        }
                        case 2:
                        {
                            float time = val2;
                            return string.Format(
                                text, (time * 60).ToString("0.#"));
                        }
                        case 3:
                            {
                                float time = val2;
                                return string.Format(
                                    text, (time * 60).ToString("0.#"));
                            }

                        case 4:
                        break;
                    }
                    break;
                }
            }
            return text;
        }

        #endregion

        #region Crow Offering

        public RewardInfo GiveCrowReward(OfferPaymentType rewardPayment)
        {
            return _offeringCrowManager.GiveReward(rewardPayment);
        }

        public bool HasOfferingCrowFree(OfferingCrowData offering)
        {
            // A payment route counts as available when that route's value is positive. The Ad and
            // Hc checks below follow the same rule.
            return offering.DocOffer.ValFree > 0; 
        }

        public bool HasOfferingCrowAd(OfferingCrowData offering)
        {
            return offering.DocOffer.ValAd > 0;
        }

        public bool HasOfferingCrowHc(OfferingCrowData offering)
        {
            return offering.DocOffer.ValHc > 0;
        }

        #endregion

        #region Raffle

        /// <summary>
        /// Picks an offer id by weighted raffle. Candidates are every id below allOfferingsCount,
        /// or only those in offeringSubset when it is given, kept only if AddRewardsIndexInRaffle
        /// accepts them. The weights are then summed cumulatively. For example, weights 2, 3 and 5
        /// give totals 2, 5 and 10, and a draw of 6.1 picks the third candidate.
        /// </summary>
        public int ChooseRewardId(OfferingDealer offeringType, int allOfferingsCount, int[] offeringSubset = null)
        {
            float totalTickets = 0;
            List<float> ticketsPerRewardAccumulated = new List<float>();
            List<int> rewardsIndexInRaffle = new List<int>();

            // Make an array with the Ids of the offerings available in the raffle and their quantity of tickets
            if (offeringSubset == null)
            {
                for (int i = 0; i < allOfferingsCount; i++)
                {
                    AddRewardsIndexInRaffle(offeringType, i, rewardsIndexInRaffle);
                }
            }
            else
            {
                for (int i = 0; i < offeringSubset.Length; i++)
                {
                    AddRewardsIndexInRaffle(offeringType, offeringSubset[i], rewardsIndexInRaffle);
                }
            }
            // Add up total amount of tickets available
            for (int i = 0; i < rewardsIndexInRaffle.Count; i++)
            {
                // Weights come from the merchant offers for the merchant dealer. Every other
                // dealer reads from the crow offers.
                if (offeringType == OfferingDealer.Merchandant)
                    totalTickets += Singleton<EconomyManager>.Instance.GetOfferingMerchandant(rewardsIndexInRaffle[i]).Weight;
                else
                    totalTickets += Singleton<EconomyManager>.Instance.GetOfferingCrow(rewardsIndexInRaffle[i]).Weight;
                ticketsPerRewardAccumulated.Add(totalTickets);
            }

            // Lottery algorithm
            return DoRaffle(offeringType, totalTickets, ticketsPerRewardAccumulated, rewardsIndexInRaffle);
        }

        private void AddRewardsIndexInRaffle(OfferingDealer offeringType, int offerId, List<int> rewardsIndexInRaffle)
        {
            // We add rewards that are currently not active and that do no exist in the merchandant offering manager, and are a booster
            // that is already active. The only exception is the crow, that it does not have an active/inactive counterpart for offers
            DocOffering offer = Singleton<EconomyManager>.Instance.GetOffering(offeringType, offerId);
            float offerTime = offer.GetTime();
            // Offers with no duration are always eligible, because && binds tighter than ||. Timed
            // offers are eligible only while active boosters plus temporary merchant offers number
            // fewer than 4. Their subtype's booster must also be inactive, and the merchant must
            // not already hold an offer of that subtype.
            if (offerTime <= 0 ||
                Singleton<BoosterManager>.Instance.GetActiveBoostersCount() + _offeringMerchantManager.GetTemporalCurrentOffersCount() < 4 && !Singleton<BoosterManager>.Instance.IsBoosterActive(offer.Subtype) && !_offeringMerchantManager.ExistsOfferOfSubType(offer.Subtype))
            {
                rewardsIndexInRaffle.Add(offerId);
            }
        }

        private int DoRaffle(OfferingDealer offeringType, float totalTickets, List<float> ticketsPerRewardAccumulated,
            List<int> rewardsIndexInRaffle)
        {
            // Draws a point in the cumulative ticket range. The first candidate whose running
            // total exceeds the draw wins, so each candidate's chance is proportional to its
            // weight.
            float raffleValue = Random.Range(0f, totalTickets);
            for (int i = 0; i < rewardsIndexInRaffle.Count; i++)
            {
                if (raffleValue < ticketsPerRewardAccumulated[i])
                {
                    return rewardsIndexInRaffle[i];
                }
            }
            // Reached when there are no candidates, or when the draw equals the total exactly. The
            // result is then offer id 0.
            return 0;
        }
        #endregion

        #region Auxiliary methods

        /// <summary>
        /// Value is whatever the action returned, which is the scaled amount for some kinds and the
        /// raw value for others. Id is set for collectibles, heroes and inventory items, and
        /// otherwise stays 0.
        /// </summary>
        public class RewardInfo
        {
            public DocOffering DocOffering;
            public float Value;
            public int Id;

            public RewardInfo(DocOffering docOffering, float value)
            {
                this.DocOffering = docOffering;
                this.Value = value;
            }

            public RewardInfo(DocOffering docOffering, float value, int id)
            {
                DocOffering = docOffering;
                Value = value;
                Id = id;
            }
        }

        /// <summary>
        /// Gives the source label passed along with each reward to the user and builder managers.
        /// Any dealer not listed gets an empty string.
        /// </summary>
        private string GetOfferingDealerString(OfferingDealer offeringDealer)
        {
            if (offeringDealer == OfferingDealer.Crow) return "Crow";
            if (offeringDealer == OfferingDealer.Merchandant) return "Merchant";
            if (offeringDealer == OfferingDealer.DailyLogin) return "DailyLogin";
            return string.Empty;
        }

        #endregion
    }
}
