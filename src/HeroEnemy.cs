/*
 * Enemy-side hero fighter that runs the base hero logic mirrored, taking areas, bases and opponent
 * lists from the enemy side of the battle manager. Init scales warrior stats for the enemy level
 * by the tier document for this hero's deck rank and level, then applies the enemy-hero life,
 * speed and damage modifiers. On spawn a coroutine waits for a trigger chosen by the hero's deck
 * powerup, picks a target position and fires that powerup once through PowerupManager. Listeners
 * for ally deaths and life modifiers keep the aimed target, the attacker list and HP in step.
 */
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ClashOfClickers.Managers.GameBattleManager;

public sealed class HeroEnemy : Hero
{
    #region Hero Methods
    public int GetHeroId()
    {
        return _heroId;
    }

    /// <summary>
    /// The glow shows only once a state is set. The ally FX spawns only when the duration matches
    /// the hero-damage glow time; a unit hit passes DamageFromUnitGlowSeconds instead, so the
    /// duration is what separates the two.
    /// </summary>
    public override void EnableDamageAnimation(float duration)
    {
        if(_currentState != null)
        {
            _spriteControl.EnableDamageGlow(BattleData.Instance.EnemyDamageColor, duration);
            if (Mathf.Approximately(duration, BattleData.Instance.DamageFromHeroGlowSeconds))
            {
                _gameBattleManagerInstance.FXBattleSpawnManager.SpawnHeroDamageAllyFX(transform);
            }
        }
    }

    #endregion

    #region BaseClass Methods

    public override void OnSpawn()
    {
        base.OnSpawn();
        // One powerup coroutine per spawn. Dead calls StopAllCoroutines, so a hero that dies
        // before its trigger never fires its powerup.
        StartCoroutine(UsePowerUpBehaviour());
    }

    protected override void AddListeners()
    {
        base.AddListeners();

        // Removing before adding keeps a single subscription if AddListeners runs more than once.
        _gameBattleManagerInstance.OnDeadAlly -= OnDeadAllyHandler;
        _gameBattleManagerInstance.OnDeadAlly += OnDeadAllyHandler;

        BehaviourModifiersManager.Instance.OnLifeEnemyHeroesModifier -= OnLifeHeroEnemyModifierHandler;
        BehaviourModifiersManager.Instance.OnLifeEnemyHeroesModifier += OnLifeHeroEnemyModifierHandler;

        BehaviourModifiersManager.Instance.OnLifeZoneInstantAllEnemy -= OnLifeZoneInstantAllHeroesHandler;
        BehaviourModifiersManager.Instance.OnLifeZoneInstantAllEnemy += OnLifeZoneInstantAllHeroesHandler;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        // Unsubscribing is skipped entirely when the manager reference is null, including the
        // modifier events.
        if(_gameBattleManagerInstance != null)
        {
            _gameBattleManagerInstance.OnDeadAlly -= OnDeadAllyHandler;

            BehaviourModifiersManager.Instance.OnLifeEnemyHeroesModifier -= OnLifeHeroEnemyModifierHandler;

            BehaviourModifiersManager.Instance.OnLifeZoneInstantAllEnemy -= OnLifeZoneInstantAllHeroesHandler;
        }
    }

