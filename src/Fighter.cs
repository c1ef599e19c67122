/*
 * Base behaviour for a battle unit that is driven from outside through UpdateMethod. While the
 * battle manager reports Playing, UpdateMethod runs the current FighterState, lets the subclass
 * update its parameters, then checks for death. Fighters pair up through the shared
 * GameBattleManager. One fighter stores its target in _attackerAimed, adds it to its own
 * _attackers list and broadcasts NotifyBeginAttack, and the targeted fighter's
 * OnBeginAttackHandler records the sender in turn. States are AIManager instances compared by
 * reference. Damage, pond and healing effects and area checks are combined here, while movement,
 * opponent lists, bases and sound are left to subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ClashOfClickers.Pooling;
using ClashOfClickers.Managers;
using ClashOfClickers.PowerUps;
using ClashOfClickers.Event;
using System;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;

public abstract class Fighter : MonoBehaviour
{
    /// <summary>
    /// Cached zero vector used to clear the rigidbody velocity.
    /// </summary>
    protected readonly Vector3 _vectorZero = Vector3.zero;

    /// <summary>
    /// Arquetypes are only passed to UserManager's affinity lookup when damage is computed; their
    /// meaning is not defined here.
    /// </summary>
    public enum FighterArquetype { A, B, C }

    [SerializeField] protected FighterArquetype _arquetype = FighterArquetype.A;

    /// <summary>
    /// Current hit points. They are clamped to [0, _maxHp] only in ApplyPowerups, so direct damage
    /// can push them below zero, which CheckLifeState treats as death.
    /// </summary>
    protected float _hp;

    protected float _unitSpeed;

    protected float _damage;

    protected float _damageModifier;

    protected float _defenseModifier;

    protected float _maxHp;

    /// <summary>
    /// Radius around _targetPosition inside which a fighter that has already passed the offensive
    /// area counts as reaching the enemy base; Init resets it to 1.5.
    /// </summary>
    protected float _reachDist = 1.5f;

    /// <summary>
    /// Opponent this fighter currently targets; null while searching, after EndAttack and after
    /// death.
    /// </summary>
    protected Fighter _attackerAimed;

    /// <summary>
    /// Fighters paired with this one through begin-attack notifications, both those it targets and
    /// those targeting it.
    /// </summary>
    protected List<Fighter> _attackers = new List<Fighter>();

    /// <summary>
    /// Holds the fighter found on collision until it is handed to AttackNewFighter.
    /// </summary>
    protected Fighter _attackerTemp;

    protected SpriteControl _spriteControl;

    protected Transform _myTransform;

    /// <summary>
    /// Static, so the death sound throttle is shared by every fighter rather than kept per unit.
    /// </summary>
    private static float _timeLastDeadSound = 0;

    /// <summary>
    /// Random midpoint chosen in Init; IsOffensiveBase and IsBaseDistanceIAKillAll measure distance
    /// against it.
    /// </summary>
    protected Vector3 _targetPosition;

    /// <summary>
    /// Limit compared against an opposing warrior's AttackersCount in NotEnoughAttackers;
    /// subclasses set it.
    /// </summary>
    protected int _maxAttackers;

    /// <summary>
    /// Set on the first entry into the offensive area; from then on, reaching _targetPosition ends
    /// the battle.
    /// </summary>
    protected bool _reachedOffensiveArea = false;

    protected float _timeLastAttackSound = 0;

    protected float _globalTimeLastAttackSound = 0;

    protected GameBattleManager _gameBattleManagerInstance = null;

    protected Rigidbody2D _rigidbody2d;

    protected CircleCollider2D _collider2d;

    /// <summary>
    /// Null means the fighter is inactive or dead, and most update paths skip their work in that
    /// case.
    /// </summary>
    protected FighterState _currentState;

    /// <summary>
    /// Pool type names reused as keys for SpriteControl's pond animations.
    /// </summary>
    private static readonly string HealingFXName = PoolObjType.HealingFX.ToString();

    private static readonly string PondFXName = PoolObjType.PondFXAlly.ToString();

    /// <summary>
    /// Key of the combined glow shown while poison and healing overlap.
    /// </summary>
    private const string HealingAndPondFXName = "HealingAndPondFX";

    /// <summary>
    /// Colliders with this tag are ignored by the collision logic.
    /// </summary>
    private const string _untaggedTag = "Untagged";

    /// <summary>
    /// Flags mirror which pond glow is currently shown, so each Enter or Exit method toggles its
    /// animation only once.
    /// </summary>
    private bool _poisonPondEnabled = false;

    protected bool _healthEnabled = false;

    protected bool _mixedPoisonAndHealingEnabled = false;

    /// <summary>
    /// Baseline HP captured per fighter; healing and pond effects scale by it rather than by
    /// current or max HP.
    /// </summary>
    protected float _initialHP;

    protected float _initialDamage;

    protected float _initialUnitSpeed;

    #region Properties
    public FighterArquetype Arquetype
    {
        get { return _arquetype; }
        set { _arquetype = value; }
    }

    public float Hp
    {
        get { return _hp; }
    }

    public float MaxHp
    {
        get { return _maxHp; }
    }

    public float Damage
    {
        get { return _damage; }
    }

    public float DamageModifier
    {
        get { return _damageModifier; }
    }

    public float DefenseModifier
    {
        get { return _defenseModifier; }
    }

    public int AttackersCount
    {
        get { return _attackers.Count; }
    }

    public int MaxAttackers
    {
        get { return _maxAttackers; }
    }

    public Transform MyTransform
    {
        get { return _myTransform; }
    }

    public SpriteControl SpriteControl
    {
        get { return _spriteControl; }
    }

    public Fighter AttackerAimed
    {
        get { return _attackerAimed; }
    }

    public FighterState CurrentState
    {
        get { return _currentState; }
    }
    #endregion

    /// <summary>
    /// Caches components and the battle manager singleton; OnEnable relies on
    /// _gameBattleManagerInstance, which Unity sets up by calling Awake before OnEnable.
    /// </summary>
    private void Awake()
    {
        _gameBattleManagerInstance = Singleton<GameBattleManager>.Instance;
        _spriteControl = GetComponent<SpriteControl>();
        _rigidbody2d = GetComponent<Rigidbody2D>();
        _collider2d = GetComponent<CircleCollider2D>();
    }

    private void OnEnable()
    {
        // Only trigger behaviour when in game. The pools activate their heroes and the first unit
        // of each prefab during PreTransition (the first state, where the None this was written
        // against stood), and those are never enabled again when spawned.
        if (_gameBattleManagerInstance.State == GameBattleManager.GameBattleState.Playing ||
            _gameBattleManagerInstance.State == GameBattleManager.GameBattleState.Paused ||
            _gameBattleManagerInstance.State == GameBattleManager.GameBattleState.PreTransition)
        {
            // Stop all coroutines to avoid repeating them
            StopAllCoroutines();

            AddListeners();
            // Init wipes targets and pairings left over from a previous use of this pooled object.
            Init();
        }
    }

    private void OnDisable()
    {
        // Unsubscribes so a disabled fighter no longer reacts to battle events.
        RemoveListeners();
    }

    /// <summary>
    /// Collisions start combat. Untagged objects are ignored. Two objects count as opponents only
    /// when neither tag contains the other, so tags where one contains the other are treated as the
    /// same side.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag(_untaggedTag))
        {
            return;
        }

        // Trigger behaviour only when collisioning with a fighter of other team
        if (!tag.Contains(other.gameObject.tag) && !other.gameObject.tag.Contains(tag))
        {
            // No dafeaulted attacker from queue
            if (_attackerAimed != null && (_attackerAimed.gameObject == other.gameObject) && !IsInMiddleOfAttack())
            {
                // Hitting the opponent already targeted only moves the fighter into the waiting
                // and attacking states.
                StartBattlePositioning();
            }

            // Attacker not involved with any other fighter
            else if (!IsInMiddleOfAttack())
            {
                // When the fighter is not mid-attack, the collided fighter becomes the new target
                // and the pairing is broadcast.
                _attackerTemp = other.gameObject.GetComponent<Fighter>();
                AttackNewFighter(_attackerTemp);
                StartBattlePositioning();
            }
        }
        // Avoid Hero-Warrior collision physics
        else
        {
            if (!other.gameObject.CompareTag(this.tag))
            {
                // Reached only when one tag contains the other but they differ; fighters with
                // identical tags keep normal physics between them.
                Physics2D.IgnoreCollision(other.collider, GetComponent<Collider2D>());
            }
        }
    }

    /// <summary>
    /// Linear scan; GetCloserFighterWithNoHeroAttackers uses it to skip opponents already engaged
    /// by a hero.
    /// </summary>
    public bool HasHeroAttackers()
    {
        for (int i = 0; i < _attackers.Count; i++)
        {
            if (_attackers[i] is Hero)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Public hook that forwards to the subclass's MakeDamage.
    /// </summary>
    public void OnMakeDamageFrameCallback()
    {
        MakeDamage();
    }

    /// <summary>
    /// Forwards to CheckEndOfAttackState, which returns the fighter to waiting or searching.
    /// </summary>
    public void OnFinishAttackAnimationFrameCallback()
    {
        EndAttackAnimation();
    }

    /// <summary>
    /// AI, parameter update and death check run only while Playing and alive. Velocity is zeroed on
    /// every call regardless, so velocity left by collisions does not carry over to the next call.
    /// </summary>
    public void UpdateMethod()
    {
        if (_gameBattleManagerInstance.State == GameBattleManager.GameBattleState.Playing && _currentState != null)
        {
            UpdateAI();
            UpdateParameters();
            CheckLifeState();

        }
        _rigidbody2d.velocity = _vectorZero;
    }

    /// <summary>
    /// Requires a non-null _attackerAimed. It turns the sprite toward the target, fires the Attack
    /// trigger and lets the subclass decide about sound.
    /// </summary>
    public void BeginAttackingOpponent()
    {
        _spriteControl.LookAtGoal(_attackerAimed.MyTransform.position);
        BeginAttackAnimation();
        PlayAttackSoundIfNeeded();
    }

    public void SetIdleAnimationTo(bool isIdle)
    {
        _spriteControl.SelfAnimator.SetBool("Idle", isIdle);
    }

    /// <summary>
    /// When FindOpponent returns a fighter, the state switches to approaching, then the target is
    /// stored, recorded locally and broadcast so the opponent records this fighter too. Without an
    /// opponent the fighter heads for base and checks for the offensive area or the enemy base.
    /// </summary>
    public void SearchOpponent()
    {
        var opponent = FindOpponent();
        if (opponent != null)
        {
            ChangeState(AIManager.Instance.ApproachingState);
            BeginAttack(opponent);
            AddAttacker(opponent);
            GameBattleManager.Instance.NotifyBeginAttack(this, opponent.GetInstanceID());
        }
        else
        {
            MoveToBase();
            HasReachedOffensiveArea();
        }
    }

    /// <summary>
    /// Requires a target; HasReachedOffensiveArea can stop the game even while approaching.
    /// </summary>
    public void ApproachOpponent()
    {
        _spriteControl.LookAtGoal(_attackerAimed.MyTransform.position);
        MoveToAttacker();
        HasReachedOffensiveArea();
    }

    /// <summary>
    /// Changes to the same state are ignored, so EnterState runs only on real transitions; a null
    /// state is stored without any callback.
    /// </summary>
    public void ChangeState(FighterState newState)
    {
        if (_currentState == newState)
        {
            return;
        }

        _currentState = newState;

        if (_currentState != null)
        {
            newState.EnterState(this);
        }
    }

    public virtual void OnSpawn() { }

    #region protected methods
    protected virtual void AddListeners()
    {
        // Each handler is removed before it is added, so enabling a pooled fighter many times
        // still leaves a single subscription.
        _gameBattleManagerInstance.OnBeginAttack -= OnBeginAttackHandler;
        _gameBattleManagerInstance.OnBeginAttack += OnBeginAttackHandler;
        _gameBattleManagerInstance.OnEndAttack -= OnEndAttackHandler;
        _gameBattleManagerInstance.OnEndAttack += OnEndAttackHandler;
        _gameBattleManagerInstance.OnPause -= OnPauseEventHandler;
        _gameBattleManagerInstance.OnPause += OnPauseEventHandler;
        _gameBattleManagerInstance.OnUnpause -= OnUnpauseEventHandler;
        _gameBattleManagerInstance.OnUnpause += OnUnpauseEventHandler;
    }

    protected virtual void RemoveListeners()
    {
        // Skips unsubscribing when no manager instance was cached.
        if (_gameBattleManagerInstance != null)
        {
            _gameBattleManagerInstance.OnBeginAttack -= OnBeginAttackHandler;
            _gameBattleManagerInstance.OnEndAttack -= OnEndAttackHandler;
            _gameBattleManagerInstance.OnPause -= OnPauseEventHandler;
            _gameBattleManagerInstance.OnUnpause -= OnUnpauseEventHandler;
        }
    }

    /// <summary>
    /// Repeats UpdateMethod's Playing and state check, so overrides and other callers get the same
    /// guard.
    /// </summary>
    protected virtual void UpdateAI()
    {
        if (_gameBattleManagerInstance.State == GameBattleManager.GameBattleState.Playing && _currentState != null)
        {
            _currentState.UpdateState(this);
        }
    }

    /// <summary>
    /// Adds HP from two sources per fixed step, both scaled by _initialHP. Instant healing adds
    /// value × fixedDeltaTime × initialHP; 0.5 with a 0.02 s step and 100 HP gives +1 per step.
    /// Each life zone the fighter is inside adds value × initialHP / Duration per second, so a full
    /// Duration changes HP by value × initialHP. For example, −0.3, 200 HP, 3 s and a 0.02 s step
    /// give −0.4 per step. The sign of each value selects poison or healing visuals.
    /// </summary>
    protected void ApplyPowerups(float healingModifierValue, Queue<FighterEffectOverTimePowerUpInfo> lifeZoneModifierValuesQueue, bool useHeroValue)
    {
        if (_currentState != null)
        {
            // Player Instant Healing
            _hp += healingModifierValue * Time.fixedDeltaTime * _initialHP;
        }

        // LifeArea modifier
        if (lifeZoneModifierValuesQueue.Count > 0 && _currentState != null)
        {
            // Flags are OR-ed across all zones the fighter is inside, so overlapping zones of
            // opposite sign trigger the mixed glow; a zero value sets neither flag.
            var enteredPoisonPondLastFrame = false;
            var enteredHealingPondLastFrame = false;

            foreach (var lifeZoneModifierValue in lifeZoneModifierValuesQueue)
            {
                if (Vector2.Distance(_myTransform.position, lifeZoneModifierValue.Position) <= lifeZoneModifierValue.Area)
                {
                    var modifierValue = useHeroValue ? lifeZoneModifierValue.ValueOnHeroes : lifeZoneModifierValue.ValueOnUnits;
                    _hp += modifierValue * _initialHP / lifeZoneModifierValue.Duration * Time.fixedDeltaTime;
                    enteredPoisonPondLastFrame |= (modifierValue < 0f);
                    enteredHealingPondLastFrame |= (modifierValue > 0f);
                }
            }
            CheckPondsState(enteredPoisonPondLastFrame, enteredHealingPondLastFrame);
        }
        else
        {
            // With no queued zones or no state, any pond glow is switched off.
            ExitPoisonPondIfNeeded();
            ExitHealingPondIfNeeded();
        }
        // The clamp runs after all additions, keeping HP within [0, _maxHp] at this point.
        _hp = Mathf.Clamp(_hp, 0, _maxHp);
    }

    /// <summary>
    /// Chooses among the poison, healing and combined glows. While both apply, the single glows are
    /// hidden and the combined one is shown, only on the first frame of overlap. Leaving the
    /// overlap resets both single flags, so the Enter calls below switch the correct single glow
    /// back on during the same call.
    /// </summary>
    private void CheckPondsState(bool poisonPondEnter, bool healingPondEnter)
    {
        if (poisonPondEnter && healingPondEnter)
        {
            if (!_mixedPoisonAndHealingEnabled)
            {
                _mixedPoisonAndHealingEnabled = true;
                _spriteControl.DisablePondAnim(PondFXName);
                _spriteControl.DisablePondAnim(HealingFXName);
                _spriteControl.EnablePondAnim(HealingAndPondFXName, BattleData.Instance.MixedPondAndHealingGlowColors);
            }
            return;
        }

        if (_mixedPoisonAndHealingEnabled)
        {
            _mixedPoisonAndHealingEnabled = false;
            _healthEnabled = _poisonPondEnabled = false;
            _spriteControl.DisablePondAnim(HealingAndPondFXName);
        }

        if (poisonPondEnter)
        {
            EnterPoisonPondIfNeeded();
        }
        else
        {
            ExitPoisonPondIfNeeded();
        }

        if (healingPondEnter)
        {
            EnterHealingPondIfNeeded();
        }
        else
        {
            ExitHealingPondIfNeeded();
        }
    }

    /// <summary>
    /// After the damage reaction, this fighter moves to ending-attack. Each attacker that is
    /// waiting or ending its own attack and still aims at this fighter is sent back to attacking;
    /// attackers mid-swing are left alone.
    /// </summary>
    protected void EndDamageAnimation()
    {
        ChangeState(AIManager.Instance.EndingAttackState);

        // Begin others attack
        for (int i = 0; i < AttackersCount; i++)
        {
            if (_attackers[i].CurrentState == AIManager.Instance.WaitingState ||
                _attackers[i].CurrentState == AIManager.Instance.EndingAttackState)
            {
                if (_attackers[i].AttackerAimed != null && _attackers[i]._attackerAimed == this)
                {
                    _attackers[i].ChangeState(AIManager.Instance.AttackingOpponentState);
                }
            }
        }
    }

    protected void EndAttackAnimation()
    {
        CheckEndOfAttackState();
    }

    /// <summary>
    /// Resets per-use state for a reused object: target, pairings, offensive flag and pond flags;
    /// the poison glow is hidden without checking any flag.
    /// </summary>
    protected virtual void Init()
    {
        _attackerAimed = null;
        _attackers.Clear();
        _reachedOffensiveArea = false;
        _poisonPondEnabled = false;
        _mixedPoisonAndHealingEnabled = false;

        _reachDist = 1.5f;

        // Cacheing
        _myTransform = transform;
        // Each spawn picks a fresh random midpoint as the base target.
        _targetPosition = _gameBattleManagerInstance.GetMidRandomPos;
        OnPoisonPondExit();
    }

    /// <summary>
    /// The z of the copy is overwritten so only x and y matter. The result is true only after the
    /// offensive area was reached and within _reachDist: target (0,10), position (0,9) and 1.5 give
    /// distance 1, so true.
    /// </summary>
    protected bool IsOffensiveBase(Vector3 pos)
    {
        pos.z = _targetPosition.z;
        return _reachedOffensiveArea && (_targetPosition - pos).magnitude < _reachDist ? true : false;
    }

    /// <summary>
    /// Same test with a fixed radius of 2; NotEnoughAttackers uses it to lift the attacker limit
    /// near the base.
    /// </summary>
    protected bool IsBaseDistanceIAKillAll(Vector3 pos)
    {
        pos.z = _targetPosition.z;
        return _reachedOffensiveArea && (_targetPosition - pos).magnitude < 2f ? true : false;
    }

    /// <summary>
    /// Clearing the state stops further AI updates and makes FindNearestOpponent skip this fighter.
    /// </summary>
    protected virtual void Dead()
    {
        _currentState = null;

        // Throttle the dead sound when several units die at nearly the same time
        if (Time.unscaledTime - _timeLastDeadSound > 0.08f)
        {
            // Unscaled time keeps the 0.08 s throttle independent of time scale.
            _timeLastDeadSound = Time.unscaledTime;
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(ClashOfClickers.Sounds.AudioUnitExplosion, UnityEngine.Random.Range(0.7f, 1f), 0, UnityEngine.Random.Range(0.7f, 1.3f));
        }

        // Hides the poison glow on death.
        OnPoisonPondExit();
    }

    public bool HasAttackerAimed()
    {
        return _attackerAimed != null;
    }

    /// <summary>
    /// Fighters with HP at or below zero are left in their current state.
    /// </summary>
    public void TryToAttackAnother()
    {
        if (_hp > 0)
        {
            ChangeState(AIManager.Instance.SearchingState);
        }
    }

    public void MoveToAttacker()
    {
        Move(_attackerAimed.transform.position);
    }

    protected virtual bool CanAttack()
    {
        return _attackerAimed != null;
    }

    /// <summary>
    /// Plain subtraction; HP may go negative, and CheckLifeState detects that.
    /// </summary>
    protected void ApplyDamage(float damage)
    {
        _hp -= damage;
    }

    /// <summary>
    /// Final damage = (D + bonus − defense) × target factor, with each affinity checked in its own
    /// direction. For example, D 10 with DamageModifier 0.5 and attacker affinity gives a bonus of
    /// 5. DefenseModifier 0.2 with defender affinity then removes 0.2 × 15 = 3, leaving 12 times
    /// GetModifyDamageFactor.
    /// </summary>
    protected void ApplyDamageToUnit(Fighter attackedFighter)
    {
        float unitDamage = Damage;

        // Calcular damage modifier
        float unitDamageModifier = UserManager.Instance.ArquetypeAffinity(Arquetype, attackedFighter.Arquetype) ? Damage * DamageModifier : 0;

        // Calcular defense modifier del que recibe el dmg
        float unitDefenseModifier = UserManager.Instance.ArquetypeAffinity(attackedFighter.Arquetype, Arquetype) ? attackedFighter.DefenseModifier * (unitDamage + unitDamageModifier) : 0;

        // En base a unitDamage, DamageModifier y DefenseModifier del que recibe el dmg, calcular
        // el damage final
        float finalDamage = (unitDamage + unitDamageModifier - unitDefenseModifier) * attackedFighter.GetModifyDamageFactor(this);

        // Inliger al attackedFighter el damage
        attackedFighter.ApplyDamage(finalDamage);
    }

    /// <summary>
    /// Walks every list in candidates and keeps a running best by passing it, with each eligible
    /// candidate, to condition. A candidate is eligible when it passes NotEnoughAttackers and has a
    /// state. The result is null when none qualify or condition returns null.
    /// </summary>
    protected Fighter FindNearestOpponent(Vector3 targetPos, Func<Fighter, Fighter, Vector3, Fighter> condition,
        params List<Fighter>[] candidates)
    {
        Fighter nearestFighter = null;

        for (int i = 0; i < candidates.Length; i++)
        {
            int candidatesSize = candidates[i].Count;
            Vector3 opponentPos;

            for (int k = 0; k < candidatesSize; k++)
            {
                opponentPos = candidates[i][k].MyTransform.position;

                if (NotEnoughAttackers(candidates[i][k]) && candidates[i][k].CurrentState != null)
                {
                    nearestFighter = condition(nearestFighter, candidates[i][k], targetPos);
                }
            }
        }

        return nearestFighter;
    }

    // Two conditions must be satisfied to interprete candidate as "not enough attackers"
    // 1) IF there is at least one warrior availabe AND candidate is warrior ELSE return true
    // 2) IF candidate is warrior AND candidateAttackers < maxAttackers OR warriors dont have possible attackers
    protected bool NotEnoughAttackers(Fighter fighter)
    {
        // Heroes are always eligible and warriors only below this fighter's MaxAttackers. Any
        // opponent becomes eligible once no warrior opponent is left to spawn or this fighter is
        // within 2 units of its base target.
        return (fighter is Hero ||
            (fighter is Warrior && fighter.AttackersCount < MaxAttackers) ||
                NoWarriorOpponentToSpawn() || IsBaseDistanceIAKillAll(_myTransform.position));
    }

    /// <summary>
    /// Prefers fewer attackers, then the smaller squared distance to targetPos, which orders the
    /// same as real distance without a square root. Ties go to fighter2; one attacker at distance 3
    /// beats two attackers at distance 1.
    /// </summary>
    protected Fighter GetCloserFighter(Fighter fighter1, Fighter fighter2, Vector3 targetPos)
    {
        if (fighter1 == null)
        {
            return fighter2;
        }

        float dist2F1 = (fighter1.MyTransform.position - targetPos).sqrMagnitude;
        float dist2F2 = (fighter2.MyTransform.position - targetPos).sqrMagnitude;
        int f1Attackers = fighter1.AttackersCount;
        int f2Attackers = fighter2.AttackersCount;


        if (f1Attackers == f2Attackers)
        {
            return dist2F1 < dist2F2 ? fighter1 : fighter2;
        }

        return f1Attackers < f2Attackers ? fighter1 : fighter2;
    }

    /// <summary>
    /// Prefers the candidate in the searching state; when both or neither are searching,
    /// GetCloserFighter decides.
    /// </summary>
    protected Fighter GetCloserFighterWithWalkingPreference(Fighter fighter1, Fighter fighter2, Vector3 targetPos)
    {
        if (fighter1 == null)
        {
            return fighter2;
        }

        bool f1IsInSearchingState = fighter1.CurrentState == AIManager.Instance.SearchingState;
        bool f2IsInSearchingState = fighter2.CurrentState == AIManager.Instance.SearchingState;

        if (f1IsInSearchingState == f2IsInSearchingState)
        {
            return GetCloserFighter(fighter1, fighter2, targetPos);
        }

        return f2IsInSearchingState ? fighter2 : fighter1;
    }

    /// <summary>
    /// Picks the fighter with fewer attackers and breaks ties by distance through GetCloserFighter.
    /// </summary>
    protected Fighter GetCloserFighterWithLessAttackers(Fighter fighter1, Fighter fighter2, Vector3 targetPos)
    {
        if (fighter1 == null)
        {
            return fighter2;
        }

        int f1Attackers = fighter1.AttackersCount;
        int f2Attackers = fighter2.AttackersCount;

        if (f1Attackers == f2Attackers)
        {
            return GetCloserFighter(fighter1, fighter2, targetPos);
        }

        return f1Attackers < f2Attackers ? fighter1 : fighter2;
    }

    /// <summary>
    /// Avoids candidates already attacked by a hero. With no best yet, fighter2 is taken only if
    /// hero-free. When both are hero-free the closer one wins and when one is, that one wins. When
    /// both are engaged the result is null, so FindNearestOpponent's running best restarts from
    /// null.
    /// </summary>
    protected Fighter GetCloserFighterWithNoHeroAttackers(Fighter fighter1, Fighter fighter2, Vector3 targetPos)
    {
        if (fighter1 == null)
        {
            return fighter2.HasHeroAttackers() ? null : fighter2;
        }

        bool f1HasHeroAttackers = fighter1.HasHeroAttackers();
        bool f2HasHeroAttackers = fighter2.HasHeroAttackers();


        if (f1HasHeroAttackers == false && f1HasHeroAttackers == f2HasHeroAttackers)
        {
            return GetCloserFighter(fighter1, fighter2, targetPos);
        }

        return !f1HasHeroAttackers ? fighter1 : (!f2HasHeroAttackers ? fighter2 : null);
    }

    /// <summary>
    /// Stores the target only; callers such as AttackNewFighter and SearchOpponent record the
    /// pairing and broadcast it.
    /// </summary>
    public void BeginAttack(Fighter other)
    {
        _attackerAimed = other;
    }

    protected void BeginAttackAnimation()
    {
        _spriteControl.SelfAnimator.SetTrigger("Attack");
    }

    /// <summary>
    /// Clears the target. A fighter still attacking or ending its attack finishes first and reaches
    /// searching later through CheckEndOfAttackState.
    /// </summary>
    protected void EndAttack()
    {
        _attackerAimed = null;

        if (!IsInMiddleOfAttack())
        {
            ChangeState(AIManager.Instance.SearchingState);
        }
    }

    /// <summary>
    /// The Contains check keeps each fighter once, since the same pair can be announced from both
    /// sides.
    /// </summary>
    public void AddAttacker(Fighter other)
    {
        if (!_attackers.Contains(other))
        {
            _attackers.Add(other);
        }
    }

    protected void RemoveAttacker(Fighter other)
    {
        _attackers.Remove(other);
    }

    /// <summary>
    /// Shows the poison glow only on the transition into poison.
    /// </summary>
    private void EnterPoisonPondIfNeeded()
    {
        if (!_poisonPondEnabled)
        {
            _poisonPondEnabled = true;
            OnPoisonPondEnter();
        }
    }

    protected void OnPoisonPondEnter()
    {
        _spriteControl.EnablePondAnim(PondFXName, BattleData.Instance.PondGlowColors);
    }

    private void ExitPoisonPondIfNeeded()
    {
        if (_poisonPondEnabled)
        {
            _poisonPondEnabled = false;
            OnPoisonPondExit();
        }
    }

    protected void OnPoisonPondExit()
    {
        _spriteControl.DisablePondAnim(PondFXName);
    }

    private void EnterHealingPondIfNeeded()
    {
        if (!_healthEnabled)
        {
            _healthEnabled = true;
            OnHealthEnter();
        }
    }

    /// <summary>
    /// Overridable; the base version only shows the healing glow.
    /// </summary>
    protected virtual void OnHealthEnter()
    {
        _spriteControl.EnablePondAnim(HealingFXName, BattleData.Instance.HealingGlowColors);
    }

    private void ExitHealingPondIfNeeded()
    {
        if (_healthEnabled)
        {
            _healthEnabled = false;
            OnHealthExit();
        }
    }

    protected virtual void OnHealthExit()
    {
        _spriteControl.DisablePondAnim(HealingFXName);
    }

    /// <summary>
    /// Making the body kinematic freezes its physics response during pause; velocity is cleared in
    /// either case.
    /// </summary>
    public void StopRigibody(bool stop)
    {
        _rigidbody2d.isKinematic = stop;
        _rigidbody2d.velocity = _vectorZero;
    }

    /// <summary>
    /// Sets and records the target, then broadcasts so the opponent's OnBeginAttackHandler records
    /// this fighter as well.
    /// </summary>
    protected void AttackNewFighter(Fighter fighter)
    {
        BeginAttack(fighter);
        AddAttacker(fighter);
        _gameBattleManagerInstance.NotifyBeginAttack(this, fighter.GetInstanceID());
    }

    /// <summary>
    /// Always passes through waiting, running its EnterState, and moves on to attacking only when
    /// CanAttack allows, which subclasses may narrow.
    /// </summary>
    protected void StartBattlePositioning()
    {
        ChangeState(AIManager.Instance.WaitingState);

        if (CanAttack())
        {
            ChangeState(AIManager.Instance.AttackingOpponentState);
        }
    }

    /// <summary>
    /// Distance in the XY plane; the Vector2 cast drops z.
    /// </summary>
    protected float GetDistanceWithFighter(Fighter fighter)
    {
        return ((Vector2)(_myTransform.position - fighter.MyTransform.position)).magnitude;
    }

    /// <summary>
    /// One-off change of lifeModifier × initialHP inside the area; 0.25 with 80 initial HP adds 20,
    /// with no clamp here.
    /// </summary>
    protected void ApplyInstantLifeModifierIfNecessary(FighterEffectPowerUpInfo powerUpInfo, float lifeModifier)
    {
        if (Vector2.Distance(_myTransform.position, powerUpInfo.Position) <= powerUpInfo.Area)
        {
            _hp += lifeModifier * _initialHP;
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Notifies every paired fighter before clearing, so their handlers drop this fighter and may
    /// look for new targets.
    /// </summary>
    private void RemoveAllAttackers()
    {
        for (int i = 0; i < _attackers.Count; i++)
        {
            _gameBattleManagerInstance.NotifyEndAttack(this, _attackers[i].GetInstanceID());
        }

        _attackers.Clear();
    }

    private bool HasAttackers()
    {
        return _attackers.Count > 0;
    }

    /// <summary>
    /// Only the addressed fighter reacts. If it has no pairings and is not mid-attack, it turns to
    /// approach and targets the sender; in every case the sender is recorded.
    /// </summary>
    private void OnBeginAttackHandler(Fighter sender, AttackEventArgs e)
    {
        if (GetInstanceID() == e.WarriorID)
        {
            if (!HasAttackers() && !IsInMiddleOfAttack())
            {
                ChangeState(AIManager.Instance.ApproachingState);
                BeginAttack(sender);
            }

            AddAttacker(sender);
        }
    }

    /// <summary>
    /// Ends its own attack when the sender was its target or it had none, then removes the sender
    /// from its pairings.
    /// </summary>
    private void OnEndAttackHandler(Fighter sender, AttackEventArgs e)
    {
        if (GetInstanceID() == e.WarriorID)
        {
            if (_attackerAimed == null || _attackerAimed == sender)
            {
                EndAttack();
            }
            RemoveAttacker(sender);
        }
    }

    /// <summary>
    /// On death, it releases its own target with a notification, then notifies and clears all
    /// pairings, then calls Dead, whose null state keeps this from running twice.
    /// </summary>
    private void CheckLifeState()
    {
        if (_hp <= 0 && _currentState != null)
        {
            if (HasAttackerAimed())
            {
                _gameBattleManagerInstance.NotifyEndAttack(this, _attackerAimed.GetInstanceID());
                _attackerAimed = null;
            }
            RemoveAllAttackers();
            Dead();
        }
    }

    private void OnPauseEventHandler(object sender, EventArgs e)
    {
        // Freezes the body while the game is paused.
        StopRigibody(true);
    }

    private void OnUnpauseEventHandler(object sender, EventArgs e)
    {
        StopRigibody(false);
    }

    /// <summary>
    /// After an attack animation it returns to waiting, and searches again only if the target was
    /// lost in the meantime.
    /// </summary>
    private void CheckEndOfAttackState()
    {
        if (_currentState != null)
        {
            ChangeState(AIManager.Instance.WaitingState);

            if (!HasAttackerAimed())
                TryToAttackAnother();
        }
    }
    #endregion

    #region Utility methods
    /// <summary>
    /// Collisions and begin-attack events leave a fighter's target alone while it is attacking or
    /// ending an attack.
    /// </summary>
    public bool IsInMiddleOfAttack()
    {
        return _currentState == AIManager.Instance.AttackingOpponentState ||
            _currentState == AIManager.Instance.EndingAttackState;
    }

    /// <summary>
    /// On the first arrival in the offensive area it sets a goal and notifies the manager once.
    /// Later, reaching _targetPosition within _reachDist stops the game and lets the subclass end
    /// the battle; only one branch runs per call.
    /// </summary>
    private void HasReachedOffensiveArea()
    {
        if (!_reachedOffensiveArea && IsOffensiveArea(_myTransform.position))
        {
            SetGoalPosition();
            _reachedOffensiveArea = true;
            _gameBattleManagerInstance.NotifyReachedOffensiveArea(this);
        }
        else if (_reachedOffensiveArea && IsOffensiveBase(_myTransform.position))
        {
            // Security variable
            _currentState = null;
            Singleton<GameBattleManager>.Instance.StopGame();
            EndedBattle();
        }
    }
    #endregion

    #region methods to Override
    /// <summary>
    /// Team-specific behaviour supplied by subclasses: movement, area and base tests, opponent
    /// lists, sound, damage factor and targeting.
    /// </summary>
    public abstract void EnableDamageAnimation(float duration);
    protected abstract void UpdateParameters();
    protected abstract void Move(Vector3 target);
    protected abstract void MakeDamage();
    public abstract void MoveToBase();
    protected abstract bool IsDefenseArea(Vector3 pos);
    protected abstract bool IsOffensiveArea(Vector3 pos);
    protected abstract Vector3 GetDefenseBase();
    protected abstract Vector3 GetOffensiveBase();
    protected abstract List<Fighter> GetAllWarriorOpponentSpawned();
    protected abstract List<Fighter> GetAllHeroOpponentSpawned();
    protected abstract bool NoWarriorOpponentToSpawn();
    protected abstract void EndedBattle();
    protected abstract void PlayAttackSoundIfNeeded();
    protected abstract float GetModifyDamageFactor(Fighter attacker);
    public abstract Fighter FindOpponent();
    protected abstract void SetGoalPosition();
    #endregion
}
