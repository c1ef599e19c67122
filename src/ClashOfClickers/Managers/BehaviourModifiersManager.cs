/*
 * Keeps additive totals of gameplay modifiers from hero skills, meta skills and power-ups: player
 * and enemy sides for combat, player-only values for economy and progression. RunSkillHero,
 * RunMetaSkill and RunPowerup route each skill or power-up to private Modify methods. Those
 * methods add to the totals and, for unit arrays, hero life, resurrection and instant zone
 * effects, raise an event. Init or ComputeGlobalModifiers must run before any per-class modifier
 * is applied, because those arrays only exist after ResetCombatModifiers. ComputeGlobalModifiers
 * wipes everything, then raises two events so subscribers can add contributions onto fresh values.
 */
using UnityEngine;
using System.Collections;
using TaldeNor.DesignPatterns;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.PowerUps;

namespace ClashOfClickers.Managers {
	/// <summary>
	/// Single shared store of modifiers in which every value is summed with +=, so applying the
	/// same skill twice doubles its effect until the next reset wipes it.
	/// </summary>
	public class BehaviourModifiersManager : Singleton<BehaviourModifiersManager> {

		/// <summary>
		/// Raised after the player's per-class unit speed totals grow; the args are built from the
		/// three values just added and the stored total array.
		/// </summary>
		public delegate void SpeedPlayerModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e);
		public event SpeedPlayerModifierEventHandler OnSpeedPlayerModifier;

