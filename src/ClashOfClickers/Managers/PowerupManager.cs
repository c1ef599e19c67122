/*
 * Keeps, for each of three deck slots on the player and enemy sides, the power-up values a hero's
 * slot holds and that power-up's combat state, and drives using it in battle. Init builds one
 * dictionary of four power-up entries per slot and side; RecalculatePowerupValues marks at most
 * one entry as Initialized and fills it from level data scaled by affinity skills;
 * ComputeCombatPowerups then creates a CombatPowerup for each slot whose values are Initialized.
 * TryUsePowerup places and runs a power-up and starts its active or cooldown phase, and Update
 * advances those timers each frame once Init has run. Power-ups still active are re-run whenever
 * BehaviourModifiersManager raises OnComputeGlobalCombatModifiers.
 */
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Event;
using ClashOfClickers.PowerUps;
using JetBrains.Annotations;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using UnityEngine;
using static ClashOfClickers.UI.BattleScreenController;

namespace ClashOfClickers.Managers
{
    public class PowerupManager : Singleton<PowerupManager>
    {

        #region Events

        /// <summary>
        /// Raised from Update on every frame after Init, always with null as the event arguments
        /// rather than EventArgs.Empty.
        /// </summary>
        public delegate void UpdatePowerupStatesEventHandler(PowerupManager sender, System.EventArgs e);

        public event UpdatePowerupStatesEventHandler OnUpdatePowerupStates;

        /// <summary>
        /// Raised from UsePowerup once the target position is known, before the power-up runs.
        /// </summary>
        public delegate void PowerupSpawnEventHandler(PowerupManager sender, PowerupManagerEventArgs e);

        public event PowerupSpawnEventHandler OnPowerupSpawn;

        /// <summary>
        /// Raised when a player power-up is aimed outside the battlefield; the use is dropped, so
        /// no active or cooldown phase starts.
        /// </summary>
        public delegate void PowerupCancelEventHandler(PowerupManager sender, int deckIndex);

        public event PowerupCancelEventHandler OnPowerupCancel;

        /// <summary>
        /// Raised only through NotifyResurrectionBuddyEnded; nothing in this class calls that
        /// method.
        /// </summary>
        public delegate void ResurrectionBuddyEndedEventHandler(PowerupManager sender, System.EventArgs e);

        public event ResurrectionBuddyEndedEventHandler OnResurrectionBuddyEnded;

        /// <summary>
        /// Raised for player uses only, and only when that slot has a CombatPowerup.
        /// </summary>
        public delegate void PowerupActivated(int deckIndex);

        public event PowerupActivated OnPowerupActivated;

        /// <summary>
        /// Raised by CheckCoolDownTimes on the frame a player slot's cooldown reaches its limit.
        /// </summary>
        public delegate void PowerupCooldownFinished(int deckIndex);

        public event PowerupCooldownFinished OnPowerupCooldownFinished;

        #endregion

        #region Properties

        /// <summary>
        /// Values 0 to 3 match the powerUpId accepted by RecalculatePowerupValues and the id passed
        /// to EconomyManager.GetPowerUpInfo for the same power-up.
        /// </summary>
        public enum PowerupList
        {
            /// <summary>
            /// Returned by the key lookups when a slot has no Initialized entry.
            /// </summary>
            NONE = -1,

            METEOR_POWERUP = 0,
            POND_POISON_POWERUP = 1,
            DIVINE_HEALING_POWERUP = 2,
            RESURRECTION_POWERUP = 3
        } ;

        // Indexes into a power-up's values at a level (DocHeroPowerup.GetValuesAtLevel).
        public enum MeteorPowerupValuesTypes
        {
            /// <summary>
            /// For the meteor, RecalculatePowerupValues reads index 2 into ValueOnHeroes and index
            /// 3 into ValueOnUnits.
            /// </summary>
            MEG_THROW_PERCENTAGE = 2,
            MEG_THROW_ERRATIC_PERCENTAGE = 3
        }