    protected override void Init()
    {
        base.Init();

        // Base stats come from the warrior table at the enemy level, keyed by WarriorEnemy rather
        // than the hero type.
        var heroStats = EconomyManager.Instance.GetWarriorStats(EconomyManager.Instance.EnemyLevel, typeof(WarriorEnemy));
        var heroDeck = HeroesManager.Instance.GetHeroInDeck(HeroesManager.Instance.DeckEnemyHeroes, HeroId);
        int level = 0, rang = 0;
        // A hero missing from the enemy deck falls back to level 0 and rank 0.
        if (heroDeck != null)
        {
            level = ((HeroDeckEnemy)heroDeck).Level;
            rang = ((HeroDeckEnemy)heroDeck).Rank;
        }
        // Example: warrior Hp 100 and tier Health 2 give _initialHP 200; a life modifier of 0.25
        // then makes _hp 250.
        _initialHP = heroStats.Hp * EconomyManager.Instance.GetDocTierHeroes(rang, HeroType, level).Health;
        _hp = _initialHP * (1f + BehaviourModifiersManager.Instance.LifeEnemyHeroesModifierValue);

        // Speed uses the global hero speed only, not the deck level or rank.
        _initialUnitSpeed = EconomyManager.GlobalParameters.HeroMovementSpeed;
        _unitSpeed = _initialUnitSpeed * (1f + BehaviourModifiersManager.Instance.SpeedEnemyHeroesModifierValue);

        _initialDamage = heroStats.Damage * EconomyManager.Instance.GetDocTierHeroes(rang, HeroType, level).Damage;
        _damage = _initialDamage * (1f + BehaviourModifiersManager.Instance.DamageEnemyHeroesModifierValue);

        _damageModifier = EconomyManager.GlobalParameters.DamageModifier;
        _defenseModifier = EconomyManager.GlobalParameters.DefenseModifier;

        // Max HP includes the life modifier, so the starting HP is full life.
        _maxHp = _hp;
        // Every enemy hero begins in the searching state.
        _currentState = AIManager.Instance.SearchingState;
        InitRarityGraphics(rang);
    }

    /// <summary>
    /// Defence is the enemy side and offence the ally side, so the shared hero logic is mirrored
    /// for this team.
    /// </summary>
    protected override bool IsDefenseArea(Vector3 pos)
    {
        return _gameBattleManagerInstance.IsEnemyArea(pos);
    }

    protected override bool IsOffensiveArea(Vector3 pos)
    {
        return _gameBattleManagerInstance.IsAllyArea(pos);
    }

    protected override Vector3 GetDefenseBase()
    {
        return _gameBattleManagerInstance.EnemyBasePos;
    }

    protected override Vector3 GetOffensiveBase()
    {
        return _gameBattleManagerInstance.AllyBasePos;
    }

    protected override List<Fighter> GetAllWarriorOpponentSpawned()
    {
        return _gameBattleManagerInstance.WarriorAlliesSpawned;
    }

    protected override List<Fighter> GetAllHeroOpponentSpawned()
    {
        return _gameBattleManagerInstance.HeroAlliesSpawned;
    }

    /// <summary>
    /// Coroutines stop before base.Dead so a pending powerup cannot fire; NotifyDeadEnemy and this
    /// hero are then handed to the death glow.
    /// </summary>
    protected override void Dead()
    {
        StopAllCoroutines();
        base.Dead();
        _spriteControl.EnableDeathGlow(_gameBattleManagerInstance.NotifyDeadEnemy, this);
    }

    protected override void EndedBattle()
    {
        // Ends the game with false from this enemy hero's side.
        _gameBattleManagerInstance.EndGame(false);
    }

    protected override void UpdateParameters()
    {
        // Healing and zone-life values come from the enemy-hero modifiers; true is passed through
        // to ApplyPowerups.
        ApplyPowerups(BehaviourModifiersManager.Instance.HealingTroopsEnemyHeroesModifierValue, BehaviourModifiersManager.Instance.LifeEnemyZoneModifierValues, true);
    }

    /// <summary>
    /// Only ally warriors get the extra factor: a modifier of 0.5 makes their hits 1.5 times as
    /// strong, while every other attacker stays at 1.
    /// </summary>
    protected override float GetModifyDamageFactor(Fighter attacker)
    {
        if (attacker is WarriorAlly)
            return (1f + BehaviourModifiersManager.Instance.CombatAllyUnitsDamageToEnemyHeroModifierValue);
        else
            return 1;
    }

    protected override void InitLifeBar()
    {
        base.InitLifeBar();

        // Reads the same deck entry as Init, so the bar's level and rank match the stats; a
        // missing hero shows 0 and 0.
        var heroStats = HeroesManager.Instance.GetHeroInDeck(HeroesManager.Instance.DeckEnemyHeroes, HeroId);
        int level = 0, rang = 0;
        if (heroStats != null)
        {
            level = ((HeroDeckEnemy)heroStats).Level;
            rang = ((HeroDeckEnemy)heroStats).Rank;
        }
        _lifeBar.UpdateNumber(level, rang);
    }