		/// <summary>
		/// Same add-then-raise pattern as the speed event, for the player's per-class unit life
		/// totals.
		/// </summary>
		public delegate void LifePlayerModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e);
		public event LifePlayerModifierEventHandler OnLifePlayerModifier;

		/// <summary>
		/// Same pattern for the player's per-class unit damage totals.
		/// </summary>
		public delegate void DamagePlayerModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e);
		public event DamagePlayerModifierEventHandler OnDamagePlayerModifier;

		/// <summary>
		/// Enemy-side counterpart, raised both when an enemy applies a SELF skill and when the
		/// player applies a CONTRARY one.
		/// </summary>
		public delegate void SpeedEnemyModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e);
		public event SpeedEnemyModifierEventHandler OnSpeedEnemyModifier;

		/// <summary>
		/// Enemy per-class unit life, reached the same two ways as enemy speed.
		/// </summary>
		public delegate void LifeEnemyModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e);
		public event LifeEnemyModifierEventHandler OnLifeEnemyModifier;

		/// <summary>
		/// Enemy per-class unit damage, reached the same two ways as enemy speed.
		/// </summary>
		public delegate void DamageEnemyModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float[]> e);
		public event DamageEnemyModifierEventHandler OnDamageEnemyModifier;

		/// <summary>
		/// Hero life is the only hero scalar with an event; hero speed and hero damage totals
		/// change silently, so code that needs them must read the properties.
		/// </summary>
		public delegate void LifePlayerHeroesModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float> e);
		public event LifePlayerHeroesModifierEventHandler OnLifePlayerHeroesModifier;

		/// <summary>
		/// Enemy counterpart of the hero life event, carrying the single added value and the new
		/// enemy hero life total.
		/// </summary>
		public delegate void LifeEnemyHeroesModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float> e);
		public event LifeEnemyHeroesModifierEventHandler OnLifeEnemyHeroesModifier;

		/// <summary>
		/// Resurrection keeps no total in this class; the power-up info is passed as both arguments
		/// of the event args.
		/// </summary>
		public delegate void RecoverAllPlayerTroopsModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<ResurrectionPowerUpInfo> e);
		public event RecoverAllPlayerTroopsModifierEventHandler OnRecoverAllPlayerTroopsModifier;

		/// <summary>
		/// Enemy-side resurrection event, raised when the enemy casts resurrection.
		/// </summary>
		public delegate void RecoverAllEnemyTroopsModifierEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<ResurrectionPowerUpInfo> e);
		public event RecoverAllEnemyTroopsModifierEventHandler OnRecoverAllEnemyTroopsModifier;

		/// <summary>
		/// Raised when a delayed instant zone power-up lands on the player side; like resurrection,
		/// nothing is stored here.
		/// </summary>
		public delegate void LifeZoneInstantAllPlayerEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<FighterEffectPowerUpInfo> e);
		public event LifeZoneInstantAllPlayerEventHandler OnLifeZoneInstantAllPlayer;

		/// <summary>
		/// Enemy-side counterpart of the instant zone event; the meteor power-up reaches it when
		/// the player casts.
		/// </summary>
		public delegate void LifeZoneInstantAllEnemyEventHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<FighterEffectPowerUpInfo> e);
		public event LifeZoneInstantAllEnemyEventHandler OnLifeZoneInstantAllEnemy;

		/// <summary>
		/// Raised by ComputeGlobalModifiers after both reset methods, and before the combat event,
		/// so anything a handler adds starts from reset values.
		/// </summary>
		public delegate void ComputeGlobalPassiveModifiersEventHandler(BehaviourModifiersManager sender, System.EventArgs e);
		public event ComputeGlobalPassiveModifiersEventHandler OnComputeGlobalPassiveModifiers;

		public delegate void ComputeGlobalCombatModifiersEventHandler(BehaviourModifiersManager sender, System.EventArgs e);
		/// <summary>
		/// Uses the same delegate type as the passive event, so any method fitting that handler
		/// signature can subscribe to it.
		/// </summary>
		public event ComputeGlobalPassiveModifiersEventHandler OnComputeGlobalCombatModifiers;


		/// <summary>
		/// Members are matched by name against the Type strings of behaviour-modifier documents in
		/// GetIndexSkillByName, and IsSkillAffectingSelf and IsSkillAffectingBattleReward test
		/// substrings of these names, so renaming a member changes both data matching and those
		/// checks.
		/// </summary>
		public enum HeroSkill
		{
			//COMBAT ALL
			SPEED_SELF_ALLUNITS,
			SPEED_SELF_HEROES,
			SPEED_SELF_ALL,
			SPEED_CONTRARY_ALLUNITS,
			SPEED_CONTRARY_HEROES,
			SPEED_CONTRARY_ALL,

			HEALTH_SELF_ALLUNITS,
			HEALTH_SELF_HEROES,
			HEALTH_SELF_ALL,
			HEALTH_CONTRARY_ALLUNITS,
			HEALTH_CONTRARY_HEROES,
			HEALTH_CONTRARY_ALL,

			DAMAGE_SELF_ALLUNITS,
			DAMAGE_SELF_HEROES,
			DAMAGE_SELF_ALL,
			DAMAGE_CONTRARY_ALLUNITS,
			DAMAGE_CONTRARY_HEROES,
			DAMAGE_CONTRARY_ALL,

			HEAL_SELF_ALLUNITS,
			HEAL_SELF_HEROES,
			HEAL_SELF_ALL,

			/// <summary>
			/// The OFENSIVE and DEFENSIVE members have no case in RunSkillHero and reach its
			/// default branch.
			/// </summary>
			HEALTH_SELF_ALLUNITS_OFENSIVE,
			HEALTH_SELF_HEROES_OFENSIVE,
			HEALTH_SELF_ALL_OFENSIVE,

			DAMAGE_SELF_ALLUNITS_DEFENSIVE,
			DAMAGE_SELF_HEROES_DEFENSIVE,
			DAMAGE_SELF_ALL_DEFENSIVE,

			// COMBAT CLASSES
			DAMAGE_SELF_SPEARMAN,
			DAMAGE_SELF_MAIDEN,
			DAMAGE_SELF_WARRIOR,
			HEALTH_SELF_SPEARMAN,
			HEALTH_SELF_MAIDEN,
			HEALTH_SELF_WARRIOR,

			DAMAGE_CONTRARY_SPEARMAN,
			DAMAGE_CONTRARY_MAIDEN,
			DAMAGE_CONTRARY_WARRIOR,
			HEALTH_CONTRARY_SPEARMAN,
			HEALTH_CONTRARY_MAIDEN,
			HEALTH_CONTRARY_WARRIOR,

			// minus
			BLOCK_POWERUP_1,
			BLOCK_POWERUP_2,
			BLOCK_POWERUP_3,
			BLOCK_POWERUP_4,
			// plus
			BOOST_POWERUP_1,
			BOOST_POWERUP_2,
			BOOST_POWERUP_3,
			BOOST_POWERUP_4,
			// for passive
			GIVE_POWERUP_1,
			GIVE_POWERUP_2,
			GIVE_POWERUP_3,
			GIVE_POWERUP_4,

			//comun combat
			SPAWN_SELF,
			SPAWN_CONTRARY,

			//customize behaviour
			IMPROVE_CURRENCY_1_PASSIVE,
			IMPROVE_CURRENCY_1_ACTIVE,
			IMPROVE_CURRENCY_1_COMBO,
			IMPROVE_CURRENCY_2_BOUNTY,
			IMPROVE_CURRENCY_1_PASIVE_OFFLINE,
			IMPROVE_CURRENCY_2_PASIVE_OFFLINE,
			IMPROVE_ALL_CURRENCIES,
			IMPROVE_APPLE_BOUNTY,
			IMPROVE_MEAD_BOUNTY,
			IMPROVE_ALL_ITEMS_BOUNTY,
			IMPROVE_CRITIC_BOUNTY,
			IMPROVE_GEMS_BOUNTY,
			IMPROVE_XP_BATTLE,
			IMPROVE_PRESTIGE_BATTLE,
			RUSH_LIFE,
			RUSH_REVIVE,
			DISCOUNT_CURRENCY_1,
			DISCOUNT_CURRENCY_2,
			DISCOUNT_ALL_CURRENCIES,
			DISCOUNT_GEMS,
			GIFT_CURRENCY_2,
			GIFT_APPLE,
			IMPROVE_REWARD,
			GIFT_GEMS
		}

		/// <summary>
		/// Per-class unit totals with three slots; RunSkillHero's mapping puts spearman at 0,
		/// maiden at 1 and warrior at 2. They stay null until ResetCombatModifiers allocates them,
		/// so any Modify call before Init fails.
		/// </summary>
		private float[] _speedPlayerUnitsModifierValues;
		private float[] _lifePlayerUnitsModifierValues;
		private float[] _damagePlayerUnitsModifierValues;
		/// <summary>
		/// Hero-wide and side-wide combat scalars, all summed from zero after each combat reset.
		/// </summary>
		private float _speedPlayerHeroesModifierValue;
		private float _lifePlayerHeroesModifierValue;
		private float _damagePlayerHeroesModifierValue;
		private float _spawnTroopsRatioPlayerModifierValue;
		private float _healingTroopsPlayerModifierValue;
		private float _healingTroopsPlayerHeroesModifierValue;
		/// <summary>
		/// Neither reset method touches these zone values; they change only through their setters.
		/// </summary>
		private float _attackPlayerZoneLifeModifierValue;
		private float _attackPlayerZoneDamageModifierValue;
		private float _defensePlayerZoneLifeModifierValue;
		private float _defensePlayerZoneDamageModifierValue;
		private float[] _lifeEnemyUnitsModifierValues;
		private float[] _damageEnemyUnitsModifierValues;
		private float[] _speedEnemyUnitsModifierValues;
		private float _speedEnemyHeroesModifierValue;
		private float _lifeEnemyHeroesModifierValue;
		private float _damageEnemyHeroesModifierValue;
		private float _spawnTroopsRatioEnemyModifierValue;
		private float _healingTroopsEnemyModifierValue;
		private float _healingTroopsEnemyHeroesModifierValue;
		private float _attackEnemyZoneLifeModifierValue;
		private float _attackEnemyZoneDamageModifierValue;
		private float _defenseEnemyZoneLifeModifierValue;
		private float _defenseEnemyZoneDamageModifierValue;
		/// <summary>
		/// Economy and hero timing values; ResetPassiveModifiers returns them to zero, except
		/// passive production, which returns to 1.
		/// </summary>
		private float _offlineProductionModifierValue;
		private float _activeProductionModifierValue;
		private float _passiveProductionModifierValue;
		private float _rewardProductionModifierValue;
		private float _speedTimeRecoveryLifeHeroesModifierValue;
		private float _speedTimeReviveHeroesModifierValue;
		private float _comboProductionModifierValue;
		private float _comboTimeModifierValue;
		private float _pricesModifierValue;
		private float _idunAppleByTimeModifierValue;
		/// <summary>
		/// Over-time zone effects queued per side in arrival order; this class only enqueues and
		/// clears them, and unlike the unit arrays the queue objects survive resets.
		/// </summary>
		private Queue<FighterEffectOverTimePowerUpInfo> _lifePlayerZoneModifierValues = new Queue<FighterEffectOverTimePowerUpInfo>();
		private Queue<FighterEffectOverTimePowerUpInfo> _lifeEnemyZoneModifierValues = new Queue<FighterEffectOverTimePowerUpInfo>();

		/// <summary>
		/// A replacement array must keep at least three slots, because the Modify methods add into
		/// indices 0 to 2.
		/// </summary>
		public float[] SpeedPlayerUnitsModifierValues { get { return _speedPlayerUnitsModifierValues; } set { _speedPlayerUnitsModifierValues = value; } }

		public float[] LifePlayerUnitsModifierValues { get { return _lifePlayerUnitsModifierValues; } set { _lifePlayerUnitsModifierValues = value; } }

		public float[] DamagePlayerUnitsModifierValues { get { return _damagePlayerUnitsModifierValues; } set { _damagePlayerUnitsModifierValues = value; } }

		public float SpeedPlayerHeroesModifierValue { get { return _speedPlayerHeroesModifierValue; } set { _speedPlayerHeroesModifierValue = value; } }

		public float LifePlayerHeroesModifierValue { get { return _lifePlayerHeroesModifierValue; } set { _lifePlayerHeroesModifierValue = value; } }

		public float DamagePlayerHeroesModifierValue { get { return _damagePlayerHeroesModifierValue; } set { _damagePlayerHeroesModifierValue = value; } }

		public float SpawnTroopsRatioPlayerModifierValue { get { return _spawnTroopsRatioPlayerModifierValue; } set { _spawnTroopsRatioPlayerModifierValue = value; } }

		public float HealingTroopsPlayerModifierValue { get { return _healingTroopsPlayerModifierValue; } set { _healingTroopsPlayerModifierValue = value; } }

		public float HealingTroopsPlayerHeroesModifierValue { get { return _healingTroopsPlayerHeroesModifierValue; } set { _healingTroopsPlayerHeroesModifierValue = value; } }

		public float AttackPlayerZoneLifeModifierValue { get { return _attackPlayerZoneLifeModifierValue; } set { _attackPlayerZoneLifeModifierValue = value; } }

		public float AttackPlayerZoneDamageModifierValue { get { return _attackPlayerZoneDamageModifierValue; } set { _attackPlayerZoneDamageModifierValue = value; } }

		public float DefensePlayerZoneLifeModifierValue { get { return _defensePlayerZoneLifeModifierValue; } set { _defensePlayerZoneLifeModifierValue = value; } }

		public float DefensePlayerZoneDamageModifierValue { get { return _defensePlayerZoneDamageModifierValue; } set { _defensePlayerZoneDamageModifierValue = value; } }

		public float[] LifeEnemyUnitsModifierValues { get { return _lifeEnemyUnitsModifierValues; } set { _lifeEnemyUnitsModifierValues = value; } }

		public float[] DamageEnemyUnitsModifierValues { get { return _damageEnemyUnitsModifierValues; } set { _damageEnemyUnitsModifierValues = value; } }

		public float[] SpeedEnemyUnitsModifierValues { get { return _speedEnemyUnitsModifierValues; } set { _speedEnemyUnitsModifierValues = value; } }

		public float SpeedEnemyHeroesModifierValue { get { return _speedEnemyHeroesModifierValue; } set { _speedEnemyHeroesModifierValue = value; } }

		public float LifeEnemyHeroesModifierValue { get { return _lifeEnemyHeroesModifierValue; } set { _lifeEnemyHeroesModifierValue = value; } }

		public float DamageEnemyHeroesModifierValue { get { return _damageEnemyHeroesModifierValue; } set { _damageEnemyHeroesModifierValue = value; } }

		public float SpawnTroopsRatioEnemyModifierValue { get { return _spawnTroopsRatioEnemyModifierValue; } set { _spawnTroopsRatioEnemyModifierValue = value; } }

		public float HealingTroopsEnemyModifierValue { get { return _healingTroopsEnemyModifierValue; } set { _healingTroopsEnemyModifierValue = value; } }

		public float HealingTroopsEnemyHeroesModifierValue { get { return _healingTroopsEnemyHeroesModifierValue; } set { _healingTroopsEnemyHeroesModifierValue = value; } }

		public float AttackEnemyZoneLifeModifierValue { get { return _attackEnemyZoneLifeModifierValue; } set { _attackEnemyZoneLifeModifierValue = value; } }

		public float AttackEnemyZoneDamageModifierValue { get { return _attackEnemyZoneDamageModifierValue; } set { _attackEnemyZoneDamageModifierValue = value; } }

		public float DefenseEnemyZoneLifeModifierValue { get { return _defenseEnemyZoneLifeModifierValue; } set { _defenseEnemyZoneLifeModifierValue = value; } }

		public float DefenseEnemyZoneDamageModifierValue { get { return _defenseEnemyZoneDamageModifierValue; } set { _defenseEnemyZoneDamageModifierValue = value; } }

		public float OfflineProductionModifierValue { get { return _offlineProductionModifierValue; } set { _offlineProductionModifierValue = value; } }
		public float ActiveProductionModifierValue { get { return _activeProductionModifierValue; } set { _activeProductionModifierValue = value; } }
		public float PassiveProductionModifierValue { get { return _passiveProductionModifierValue; } set { _passiveProductionModifierValue = value; } }
		public float RewardProductionModifierValue { get { return _rewardProductionModifierValue; } set { _rewardProductionModifierValue = value; } }
		public float SpeedTimeRecoveryLifeHeroesModifierValue { get { return _speedTimeRecoveryLifeHeroesModifierValue; } set { _speedTimeRecoveryLifeHeroesModifierValue = value; } }
		public float SpeedTimeReviveHeroesModifierValue { get { return _speedTimeReviveHeroesModifierValue; } set { _speedTimeReviveHeroesModifierValue = value; } }
		public float ComboProductionModifierValue { get { return _comboProductionModifierValue; } set { _comboProductionModifierValue = value; } }
		public float ComboTimeModifierValue { get { return _comboTimeModifierValue; } set { _comboTimeModifierValue = value; } }
		public float PricesModifierValue { get { return _pricesModifierValue; } set { _pricesModifierValue = value; } }
		public float IdunAppleByTimeModifierValue { get { return _idunAppleByTimeModifierValue; } set { _idunAppleByTimeModifierValue = value; } }

		private float _objectRandomGenerationModifierValue;
		private float _orbRandomGenerationModifierValue;

		public Queue<FighterEffectOverTimePowerUpInfo> LifePlayerZoneModifierValues { get { return _lifePlayerZoneModifierValues; } set { _lifePlayerZoneModifierValues = value; } }

		public Queue<FighterEffectOverTimePowerUpInfo> LifeEnemyZoneModifierValues { get { return _lifeEnemyZoneModifierValues; } set { _lifeEnemyZoneModifierValues = value; } }

		/// <summary>
		/// Meta-progression values that outside code can only read; inside the class they change
		/// only through the RunMetaSkill helpers, and ResetPassiveModifiers zeroes them.
		/// </summary>
		private float _xpMatchCardModifierValue;
		private float _xpMatchClassModifierValue;
		private float _xpMatchHeroModifierValue;
		private float _xpLevelModifierValue;
		private float _xpPerVideoModifierValue;
		private float _resC2PassiveModifierValue;
		private float _resMinigameRewardModifierValue;
		private float _resOfflineTimeModifierValue;
		private float _resPrestigeModifierValue;
		private float _resRewardHCModifierValue;
		private float _resVideoCurrencyModifierValue;

		public float XpMatchCardModifierValue { get { return _xpMatchCardModifierValue; } }
		public float XpMatchClassModifierValue { get { return _xpMatchClassModifierValue; } }
		public float XpMatchHeroModifierValue { get { return _xpMatchHeroModifierValue; } }
		public float XpLevelModifierValue { get { return _xpLevelModifierValue; } }
		public float XpPerVideoModifierValue { get { return _xpPerVideoModifierValue; } }
		public float ResC2PassiveModifierValue { get { return _resC2PassiveModifierValue; } }
		public float ResMinigameRewardModifierValue { get { return _resMinigameRewardModifierValue; } }
		public float ResOfflineTimeModifierValue { get { return _resOfflineTimeModifierValue; } }
		public float ResPrestigeModifierValue { get { return _resPrestigeModifierValue; } }
		public float ResRewardHCModifierValue { get { return _resRewardHCModifierValue; } }
		public float ResVideoCurrencyModifierValue { get { return _resVideoCurrencyModifierValue; } }

		/// <summary>
		/// Combat-themed meta values that are nonetheless reset with the passive group, not by
		/// ResetCombatModifiers.
		/// </summary>
		private float _combatHeroAttackRadiusModifierValue;
		private float _combatAllyHeroDamageByEnemyUnitsModifierValue;
		private float _combatAllyUnitsDamageToEnemyHeroModifierValue;
		private float _combatQTEDamageModifierValue;

		public float CombatHeroAttackRadiusModifierValue { get { return _combatHeroAttackRadiusModifierValue; } }
		public float CombatAllyHeroDamageByEnemyUnitsModifierValue { get { return _combatAllyHeroDamageByEnemyUnitsModifierValue; } }
		public float CombatAllyUnitsDamageToEnemyHeroModifierValue { get { return _combatAllyUnitsDamageToEnemyHeroModifierValue; } }
		public float CombatQTEDamageModifierValue { get { return _combatQTEDamageModifierValue; } }
		
		/// <summary>
		/// Resets combat before passive; ComputeGlobalModifiers runs them in the opposite order,
		/// which gives the same result because the two methods touch disjoint fields.
		/// </summary>
		public void Init () {
			ResetCombatModifiers();
			ResetPassiveModifiers();
		}

		// SKILLS MANAGEMENT
		public HeroSkill GetIndexSkillByName(string name)
		{
			var indexSkill = HeroSkill.IMPROVE_CURRENCY_1_PASSIVE;
			try
			{
				indexSkill = (HeroSkill)System.Enum.Parse(typeof(HeroSkill), name); 
			}
			catch(System.ArgumentException)
			{
				Debug.LogError("Habilidad no encontrada");
			}
			return indexSkill;
		}



		// RESET MODIFIERS

		public void ResetCombatModifiers ()
		{
			_speedPlayerUnitsModifierValues = new float[3];
			_lifePlayerUnitsModifierValues = new float[3];
			_damagePlayerUnitsModifierValues = new float[3];

			_speedPlayerHeroesModifierValue = 0;
			_lifePlayerHeroesModifierValue = 0;
			_damagePlayerHeroesModifierValue = 0;

			_spawnTroopsRatioPlayerModifierValue = 0;
			_healingTroopsPlayerModifierValue = 0;
			_healingTroopsPlayerHeroesModifierValue = 0;
			_lifePlayerZoneModifierValues.Clear();

			_speedEnemyUnitsModifierValues = new float[3];
			_lifeEnemyUnitsModifierValues = new float[3];
			_damageEnemyUnitsModifierValues = new float[3];

			_speedEnemyHeroesModifierValue = 0;
			_lifeEnemyHeroesModifierValue = 0;
			_damageEnemyHeroesModifierValue = 0;

			_spawnTroopsRatioEnemyModifierValue = 0;
			_healingTroopsEnemyModifierValue = 0;
			_healingTroopsEnemyHeroesModifierValue = 0;
			_lifeEnemyZoneModifierValues.Clear();
		}

		public void ResetPassiveModifiers ()
		{
			_offlineProductionModifierValue = 0f;
			_activeProductionModifierValue = 0f;
			// Passive production restarts at 1 rather than 0, so two +0.25 skills leave it at 1.5;
			// every other value here restarts at 0.
			_passiveProductionModifierValue = 1.0f;
			_rewardProductionModifierValue = 0f;

			_speedTimeRecoveryLifeHeroesModifierValue = 0f;
			_speedTimeReviveHeroesModifierValue = 0f;

			_comboProductionModifierValue = 0f;
			_comboTimeModifierValue = 0f;

			_pricesModifierValue = 0f;
			_idunAppleByTimeModifierValue = 0f;

			_xpMatchCardModifierValue = 0f;
			_xpMatchClassModifierValue = 0f;
			_xpMatchHeroModifierValue = 0f;
			_xpLevelModifierValue = 0f;
			_xpPerVideoModifierValue = 0f;
			_resC2PassiveModifierValue = 0f;
			_resMinigameRewardModifierValue = 0f;
			_resOfflineTimeModifierValue = 0f;
			_resPrestigeModifierValue = 0f;
			_resRewardHCModifierValue = 0f;
			_resVideoCurrencyModifierValue = 0f;

			// These combat meta values are cleared here, so a ResetCombatModifiers call alone
			// leaves them intact.
			_combatHeroAttackRadiusModifierValue = 0f;
			_combatAllyHeroDamageByEnemyUnitsModifierValue = 0f;
			_combatAllyUnitsDamageToEnemyHeroModifierValue = 0f;
			_combatQTEDamageModifierValue = 0f;
		}


		// RUN EVENTS
		public void RunPowerup(PowerupManager.PowerupList powerup, PowerUpInfo pinfo, bool isPlayer = false) {
			switch(powerup) {
			case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
				ModifyLifeZoneAllSelf(pinfo as FighterEffectOverTimePowerUpInfo, isPlayer);
				break;
			case PowerupManager.PowerupList.METEOR_POWERUP:
				// The coroutine captures pinfo and isPlayer now and calls
				// ModifyLifeZoneInstantAllContrary after MeteorCastTime seconds; a reset during
				// that wait does not cancel it.
				StartCoroutine(StartPowerUpCastTime(pinfo as FighterEffectPowerUpInfo, isPlayer, 
					EconomyManager.GlobalParameters.MeteorCastTime, ModifyLifeZoneInstantAllContrary));
				break;
			case PowerupManager.PowerupList.POND_POISON_POWERUP:
				ModifyLifeZoneAllContrary(pinfo as FighterEffectOverTimePowerUpInfo, isPlayer);
				break;
			case PowerupManager.PowerupList.RESURRECTION_POWERUP:
				ModifyRecoverAllTroopsSelf(pinfo as ResurrectionPowerUpInfo, isPlayer);
				break;
			}
		}

		/// <summary>
		/// Looks up the modifier document for the index, scales its value for the skill level and,
		/// for the player only, affinity, then routes it by the document's Type. Unit-wide cases
		/// fill all three class slots, class cases fill one, and the ALL cases also apply the same
		/// value to heroes. isPlayer defaults to false, so a call without it applies SELF effects
		/// to the enemy.
		/// </summary>
		public void RunSkillHero(int indexBehaviourModifier, int skillLevel, bool isPlayer = false)
		{
			var behaviorModifier = EconomyManager.Instance.GetBehaviourModifiers(indexBehaviourModifier);
			float skillValue = GetSkillValueWithAffinity(indexBehaviourModifier, behaviorModifier, skillLevel, isPlayer);

			// behaviour combat
			switch(GetIndexSkillByName(behaviorModifier.Type))
			{
				case HeroSkill.SPEED_SELF_ALLUNITS:
					ModifySpeedSelf(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					break;
				case HeroSkill.SPEED_CONTRARY_ALLUNITS:
					ModifySpeedContrary(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					break;
				// Class slots: spearman 0, maiden 1, warrior 2; for example
				// BuildHeroSkillArrayValues(v, 1, 1) yields [0, v, 0], so only the maiden total
				// grows.
				case HeroSkill.HEALTH_SELF_SPEARMAN:
					ModifyLifeSelf(BuildHeroSkillArrayValues(skillValue, 0, 1), isPlayer);
					break;
				case HeroSkill.HEALTH_CONTRARY_SPEARMAN:
					ModifyLifeContrary(BuildHeroSkillArrayValues(skillValue, 0, 1), isPlayer);
					break;
				case HeroSkill.HEALTH_SELF_MAIDEN:
					ModifyLifeSelf(BuildHeroSkillArrayValues(skillValue, 1, 1), isPlayer);
					break;
				case HeroSkill.HEALTH_CONTRARY_MAIDEN:
					ModifyLifeContrary(BuildHeroSkillArrayValues(skillValue, 1, 1), isPlayer);
					break;
				case HeroSkill.HEALTH_SELF_WARRIOR:
					ModifyLifeSelf(BuildHeroSkillArrayValues(skillValue, 2, 1), isPlayer);
					break;
				case HeroSkill.HEALTH_CONTRARY_WARRIOR:
					ModifyLifeContrary(BuildHeroSkillArrayValues(skillValue, 2, 1), isPlayer);
					break;
				case HeroSkill.HEALTH_SELF_ALLUNITS:
					ModifyLifeSelf(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					break;
				case HeroSkill.HEALTH_CONTRARY_ALLUNITS:
					ModifyLifeContrary(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					break;
				case HeroSkill.DAMAGE_SELF_SPEARMAN:
					ModifyDamageSelf(BuildHeroSkillArrayValues(skillValue, 0, 1), isPlayer);
					break;
				case HeroSkill.DAMAGE_CONTRARY_SPEARMAN:
					ModifyDamageContrary(BuildHeroSkillArrayValues(skillValue, 0, 1), isPlayer);
					break;
				case HeroSkill.DAMAGE_SELF_MAIDEN:
					ModifyDamageSelf(BuildHeroSkillArrayValues(skillValue, 1, 1), isPlayer);
					break;
				case HeroSkill.DAMAGE_CONTRARY_MAIDEN:
					ModifyDamageContrary(BuildHeroSkillArrayValues(skillValue, 1, 1), isPlayer);
					break;
				case HeroSkill.DAMAGE_SELF_WARRIOR:
					ModifyDamageSelf(BuildHeroSkillArrayValues(skillValue, 2, 1), isPlayer);
					break;
				case HeroSkill.DAMAGE_CONTRARY_WARRIOR:
					ModifyDamageContrary(BuildHeroSkillArrayValues(skillValue, 2, 1), isPlayer);
					break;
				case HeroSkill.DAMAGE_SELF_ALLUNITS:
					ModifyDamageSelf(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					break;
				case HeroSkill.DAMAGE_CONTRARY_ALLUNITS:
					ModifyDamageContrary(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					break;
				case HeroSkill.SPEED_SELF_HEROES:
					ModifySpeedHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.SPEED_CONTRARY_HEROES:
					ModifySpeedHeroesContrary(skillValue, isPlayer);
					break;
				case HeroSkill.HEALTH_SELF_HEROES:
					ModifyLifeHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.HEALTH_CONTRARY_HEROES:
					ModifyLifeHeroesContrary(skillValue, isPlayer);
					break;
				case HeroSkill.DAMAGE_SELF_HEROES:
					ModifyDamageHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.DAMAGE_CONTRARY_HEROES:
					ModifyDamageHeroesContrary(skillValue, isPlayer);
					break;
				// ALL cases combine the unit-wide array with the hero scalar, so one skill raises
				// the unit event and, for life only, the hero life event as well.
				case HeroSkill.SPEED_SELF_ALL:
					ModifySpeedSelf(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					ModifySpeedHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.SPEED_CONTRARY_ALL:
					ModifySpeedContrary(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					ModifySpeedHeroesContrary(skillValue, isPlayer);
					break;
				case HeroSkill.HEALTH_SELF_ALL:
					ModifyLifeSelf(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					ModifyLifeHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.HEALTH_CONTRARY_ALL:
					ModifyLifeContrary(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					ModifyLifeHeroesContrary(skillValue, isPlayer);
					break;
				case HeroSkill.DAMAGE_SELF_ALL:
					ModifyDamageSelf(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					ModifyDamageHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.DAMAGE_CONTRARY_ALL:
					ModifyDamageContrary(BuildHeroSkillArrayValues(skillValue, 0, 3), isPlayer);
					ModifyDamageHeroesContrary(skillValue, isPlayer);
					break;
				case HeroSkill.SPAWN_SELF:
					ModifySpawnRatioSelf(skillValue, isPlayer);
					break;
				case HeroSkill.SPAWN_CONTRARY:
					ModifySpawnRatioContrary(skillValue, isPlayer);
					break;
				case HeroSkill.HEAL_SELF_ALLUNITS:
					ModifyHealingTroopsSelf(skillValue, isPlayer);
					break;
				case HeroSkill.HEAL_SELF_HEROES:
					ModifyHealingTroopsHeroesSelf(skillValue, isPlayer);
					break;
				case HeroSkill.HEAL_SELF_ALL:
					ModifyHealingTroopsSelf(skillValue, isPlayer);
					ModifyHealingTroopsHeroesSelf(skillValue, isPlayer);
					break;

				// Currency and timing skills go to player-only values; the Modify helpers ignore
				// them when isPlayer is false.
				case HeroSkill.IMPROVE_CURRENCY_1_PASSIVE:
					ModifyPassiveProductionValue(skillValue, isPlayer);
					break;
				case HeroSkill.IMPROVE_CURRENCY_1_ACTIVE:
					ModifyActiveProductionValue(skillValue, isPlayer);
					break;
				case HeroSkill.IMPROVE_CURRENCY_1_COMBO:
					ModifyComboProductionValue(skillValue, isPlayer);
					break;
				case HeroSkill.IMPROVE_REWARD:
					ModifyRewardProductionValue(skillValue, isPlayer);
					break;
				// Adds the same value to passive, active and offline production, but not to reward
				// or combo.
				case HeroSkill.IMPROVE_ALL_CURRENCIES:
					ModifyPassiveProductionValue(skillValue, isPlayer);
					ModifyActiveProductionValue(skillValue, isPlayer);
					ModifyOfflineProductionValue(skillValue, isPlayer);
					break;
				case HeroSkill.DISCOUNT_ALL_CURRENCIES:
					ModifyPricesValue(skillValue, isPlayer);
					break;
				case HeroSkill.RUSH_LIFE:
					ModifySpeedTimeRecoveryLifeHeroesValue(skillValue, isPlayer);
					break;
				case HeroSkill.RUSH_REVIVE:
					ModifySpeedTimeReviveHeroesValue(skillValue, isPlayer);
					break;
				case HeroSkill.GIFT_APPLE:
					ModifyIdunAppleByTime(skillValue, isPlayer);
					break;
				// Members without a case, such as the BLOCK, BOOST, GIVE, OFENSIVE and DEFENSIVE
				// ones, end here and change nothing.
				default:
					break;
			}
		}

		/// <summary>
		/// Returns the level's base value scaled by one plus the affinity boost, which only the
		/// player gets; a base of 0.2 with an affinity of 0.5 gives 0.2 + 0.2 * 0.5 = 0.3, while an
		/// enemy gets 0.2. skillLevel is used directly as the index into ValueFunctionals.
		/// </summary>
		private float GetSkillValueWithAffinity(int indexBehaviourModifier, DocBehaviourModifier behaviorModifier, int skillLevel, bool isPlayer)
		{
			var affinityBoost = isPlayer ? HeroesManager.Instance.AffinityModifier(indexBehaviourModifier) : 0f;
			return behaviorModifier.ValueFunctionals[skillLevel] + behaviorModifier.ValueFunctionals[skillLevel] * affinityBoost;
		}

		/// <summary>
		/// Builds a three-slot array with skillValue in valuesSetCount consecutive slots starting
		/// at startIndex, and zero elsewhere. Traces: (v, 0, 3) gives [v, v, v]; (v, 1, 1) gives
		/// [0, v, 0], because slot 2 needs a count above 1; (v, 2, 1) gives [0, 0, v]. No slot past
		/// index 2 is ever produced.
		/// </summary>
		private float[] BuildHeroSkillArrayValues(float skillValue, int startIndex, int valuesSetCount)
		{
			return new float[] {
				(startIndex == 0 && valuesSetCount > 0) ? skillValue : 0f,
				(startIndex <= 1 && valuesSetCount > (1-startIndex)) ? skillValue : 0f,
				(startIndex <= 2 && valuesSetCount > (2-startIndex)) ? skillValue : 0f
			};
		}

		/// <summary>
		/// Routes a meta skill by its exact, case-sensitive key; unknown keys are ignored. Keys
		/// that feed the shared production, combo, hero timing and hero speed values obey isPlayer,
		/// which defaults to true here. XP, resource and meta combat keys add to their fields on
		/// every call regardless of it.
		/// </summary>
		public void RunMetaSkill (string skillType, float value, bool isPlayer = true)
		{
			// Meta results
			switch(skillType)
			{
				case "META_XP_MATCH_CARD":
					ModifyXpMatchCardModifierValue(value);
					break;
				case "META_XP_MATCH_CLASS":
					ModifyXpMatchClassModifierValue(value);
					break;
				case "META_XP_MATCH_HERO":
					ModifyXpMatchHeroModifierValue(value);
					break;
				case "META_XP_MATCH_LEVEL":
					ModifyXpLevelModifierValue(value);
					break;
				case "META_XP_INCREASE_VIDEO":
					ModifyXpPerVideoModifierValue(value);
					break;
				case "META_RES_INCREASE_C1_PASSIVE":
					ModifyPassiveProductionValue(value, isPlayer);
					break;
				case "META_RES_INCREASE_C1_ACTIVE":
					ModifyActiveProductionValue(value, isPlayer);
					break;
				case "META_RES_INCREASE_REWARD":
					ModifyRewardProductionValue(value, isPlayer);
					break;
				case "META_RES_INCREASE_C2_PASSIVE":
					ModifyResC2PassiveModifierValue(value);
					break;
				case "META_RES_BUILDER_MINIGAME_REWARD":
					ModifyResMinigameRewardModifierValue(value);
					break;
				case "META_RES_TIME_OFFLINE":
					ModifyResOfflineTimeModifierValue(value);
					break;
				case "META_RES_BUILDER_COMBO_MULTIPLIER":
					ModifyComboProductionValue(value, isPlayer);
					break;
				case "META_RES_BUILDER_COMBO_TIME_MULTIPLIER":
					ModifyComboTimeValue(value, isPlayer);
					break;
				case "META_RES_PRESTIGE_MODIFIER":
					ModifyResPrestigeModifierValue(value);
					break;
				case "META_RES_INCREASE_HC_REWARD":
					ModifyResRewardHCModifierValue(value);
					break;
				case "META_RES_INCREASE_VIDEO_REWARD":
					ModifyResVideoCurrencyModifierValue(value);
					break;
				case "META_COMBAT_HERO_LIFE_TIME":
					ModifySpeedTimeRecoveryLifeHeroesValue(value, isPlayer);
					break;
				case "META_COMBAT_HERO_REVIVE_TIME":
					ModifySpeedTimeReviveHeroesValue(value, isPlayer);
					break;
				// Unlike the other hero keys, this uses the side-dispatching hero speed path, so
				// with isPlayer false it raises enemy hero speed instead of doing nothing.
				case "META_COMBAT_HERO_SPEED":
					ModifySpeedHeroesSelf(value, isPlayer);
					break;
				case "META_COMBAT_HERO_ATTACK_RADIUS":
					ModifyCombatHeroAttackRadiusModifierValue(value);
					break;
				case "META_COMBAT_ALLY_HERO_DAMAGE_BY_ENEMY_UNITS":
					ModifyCombatAllyHeroDamageByEnemyUnitsModifierValue(value);
					break;
				case "META_COMBAT_ALLY_UNITS_DAMAGE_TO_ENEMY_HERO":
					ModifyCombatAllyUnitsDamageToEnemyHeroModifierValue(value);
					break;
				case "META_COMBAT_QTE_DAMAGE":
					ModifyCombatQTEDamageModifierValue(value);
					break;
			}
		}

		/// <summary>
		/// Rebuilds all modifiers from scratch: both groups are reset, then the passive and combat
		/// subscribers are notified, in that order. Afterwards the totals hold only what handlers
		/// add back during these events; earlier additions and queued zone entries are gone.
		/// </summary>
		public void ComputeGlobalModifiers ()
		{
			ResetPassiveModifiers();
			ResetCombatModifiers();

			// With no subscribers attached, the call amounts to a plain reset of both groups.
			if (OnComputeGlobalPassiveModifiers != null)
				OnComputeGlobalPassiveModifiers(this, System.EventArgs.Empty);

			if (OnComputeGlobalCombatModifiers != null)
				OnComputeGlobalCombatModifiers(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Treats any member whose name lacks CONTRARY as self-affecting, including non-combat ones
		/// such as IMPROVE_REWARD or BLOCK_POWERUP_1.
		/// </summary>
		public bool IsSkillAffectingSelf(HeroSkill heroSkill) {
			return heroSkill.ToString().IndexOf("CONTRARY", System.StringComparison.InvariantCulture) < 0;
		}

		/// <summary>
		/// True when the name contains REWARD or BOUNTY, as IMPROVE_REWARD, IMPROVE_GEMS_BOUNTY and
		/// IMPROVE_CURRENCY_2_BOUNTY do.
		/// </summary>
		public bool IsSkillAffectingBattleReward(HeroSkill heroSkill) {
			return heroSkill.ToString().IndexOf("REWARD", System.StringComparison.InvariantCulture) >= 0 || heroSkill.ToString().IndexOf("BOUNTY", System.StringComparison.InvariantCulture) >= 0;
		}

		//MODIFY HEROES SKILLS VALUES

		//COMBAT
		private void ModifySpeedSelf(float[] vals, bool isPlayer) {
			if (isPlayer)
				ModifySpeedPlayerUnitsValues(vals);
			else 
				ModifySpeedEnemyUnitsValues(vals);
		}

		private void ModifySpeedContrary(float[] vals, bool isPlayer) {
			ModifySpeedSelf(vals, !isPlayer);
		}

		private void ModifyLifeSelf(float[] vals, bool isPlayer) {
			if (isPlayer)
				ModifyLifePlayerUnitsValues(vals);
			else
				ModifyLifeEnemyUnitsValues(vals);
		}

		private void ModifyLifeContrary(float[] vals, bool isPlayer) {
			ModifyLifeSelf(vals, !isPlayer);
		}

		private void ModifyDamageSelf(float[] vals, bool isPlayer) {
			if (isPlayer)
				ModifyDamagePlayerUnitsValues(vals);
			else
				ModifyDamageEnemyUnitsValues(vals);
		}

		private void ModifyDamageContrary(float[] vals, bool isPlayer) {
			ModifyDamageSelf(vals, !isPlayer);
		}

		// HEROES

		private void ModifySpeedHeroesSelf(float val, bool isPlayer) {
			if (isPlayer)
				ModifySpeedPlayerHeroesValues(val);
			else
				ModifySpeedEnemyHeroesValues(val);
		}

		private void ModifySpeedHeroesContrary(float val, bool isPlayer) {
			ModifySpeedHeroesSelf(val, !isPlayer);
		}

		private void ModifyLifeHeroesSelf(float val, bool isPlayer) {
			if (isPlayer)
				ModifyLifePlayerHeroesValues(val);
			else
				ModifyLifeEnemyHeroesValues(val);
		}

		private void ModifyLifeHeroesContrary(float val, bool isPlayer) {
			ModifyLifeHeroesSelf(val, !isPlayer);
		}

		private void ModifyDamageHeroesSelf(float val, bool isPlayer) {
			if (isPlayer)
				ModifyDamagePlayerHeroesValues(val);
			else
				ModifyDamageEnemyHeroesValues(val);
		}

		private void ModifyDamageHeroesContrary(float val, bool isPlayer) {
			ModifyDamageHeroesSelf(val, !isPlayer);
		}

		// COMMON

		private void ModifySpawnRatioSelf(float val, bool isPlayer) {
			if (isPlayer)
				ModifySpawnTroopsRatioPlayerValue(val);
			else
				ModifySpawnTroopsRatioEnemyValue(val);
		}

		private void ModifySpawnRatioContrary(float val, bool isPlayer) {
			ModifySpawnRatioSelf(val, !isPlayer);
		}

		private void ModifyHealingTroopsSelf(float val, bool isPlayer) {
			if (isPlayer)
				ModifyHealingTroopsPlayerValue(val);
			else
				ModifyHealingTroopsEnemyValue(val);
		}

		private void ModifyHealingTroopsContrary(float val, bool isPlayer) {
			ModifyHealingTroopsSelf(val, !isPlayer);
		}

		private void ModifyHealingTroopsHeroesSelf(float val, bool isPlayer) {
			if (isPlayer)
				ModifyHealingTroopsPlayerHeroesValue(val);
			else
				ModifyHealingTroopsEnemyHeroesValue(val);
		}

		private void ModifyHealingTroopsHeroesContrary(float val, bool isPlayer) {
			ModifyHealingTroopsHeroesSelf(val, !isPlayer);
		}



		/// <summary>
		/// Resurrection for the caster's side; RunPowerup reaches it with the caster flag
		/// unchanged.
		/// </summary>
		private void ModifyRecoverAllTroopsSelf(ResurrectionPowerUpInfo powerUpInfo, bool isPlayer) {

			if (isPlayer)
				ModifyRecoverAllPlayerTroops(powerUpInfo);
			else
				ModifyRecoverAllEnemyTroops(powerUpInfo);
		}

		private void ModifyRecoverAllPlayerTroopsContrary(ResurrectionPowerUpInfo powerUpInfo, bool isPlayer) {
			ModifyRecoverAllTroopsSelf(powerUpInfo, !isPlayer);
		}

		/// <summary>
		/// Over-time zones are only queued, with no event raised, unlike the instant variant below.
		/// </summary>
		private void ModifyLifeZoneAllSelf(FighterEffectOverTimePowerUpInfo powerUpInfo, bool isPlayer) {
			if (isPlayer)
				ModifyLifeZoneAllPlayer(powerUpInfo);
			else 
				ModifyLifeZoneAllEnemy(powerUpInfo);
		}

		private void ModifyLifeZoneAllContrary(FighterEffectOverTimePowerUpInfo powerUpInfo, bool isPlayer) {
			ModifyLifeZoneAllSelf(powerUpInfo, !isPlayer);
		}

		/// <summary>
		/// Raises the chosen side's instant zone event at once; RunPowerup reaches it only through
		/// the delayed Contrary call.
		/// </summary>
		private void ModifyLifeZoneInstantAllSelf(FighterEffectPowerUpInfo powerUpInfo, bool isPlayer) {
			if (isPlayer)
				ModifyLifeZoneInstantAllPlayer(powerUpInfo);
			else
				ModifyLifeZoneInstantAllEnemy(powerUpInfo);
		}

		private void ModifyLifeZoneInstantAllContrary(FighterEffectPowerUpInfo powerUpInfo, bool isPlayer) {
			ModifyLifeZoneInstantAllSelf(powerUpInfo, !isPlayer);
		}

		// SET MODIFIERS
		// COMBAT
		private void ModifySpeedPlayerUnitsValues (float[] vals)
		{
			for(int i = 0; i < vals.Length; ++i)
				SpeedPlayerUnitsModifierValues[i] += vals[i];

			BehaviourModifierEventArgs <float[]> e = new BehaviourModifierEventArgs<float[]>(
				vals, SpeedPlayerUnitsModifierValues);
			
			NotifySpeedPlayerModifier (e);
		}

		/// <summary>
		/// Same add-then-notify order and preconditions as the speed method.
		/// </summary>
		private void ModifyLifePlayerUnitsValues (float[] vals)
		{
			for(int i = 0; i < vals.Length; ++i)
				LifePlayerUnitsModifierValues[i] += vals[i];

			BehaviourModifierEventArgs <float[]> e = new BehaviourModifierEventArgs<float[]>(
				vals, LifePlayerUnitsModifierValues);
			
			NotifyLifePlayerModifier (e);
		}

		private void ModifyDamagePlayerUnitsValues(float[] vals)
		{
			for(int i = 0; i < vals.Length; ++i)
				DamagePlayerUnitsModifierValues[i] += vals[i];
			
			BehaviourModifierEventArgs <float[]> e = new BehaviourModifierEventArgs<float[]>(
				vals, DamagePlayerUnitsModifierValues);
			
			NotifyDamagePlayerModifier(e);
		}

		/// <summary>
		/// Hero speed has no event: only the total changes.
		/// </summary>
		private void ModifySpeedPlayerHeroesValues(float val)
		{
			SpeedPlayerHeroesModifierValue += val;
		}

		/// <summary>
		/// Adds first, then notifies with the change and the new total; two +0.1 calls from zero
		/// send totals of 0.1 and then 0.2.
		/// </summary>
		private void ModifyLifePlayerHeroesValues(float val)
		{
			LifePlayerHeroesModifierValue += val;

			BehaviourModifierEventArgs <float> e = new BehaviourModifierEventArgs<float>(
				val, LifePlayerHeroesModifierValue);
			
			NotifyLifePlayerHeroesModifier(e);
		}

		/// <summary>
		/// No event, as with hero speed.
		/// </summary>
		private void ModifyDamagePlayerHeroesValues(float val)
		{
			DamagePlayerHeroesModifierValue += val;
		}

		/// <summary>
		/// Spawn and healing values are plain accumulators with no event; readers have to poll the
		/// properties.
		/// </summary>
		private void ModifySpawnTroopsRatioPlayerValue(float val)
		{
			SpawnTroopsRatioPlayerModifierValue += val;
		}

		private void ModifyHealingTroopsPlayerValue(float val)
		{
			HealingTroopsPlayerModifierValue += val;
		}

		private void ModifyHealingTroopsPlayerHeroesValue(float val)
		{
			HealingTroopsPlayerHeroesModifierValue += val;
		}

		private void ModifyRecoverAllPlayerTroops(ResurrectionPowerUpInfo powerUpInfo)
		{
			BehaviourModifierEventArgs <ResurrectionPowerUpInfo> e = new BehaviourModifierEventArgs<ResurrectionPowerUpInfo>(
				powerUpInfo, powerUpInfo);

			NotifyRecoverAllPlayerTroopsModifier(e);
		}

		/// <summary>
		/// Enqueue keeps arrival order and accepts duplicates and null entries alike.
		/// </summary>
		private void ModifyLifeZoneAllPlayer(FighterEffectOverTimePowerUpInfo powerUpInfo)
		{
			LifePlayerZoneModifierValues.Enqueue(powerUpInfo);
		}

		private void ModifyLifeZoneInstantAllPlayer(FighterEffectPowerUpInfo powerUpInfo)
		{
			BehaviourModifierEventArgs <FighterEffectPowerUpInfo> e = new BehaviourModifierEventArgs<FighterEffectPowerUpInfo>(
				powerUpInfo, powerUpInfo);
			
			NotifyLifeZoneInstantAllPlayer(e);
		}

		/// <summary>
		/// Enemy mirror of the player methods above, with the same preconditions and
		/// add-then-notify order.
		/// </summary>
		private void ModifySpeedEnemyUnitsValues (float[] vals)
		{
			for(int i = 0; i < vals.Length; ++i)
				SpeedEnemyUnitsModifierValues[i] += vals[i];

			BehaviourModifierEventArgs <float[]> e = new BehaviourModifierEventArgs<float[]>(
				vals, SpeedEnemyUnitsModifierValues);
			
			NotifySpeedEnemyModifier (e);
		}

		private void ModifyLifeEnemyUnitsValues (float[] vals)
		{
			for(int i = 0; i < vals.Length; ++i)
				LifeEnemyUnitsModifierValues[i] += vals[i];

			BehaviourModifierEventArgs <float[]> e = new BehaviourModifierEventArgs<float[]>(
				vals, LifeEnemyUnitsModifierValues);
			
			NotifyLifeEnemyModifier (e);
		}

		private void ModifyDamageEnemyUnitsValues (float[] vals)
		{
			for(int i = 0; i < vals.Length; ++i)
				DamageEnemyUnitsModifierValues[i] += vals[i];
			
			BehaviourModifierEventArgs <float[]> e = new BehaviourModifierEventArgs<float[]>(
				vals, DamageEnemyUnitsModifierValues);
			
			NotifyDamageEnemyModifier (e);
		}

		private void ModifySpeedEnemyHeroesValues(float val)
		{
			SpeedEnemyHeroesModifierValue += val;
		}

		/// <summary>
		/// Enemy hero life is the only enemy hero scalar that raises an event.
		/// </summary>
		private void ModifyLifeEnemyHeroesValues(float val)
		{
			LifeEnemyHeroesModifierValue += val;

			BehaviourModifierEventArgs <float> e = new BehaviourModifierEventArgs<float>(
				val, LifeEnemyHeroesModifierValue);
			
			NotifyLifeEnemyHeroesModifier(e);
		}

		private void ModifyDamageEnemyHeroesValues(float val)
		{
			DamageEnemyHeroesModifierValue += val;
		}

		private void ModifySpawnTroopsRatioEnemyValue(float val)
		{
			SpawnTroopsRatioEnemyModifierValue += val;
		}

		private void ModifyHealingTroopsEnemyValue(float val)
		{
			HealingTroopsEnemyModifierValue += val;
		}

		private void ModifyHealingTroopsEnemyHeroesValue(float val)
		{
			HealingTroopsEnemyHeroesModifierValue += val;
		}

		private void ModifyRecoverAllEnemyTroops(ResurrectionPowerUpInfo powerUpInfo)
		{
			BehaviourModifierEventArgs <ResurrectionPowerUpInfo> e = new BehaviourModifierEventArgs<ResurrectionPowerUpInfo>(
				powerUpInfo, powerUpInfo);
			
			NotifyRecoverAllEnemyTroopsModifier(e);
		}

		private void ModifyLifeZoneAllEnemy(FighterEffectOverTimePowerUpInfo powerUpInfo)
		{
			LifeEnemyZoneModifierValues.Enqueue(powerUpInfo);
		}

		private void ModifyLifeZoneInstantAllEnemy(FighterEffectPowerUpInfo powerUpInfo)
		{
			BehaviourModifierEventArgs <FighterEffectPowerUpInfo> e = new BehaviourModifierEventArgs<FighterEffectPowerUpInfo>(
				powerUpInfo, powerUpInfo);
			
			NotifyLifeZoneInstantAllEnemy(e);
		}

		//PASSIVE
		private void ModifyOfflineProductionValue(float val, bool isPlayer)
		{
			if (isPlayer)
				OfflineProductionModifierValue += val;
		}

		private void ModifyActiveProductionValue(float val, bool isPlayer)
		{
			if (isPlayer)
				ActiveProductionModifierValue += val;
		}

		/// <summary>
		/// Adds onto the base of 1 set by ResetPassiveModifiers, not onto zero like its neighbours.
		/// </summary>
		private void ModifyPassiveProductionValue(float val, bool isPlayer)
		{
			if (isPlayer)
				PassiveProductionModifierValue += val;
		}

		private void ModifyRewardProductionValue(float val, bool isPlayer)
		{
			if (isPlayer)
				RewardProductionModifierValue += val;
		}

		private void ModifyComboProductionValue(float val, bool isPlayer)
		{
			if (isPlayer)
				ComboProductionModifierValue += val;
		}

		private void ModifyComboTimeValue(float val, bool isPlayer)
		{
			if (isPlayer)
				ComboTimeModifierValue += val;
		}

		private void ModifySpeedTimeRecoveryLifeHeroesValue(float val, bool isPlayer)
		{
			if (isPlayer)
				SpeedTimeRecoveryLifeHeroesModifierValue += val;
		}

		private void ModifySpeedTimeReviveHeroesValue(float val, bool isPlayer)
		{
			if (isPlayer)
				SpeedTimeReviveHeroesModifierValue += val;
		}

		private void ModifyPricesValue(float val, bool isPlayer)
		{
			if (isPlayer)
				PricesModifierValue += val;
		}

		private void ModifyIdunAppleByTime(float val, bool isPlayer)
		{
			if (isPlayer)
				IdunAppleByTimeModifierValue += val;
		}

		/// <summary>
		/// Meta-only accumulators with no side check and no event, reached only from RunMetaSkill.
		/// </summary>
		private void ModifyXpMatchCardModifierValue(float val) {
			_xpMatchCardModifierValue += val;
		}

		private void ModifyXpMatchClassModifierValue(float val) {
			_xpMatchClassModifierValue += val;
		}

		private void ModifyXpMatchHeroModifierValue(float val) {
			_xpMatchHeroModifierValue += val;
		}

		private void ModifyXpLevelModifierValue(float val) {
			_xpLevelModifierValue += val;
		}

		private void ModifyXpPerVideoModifierValue(float val) {
			_xpPerVideoModifierValue += val;
		}

		private void ModifyResC2PassiveModifierValue(float val) {
			_resC2PassiveModifierValue += val;
		}

		private void ModifyResMinigameRewardModifierValue(float val) {
			_resMinigameRewardModifierValue += val;
		}

		private void ModifyResOfflineTimeModifierValue(float val) {
			_resOfflineTimeModifierValue += val;
		}

		private void ModifyResPrestigeModifierValue(float val) {
			_resPrestigeModifierValue += val;
		}

		private void ModifyResRewardHCModifierValue(float val) {
			_resRewardHCModifierValue += val;
		}

		private void ModifyResVideoCurrencyModifierValue(float val) {
			_resVideoCurrencyModifierValue += val;
		}

		private void ModifyCombatHeroAttackRadiusModifierValue(float val) {
			_combatHeroAttackRadiusModifierValue += val;
		}

		private void ModifyCombatAllyHeroDamageByEnemyUnitsModifierValue(float val) {
			_combatAllyHeroDamageByEnemyUnitsModifierValue += val;
		}

		private void ModifyCombatAllyUnitsDamageToEnemyHeroModifierValue(float val) {
			_combatAllyUnitsDamageToEnemyHeroModifierValue += val;
		}

		private void ModifyCombatQTEDamageModifierValue(float val) {
			_combatQTEDamageModifierValue += val;
		}

		/// <summary>
		/// Waits castTime seconds with WaitForSeconds, which follows Unity's scaled time, then runs
		/// the callback with the arguments captured at start. If this behaviour's object is
		/// disabled or destroyed first, the coroutine stops and the effect never fires.
		/// </summary>
		private IEnumerator StartPowerUpCastTime(FighterEffectPowerUpInfo powerUpInfo, bool isPlayer, float castTime, 
			System.Action<FighterEffectPowerUpInfo, bool> modifyCallback)
		{
			yield return new WaitForSeconds(castTime);

			modifyCallback(powerUpInfo, isPlayer);
		}


		// NOTIFY EVENTS
		//COMBAT
		private void NotifySpeedPlayerModifier (BehaviourModifierEventArgs<float[]> e)
		{
			if (OnSpeedPlayerModifier != null)
				OnSpeedPlayerModifier(this, e);
		}

		private void NotifyLifePlayerModifier (BehaviourModifierEventArgs<float[]> e)
		{
			if (OnLifePlayerModifier != null)
				OnLifePlayerModifier(this, e);
		}

		private void NotifyDamagePlayerModifier (BehaviourModifierEventArgs<float[]> e)
		{
			if (OnDamagePlayerModifier != null)
				OnDamagePlayerModifier(this, e);
		}

		private void NotifySpeedEnemyModifier (BehaviourModifierEventArgs<float[]> e)
		{
			if (OnSpeedEnemyModifier != null)
				OnSpeedEnemyModifier(this, e);
		}

		private void NotifyLifeEnemyModifier (BehaviourModifierEventArgs<float[]> e)
		{
			if (OnLifeEnemyModifier != null)
				OnLifeEnemyModifier(this, e);
		}

		private void NotifyDamageEnemyModifier (BehaviourModifierEventArgs<float[]> e)
		{
			if (OnDamageEnemyModifier != null)
				OnDamageEnemyModifier(this, e);
		}

		private void NotifyLifePlayerHeroesModifier (BehaviourModifierEventArgs<float> e)
		{
			if (OnLifePlayerHeroesModifier != null)
				OnLifePlayerHeroesModifier(this, e);
		}

		private void NotifyLifeEnemyHeroesModifier (BehaviourModifierEventArgs<float> e)
		{
			if (OnLifeEnemyHeroesModifier != null)
				OnLifeEnemyHeroesModifier(this, e);
		}

		/// <summary>
		/// Resurrection and instant zone notifiers follow the same null-check pattern as the combat
		/// ones.
		/// </summary>
		private void NotifyRecoverAllPlayerTroopsModifier (BehaviourModifierEventArgs<ResurrectionPowerUpInfo> e)
		{
			if (OnRecoverAllPlayerTroopsModifier != null)
				OnRecoverAllPlayerTroopsModifier(this, e);
		}

		private void NotifyRecoverAllEnemyTroopsModifier (BehaviourModifierEventArgs<ResurrectionPowerUpInfo> e)
		{
			if (OnRecoverAllEnemyTroopsModifier != null)
				OnRecoverAllEnemyTroopsModifier(this, e);		
		}

		private void NotifyLifeZoneInstantAllPlayer (BehaviourModifierEventArgs<FighterEffectPowerUpInfo> e)
		{
			if (OnLifeZoneInstantAllPlayer != null)
				OnLifeZoneInstantAllPlayer(this, e);		
		}

		private void NotifyLifeZoneInstantAllEnemy (BehaviourModifierEventArgs<FighterEffectPowerUpInfo> e)
		{
			if (OnLifeZoneInstantAllEnemy != null)
				OnLifeZoneInstantAllEnemy(this, e);		
		}
	}
}