        public enum PondPoisonPowerupValuesTypes
        {
            /// <summary>
            /// For pond poison, index 3 is read into ValueOnHeroes and index 4 into ValueOnUnits.
            /// </summary>
            DAMAGE_PERCENTAGE = 3,
            DAMAGE_ERRATIC_PERCENTAGE = 4
        }

        public enum DivineHealingPowerupValuesTypes
        {
            /// <summary>
            /// For divine healing, index 3 is read into ValueOnHeroes.
            /// </summary>
            HP_PERECENTAGE = 3
        }

        public enum ResurrectionPowerupValuesTypes
        {
            DURATION = 2
        }

        /// <summary>
        /// Player combat state per deck slot; an entry stays null when that slot had no Initialized
        /// values at the last ComputeCombatPowerups.
        /// </summary>
        private CombatPowerup[] _combatPowerupsPlayer;

        public CombatPowerup[] CombatPowerupsPlayer
        {
            get { return _combatPowerupsPlayer; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Enemy counterpart of _combatPowerupsPlayer. Enemy entries never enter cooldown, because
        /// only player uses start one.
        /// </summary>
        private CombatPowerup[] _combatPowerupsEnemy;
        /// <summary>
        /// Set by Init; Update does nothing while it is false, since the arrays and dictionaries
        /// are still null then.
        /// </summary>
        private bool _managerLoaded = false;

        #region PowerupValues

        /// <summary>
        /// One dictionary per slot and side, chosen by GetPowerUpDictionary. Each holds all four
        /// power-up entries, and their Initialized flag marks which one the slot uses.
        /// </summary>
        private Dictionary<PowerupList, PowerUpInfo> _powerupValuesAllyDeck0;
        private Dictionary<PowerupList, PowerUpInfo> _powerupValuesAllyDeck1;
        private Dictionary<PowerupList, PowerUpInfo> _powerupValuesAllyDeck2;
        private Dictionary<PowerupList, PowerUpInfo> _powerupValuesEnemyDeck0;
        private Dictionary<PowerupList, PowerUpInfo> _powerupValuesEnemyDeck1;
        private Dictionary<PowerupList, PowerUpInfo> _powerupValuesEnemyDeck2;

        #endregion

        #endregion

        #region StartEnd

        /// <summary>
        /// Must run before any other call, since the lookups read these dictionaries. Calling it
        /// again replaces them, discarding every value set by RecalculatePowerupValues.
        /// </summary>
        public void Init()
        {
            InitPowerupValues(ref _powerupValuesAllyDeck0);
            InitPowerupValues(ref _powerupValuesAllyDeck1);
            InitPowerupValues(ref _powerupValuesAllyDeck2);
            InitPowerupValues(ref _powerupValuesEnemyDeck0);
            InitPowerupValues(ref _powerupValuesEnemyDeck1);
            InitPowerupValues(ref _powerupValuesEnemyDeck2);
            // Right after fresh dictionaries nothing is Initialized yet, so every slot gets null
            // here; ComputeCombatPowerups must run again after the values are recalculated.
            ComputeCombatPowerups();
            // Removing before adding keeps a repeated Init from subscribing the handler twice.
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalCombatModifiers -=
                OnComputeGlobalCombatModifiersHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalCombatModifiers +=
                OnComputeGlobalCombatModifiersHandler;
            _managerLoaded = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds new arrays, so every active flag, cooldown flag and timer from earlier uses is
        /// lost. Slots with no Initialized entry are left null.
        /// </summary>
        public void ComputeCombatPowerups()
        {
            _combatPowerupsPlayer = new CombatPowerup[Singleton<HeroesManager>.Instance.MaximumNumberHeroesOnDeck];
            _combatPowerupsEnemy = new CombatPowerup[Singleton<HeroesManager>.Instance.MaximumNumberHeroesOnDeck];
            for (int i = 0; i < Singleton<HeroesManager>.Instance.MaximumNumberHeroesOnDeck; i++)
            {
                SetCombatPowerupForAllyAt(i);
                SetCombatPowerupForEnemyAt(i);
            }
        }

        public void NotifyResurrectionBuddyEnded()
        {
            if (OnResurrectionBuddyEnded != null)
                OnResurrectionBuddyEnded(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Returns without effect when the slot has no Initialized power-up or CanUsePowerup
        /// refuses; for the player, position is a screen point.
        /// </summary>
        public void TryUsePowerup(int deckInd, bool isPlayer, [NotNull] Vector2 position)
        {
            PowerUpInfo pinfo = isPlayer ? GetAllyPowerupValues(deckInd) : GetEnemyPowerupValues(deckInd);
            if (pinfo == null || (!CanUsePowerup(deckInd, isPlayer)))
            {
                return;
            }

            UsePowerup(pinfo, isPlayer, deckInd, position);
        }

        /// <summary>
        /// Always false for the enemy side, because cooldowns are only tracked for the player.
        /// </summary>
        public bool IsPowerupCoolingDown(int deckInd, bool isPlayer)
        {
            return isPlayer && _combatPowerupsPlayer[deckInd] != null && _combatPowerupsPlayer[deckInd].IsCoolingDown;
        }

        /// <summary>
        /// Clears only the flag; CurrentCooldDownTime is reset to zero anyway whenever a new
        /// cooldown starts.
        /// </summary>
        public void ResetPowerupCooldown(int deckInd)
        {
            if (_combatPowerupsPlayer[deckInd] != null)
                _combatPowerupsPlayer[deckInd].IsCoolingDown = false;
        }

        /// <summary>
        /// Player slots only; enemy power-ups never cool down.
        /// </summary>
        public void ResetAllPowerupsCooldown()
        {
            for (int i = 0; i < Singleton<HeroesManager>.Instance.MaximumNumberHeroesOnDeck; i++)
            {
                ResetPowerupCooldown(i);
            }
        }

        /// <summary>
        /// Unlike the cooldown check, this reads the enemy array too, but only duration-based
        /// power-ups ever set IsActive.
        /// </summary>
        public bool IsPowerupActive(int deckInd, bool isPlayer)
        {
            CombatPowerup cpower = isPlayer ? _combatPowerupsPlayer[deckInd] : _combatPowerupsEnemy[deckInd];
            return cpower != null && cpower.IsActive;
        }

        [PublicAPI]
        public bool CanUsePowerup(int deckInd, bool isPlayer)
        {
            // Since && binds tighter than ||, this is !isPlayer || (all four checks): the enemy
            // may always use its power-up, while the player also needs no cooldown, no active
            // phase, and a hero in this slot that is in battle and alive.
            return (!isPlayer) || (!IsPowerupCoolingDown(deckInd, isPlayer)) && (!IsPowerupActive(deckInd, isPlayer)) &&
                   Singleton<HeroesManager>.Instance.DeckPlayerHeroes[deckInd].IsInBattle &&
                   Singleton<HeroesManager>.Instance.DeckPlayerHeroes[deckInd].IsAlive;
        }

        /// <summary>
        /// Returns the entry whether or not it is Initialized; since Init adds all four keys, null
        /// only comes back for a key such as NONE.
        /// </summary>
        public PowerUpInfo GetAllyPowerupValues(PowerupList powerupType, int deckInd)
        {
            Dictionary<PowerupList, PowerUpInfo> powerUpValues = GetPowerUpDictionary(deckInd, true);
            if (!powerUpValues.ContainsKey(powerupType))
                return null;
            return powerUpValues[powerupType];
        }

        public PowerUpInfo GetEnemyPowerupValues(PowerupList powerupType, int deckInd)
        {
            Dictionary<PowerupList, PowerUpInfo> powerUpValues = GetPowerUpDictionary(deckInd, false);
            if (!powerUpValues.ContainsKey(powerupType))
                return null;
            return powerUpValues[powerupType];
        }

        /// <summary>
        /// Returns the first Initialized entry. After RecalculatePowerupValues at most one entry
        /// per slot is Initialized, so the iteration order of the dictionary does not change the
        /// result.
        /// </summary>
        public PowerUpInfo GetAllyPowerupValues(int deckInd)
        {
            Dictionary<PowerupList, PowerUpInfo> powerUpValues = GetPowerUpDictionary(deckInd, true);
            foreach (KeyValuePair<PowerupList, PowerUpInfo> pair in powerUpValues)
            {
                if (pair.Value.Initialized) return pair.Value;
            }

            return null;
        }

        public PowerUpInfo GetEnemyPowerupValues(int deckInd)
        {
            Dictionary<PowerupList, PowerUpInfo> powerUpValues = GetPowerUpDictionary(deckInd, false);
            foreach (KeyValuePair<PowerupList, PowerUpInfo> pair in powerUpValues)
            {
                if (pair.Value.Initialized) return pair.Value;
            }

            return null;
        }

        /// <summary>
        /// Same scan as GetAllyPowerupValues but returns the key, so the two always agree on which
        /// power-up a slot holds.
        /// </summary>
        public PowerupList GetAllyPowerupKey(int deckInd)
        {
            Dictionary<PowerupList, PowerUpInfo> powerUpValues = GetPowerUpDictionary(deckInd, true);
            foreach (KeyValuePair<PowerupList, PowerUpInfo> pair in powerUpValues)
            {
                if (pair.Value.Initialized) return pair.Key;
            }

            return PowerupList.NONE;
        }

        public PowerupList GetEnemyPowerupKey(int deckInd)
        {
            Dictionary<PowerupList, PowerUpInfo> powerUpValues = GetPowerUpDictionary(deckInd, false);
            foreach (KeyValuePair<PowerupList, PowerUpInfo> pair in powerUpValues)
            {
                if (pair.Value.Initialized) return pair.Key;
            }

            return PowerupList.NONE;
        }

        /// <summary>
        /// powerUpId -1 clears the slot, 0 to 3 select one power-up, and any other id leaves every
        /// entry cleared. The chosen power-up's base values come from the level data, then each is
        /// grown by its own value times an affinity factor: for example a cooldown of 10 with a
        /// factor of -0.2 becomes 10 + 10 * -0.2 = 8.
        /// </summary>
        public void RecalculatePowerupValues(int deckInd, bool isAlly, int powerUpId, int powerUpLevel)
        {
            var powerUpValues = GetPowerUpDictionary(deckInd, isAlly);
            if (powerUpId == -1)
            {
                foreach (PowerUpInfo info in powerUpValues.Values)
                    info.Initialized = false;
            }
            else
            {
                // Clearing all four first keeps at most one entry Initialized, which the
                // first-match lookups depend on.
                powerUpValues[PowerupList.METEOR_POWERUP].Initialized = false;
                powerUpValues[PowerupList.POND_POISON_POWERUP].Initialized = false;
                powerUpValues[PowerupList.DIVINE_HEALING_POWERUP].Initialized = false;
                powerUpValues[PowerupList.RESURRECTION_POWERUP].Initialized = false;

                float[] values;
                if (powerUpId == 0)
                {
                    FighterEffectPowerUpInfo meteor =
                        powerUpValues[PowerupList.METEOR_POWERUP] as FighterEffectPowerUpInfo;
                    meteor.Initialized = true;
                    // Meteor level data is laid out as area, cooldown, value on heroes, value on
                    // units.
                    values = Singleton<EconomyManager>.Instance.GetPowerUpInfo(0).GetValuesAtLevel(powerUpLevel);
                    meteor.Area = values[0];
                    meteor.Cooldown = values[1];
                    meteor.ValueOnHeroes = values[2];
                    meteor.ValueOnUnits = values[3];

                    // The four meteor factors scale area, cooldown, hero value and unit value in
                    // that order.
                    List<float> skill = Singleton<HeroesManager>.Instance.AffinitySkill(PowerupList.METEOR_POWERUP.ToString());
                    meteor.Area += meteor.Area * skill[0];
                    meteor.Cooldown += meteor.Cooldown * skill[1];
                    meteor.ValueOnHeroes += meteor.ValueOnHeroes * skill[2];
                    meteor.ValueOnUnits += meteor.ValueOnUnits * skill[3];
                }
                else if (powerUpId == 1)
                {
                    FighterEffectOverTimePowerUpInfo pond =
                        powerUpValues[PowerupList.POND_POISON_POWERUP] as FighterEffectOverTimePowerUpInfo;
                    pond.Initialized = true;
                    // Pond level data adds a duration after the area, which shifts the later
                    // values one index along.
                    values = Singleton<EconomyManager>.Instance.GetPowerUpInfo(1).GetValuesAtLevel(powerUpLevel);
                    pond.Area = values[0];
                    pond.Duration = values[1];
                    pond.Cooldown = values[2];
                    pond.ValueOnHeroes = values[3];
                    pond.ValueOnUnits = values[4];

                    // Here the first factor scales duration; the area is left unscaled.
                    List<float> skill = Singleton<HeroesManager>.Instance.AffinitySkill(PowerupList.POND_POISON_POWERUP.ToString());
                    pond.Duration += pond.Duration * skill[0];
                    pond.Cooldown += pond.Cooldown * skill[1];
                    pond.ValueOnHeroes += pond.ValueOnHeroes * skill[2];
                    pond.ValueOnUnits += pond.ValueOnUnits * skill[3];
                }
                else if (powerUpId == 2)
                {
                    FighterEffectOverTimePowerUpInfo divine =
                        powerUpValues[PowerupList.DIVINE_HEALING_POWERUP] as FighterEffectOverTimePowerUpInfo;
                    divine.Initialized = true;
                    // Divine healing reads no unit value and sets it to zero, so it only affects
                    // heroes.
                    values = Singleton<EconomyManager>.Instance.GetPowerUpInfo(2).GetValuesAtLevel(powerUpLevel);
                    divine.Area = values[0];
                    divine.Duration = values[1];
                    divine.Cooldown = values[2];
                    divine.ValueOnHeroes = values[3];
                    divine.ValueOnUnits = 0;

                    // Only two factors are used here: cooldown, then hero value.
                    List<float> skill = Singleton<HeroesManager>.Instance.AffinitySkill(PowerupList.DIVINE_HEALING_POWERUP.ToString());
                    divine.Cooldown += divine.Cooldown * skill[0];
                    divine.ValueOnHeroes += divine.ValueOnHeroes * skill[1];
                }
                else if (powerUpId == 3)
                {
                    ResurrectionPowerUpInfo res =
                        powerUpValues[PowerupList.RESURRECTION_POWERUP] as ResurrectionPowerUpInfo;
                    res.Initialized = true;
                    // Resurrection data is read as area, cooldown, resurrected-unit rate and
                    // seconds between spawns.
                    values = Singleton<EconomyManager>.Instance.GetPowerUpInfo(3).GetValuesAtLevel(powerUpLevel);
                    res.Area = values[0];
                    res.Cooldown = values[1];
                    res.TotalUnitsResurrectedRate = values[2];
                    res.SecondsBetweenSpawns = values[3];

                    // The two factors scale cooldown and seconds between spawns; area and rate
                    // keep their level values.
                    List<float> skill = Singleton<HeroesManager>.Instance.AffinitySkill(PowerupList.RESURRECTION_POWERUP.ToString());
                    res.Cooldown += res.Cooldown * skill[0];
                    res.SecondsBetweenSpawns += res.SecondsBetweenSpawns * skill[1];
                }
            }
        }

        /// <summary>
        /// Cooldowns are advanced before active times, so a power-up whose active phase ends this
        /// frame starts its cooldown count on the next frame.
        /// </summary>
        public void Update()
        {
            if (!_managerLoaded) return;
            CheckCoolDownTimes();
            CheckInActiveTime();
            NotifyUpdatePowerupStates(this, null);
        }

        #endregion

        #region InternalMethods

        /// <summary>
        /// Advances player cooldowns by frame time. For example, with a cooldown of 8 seconds and
        /// frames of 0.016 seconds, the flag clears after about 500 frames and
        /// OnPowerupCooldownFinished fires once.
        /// </summary>
        private void CheckCoolDownTimes()
        {
            for (int i = 0; i < Singleton<HeroesManager>.Instance.MaximumNumberHeroesOnDeck; i++)
            {
                if (!IsPowerupCoolingDown(i, true))
                {
                    continue;
                }

                // The limit is read from the slot's current Initialized values, so a recalculation
                // during a cooldown changes when it ends.
                PowerUpInfo pifo = GetAllyPowerupValues(i);
                if (pifo != null)
                {
                    _combatPowerupsPlayer[i].CurrentCooldDownTime += Time.deltaTime;
                    if (_combatPowerupsPlayer[i].CurrentCooldDownTime >= pifo.Cooldown &&
                        _combatPowerupsPlayer[i] != null)
                    {
                        _combatPowerupsPlayer[i].IsCoolingDown = false;
                        if (OnPowerupCooldownFinished != null)
                            OnPowerupCooldownFinished(i);
                    }
                }
            }
        }

        /// <summary>
        /// Handles power-ups with a duration. The strict comparison keeps one with a Duration of 5
        /// active until more than 5 seconds have built up.
        /// </summary>
        private void CheckInActiveTime()
        {
            for (int i = 0; i < _combatPowerupsPlayer.Length; i++)
            {
                if (_combatPowerupsPlayer[i] != null &&
                    _combatPowerupsPlayer[i].HasDuration && _combatPowerupsPlayer[i].IsActive)
                {
                    // Looked up by the power-up type stored in the CombatPowerup, not by the
                    // Initialized flag.
                    FighterEffectOverTimePowerUpInfo pifo =
                        GetAllyPowerupValues(_combatPowerupsPlayer[i].PowerUp, i) as FighterEffectOverTimePowerUpInfo;
                    _combatPowerupsPlayer[i].CurrentActiveTime += Time.deltaTime;
                    if (_combatPowerupsPlayer[i].CurrentActiveTime > pifo.Duration)
                    {
                        // A player power-up with a duration starts its cooldown only when its
                        // active phase ends, not when it is used.
                        _combatPowerupsPlayer[i].CurrentCooldDownTime = 0;
                        _combatPowerupsPlayer[i].IsCoolingDown = true;
                        _combatPowerupsPlayer[i].IsActive = false;
                        // IsActive is cleared before the recompute, so
                        // OnComputeGlobalCombatModifiersHandler, which re-runs only active
                        // power-ups, leaves this slot out.
                        Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                    }

                }
            }

            for (int i = 0; i < _combatPowerupsEnemy.Length; i++)
            {
                if (_combatPowerupsEnemy[i] != null && _combatPowerupsEnemy[i].HasDuration &&
                    _combatPowerupsEnemy[i].IsActive)
                {
                    FighterEffectOverTimePowerUpInfo pifo =
                        GetEnemyPowerupValues(_combatPowerupsEnemy[i].PowerUp, i) as FighterEffectOverTimePowerUpInfo;
                    _combatPowerupsEnemy[i].CurrentActiveTime += Time.deltaTime;
                    if (_combatPowerupsEnemy[i].CurrentActiveTime > pifo.Duration)
                    {
                        // Enemy power-ups just stop here; no cooldown follows.
                        _combatPowerupsEnemy[i].IsActive = false;
                        Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                    }
                }
            }
        }

        /// <summary>
        /// Re-runs every active power-up of both sides with its stored values, including the last
        /// Position written by UsePowerup.
        /// </summary>
        private void OnComputeGlobalCombatModifiersHandler(BehaviourModifiersManager sender,
            System.EventArgs e)
        {
            for (int i = 0; i < _combatPowerupsPlayer.Length; i++)
            {
                if (_combatPowerupsPlayer[i] != null && _combatPowerupsPlayer[i].IsActive)
                {
                    PowerUpInfo pinfo = GetAllyPowerupValues(_combatPowerupsPlayer[i].PowerUp, i);
                    Singleton<BehaviourModifiersManager>.Instance.RunPowerup(_combatPowerupsPlayer[i].PowerUp, pinfo,
                        true);
                }
            }
            for (int i = 0; i < _combatPowerupsEnemy.Length; i++)
            {
                if (_combatPowerupsEnemy[i] != null && _combatPowerupsEnemy[i].IsActive)
                {
                    PowerUpInfo pinfo = GetEnemyPowerupValues(_combatPowerupsEnemy[i].PowerUp, i);
                    Singleton<BehaviourModifiersManager>.Instance.RunPowerup(_combatPowerupsEnemy[i].PowerUp, pinfo,
                        false);
                }
            }
        }

        /// <summary>
        /// Order matters: the position is resolved first, since the gizmo, the spawn event and
        /// RunPowerup all read it from pinfo.
        /// </summary>
        private void UsePowerup(PowerUpInfo pinfo, bool isPlayer, int deckInd, Vector2 position)
        {
            PowerupList plist = isPlayer ? GetAllyPowerupKey(deckInd) : GetEnemyPowerupKey(deckInd);

            if (isPlayer)
            {
                // A player position is a screen point: it is checked against the battlefield and
                // then turned into a world point through the main camera.
                if (ScreenController.IsScreenPointInsideBattleField(position))
                    pinfo.Position = Camera.main.ScreenToWorldPoint(position);
                else
                {
                    NotifyPowerupCancel(this, deckInd);
                    return;
                }
            }
            else
                pinfo.Position = position;
            // Kept only so OnDrawGizmos can draw the last use.
            gizmoPosition = pinfo.Position;
            gizmoRadius = pinfo.Area;
            Singleton<GameBattleManager>.Instance.NotifyOnPowerUpTapArea();
            PowerupManagerEventArgs pwArgs = new PowerupManagerEventArgs(plist, pinfo.Position, isPlayer, deckInd);
            NotifyPowerupSpawn(this, pwArgs);
            Singleton<BehaviourModifiersManager>.Instance.RunPowerup(plist, pinfo, isPlayer);

            if (isPlayer)
            {
                // Analytics look up the hero's data through the HeroId of the player deck hero in
                // this slot.
                HeroData heroData =
                    Singleton<UserManager>.Instance.GetAllyHeroDataById(Singleton<HeroesManager>.Instance.DeckPlayerHeroes[deckInd].HeroId);
                Singleton<AnalyticsManager>.Instance.SendEventSkillUsed(plist.ToString(), heroData);
            }

            if (isPlayer)
            {
                if (_combatPowerupsPlayer[deckInd] != null)
                {
                    // Power-ups with a duration start their active phase and wait for
                    // CheckInActiveTime before cooling down; instant ones start cooling down at
                    // once.
                    if (_combatPowerupsPlayer[deckInd].HasDuration)
                    {
                        _combatPowerupsPlayer[deckInd].IsActive = true;
                        _combatPowerupsPlayer[deckInd].CurrentActiveTime = 0;
                    }
                    else
                    {
                        _combatPowerupsPlayer[deckInd].CurrentCooldDownTime = 0;
                        _combatPowerupsPlayer[deckInd].IsCoolingDown = true;
                    }

                    if (OnPowerupActivated != null)
                        OnPowerupActivated(deckInd);
                }
            }
            else
            {
                if (_combatPowerupsEnemy[deckInd] != null)
                {
                    // An enemy instant power-up leaves no state behind, which is why the enemy can
                    // use it again right away.
                    if (_combatPowerupsEnemy[deckInd].HasDuration)
                    {
                        _combatPowerupsEnemy[deckInd].IsActive = true;
                        _combatPowerupsEnemy[deckInd].CurrentActiveTime = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The null-check keeps raising the event harmless when nobody has subscribed; the three
        /// Notify helpers below follow the same pattern.
        /// </summary>
        private void NotifyUpdatePowerupStates(PowerupManager p, System.EventArgs e)
        {
            if (OnUpdatePowerupStates != null)
                OnUpdatePowerupStates(p, e);
        }

        private void NotifyPowerupSpawn(PowerupManager p, PowerupManagerEventArgs e)
        {
            if (OnPowerupSpawn != null)
                OnPowerupSpawn(p, e);
        }

        private void NotifyPowerupCancel(PowerupManager p, int deckIndex)
        {
            if (OnPowerupCancel != null)
                OnPowerupCancel(p, deckIndex);
        }


        [PublicAPI]
        private Dictionary<PowerupList, PowerUpInfo> GetPowerUpDictionary(int deckInd, bool isAlly)
        {
            switch (deckInd)
            {
                case 0:
                    return isAlly ? _powerupValuesAllyDeck0 : _powerupValuesEnemyDeck0;

                case 1:
                    return isAlly ? _powerupValuesAllyDeck1 : _powerupValuesEnemyDeck1;

                case 2:
                    return isAlly ? _powerupValuesAllyDeck2 : _powerupValuesEnemyDeck2;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Passed by ref because it assigns a new dictionary to the caller's field.
        /// </summary>
        private void InitPowerupValues(ref Dictionary<PowerupList, PowerUpInfo> pwValues)
        {
            pwValues = new Dictionary<PowerupList, PowerUpInfo>();
            // The meteor gets the non-duration info type; pond poison and divine healing get the
            // over-time type.
            pwValues.Add(PowerupList.METEOR_POWERUP, new FighterEffectPowerUpInfo());
            pwValues.Add(PowerupList.POND_POISON_POWERUP, new FighterEffectOverTimePowerUpInfo());
            pwValues.Add(PowerupList.DIVINE_HEALING_POWERUP, new FighterEffectOverTimePowerUpInfo());
            pwValues.Add(PowerupList.RESURRECTION_POWERUP, new ResurrectionPowerUpInfo());
        }

        private void SetCombatPowerupForAllyAt(int deckIndex)
        {
            SetCombatPowerup(deckIndex, true);
        }

        private void SetCombatPowerupForEnemyAt(int deckIndex)
        {
            SetCombatPowerup(deckIndex, false);
        }

        /// <summary>
        /// Only slots with an Initialized entry get a CombatPowerup. It starts neither active nor
        /// cooling down, and has a duration only when its info is a
        /// FighterEffectOverTimePowerUpInfo, as the pond and divine entries are built.
        /// </summary>
        private void SetCombatPowerup(int deckIndex, bool isPlayer)
        {
            PowerUpInfo pinfo = isPlayer ? GetAllyPowerupValues(deckIndex) : GetEnemyPowerupValues(deckIndex);
            if (pinfo != null)
            {
                PowerupList powerUpId = isPlayer ? GetAllyPowerupKey(deckIndex) : GetEnemyPowerupKey(deckIndex);
                CombatPowerup[] cpower = isPlayer ? _combatPowerupsPlayer : _combatPowerupsEnemy;
                cpower[deckIndex] = new CombatPowerup(powerUpId, false, pinfo is FighterEffectOverTimePowerUpInfo);
            }
        }


        /// <summary>
        /// Vector3.zero serves as the "nothing used yet" marker, so a use exactly at the world
        /// origin is not drawn.
        /// </summary>
        private Vector3 gizmoPosition;
        private float gizmoRadius;

        /// <summary>
        /// Editor-only drawing of the last used power-up's position and area radius.
        /// </summary>
        void OnDrawGizmos()
        {
            if (gizmoPosition != Vector3.zero)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(gizmoPosition, gizmoRadius);
            }
        }

        #endregion
    }

}
