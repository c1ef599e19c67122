/*
 * Base for regular unit fighters: it caps attackers at three, gives each unit a random collider
 * radius and moves it by rigidbody toward a target that subclasses may replace.
 * CalculateMoveDirection supplies a detour: when a hero stands within living space it steers to a
 * point around that hero and holds it for 0.2 seconds. Opponent search drops results beyond 20
 * units unless no opponent warriors remain to spawn or the base-distance check passes. An attack
 * applies damage, the unit glow and fight FX, and attack sounds are throttled per unit and
 * overall.
 */
using ClashOfClickers;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using TaldeNor.Audio;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using System.Collections.Generic;
using UnityEngine;

public abstract class Warrior : Fighter {
    /// <summary>
    /// Time until which the last detour point stays in force.
    /// </summary>
    protected float _lastHeroRepositionTime = 0;
    /// <summary>
    /// Last point returned by CalculateMoveDirection, reused while the hold time lasts.
    /// </summary>
    protected Vector2 _lastHeroRepositionVector;

    #region abstract Methods

    #endregion

    #region Warriors Methods

    /// <summary>
    /// Move calls this on each step before moving, and the result replaces the target.
    /// </summary>
    protected abstract Vector3 SetNewTargetIfHeroIsInBattle(Vector3 target);

    #endregion

    #region BaseClass Methods

    /// <summary>
    /// Left empty, so warriors show no damage glow.
    /// </summary>
    public override void EnableDamageAnimation(float duration)
    {
    }

    protected override void Init()
    {
        base.Init();
        _maxAttackers = 3;
        // The radius varies per unit between 0.25 and 0.4.
        _collider2d.radius = Random.Range(0.25f, 0.4f);
    }

    public override void MoveToBase()
    {
        Move(_targetPosition);
    }

    public override Fighter FindOpponent()
    {
        Fighter fighter = null;
        
        // The search is the same either way; only the default branch drops a result 20 units or
        // more away, so units ignore distant opponents until nothing is left to spawn or the base
        // distance check holds.
        if(NoWarriorOpponentToSpawn() || IsBaseDistanceIAKillAll(_myTransform.position))
        {
            fighter = FindNearestOpponent(_myTransform.position, GetCloserFighterWithLessAttackers, GetAllWarriorOpponentSpawned(), GetAllHeroOpponentSpawned());
            return fighter;
        }
        else
        { 
            fighter = FindNearestOpponent(_myTransform.position, GetCloserFighterWithLessAttackers, GetAllWarriorOpponentSpawned(), GetAllHeroOpponentSpawned());
            return fighter == null ? null : (GetDistanceWithFighter(fighter) < 20f ? fighter : null);
        }
    }

    protected override void Move(Vector3 target)
    {
        // No step is taken while the body is kinematic.
        if (!_rigidbody2d.isKinematic)
        {
            target = SetNewTargetIfHeroIsInBattle(target);

            // The depth reorder adjusts the transform first, so pos.z is current and the target
            // takes that z, keeping the step flat.
            _myTransform.position = PoolManager.Instance.DepthReorder.DoDepthReorder(_myTransform.position);
            Vector3 pos = _myTransform.position;
            target.z = pos.z;
            // The step is _unitSpeed * fixedDeltaTime toward the target: speed 2 at 0.02 s moves
            // 0.04 units. Velocity is zeroed afterwards so physics pushes do not carry over.
            _rigidbody2d.MovePosition(_myTransform.position + (target - _myTransform.position).normalized * _unitSpeed * Time.fixedDeltaTime);
            _rigidbody2d.velocity = _vectorZero;
        }
    }

