/*
 * Base behaviour for battle heroes built on Fighter. Init sets the collider, attack range and life
 * bar, and each AI update refreshes that bar. FindOpponent picks a target by distance rules, Move
 * steps toward a point on each fixed tick, and MakeDamage hits every opponent within attack range,
 * not only the aimed one. Death plays effects and sound, disables the collider and triggers the
 * dead animation. Subclasses supply the side, the bases and the opponent lists.
 */
using System;
using TaldeNor.Audio;
using static ClashOfClickers.Documents.User;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Event;

public abstract class Hero : Fighter
{ 
    protected int _heroId;
    protected int _heroType;

    protected HeroBattleLife _lifeBar;

    protected float _attackRange;
    /// <summary>
    /// Limit for preferring the nearest enemy hero in FindOpponent; Init raises it from 10 to 20.
    /// </summary>
    private float _heroMaxDistPrio = 10;

    protected float _fixedPosDuration = 0.5f;   // Seconds moving to follow a target when it is far from it
    protected float _fixedPosDist = 3f;         // Distance to target when it is far


    public int HeroId
    { 
        get { return _heroId; }
        set { _heroId = value; }
    }
    
    public int HeroType
    {
        get { return _heroType; }
        set { _heroType = value; }
    }

    public float MaxHP
    { 
        get { return _maxHp; }
    }
    
    protected override void Init()
    {
        base.Init();

        _maxAttackers = 20;
        _collider2d.enabled = true;
        _collider2d.radius = UnityEngine.Random.Range(0.7f, 0.7f);
        // The global range is scaled by the modifier, e.g. a range of 1.5 with a 0.2 modifier
        // gives 1.5 * 1.2 = 1.8.
        _attackRange = EconomyManager.GlobalParameters.IAHeroAttackRange * (1.0f + BehaviourModifiersManager.Instance.CombatHeroAttackRadiusModifierValue);
        _heroMaxDistPrio = 20.0f;

        InitLifeBar();
    }

    protected override void UpdateAI()
    {
        base.UpdateAI();

        UpdateLifeBar();
    }

    public override void MoveToBase()
    {
        Move(_targetPosition);
    }
    
    public override Fighter FindOpponent()
    {
        Fighter nearest = null;

        // When no enemy warriors are left to spawn, or the kill-all base distance check holds, any
        // spawned warrior or hero is a candidate and the walking preference decides.
        if (NoWarriorOpponentToSpawn() || IsBaseDistanceIAKillAll(_myTransform.position))
        {  
            return FindNearestOpponent(_myTransform.position, GetCloserFighterWithWalkingPreference, GetAllWarriorOpponentSpawned(), GetAllHeroOpponentSpawned());
        }
        else
        {
            // Attack the closest if there is an enemy to kill, and attack who is attacking the base if he is closer than _heroMaxDistPrio
            nearest = FindNearestOpponent(_myTransform.position, GetCloserFighter, GetAllHeroOpponentSpawned());

            // With _heroMaxDistPrio at 20, an enemy hero 15 away is chosen; one 25 away sends the
            // search to opponents near this side's base.
            if (nearest != null && GetDistanceWithFighter(nearest) < _heroMaxDistPrio)
            {
                return nearest;
            }
            else
            {
                // This search starts from the defense base, but its result is kept only within 20
                // of this hero; otherwise FindOpponent returns null.
                nearest = FindNearestOpponent(GetDefenseBase(), GetCloserFighterWithNoHeroAttackers, GetAllWarriorOpponentSpawned(), GetAllHeroOpponentSpawned());
                if (nearest != null && GetDistanceWithFighter(nearest) < 20) return nearest;
            }
        }

        return null;
    }

    protected void UpdateLifeBar()
    {
        if (_lifeBar != null) _lifeBar.UpdateBar(_hp, _maxHp);
    }

    protected override void PlayAttackSoundIfNeeded()
    {
        Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(
            HeroAssetsManager.Instance.GetHeroAttackSound(HeroType),
            1f,
            BattleData.Instance.AudioDelay,
            1f);
    }

    protected bool FarFromAttacker(Fighter attacker)
    {
        if (attacker != null && _myTransform != null)
        {
            // Casting to Vector2 drops z, so depth ordering doesn't change the distance that is
            // compared with _attackRange.
            return ((Vector2)attacker.MyTransform.position - (Vector2)MyTransform.position).magnitude > _attackRange;
        }

        // A missing attacker or transform counts as out of range, so MakeDamage skips it.
        return true;
    }

