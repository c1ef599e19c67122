/*
 * Player-side hero. It loads its saved data by id and derives life, speed and damage from
 * enemy-level warrior stats, tier multipliers and active modifiers. Its side-specific queries
 * point at ally areas, ally and enemy bases, and enemy lists. Listeners for enemy deaths and life
 * modifiers are attached in AddListeners and detached in RemoveListeners. On death it hands
 * NotifyDeadAlly to the sprite's death glow, and when the battle ends it ends the game with true.
 */
using System;
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using TaldeNor.DesignPatterns;
using ClashOfClickers;
using ClashOfClickers.Managers;
using UnityEngine;
using ClashOfClickers.Event;

public sealed class HeroAlly : Hero
{
    private HeroData _heroData;
    
    public HeroAlly()
    {
    }

    public override void EnableDamageAnimation(float duration)
    {
        if(_currentState != null)
        {
            _spriteControl.EnableDamageGlow(BattleData.Instance.AllyDamageColor, duration);

            // The extra effect appears only for hits from enemy heroes, since Hero.MakeDamage
            // passes this duration for them.
            if(Mathf.Approximately(duration, BattleData.Instance.DamageFromHeroGlowSeconds))
                _gameBattleManagerInstance.FXBattleSpawnManager.SpawnHeroDamageEnemyFX(this.transform);
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();

        // Each handler is removed before it is added, so repeated AddListeners calls never
        // subscribe twice.
        _gameBattleManagerInstance.OnDeadEnemy -= OnDeadEnemyHandler;
        _gameBattleManagerInstance.OnDeadEnemy += OnDeadEnemyHandler;

        BehaviourModifiersManager.Instance.OnLifePlayerHeroesModifier -= OnLifeHeroAllyModifierHandler;
        BehaviourModifiersManager.Instance.OnLifePlayerHeroesModifier += OnLifeHeroAllyModifierHandler;

        BehaviourModifiersManager.Instance.OnLifeZoneInstantAllPlayer -= OnLifeZoneInstantAllHeroesHandler;
        BehaviourModifiersManager.Instance.OnLifeZoneInstantAllPlayer += OnLifeZoneInstantAllHeroesHandler;
    }
    
    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        // With no battle manager, only the base listeners are removed.
        if(_gameBattleManagerInstance != null)
        {
            _gameBattleManagerInstance.OnDeadEnemy -= OnDeadEnemyHandler;

            BehaviourModifiersManager.Instance.OnLifePlayerHeroesModifier -= OnLifeHeroAllyModifierHandler;

            BehaviourModifiersManager.Instance.OnLifeZoneInstantAllPlayer -= OnLifeZoneInstantAllHeroesHandler;
        }
    }
    
    protected override void Init()
    {
        base.Init();
        
        // The stats come from the saved hero data, combined with warrior stats for the current
        // enemy level.
        _heroData = UserManager.Instance.GetAllyHeroDataById(_heroId);
        
        var docHero = EconomyManager.Instance.GetHeroes((int)_heroData.Type);

        var unitStats = EconomyManager.Instance.GetWarriorStats(EconomyManager.Instance.EnemyLevel, typeof(WarriorEnemy));

        //Set stats
        if (_heroData != null)
        {
            // Example: warrior Hp 100, tier Health 2 and saved Hp 0.5 give an initial 100; a 0.1
            // life modifier makes _hp 110.
            _initialHP = unitStats.Hp * 
                            EconomyManager.Instance.GetDocTierHeroes(_heroData.Rank, HeroType, _heroData.Level).Health * 
                            _heroData.Hp;
            _hp = _initialHP * (1.0f + BehaviourModifiersManager.Instance.LifePlayerHeroesModifierValue);
        }
        


        _initialUnitSpeed = EconomyManager.GlobalParameters.HeroMovementSpeed;
        _unitSpeed = _initialUnitSpeed * (1.0f + BehaviourModifiersManager.Instance.SpeedPlayerHeroesModifierValue);

        // Damage is warrior damage times the tier multiplier, then scaled by the player-hero
        // damage modifier.
        _initialDamage = unitStats.Damage *
            EconomyManager.Instance.GetDocTierHeroes(_heroData.Rank, docHero.Id, _heroData.Level).Damage;
        _damage = _initialDamage * (1.0f + BehaviourModifiersManager.Instance.DamagePlayerHeroesModifierValue);
        _damageModifier = EconomyManager.GlobalParameters.DamageModifier;

        _defenseModifier = EconomyManager.GlobalParameters.DefenseModifier;

        // Max hp takes the same life modifier as the starting hp but leaves out the _heroData.Hp
        // factor, so _hp / _maxHp is the fraction of life that SetPersistentLife stores.
        _maxHp = unitStats.Hp *
            EconomyManager.Instance.GetDocTierHeroes(_heroData.Rank, docHero.Id, _heroData.Level).Health *
            (1.0f + BehaviourModifiersManager.Instance.LifePlayerHeroesModifierValue);

        // Every ally hero starts in the searching state.
        _currentState = AIManager.Instance.SearchingState;

        InitRarityGraphics(_heroData.Rank);

    }