    protected override void SetGoalPosition()
    {
        // A random point on the ally base is taken as the march goal.
        _targetPosition = _gameBattleManagerInstance.GetAllyBaseRandom;
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// When an ally dies, an attack on it is ended (matched by instance ID) and it is taken out of
    /// this hero's attackers.
    /// </summary>
    private void OnDeadAllyHandler(Fighter sender, System.EventArgs e)
    {
        if (_attackerAimed != null && _attackerAimed.GetInstanceID() == sender.GetInstanceID())
        {
            EndAttack();
        }

        if (_attackers.Contains(sender))
        {
            RemoveAttacker(sender);
        }
    }

    private void OnLifeHeroEnemyModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float> e)
    {
        // DeltaValues is a fraction of max HP: with _maxHp 250 and delta 0.2, _hp rises by 50,
        // clamped to 0..250 so it never goes above max or below zero.
        _hp = Mathf.Clamp(_hp + (_maxHp * e.DeltaValues), 0f, _maxHp);
    }

    private void OnDeadAnimationEnd(SpriteControl sender, System.EventArgs e)
    {
        _gameBattleManagerInstance.NotifyDeadEnemy(this);
    }

    protected override bool NoWarriorOpponentToSpawn()
    {
        // True only when all three ally remaining counters A, B and C are zero.
        return _gameBattleManagerInstance.AlliesRemainingA == 0 && _gameBattleManagerInstance.AlliesRemainingB == 0 && _gameBattleManagerInstance.AlliesRemainingC == 0;
    }

    #endregion

    #region Auto Power Up Enemy

    /// <summary>
    /// The powerup is found by this hero's index in the enemy deck, so deck order decides which
    /// powerup it owns. The position is computed after the wait, so it reflects the battlefield at
    /// firing time. There is one attempt only: the coroutine ends after TryUsePowerup.
    /// </summary>
    private IEnumerator UsePowerUpBehaviour()
    {
        int deckIndex = HeroesManager.Instance.GetIndInDeck(HeroesManager.Instance.DeckEnemyHeroes, HeroId);
        
        var powerup = PowerupManager.Instance.GetEnemyPowerupKey(deckIndex);

        yield return GetUsePowerUpTriggerFunction(powerup);

        Vector2 powerUpPosition = GetPowerUpPosition(powerup);

        PowerupManager.Instance.TryUsePowerup(deckIndex, false, powerUpPosition);
    }
    /// <summary>
    /// Meteor and poison wait a random time, healing waits for hurt heroes, and any other value,
    /// resurrection included, waits until some enemy hero is low.
    /// </summary>
    private IEnumerator GetUsePowerUpTriggerFunction(PowerupManager.PowerupList powerup)
    {
        switch (powerup)
        {
            case PowerupManager.PowerupList.METEOR_POWERUP:
                yield return WaitUntilTimeToUsePowerUp();
                break;
            case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
                yield return WaiToHealingPowerUpTrigger();
                break;
            case PowerupManager.PowerupList.POND_POISON_POWERUP:
                yield return WaitUntilTimeToUsePowerUp();
                break;
            default:
                yield return WaitToResurrectionPowerUpTrigger();
                break;
        }
    }

