/*
 * Runs the gacha flow: pricing, availability, payment, raffling rewards and granting them. A
 * purchase goes from TryToBuyGacha to TryToPayGacha, which checks affordability and availability,
 * charges the currency and updates cooldown, free-token and shot-count state. It then goes to
 * GiveGacha, which builds a reward list in GetGachaRewards, applies each reward, reports
 * analytics, raises events and saves. Gacha definitions come from EconomyManager by index, and
 * per-player state lives in UserManager. Once Init has run, Update polls about once per second and
 * raises availability and affordability events only when a cached flag flips.
 */
using UnityEngine;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using ClashOfClickers.Event;
using System;
using TaldeNor.CustomExtensions;
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.Managers
{
	public class GachaManager : Singleton<GachaManager>
	{

		#region Enums

		/// <summary>
		/// Values are cast directly from the integer DocGacha.Currency, so their order must match
		/// the data; FREE is 0.
		/// </summary>
		public enum GachaCurrency
		{
			FREE,
			SOFT1,
			SOFT2,
			HARD1,
			SOULS
		}

		/// <summary>
		/// Compared as integers against DocGachaReward.Type, so declaration order fixes each value.
		/// </summary>
		public enum GachaRewardType
		{
			HERO,
			HARD_CURRENCY,
			ITEM,
			SOFT2,
			INVENTORY_ITEM
		}

		public enum GachaRewardItemType
		{
			APPLES,
			LIFE_POTION_SMALL,
			LIFE_POTION_MEDIUM
		}

		#endregion



		#region delegates

		/// <summary>
		/// Raised from CheckGachasAvailable only when a gacha's cached availability flips, not on
		/// every poll.
		/// </summary>
		public delegate void OnGachaAvailabilityChangeEventHandler(object sender, GachaAvailabilityChangeEventArgs e);

		public event OnGachaAvailabilityChangeEventHandler OnGachaAvailabilityChange;

		/// <summary>
		/// Reuses the availability args type; there, the flag means affordable.
		/// </summary>
		public delegate void OnGachaAffordabilityChangeEventHandler(object sender, GachaAvailabilityChangeEventArgs e);

		public event OnGachaAffordabilityChangeEventHandler OnGachaAffordabilityChange;

		/// <summary>
		/// Invoked once per granted reward, always with null EventArgs.
		/// </summary>
		public delegate void OnGachaRewardGivenEventHandler(object sender, EventArgs e, DocGachaReward reward);

		public event OnGachaRewardGivenEventHandler OnGachaRewardGiven;

		public delegate void GachaTappedToSpinEventHandler(object sender, EventArgs e);

		public event GachaTappedToSpinEventHandler OnGachaTappedToSpin;

		/// <summary>
		/// Starts with an empty handler so GiveGacha can invoke it without a null check.
		/// </summary>
		public event Action<DocGacha> OnGachaOpened = delegate {
		};

		#endregion
		#region Variables

		[SerializeField]
		private Sprite[] _currencyIcons;
		public Sprite[] CurrencyIcons
		{
			get { return _currencyIcons; }
		}

		[SerializeField]
		private ChestSprite[] _chestPieces;
		public ChestSprite[] ChestPieces
		{
			get { return _chestPieces; }
		}

		[SerializeField]
		private Sprite[] _gemsSprites;
		public Sprite[] GemsSprites
		{
			get { return _gemsSprites; }
		}

		[SerializeField]
		private Sprite[] _goldSprites;
		public Sprite[] GoldSprites
		{
			get { return _goldSprites; }
		}


		[SerializeField]
		private Sprite[] _shopBackgroundSprites;
		public Sprite[] ShopBackgroundSprites
		{
			get { return _shopBackgroundSprites; }
		}

		/// <summary>
		/// When true, GetGachaPrice returns zero for every gacha; this class never resets it.
		/// </summary>
		public bool FreeBuyOneGacha { get; set; }

		public int LastBoughtGachaIndex
		{
			get
			{
				return _lastBoughtGachaIndex;
			}
		}

		/// <summary>
		/// Null until GiveGacha has run once.
		/// </summary>
		public List<DocGachaReward> LastRewards
		{
			get
			{
				return _lastRewards;
			}
		}

		/// <summary>
		/// Seconds between polls in Update.
		/// </summary>
		private float _updateCoolDown = 1;
		/// <summary>
		/// Ranking used by ReorderGacha: heroes sort first and hard currency last.
		/// </summary>
		private int[] _rewardsOrder = new int[] { 
			(int)GachaRewardType.HERO,
			(int)GachaRewardType.INVENTORY_ITEM,
			(int)GachaRewardType.ITEM,
			(int)GachaRewardType.SOFT2,
			(int)GachaRewardType.HARD_CURRENCY
		};
		private int _lastBoughtGachaIndex;
		private List<DocGachaReward> _lastRewards;
		private float _lastUpdateT;
		/// <summary>
		/// Both caches are indexed by gacha index and sized to the gacha count at the time Init
		/// runs.
		/// </summary>
		private bool[] _cacheGachasAvailable;
		private bool[] _cacheGachasAffordable;
		private bool _initialized;
		/// <summary>
		/// One-shot override, consumed and cleared by the next GetGachaRewards call.
		/// </summary>
		private DocGachaReward _riggedNextReward;

		#endregion

	
		[Serializable]
		public class ChestSprite
		{
			public Sprite TopChestPiece;
			public Sprite BottomChestPiece;
			public Sprite OpenTopChestPiece;
		}

		#region MonoBehaviour

		/// <summary>
		/// Does nothing until Init sets _initialized, so the caches exist before they are compared.
		/// </summary>
		private void Update()
		{
			if (_initialized && Time.time - _lastUpdateT > _updateCoolDown)
			{
				_lastUpdateT = Time.time;
				CheckGachasAvailable();
				CheckGachasAffordable();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Seeds both caches with the current state, so the first poll only reports real changes;
		/// call it before relying on the change events.
		/// </summary>
		public void Init()
		{
			InitCacheGachasAvailable();
			InitCacheGachasAffordable();

			_initialized = true;
		}

		/// <summary>
		/// Price compounds with each earlier purchase: base 100, factor 1.5 and 2 shots give 100 ×
		/// 1.5 × 1.5 = 225. With zero shots the base price is returned.
		/// </summary>
		public CocDouble GetGachaPrice(int gachaIndex)
		{
			if (FreeBuyOneGacha)
			{
				return (CocDouble)0.0;
			}
			DocGacha docGacha = EconomyManager.Instance.GetGacha(gachaIndex);
			CocDouble price = docGacha.Price;
			int num = UserManager.Instance.GetGachaNumShots(gachaIndex);
			for (int i = 0; i < num; i++)
			{
				price *= docGacha.PriceFactor;
			}
			return price;
		}

		public GachaCurrency GetGachaCurrency(int gachaIndex)
		{
			return (GachaCurrency)EconomyManager.Instance.GetGacha(gachaIndex).Currency;
		}

		/// <summary>
		/// Next availability is the stored last use plus the configured cooldown in minutes.
		/// </summary>
		public DateTime GetGachaNextAvailableDate(int gachaIndex)
		{
			double minutesCooldown = EconomyManager.Instance.GetGacha(gachaIndex).MinutesCooldown;
			DateTime gachaLastUse = UserManager.Instance.GetGachaLastUse(gachaIndex);
			return gachaLastUse.AddMinutes(minutesCooldown);
		}

		/// <summary>
		/// Free gachas depend only on the saved token counter, which is refilled by
		/// GetNumberOfGachasAvailable rather than here. Others are open when they have no cooldown
		/// or the cooldown has passed.
		/// </summary>
		public bool IsGachaAvailable(int gachaIndex)
		{
			if (IsFreeGacha(gachaIndex))
			{
				return UserManager.Instance.FreeGachaSaved > 0;
			}
			return !HasCooldown(gachaIndex) || HasNewGachaTimePassed(gachaIndex);

		}

		/// <summary>
		/// Strictly later; at the exact boundary instant the gacha is still closed.
		/// </summary>
		private bool HasNewGachaTimePassed(int gachaIndex)
		{
			return (TimeUtil.Instance.Now() > GetGachaNextAvailableDate(gachaIndex));

		}

		/// <summary>
		/// A cooldown of zero means unlimited use.
		/// </summary>
		public bool HasCooldown(int gachaIndex)
		{
			return EconomyManager.Instance.GetGacha(gachaIndex).MinutesCooldown != 0;
		}

		public bool IsFreeGacha(int gachaIndex)
		{
			return EconomyManager.Instance.GetGacha(gachaIndex).Currency == (int)GachaCurrency.FREE;
		}

		/// <summary>
		/// Compares the current price with the resource that matches the currency. A currency value
		/// outside the enum falls through to false.
		/// </summary>
		public bool CanBuyGacha(int gachaIndex)
		{
			GachaCurrency gachaCurrency = (GachaCurrency)EconomyManager.Instance.GetGacha(gachaIndex).Currency;
			CocDouble gachaPrice = GetGachaPrice(gachaIndex);
			switch (gachaCurrency)
			{
				case GachaCurrency.FREE:
					return true;
				case GachaCurrency.SOFT1:
					return gachaPrice <= UserManager.Instance.Resource1;
				case GachaCurrency.SOFT2:
					return gachaPrice <= UserManager.Instance.Resource2;
				case GachaCurrency.HARD1:
					return gachaPrice <= UserManager.Instance.Resource3Hard;
				case GachaCurrency.SOULS:
					return gachaPrice <= UserManager.Instance.PrestigePoints;
			}
			return false;
		}

		/// <summary>
		/// Price is read before the shot count is raised, so this purchase pays the pre-increment
		/// price. Nothing changes unless both the affordability and the availability checks pass.
		/// </summary>
		public bool TryToPayGacha(int gachaIndex)
		{
			GachaCurrency gachaCurrency = (GachaCurrency)EconomyManager.Instance.GetGacha(gachaIndex).Currency;
			CocDouble gachaPrice = GetGachaPrice(gachaIndex);
			if (CanBuyGacha(gachaIndex) && IsGachaAvailable(gachaIndex))
			{
				DocGacha gachaType = EconomyManager.Instance.GetGacha(gachaIndex);
				switch (gachaCurrency)
				{
					case GachaCurrency.SOFT1:
						// Currencies are charged by passing the negated price to the matching
						// resource update.
						GameBuilderManager.Instance.UpdateResource1(-gachaPrice, false);
						break;
					case GachaCurrency.SOFT2:
						GameBuilderManager.Instance.UpdateResource2(-gachaPrice, false, false, "Gacha" + gachaType.AnalName);
						break;
					case GachaCurrency.HARD1:
						// Hard Currency
						GameBuilderManager.Instance.UpdateResource3Hard(-gachaPrice, "Gacha" + gachaType.AnalName);
						break;
					case GachaCurrency.SOULS:
						GameBuilderManager.Instance.UpdatePrestigePoints(-gachaPrice, false);
						break;
					default:
						// FREE reaches here and passes without any charge.
						if (gachaCurrency != GachaCurrency.FREE)
						{
							return false;
						}
						break;
				}
				// Free gachas with a cooldown spend a saved token. All others, including free ones
				// without a cooldown, stamp the last use as now.
				if (IsFreeGacha(gachaIndex) && HasCooldown(gachaIndex))
				{
					RemoveFreeGacha(gachaIndex);
				}
				else
				{
					UserManager.Instance.SetGachaLastUse(gachaIndex, TimeUtil.Instance.Now());
				}
				// Counted for every successful purchase, free ones included, which raises the next
				// price by PriceFactor.
				UserManager.Instance.SetGachaNumShots(gachaIndex, UserManager.Instance.GetGachaNumShots(gachaIndex) + 1);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when payment fails; otherwise returns the rewards already granted.
		/// </summary>
		public List<DocGachaReward> TryToBuyGacha(int gachaIndex)
		{
			if (TryToPayGacha(gachaIndex))
			{
				return GiveGacha(gachaIndex);
			}
			return null;
		}

		/// <summary>
		/// Grants rewards without any payment or availability check; TryToBuyGacha is the paid
		/// path.
		/// </summary>
		public List<DocGachaReward> GiveGacha(int gachaIndex)
		{
			//We ask economy manager for the given gacha
			DocGacha docGacha = EconomyManager.Instance.GetGacha(gachaIndex);
			_lastRewards = GetGachaRewards(docGacha, gachaIndex);
			
			foreach (DocGachaReward reward in _lastRewards)
			{
				ActivateGachaReward(reward, docGacha.AnalName);
			}
			AnalyticsManager.Instance.SendEventGacha(docGacha, _lastRewards);
			OnGachaOpened(docGacha);
			// Stored only after OnGachaOpened fires, so its handlers still see the previous index.
			_lastBoughtGachaIndex = gachaIndex;

			//> Heroes changes
			UserManager.Instance.SortHeroSortedList();
			UserManager.Instance.SavePlayerData(false);
			return _lastRewards;
		}

		/// <summary>
		/// The next GetGachaRewards returns only a copy of this reward, skipping fixed, raffled and
		/// totem rewards. DoesGachaContainRewardType also consumes it.
		/// </summary>
		public void SetNextReward(DocGachaReward docGachaReward)
		{
			_riggedNextReward = docGachaReward;
		}

		/// <summary>
		/// Builds a short analytics id. A hero with Rarity 0 and Count 3 gives "HR1_3". Unknown
		/// item subtypes give "ERROR" and unknown types give null.
		/// </summary>
		public string GetRewardIdForAnalytics(DocGachaReward reward)
		{
			switch (reward.Type)
			{
				//Heroes
				case (int)GachaRewardType.HERO:
				{
					return "HR"+(reward.Rarity + 1).ToString()+"_"+reward.Count.ToInt().ToString();
				}
				//Premium
				case (int)GachaRewardType.HARD_CURRENCY:
				{
					return "HC_" + reward.Count.ToStringScientificShort();
				}
				//Items
				case (int)GachaRewardType.ITEM:
				{
					switch (reward.SubType)
					{
						case (int)GachaRewardItemType.APPLES:
						{
							return "Apple_" + reward.Count.ToInt().ToString();
						}
						case (int)GachaRewardItemType.LIFE_POTION_SMALL:
						{
							return "P1_" + reward.Count.ToInt().ToString();
						}
						case (int)GachaRewardItemType.LIFE_POTION_MEDIUM:
						{
							return "P2_" + reward.Count.ToInt().ToString();
						}
						default:
						{
							return "ERROR";
						}
					}

				}
				//Soft2
				case (int)GachaRewardType.SOFT2:
				{
					return "Soft2_" + reward.Count.ToStringScientificShort();
				}
				//CollectibleItemItems
				case (int)GachaRewardType.INVENTORY_ITEM:
				{
					// Rarity is looked up from the collectible definition that SubType selects.
					return "CR"+EconomyManager.Instance.GetCollectible(reward.SubType).Rarity+"_"+reward.Count.ToInt().ToString();
				}
				default:
				{
				return null;
				}
			}
		}

		/// <summary>
		/// Returns a weighted random index into the gacha's reward table, or -1 when the raffle
		/// finds none.
		/// </summary>
		public int GetRandomRewardIndexFromGacha(int gachaIndex)
		{
			return DoGachaRaffle(gachaIndex);
		}

		public bool IsGachaTotem(int gachaIndex)
		{
			// Only the upper bound is checked; an index past the end reads as not a totem.
			if (gachaIndex >= EconomyManager.Instance.GetGachasCount())
			{
				return false;
			}
			return EconomyManager.Instance.GetGacha(gachaIndex).GachaTypeE == DocGacha.GachaTypeEnum.Totem;
		}

		public bool IsGachaTutorial(int gachaIndex)
		{
			if (gachaIndex >= EconomyManager.Instance.GetGachasCount())
			{
				return false;
			}
			return EconomyManager.Instance.GetGacha(gachaIndex).GachaTypeE == DocGacha.GachaTypeEnum.Tutorial;
		}

		/// <summary>
		/// Returns the first tutorial gacha, or 0 when there is none, so 0 is ambiguous.
		/// </summary>
		public int GetGachaTutorialIndex()
		{
			for (int i = 0; i < EconomyManager.Instance.GetGachasCount(); i++)
			{
				if (EconomyManager.Instance.GetGacha(i).GachaTypeE == DocGacha.GachaTypeEnum.Tutorial)
				{
					return i;
				}
			}
			return 0;
		}

		public bool IsGachaShop(int gachaIndex)
		{
			if (gachaIndex >= EconomyManager.Instance.GetGachasCount())
			{
				return false;
			}
			return EconomyManager.Instance.GetGacha(gachaIndex).GachaTypeE == DocGacha.GachaTypeEnum.Shop;
		}

		public void NotifyOnGachaTappedToSpin()
		{
			if (OnGachaTappedToSpin != null)
			{
				OnGachaTappedToSpin(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Catch-up refill that also mutates state: each elapsed cooldown advances the last use by
		/// one cooldown and adds a token until MaxSaved. With a 60-minute cooldown, a last use 150
		/// minutes ago and 0 saved, two tokens are added. The last use then sits 30 minutes ago,
		/// keeping that partial progress.
		/// </summary>
		public int GetNumberOfGachasAvailable(int gachaIndex)
		{
			DocGacha gacha = EconomyManager.Instance.GetGacha(gachaIndex);
			while (HasNewGachaTimePassed(gachaIndex) && UserManager.Instance.FreeGachaSaved < gacha.MaxSaved)
			{
				UserManager.Instance.SetGachaLastUse(gachaIndex, UserManager.Instance.GetGachaLastUse(gachaIndex).AddMinutes(gacha.MinutesCooldown));
				AddNewFreeGacha(gachaIndex);
			}
			return UserManager.Instance.FreeGachaSaved;
		}

		/// <summary>
		/// The saved-token counter in UserManager is a single value; gachaIndex does not select it.
		/// </summary>
		public void AddNewFreeGacha(int gachaIndex)
		{
			UserManager.Instance.SetNewFreeGacha();
		}

		/// <summary>
		/// While the counter is full the refill loop stops advancing the last use, so it may be far
		/// in the past. Restarting it now keeps the spent token from refilling immediately.
		/// </summary>
		public void RemoveFreeGacha(int gachaIndex)
		{

			DocGacha docGacha = EconomyManager.Instance.GetGacha(gachaIndex);

			if (UserManager.Instance.FreeGachaSaved == docGacha.MaxSaved)
			{
				UserManager.Instance.SetGachaLastUse(gachaIndex, TimeUtil.Instance.Now());
			}
			UserManager.Instance.RemoveFreeGacha();

		}

		/// <summary>
		/// Rolls a full reward set, so for raffled types the answer can vary between calls. It also
		/// consumes any reward set by SetNextReward.
		/// </summary>
		public bool DoesGachaContainRewardType(int gachaIndex, GachaRewardType rewardType)
		{
			DocGacha docGacha = EconomyManager.Instance.GetGacha(gachaIndex);
			List<DocGachaReward> gachaRewards = GetGachaRewards(docGacha, gachaIndex);
			foreach (DocGachaReward reward in gachaRewards)
			{
				if (reward.Type == (int)rewardType)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds cumulative weights over the whole reward table: weights 5, 3, 2 give 5, 8, 10
		/// with a total of 10.
		/// </summary>
		private int DoGachaRaffle(int gachaIndex)
		{
			int total = 0;

			var ticketsPerRewardAccumulated = new List<int> { };

			var rewardsIndexInRaffle = new List<int> { };

			for (int i = 0; i < EconomyManager.Instance.GetGachaRewardsCount(gachaIndex); i++)
			{
				rewardsIndexInRaffle.Add(i);
			}

			for (int i = 0; i < rewardsIndexInRaffle.Count; i++)
			{
				DocGachaReward docGachaReward = EconomyManager.Instance.GetGachaReward(gachaIndex, rewardsIndexInRaffle[i]);

				total += docGachaReward.Weight;
				ticketsPerRewardAccumulated.Add(total);
			}

			return DoRaffle(total, ticketsPerRewardAccumulated, rewardsIndexInRaffle);
		}

		private int DoRaffle(int totalTickets, List<int> ticketsPerRewardAccumulated, List<int> rewardsIndexInRaffle)
		{
			// The integer Range excludes the upper bound, so the draw is 0 to total-1.
			var raffledNumber = UnityEngine.Random.Range(0, totalTickets);

			// Picks the first cumulative value above the draw: with 5, 8, 10, a draw of 6 selects
			// index 1. A total of zero draws 0, matches nothing and returns -1.
			for (int i = 0; i < rewardsIndexInRaffle.Count; i++)
			{
				if (raffledNumber < ticketsPerRewardAccumulated[i])
				{
					return rewardsIndexInRaffle[i];
				}
			}
			return -1;
		}

		/// <summary>
		/// Applies one reward to the player and then raises OnGachaRewardGiven. Types or item
		/// subtypes not listed grant nothing but still raise the event.
		/// </summary>
		private void ActivateGachaReward(DocGachaReward reward, string gachaAnalName)
		{
			switch (reward.Type)
			{
				case (int)GachaRewardType.HERO:
					// Hero count is scaled by the booster bonus and truncated: Count 3 with a
					// bonus of 0.5 gives 4.
					int heroDups = (int)((reward.Count.ToInt()) * (1 + BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraHeroCards)));
					HeroesManager.Instance.AddHero(reward.SubType, reward.Rarity, heroDups, false, reward.Level );
					break;
				case (int)GachaRewardType.HARD_CURRENCY:
					GameBuilderManager.Instance.UpdateResource3Hard(reward.Count, "Gacha" + gachaAnalName);
					break;

				case (int)GachaRewardType.ITEM:
				{
					switch (reward.SubType)
					{
						case (int)GachaRewardItemType.APPLES:
						{
							UserManager.Instance.ModifyIdunApples(reward.Count.ToInt(), "Gacha" + gachaAnalName);
							break;
						}
						case (int)GachaRewardItemType.LIFE_POTION_SMALL:
						{
							UserManager.Instance.ModifyLifePotionS(reward.Count.ToInt(), "Gacha" + gachaAnalName);
							break;
						}
						case (int)GachaRewardItemType.LIFE_POTION_MEDIUM:
						{
							UserManager.Instance.ModifyLifePotionM(reward.Count.ToInt(), "Gacha" + gachaAnalName);
							break;
						}
					}
					break;
				}

				case (int)GachaRewardType.SOFT2:
					GameBuilderManager.Instance.UpdateResource2(reward.Count, true, true, "Gacha" + gachaAnalName);
					break;
				case (int)GachaRewardType.INVENTORY_ITEM:
					//> Collectibles changes
					EconomyManager.Instance.NotifyOnInventoryItemChanged();
					EconomyManager.Instance.NotifyOnInventoryItemObtained((UserInventory.Items)reward.SubType, reward.Count);
					UserManager.Instance.ModifyUserInventoryItem((UserInventory.Items)reward.SubType, reward.Count.ToInt(), "Gacha" + gachaAnalName);
					break;
			}

			NotifyGachaRewardGiven(reward);
		}

		/// <summary>
		/// Edge-triggered: an event fires only when the cached flag and the fresh check disagree,
		/// and the cache is updated first.
		/// </summary>
		private void CheckGachasAvailable()
		{
			for (int i = 0; i < EconomyManager.Instance.GetGachasCount(); i++)
			{
				if (!_cacheGachasAvailable[i] && IsGachaAvailable(i))
				{
					_cacheGachasAvailable[i] = true;
					NotifyGachaAvailability(i, _cacheGachasAvailable[i]);
				}
				else if (_cacheGachasAvailable[i] && !IsGachaAvailable(i))
				{
					_cacheGachasAvailable[i] = false;
					NotifyGachaAvailability(i, _cacheGachasAvailable[i]);
				}
			}
		}

		/// <summary>
		/// Becoming affordable is suppressed while FreeBuyOneGacha is set, but becoming
		/// unaffordable is not. Free gachas are never tracked and stay false from Init.
		/// </summary>
		private void CheckGachasAffordable()
		{
			for (int i = 0; i < EconomyManager.Instance.GetGachasCount(); i++)
			{
				if (!_cacheGachasAffordable[i] && !IsFreeGacha(i) && CanBuyGacha(i) && !FreeBuyOneGacha)
				{
					_cacheGachasAffordable[i] = true;
					NotifyGachaAffordability(i, _cacheGachasAffordable[i]);
				}
				else if (_cacheGachasAffordable[i] && !IsFreeGacha(i) && !CanBuyGacha(i))
				{
					_cacheGachasAffordable[i] = false;
					NotifyGachaAffordability(i, _cacheGachasAffordable[i]);
				}
			}
		}

		private void InitCacheGachasAvailable()
		{
			_cacheGachasAvailable = new bool[EconomyManager.Instance.GetGachasCount()];
			for (int i = 0; i < _cacheGachasAvailable.Length; i++)
			{
				_cacheGachasAvailable[i] = IsGachaAvailable(i);
			}
		}

		private void InitCacheGachasAffordable()
		{
			_cacheGachasAffordable = new bool[EconomyManager.Instance.GetGachasCount()];
			for (int i = 0; i < _cacheGachasAffordable.Length; i++)
			{
				// Free gachas are never marked affordable, matching the polling rule.
				_cacheGachasAffordable[i] = !IsFreeGacha(i) && CanBuyGacha(i);
			}
		}


		private void NotifyGachaAvailability(int gachaIndex, bool isAvailable)
		{
			GachaAvailabilityChangeEventArgs e = new GachaAvailabilityChangeEventArgs(isAvailable, gachaIndex);
			// Nothing is raised when no handler is subscribed at the time a change is detected.
			if (OnGachaAvailabilityChange != null)
			{
				OnGachaAvailabilityChange(this, e);
			}
		}

		private void NotifyGachaAffordability(int gachaIndex, bool isAvailable)
		{
			GachaAvailabilityChangeEventArgs e = new GachaAvailabilityChangeEventArgs(isAvailable, gachaIndex);
			if (OnGachaAffordabilityChange != null)
			{
				OnGachaAffordabilityChange(this, e);
			}
		}

		private void NotifyGachaRewardGiven(DocGachaReward reward)
		{
			if (OnGachaRewardGiven != null)
			{
				OnGachaRewardGiven(this, null, reward);
			}
		}

		/// <summary>
		/// Builds the reward list from the forced reward alone, or from fixed rewards, then raffled
		/// extra slots, then totem stage rewards, sorted at the end.
		/// </summary>
		private List<DocGachaReward> GetGachaRewards(DocGacha docGacha, int gachaIndex)
		{
			List<DocGachaReward> rewards = new List<DocGachaReward>();
			DocGachaReward newReward;

			if (_riggedNextReward != null)
			{
				newReward = _riggedNextReward.GetCopy();
				_riggedNextReward = null;
				rewards.Add(newReward);
				return rewards;
			}

			//We get rewards that are alwaysgiven (they are not raffled)
			rewards = docGacha.GetFixedRewards();

			//We calcuate how many more rewards we need
			int extraSlots = docGacha.ExtraRewardSlots;
			for (int i = 0; i < extraSlots; i++)
			{
				int randomRewardIndex;
				// Rerolls until the type and subtype pair is not already in the list. The raffle
				// table therefore needs enough distinct pairs to fill every extra slot, or this
				// loop never ends.
				do
				{
					randomRewardIndex = DoGachaRaffle(gachaIndex);
					newReward = EconomyManager.Instance.GetGachaReward(gachaIndex, randomRewardIndex).GetCopy();
				}
				while (rewards.Find(reward =>
				{
					return reward.Type == newReward.Type && reward.SubType == newReward.SubType;
				}) != null);
				rewards.Add(newReward);

			}

			if (IsGachaTotem(gachaIndex))
			{
				// Stage rewards come from Victories minus one, clamped at zero: 3 victories read
				// entry 2, and 0 or 1 read entry 0. These rewards are not checked for duplicates.
				List<DocExtraStageGachaReward> extraRewards =
					EconomyManager.Instance.GetExtraStageGachaReward(
				UserManager.Instance.Victories <= 0 ? 0 : UserManager.Instance.Victories - 1);
				extraSlots = extraRewards.Count;
				DocExtraStageGachaReward extraReward = null;
				for (int i = 0; i < extraSlots; i++)
				{
					extraReward = extraRewards[i];
					newReward = new DocGachaReward();
					newReward.Type = extraReward.Type;
					newReward.SubType = extraReward.SubType;
					newReward.Rarity = extraReward.Rarity;
					newReward.Count = extraReward.Count;
					newReward.Level = extraReward.Level;
					rewards.Add(newReward);
				}
			}


			// List.Sort is not stable, so rewards of the same type may come out in any order.
			ReorderGacha(ref rewards);
			return rewards;
		}

		private void ReorderGacha(ref List<DocGachaReward> rewards)
		{
			rewards.Sort((x, y) =>
			{
				var indexX = _rewardsOrder.IndexOf(x.Type);
				var indexY = _rewardsOrder.IndexOf(y.Type);
				return indexX.CompareTo(indexY);
			});
		}

		#endregion

	}
}
