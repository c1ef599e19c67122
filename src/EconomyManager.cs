/*
 * Computes and caches the game's economy: resource production from upgrades, and the costs of
 * upgrade levels, evolves, ship levels and buildings. It also handles enemy army makeup and
 * fast-forward totals, and it runs the purchases that spend Resource1. Data comes from a
 * FormulaManager that Init builds from a GoogleSpreadsheet. Most members either pass straight
 * through to it or scale its results by perk, behaviour-modifier, booster and prestige factors.
 * Per-upgrade ratios, perk totals, ship cost and the enemy army live in private caches that
 * InitCaches fills in a fixed order. Purchases and resets keep those caches in step with
 * UserManager's data and announce each change through the events below.
 */
using ClashOfClickers;
using System;
using System.Collections.Generic;
using ClashOfClickers.Data;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using AlleTro;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using UnityEngine;
using static ClashOfClickers.Sounds;

/// <summary>
/// Reached through the Singleton base's Instance. The static GlobalParameters property also goes
/// through Instance, so it only works once Init has created formulaManager.
/// </summary>
public class EconomyManager : Singleton<EconomyManager>
{
	#region Events
	// Events and Delegates
	/// <summary>Event when the c1 economy changes.</summary>
	public event OnC1EconomyChangeEventHandler OnC1EconomyChange;
	public delegate void OnC1EconomyChangeEventHandler(object sender, EventArgs e);

	/// <summary>Event when the c2 economy changes.</summary>
	public event OnC2EconomyChangeEventHandler OnC2EconomyChange;
	public delegate void OnC2EconomyChangeEventHandler(object sender, EventArgs e);

	/// <summary>Event when the HC economy changes.</summary>
	public event OnHCEconomyChangeEventHandler OnHCEconomyChange;
	public delegate void OnHCEconomyChangeEventHandler(object sender, EventArgs e);

	/// <summary>Event when the PP economy changes.</summary>
	public event OnPPEconomyChangeEventHandler OnPPEconomyChange;
	public delegate void OnPPEconomyChangeEventHandler(object sender, EventArgs e);

	/// <summary>Event when the upgrades are reset.</summary>
	public event OnUpgradeResetEventHandler OnUpgradeReset;
	public delegate void OnUpgradeResetEventHandler();

	/// <summary>Event when the upgrade level should up.</summary>
	public event OnUpgradeLevelUpEventHandler OnUpgradeLevelUp;
	/// <summary>
	/// levelUpsCount is the number of levels one purchase added, which can be more than one when
	/// several levels are bought together.
	/// </summary>
	public delegate void OnUpgradeLevelUpEventHandler(int upgradeIndex, int levelUpsCount);

	/// <summary>Event when the upgrade level should evolve.</summary>
	public event OnUpgradeEvolveEventHandler OnUpgradeEvolve;
	public delegate void OnUpgradeEvolveEventHandler(int upgradeIndex);

	/// <summary>Event when the upgrade discovered.</summary>
	public event OnUpgradeDiscoveryEventHandler OnUpgradeDiscovery;
	public delegate void OnUpgradeDiscoveryEventHandler();

	/// <summary>Event when the Ship can Evolve.</summary>
	public event OnShipCanEvolveEventHandler OnShipCanEvolve;
	/// <summary>
	/// The bool is the value of GameBuilderManager's Ship.CheckIfCanEvolveWithCurrentResources at
	/// the time of the Resource1 change check.
	/// </summary>
	public delegate void OnShipCanEvolveEventHandler(bool b);

	/// <summary>Event when the Ship can Upgrade.</summary>
	public event OnShipCanUpgradeEventHandler OnShipCanLevelUp;
	/// <summary>
	/// The bool is CanShipLevelUp() as evaluated during the Resource1 change check.
	/// </summary>
	public delegate void OnShipCanUpgradeEventHandler(bool b);

	/// <summary>Event when the Ship try to Upgrade.</summary>
	public event OnShipTryUpgradeEventHandler OnShipTryLevelUp;
	/// <summary>
	/// Raised by TryShipLevelUp with true when the level-up went through and false when the user
	/// could not afford it.
	/// </summary>
	public delegate void OnShipTryUpgradeEventHandler(bool b);

	/// <summary>Event when the Ship Reset.</summary>
	public event OnShipResetEventHandler OnShipReset;
	public delegate void OnShipResetEventHandler(object sender, EventArgs e);

	/// <summary>Event when the Ship try to Evolve.</summary>
	public event OnShipEvolveEventHandler OnShipTryEvolve;
	/// <summary>
	/// Raised at the end of ShipLevelUp with a null EventArgs, not EventArgs.Empty.
	/// </summary>
	public delegate void OnShipEvolveEventHandler(object sender, EventArgs e);

	/// <summary>Event when any inventory item changed.</summary>
	public event OnInventoryItemChangedEventChangeHandler OnInventoryItemChanged;
	public delegate void OnInventoryItemChangedEventChangeHandler(object sender, EventArgs e);

	/// <summary>Event when any inventory were obtained.</summary>
	public event InventoryItemObtainedEventHandler OnInventoryItemObtained = delegate { };
	public delegate void InventoryItemObtainedEventHandler(UserInventory.Items inventoryItemId, int amount);
	#endregion

	#region Needfull for all managers
	/// <summary>
	/// Must run before nearly every other member, because they dereference the formulaManager
	/// created here. That includes the static GlobalParameters and the OnLoadDataFinish and
	/// OnNewDataDownloaded accessors.
	/// </summary>
	public void Init(GoogleSpreadsheet gss)
	{
		formulaManager = new FormulaManager();
		formulaManager.Init(gss);
	}

	public void LoadData()
	{
		formulaManager.LoadData();
	}

	#endregion

	public void InitPostDocumentLoad()
	{
	}

	/// <summary>
	/// The order matters. Perk totals come first because UpdateGlobalResourcesProductionRatio reads
	/// the per-upgrade production perks through GetUpgradeGenerationCurrentLevel. The production
	/// ratio arrays must also exist before that final sum, or the index into them fails.
	/// </summary>
	public void InitCaches()
	{
		RecalculatePerksTotalBonus();
		CacheShipCostRatio();
		CacheAllUpgradeResourcesProductionRatio();
		CacheAllUpgradeResourcesCostRatio();
		CacheFastForward();
		CacheEnemyArmy();
		UpdateGlobalResourcesProductionRatio();
	}

	/// <summary>
	/// Scales the cached total production by the combo, boosted by the behaviour combo modifier,
	/// then multiplies by the passive modifier. With the default combo of 0 the result is 0.
	/// Example: total 100, combo 2, combo modifier 0.5 gives 100 * 3 = 300, then 300 times the
	/// passive modifier.
	/// </summary>
	public CocDouble GetPassiveResourceGeneration(float combo = 0)
	{
		float behaviourComboGeneration = BehaviourModifiersManager.Instance.ComboProductionModifierValue;
		float behaviourPassiveGeneration = BehaviourModifiersManager.Instance.PassiveProductionModifierValue;
		CocDouble total = _totalResourcesProductionRatio * (combo * (1 + behaviourComboGeneration));
		return total * behaviourPassiveGeneration;
	}
	/// <summary>
	/// Builds a tap multiplier from the swipe booster (plus 1) and the active behaviour modifier,
	/// scaled by TapMultiplierResourceProduction. The swipe perk is added afterwards, so it is not
	/// scaled by the tap multiplier. Example: booster 0, active 0, tap 2 gives 2, and a swipe perk
	/// of 0.5 makes 2.5.
	/// </summary>
	public CocDouble GetActiveResourceGeneration(float combo = 0)
	{
		float extraSwipeGeneration = BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraSwipeGeneration) + 1;
		extraSwipeGeneration += BehaviourModifiersManager.Instance.ActiveProductionModifierValue;
		extraSwipeGeneration *= GlobalParameters.TapMultiplierResourceProduction;

		float swipeMultiplier = GetPerkModifierValue(PerkTypes.PerkSwipeMultiplierModifier);

		// Before any upgrade produces, the total is 0, so the global passive production value
		// stands in as the base. Otherwise taps would yield nothing.
		CocDouble baseReward = _totalResourcesProductionRatio != 0 ? _totalResourcesProductionRatio : GlobalParameters.PassiveResourceProduction;
		CocDouble total = baseReward * (extraSwipeGeneration + swipeMultiplier);

		float behaviourComboGeneration = BehaviourModifiersManager.Instance.ComboProductionModifierValue;
		CocDouble final = total * (combo * (1 + behaviourComboGeneration));