    private IEnumerator WaitUntilTimeToUsePowerUp()
    {
        // Example: a draw of 3 seconds counts down only in frames where the battle is Playing, so
        // paused time is not counted; the do-while always lets at least one frame pass.
        var waitTime = Random.Range(BattleData.Instance.MinSecondsBeforeUsePowerUp, BattleData.Instance.MaxSecondsBeforeUsePowerUp);

        do
        {
            yield return null;
            if(_gameBattleManagerInstance.State == GameBattleState.Playing)
                waitTime -= Time.deltaTime;
        }
        while (waitTime > 0);
    }
    private IEnumerator WaiToHealingPowerUpTrigger()
    {
        // Fires on the next frame if enough heroes are already hurt; otherwise it waits for any
        // hero below the powerup threshold.
        if(CanUseHealingPowerUpInmediatly())
        {
            yield return null;
        }
        else
        {
            while (!CanUsePowerUp())
            {
                yield return null;
            }
        }
    }
    private IEnumerator WaitToResurrectionPowerUpTrigger()
    {
        while (!CanUsePowerUp())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Counts spawned enemy heroes below the HP ratio and stops early once the required number is
    /// reached. With threshold 0.5 and minimum 2, heroes at 0.3, 0.8 and 0.4 return true after the
    /// third check. A minimum of 0 is met even with no heroes.
    /// </summary>
    private bool CanUseHealingPowerUpInmediatly()
    {
        int heroesWithHPLessThanPercetOfTotal = 0;

        int iForHeroes = 0;
        int totalHeroes = _gameBattleManagerInstance.HeroEnemiesSpawned.Count;

        while(iForHeroes < totalHeroes && heroesWithHPLessThanPercetOfTotal < BattleData.Instance.MinHeroesWithLessThanMaxHpToTriggerHealingInmediatly)
        {
            var currentHeroEnemy = _gameBattleManagerInstance.HeroEnemiesSpawned[iForHeroes++];
            if((currentHeroEnemy.Hp / currentHeroEnemy.MaxHp) < BattleData.Instance.MaxHpToTriggerHealingInmediatly)
            {
                heroesWithHPLessThanPercetOfTotal++;
            }
        }
        return (heroesWithHPLessThanPercetOfTotal >= BattleData.Instance.MinHeroesWithLessThanMaxHpToTriggerHealingInmediatly);
    }

    /// <summary>
    /// True as soon as any spawned enemy hero is below the ratio; false when none are spawned.
    /// </summary>
    private bool CanUsePowerUp()
    {
        foreach(var hero in _gameBattleManagerInstance.HeroEnemiesSpawned)
        {
            if((hero.Hp / hero.MaxHp) < BattleData.Instance.MaxHpToTriggerPowerUps)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Meteor and poison target the player fighter nearest this hero's defence base, falling back
    /// to this hero's own position when no player fighter is spawned.
    /// </summary>
    private Vector2 GetPowerUpPosition(PowerupManager.PowerupList powerup)
    {
        switch(powerup)
        {
            case PowerupManager.PowerupList.METEOR_POWERUP:
            case PowerupManager.PowerupList.POND_POISON_POWERUP:
                {
                    var playerFighters = GetPlayerFighters();
                    Fighter closestFighter = null;
                    float closestDistance = float.MaxValue;
                    foreach (var fighter in playerFighters)
                    {
                        // The Vector3 positions convert to Vector2 here, so z is ignored.
                        float distance = Vector2.Distance(fighter.transform.position, GetDefenseBase());
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestFighter = fighter;
                        }
                    }
                    return closestFighter == null ? transform.position : closestFighter.transform.position;
                }
            case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
                {
                    // Healing targets the enemy hero with the lowest HP ratio; the first hero is
                    // always taken, then replaced by any lower one.
                    Fighter heroWitLowHp = null;
                    float percentHpCalc = float.MaxValue;
                    foreach (var hero in _gameBattleManagerInstance.HeroEnemiesSpawned)
                    {
                        var current = hero.Hp / hero.MaxHp;
                        if (heroWitLowHp == null || current < percentHpCalc)
                        {
                            heroWitLowHp = hero;
                            percentHpCalc = current;
                        }
                    }
                    return heroWitLowHp.transform.position;
                }
            case PowerupManager.PowerupList.RESURRECTION_POWERUP:
                // Resurrection goes to a random point the manager picks in the offensive area.
                return _gameBattleManagerInstance.GetRandomPositionInsideOffensiveArea();
            default:
                // Any other powerup is aimed at the origin.
                return Vector2.zero;
        }
    }

    private List<Fighter> GetPlayerFighters()
    {
        // Copying warriors and then heroes into a new list leaves the manager's lists unchanged.
        var playerFighters = new List<Fighter>(_gameBattleManagerInstance.WarriorAlliesSpawned);
        playerFighters.AddRange(_gameBattleManagerInstance.HeroAlliesSpawned);
        return playerFighters;
    }
    #endregion
}
