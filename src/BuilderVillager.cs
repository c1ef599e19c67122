/*
 * Animates a villager that reacts to taps on the builder screen's tap zone. Setup in OnEnableInit
 * runs only during Playing and subscribes OnTapZoneHandler to the static
 * BuilderScreenController.OnTapZone event. Each tap makes the villager dance with particles for
 * one second, after which UpdateIA returns to random idle animations. The static _villagersPraying
 * flag is shared by all villagers, so the looping prayer sound starts once on the first tap and
 * its fade starts once when the first villager goes idle.
 */
using ClashOfClickers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using ClashOfClickers.UI;
using UnityEngine;

public class BuilderVillager : BuilderUnits
{
    private GameObject _area;
    private float _animationBehaviourTime;
    private float _changeAnimationBehaviourTime;
    private float _timeToStartIdle;

    private Animator _selfAnimator;
    [SerializeField]
    private ParticleSystem _particles;

    [SerializeField]
    private RuntimeAnimatorController _backAnimatorController;
    [SerializeField]
    private RuntimeAnimatorController _frontAnimatorController;

    private ParticleSystem.EmissionModule _particlesEmission;

    private int _isDancingHash = Animator.StringToHash("isDancing");
    private int _meneoCabezaHash = Animator.StringToHash("Menea-Cabeza");
    private int _lookSomethingHash = Animator.StringToHash("LookSomething");
    private int _choiceHash = Animator.StringToHash("Choice");

    private static bool _villagersPraying;

    /// <summary>
    /// Needs _selfAnimator, which is only fetched when OnEnableInit ran during Playing; the front
    /// controller is used when facing the camera, the back one otherwise.
    /// </summary>
    public void SetVillagerFacingDirection(BuilderScreenView.FacingInfo facingInfo)
    {
        _selfAnimator.runtimeAnimatorController = facingInfo.ShouldFaceCamera ? _frontAnimatorController : _backAnimatorController;
        _spriteControl.FlipX(facingInfo.ShouldFlipX);
    }

    protected override void OnEnableInit()
    {
        base.OnEnableInit();

        // Setup runs only during the Playing builder state; enabling in another state leaves the
        // animator and particles as they were.
        if (GameBuilderManager.Instance.State == GameBuilderManager.GameBuilderState.Playing)
        {
            _area = GameBuilderManager.Instance.TapZone.gameObject;
            _unitSpeed = 0f;
            _reachDist = 0.2f;
            _selfAnimator = GetComponent<Animator>();
            _animationBehaviourTime = 0f;
            _changeAnimationBehaviourTime = Random.Range(1f, 3f);
            _timeToStartIdle = 0;
            _selfAnimator.SetBool(_isDancingHash, false);
            _particles.Play();
            _particlesEmission = _particles.emission;
            _particlesEmission.enabled = false;

            // Removing before adding keeps a single subscription when the villager is enabled more
            // than once.
            BuilderScreenController.OnTapZone -= OnTapZoneHandler;
            BuilderScreenController.OnTapZone += OnTapZoneHandler;
        }
    }

    protected override void UpdateIA()
    {
        // The tap countdown runs in fixed steps: at a 0.02 s step one second of dancing lasts 50
        // ticks, and after that idle logic runs every tick.
        _timeToStartIdle -= Time.fixedDeltaTime;
        if (_timeToStartIdle <= 0)
        {
            _particlesEmission.enabled = false;
            _selfAnimator.SetBool(_isDancingHash, false);
            _timeToStartIdle = 0;
            _animationBehaviourTime += Time.fixedDeltaTime;
            // The first idle change comes 1 to 3 s after enable, later ones every 2 to 5 s; the
            // int Random.Range(0, 2) yields 0 or 1.
            if (_animationBehaviourTime > _changeAnimationBehaviourTime)
            {
                if (UnityEngine.Random.value < 0.5f) { _selfAnimator.SetTrigger(_meneoCabezaHash); }
                else
                {
                    _selfAnimator.SetTrigger(_lookSomethingHash);
                    _selfAnimator.SetInteger(_choiceHash, UnityEngine.Random.Range(0, 2));
                }
                _animationBehaviourTime = 0;
                _changeAnimationBehaviourTime = UnityEngine.Random.Range(2f, 5f);
            }
            if (_villagersPraying)
            {
                _villagersPraying = false;
                AudioManager.Instance.StartFade(Sounds.AudioUnitDruidPray, 0f, 0.7f, true);
            }
        }
    }

    private void OnTapZoneHandler()
    {
        if (gameObject.activeInHierarchy)
        {
            _selfAnimator.SetBool(_isDancingHash, true);
            // Each tap restarts the one-second countdown, so repeated taps keep the villager
            // dancing.
            _timeToStartIdle = 1f;
            _particlesEmission.enabled = true;

            if (!_villagersPraying)
            {
                _villagersPraying = true;
                AudioManager.Instance.PlayAudio(Sounds.AudioUnitDruidPray, true);
            }
        }
    }

    /// <summary>
    /// The event is static, so without this the destroyed villager would stay subscribed.
    /// </summary>
    private void OnDestroy()
    {
        BuilderScreenController.OnTapZone -= OnTapZoneHandler;
    }
}