		// The floor of 1 means a tap always earns at least one unit, including with the default
		// combo of 0, which would otherwise zero the product.
		return final < 1 ? 1 : final;
	}

	/// <summary>
	/// Uses the cached accumulated ratio for the upgrade's current level. Both perks and the
	/// prestige multiplier apply on top of the global passive production value.
	/// </summary>
	public CocDouble GetUpgradeGenerationCurrentLevel(int upgradeIndex, bool applyBonus = true)
	{
		CocDouble upgradeProduction = _resourcesUpgradesProductionAccumulatedRatios[upgradeIndex] * 1;

		float productionUpgradeModifiers = 1;
		if (applyBonus)
		{
			float individualProductionPerk = _perkIndividualUpgradeProductionModifierList[upgradeIndex];
			float allUpgradesProductionPerk = GetPerkModifierValue(PerkTypes.PerkTotalOrbsModifier);
			// The individual and global production perks compound rather than add. Example: 0.2
			// and 0.1 give 1.2 * 1.1 = 1.32.
			productionUpgradeModifiers = (1 + individualProductionPerk) * (1 + allUpgradesProductionPerk);
		}
		return GlobalParameters.PassiveResourceProduction * upgradeProduction * productionUpgradeModifiers * CalculatePrestigeMultiplier();
	}
	/// <summary>
	/// Previews one level ahead by adding the cached base ratio to the accumulated ratio, without
	/// touching the caches. The same perk and prestige factors as the current-level getter apply.
	/// </summary>
	public CocDouble GetUpgradeGenerationNextLevel(int upgradeIndex, bool applyBonus = true)
	{
		CocDouble upgradeProduction = _resourcesUpgradesProductionAccumulatedRatios[upgradeIndex];
		upgradeProduction += _resourcesUpgradesProductionBaseRatios[upgradeIndex];

		float productionUpgradeModifiers = 1;

		if (applyBonus)
		{
			float individualProductionPerk = _perkIndividualUpgradeProductionModifierList[upgradeIndex];
			float allUpgradesProductionPerk = GetPerkModifierValue(PerkTypes.PerkTotalOrbsModifier);
			productionUpgradeModifiers = (1 + individualProductionPerk) * (1 + allUpgradesProductionPerk);
		}

		return GlobalParameters.PassiveResourceProduction * upgradeProduction * productionUpgradeModifiers * CalculatePrestigeMultiplier();
	}

	public CocDouble GetUpgradeGenerationAtLevel(int upgradeIndex, int level, bool applyBonus = true)
	{
		// Recomputes the ratio for an arbitrary level through formulaManager instead of the
		// caches. The second output is discarded.
		formulaManager.CalculateUpgradeResourcesProductionBaseAtLevel(upgradeIndex, level, out var upgradeProduction, out _);

		float productionUpgradeModifiers = 1;

		if (applyBonus)
		{
			float individualProductionPerk = _perkIndividualUpgradeProductionModifierList[upgradeIndex];
			float allUpgradesProductionPerk = GetPerkModifierValue(PerkTypes.PerkTotalOrbsModifier);
			productionUpgradeModifiers = (1 + individualProductionPerk) * (1 + allUpgradesProductionPerk);
		}

		return GlobalParameters.PassiveResourceProduction * upgradeProduction * productionUpgradeModifiers * CalculatePrestigeMultiplier();
	}

	/// <summary>
	/// Returns the price of the next level of one upgrade from the cached accumulated cost. Only
	/// Cost1 is filled.
	/// </summary>
	public UpgradeLevelUpCost GetUpgradeLevelUpCost(int upgradeIndex, bool applyBonus = true)
	{
		UpgradeLevelUpCost cost = new UpgradeLevelUpCost();
		cost.Cost1 = _resourcesUpgradesCost1AccumulatedRatios[upgradeIndex];
		if (applyBonus)
		{
			// Unlike production, the cost modifiers are summed into one factor. Example: global
			// cost perk 0.1, individual price perk -0.2 and price modifier 0 give a factor of 0.9.
			cost.Cost1 *= 1
				+ GetPerkModifierValue(PerkTypes.PerkUpgradesCostModifier)
				+ GetPerkModifierValue(PerkTypes.PerkIndividualUpgradePriceModifier, upgradeIndex)
				+ BehaviourModifiersManager.Instance.PricesModifierValue;
		}

		cost.Cost1 = cost.Cost1.Truncate(3);
		return cost;
	}

	/// <summary>
	/// Same bonus formula as GetUpgradeLevelUpCost, but for any level, recomputed from
	/// formulaManager. CalculateMaxUpgradableLevels calls it to price a run of levels.
	/// </summary>
	public CocDouble GetUpgradeLevelUpCostForLevel(int upgradeIndex, int level, bool applyBonus = true)
	{
		formulaManager.CalculateUpgradeResourcesCostBaseAtLevel(upgradeIndex, level, out var cost);
		if (applyBonus)
		{
			cost *= 1
				+ GetPerkModifierValue(PerkTypes.PerkUpgradesCostModifier)
				+ GetPerkModifierValue(PerkTypes.PerkIndividualUpgradePriceModifier, upgradeIndex)
				+ BehaviourModifiersManager.Instance.PricesModifierValue;
		}
		return cost.Truncate(3);
	}

	/// <summary>
	/// Evolve price is the current level-up base cost times the FactorCost of the perk the upgrade
	/// would unlock next.
	/// </summary>
	public CocDouble GetUpgradeEvolveCost(int upgradeIndex, bool applyBonus = true)
	{
		var user = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];

		// Perks are laid out in one flat table, NumPerksPerUpgrade entries per upgrade. The next
		// perk for upgrade u with PerksLevel p sits at u * NumPerksPerUpgrade + p.
		var upgradePerk = formulaManager.GetUpgradePerks(upgradeIndex * GlobalConstants.NumPerksPerUpgrade + user.PerksLevel);
		CocDouble cost = _resourcesUpgradesCost1AccumulatedRatios[upgradeIndex] * upgradePerk.FactorCost;

		// Two separate factors are applied when bonuses are on. The first is the global
		// upgrade-cost perk plus the behaviour price modifier; the second is the perk-cost perk.
		// The individual price perk used for level-ups is not part of either.
		if (applyBonus)
		{
			cost *= 1
				+ GetPerkModifierValue(PerkTypes.PerkUpgradesCostModifier)
				+ BehaviourModifiersManager.Instance.PricesModifierValue;
		}
		if (applyBonus)
		{
			cost *= 1
				+ GetPerkModifierValue(PerkTypes.PerkUpgradePerksCostModifier);
		}

		return cost.Truncate(3);
	}

	/// <summary>
	/// Reallocates both arrays to the current upgrade count and fills them from each upgrade's
	/// stored level. It must be rerun whenever levels change outside
	/// TryToBuyNextUpgradeLevelsOrEvolve, as ResetUpgrades does.
	/// </summary>
	public void CacheAllUpgradeResourcesProductionRatio()
	{
		_resourcesUpgradesProductionAccumulatedRatios = new CocDouble[UserManager.Instance.UpgradeResources.DataUpgradeResourcesList.Count];
		_resourcesUpgradesProductionBaseRatios = new CocDouble[UserManager.Instance.UpgradeResources.DataUpgradeResourcesList.Count];
		for (int i = 0; i < _resourcesUpgradesProductionAccumulatedRatios.Length; i++)
		{
			formulaManager.CalculateUpgradeResourcesProductionBaseAtLevel(
				i,
				UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[i].Level,
				out _resourcesUpgradesProductionAccumulatedRatios[i],
				out _resourcesUpgradesProductionBaseRatios[i]);
		}
	}

	/// <summary>
	/// Rebuilds the per-upgrade level-up cost cache from each upgrade's stored level.
	/// GetUpgradeLevelUpCost and GetUpgradeEvolveCost read from it.
	/// </summary>
	public void CacheAllUpgradeResourcesCostRatio()
	{
		_resourcesUpgradesCost1AccumulatedRatios = new CocDouble[UserManager.Instance.UpgradeResources.DataUpgradeResourcesList.Count];

		for (int i = 0; i < _resourcesUpgradesCost1AccumulatedRatios.Length; i++)
		{
			formulaManager.CalculateUpgradeResourcesCostBaseAtLevel(
				i,
				UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[i].Level,
				out _resourcesUpgradesCost1AccumulatedRatios[i]);
		}
	}

	public void CacheShipCostRatio()
	{
		// Stores the raw ship cost for the current ship level. Prestige and modifiers are applied
		// later, in GetCurrentShipCost and GetShipCostAtNextLevel.
		formulaManager.CalculateShipCostAtLevel(UserManager.Instance.Ship.CurrentLevel, out _shipCost);
	}

	/// <summary>
	/// Resets the total and then sums every upgrade's current bonus-applied production. It must be
	/// rerun after any level, perk or prestige change, since the two generation getters read only
	/// this cached sum.
	/// </summary>
	public void UpdateGlobalResourcesProductionRatio()
	{
		_totalResourcesProductionRatio = 0;

		for (int i = 0; i < UserManager.Instance.UpgradeResources.DataUpgradeResourcesList.Count; i++)
		{
			_totalResourcesProductionRatio += GetUpgradeGenerationCurrentLevel(i);
		}
	}

	/// <summary>
	/// Has a side effect: it sets Discovered on upgrade i once the user can afford the next level
	/// of upgrade i-1. It returns true only if at least one flag changed during this call.
	/// </summary>
	public bool IsUpgradeDiscovered()
	{
		var upgradeResources = UserManager.Instance.UpgradeResources;
		bool discovery = false;
		// Starts at 1 because each upgrade is unlocked by its predecessor, so index 0 is never
		// flagged here. The check does not require i-1 to be discovered, so enough Resource1 can
		// flag several upgrades in one pass.
		for (int i = 1; i < upgradeResources.DataUpgradeResourcesList.Count; i++)
		{
			if (!upgradeResources.DataUpgradeResourcesList[i].Discovered &&
			    CanBuyUpgradeLevelUp(GetUpgradeLevelUpCost(i - 1)))
			{
				upgradeResources.DataUpgradeResourcesList[i].Discovered = true;
				discovery = true;
			}
		}

		return discovery;
	}

	/// <summary>
	/// Four perk types are stored per upgrade or per hero and are indexed by the matching argument.
	/// Every other type is summed into one slot of the total list, keyed by its enum value.
	/// </summary>
	public float GetPerkModifierValue(PerkTypes perkType, int upgradeIndex = 0, int heroIndex = 0)
	{
		switch (perkType)
		{
			case PerkTypes.PerkIndividualUpgradeProductionModifier:
				return _perkIndividualUpgradeProductionModifierList[upgradeIndex];

			case PerkTypes.PerkIndividualUpgradePriceModifier:
				return _perkIndividualUpgradePriceModifierList[upgradeIndex];

			case PerkTypes.PerkHeroLifeRecoverTimeModifier:
				return _perkHeroLifeRecoverTimeModifierList[heroIndex];

			case PerkTypes.PerkHeroReviveTimeModifier:
				return _perkHeroReviveTimeModifierList[heroIndex];

			default:
				// Returns 0 for the shared perk types until RecalculatePerksTotalBonus has
				// allocated the total list.
				return _perksTotalBonusList != null ? _perksTotalBonusList[(int)perkType] : 0;
		}
	}

	/// <summary>
	/// Get de upgrade level for the next evolve
	/// </summary>
	/// <param name="upgradeIndex">Index of the upgrade</param>
	/// <returns>The required upgrade level, -1 if already reach maximum</returns>
	public int GetRequiredUpgradeLevelForNextEvolve(int upgradeIndex)
	{
		// The upgrade's perk count (PerksLevel) reaching NumPerksPerUpgrade means every perk of
		// that upgrade is bought, which is reported as -1.
		DataSingleUpgradeResources user = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];
		if (user.PerksLevel == GlobalConstants.NumPerksPerUpgrade)
			return -1;
		return formulaManager.GetUpgradePerks((upgradeIndex * GlobalConstants.NumPerksPerUpgrade) + user.PerksLevel).RequiredUpgradeLevel;
	}

	public void NotifyOnInventoryItemObtained(UserInventory.Items subType, CocDouble count)
	{
		OnInventoryItemObtained(subType, count.ToInt());
	}

	/// <summary>
	/// True when the upgrade sits exactly at the level that requires an evolve. Levels beyond it
	/// cannot be bought through TryToBuyNextUpgradeLevelsOrEvolve until the evolve is bought. It is
	/// always false once all perks are owned.
	/// </summary>
	public bool IsNextUpgradeBuyEvolve(int upgradeIndex)
	{
		DataSingleUpgradeResources user = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];
		int requiredLevel = GetRequiredUpgradeLevelForNextEvolve(upgradeIndex);
		if (requiredLevel < 0)
			return false;
		return user.Level == GetRequiredUpgradeLevelForNextEvolve(upgradeIndex);
	}

	/// <summary>
	/// Same test as IsNextUpgradeBuyEvolve but against a hypothetical level, used to stop the
	/// multi-level simulation at the evolve gate.
	/// </summary>
	public bool IsUpgradeBuyEvolveAtLevel(int upgradeIndex, int level)
	{
		int requiredLevel = GetRequiredUpgradeLevelForNextEvolve(upgradeIndex);
		if (requiredLevel < 0)
			return false;
		return level == requiredLevel;
	}

	public bool HasUserEnoughC1(CocDouble cost)
	{
		// A null cost counts as unaffordable, not as free.
		if (cost == null)
			return false;
		return UserManager.Instance.Resource1 >= cost;
	}

	public bool CanBuyUpgradeLevelUp(UpgradeLevelUpCost cost)
	{
		if (cost == null || cost.Cost1 == null)
			return false;

		return UserManager.Instance.Resource1 >= cost.Cost1;
	}

	/// <summary>
	/// Simulates buying up to maxPurchaseAmount levels from the current one, summing the
	/// bonus-applied price at each simulated level. It does not check whether the user can pay; the
	/// buy method checks the total.
	/// </summary>
	public UpgradeLevelUpPurchaseData CalculateMaxUpgradableLevels(int upgradeIndex, int maxPurchaseAmount)
	{
		UpgradeLevelUpPurchaseData data = new UpgradeLevelUpPurchaseData();
		var user = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];
		int simulatedLevel = user.Level;

		for (int i = 0; i < maxPurchaseAmount; i++)
		{
			// Stops before the evolve level, so the returned count excludes it. Example: level 8,
			// evolve required at 10, max 5 returns 2 levels priced at levels 8 and 9. At level 10
			// itself it returns 0.
			if (IsUpgradeBuyEvolveAtLevel(upgradeIndex, simulatedLevel))
				return data;

			data.AmountOfLevelsUpgradable++;
			data.Cost += GetUpgradeLevelUpCostForLevel(upgradeIndex, simulatedLevel);
			simulatedLevel++;
		}

		return data;
	}

	/// <summary>
	/// An evolve due at the current level takes precedence over levelUpData. Otherwise the whole
	/// batch is bought only if the user can pay its full cost; nothing is bought partially.
	/// </summary>
	public bool TryToBuyNextUpgradeLevelsOrEvolve(int upgradeIndex, UpgradeLevelUpPurchaseData levelUpData)
	{
		if (IsNextUpgradeBuyEvolve(upgradeIndex))
		{
			return TryToBuyEvolve(upgradeIndex);
		}

		if (levelUpData.AmountOfLevelsUpgradable > 0 && HasUserEnoughC1(levelUpData.Cost))
		{
			// Steps the cached production and cost ratios forward once per purchased level through
			// ref. The caches then match the new level without a full recache, which would also
			// need the stored level updated first.
			for (int i = 0; i < levelUpData.AmountOfLevelsUpgradable; i++)
			{
				formulaManager.CalculateNextUpgradeResourcesBase(
					upgradeIndex,
					ref _resourcesUpgradesProductionAccumulatedRatios[upgradeIndex],
					ref _resourcesUpgradesProductionBaseRatios[upgradeIndex]);

				formulaManager.CalculateNextUpgradeResourcesCostBase(
					upgradeIndex,
					ref _resourcesUpgradesCost1AccumulatedRatios[upgradeIndex]);
			}

			DataSingleUpgradeResources user = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];
			user.Level += levelUpData.AmountOfLevelsUpgradable;
			// NumUpgradeResources is a running count of levels bought across all upgrades, so it
			// grows by the batch size as well.
			UserManager.Instance.UpgradeResources.NumUpgradeResources += levelUpData.AmountOfLevelsUpgradable;

			// Resource1 is reduced by passing the negated cost. The total production is then
			// refreshed so the generation getters see the new levels before listeners are
			// notified.
			GameBuilderManager.Instance.UpdateResource1(-levelUpData.Cost);
			UpdateGlobalResourcesProductionRatio();
			NotifyOnUpgradeLevelUp(upgradeIndex, levelUpData.AmountOfLevelsUpgradable);
			AudioManager.Instance.PlayAudio(AudioUIUpgradeOrbs);
			AnalyticsManager.Instance.SendEventUpgrade(upgradeIndex, user.Level);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Buys the next perk of an upgrade. It leaves the level and the cost caches untouched and only
	/// changes perk totals and production.
	/// </summary>
	private bool TryToBuyEvolve(int upgradeIndex)
	{
		DataSingleUpgradeResources user = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];
		// The perk is looked up before PerksLevel is incremented, so it is the one being bought.
		// The cost computed next likewise uses the pre-increment perk.
		DocUpgradePerk upgradePerk = formulaManager.GetUpgradePerks((upgradeIndex * GlobalConstants.NumPerksPerUpgrade) + user.PerksLevel);
		CocDouble buyCost = GetUpgradeEvolveCost(upgradeIndex);
		if (HasUserEnoughC1(buyCost))
		{
			user.PerksLevel++;
			// Adds only the new perk to the running totals. This stays consistent with
			// RecalculatePerksTotalBonus, which replays perks 0 to PerksLevel-1.
			AddPerkBonusToTotal(upgradePerk, upgradeIndex);

			GameBuilderManager.Instance.UpdateResource1(-buyCost);
			UpdateGlobalResourcesProductionRatio();
			NotifyOnUpgradeEvolve(upgradeIndex);
			AudioManager.Instance.PlayAudio(AudioUIUpgradeEvolve);
			AnalyticsManager.Instance.SendEventPerk(user.PerksLevel, upgradeIndex);
			return true;
		}
		return false;
	}

	public int GetShipStrengthCurrentLevel()
	{
		return GlobalParameters.PlayerArmyAmountUnits;
	}

	/// <summary>
	/// Scales the prestige-adjusted ship cost by the price modifier and the ship price perk. It
	/// never goes below the raw cost of ship level 1. Example: current cost 80 with factor 0.5
	/// gives 40, and a level-1 cost of 50 lifts it to 50.
	/// </summary>
	public CocDouble GetShipCostAtNextLevel()
	{
		CocDouble c =
			(1 + BehaviourModifiersManager.Instance.PricesModifierValue + GetPerkModifierValue(PerkTypes.PerkShipUpgradesPriceModifier))
			* GetCurrentShipCost();
		formulaManager.CalculateShipCostAtLevel(1, out CocDouble c2);
		if (c < c2)
			c = c2;

		return c.Truncate(3);
	}

	public bool CanShipLevelUp()
	{
		return GetShipCostAtNextLevel() <= GetUserResourceForShip();
	}

	public CocDouble GetUserResourceForShip()
	{
		return UserManager.Instance.Resource1;
	}

	/// <summary>
	/// Fires OnShipTryLevelUp either way, so listeners learn about failed attempts too.
	/// </summary>
	public void TryShipLevelUp()
	{
		if (CanShipLevelUp())
		{
			ShipLevelUp();
			NotifyOnShipTryLevelUp(true);
		}
		else
		{
			NotifyOnShipTryLevelUp(false);
		}
	}

	/// <summary>
	/// Divides the formula cost by the prestige multiplier, applies the unit cost perk, and floors
	/// at the level-1 cost. Example: 1000 with prestige 4 gives 250; a perk of -0.2 gives 200,
	/// which is kept over a level-1 cost of 50.
	/// </summary>
	public CocDouble GetFinalBuildingCostAtLevel(int level, bool applyBonus = true)
	{
		CocDouble c = formulaManager.CalculateBuildingCostAtLevel(level);
		CocDouble c2 = c / CalculatePrestigeMultiplier();
		if (applyBonus)
			c2 *= 1 + GetPerkModifierValue(PerkTypes.PerkUnitsCostModifier);

		CocDouble c3 = formulaManager.CalculateBuildingCostAtLevel(1);
		if (c2 < c3)
			c2 = c3;

		return c2.Truncate(3);
	}

	public DocEnemyArmy GetEnemyArmyAtLevel(int stage)
	{
		// Stage 0 and negative stages are treated as stage 1.
		if (stage < 1)
			stage = 1;

		// Returns the cached instance itself when the stage matches, so callers share that object.
		if (_enemyArmyCache != null && _enemyArmyCache.Stage == stage)
			return _enemyArmyCache;

		// A freshly built army for another stage is returned but not stored. Only CacheEnemyArmy
		// replaces the cache.
		DocEnemyArmy docEnemyArmy = new DocEnemyArmy();
		docEnemyArmy.Stage = stage;
		docEnemyArmy.EnemyLevel = formulaManager.CalculateEnemyArmyLevelAtStage(stage);

		// The three ratios map in order to archetypes A, B and C. GetEnemyWarriorAmount multiplies
		// each by EnemyAmount.
		float[] ratios = formulaManager.CalculateEnemyArmyRatioUnitsAtStage(stage);
		docEnemyArmy.Ratio_A = ratios[0];
		docEnemyArmy.Ratio_B = ratios[1];
		docEnemyArmy.Ratio_C = ratios[2];
		
		docEnemyArmy.Reward = formulaManager.CalculateEnemyArmyRewardAtStage(stage);
		docEnemyArmy.IAEnemeyUseHeroOption = formulaManager.CalculateEnemyArmyIAEnemyUseHeroOptionAtStage(stage);
		docEnemyArmy.EnemyAmount = formulaManager.CalculateEnemyArmyAmountAtStage(stage);

		return docEnemyArmy;
	}

	public void CacheEnemyArmy()
	{
		// Caches the army for the user's current stage. The Enemy* properties then hit this cache
		// on every access.
		_enemyArmyCache = GetEnemyArmyAtLevel(UserManager.Instance.Stage);
	}

	public DocEnemyArmy GetCacheEnenmyArmy()
	{
		return _enemyArmyCache;
	}

	/// <summary>
	/// Holds a single pending callback. Setting another replaces the previous one without running
	/// it.
	/// </summary>
	public void SetLastEconomyNotify(Action callback)
	{
		_lastEconomyNotifyCallback = callback;
	}

	/// <summary>
	/// Runs the pending callback at most once, then clears it so a second call does nothing.
	/// </summary>
	public void NotifyLastEconomyChange()
	{
		if (_lastEconomyNotifyCallback != null)
			_lastEconomyNotifyCallback();
		_lastEconomyNotifyCallback = null;
	}

	/// <summary>
	/// Resource1 changes also drive discovery and the ship checks. Discovery runs here even with no
	/// subscribers, because IsUpgradeDiscovered sets the Discovered flags.
	/// </summary>
	public void CheckIfC1EconomyChanged()
	{
		NotifyOnC1EconomyChange();
		CheckAndNotifyOnUpgradeDiscovery();
		CheckAndNotifyOnShipCanLevelUp();
		CheckAndNotifyOnShipCanEvolve();
	}

	public void CheckIfC2EconomyChanged()
	{
		NotifyOnC2EconomyChange();
	}

	public void CheckIfHCEconomyChanged()
	{
		NotifyOnHCEconomyChange();
	}

	public void CheckIfPPEconomyChanged()
	{
		NotifyOnPPEconomyChange();
	}

	/// <summary>
	/// Helper functions to upgrade level screen
	/// </summary>
	public bool CheckIfAnyNewUpgrade()
	{
		// True if any upgrade is discovered but has not had a level bought yet.
		List<DataSingleUpgradeResources> upgradeResources = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList;
		for (int i = 0; i < upgradeResources.Count; i++)
		{
			if (upgradeResources[i].Discovered &&
				upgradeResources[i].Level < 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Helper functions to upgrade level screen
	/// </summary>
	public bool CheckIfCanBuyNewUpgrade()
	{
		// Like CheckIfAnyNewUpgrade, but also requires the user to be able to afford that
		// upgrade's first level with bonuses applied.
		List<DataSingleUpgradeResources> upgradeResources = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList;
		int upgradeResourcesCount = upgradeResources.Count;
		for (int i = 0; i < upgradeResourcesCount; i++)
		{
			if (upgradeResources[i].Discovered &&
				upgradeResources[i].Level < 1 &&
				CanBuyUpgradeLevelUp(GetUpgradeLevelUpCost(i)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Helper functions to upgrade level screen
	/// </summary>
	public bool CheckIfThereIsNotVisitedUpgrades()
	{
		// True while any discovered upgrade has not been marked Visited.
		// SetAllDiscoveredUpgradesAsVisited clears this state.
		List<DataSingleUpgradeResources> upgradeResources = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList;

		int upgradeResourcesCount = upgradeResources.Count;
		for (int i = 0; i < upgradeResourcesCount; i++)
		{
			if (upgradeResources[i].Discovered &&
				!upgradeResources[i].Visited)
			{
				return true;
			}
		}
		return false;
	}

	public void SetAllDiscoveredUpgradesAsVisited()
	{
		// Only discovered upgrades are marked. Upgrades discovered later start unvisited again.
		List<DataSingleUpgradeResources> upgradeResources = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList;
		int upgradeResourcesCount = upgradeResources.Count;
		for (int i = 0; i < upgradeResourcesCount; i++)
		{
			if (upgradeResources[i].Discovered)
				upgradeResources[i].Visited = true;
		}
	}

	/// <summary>
	/// User data is reset first because the perk totals and ratio caches are rebuilt from it. The
	/// total production is recomputed before listeners hear of the reset.
	/// </summary>
	public void ResetUpgrades()
	{
		UserManager.Instance.ResetUpgradeResources();
		RecalculatePerksTotalBonus();
		CacheAllUpgradeResourcesProductionRatio();
		CacheAllUpgradeResourcesCostRatio();
		UpdateGlobalResourcesProductionRatio();
		NotifyOnUpgradeReset();
		GameBuilderManager.Instance.ResetBuilderVillagers();
	}

	/// <summary>
	/// The ship cost is recached only after UserManager resets the unit level, so it reads the
	/// post-reset ship level.
	/// </summary>
	public void ResetShip()
	{
		GameBuilderManager.Instance.UnitsBuilding.Reset();
		GameBuilderManager.Instance.Ship.Reset();

		UserManager.Instance.ResetUnitLevel();
		CacheShipCostRatio();

		NotifyOnShipReset();
	}


	/// <summary>
	/// Any type other than WarriorEnemy, including the default null, passes true as the second
	/// formula argument, as WarriorAlly does.
	/// </summary>
	public DocUnitStats GetWarriorStats(int unitLevel, Type type = null)
	{
		DocUnitStats stats = new DocUnitStats();
		formulaManager.CalculateStatUnitsHPAtLevel(unitLevel, type != typeof(WarriorEnemy), out var hp, out var bigHp);
		formulaManager.CalculateStatUnitsDamageAtLevel(unitLevel, type != typeof(WarriorEnemy), out var damage, out var bigDamage);
		stats.Hp = hp;
		stats.Damage = damage;
		stats.BigHp = bigHp;
		stats.BigDamage = bigDamage;
		return stats;
	}

	public DocUnitStats GetWarriorStatsNext(int unitLevel, Type type = null)
	{
		// Looks ahead by NumberEnemyLevelsForPlayerLevel unit levels.
		return GetWarriorStats(unitLevel + GlobalParameters.NumberEnemyLevelsForPlayerLevel, type);
	}

	public CocDouble GetRewardForStage(int stage)
	{
		// Gated on the user's current stage, not the stage argument. Before stage 1 every stage
		// reports a reward of 0.
		if (UserManager.Instance.Stage < 1)
			return 0;
		return GetEnemyArmyAtLevel(stage).Reward;
	}

	public DocTierLevel GetDocTierHeroes(int heroRank, int heroType, int heroLevel)
	{
		// The hero's tier comes from its document. All five stats are then computed for that rank,
		// tier and level.
		int tier = formulaManager.GetHeroes(heroType).Tier;

		DocTierLevel tierLevel = new DocTierLevel();
		tierLevel.Health = formulaManager.CalculateTierHeroHealthAtLevel(heroRank, tier, heroLevel);
		tierLevel.Damage = formulaManager.CalculateTierHeroDamageAtLevel(heroRank, tier, heroLevel);
		tierLevel.TimeRevive = formulaManager.CalculateTierHeroTimeReviveAtLevel(heroRank, tier, heroLevel);
		tierLevel.TimeAddLife = formulaManager.CalculateTierHeroTimeAddLifeAtLevel(heroRank, tier, heroLevel);
		tierLevel.ApplesRevive = formulaManager.CalculateTierHeroApplesAtLevel(heroRank, tier, heroLevel);

		return tierLevel;
	}

	public int GetEnemyWarriorAmount(Fighter.FighterArquetype type, int stageLevel)
	{
		// Negative stages give 0 units. Stage 0 is clamped to stage 1 inside GetEnemyArmyAtLevel.
		if (stageLevel >= 0)
		{
			DocEnemyArmy enemyArmy = GetEnemyArmyAtLevel(stageLevel);
			switch (type)
			{
				case Fighter.FighterArquetype.A:
					// Counts are floored. Example: EnemyAmount 10 with ratio 0.35 gives 3, so the
					// three archetypes can sum to less than EnemyAmount.
					return Mathf.FloorToInt(enemyArmy.EnemyAmount * enemyArmy.Ratio_A);
				case Fighter.FighterArquetype.B:
					return Mathf.FloorToInt(enemyArmy.EnemyAmount * enemyArmy.Ratio_B);
				case Fighter.FighterArquetype.C:
					return Mathf.FloorToInt(enemyArmy.EnemyAmount * enemyArmy.Ratio_C);
			}
		}
		return 0;
	}

	public int GetEnemyUnitLevel(int stageLevel)
	{
		if (stageLevel >= 0)
		{
			DocEnemyArmy enemyArmy = GetEnemyArmyAtLevel(stageLevel);
			return enemyArmy.EnemyLevel;
		}
		// -1 marks a negative stage, as no army is looked up.
		return -1;
	}

	public int[] GetEnemyHeroes(int stage)
	{
		return formulaManager.GetEnemyHeroes(stage);
	}

	public DocEnemyHeroes GetDocEnemyHeroes(int stage)
	{
		return formulaManager.GetDocEnemyHeroes(stage);
	}

	public int[] GetEnemyPowerups(int stage)
	{
		return formulaManager.GetEnemyPowerups(stage);
	}

	public DocIAEnemy GetIAEnemyUseHero(int stage)
	{
		return formulaManager.GetIAEnemyUseHero(stage);
	}

	public CocDouble CalculateBasePrestigePoints()
	{
		return formulaManager.CalculateBasePrestigePoints();
	}

	public float CalculateEnemyArmyPotential(int stage)
	{
		return formulaManager.CalculateEnemyArmyPotential(stage);
	}

	public CocDouble CalculateEnemyArmyRewardAtStage(int stage)
	{
		return formulaManager.CalculateEnemyArmyRewardAtStage(stage);
	}

	public float CalculateAllyArmyPotential()
	{
		return formulaManager.CalculateAllyArmyPotential();
	}

	// Getting full doc values
	public DocUpgradePerk GetUpgradePerks(int index)
	{
		// From here on, most members are direct pass-throughs to formulaManager's document tables.
		// The few that add Truncate(3) are the exception.
		return formulaManager.GetUpgradePerks(index);
	}

	public int GetUpgradePerksCount()
	{
		return formulaManager.GetUpgradePerksCount();
	}

	public DocOffering GetOffering(OfferingDealer offeringType, int index)
	{
		// Any dealer other than Merchandant is served from the Crow table.
		if (offeringType == OfferingDealer.Merchandant)
			return GetOfferingMerchandant(index);
		return GetOfferingCrow(index);
	}

	public Dictionary<int, List<KeyValuePair<int, int>>> OfferingStageMultipliers => formulaManager.OfferingStageMultipliers;

	public DocOfferingMerchandant GetOfferingMerchandant(int index)
	{
		return formulaManager.GetOfferingMerchandant(index);
	}

	public DocOfferingCrow GetOfferingCrow(int index)
	{
		return formulaManager.GetOfferingCrow(index);
	}

	public int GetOfferingsMerchandantCount()
	{
		return formulaManager.GetOfferingsMerchandantCount();
	}

	public int GetOfferingsCrowCount()
	{
		return formulaManager.GetOfferingsCrowCount();
	}

	public DocBehaviourModifier GetBehaviourModifiers(int index)
	{
		return formulaManager.GetBehaviourModifiers(index);
	}

	public int GetBehaviourModifiersCount()
	{
		return formulaManager.GetBehaviourModifiersCount();
	}

	public DocMetaSkill GetMetaSkills(int index)
	{
		return formulaManager.GetMetaSkills(index);
	}

	public int GetMetaSkillsCount()
	{
		return formulaManager.GetMetaSkillsCount();
	}

	public DocHero GetHeroes(int heroType)
	{
		return formulaManager.GetHeroes(heroType);
	}

	public int GetHeroesCount()
	{
		return formulaManager.GetHeroesCount();
	}

	public DocHeroesRarity GetHeroesRarity(int stageIndex)
	{
		return formulaManager.GetHeroRarity(stageIndex);
	}

	public int GetHeroesRarityCount()
	{
		return formulaManager.GetHeroRarityCount();
	}

	public DocHeroPowerup GetPowerUpInfo(int powerUpId)
	{
		return formulaManager.GetPowerUpInfo(powerUpId);
	}

	public int PowerupsCount => formulaManager.PowerupsCount;

	public DocBooster GetBooster(int boosterId)
	{
		return formulaManager.GetBooster(boosterId);
	}

	public int GetBoostersCount()
	{
		return formulaManager.GetBoostersCount();
	}

	public List<DocHeroesAscendRequisites> GetHeroAscendRequisites(int heroType)
	{
		return formulaManager.GetHeroAscendRequisites(heroType);
	}

	public List<DocHeroesAffinity> GetHeroesAffinity(int index)
	{
		return formulaManager.GetHeroesAffinity(index);
	}

	public DocGachaReward GetGachaReward(int gachaIndex, int rewardIndex)
	{
		return formulaManager.GetGachaReward(gachaIndex, rewardIndex);
	}

	public int GetGachaRewardsCount(int gachaIndex)
	{
		return formulaManager.GetGachaRewardsCount(gachaIndex);
	}

	public DocGacha GetGacha(int gachaIndex)
	{
		return formulaManager.GetGacha(gachaIndex);
	}

	public int GetGachasCount()
	{
		return formulaManager.GetGachasCount();
	}

	public DocGachaPerStage GetGachaPerStage(int victory)
	{
		return formulaManager.GetGachaPerStage(victory);
	}

	public int GetGachasPerStageCount()
	{
		return formulaManager.GetGachasPerStageCount();
	}

	public List<DocExtraStageGachaReward> GetExtraStageGachaReward(int victory)
	{
		return formulaManager.GetExtraStageGachaReward(victory);
	}
	
	public DocSpecialOffer GetSpecialOffer(int index)
	{
		return formulaManager.GetSpecialOffer(index);
	}

	public int GetSpecialOffersCount()
	{
		return formulaManager.GetSpecialOffersCount();
	}


	public DocShopGems GetShopGems(int index)
	{
		return formulaManager.GetShopGems(index);
	}

	public int GetShopGemsCount()
	{
		return formulaManager.GetShopGemsCount();
	}

	public DocShopItems GetShopItems(int index)
	{
		return formulaManager.GetShopItems(index);
	}

	public int GetShopItemsCount()
	{
		return formulaManager.GetShopItemsCount();
	}
	
	public DocShopGold GetShopGold(int index)
	{
		return formulaManager.GetShopGold(index);
	}

	public int GetShopGoldCount()
	{
		return formulaManager.GetShopGoldCount();
	}
	
	public List<DocShopSection> GetShopSections()
	{
		return formulaManager.GetShopSections();
	}

	public void UpdateSeedRandomUnits()
	{
		formulaManager.UpdateSeedRandomUnits();
	}

	public CocDouble CalculateBuildingCostAtLevel(int level)
	{
		return formulaManager.CalculateBuildingCostAtLevel(level).Truncate(3);
	}

	public float CalculateBonusByMerge(HeroData baseHero, HeroData mergedHero)
	{
		return formulaManager.CalculateBonusByMerge(baseHero, mergedHero);
	}

	public CocDouble CalculateExperiencePointsByMerge(HeroData baseHero, HeroData mergedHero)
	{
		return formulaManager.CalculateExperiencePointsByMerge(baseHero, mergedHero);
	}

	public CocDouble CalculateExperiencePointsThresholdForLevelAndRank(HeroData baseHero)
	{
		return formulaManager.CalculateExperiencePointsThresholdForLevelAndRank(baseHero);
	}

	public CocDouble CalculateExperiencePointsThresholdForLevelAndRank(int heroLevel, int heroRank)
	{
		return formulaManager.CalculateExperiencePointsThresholdForLevelAndRank(heroLevel, heroRank);
	}

	public CocDouble CalculateC2ByMergeHeroes(HeroData baseHero, CocDouble experiencePoints)
	{
		return formulaManager.CalculateC2ByMergeHeroes(baseHero, experiencePoints).Truncate(3);
	}

	public CocDouble CalculateC2UpgradeRank(HeroData baseHero)
	{
		return formulaManager.CalculateC2UpgradeRankHero(baseHero).Truncate(3);
	}

	/// <summary>
	/// Fills the three fast-forward fields. CacheFastForward only zeroes them, so the getters
	/// return 0 until this has run.
	/// </summary>
	public void CalculateFastForwardQuantities()
	{
		CocDouble costBuilding;

		// The target stage is derived from the record stage minus an offset, never below 1.
		int userStage = UserManager.Instance.RecordStage - GlobalParameters.FastForwardOffsetStage;
		if (userStage < 1)
			userStage = 1;

		// Divides that span into FastForwardStepStage steps and stops at the first step beyond the
		// current stage. Example: record 50, offset 10, step 4, current stage 15 gives candidates
		// 10 and 20, so the target is 20. If no step passes the current stage, the target ends at
		// the span itself.
		for (int i = 1; i <= GlobalParameters.FastForwardStepStage; i++)
		{
			_fastForwardTargetStage = Mathf.FloorToInt(1f * i * userStage / GlobalParameters.FastForwardStepStage);

			if (_fastForwardTargetStage > UserManager.Instance.Stage)
				break;
		}

		// The running cost starts with one building at level 1. c is the level-1 cost, used as a
		// floor for each stage's building cost.
		int level = 1;
		costBuilding = formulaManager.CalculateBuildingCostAtLevel(level);

		CocDouble c = formulaManager.CalculateBuildingCostAtLevel(1);
		if (costBuilding < c)
		{
			_fastForwardC1Cost = c;
		}
		else
		{
			_fastForwardC1Cost = costBuilding;
		}

		_fastForwardC2Reward = 0;

		// Walks every stage below the target to track the building level. Only stages from the
		// current one upward add a reward and a building cost. A target at or below the current
		// stage therefore adds nothing.
		for (int stage = 0; stage < _fastForwardTargetStage; stage++)
		{
			// The building level rises every NumberEnemyLevelsForPlayerLevel stages. Example: with
			// 10, level 2 starts at stage 10 and level 3 at stage 20.
			if (stage % GlobalParameters.NumberEnemyLevelsForPlayerLevel == 0 && stage > 0)
			{
				level++;
				costBuilding = formulaManager.CalculateBuildingCostAtLevel(level);
			}

			if (stage >= UserManager.Instance.Stage)
			{
				_fastForwardC2Reward += CalculateEnemyArmyRewardAtStage(stage);
				
				if (costBuilding < c)
				{
					_fastForwardC1Cost += c;
				}
				else
				{
					_fastForwardC1Cost += costBuilding;
				}
			}
		}

		// The summed per-building cost is scaled by the player army size. Unlike
		// GetFinalBuildingCostAtLevel, it is not divided by the prestige multiplier here.
		_fastForwardC1Cost *= GlobalParameters.PlayerArmyAmountUnits;
	}

	public float CalculatePrestigeMultiplierBase()
	{
		return formulaManager.CalculatePrestigeMultiplierBase();
	}

	public CocDouble CalculatePrestigeMultiplier()
	{
		return formulaManager.CalculatePrestigeMultiplier();
	}

	public CocDouble CalculatePrestigeMultiplier(CocDouble prestigePoints)
	{
		return formulaManager.CalculatePrestigeMultiplier(prestigePoints);
	}

	public CocDouble GetFastForwardC1Cost(bool applyBonus = true)
	{
		// Each prestige done raises the fast-forward price linearly. Example: an increment of 0.1
		// and 3 prestiges give a factor of 1.3.
		CocDouble c = _fastForwardC1Cost * (1f + UserManager.Instance.NumPrestigeDone * GlobalParameters.PrestigeSkipStageIncrement);

		if (applyBonus)
		{
			c *= 1 + GetPerkModifierValue(PerkTypes.PerkUnitsCostModifier);
		}

		return c.Truncate(3);
	}

	public CocDouble GetFastForwardReward()
	{
		return _fastForwardC2Reward;
	}

	public int GetFastForwardTargetStage()
	{
		return _fastForwardTargetStage;
	}

	public int GetFastForwardShipLevel()
	{
		// The ship level offered is the maximum allowed at the fast-forward target stage.
		return Instance.GetMaxShipLevelAtStage(GetFastForwardTargetStage());
	}

	public DocCollectible GetCollectible(int index)
	{
		return formulaManager.GetCollectible(index);
	}

	public int GetCollectiblesCount()
	{
		return formulaManager.GetCollectiblesCount();
	}

	public DocCollectibleRarity GetCollectibleRarity(int index)
	{
		return formulaManager.GetCollectibleRarity(index);
	}

	public int GetCollectiblesRaritiesCount()
	{
		return formulaManager.GetCollectiblesRaritiesCount();
	}

	public DocLocalNotification GetLocalNotification(int index)
	{
		return formulaManager.GetLocalNotification(index);
	}

	public int GetLocalNotificationsCount()
	{
		return formulaManager.GetLocalNotificationsCount();
	}

	public DocOfferingDailyLogin GetDailyLoginReward(int index)
	{
		return formulaManager.GetDailyLoginReward(index);
	}

	public int GetDailyLoginRewardCount()
	{
		return formulaManager.GetDailyLoginRewardCount();
	}

	public void GetPowerInBattle(ref CocDouble playerPower, ref CocDouble enemyPower)
	{
		DocEnemyHeroes docEnemyHeroes = GetDocEnemyHeroes(UserManager.Instance.Stage);

		// Enemy amounts and level come from the user's current stage through the cached army. The
		// formula writes both results back through the ref arguments.
		int[] enemyUnitsAmount = { EnemyAAmount, EnemyBAmount, EnemyCAmount };
		formulaManager.CalculatePowerInBattle(
			GetWarriorStats(UserManager.Instance.UnitLevel, typeof(WarriorAlly)),
			GetWarriorStats(EnemyLevel, typeof(WarriorEnemy)),
			new[] { UserManager.Instance.UnitAAmount, UserManager.Instance.UnitBAmount, UserManager.Instance.UnitCAmount },
			enemyUnitsAmount,
			HeroesManager.Instance.DeckPlayerHeroes,
			docEnemyHeroes,
			ref playerPower,
			ref enemyPower);
	}

	public int GetMaxRarityAtStage(int stage)
	{
		return formulaManager.GetMaxRarityAtStage(stage);
	}

	public bool IsNewRarityUnlockedAtStage(int stage)
	{
		// Index 0 of the rarity table is skipped, so a stage matching only that entry does not
		// count as an unlock.
		for (int i = 1; i < formulaManager.GetHeroRarityCount(); i++)
		{
			if (formulaManager.GetHeroRarity(i).StageIni == stage)
			{
				return true;
			}
		}
		return false;
	}

	public int GetStageUnlockForRarity(int rank)
	{
		// Returns the start stage of the first entry after index 0 whose MaxRarity equals rank, or
		// 0 when none matches.
		for (int i = 1; i < formulaManager.GetHeroRarityCount(); i++)
		{
			if (formulaManager.GetHeroRarity(i).MaxRarity == rank)
			{
				return formulaManager.GetHeroRarity(i).StageIni;
			}
		}
		return 0;
	}

	public CocDouble GetCurrentShipCost()
	{
		// Divides the cached raw ship cost by the current prestige multiplier. A prestige change
		// is reflected without recaching.
		return (_shipCost / CalculatePrestigeMultiplier()).Truncate(3);
	}

	public bool CanUpgradeShipAtStage(int stage)
	{
		return UserManager.Instance.Ship.CurrentLevel < Instance.GetMaxShipLevelAtStage(stage);
	}

	/// <summary>
	/// An explicit table row for this exact stage wins. Stages without a row fall back to the
	/// formula.
	/// </summary>
	public int GetMaxShipLevelAtStage(int stage)
	{
		for (int i = 0; i < formulaManager.GetShipUpgradesCount(); i++)
		{
			if (formulaManager.GetShipUpgrade(i).Stage == stage)
			{
				return formulaManager.GetShipUpgrade(i).ShipLevel;
			}
		}
		return formulaManager.CalculateShipUpgradeAtStage(stage);
	}

	public int GetNextLevelStageForShipUpgrade()
	{
		// Looks for the table row that unlocks the next ship level. Without one, the stage comes
		// from the formula.
		int nextShipLevel = UserManager.Instance.Ship.CurrentLevel + 1;
		for (int i = 0; i < formulaManager.GetShipUpgradesCount(); i++)
		{
			if (formulaManager.GetShipUpgrade(i).ShipLevel == nextShipLevel)
			{
				return formulaManager.GetShipUpgrade(i).Stage;
			}
		}
		return formulaManager.CalculateStageForShipUpgrade(nextShipLevel);
	}

	public void NotifyOnInventoryItemChanged()
	{
		if (OnInventoryItemChanged != null)
			OnInventoryItemChanged(this, EventArgs.Empty);
	}

	private void ShipLevelUp()
	{
		// The price is captured before _shipCost advances, so Ship.Evolve receives the price of
		// the level being bought.
		CocDouble shipMinCostToEvolve = GetShipCostAtNextLevel();
		
		// Advances the cached raw cost to the following level in place, so later price queries
		// already reflect the new level.
		formulaManager.CalculateNextShipCost(ref _shipCost);
		
		GameBuilderManager.Instance.Ship.Evolve(shipMinCostToEvolve);
		GameBuilderManager.Instance.UnitsBuilding.LevelUp();

		UserManager.Instance.LevelUnitUp();

		AudioManager.Instance.PlayAudio(AudioUIShipEvolve);
		
		NotifyOnShipTryEvolve();
	}

	/// <summary>
	/// Zeroes all perk arrays and replays every owned perk of every upgrade. It is the full rebuild
	/// behind the incremental AddPerkBonusToTotal used on evolve.
	/// </summary>
	private void RecalculatePerksTotalBonus()
	{
		int resourcesCount = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList.Count;
		int heroesCount = formulaManager.GetHeroesCount();

		// PerkTypes.Max sizes the shared list, so each shared perk type has its own slot indexed
		// by its enum value.
		_perksTotalBonusList = CreateOrResetFloatArray(_perksTotalBonusList, (int) PerkTypes.Max);
		_perkIndividualUpgradeProductionModifierList = CreateOrResetFloatArray(_perkIndividualUpgradeProductionModifierList, resourcesCount);
		_perkIndividualUpgradePriceModifierList = CreateOrResetFloatArray(_perkIndividualUpgradePriceModifierList, resourcesCount);
		_perkHeroLifeRecoverTimeModifierList = CreateOrResetFloatArray(_perkHeroLifeRecoverTimeModifierList, heroesCount);
		_perkHeroReviveTimeModifierList = CreateOrResetFloatArray(_perkHeroReviveTimeModifierList, heroesCount);

		for (int i = 0; i < resourcesCount; i++)
		{
			var data = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[i];
			for (int j = 0; j < data.PerksLevel; j++)
			{
				DocUpgradePerk docUpgradePerk = formulaManager.GetUpgradePerks((i * GlobalConstants.NumPerksPerUpgrade) + j);
				AddPerkBonusToTotal(docUpgradePerk, i);
			}
		}
	}

	/// <summary>
	/// Allocates only when the array is null. Otherwise it reuses the existing array and zeroes its
	/// first count entries.
	/// </summary>
	private float[] CreateOrResetFloatArray(float[] array, int count)
	{
		if (array == null)
		{
			array = new float[count];
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				array[i] = 0;
			}
		}
		return array;
	}

	/// <summary>
	/// Routes a perk's value to the array that GetPerkModifierValue reads for its type. Values add
	/// up, so owning two perks of one type sums them.
	/// </summary>
	private void AddPerkBonusToTotal(DocUpgradePerk docUpgradePerk, int upgradeIndex = 0)
	{
		switch (docUpgradePerk.PerkType)
		{
			case PerkTypes.PerkIndividualUpgradeProductionModifier:
				_perkIndividualUpgradeProductionModifierList[upgradeIndex] += docUpgradePerk.ModifierValue;
				break;

			case PerkTypes.PerkIndividualUpgradePriceModifier:
				_perkIndividualUpgradePriceModifierList[upgradeIndex] += docUpgradePerk.ModifierValue;
				break;

			case PerkTypes.PerkHeroLifeRecoverTimeModifier:
				// A SubType of -1 applies the value to every hero. Any other SubType is the index
				// of a single hero.
				if (docUpgradePerk.SubType == -1)
					AddIncrementToAllArrayElements(_perkHeroLifeRecoverTimeModifierList, docUpgradePerk.ModifierValue);
				else
					_perkHeroLifeRecoverTimeModifierList[docUpgradePerk.SubType] += docUpgradePerk.ModifierValue;
				break;

			case PerkTypes.PerkHeroReviveTimeModifier:
				if (docUpgradePerk.SubType == -1)
					AddIncrementToAllArrayElements(_perkHeroReviveTimeModifierList, docUpgradePerk.ModifierValue);
				else
					_perkHeroReviveTimeModifierList[docUpgradePerk.SubType] += docUpgradePerk.ModifierValue;
				break;

			default:
				// All remaining perk types share the total list, indexed by enum value.
				_perksTotalBonusList[(int)docUpgradePerk.PerkType] += docUpgradePerk.ModifierValue;
				break;
		}
	}

	private void AddIncrementToAllArrayElements(float[] arrayToModify, float increment)
	{
		for (int i = 0; i < arrayToModify.Length; i++)
		{
			arrayToModify[i] += increment;
		}
	}

	private void NotifyOnC1EconomyChange()
	{
		if (OnC1EconomyChange != null)
			OnC1EconomyChange(this, EventArgs.Empty);
	}
	private void NotifyOnC2EconomyChange()
	{
		if (OnC2EconomyChange != null)
			OnC2EconomyChange(this, EventArgs.Empty);
	}
	private void NotifyOnHCEconomyChange()
	{
		if (OnHCEconomyChange != null)
			OnHCEconomyChange(this, EventArgs.Empty);
	}
	private void NotifyOnPPEconomyChange()
	{
		if (OnPPEconomyChange != null)
			OnPPEconomyChange(this, EventArgs.Empty);
	}
	private void NotifyOnUpgradeReset()
	{
		if (OnUpgradeReset != null)
			OnUpgradeReset();
	}
	private void NotifyOnUpgradeLevelUp(int upgradeIndex, int levelUpsCount)
	{
		if (OnUpgradeLevelUp != null)
			OnUpgradeLevelUp(upgradeIndex, levelUpsCount);
	}
	private void NotifyOnUpgradeEvolve(int upgradeIndex)
	{
		if (OnUpgradeEvolve != null)
			OnUpgradeEvolve(upgradeIndex);
	}
	private void CheckAndNotifyOnUpgradeDiscovery()
	{
		if (IsUpgradeDiscovered() && OnUpgradeDiscovery != null)
			OnUpgradeDiscovery();
	}
	private void CheckAndNotifyOnShipCanEvolve()
	{
		// The evolve check is only evaluated when there is a subscriber.
		if (OnShipCanEvolve != null)
			OnShipCanEvolve(GameBuilderManager.Instance.Ship.CheckIfCanEvolveWithCurrentResources());
	}

	private void CheckAndNotifyOnShipCanLevelUp()
	{
		if (OnShipCanLevelUp != null)
			OnShipCanLevelUp(CanShipLevelUp());
	}

	private void NotifyOnShipTryLevelUp(bool shipLeveledUp)
	{
		if (OnShipTryLevelUp != null)
			OnShipTryLevelUp(shipLeveledUp);
	}

	private void NotifyOnShipTryEvolve()
	{
		if (OnShipTryEvolve != null)
			OnShipTryEvolve(this, null);
	}

	private void NotifyOnShipReset()
	{
		if (OnShipReset != null)
			OnShipReset(this, null);
	}

	/// <summary>
	/// Only zeroes the fast-forward values; CalculateFastForwardQuantities computes them.
	/// </summary>
	private void CacheFastForward()
	{
		_fastForwardC1Cost = 0;
		_fastForwardC2Reward = 0;
		_fastForwardTargetStage = 0;
	}

	/// <summary>
	/// Static shortcut to the loaded global parameters through Instance. It needs Init to have run.
	/// </summary>
	public static DocGlobalParameters GlobalParameters => Instance.formulaManager.GlobalParameters;
	public DocComboTotem ComboTotem => formulaManager.ComboTotem;
	/// <summary>
	/// Each access recomputes the count from the user's current stage. It is cheap only while the
	/// cached army matches that stage.
	/// </summary>
	public int EnemyAAmount => GetEnemyWarriorAmount(Fighter.FighterArquetype.A, UserManager.Instance.Stage);
	public int EnemyBAmount => GetEnemyWarriorAmount(Fighter.FighterArquetype.B, UserManager.Instance.Stage);
	public int EnemyCAmount => GetEnemyWarriorAmount(Fighter.FighterArquetype.C, UserManager.Instance.Stage);
	/// <summary>
	/// Reads the three archetype counts separately. Flooring can make this less than the army's
	/// EnemyAmount.
	/// </summary>
	public int EnemyTotalUnits => EnemyAAmount + EnemyBAmount + EnemyCAmount;
	public int EnemyLevel => GetEnemyUnitLevel(UserManager.Instance.Stage);

	public DocBuilderCrowReward BuilderCrowReward(int id)
	{
		return formulaManager.BuilderCrowReward(id);
	}

	public int GetBuilderCrowCount()
	{
		return formulaManager.GetBuilderCrowCount();
	}

	/// <summary>
	/// Subscriptions are forwarded to formulaManager, so they can only be added after Init.
	/// </summary>
	public event DocumentManager.LoadDataFinishEventHandler OnLoadDataFinish
	{
		add
		{
			formulaManager.OnLoadDataFinish += value;
		}
		remove
		{
			formulaManager.OnLoadDataFinish -= value;
		}
	}

	public event DocumentManager.NewDataDownloadedEventHandler OnNewDataDownloaded
	{
		add
		{
			formulaManager.OnNewDataDownloaded += value;
		}
		remove
		{
			formulaManager.OnNewDataDownloaded -= value;
		}
	}

	public string CurrentDataVersion
	{
		get { return formulaManager.CurrentDataVersion; }
	}

	public bool ErrorReadingResources
	{
		get { return formulaManager.ErrorReadingResources; }
	}

	public DataMissions Missions
	{
		get
		{
			return formulaManager.Missions;
		}
	}

	private FormulaManager formulaManager;
	private System.Action _lastEconomyNotifyCallback;
	/// <summary>
	/// Sum of every upgrade's current production with bonuses and prestige. Rebuilt by
	/// UpdateGlobalResourcesProductionRatio and read by both resource generation getters.
	/// </summary>
	private CocDouble _totalResourcesProductionRatio;
	/// <summary>
	/// Per-upgrade production ratio at its current level. It is stepped forward in place on level
	/// purchases.
	/// </summary>
	private CocDouble[] _resourcesUpgradesProductionAccumulatedRatios;
	/// <summary>
	/// Per-upgrade ratio that GetUpgradeGenerationNextLevel adds to the accumulated value for its
	/// one-level preview.
	/// </summary>
	private CocDouble[] _resourcesUpgradesProductionBaseRatios;
	/// <summary>
	/// Per-upgrade Cost1 for buying the next level, stepped forward alongside the production
	/// ratios.
	/// </summary>
	private CocDouble[] _resourcesUpgradesCost1AccumulatedRatios;
	/// <summary>
	/// Raw ship cost at the current ship level, before prestige division and modifiers.
	/// </summary>
	private CocDouble _shipCost;
	
	/// <summary>
	/// The fast-forward cost before prestige-count scaling and perk; the reward is summed enemy
	/// rewards. Both are zeroed by CacheFastForward.
	/// </summary>
	private CocDouble _fastForwardC1Cost;
	private CocDouble _fastForwardC2Reward;
	private int _fastForwardTargetStage;

	/// <summary>
	/// Indexed by PerkTypes value. The four per-upgrade and per-hero types are kept in the arrays
	/// below instead.
	/// </summary>
	private float[] _perksTotalBonusList;
	private float[] _perkIndividualUpgradeProductionModifierList;
	private float[] _perkIndividualUpgradePriceModifierList;
	private float[] _perkHeroLifeRecoverTimeModifierList;
	private float[] _perkHeroReviveTimeModifierList;

	/// <summary>
	/// Army for the most recently cached stage. It is reused by GetEnemyArmyAtLevel only when the
	/// requested stage matches.
	/// </summary>
	private DocEnemyArmy _enemyArmyCache;

	/// <summary>
	/// The enum values index _perksTotalBonusList. Any new type must go before Max, which sizes
	/// that list.
	/// </summary>
	public enum PerkTypes
	{
		PerkTotalOrbsModifier,
		PerkSwipeMultiplierModifier,
		PerkTotemRewardModifier,
		PerkUnitsCostModifier,
		PerkUpgradesCostModifier,
		PerkIndividualUpgradeProductionModifier,
		PerkPrestigeModifier,
		PerkIndividualUpgradePriceModifier,
		PerkShipUpgradesPriceModifier,
		PerkUpgradePerksCostModifier,
		PerkHeroLifeRecoverTimeModifier,
		PerkHeroReviveTimeModifier,

		/// <summary>
		/// Sentinel count used only for sizing, never a real perk.
		/// </summary>
		Max
	}

	/// <summary>
	/// Holds the Cost1 amount of one level-up. CanBuyUpgradeLevelUp treats a null instance or a
	/// null Cost1 as unaffordable.
	/// </summary>
	public class UpgradeLevelUpCost
	{
		public CocDouble Cost1;
	}

	public class UpgradeLevelUpPurchaseData
	{
		public int AmountOfLevelsUpgradable;
		/// <summary>
		/// Starts at 0 so CalculateMaxUpgradableLevels can add to it directly. A batch of zero
		/// levels costs 0.
		/// </summary>
		public CocDouble Cost = 0;
	}
}