	protected override void Move(Vector3 target)
	{
		// The position goes through DoDepthReorder before the step. The target then takes on that
		// z, so the direction stays in the x-y plane.
		_myTransform.position = TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.PoolManager>.Instance.DepthReorder.DoDepthReorder(_myTransform.position);

        var originalPosition = _myTransform.position;
        target.z = originalPosition.z;

        // Step length is speed times fixed delta, e.g. 2 * 0.02 = 0.04 units per call. When the
        // hero is already at the target, the normalized direction is zero and the hero stays put.
        transform.Translate((target - _myTransform.position).normalized * _unitSpeed * Time.fixedDeltaTime);
	}

    protected override void MakeDamage()
    {
        // Check that attackers and who is attacking are in melee combat range

        // Make damage to warrior enemies
        Fighter[] auxAttackers = GetAllWarriorOpponentSpawned().ToArray();
        // The loop runs over an array copy taken before damage, so changes to the spawned lists
        // during ApplyDamageToUnit don't disturb it.
        for (int i = 0; i < auxAttackers.Length; i++)
        {            
            if(FarFromAttacker(auxAttackers[i]) == false) {
                ApplyDamageToUnit(auxAttackers[i]);
            }            
        }

        // Make damage to hero enemies
        Fighter[] auxAttackersHero = GetAllHeroOpponentSpawned().ToArray();
        for (int i = 0; i < auxAttackersHero.Length; i++)
        {            
            if(FarFromAttacker(auxAttackersHero[i]) == false) {
                ApplyDamageToUnit(auxAttackersHero[i]);
                // HeroAlly.EnableDamageAnimation matches this exact glow duration to spawn its
                // extra hit effect.
                auxAttackersHero[i].EnableDamageAnimation(BattleData.Instance.DamageFromHeroGlowSeconds);
            }            
        }

        if(_attackerAimed != null)
            _gameBattleManagerInstance.FXBattleSpawnManager.SpawnFightFX(_attackerAimed.MyTransform, this, _attackerAimed);
        
        // The damage animation ends only after all hits and the fight effect are done.
        EndDamageAnimation();
    }

    protected override void Dead()
    {
        base.Dead();

        _gameBattleManagerInstance.FXBattleSpawnManager.SpawnHeroDeadFX(_spriteControl.GetDeadParticlePosition());
        
        Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(
            ClashOfClickers.Sounds.AudioHeroDead,
            1f,
            0f,
            1f);

        // The collider is disabled after the base death logic, so the dead hero no longer takes
        // part in collisions.
        _collider2d.enabled = false;

        _spriteControl.SelfAnimator.SetTrigger("Dead");
    }

    protected virtual void InitLifeBar()
    {
        _lifeBar = GetComponent<HeroBattleLife>();
    }

    protected override bool CanAttack()
    {
        bool isHero = _attackerAimed is Hero;
        // A target hero already in the attacking-opponent state can't be attacked, while a warrior
        // target only has to exist. A null target gives false through the null check.
        return _attackerAimed != null && (!isHero || (isHero && _attackerAimed.CurrentState != AIManager.Instance.AttackingOpponentState));
    }

    /// <summary>
    /// The cast needs _spriteControl to be a HeroSpriteControl and throws otherwise.
    /// </summary>
    protected void InitRarityGraphics(int rarityIndex)
    {
        ((HeroSpriteControl)_spriteControl).SetRarityGraphics(rarityIndex);
    }

    protected override void OnHealthEnter()
    {
        base.OnHealthEnter();
        _gameBattleManagerInstance.NotifyOnHeroEnterHealingPond(this);
    }

    protected override void OnHealthExit()
    {
        base.OnHealthExit();
        _gameBattleManagerInstance.NotifyOnHeroExitHealingPond(this);
    }

    /// <summary>
    /// Applies the instant life effect with its hero-specific value; HeroAlly subscribes this to
    /// the player-wide instant life event.
    /// </summary>
    protected void OnLifeZoneInstantAllHeroesHandler(ClashOfClickers.Managers.BehaviourModifiersManager sender, BehaviourModifierEventArgs<ClashOfClickers.PowerUps.FighterEffectPowerUpInfo> e)
    {
        ApplyInstantLifeModifierIfNecessary(e.FinalValues, e.FinalValues.ValueOnHeroes);
    }
}
