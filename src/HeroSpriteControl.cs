/*
 * Drives a hero drawn by two DragonBone armatures, one facing back and one facing front, each with
 * its own animator. Only one of them is shown at a time. Awake gives all renderers of an armature
 * one shared material instance, so flash values written through a single cached renderer tint that
 * whole armature. Death and damage glows animate those values with coroutines, and the pond effect
 * registers a color callback with PondMaskController. The selected animator decides which
 * armature, material and death particle point are used.
 */
using DragonBone;
using UnityEngine;
using System.Collections;
using System;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

public class HeroSpriteControl : SpriteControl
{


    [Header("Animator")]

    [SerializeField]
    private Animator _backAnimator;
    public Animator FrontAnimator { get => _frontAnimator; set => _frontAnimator = value; }
    [SerializeField]
    private Animator _frontAnimator;

    public Animator BackAnimator { get => _backAnimator; set => _backAnimator = value; }

    [Header("Dragon Bone")]
    [SerializeField]
    private DragonBoneArmature _backDragonBones;
    public DragonBoneArmature BackDragonBones { get => _backDragonBones; set => _backDragonBones = value; }

    [SerializeField]
    private DragonBoneArmature _frontDragonBones;
    public DragonBoneArmature FrontDragonBones { get => _frontDragonBones; set => _frontDragonBones = value; }

    [Header("Posición partículas")]
    [SerializeField]
    private Transform _backDeadParticlePosition;
    public Transform BackDeadParticlePosition { get => _backDeadParticlePosition; set => _backDeadParticlePosition = value; }
    [SerializeField]
    private Transform _frontDeadParticlePosition;
    public Transform FrontDeadParticlePosition { get => _frontDeadParticlePosition; set => _frontDeadParticlePosition = value; }

    [Header("Rarity-based settings")]
    [SerializeField]
    private GameObject _particleSystem1;
    public GameObject ParticleSystem1 { set => _particleSystem1 = value; }

    [SerializeField]
    private ParticleSystem _particleSystem2;
    public ParticleSystem ParticleSystem2 { set => _particleSystem2 = value; }

    [SerializeField]
    private SpriteRenderer _rarityShadow;
    public SpriteRenderer RarityShadow { get => _rarityShadow; set => _rarityShadow = value; }

    // Life glow animation
    private Renderer _cachedDragonBoneSlots;
    private Coroutine _deathAnimation;

    #region Monobehaviour methods

    protected override void Awake()
    {
        // The back armature is the default facing until ChangeAnimationDirection switches it.
        _selfAnimator = _backAnimator;
        _backAnimator.SetBool("Idle", false);
        _frontAnimator.SetBool("Idle", false);

        // Binda _spriteMeshMaterials
        Material mat = _frontDragonBones.GetComponentInChildren<Renderer>().material;
        // Passing true includes inactive slots, so slots that are switched on later also share the
        // material.
        Renderer[] slotImage = _frontDragonBones.gameObject.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < slotImage.Length; i++)
        {
            slotImage[i].sharedMaterial = mat;

            SpriteMesh mesh = slotImage[i].GetComponent<SpriteMesh>();
            if (mesh != null)
            {
                // SpriteMesh keeps its own atlas material reference, and it is pointed at the same
                // instance.
                mesh.atlasMat = mat;
            }
        }

