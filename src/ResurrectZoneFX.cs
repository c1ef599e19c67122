/*
 * Shows a resurrect zone whose sprites pulse in alpha until the spawn manager for the matching
 * side reports a resurrection at this exact position. After that it fades out and returns itself
 * to the pool. Init picks the allied or enemy spawn manager from isPlayer, subscribes the handler,
 * chooses the pool type and calls InitEffects. InitEffects starts particle emission and an endless
 * coroutine that steps every AlphaAnimation once per frame. The handler stops that loop and runs
 * StartOutTransition. StartOutTransition stops emission, records each sprite's current alpha,
 * fades the sprites to zero over _pondDissappearTime and then calls OnFXFinished.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using System;
using System.Collections;
using UnityEngine;

public class ResurrectZoneFX : PowerUpFX
{
    [Serializable]
    public class AlphaAnimation
    {
        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        [SerializeField]
        private float _animationDurationInSeconds;

        [SerializeField]
        private AnimationCurve _animationCurve;

        private Color _cachedColor;
        private float _currentTime;

        public void Update()
        {
            _currentTime += Time.deltaTime;
            // The modulo wraps the time so the curve loops. With a duration of 2, a time of 2.1
            // becomes 0.1, and the curve is read at 0.05.
            _currentTime %= _animationDurationInSeconds;

            SetAlpha(_animationCurve.Evaluate(_currentTime / _animationDurationInSeconds));
        }

        public float CurrentAlpha => _spriteRenderer.color.a;

        public void SetAlpha(float alpha)
        {
            _cachedColor = _spriteRenderer.color;
            _cachedColor.a = alpha;

            _spriteRenderer.color = _cachedColor;
        }
    }

    [SerializeField]
    private ParticleSystem _spawnParticleSystem;

    private ParticleSystem.EmissionModule _particleEmission;
    private Color _cachedColor;

    [SerializeField]
    private AlphaAnimation[] _animations;

    private float _secondsPassedSinceStart;

    [SerializeField]
    private float _pondDissappearTime = 1f;
    private PoolObjType _poolObjectType;
    private float[] _spriteRenderersInitialAlpha;
    private float time;

    private void Update()
    {
        UpdateParticles();
    }

    public override void Init(bool isPlayer, int deckInd, FXPowerUpsSpawnManager fxPowerUpsSpawnManager, Transform transform)
    {
        base.Init(isPlayer, deckInd, fxPowerUpsSpawnManager, transform);
        
        // The array is allocated again on every Init, so it matches _animations and starts with
        // all zeros.
        _spriteRenderersInitialAlpha = new float[_animations.Length];

        if (isPlayer)
        {
            _spawnManager = Singleton<GameBattleManager>.Instance.AlliesSpawnManager;
        }
        else
        {
            _spawnManager = Singleton<GameBattleManager>.Instance.EnemiesSpawnManager;
        }

        // Removing the handler before adding it keeps a single subscription when a pooled instance
        // is initialised again.
        _spawnManager.OnResurrectedAllWarriorsSpawn -= OnResurrectedAllWarriorsHandler;
        _spawnManager.OnResurrectedAllWarriorsSpawn += OnResurrectedAllWarriorsHandler;

        _poolObjectType = isPlayer ? PoolObjType.ResurrectFXAlly : PoolObjType.ResurrectFXEnemy;

        InitEffects();
    }

    private WarriorSpawnManager _spawnManager;

    private void OnResurrectedAllWarriorsHandler(Vector2 areaPosition)
    {
        // Only the zone whose x and y exactly equal the reported area reacts, and z is ignored.
        if (areaPosition == (Vector2)transform.position)
        {
            // Unsubscribing here means a later report cannot restart the fade.
            _spawnManager.OnResurrectedAllWarriorsSpawn -= OnResurrectedAllWarriorsHandler;
            StopAllCoroutines();
            StartCoroutine(StartOutTransition());
        }
    }


    protected override void InitEffects()
    {
        _particleEmission = _spawnParticleSystem.emission;
        _particleEmission.enabled = true;
        _secondsPassedSinceStart = 0;
        // The initial-alpha array is still all zeros at this point, so lerping at 0 gives 0 and
        // every sprite starts fully transparent.
        ChangeSpriteAlpha(0);
        StartCoroutine(UpdateAnimations());
    }

    private void OnPondIntroFinished()
    {
        _particleEmission.enabled = false;
    }

    private IEnumerator UpdateAnimations()
    {
        while (true)
        {
            // Yielding first means the animations first advance on the frame after InitEffects.
            yield return null;
            foreach (var animation in _animations)
            {
                animation.Update();
            }
        }
    }

    private IEnumerator StartOutTransition()
    {
        time = 0;
        OnPondIntroFinished();
        for (int i = 0; i < _animations.Length; i++)
        {
            // Captures wherever the pulsing left each sprite, so the fade starts without a jump.
            _spriteRenderersInitialAlpha[i] = _animations[i].CurrentAlpha;
        }

        while (time < _pondDissappearTime)
        {
            // With a 1 s disappear time, at 0.25 s each sprite shows 75% of its captured alpha.
            ChangeSpriteAlpha(time / _pondDissappearTime);
            time += Time.deltaTime;
            yield return null;
        }

        // The loop can end before the ratio reaches 1, so this call forces every sprite to zero
        // alpha before release.
        ChangeSpriteAlpha(1);
        OnFXFinished(_poolObjectType);
    }

    private void ChangeSpriteAlpha(float lerpTime)
    {
        for (int i = 0; i < _animations.Length; i++)
        {
            _animations[i].SetAlpha(Mathf.Lerp(_spriteRenderersInitialAlpha[i], 0, lerpTime));
        }
    }
}