    /// <summary>
    /// With heroes present, the target beyond half the living space and the closest hero within it,
    /// the unit aims at a point 10 units from that hero, rotated by half the angle between unit and
    /// target as seen from the hero, from the ray the cross product picks. The point is held for
    /// 0.2 seconds. Otherwise the target passes through unchanged.
    /// </summary>
    protected Vector3 CalculateMoveDirection(Vector3 target, List<Fighter> heroesList)
    {
        if (heroesList.Count > 0)
        {
            Vector3 closestHeroPosition = GetClosestHeroPosition(heroesList);
            Vector3 distance = target - MyTransform.position;
            if (distance.magnitude > EconomyManager.GlobalParameters.IAHeroLivingSpace / 2f)
            {
                Vector3 distanceHero = closestHeroPosition - MyTransform.position;
                if (distanceHero.magnitude < EconomyManager.GlobalParameters.IAHeroLivingSpace)
                {
                    _lastHeroRepositionTime = Time.time + 0.2f;
                    float angleFromPoints = Vector2.Angle(MyTransform.position - closestHeroPosition, target - closestHeroPosition);

                    Vector3 CrossProduct = Vector3.Cross(MyTransform.position - closestHeroPosition, target - closestHeroPosition);
                    Vector2 forwardInTrigonometricCentralHero;
                    // The sign of z picks which of the two rays from the hero gets rotated.
                    if (CrossProduct.z < 0)
                    {
                        forwardInTrigonometricCentralHero = target - closestHeroPosition;
                    }
                    else
                    {
                        forwardInTrigonometricCentralHero = MyTransform.position - closestHeroPosition;
                    }

                    angleFromPoints = angleFromPoints / 2;

                    forwardInTrigonometricCentralHero = forwardInTrigonometricCentralHero.Rotate(angleFromPoints);
                    _lastHeroRepositionVector = (Vector2)closestHeroPosition + forwardInTrigonometricCentralHero.normalized * 10;
                    return _lastHeroRepositionVector;
                }
            }

            // Within the hold window the previous detour is kept even if no hero is close now.
            if (Time.time < _lastHeroRepositionTime)
            {
                return _lastHeroRepositionVector;
            }
        }
        // Storing the plain target means a later hold returns this target, not an old detour.
        _lastHeroRepositionVector = target;
        return target;
    }

    /// <summary>
    /// Linear scan keeping the nearest hero; it needs a non-empty list, and CalculateMoveDirection
    /// checks Count before calling it.
    /// </summary>
    protected Vector3 GetClosestHeroPosition(List<Fighter> heroesList)
    {

        int closestFighterIndex = 0;

        for (int i = 1; i < heroesList.Count; i++)
        {
            Vector3 heroDistance = heroesList[i].MyTransform.position - MyTransform.position;
            if (heroDistance.magnitude < (heroesList[closestFighterIndex].MyTransform.position - MyTransform.position).magnitude)
            {
                closestFighterIndex = i;
            }
        }
        return heroesList[closestFighterIndex].MyTransform.position;
    }

    protected override float GetModifyDamageFactor(Fighter attacker)
    {
        return 1;
    }

    protected override void MakeDamage()
    {
        // Damage, glow and FX go to the aimed target, then the damage animation ends; with no
        // target nothing happens.
        if (_attackerAimed != null)
        {
            ApplyDamageToUnit(_attackerAimed);
            _attackerAimed.EnableDamageAnimation(BattleData.Instance.DamageFromUnitGlowSeconds);
            _gameBattleManagerInstance.FXBattleSpawnManager.SpawnFightFX(_attackerAimed.MyTransform, this, _attackerAimed);
            EndDamageAnimation();
        }
    }

    protected override bool CanAttack()
    {
        var attackerIsHero = _attackerAimed is Hero;
        // A hero target can always be attacked; a non-hero only while it is not itself in the
        // attacking state, and a null target never.
        return _attackerAimed != null && (attackerIsHero || (!attackerIsHero && _attackerAimed.CurrentState != AIManager.Instance.AttackingOpponentState));
    }

    protected override void PlayAttackSoundIfNeeded()
    {
        // This unit plays at most once per 0.4 s of unscaled time, and a sound starts at most once
        // per 0.08 s by the global timestamp. The unit timestamp updates even when the global
        // check blocks, so a blocked unit waits another 0.4 s.
        if (Time.unscaledTime - _timeLastAttackSound > 0.4f)
        {
            _timeLastAttackSound = Time.unscaledTime;
            if ((Time.unscaledTime - _globalTimeLastAttackSound) > 0.08f)
            {
                float vol = Random.Range(0.8f, 1.0f);//Vol
                float pitch = Random.Range(0.7f, 1.3f);//Pitch
                // The int Range max is exclusive, so the index is 0 to 2 and each sound array
                // needs three clips.
                int sound = Random.Range(0, 3);
                _globalTimeLastAttackSound = Time.unscaledTime;
                if (Arquetype == FighterArquetype.A)
                {
                    AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUnitAAttack[sound], vol, 0, pitch);
                }
                else if (Arquetype == FighterArquetype.B)
                {
                    AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUnitBAttack[sound], vol, 0, pitch);
                }
                else
                {
                    AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUnitCAttack[sound], vol, 0, pitch);
                }
            }
        }
    }
    #endregion

    #region Event Handlers

    protected void OnLifeZoneInstantAllWarriorsHandler(BehaviourModifiersManager sender, BehaviourModifierEventArgs<FighterEffectPowerUpInfo> e)
    {
        // Passes the whole effect info together with its value for units.
        ApplyInstantLifeModifierIfNecessary(e.FinalValues, e.FinalValues.ValueOnUnits);
    }
    #endregion

    #region private Methods
    #endregion
}
