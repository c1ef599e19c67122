/*
 * Computes economy and battle values from configuration documents: upgrade, building, ship and
 * gacha costs, unit and hero stats, enemy army makeup per stage, hero experience and merge costs,
 * prestige points and army potentials. A large block of members forwards straight to a
 * DocumentManager component that Init attaches to the given GoogleSpreadsheet's GameObject, so
 * Init has to run before any member that touches documentManager. Many formulas read a table row
 * while the level or stage lies inside the table and switch to exponential extrapolation from
 * GlobalParameters beyond it. Live game state comes from the UserManager, HeroesManager,
 * BehaviourModifiersManager and EconomyManager singletons.
 */
#define DEBUG
#define LOG_ON
#define LOG_FILE_ON
using System.Collections.Generic;
using System;
using ClashOfClickers;
using ClashOfClickers.Data;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using AlleTro;
using TaldeNor;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class FormulaManager
{
	/// <summary>
	/// Weight per unit level passed to CalculateArmyPotential by both the ally and enemy potential
	/// methods, so each unit adds (unit level + 1) potential points.
	/// </summary>
	private const float _unitsWeightPotential = 1f;

	/// <summary>
	/// Null until Init runs; every forwarding member and most formulas dereference it.
	/// </summary>
	private DocumentManager documentManager;
	/// <summary>
	/// Seed for the ratios that CalculateEnemyArmyRatioUnitsAtStage uses for stages past the enemy
	/// army table; it stays 0 until UpdateSeedRandomUnits is first called.
	/// </summary>
	private int _seedRandomUnits;

	public FormulaManager()
	{ }

	/**
	 * Metodo para actualizar la semilla del random con que se determinan los ratios de unidades del ejercito enemigo.
	 */
	public void UpdateSeedRandomUnits()
	{
		// The integer overload of Random.Range excludes its upper bound, so the seed lies in
		// 0..999; every later call to CalculateEnemyArmyRatioUnitsAtStage for an off-table stage
		// returns the same ratios until this is called again.
		_seedRandomUnits = UnityEngine.Random.Range(0, 1000);
	}

	/// <summary>
	/// Members from here through GlobalParameters pass their arguments unchanged to documentManager
	/// and return its result, so index ranges and behaviour on a bad index are whatever
	/// DocumentManager does.
	/// </summary>
	public DocComboTotem ComboTotem
	{
		get { return documentManager.ComboTotem; }
	}

	public DataMissions Missions
	{
		get { return documentManager.Missions; }
	}


	public DocBuilderCrowReward BuilderCrowReward(int id)
	{
		return documentManager.BuilderCrowReward(id);
	}

	public int GetBuilderCrowCount()
	{
		return documentManager.GetBuilderCrowCount();
	}

	public DocUpgradePerk GetUpgradePerks(int index)
	{
		return documentManager.GetUpgradePerks(index);
	}

	public int GetUpgradePerksCount()
	{
		return documentManager.GetUpgradePerksCount();
	}

	public DocBuildingLevel GetBuildingLevels(int index)
	{
		return documentManager.GetBuildingLevels(index);
	}

	public int GetBuildingLevelsCount()
	{
		return documentManager.GetBuildingLevelsCount();
	}

	public DocShipUpgrade GetShipUpgrade(int index)
	{
		return documentManager.GetShipUpgrade(index);
	}

	public int GetShipUpgradesCount()
	{
		return documentManager.GetShipUpgradesCount();
	}

	public Dictionary<int, List<KeyValuePair<int, int>>> OfferingStageMultipliers
	{
		get { return documentManager.OfferingStageMultipliers; }
	}

	public DocOfferingMerchandant GetOfferingMerchandant(int index)
	{
		return documentManager.GetOfferingMerchandant(index);
	}

	public DocOfferingCrow GetOfferingCrow(int index)
	{
		return documentManager.GetOfferingCrow(index);
	}

	public int GetOfferingsMerchandantCount()
	{
		return documentManager.GetOfferingsMerchandantCount();
	}

	public int GetOfferingsCrowCount()
	{
		return documentManager.GetOfferingsCrowCount();
	}

	public DocBehaviourModifier GetBehaviourModifiers(int index)
	{
		return documentManager.GetBehaviourModifiers(index);
	}

	public int GetBehaviourModifiersCount()
	{
		return documentManager.GetBehaviourModifiersCount();
	}

	public DocMetaSkill GetMetaSkills(int index)
	{
		return documentManager.GetMetaSkills(index);
	}

	public int GetMetaSkillsCount()
	{
		return documentManager.GetMetaSkillsCount();
	}

	public DocHero GetHeroes(int heroType)
	{
		return documentManager.GetHeroes(heroType);
	}

	public int GetHeroesCount()
	{
		return documentManager.GetHeroesCount();
	}

	public DocHeroesRarity GetHeroRarity(int stageRangeIndex)
	{
		return documentManager.GetHeroesRarity(stageRangeIndex);
	}

	public int GetHeroRarityCount()
	{
		return documentManager.GetHeroesRarityCount();
	}

	public DocHeroPowerup GetPowerUpInfo(int powerUpId)
	{
		return documentManager.GetPowerUpInfo(powerUpId);
	}

	public int PowerupsCount
	{
		get { return documentManager.PowerupsCount; }
	}

	public DocBooster GetBooster(int boosterId)
	{
		return documentManager.GetBooster(boosterId);
	}

	public int GetBoostersCount()
	{
		return documentManager.GetBoostersCount();
	}

	public List<DocHeroesAscendRequisites> GetHeroAscendRequisites(int heroIndex)
	{
		return documentManager.GetHeroeAscendRequisites(heroIndex);
	}

	public List<DocHeroesAffinity> GetHeroesAffinity(int index)
	{
		return documentManager.GetHeroesAffinity(index);
	}

	public DocGachaReward GetGachaReward(int gachaIndex, int rewardIndex)
	{
		return documentManager.GetGachaReward(gachaIndex, rewardIndex);
	}

	public int GetGachaRewardsCount(int gachaIndex)
	{
		return documentManager.GetGachaRewardsCount(gachaIndex);
	}

	public DocGacha GetGacha(int gachaIndex)
	{
		return documentManager.GetGacha(gachaIndex);
	}

	public int GetGachasCount()
	{
		return documentManager.GetGachasCount();
	}

	public DocGachaPerStage GetGachaPerStage(int victory)
	{
		return documentManager.GetGachaPerStage(victory);
	}

	public int GetGachasPerStageCount()
	{
		return documentManager.GetGachasPerStageCount();
	}

	public List<DocExtraStageGachaReward> GetExtraStageGachaReward(int victory)
	{
		return documentManager.GetExtraStageGachaReward(victory);
	}

	public DocSpecialOffer GetSpecialOffer(int index)
	{
		return documentManager.GetSpecialOffer(index);
	}

	public int GetSpecialOffersCount()
	{
		return documentManager.GetSpecialOffersCount();
	}

	public DocShopGems GetShopGems(int index)
	{
		return documentManager.GetShopGems(index);
	}

	public int GetShopGemsCount()
	{
		return documentManager.GetShopGemsCount();
	}

	public DocShopItems GetShopItems(int index)
	{
		return documentManager.GetShopItems(index);
	}

	public int GetShopItemsCount()
	{
		return documentManager.GetShopItemsCount();
	}

	public DocShopGold GetShopGold(int index)
	{
		return documentManager.GetShopGold(index);
	}

	public int GetShopGoldCount()
	{
		return documentManager.GetShopGoldCount();
	}

	public List<DocShopSection> GetShopSections()
	{
		return documentManager.GetShopSections();
	}

	public DocUpgradeResources GetUpgradeResources(int index)
	{
		return documentManager.GetUpgradeResources(index);
	}

	public int GetUpgradeResourcesCount()
	{
		return documentManager.GetUpgradeResourcesCount();
	}

	public DocParametersTiersHeroesRanks GetParametersTiersHeroesRanks(int index)
	{
		return documentManager.GetParametersTiersHeroesRanks(index);
	}

	public int GetParametersTiersHeroesRanksCount()
	{
		return documentManager.GetParametersTiersHeroesRanksCount();
	}

	public DocUnitStats GetUnitsStats(int index)
	{
		return documentManager.GetUnitsStats(index);
	}

	public int GetUnitsStatsCount()
	{
		return documentManager.GetUnitsStatsCount();
	}

	public int GetEnemyHeroesCount()
	{
		return documentManager.GetEnemyHeroesCount();
	}

	public DocEnemyArmy GetEnemyArmy(int index)
	{
		return documentManager.GetEnemyArmy(index);
	}

	public int GetEnemyArmyCount()
	{
		return documentManager.GetEnemyArmyCount();
	}

	public DocIAEnemy GetIaEnemyUseHeroOptions(int index)
	{
		return documentManager.GetIaEnemyUseHeroOptions(index);
	}

	public int GetIaEnemyUseHeroOptionsCount()
	{
		return documentManager.GetIaEnemyUseHeroOptionsCount();
	}

	public DocCollectible GetCollectible(int index)
	{
		return documentManager.GetCollectible(index);
	}

	public int GetCollectiblesCount()
	{
		return documentManager.GetCollectiblesCount();
	}

	public DocCollectibleRarity GetCollectibleRarity(int index)
	{
		return documentManager.GetCollectibleRarity(index);
	}

	public int GetCollectiblesRaritiesCount()
	{
		return documentManager.GetCollectiblesRaritiesCount();
	}

	public DocLocalNotification GetLocalNotification(int index)
	{
		return documentManager.GetLocalNotification(index);
	}

	public int GetLocalNotificationsCount()
	{
		return documentManager.GetLocalNotificationsCount();
	}

	public DocOfferingDailyLogin GetDailyLoginReward(int index)
	{
		return documentManager.GetDailyLoginReward(index);
	}

	public int GetDailyLoginRewardCount()
	{
		return documentManager.GetDailyLoginRewardCount();
	}

	/// <summary>
	/// Subscribing before Init throws, because the accessor forwards to documentManager, which is
	/// still null.
	/// </summary>
	public event DocumentManager.LoadDataFinishEventHandler OnLoadDataFinish
	{
		add { documentManager.OnLoadDataFinish += value; }
		remove { documentManager.OnLoadDataFinish -= value; }
	}

	public event DocumentManager.NewDataDownloadedEventHandler OnNewDataDownloaded
	{
		add { documentManager.OnNewDataDownloaded += value; }
		remove { documentManager.OnNewDataDownloaded -= value; }
	}

	public string CurrentDataVersion
	{
		get { return documentManager.CurrentDataVersion; }
	}

	public bool ErrorReadingResources
	{
		get { return documentManager.ErrorReadingResources; }
	}

	public DocGlobalParameters GlobalParameters
	{
		get { return documentManager.GlobalParameters; }
	}

	/// <summary>
	/// Unsubscribing before subscribing means calling Init more than once leaves a single
	/// OnPlayerLevelChange subscription; each call also adds another DocumentManager component to
	/// the GameObject.
	/// </summary>
	public void Init(GoogleSpreadsheet gss)
	{
		documentManager = gss.gameObject.AddComponent<DocumentManager>();
		documentManager.Init(gss);
		TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.OnPlayerLevelChange -= OnPlayerLevelChangeHandler;
		TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.OnPlayerLevelChange += OnPlayerLevelChangeHandler;
	}

	public void LoadData()
	{
		documentManager.LoadData();
	}

	public float CalculateAllyArmyPotential()
	{
		// One potential per owned ally hero, computed as weight * (rank + 1) * (level + 1) from
		// the hero's document weight and its current rank and level.
		var values = new List<float>();

		Dictionary<int, HeroData>.Enumerator iter = TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
		while (iter.MoveNext())
		{
			float value = CalculateHeroPotential(GetHeroes((int) iter.Current.Value.Type).Weight,
							TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.GetAllyHeroDataById((int) iter.Current.Value.Id).Rank,
							TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.GetAllyHeroDataById((int) iter.Current.Value.Id).Level);
			values.Add(value);


		}

		// When more heroes are owned than there are deck slots, only the strongest ones count:
		// sorting descending and dropping the tail keeps the top DeckPlayerHeroes.Length values,
		// e.g. potentials 9, 4, 7 with two slots keep 9 and 7.
		if (values.Count > TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.DeckPlayerHeroes.Length)
		{
			values.Sort((x, y) => x > y ? -1 : 1);
			values.RemoveRange(TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.DeckPlayerHeroes.Length,
				values.Count - TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.DeckPlayerHeroes.Length);
		}

		// Units add their share from the ship strength at its current level, used as the unit
		// count, and the user's UnitLevel.
		return CalculateArmyPotential(values, _unitsWeightPotential, EconomyManager.Instance.GetShipStrengthCurrentLevel(), TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel);
	}

	public float CalculateEnemyArmyPotential(int stage)
	{
		var values = new List<float>();

		float value;
		// Hero list, ranks and levels come from the enemy heroes row for the given stage, with the
		// same fallback to the last row that GetDocEnemyHeroes applies.
		DocEnemyHeroes docEnemyHeroes = GetDocEnemyHeroes(stage);
		var stageheroes = docEnemyHeroes.Heroes;
		var stageHeroRanks = docEnemyHeroes.Ranks;
		var stageHeroLevelS = docEnemyHeroes.Level;
		// Heroes without a matching rank entry are skipped, so the Level array is only read at
		// indices that also exist in Ranks.
		for (int i = 0; i < stageheroes.Length; i++)
		{
			// Control por si desde UX no tenemos los BigHeader configurados para tantos héroes como enemigos
			if (i >= stageHeroRanks.Length)
				continue;

			value = CalculateHeroPotential(GetHeroes(stageheroes[i]).Weight, stageHeroRanks[i], stageHeroLevelS[i]);
			values.Add(value);
		}

		if (values.Count > TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.DeckEnemyHeroes.Length) // Se limita con los slots disponibles
		{
			values.Sort((x, y) => x > y ? -1 : 1);
			values.RemoveRange(TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.DeckEnemyHeroes.Length,
				values.Count - TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.DeckEnemyHeroes.Length);
		}

		// Unlike the hero part, the unit part uses the user's current Stage rather than the stage
		// argument, for both the enemy amount and the enemy unit level.
		return CalculateArmyPotential(values, _unitsWeightPotential, EconomyManager.Instance.GetEnemyArmyAtLevel(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.Stage).EnemyAmount,
			EconomyManager.Instance.GetEnemyUnitLevel(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.Stage));
	}

	public CocDouble CalculateBasePrestigePoints()
	{
		// Prestige is earned only on resource 2 gathered since the previous reset; a negative
		// difference is clamped to 0.
		CocDouble c2Diff = TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.Resource2Total - TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.PreviousResource2Total;
		c2Diff = c2Diff < 0 ? 0 : c2Diff;
		// NThRoot with 2 takes the square root of the gain, so a gain of 400 yields 20 points.
		CocDouble prestigePointsTmp = CocDouble.NThRoot(c2Diff, 2);
		if (prestigePointsTmp < 0)
			prestigePointsTmp = 0;

		return prestigePointsTmp;
	}

	public float CalculatePrestigeMultiplierBase()
	{
		// Base factor scaled by one plus the summed behaviour and perk prestige modifiers; e.g.
		// factor 0.1 with modifiers totalling 0.5 gives 0.15.
		return GlobalParameters.PrestigeMultFactorOrbUpgradeSpeed *
			(1 + (TaldeNor.DesignPatterns.Singleton<BehaviourModifiersManager>.Instance.ResPrestigeModifierValue +
				TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetPerkModifierValue(EconomyManager.PerkTypes.PerkPrestigeModifier)));
	}

	public CocDouble CalculatePrestigeMultiplier()
	{
		// Uses all prestige points earned over the lifetime; with base 0.15 and 20 points the
		// multiplier is 1 + 0.15 * 20 = 4.
		return 1 + CalculatePrestigeMultiplierBase() * TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.LifetimePrestigePoints;
	}

	public CocDouble CalculatePrestigeMultiplier(CocDouble prestigePoints)
	{
		// Same formula for a given point count, e.g. to preview the multiplier a prestige would
		// yield.
		return 1 + CalculatePrestigeMultiplierBase() * prestigePoints;
	}

	/// <summary>
	/// Runs level steps: the first step adds BaseC1 and every later one adds MultFactorC1, so for
	/// level 3 the accumulated value is BaseC1 + 2 * MultFactorC1 and baseUpgrade leaves as
	/// MultFactorC1; level 0 gives 0 and BaseC1.
	/// </summary>
	public void CalculateUpgradeResourcesProductionBaseAtLevel(int upgradeIndex, int level, out CocDouble accumulatedUpgrade, out CocDouble baseUpgrade)
	{
		CocDouble StartingCostC1 = documentManager.GetUpgradeResources(upgradeIndex).BaseC1;
		accumulatedUpgrade = 0;
		baseUpgrade = StartingCostC1;

		for (int i = 0; i < level; i++)
		{
			accumulatedUpgrade += baseUpgrade;
			baseUpgrade = documentManager.GetUpgradeResources(upgradeIndex).MultFactorC1;
		}
	}

	/// <summary>
	/// Advances the pair produced by CalculateUpgradeResourcesProductionBaseAtLevel by exactly one
	/// level, so callers can step upward without rerunning the loop.
	/// </summary>
	public void CalculateNextUpgradeResourcesBase(int upgradeIndex, ref CocDouble accumulatedUpgrade, ref CocDouble baseUpgrade)
	{
		accumulatedUpgrade += baseUpgrade;
		baseUpgrade = documentManager.GetUpgradeResources(upgradeIndex).MultFactorC1;
	}

	/// <summary>
	/// Cost is StartingCostC1 * MultCostFactorC1^level, built by repeated multiplication; starting
	/// cost 10, factor 1.5 and level 2 give 22.5.
	/// </summary>
	public void CalculateUpgradeResourcesCostBaseAtLevel(int upgradeIndex, int level, out CocDouble accumulatedUpgradeCostC1)
	{
		var startingCostC1 = documentManager.GetUpgradeResources(upgradeIndex).StartingCostC1;
		accumulatedUpgradeCostC1 = new CocDouble(startingCostC1);

		for (int i = 0; i < level; i++)
		{
			accumulatedUpgradeCostC1 *= (documentManager.GetUpgradeResources(upgradeIndex).MultCostFactorC1);
		}
	}

	/// <summary>
	/// One more multiplication by the factor, matching what the AtLevel loop would give for the
	/// next level.
	/// </summary>
	public void CalculateNextUpgradeResourcesCostBase(int upgradeIndex, ref CocDouble accumulatedUpgradeCostC1)
	{
		accumulatedUpgradeCostC1 *= (documentManager.GetUpgradeResources(upgradeIndex).MultCostFactorC1);
	}

	public CocDouble CalculateBuildingCostAtLevel(int level)
	{
		CocDouble building;

		// Levels are 1-based here: level n reads table row n - 1, so level 0 or below would ask
		// for a negative row.
		if (level <= GetBuildingLevelsCount())
			building = new CocDouble(GetBuildingLevels(level - 1).ProdResource1);
		else
		{
			// Past the table the cost restarts from the global starting cost and grows by the
			// factor once per level over the table size; with 50 rows, level 53 gives StartingCost
			// * factor^3.
			int levelsOut = GetBuildingLevelsCount();
			int outLevel = level - levelsOut;
			building = GlobalParameters.EconomyBuildingStartingCostC1;
			for (int i = 0; i < outLevel; i++)
			{
				building *= GlobalParameters.EconomyBuildingMultCostFactorC1;
			}
		}

		return building;
	}

	public void CalculateShipCostAtLevel(int level, out CocDouble shipCost)
	{
		// Level 1 is a fixed 10; level n above 1 costs EconomyShipStartingCostC1 *
		// EconomyShipMultCostFactorC1^(n - 1).
		if (level == 1)
			shipCost = 10; //Cost for level 1
		else
		{
			shipCost = GlobalParameters.EconomyShipStartingCostC1;
			for (int i = 1; i < level; i++)
			{
				shipCost *= GlobalParameters.EconomyShipMultCostFactorC1;
			}
		}
	}

	public void CalculateNextShipCost(ref CocDouble shipCost)
	{
		// Raising a cost below the starting cost up to it first makes stepping from the fixed
		// level-1 cost of 10 land on the same value the AtLevel formula gives for level 2, when
		// the starting cost is above 10.
		if (shipCost < GlobalParameters.EconomyShipStartingCostC1)
			shipCost = GlobalParameters.EconomyShipStartingCostC1;
		shipCost *= GlobalParameters.EconomyShipMultCostFactorC1;
	}

	/** METODO PARA OBTENER LA VIDA DE LAS UNIDADES DEPENDIENDO DE SU NIVEL. ENEMIGOS Y ALIADOS SON DISTINTAS. ALIADOS SON EXPONENCIAL SIN TOPE,
	 * ENEMIGOS NO LA USAN LINEAL HASTA SU NIVEL 21 Y A PARTIR DE AHÍ CRECE SU VIDA EXPONENCIAL
	 */
	public void CalculateStatUnitsHPAtLevel(int level, bool isAlly, out float normalizedLife, out CocDouble life)
	{
		// Levels below the unit stats row count read their HP from the table; higher levels are
		// extrapolated exponentially.
		if (level < GetUnitsStatsCount()) //for the ally army levels(0 - 20) or just if it's applying to the ally we do
		{
			// normalizedLife expresses a unit's HP relative to the player's units at UnitLevel;
			// allies are always 1.
			if (isAlly)
				normalizedLife = 1;
			else
			{
				// When the player's UnitLevel is also inside the table the ratio is just the two
				// table HPs, e.g. 300 HP against 150 HP gives 2.
				if (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel < GetUnitsStatsCount()) //Enemy army level in this range
					normalizedLife = GetUnitsStats(level).Hp / GetUnitsStats(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel).Hp;
				else //Enemy army level out of this range, we use the formulas out of the range
				{
					float damage;
					try
					{
						// Player units beyond the table: their HP is extrapolated as
						// UnitsStatsMultHPFactor * UnitsStatsExpHPFactor^((UnitLevel - row count)
						// / NumberEnemyLevelsForPlayerLevel) and used as the denominator.
						damage = GlobalParameters.UnitsStatsMultHPFactor *
										 Mathf.Pow(GlobalParameters.UnitsStatsExpHPFactor,
											 1f * (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel - GetUnitsStatsCount()) / GlobalParameters.NumberEnemyLevelsForPlayerLevel);
					}
					catch (OverflowException)
					{
						damage = float.MaxValue;
					}

					// Keeps the divisor within 0..3.4028236e+33 before dividing.
					damage = Mathf.Clamp(damage, 0, 3.4028236e+33f);
					normalizedLife = GetUnitsStats(level).Hp / damage;

				}
			}

			// Absolute HP inside the table is the row's Hp, whatever isAlly is.
			life = 1f * GetUnitsStats(level).Hp;
		}
		else
		{

			float lifeLevel;
			if (isAlly)
				normalizedLife = 1;
			else
			{
				if (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel < GetUnitsStatsCount()) //Ally army level in our range, so we are in case enemy army level out of our range
				{
					try
					{
						// Extrapolated enemy HP divided by the table HP at the player's UnitLevel.
						lifeLevel = GlobalParameters.UnitsStatsMultHPFactor *
										 Mathf.Pow(GlobalParameters.UnitsStatsExpHPFactor,
											 1f * (level - GetUnitsStatsCount()) / GlobalParameters.NumberEnemyLevelsForPlayerLevel);
					}
					catch (OverflowException)
					{
						lifeLevel = float.MaxValue;
					}

					lifeLevel = Mathf.Clamp(lifeLevel, 0, 3.4028236e+33f);
					normalizedLife = lifeLevel / GetUnitsStats(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel).Hp;
				}
				else //Enemy and ally army levels out of our range, so now it is just one formula without denominator
				{
					// With both levels past the table the multiplier factors cancel, leaving
					// ExpHPFactor^((level - UnitLevel) / N); ExpHPFactor 4, N 2 and a two-level
					// gap give 4.
					float prop = 1f * (level - TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel)
											 / GlobalParameters.NumberEnemyLevelsForPlayerLevel;
					try
					{
						normalizedLife = Mathf.Pow(GlobalParameters.UnitsStatsExpHPFactor, prop);
					}
					catch (OverflowException)
					{
						normalizedLife = float.MaxValue;
					}

					normalizedLife = Mathf.Clamp(normalizedLife, 0, 3.4028236e+33f);
				}
			}

			// Absolute HP past the table is MultHPFactor * f^(level - row count) with f =
			// ExpHPFactor^(1/N); it is built with an extra factor of 1000 that 0.001 removes at
			// the end. Example: 21 rows, level 23, ExpHPFactor 4, N 2 give f = 2 and life =
			// MultHPFactor * 4.
			life = GlobalParameters.UnitsStatsMultHPFactor * (CocDouble) 1000;
			var lifeFactorNormalized = Mathf.Pow(GlobalParameters.UnitsStatsExpHPFactor, 1f / GlobalParameters.NumberEnemyLevelsForPlayerLevel);
			for (int i = 0; i < (level - GetUnitsStatsCount()); i++)
			{
				life *= lifeFactorNormalized;
			}
			life *= 0.001f; // *1000  / 1000 
		}
	}

	/** METODO PARA OBTENER EL DAÑO DE LAS UNIDADES DEPENDIENDO DE SU NIVEL. ENEMIGOS Y ALIADOS SON DISTINTAS. ALIADOS SON EXPONENCIAL SIN TOPE,
	 * ENEMIGOS NO LA USAN LINEAL HASTA SU NIVEL 21 Y A PARTIR DE AHÍ CRECE SU DAÑO EXPONENCIAL
	 */
	public void CalculateStatUnitsDamageAtLevel(int level, bool isAlly, out float normalizedDamage, out CocDouble damage)
	{
		// Ratio of the damage and HP multiplier factors; it scales normalizedDamage for allies and
		// enemies alike at the end, e.g. factors 5 and 10 turn an ally's 1 into 0.5.
		float propDifficulty = GlobalParameters.UnitsStatsMultDamageFactor / GlobalParameters.UnitsStatsMultHPFactor;

		// Same branch structure as CalculateStatUnitsHPAtLevel, using the damage columns and
		// damage factors in place of the HP ones.
		if (level < GetUnitsStatsCount()) //for the ally army levels(0 - 20) or just if it's applying to the ally we do
		{
			if (isAlly)
				normalizedDamage = 1;
			else
			{
				if (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel < GetUnitsStatsCount()) //Enemy army level in this range
					normalizedDamage = GetUnitsStats(level).Damage / GetUnitsStats(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel).Damage;
				else //Enemy army level out of this range, we use the formulas out of the range
				{
					float tmp;
					try
					{
						// Extrapolated damage of the player's units at UnitLevel, used as the
						// denominator for an in-table enemy level.
						tmp = GlobalParameters.UnitsStatsMultDamageFactor *
										  Mathf.Pow(GlobalParameters.UnitsStatsExpDamageFactor,
											  1f * (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel - GetUnitsStatsCount()) / GlobalParameters.NumberEnemyLevelsForPlayerLevel);
					}
					catch (OverflowException)
					{
						tmp = float.MaxValue;
					}
					tmp = Mathf.Clamp(tmp, 0, 3.4028236e+33f);
					normalizedDamage = GetUnitsStats(level).Damage / tmp;

				}
			}

			damage = 1f * GetUnitsStats(level).Damage;
		}
		else
		{
			float damageLevel;
			if (isAlly)
				normalizedDamage = 1;
			else
			{
				if (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel < GetUnitsStatsCount()) //Ally army level in our range, so we are in case enemy army level out of our range
				{
					try
					{
						// Enemy level past the table while the player is inside it: extrapolated
						// enemy damage over the table damage at UnitLevel.
						damageLevel = GlobalParameters.UnitsStatsMultDamageFactor *
										  Mathf.Pow(GlobalParameters.UnitsStatsExpDamageFactor,
											  1f * (level - GetUnitsStatsCount()) / GlobalParameters.NumberEnemyLevelsForPlayerLevel);

					}
					catch (OverflowException)
					{
						damageLevel = float.MaxValue;
					}
					damageLevel = Mathf.Clamp(damageLevel, 0, 3.4028236e+33f);
					normalizedDamage = damageLevel / GetUnitsStats(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel).Damage;
				}
				else //Enemy and ally army levels out of our range, so now it is just one formula without denominator
				{
					// Both past the table, so the multiplier cancels and only the exponential
					// factor raised to the level gap over N remains.
					float prop = 1f * (level - TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.UnitLevel)
											  / GlobalParameters.NumberEnemyLevelsForPlayerLevel;
					try
					{
						normalizedDamage = Mathf.Pow(GlobalParameters.UnitsStatsExpDamageFactor, prop);
					}
					catch (OverflowException)
					{
						normalizedDamage = float.MaxValue;
					}
					normalizedDamage = Mathf.Clamp(normalizedDamage, 0, 3.4028236e+33f);
				}
			}

			// Absolute damage past the table, built with the same times-1000-then-0.001 loop as
			// HP.
			damage = GlobalParameters.UnitsStatsMultDamageFactor * (CocDouble) 1000;
			var damageFactorNormalized = Mathf.Pow(GlobalParameters.UnitsStatsExpDamageFactor, 1f / GlobalParameters.NumberEnemyLevelsForPlayerLevel);
			for (int i = 0; i < (level - GetUnitsStatsCount()); i++)
			{
				damage *= damageFactorNormalized;
			}
			damage *= 0.001f; // *1000  / 1000 
		}

		normalizedDamage = normalizedDamage * propDifficulty;
	}

	public int CalculateEnemyArmyLevelAtStage(int stage)
	{
		// Table stages are 1-based and the stored enemy level is shifted down by one; past the
		// table the stage number itself is returned as the level.
		if (stage <= GetEnemyArmyCount())
			return GetEnemyArmy(stage - 1).EnemyLevel - 1;
		return stage;
	}

	public CocDouble CalculateEnemyArmyRewardAtStage(int stage)
	{
		// Only stages strictly below the row count read the table, so stage equal to the count
		// already uses the formula: the loop runs zero times and the reward is
		// EnemyArmyMultRewardFactor + EnemyArmyStartingReward.
		if (stage < GetEnemyArmyCount())
			return GetEnemyArmy(stage - 1).Reward;
		else
		{
			CocDouble reward = 1;
			reward *= GlobalParameters.EnemyArmyMultRewardFactor;
			// Each stage past the table multiplies by EnemyArmyExpRewardFactor once; two stages
			// past give MultReward * ExpReward^2 + StartingReward.
			for (int i = 0; i < (stage - GetEnemyArmyCount()); i++)
			{
				reward *= GlobalParameters.EnemyArmyExpRewardFactor;
			}
			reward += GlobalParameters.EnemyArmyStartingReward;
			return reward;
		}
	}

	public float[] CalculateEnemyArmyRatioUnitsAtStage(int stage)
	{
		// Table ratios A, B and C for stage n come from row n - 1.
		if (stage < GetEnemyArmyCount())
			return new float[]
		{
			        GetEnemyArmy(stage -1).Ratio_A, GetEnemyArmy(stage -1).Ratio_B, GetEnemyArmy(stage -1).Ratio_C
		};
		else //Usamos la semilla para cuando el juego esté en ejecución, los números sigan siendo los mismos, pero suficientemente random entre distintos stages
		{
			// Seeding with _seedRandomUnits gives the same pair of draws for every off-table stage
			// until the seed is refreshed. Two cut points in 0..1 split the army into three parts
			// that sum to 1: draws 0.7 and 0.2 give 0.2, 0.5 and 0.3.
			System.Random rand = new System.Random(_seedRandomUnits);
			float ratio1 = (float) rand.NextDouble();
			float ratio2 = (float) rand.NextDouble();
			if (ratio1 < ratio2)
				return new float[]
			{
				          ratio1, ratio2 - ratio1, 1f - ratio2
			};
			else
				return new float[]
			{
				          ratio2, ratio1 - ratio2, 1f - ratio1
			};
		}


	}

	public int CalculateEnemyArmyAmountAtStage(int stage)
	{
		// Off-table stages, including stage equal to the row count, use the single global unit
		// amount.
		if (stage < GetEnemyArmyCount())
			return GetEnemyArmy(stage - 1).EnemyAmount;
		return GlobalParameters.EnemyArmyAmountUnits;
	}

	public int CalculateEnemyArmyIAEnemyUseHeroOptionAtStage(int stage)
	{
		// -1 marks stages without a table entry.
		if (stage < GetEnemyArmyCount())
			return GetEnemyArmy(stage - 1).IAEnemeyUseHeroOption;

		return -1;
	}

	public int[] GetEnemyHeroes(int stage)
	{
		// Stages below 1 or at or beyond the row count skip the search and use the last row.
		if (stage < 1 || stage >= GetEnemyHeroesCount())
		{
			return documentManager.GetEnemyHeroes(GetEnemyHeroesCount() - 1).Heroes;
		}

		// In-range stages are matched on the row's Stage field, not on position, so rows need not
		// be ordered; an unmatched stage also falls back to the last row.
		for (int i = 0; i < GetEnemyHeroesCount(); i++)
		{
			if (documentManager.GetEnemyHeroes(i).Stage == stage)
			{
				return documentManager.GetEnemyHeroes(i).Heroes;
			}
		}

		//por defecto Scylla.
		return documentManager.GetEnemyHeroes(GetEnemyHeroesCount() - 1).Heroes;
	}

	public DocEnemyHeroes GetDocEnemyHeroes(int stage)
	{
		// Same lookup as GetEnemyHeroes, returning the whole row so ranks and levels come with the
		// hero list.
		if (stage < 1 || stage >= GetEnemyHeroesCount())
			return documentManager.GetEnemyHeroes(GetEnemyHeroesCount() - 1);

		for (int i = 0; i < GetEnemyHeroesCount(); i++)
		{
			if (documentManager.GetEnemyHeroes(i).Stage == stage)
				return documentManager.GetEnemyHeroes(i);
		}

		//por defecto Scylla.
		return documentManager.GetEnemyHeroes(GetEnemyHeroesCount() - 1);
	}

	public int[] GetEnemyPowerups(int stage)
	{
		// A new array of three zeros is returned for any stage.
		return new int[3];
	}

	public DocIAEnemy GetIAEnemyUseHero(int stage)
	{
		DocIAEnemy options;
		int value;

		//Primero dejamos el random por defecto.
		System.Random rand = new System.Random(stage);
		if (stage < 1 || stage >= GetEnemyArmyCount())
		{
			value = rand.Next(0, GetIaEnemyUseHeroOptionsCount());
		}
		else
		{
			// Table options are 1-based, so 1 selects option index 0; 0, negatives and values past
			// the option count fall back to the seeded random pick.
			value = GetEnemyArmy(stage - 1).IAEnemeyUseHeroOption - 1;
			if (value < 0 || value >= GetIaEnemyUseHeroOptionsCount())
			{
				value = rand.Next(0, GetIaEnemyUseHeroOptionsCount());
			}
		}

		options = GetIaEnemyUseHeroOptions(value);
		return options;
	}

	public void CalculatePowerInBattle(DocUnitStats playerStats, DocUnitStats enemyStats, int[] playerUnits, int[] enemyUnits, HeroDeckPlayer[] playerHeroes,
					   DocEnemyHeroes enemyHeroes, ref CocDouble playerPower, ref CocDouble enemyPower)
	{
		//Esto es el AND necesario, hay que controlar que si solo hay un tipo de unidad, se calcule correctamente la vida de ambos
		int unitsAllyAmount = playerUnits[0] + playerUnits[1] + playerUnits[2];
		int unitsEnemyAmount = enemyUnits[0] + enemyUnits[1] + enemyUnits[2];
		float propStrongWeakFactor = 0;

		if (unitsEnemyAmount > 0)
		{
			// Each ally unit type is scaled by how the enemy mix favours it: x is the share of the
			// type it beats minus the share of the type that beats it, and StrongWeakFactor
			// returns 1 + DefenseModifier * x. With DefenseModifier 0.5, enemy 10, 0, 10 and
			// player 4, 0, 0, x is 0.5, the factor 1.25 and the weighted count 5.
			propStrongWeakFactor += playerUnits[0] * StrongWeakFactor((float)(enemyUnits[2] - enemyUnits[1]) / unitsEnemyAmount);
			propStrongWeakFactor += playerUnits[1] * StrongWeakFactor((float)(enemyUnits[0] - enemyUnits[2]) / unitsEnemyAmount);
			propStrongWeakFactor += playerUnits[2] * StrongWeakFactor((float)(enemyUnits[1] - enemyUnits[0]) / unitsEnemyAmount);

			// Player unit power is one unit's BigHp times the weighted unit count from the three
			// terms above.
			playerPower = (playerStats.BigHp);
			playerPower *= propStrongWeakFactor;
		}
		else
		{
			// With no enemy units there is no mix to weight by, which also avoids dividing by
			// zero, so power is the plain unit count times BigHp.
			playerPower = unitsAllyAmount * playerStats.BigHp;
		}
		enemyPower = unitsEnemyAmount * enemyStats.BigHp;
		//Adds Aliy Heros to Ally Power  /
		for (int i = 0; i < playerHeroes.Length; i++)
		{
			if (playerHeroes[i] != null)
			{
				if (playerHeroes[i].HeroId != -1)
				{
					if (playerHeroes[i].IsAlive)
						playerPower += (CalculateTierHeroHealthAtLevel(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.GetAllyHeroDataById(playerHeroes[i].HeroId).Rank, GetHeroes(playerHeroes[i].HeroType).Tier,
									 TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.GetAllyHeroDataById(playerHeroes[i].HeroId).Level)) * (enemyStats.BigHp);
				}
			}
		}

		//Adds Enemy Heros to Enemy power
		if (enemyHeroes.Ranks != null && enemyHeroes.Heroes.Length > 0)
		{
			for (int i = 0; i < enemyHeroes.Level.Length; i++)
				enemyPower +=
								(CalculateTierHeroHealthAtLevel(enemyHeroes.Ranks[Mathf.Clamp(i, 0, enemyHeroes.Ranks.Length - 1)], 0, enemyHeroes.Level[i])) *
										(enemyStats.BigHp);
		}
	}

	/// <summary>
	/// Linear blend of 1 and 1 + DefenseModifier by x; x = 0 gives 1, x = 1 gives 1 +
	/// DefenseModifier and negative x lowers the factor.
	/// </summary>
	private float StrongWeakFactor(float x)
	{
		return (1f - x) + (1f + GlobalParameters.DefenseModifier) * x;
	}

	/// <summary>
	/// Starting apples for the tier plus the level term rounded down: starting 5, sumator 0.4,
	/// level 7 gives 5 + floor(2.8) = 7.
	/// </summary>
	public int CalculateTierHeroApplesAtLevel(int heroRank, int heroTier, int heroLevel)
	{
		return GetParametersTiersHeroesRanks(heroRank).ApplesReviveStarting[heroTier] +
					   Mathf.FloorToInt(heroLevel * GetParametersTiersHeroesRanks(heroRank).ApplesAddReviveSumator[heroTier]);
	}

	/// <summary>
	/// This and the three methods below share one linear form per rank row and tier column:
	/// starting value + level * factor; e.g. starting 100, factor 12 and level 3 give 136.
	/// </summary>
	public float CalculateTierHeroHealthAtLevel(int heroRank, int heroTier, int heroLevel)
	{
		return GetParametersTiersHeroesRanks(heroRank).HealthStarting[heroTier] +
					   heroLevel * GetParametersTiersHeroesRanks(heroRank).HealthFactor[heroTier];
	}

	public float CalculateTierHeroDamageAtLevel(int heroRank, int heroTier, int heroLevel)
	{
		return GetParametersTiersHeroesRanks(heroRank).DamageStarting[heroTier] +
					   heroLevel * GetParametersTiersHeroesRanks(heroRank).DamageFactor[heroTier];
	}

	public float CalculateTierHeroTimeReviveAtLevel(int heroRank, int heroTier, int heroLevel)
	{
		return GetParametersTiersHeroesRanks(heroRank).TimeReviveStarting[heroTier] +
					   heroLevel * GetParametersTiersHeroesRanks(heroRank).TimeReviveFactor[heroTier];
	}

	public float CalculateTierHeroTimeAddLifeAtLevel(int heroRank, int heroTier, int heroLevel)
	{
		return GetParametersTiersHeroesRanks(heroRank).TimeAddLifeStarting[heroTier] +
					   heroLevel * GetParametersTiersHeroesRanks(heroRank).TimeAddLifeFactor[heroTier];
	}


	/// <summary>
	/// Bonus is the card match modifier, plus the class factor when both heroes share an archetype,
	/// plus the hero factor when they are the same type, plus a level term growing with the merged
	/// hero's level; each factor is raised by its behaviour modifier.
	/// </summary>
	public float CalculateBonusByMerge(HeroData baseHero, HeroData mergedHero)
	{
		var bonus = TaldeNor.DesignPatterns.Singleton<BehaviourModifiersManager>.Instance.XpMatchCardModifierValue;

		bonus += TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.SameArquetype(baseHero, mergedHero) ? (documentManager.GlobalParameters.HeroMergeXPMatchClassFactor *
			(1 + TaldeNor.DesignPatterns.Singleton<BehaviourModifiersManager>.Instance.XpMatchClassModifierValue)) : 0;
		bonus += baseHero.Type == mergedHero.Type ? (documentManager.GlobalParameters.HeroMergeXPMatchHeroFactor *
			(1 + TaldeNor.DesignPatterns.Singleton<BehaviourModifiersManager>.Instance.XpMatchHeroModifierValue)) : 0;
		bonus += TaldeNor.DesignPatterns.Singleton<BehaviourModifiersManager>.Instance.XpLevelModifierValue * (1 + mergedHero.Level);

		return bonus;
	}

	public CocDouble CalculateExperiencePointsByMerge(HeroData baseHero, HeroData mergedHero)
	{
		// The merged hero gives the experience of its own current level and rank, scaled by one
		// plus the merge bonus.
		return CalculateExperiencePointsCurrentLevelAndRank(mergedHero.Level, mergedHero.Rank) * (1 + CalculateBonusByMerge(baseHero, mergedHero));
	}

	public CocDouble CalculateCumulatedExperiencePointsForLevelAndRank(int level, int rank)
	{
		// Invalid level or rank yields 0 instead of throwing.
		if (level < 0 || rank < 0 || rank >= documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks.Length)
		{
			return 0;
		}

		CocDouble pointsAccumulated = 0;

		// Total required for previous rank levels
		for (int ithRank = 0; ithRank < rank; ithRank++)
		{
			// A full rank with L levels costs P * L + S * (L - 1) * L / 2, the sum of an
			// arithmetic series starting at P with step S; each term is truncated to a long before
			// being added.
			pointsAccumulated += new CocDouble((long)(documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks[ithRank] *
															GlobalConstants.NumLevelsInRarity[(int) ithRank] +
															documentManager.GlobalParameters.HeroExperiencePointsStepForAllRanks[ithRank] *
															((GlobalConstants.NumLevelsInRarity[(int) ithRank] - 1) * GlobalConstants.NumLevelsInRarity[(int) ithRank]) / 2f));
		}

		// Plus this-rank-level's
		pointsAccumulated += new CocDouble((long)(documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks[rank] * (level + 1)
								 + documentManager.GlobalParameters.HeroExperiencePointsStepForAllRanks[rank] * ((level + 1) * level) / 2f));

		return pointsAccumulated;
	}

	public CocDouble CalculateExperiencePointsThresholdForLevelAndRank(HeroData baseHero)
	{
		return CalculateExperiencePointsThresholdForLevelAndRank(baseHero.Level, baseHero.Rank);
	}

	public CocDouble CalculateExperiencePointsThresholdForLevelAndRank(int level, int rank)
	{
		// Levels above the rank's level count and unknown ranks return 0.
		if (level < 0 || rank < 0 || rank >= documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks.Length ||
				level > GlobalConstants.NumLevelsInRarity[(int) rank])
		{
			return 0;
		}

		// Threshold is P + S * level * (level + 1) / 2; P 10, S 2 and level 3 give 22.
		CocDouble points = (CocDouble) documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks[(int)rank] +
								documentManager.GlobalParameters.HeroExperiencePointsStepForAllRanks[rank] * (level * (level + 1)) / 2f;

		return points;
	}

	public CocDouble CalculateExperiencePointsCurrentLevelAndRank(int level, int rank)
	{
		if (level < 0 || rank < 0 || rank >= documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks.Length ||
				level > GlobalConstants.NumLevelsInRarity[(int) rank])
		{
			return 0;
		}

		// Same value as the threshold, then scaled by the rank's experience factor.
		var points = (CocDouble) documentManager.GlobalParameters.HeroExperiencePointsParameterForAllRanks[(int) rank]
				+ documentManager.GlobalParameters.HeroExperiencePointsStepForAllRanks[rank] * (level*(level+1))/2f;

		points *= documentManager.GlobalParameters.HeroExperiencePointsFactorForAllRanks[rank];
			
		return points;
	}

	public CocDouble CalculateC2ByMergeHeroes(HeroData baseHero, CocDouble experiencePoints)
	{
		CocDouble c2 = 0;
		// The experience is split into the portion spent at each level crossed, because the C2
		// cost rises with the level at which it is spent.
		var experiencePointsForEachLevel = GetExperiencePointsForEachLevel(baseHero, experiencePoints);
		for (int i = 0; i < experiencePointsForEachLevel.Count; i++)
		{
			// Portion i is priced at level baseHero.Level + i, the level the hero has while that
			// portion is applied.
			c2 += CalculateC2ByMergeHeroes(baseHero.Level + i, baseHero.Rank, experiencePointsForEachLevel[i]);
		}

		return c2;
	}

	public CocDouble CalculateC2ByMergeHeroes(int level, int rank, CocDouble experiencePoints)
	{
		DocGlobalParameters gp = EconomyManager.GlobalParameters;
		// C2 = (exp * HeroC2MergeCostFactor * rank factor)^rank exponent * (1 + rank step modifier
		// * level).
		return CocDouble.Pow(experiencePoints * gp.HeroC2MergeCostFactor * gp.HeroC2MergeFactorForAllRanks[rank],
			gp.HeroC2MergeExponentialFactorForAllRanks[rank]) * (1 + gp.HeroC2MergeStepModifierForAllRanks[rank] * level);
	}

	private List<CocDouble> GetExperiencePointsForEachLevel(HeroData baseHero, CocDouble experiencePoints)
	{
		var values = new List<CocDouble>();
		// Levels and experience are advanced on the hero returned by DuplicateHero, and
		// experiencePoints is wrapped in a new CocDouble before being reduced.
		HeroData hero = baseHero.DuplicateHero();
		CocDouble experiencePointsLeft = new CocDouble(experiencePoints);
		CocDouble expForNextLevel = GetExperienceLeftForNextLevel(hero);
		// Each full level reached consumes what that level still needs; the loop stops at the
		// rarity's level cap. Needs of 30 then 40 with 50 points produce 30 and then the 20 left
		// over.
		while (experiencePointsLeft >= expForNextLevel && hero.Level < GlobalConstants.NumLevelsInRarity[hero.Rank])
		{
			hero.Level++;
			hero.ExperiencePoints = 0;
			experiencePointsLeft -= expForNextLevel;
			values.Add(expForNextLevel);
			expForNextLevel = GetExperienceLeftForNextLevel(hero);
		}

		//Si esta en el máximo nivel de la rareza, no se puede gastar más.
		if (hero.Level < GlobalConstants.NumLevelsInRarity[hero.Rank])
		{
			hero.ExperiencePoints = hero.ExperiencePoints + experiencePointsLeft;
			values.Add(experiencePointsLeft);
		}

		return values;
	}

	private CocDouble GetExperienceLeftForNextLevel(HeroData hero)
	{
		// Remaining need is the threshold for the hero's current level and rank minus the
		// experience it already holds, taken from the EconomyManager singleton.
		return TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(hero) - hero.ExperiencePoints;
	}


	public CocDouble CalculateC2UpgradeRankHero(HeroData baseHero)
	{
		return CalculateC2UpgradeRankHero(baseHero.Level, baseHero.Rank);
	}

	public CocDouble CalculateC2UpgradeRankHero(int level, int rank)
	{
		CocDouble exp = CalculateExperiencePointsCurrentLevelAndRank(level, rank);
		// Ascend cost is the hero's current-level experience times the rank's ascend factor raised
		// to its exponent.
		return exp * Mathf.Pow(EconomyManager.GlobalParameters.HeroC2AscendFactorForAllRanks[rank], 
			EconomyManager.GlobalParameters.HeroC2AscendExponentialFactorForAllRanks[rank]);
	}

	public void CalculateGachaPriceAtShot(int gachaIndex, int shotNumber, out CocDouble gachaPrice)
	{
		// Price after shotNumber pulls is Price * PriceFactor^shotNumber; shot 0 is the base
		// price.
		gachaPrice = TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).Price;
		for (int i = 0; i < shotNumber; i++)
		{
			gachaPrice *= TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).PriceFactor;
		}
	}

	/// <summary>
	/// One more pull multiplies the current price by the factor once.
	/// </summary>
	public void CalculateNextGachaPrice(int gachaIndex, ref CocDouble gachaPrice)
	{
		gachaPrice *= TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).PriceFactor;
	}

	public int GetMaxRarityAtStage(int stage)
	{
		// All rows except the last are checked for an inclusive stage range; the last row serves
		// as the fallback for any stage none of them covers.
		for (int i = 0; i < GetHeroRarityCount() - 1; i++)
		{
			if (stage >= documentManager.GetHeroesRarity(i).StageIni && stage <= documentManager.GetHeroesRarity(i).StageEnd)
			{
				return documentManager.GetHeroesRarity(i).MaxRarity;
			}
		}

		return documentManager.GetHeroesRarity(GetHeroRarityCount() - 1)
					   .MaxRarity;
	}

	public int CalculateShipUpgradeAtStage(int stage)
	{
		// Extrapolates from the last ship upgrade row, one ship level per
		// NumberEnemyLevelsForPlayerLevel stages with integer division: base stage 100, ship level
		// 20 and N 5 put stage 112 at level 22.
		var shipUpgrade = GetShipUpgrade(GetShipUpgradesCount() - 1);
		int stageBase = shipUpgrade.Stage;
		return shipUpgrade.ShipLevel + (stage - stageBase) / EconomyManager.GlobalParameters.NumberEnemyLevelsForPlayerLevel;
	}

	public int CalculateStageForShipUpgrade(int shipLevel)
	{
		// Inverse of CalculateShipUpgradeAtStage from the same base row: with the same numbers,
		// ship level 22 maps to stage 110.
		var shipUpgrade = GetShipUpgrade(GetShipUpgradesCount() - 1);
		int levelBase = shipUpgrade.ShipLevel;
		return shipUpgrade.Stage + (shipLevel - levelBase) * EconomyManager.GlobalParameters.NumberEnemyLevelsForPlayerLevel;
	}

	void OnPlayerLevelChangeHandler(int newLevel)
	{
	}

	/** FUNCTIONS TO CALCULATE THE POTENTIAL **/
	float CalculateArmyPotential(List<float> heroPotential, float unitsWeight, int unitsMaxAmount, int unitsLv)
	{
		// Each hero potential is cast to int before summing, so 12.7 and 5.2 contribute 17.
		float pHero = 0;

		if (heroPotential != null)
		{
			for (int i = 0; i < heroPotential.Count; i++)
			{
				pHero += (int) heroPotential[i];
			}
		}
		// Units add amount * (level + 1) * weight; 30 units at level 4 with weight 1 add 150.
		pHero += unitsMaxAmount * (unitsLv + 1) * unitsWeight;
		return pHero;
	}

	float CalculateHeroPotential(float heroWeight, int heroRank, int heroLv)
	{
		// Rank and level are offset by one so a rank 0, level 0 hero still counts its full weight;
		// weight 2, rank 1, level 3 give 16.
		return heroWeight * (heroRank + 1) * (heroLv + 1);
	}

}
