/*
 * Shows ship parts chosen by the user's current evolve level and plays a glow animation when the
 * economy manager reports an evolve attempt. Init runs once: it subscribes to the evolve and reset
 * events, caches every child SpriteRenderer and applies the skin. ChangeShipSkin first deactivates
 * every part, then runs one entry of changeShipSkinForLevel and sets the banner sprite. During an
 * evolve, the coroutine puts the glow material on all cached renderers. It drives the glow over
 * time, swaps the skin once the peek time is reached, and then puts the default material back.
 */
using TaldeNor.DesignPatterns;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShipCustomizer : MonoBehaviour
{
    public GameObject parent;
    public GameObject spriteBaseBasic;
    public GameObject spriteHeadBasic;
    public GameObject spriteArmorBasic;
    public GameObject spriteFrontShieldBasic;
    public GameObject advanceShip01;
    public GameObject advanceShip02;
    public GameObject spriteFoam;
    public GameObject spriteBackShield;
    public GameObject spriteFlag;
    public GameObject spriteBanner;
    /// <summary>
    /// Index 0 is used below evolve 5. From evolve 5 on, the index steps once every three levels
    /// and wraps around the array.
    /// </summary>
    public Sprite[] spriteTypeOfBanners;
    public SpriteRenderer spriteRendererBanner;
    public Image imageBanner;
    private Sprite spriteCurrentBanner;
    private bool _init;
    
    /// <summary>
    /// Eight entries indexed by level. Entries 0 to 5 add parts cumulatively (foam and base, head,
    /// banner, both shields, flag, armor). Entries 6 and 7 replace the basic parts with
    /// advanceShip01 or advanceShip02. The entries only enable objects, so they rely on
    /// DesactiveAllElements running first.
    /// </summary>
    Action<ShipCustomizer>[] changeShipSkinForLevel = new Action<ShipCustomizer>[]
    {
        (s)=> { 
            s.spriteFoam.SetActive(true);
            s.spriteBaseBasic.SetActive(true);
        },
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBaseBasic.SetActive(true);
            s.spriteHeadBasic.SetActive(true);
        }),
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBaseBasic.SetActive(true);
            s.spriteHeadBasic.SetActive(true);
            s.spriteBanner.SetActive(true);
        }),

       
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBaseBasic.SetActive(true);
            s.spriteHeadBasic.SetActive(true);
            s.spriteBanner.SetActive(true);
            s.spriteFrontShieldBasic.SetActive(true);
            s.spriteBackShield.SetActive(true);
        }),
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBaseBasic.SetActive(true);
            s.spriteBanner.SetActive(true); 
            s.spriteHeadBasic.SetActive(true);
            s.spriteFrontShieldBasic.SetActive(true);
            s.spriteBackShield.SetActive(true);
            s.spriteFlag.SetActive(true);
        }),
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBaseBasic.SetActive(true);
            s.spriteHeadBasic.SetActive(true);
            s.spriteBanner.SetActive(true);
            s.spriteFrontShieldBasic.SetActive(true);
            s.spriteBackShield.SetActive(true);
            s.spriteFlag.SetActive(true);
            s.spriteArmorBasic.SetActive(true);
        }),
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBanner.SetActive(true);            
            s.spriteBackShield.SetActive(true);
            s.spriteFlag.SetActive(true);
            s.advanceShip01.SetActive(true);
        }),
        (s=>
        {
            s.spriteFoam.SetActive(true);
            s.spriteBanner.SetActive(true);
            s.spriteBackShield.SetActive(true);
            s.spriteFlag.SetActive(true);
            s.advanceShip02.SetActive(true);
        }),
    };
    private SpriteRenderer[] _shipRenderers;

    [SerializeField]
    private ShipEvolveAnimation _shipEvolveAnimation;

    public void Init()
    {
        if (!_init)
        {
            _init = true;
            // Removing each handler before adding it prevents a double subscription.
            Singleton<EconomyManager>.Instance.OnShipTryEvolve -= OnShipTryEvolveHandler;
            Singleton<EconomyManager>.Instance.OnShipTryEvolve += OnShipTryEvolveHandler;
            Singleton<EconomyManager>.Instance.OnShipReset -= OnShipResetHandler;
            Singleton<EconomyManager>.Instance.OnShipReset += OnShipResetHandler;
            // Passing true also collects inactive children, so parts that are currently hidden
            // still get the glow material during an evolve.
            _shipRenderers = parent.GetComponentsInChildren<SpriteRenderer>(true);
            ChangeShipSkin();
        }
    }

    private void OnEnable()
    {
        // Before Init has run, enabling does nothing.
        if (_init)
        {
            ChangeShipSkin();
        }
    }

    private void OnShipTryEvolveHandler(object sender, EventArgs e)
    {
        if (_init)
        {
            // The skin is not changed immediately; the coroutine swaps it partway through the
            // animation.
            StartCoroutine(EvolveShipAnimation());
        }
    }

    private void OnShipResetHandler(object sender, EventArgs e)
    {
        if (_init)
        {
            ChangeShipSkin();
        }
    }

    private void OnDestroy()
    {
        // During teardown the singleton may already be gone.
        if (Singleton<EconomyManager>.Instance != null)
        {
            Singleton<EconomyManager>.Instance.OnShipTryEvolve -= OnShipTryEvolveHandler;
            Singleton<EconomyManager>.Instance.OnShipReset -= OnShipResetHandler;
        }
    }

    private void ChangeShipSkin()
    {
        this.DesactiveAllElements();

        // Levels 0 to 4 index the array directly.
        if (Singleton<ClashOfClickers.Managers.UserManager>.Instance.Ship.CurrentEvolve < 5)
        {
            spriteCurrentBanner = spriteTypeOfBanners[0];
            changeShipSkinForLevel[Singleton<ClashOfClickers.Managers.UserManager>.Instance.Ship.CurrentEvolve](this);
        }
        else
        {
            // Past level 4, the parts cycle through entries 5, 6 and 7. For CurrentEvolve 12:
            // level is 7, the banner index is floor(7/3) = 2 modulo the array length, 7 % 3 = 1,
            // and 1 + 5 gives entry 6.
            var level = Singleton<ClashOfClickers.Managers.UserManager>.Instance.Ship.CurrentEvolve - 5;

            spriteCurrentBanner = spriteTypeOfBanners[(int)Mathf.Floor(level / 3f) % spriteTypeOfBanners.Length]; ;

            level %= 3;
            level += 5;
            changeShipSkinForLevel[level](this);
        }

        // The SpriteRenderer takes precedence, and an Image only receives the banner when no
        // renderer is assigned.
        if (spriteRendererBanner != null)
        {
            spriteRendererBanner.sprite = spriteCurrentBanner;
        }
        else if (imageBanner != null)
        {
            imageBanner.sprite = spriteCurrentBanner;
        }
    }

    /// <summary>
    /// Turns off each of the ten part objects that the skin entries can enable.
    /// </summary>
    private void DesactiveAllElements()
    {
        this.spriteBaseBasic.SetActive(false);
        this.spriteHeadBasic.SetActive(false);
        this.spriteArmorBasic.SetActive(false);
        this.spriteFrontShieldBasic.SetActive(false);
        this.advanceShip01.SetActive(false);
        this.advanceShip02.SetActive(false);
        this.spriteFoam.SetActive(false);
        this.spriteBackShield.SetActive(false);
        this.spriteBanner.SetActive(false);
        this.spriteFlag.SetActive(false);
    }

    private IEnumerator EvolveShipAnimation()
    {
        _shipEvolveAnimation.Play();

        float animationTime = 0;
        bool peekTimeReached = false;

        foreach (var renderer in _shipRenderers)
        {
            // This assigns the shared asset, so the SetFloat calls in SetGlowState change the glow
            // for every renderer at once.
            renderer.sharedMaterial = _shipEvolveAnimation.GlowMaterial;
        }
        
        while (!_shipEvolveAnimation.HasAnimationFinished(animationTime))
        {
            yield return null;

            // Time advances after the yield, so the first glow value uses one frame of elapsed
            // time.
            animationTime += Time.deltaTime;

            _shipEvolveAnimation.SetGlowState(animationTime);

            // The flag limits the skin swap to a single call, on the first frame at or past the
            // peek time. This happens only if the peek time is reached before
            // _glowAnimationDuration ends the loop.
            if (!peekTimeReached && _shipEvolveAnimation.HasAnimationReachedPeekTime(animationTime))
            {
                peekTimeReached = true;
                ChangeShipSkin();
            }
        }

        // Restores the default material on every cached renderer once the glow duration has
        // elapsed.
        foreach (var renderer in _shipRenderers)
        {
            renderer.sharedMaterial = _shipEvolveAnimation.DefaultMaterial;
        }
    }

    /// <summary>
    /// Serialized settings for the evolve effect, with queries that take the elapsed time in
    /// seconds.
    /// </summary>
    [Serializable]
    private class ShipEvolveAnimation
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private string _playAnimationTrigger;

        [SerializeField]
        private ParticleSystem _particles;

        [SerializeField]
        private AnimationCurve _glowAnimationCurve;

        [SerializeField]
        private float _glowAnimationDuration;

        [SerializeField]
        private Material _glowAnimationMaterial;

        [SerializeField]
        private Material _defaultMaterial;


        [SerializeField]
        private string _glowAnimationMaterialProperty;
                
        [SerializeField]
        private float _animationPeekTime;

        public Material GlowMaterial => _glowAnimationMaterial;

        public Material DefaultMaterial => _defaultMaterial;

        public void Play()
        {
            _animator.SetTrigger(_playAnimationTrigger);
            _particles.Play();
        }

        public bool HasAnimationFinished(float animationTime)
        {
            return animationTime >= _glowAnimationDuration;
        }

        public bool HasAnimationReachedPeekTime(float animationTime)
        {
            return animationTime >= _animationPeekTime;
        }

        public void SetGlowState(float animationTime)
        {
            // The curve is read at normalized time. With a duration of 2 and a time of 1, it is
            // read at 0.5.
            _glowAnimationMaterial.SetFloat(_glowAnimationMaterialProperty, 
                                            _glowAnimationCurve.Evaluate(animationTime / _glowAnimationDuration));
        }
    }
}