    protected override bool IsDefenseArea(Vector3 pos)
    {
        return _gameBattleManagerInstance.IsAllyArea(pos);
    }

    protected override bool IsOffensiveArea(Vector3 pos)
    {
        return _gameBattleManagerInstance.IsEnemyArea(pos);
    }

    protected override Vector3 GetDefenseBase()
    {
        return _gameBattleManagerInstance.AllyBasePos;
    }

    protected override Vector3 GetOffensiveBase()
    {
        return _gameBattleManagerInstance.EnemyBasePos;
    }

    protected override List<Fighter> GetAllWarriorOpponentSpawned()
    {
        return _gameBattleManagerInstance.WarriorEnemiesSpawned;
    }

    protected override List<Fighter> GetAllHeroOpponentSpawned()
    {
        return _gameBattleManagerInstance.HeroEnemiesSpawned;
    }

    protected override bool NoWarriorOpponentToSpawn()
    {
        // True only when all three remaining-enemy counters are zero.
        return _gameBattleManagerInstance.EnemiesRemainingA == 0 && _gameBattleManagerInstance.EnemiesRemainingB == 0 &&
            _gameBattleManagerInstance.EnemiesRemainingC == 0;
    }

    protected override void Dead()
    {
        base.Dead();

        // The manager is told of the death through the callback given to the death glow, with this
        // hero as the argument.
        Action<Fighter> deadFighter = _gameBattleManagerInstance.NotifyDeadAlly;
        _spriteControl.EnableDeathGlow(deadFighter, this);
    }   

    protected override void EndedBattle()
    {
        _gameBattleManagerInstance.EndGame(true);
    }

    protected override void UpdateParameters()
    {
        ApplyPowerups(BehaviourModifiersManager.Instance.HealingTroopsPlayerHeroesModifierValue,
            BehaviourModifiersManager.Instance.LifePlayerZoneModifierValues, true);
    }

    #region Effects
    protected override float GetModifyDamageFactor(Fighter attacker)
    {
        // Example: a modifier of -0.25 makes damage from enemy warriors 0.75 times as strong;
        // other attackers deal full damage.
        if(attacker is WarriorEnemy)
        {
            return 1.0f + BehaviourModifiersManager.Instance.CombatAllyHeroDamageByEnemyUnitsModifierValue;
        }
        else
        {
            return 1.0f;
        }
    }
    #endregion

    protected override void InitLifeBar()
    {
        base.InitLifeBar();

        // Hero.Init calls this before HeroAlly.Init sets _heroData, so the data is fetched here by
        // id.
        var heroData = UserManager.Instance.GetAllyHeroDataById(_heroId);
        _lifeBar.UpdateNumber(heroData.Level, heroData.Rank);
    }

    protected override void SetGoalPosition()
    {
        // Picks a random point at the enemy base, which MoveToBase then walks toward.
        _targetPosition = _gameBattleManagerInstance.GetEnemyBaseRandom;
    }

    void OnDeadEnemyHandler(Fighter sender, EventArgs e)
    {
        // Fighters are compared by instance id, so the attack ends only when the dying enemy is
        // the current target.
        if(_attackerAimed != null && _attackerAimed.GetInstanceID() == sender.GetInstanceID())
            EndAttack();

        if (_attackers.Contains(sender))
        {
            RemoveAttacker(sender);
        }
    }

    void OnLifeHeroAllyModifierHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<float> e)
    {
        // The delta is a fraction of max life, e.g. 220 max and 0.1 delta adds 22, clamped to 0
        // through 220.
        _hp = Mathf.Clamp(_hp + _maxHp * e.DeltaValues, 0.0f, _maxHp);
    }

    void OnDeadAnimationEnd(SpriteControl sender, EventArgs e)
    {
        _gameBattleManagerInstance.NotifyDeadAlly(this);
    }
}