        mat = _backDragonBones.GetComponentInChildren<Renderer>().material;
        slotImage = _backDragonBones.gameObject.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < slotImage.Length; i++)
        {
            slotImage[i].sharedMaterial = mat;

            SpriteMesh mesh = slotImage[i].GetComponent<SpriteMesh>();
            if (mesh != null)
            {
                mesh.atlasMat = mat;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_cachedDragonBoneSlots != null)
        {
            ResetSpriteGlow();
        }

        // Passing null skips the callback removal in PondMaskController and only resets the glow
        // values.
        DisablePondAnim(null);
    }

    void OnDisable()
    {
        // Unity stops this object's coroutines when it is disabled, so the handle is cleared here.
        // Otherwise EnableDeathGlow and EnableDamageGlow would stay blocked after the object is
        // reactivated.
        _deathAnimation = null;

        // Reset sprite glow
        if (_cachedDragonBoneSlots != null)
        {
            ResetSpriteGlow();
        }

        // Reset sprite pond
        DisablePondAnim(null);

        // Remove notifier
        if (Singleton<GameBattleManager>.Instance != null)
        {
            Singleton<GameBattleManager>.Instance.OnPause -= OnPauseEventHandler;
            Singleton<GameBattleManager>.Instance.OnUnpause -= OnUnpauseEventHandler;
        }
    }

    #endregion

    #region Public Methods

    public override Animator SelfAnimator
    {
        get
        {
            if (_selfAnimator == null)
            {
                // Falls back to the back animator whenever none is selected.
                _selfAnimator = _backAnimator;
            }

            return _selfAnimator;
        }
    }

    /// <summary>
    /// Flip X of _frontDragonBones and _backDragonBones
    /// </summary>
    /// <param name="flip"></param>
    public override void FlipX(bool flip)
    {
        // Acts only when the value changes. The back armature always gets the opposite value: flip
        // true gives front true and back false.
        if (_frontDragonBones.flipX != flip)
        {
            _frontDragonBones.flipX = flip;
            _backDragonBones.flipX = !flip;
        }
    }

    public override void EnableDeathGlow(Action<Fighter> callback, Fighter fighter)
    {
        // Start glow and alpha animation if it is not started
        if (_deathAnimation == null)
        {
            SetDragonBoneCache();
            SetDragonBoneGlowColor(TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.GlowAnimationColor);

            // Stops every coroutine on this component, including running damage flashes, so they
            // cannot overwrite the death glow values.
            StopAllCoroutines();
            _deathAnimation = StartCoroutine(DeathAnimation(callback, fighter));
        }
    }

    public override void EnableDamageGlow(Color color, float duration)
    {
        // The damage flash plays while no death animation is running.
        if (_deathAnimation == null)
        {
            SetDragonBoneCache();
            SetDragonBoneGlowColor(color);

            StartCoroutine(DamageAnimation(duration));
        }
    }

    public override void ResetSpriteGlow()
    {
        // After the cache is dropped, every glow setter does nothing until SetDragonBoneCache runs
        // again.
        SetDragonBoneGlowAmount(0);
        SetDragonBoneGlowAlpha(1);
        _cachedDragonBoneSlots = null;
    }

    public override Transform GetDeadParticlePosition()
    {
        // The front point is used only when the front animator is the selected one. In every other
        // case, including no selection, the back point is used.
        return _selfAnimator != _frontAnimator ? _backDeadParticlePosition : _frontDeadParticlePosition;
    }

    public override void EnablePondAnim(string poolObjType, ClashOfClickers.Managers.BattleData.MaskGlowColor[] maskGlowColorData)
    {
        SetDragonBoneCache();
        // From here the hero's flash color follows the mask colors that PondMaskController cycles
        // through. maskGlowColorData is not used in this method.
        Singleton<PondMaskController>.Instance.SetHeroSpriteControlCallback(poolObjType, SetDragonBoneGlowColor);
    }

    public override void DisablePondAnim(string poolObjectType)
    {
        SetDragonBoneGlowAlpha(0);
        ResetSpriteGlow();

        // RemoveHeroSpriteControlCallback indexes the dictionary directly. The IsMaskActive check
        // prevents a missing-key exception after the mask entry has been removed.
        if (poolObjectType != null && Singleton<PondMaskController>.Instance.IsMaskActive(poolObjectType))
        {
            Singleton<PondMaskController>.Instance.RemoveHeroSpriteControlCallback(poolObjectType, SetDragonBoneGlowColor);
        }
    }
    #endregion

    /// <summary>
    /// Set all the rarity-related visual settings
    /// </summary>
    public void SetRarityGraphics(int rarityIndex)
    {
        HeroAssetsManager.HeroFXSettings heroFXSettings = Singleton<HeroAssetsManager>.Instance.GetHeroFXSettings(rarityIndex);
        transform.localScale = Vector3.one * heroFXSettings.Scale;
        _particleSystem1.SetActive(heroFXSettings.ShouldEnableParticleSystem1);
        _particleSystem2.gameObject.SetActive(heroFXSettings.ShouldEnableParticleSystem2);
        // MainModule is a struct view of the particle system, so assigning through this copy still
        // changes the system.
        ParticleSystem.MainModule main = _particleSystem2.main;
        main.startColor = heroFXSettings.ParticleSystem2Color;
        _rarityShadow.sprite = heroFXSettings.RarityShadow;
    }

    /// <summary>
    /// Switch Active Dragon Bone for irl animations
    /// </summary>
    /// <param name="isBack"></param>
    protected override void ChangeAnimationDirection(bool isBack)
    {
        if (isBack)
        {
            // Switching to back requires the front armature to be the one currently shown.
            // Otherwise the call does nothing.
            if (!_frontAnimator.isActiveAndEnabled)
            {
                return;
            }

            // Copying Idle keeps the armature being shown in the same idle state as the one being
            // hidden.
            _backAnimator.SetBool("Idle", _frontAnimator.GetBool("Idle"));
            _selfAnimator = _backAnimator;
        }
        else
        {
            if (!_backAnimator.isActiveAndEnabled)
            {
                return;
            }
            _frontAnimator.SetBool("Idle", _backAnimator.GetBool("Idle"));
            _selfAnimator = _frontAnimator;
        }

        // Example: isBack true activates the back object and deactivates the front one.
        _backAnimator.gameObject.SetActive(isBack);
        _frontAnimator.gameObject.SetActive(!isBack);
    }

    // Glow handling

    /// <summary>
    /// Check and set dragon bone to update glow
    /// </summary>
    void SetDragonBoneCache()
    {
        // Takes the first renderer of the armature that matches the selected animator. Because
        // Awake made all its slots share one material, this single reference reaches every slot.
        _cachedDragonBoneSlots = _selfAnimator != _frontAnimator ? _backDragonBones.GetComponentInChildren<Renderer>() : _frontDragonBones.GetComponentInChildren<Renderer>();
    }

    void SetDragonBoneGlowColor(Color color)
    {
        if (_cachedDragonBoneSlots != null)
        {
            _cachedDragonBoneSlots.sharedMaterial.SetColor("_FlashColor", color);
            // The flash amount comes from the color's alpha, so a color with alpha 0 shows no
            // flash.
            _cachedDragonBoneSlots.sharedMaterial.SetFloat("_FlashAmount", color.a);
        }
    }

    void SetDragonBoneGlowAmount(float amount)
    {
        if (_cachedDragonBoneSlots != null)
        {
            _cachedDragonBoneSlots.sharedMaterial.SetFloat("_FlashAmount", amount);
        }
    }

    void SetDragonBoneGlowAlpha(float alpha)
    {
        if (_cachedDragonBoneSlots != null)
        {
            _cachedDragonBoneSlots.sharedMaterial.SetFloat("_FlashAlpha", alpha);
        }
    }

    /// <summary>
    /// Starts the glow and alpha animation
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    IEnumerator DeathAnimation(Action<Fighter> callback, Fighter fighter)
    {
        StartCoroutine(DeathGlowAnimation());
        StartCoroutine(DeathAlphaAnimation());

        // Each duration is its delay plus its animation time, and the wait uses the longer one.
        // Example: glow 0.5 + 1 = 1.5 s and alpha 0.2 + 2 = 2.2 s give a wait of 2.2 s.
        float glowAnimationDuration = TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.GlowAnimationDelaySeconds + TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.GlowAnimationSeconds;
        float alphaAnimationDuration = TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.AlphaAnimationDelaySeconds + TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.AlphaAnimationSeconds;
        yield return new WaitForSeconds(Mathf.Max(glowAnimationDuration, alphaAnimationDuration));

        yield return null;
        // Clearing the handle before the callback allows new death or damage glows to start
        // afterwards.
        _deathAnimation = null;

        // Disable the Material so that it goes back to its Prefab state
        SetDragonBoneGlowAmount(0);

        callback(fighter);
    }

    /// <summary>
    /// Starts the damage animation
    /// </summary>
    /// <param name="duration">Animation duration</param>
    /// <returns></returns>
    IEnumerator DamageAnimation(float duration)
    {
        float time = 0;
        float curveEvaluation = 0;
        while (time < duration)
        {
            // The curve is sampled at normalized time from 0 toward 1. With duration 0.5, at time
            // 0.25 it is evaluated at 0.5. The loop ends without a reset, leaving the last sampled
            // amount.
            curveEvaluation = TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.DamageColorCurve.Evaluate(time / duration);
            SetDragonBoneGlowAmount(curveEvaluation);

            time += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Glow animation coroutine
    /// </summary>
    /// <returns></returns>
    IEnumerator DeathGlowAnimation()
    {
        // Reset before the delay so that the flash starts from zero.
        SetDragonBoneGlowAmount(0);

        yield return new WaitForSeconds(TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.GlowAnimationDelaySeconds);

        float time = 0;
        float duration = TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.GlowAnimationSeconds;
        while (time < duration)
        {
            // Rises linearly from 0 toward 1 over GlowAnimationSeconds.
            SetDragonBoneGlowAmount(time / duration);

            time += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Alpha animation coroutine
    /// </summary>
    /// <returns></returns>
    IEnumerator DeathAlphaAnimation()
    {
        yield return new WaitForSeconds(TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.AlphaAnimationDelaySeconds);

        float time = 0;
        float duration = TaldeNor.DesignPatterns.Singleton<ClashOfClickers.Managers.BattleData>.Instance.AlphaAnimationSeconds;
        while (time < duration)
        {
            // Example: with a 2 s duration, the alpha at 0.5 s is 1 - 0.25 = 0.75.
            SetDragonBoneGlowAlpha(1 - time / duration);

            time += Time.deltaTime;
            yield return null;
        }
    }
}
