/*
 * Drives one hero slot in the battle deck UI. Configure fills the slot from the user's hero data
 * and the economy hero document, or blanks it when the id is negative. SetState then moves the
 * slot between ready, in battle and dead: it fades overlays, scales the skull and resizes the
 * power-up skill icon in coroutines. If the hero's second skill is a power-up, that skill's rect
 * and icon are remembered and its button is wired to the skill callback. PowerupManager events,
 * matched by deck index, are subscribed in Configure and removed in OnDestroy. Awake must run
 * before Configure.
 */
using System.Collections;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using static Fighter;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BattleHeroDeckButton : MonoBehaviour
    {
        /// <summary>
        /// Stored in _heroCurrentState. SetState reads the previous value to decide which overlays
        /// fade out with an animation and which switch off at once.
        /// </summary>
        public enum HeroState
        {
            READY = 0,
            IN_BATTLE = 1,
            DEAD = 2
        }

        [Header("Basic Info")]
        [SerializeField]
        private bool _heroClassEnable = true;

        [Header("Skills Animation Parameters")]
        [SerializeField]
        private Vector2 _powerupModeFinalSize = new Vector2(200.0f, 200.0f);

        [SerializeField]
        private float _powerupModeAnimationDuration = 0.5f;

        [SerializeField]
        private TweenManager.Easing _powerupModeAnimationEasing = TweenManager.Easing.EaseOutBounce;

        /// <summary>
        /// Lets EnablePowerupAnimation forward a change to the icon only when the requested value
        /// differs from the current one.
        /// </summary>
        private bool _powerupAnimationRunning = false;

        [SerializeField]
        private Image _heroClassImage;

        [SerializeField]
        private GameObject _heroDeckNumberGameObject;

        [SerializeField]
        private Text _heroDeckNumberText;

        [SerializeField]
        private Image _heroImage;

        [SerializeField]
        private Image _heroBackground;

        [SerializeField]
        private Image _heroFrame;

        [SerializeField]
        private Sprite[] _rarityFrames;

        [Header("Life Bar")]
        [SerializeField]
        private GameObject _lifeBarWidget;

        [SerializeField]
        private Image[] _lifeBarFrames;

        [SerializeField]
        private Transform _lifeBar;

        private NonDrawingGraphic _nonDrawingGraphic;

        [Header("In Battle State")]
        [SerializeField]
        private Image _heroInBattleOverlayImage;

        /// <summary>
        /// The in-battle overlay's authored alpha, read in Awake. Fades run between 0 and this
        /// value.
        /// </summary>
        private float _inBattleStateActivatedAlpha;

        [Header("In Dead State")]
        [SerializeField]
        private Image _heroDeadOverlayImage;

        [SerializeField]
        private Image _heroDeadSkullImage;

        /// <summary>
        /// The dead overlay's authored alpha, read in Awake. Fades run between 0 and this value.
        /// </summary>
        private float _deadStateActivatedAlpha;

        [Header("Skills")]
        [SerializeField]
        private SkillIconControl _skillIconControlPrefab;

        [SerializeField]
        private RectTransform _skillRectTransform2;

        [Header("Buttons")]
        [SerializeField]
        private ControlInput _heroButton;

        /// <summary>
        /// When set, a hero whose second skill is not a power-up has its skill button hidden.
        /// Otherwise the button stays visible but gets no click handler.
        /// </summary>
        [SerializeField]
        private bool _showOnlyPowerUps;

        [SerializeField]
        private ControlInput _skillButton2;

        public ControlInput SkillButton2
        {
            get
            {
                return _skillButton2;
            }
        }

        public ControlInput HeroButton
        {
            get
            {
                return _heroButton;
            }
        }

        [Header("BlackMasks")]
        [SerializeField]
        private Color _colorAndAlphaForBlackMasks;

        [SerializeField]
        private Image[] _blackMasksAlpha;

        [SerializeField]
        private Image[] _blackMasksColor;

        /// <summary>
        /// Skill rect size captured in Awake. Configure restores it, and it is the small end of the
        /// power-up resize animation.
        /// </summary>
        private Vector2 _powerupModeOriginalSize;
        
        /// <summary>
        /// Kept so that a later state change can stop a resize still in progress before starting
        /// the next one.
        /// </summary>
        private Coroutine _animateSkillsToPowerupModeCoroutine;

        private HeroState _heroCurrentState;
        /// <summary>
        /// A negative value marks an empty slot. ActivateDeadState checks it so the level badge
        /// stays hidden for empty slots.
        /// </summary>
        private int _heroId;
        /// <summary>
        /// Compared with the deck index carried by every PowerupManager event, so each button
        /// reacts only to its own slot.
        /// </summary>
        private int _deckIndex;

        private HeroData _heroData;
        private DocHero _docHero;

        private System.Action _onHeroClickAction;
        private System.Action _onSkillClickAction;

        /// <summary>
        /// Non-null only when the current hero's second skill is a power-up. It gates the resize
        /// animations and is the target of the reactivation pop.
        /// </summary>
        private RectTransform _powerupSkillRectTransform;
        private SkillIconControl _powerupSkillIconControl;

        public HeroState HeroCurrentState
        {
            get
            {
                return _heroCurrentState;
            }
        }

        private SkillIconControl _skillIconControl2;

        /// <summary>
        /// When false, EnablePowerupAnimation does nothing at all, including leaving
        /// _powerupAnimationRunning unchanged.
        /// </summary>
        public bool UseSkillAnimations { get; set; }

        private void Awake()
        {
            UseSkillAnimations = true;

            _inBattleStateActivatedAlpha = _heroInBattleOverlayImage.color.a;
            _deadStateActivatedAlpha = _heroDeadOverlayImage.color.a;

            _powerupModeOriginalSize = _skillRectTransform2.sizeDelta;

            // The icon is created once per button. It is parented with worldPositionStays false so
            // it takes its layout from the skill rect.
            _skillIconControl2 = Instantiate<SkillIconControl>(_skillIconControlPrefab);
            _skillIconControl2.gameObject.transform.SetParent(_skillRectTransform2.transform, false);

            _nonDrawingGraphic = GetComponent<NonDrawingGraphic>();
        }

        private void OnDestroy()
        {
            // The manager may already be destroyed during teardown, so it is checked before
            // unsubscribing.
            if(PowerupManager.Instance != null)
            {
                PowerupManager.Instance.OnPowerupCancel -= OnPowerUpCancelledHandler;
                PowerupManager.Instance.OnPowerupActivated -= OnPowerupActivatedHandler;
                PowerupManager.Instance.OnPowerupCooldownFinished -= OnPowerupCooldownFinishedHandler;
            }
        }

        /// <summary>
        /// Can be called again to reuse the slot. Handlers are removed before being re-added so
        /// subscriptions never pile up. The skill click handler is re-added only for power-up
        /// skills.
        /// </summary>
        public void Configure(int heroId, int deckIndex, System.Action onHeroClickAction = null, System.Action onSkillClickAction = null)
        {
            // Cleared so a slot reused for a hero without a power-up does not keep the previous
            // hero's power-up rect.
            _powerupSkillRectTransform = null;

            _heroId = heroId;
            _deckIndex = deckIndex;

            _heroButton.OnInputClickEvent -= OnHeroClick;
            _heroButton.OnInputClickEvent += OnHeroClick;
            _onHeroClickAction = onHeroClickAction;

            // Undoes any size left by an earlier power-up or dead animation.
            _skillRectTransform2.sizeDelta = _powerupModeOriginalSize;

            _skillButton2.OnInputClickEvent -= OnSkillClick;
            _onSkillClickAction = onSkillClickAction;

            // Empty slot for hero
            if (heroId < 0)
            {
                // Empty slot: everything hero-specific is hidden. The READY branch of SetState
                // never reads _docHero, so it is safe to call here without hero data.
                _heroImage.gameObject.SetActive(false);
                _heroClassImage.gameObject.SetActive(false);
                _heroDeckNumberGameObject.SetActive(false);
                _skillIconControl2.gameObject.SetActive(false);
                _lifeBarWidget.SetActive(false);

                SetState(HeroState.READY);
            }
            else
            {
                // The hero's Type, cast to int, selects both the economy document holding its
                // skills and the battle card sprite.
                _heroData = UserManager.Instance.GetAllyHeroDataById(heroId);
                _docHero = EconomyManager.Instance.GetHeroes((int)_heroData.Type);

                _heroImage.gameObject.SetActive(true);
                _heroImage.sprite = HeroAssetsManager.Instance.GetHeroBattleCardSprite((int)_heroData.Type);

                if (_heroClassEnable == true)
                {
                    _heroClassImage.gameObject.SetActive(true);
                    _heroClassImage.sprite = GetClassSprite();
                }
                else
                {
                    _heroClassImage.gameObject.SetActive(false);
                }
                
                _heroDeckNumberGameObject.SetActive(true);
                // The badge shows the hero's level.
                _heroDeckNumberText.text = _heroData.Level.ToString();

                _heroDeckNumberGameObject.GetComponent<Image>().color = GetBackgroundColor();
                _heroBackground.color = GetBackgroundColor();
                _heroFrame.sprite = GetHeroFrame();

                _skillIconControl2.gameObject.SetActive(true);
                SetSkillIcon(_skillIconControl2, _docHero.Skill2, _docHero.Skill2Type);

                // Only power-up skills get a click handler and become the target of the resize and
                // cooldown animations.
                if (_docHero.Skill2Type == (int)HeroesManager.SkillType.PowerUp)
                {
                    _powerupSkillRectTransform = _skillRectTransform2;

                    _powerupSkillIconControl = _skillIconControl2;

                    _skillButton2.OnInputClickEvent += OnSkillClick;
                    _skillButton2.gameObject.SetActive(true);
                }
                else if (_showOnlyPowerUps == true)
                {
                    _skillButton2.gameObject.SetActive(false);
                }

                // On the first Configure _heroCurrentState is still READY (0). A dead hero
                // therefore gets the animated dead overlay and skull rather than an instant
                // switch.
                if (_heroData.IsAlive == true)
                {
                    SetState(HeroState.READY);
                }
                else
                {
                    SetState(HeroState.DEAD);
                }

                _lifeBarWidget.SetActive(true);

                foreach(var frame in _lifeBarFrames)
                {
                    frame.sprite = HeroAssetsManager.Instance.GetFrameBarSprite(_heroData.Rank);
                }
                
                // Multiplies the x scale already on the bar by Hp. For example, an x scale of 1
                // with Hp 0.5 becomes 0.5.
                var lifeBarScale = _lifeBar.localScale;
                lifeBarScale.x *= _heroData.Hp;
                _lifeBar.localScale = lifeBarScale;

                // Removing before adding keeps exactly one subscription per event however often
                // Configure runs.
                PowerupManager.Instance.OnPowerupCancel -= OnPowerUpCancelledHandler;
                PowerupManager.Instance.OnPowerupCancel += OnPowerUpCancelledHandler;

                PowerupManager.Instance.OnPowerupActivated -= OnPowerupActivatedHandler;
                PowerupManager.Instance.OnPowerupActivated += OnPowerupActivatedHandler;

                PowerupManager.Instance.OnPowerupCooldownFinished -= OnPowerupCooldownFinishedHandler;
                PowerupManager.Instance.OnPowerupCooldownFinished += OnPowerupCooldownFinishedHandler;
            }
        }

        /// <summary>
        /// An overlay fades out with animation only when leaving the state it belongs to. For
        /// example, IN_BATTLE to READY fades the in-battle overlay over 0.25 s, while READY to
        /// READY just hides it. The new state is stored last so each case can still read the
        /// previous one.
        /// </summary>
        public void SetState(HeroState newHeroState)
        {
            switch (newHeroState)
            {
                case HeroState.READY:
                    ActivateInBattleState(false, _heroCurrentState == HeroState.IN_BATTLE);
                    ActivateDeadState(false, _heroCurrentState == HeroState.DEAD);
                    // animate false gives a zero duration, so the skill rect snaps back to its
                    // original size.
                    AnimateSkillsToPowerupMode(false, false);
                    EnablePowerupAnimation(false);
                    break;
                case HeroState.IN_BATTLE:
                    ActivateInBattleState(true, true);
                    ActivateDeadState(false, _heroCurrentState == HeroState.DEAD);

                    // Grows the power-up icon from its original size to _powerupModeFinalSize
                    // (200x200 by default) over _powerupModeAnimationDuration.
                    if (_powerupSkillRectTransform != null)
                        AnimateSkillsToPowerupMode(powerupModeActivated: true, true);

                    // With tint on, combat skills get the simplified ally color and power-ups get
                    // the power-up color. Any other skill type leaves the icon as it was.
                    SetSkillIcon(_skillIconControl2, _docHero.Skill2, _docHero.Skill2Type, tint: true);

                    EnablePowerupAnimation(true);

                    // Hidden only here. Leaving battle through SetState does not show it again;
                    // Configure does.
                    _lifeBarWidget.SetActive(false);
                    break;
                case HeroState.DEAD:
                    ActivateInBattleState(false, _heroCurrentState == HeroState.IN_BATTLE);
                    ActivateDeadState(true, true);
                    // Shrinks the power-up icon to zero from whatever size it has now, even
                    // part-way through a grow.
                    if (_powerupSkillRectTransform != null)
                        AnimateSkillsToDeadMode();
                    SetSkillIcon(_skillIconControl2, _docHero.Skill2, _docHero.Skill2Type, heroDead: true);
                    EnablePowerupAnimation(false);
                    break;
                default:
                    break;
            }

            _heroCurrentState = newHeroState;
        }

        /// <summary>
        /// Forwarded only to the power-up icon, so this does nothing for heroes without one.
        /// </summary>
        public void SetPowerupFillAmount(float fillAmount)
        {
            if (_powerupSkillIconControl != null)
                _powerupSkillIconControl.SetCooldownFillAmount(fillAmount);
        }

        public void EnablePowerupAnimation(bool enable)
        {
            if (UseSkillAnimations == true && _powerupAnimationRunning != enable)
            {
                _powerupAnimationRunning = enable;
                _skillIconControl2.EnableAnimation(enable);
            }
        }

        public void SetPowerupColorState()
        {
            if (_powerupSkillIconControl != null)
                _powerupSkillIconControl.SetColorState(SkillIconControl.ColorState.NEUTRAL);
        }

        public void EnableCancel()
        {
            _skillIconControl2.EnableCancel(true);
        }

        /// <summary>
        /// Alpha masks keep their own RGB and take only the mask alpha. Color masks take the mask
        /// RGB fully opaque. DisableBlackMask makes the alpha masks transparent and the color masks
        /// white again.
        /// </summary>
        public void EnableBlackMask()
        {
            // Black masks Alpha

            foreach (var mask in _blackMasksAlpha)
            {
                var color = mask.color;
                color.a = _colorAndAlphaForBlackMasks.a;
                mask.color = color;
            }

            // Black masks Color

            foreach (var mask in _blackMasksColor)
            {
                var color = _colorAndAlphaForBlackMasks;
                color.a = 1f;
                mask.color = color;
            }
            
            _skillIconControl2.SetBlackMaskAlpha(_colorAndAlphaForBlackMasks.a);
        }

        public void DisableBlackMask()
        {
            // Black masks Alpha

            foreach (var mask in _blackMasksAlpha)
            {
                var color = mask.color;
                color.a = 0f;
                mask.color = color;
            }

            // Black masks Color

            foreach (var mask in _blackMasksColor)
            {
                mask.color = Color.white;
            }

            _skillIconControl2.SetBlackMaskAlpha(0f);
        }

        /// <summary>
        /// Stops any running scale tween on the button first so two tweens do not fight. Then it
        /// pops from half to full scale over 0.8 s.
        /// </summary>
        public void AnimatePop()
        {
            TweenManager.Instance.TryStopScaleCurve(_nonDrawingGraphic);

            var iniScale = 0.5f * Vector3.one; 
            var endScale = 1f * Vector3.one;

            TweenManager.Instance.NewScaleCurve(_nonDrawingGraphic, iniScale, endScale, 0.8f, TweenManager.Easing.EaseOutElastic, 0.0f);
        }
        
        /// <summary>
        /// When animating, the overlay is switched on first so the fade can be seen. A fade-out
        /// asks the tween to disable the overlay when it finishes. For example, activate true fades
        /// from 0 to the authored alpha.
        /// </summary>
        private void ActivateInBattleState(bool activate, bool animate)
        {
            if (animate)
            {
                _heroInBattleOverlayImage.gameObject.SetActive(true);

                TweenManager.Instance.TryStopColorCurve(_heroInBattleOverlayImage);

                var iniAlpha = (!activate) ? _inBattleStateActivatedAlpha : 0f;
                var endAlpha = (!activate) ? 0f : _inBattleStateActivatedAlpha;

                TweenManager.Instance.NewColorCurveAlpha(_heroInBattleOverlayImage, iniAlpha, endAlpha, 0.25f, TweenManager.Easing.Linear, 0f, disableWhenFinished: !activate);
            }
            else
            {
                _heroInBattleOverlayImage.gameObject.SetActive(activate);
            }
        }

        private void ActivateDeadState(bool activate, bool animate)
        {
            if (animate)
            {
                _heroDeadOverlayImage.gameObject.SetActive(true);
                // The level badge shows only for a real hero (id 0 or above) that is not being
                // marked dead.
                _heroDeckNumberGameObject.SetActive(_heroId >= 0 && !activate);

                TweenManager.Instance.TryStopColorCurve(_heroDeadOverlayImage);

                var iniAlpha = (!activate) ? _deadStateActivatedAlpha : 0f; 
                var endAlpha = (!activate) ? 0f : _deadStateActivatedAlpha;

                TweenManager.Instance.NewColorCurveAlpha(_heroDeadOverlayImage, iniAlpha, endAlpha, 0.4f, TweenManager.Easing.Linear, 0.0f, disableWhenFinished: !activate);

                // Skull

                TweenManager.Instance.TryStopScaleCurve(_heroDeadSkullImage);

                // The skull scales 0 to 1 with a bounce when dying, and 1 to 0 with ease-in-back
                // when leaving the dead state.
                var iniScale =  (!activate) ? 1f : 0f; 
                var endScale =  (!activate) ? 0f : 1f;

                TweenManager.Instance.NewScaleCurve(_heroDeadSkullImage, iniScale * Vector3.one, endScale * Vector3.one, 0.5f, (!activate) ? TweenManager.Easing.EaseInBack : TweenManager.Easing.EaseOutBounce, 0.0f);
            }
            else
            {
                _heroDeadOverlayImage.gameObject.SetActive(activate);
                _heroDeckNumberGameObject.SetActive(_heroId >= 0 && !activate);
            }
        }

        /// <summary>
        /// Any running resize is stopped before a new one starts. With animate false the duration
        /// is 0, so the coroutine's loop never runs and the rect is set straight to the end size.
        /// </summary>
        private void AnimateSkillsToPowerupMode(bool powerupModeActivated, bool animate)
        {
            if (_powerupSkillRectTransform == null)
                return;

            if (_animateSkillsToPowerupModeCoroutine != null)
            {
                StopCoroutine(_animateSkillsToPowerupModeCoroutine);
            }

            _animateSkillsToPowerupModeCoroutine = StartCoroutine(AnimateSkillsToPowerupModeCoroutine(powerupModeActivated, (animate == true) ? _powerupModeAnimationDuration : 0.0f));
        }

        private void AnimateSkillsToDeadMode()
        {
            if (_powerupSkillRectTransform == null)
                return;

            StartCoroutine(AnimateSkillsToDeadModeCoroutine(_powerupModeAnimationDuration));
        }

        /// <summary>
        /// t / duration goes from 0 toward 1 as frame time adds up. The last frame's t can stop
        /// short of the end, so the size is set exactly to the target after the loop.
        /// </summary>
        private IEnumerator AnimateSkillsToPowerupModeCoroutine(bool powerupModeActivated, float duration)
        {
            float t = 0.0f;

            var iniSizeDelta = (!powerupModeActivated) ? _powerupModeFinalSize : _powerupModeOriginalSize;
            var endSizeDelta = (!powerupModeActivated) ? _powerupModeOriginalSize : _powerupModeFinalSize;

            while (t < duration)
            {
                var currentSizeDelta = TweenManager.GetPositionCurve(iniSizeDelta, endSizeDelta, t / duration, _powerupModeAnimationEasing);
                _powerupSkillRectTransform.sizeDelta = currentSizeDelta;

                t += Time.deltaTime;

                yield return null;
            }

            _powerupSkillRectTransform.sizeDelta = endSizeDelta;
        }

        /// <summary>
        /// Starts from the current size rather than a fixed one, so shrinking also works in the
        /// middle of another resize.
        /// </summary>
        private IEnumerator AnimateSkillsToDeadModeCoroutine(float duration)
        {
            float t = 0.0f;

            var iniSizeDelta = _powerupSkillRectTransform.sizeDelta;
            var endSizeDelta = Vector2.zero;

            while (t < duration)
            {
                var currentSizeDelta = TweenManager.GetPositionCurve(iniSizeDelta, endSizeDelta, t / duration, _powerupModeAnimationEasing);
                _powerupSkillRectTransform.sizeDelta = currentSizeDelta;

                t += Time.deltaTime;

                yield return null;
            }

            _powerupSkillRectTransform.sizeDelta = endSizeDelta;
        }

        /// <summary>
        /// heroDead takes priority over tint. A dead hero always gets the neutral icon, with the
        /// fourth Configure argument set to true.
        /// </summary>
        private void SetSkillIcon(SkillIconControl skillIconControl, int skillNum, int skillType, bool tint = false, bool heroDead = false)
        {
            if (heroDead)
            {
                skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.NEUTRAL, true);
            }
            else
            {
                if (tint)
                {
                    if (skillType == ((int)HeroesManager.SkillType.Combat))
                        skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.AFECTTING_ALLY, simplifiedIcon: true);
                    else if (skillType == ((int)HeroesManager.SkillType.PowerUp))
                        skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.POWER_UP, simplifiedIcon: false);
                }
                else
                {
                    skillIconControl.Configure((HeroesManager.SkillType)skillType, skillNum, SkillIconControl.ColorState.NEUTRAL, simplifiedIcon: false);
                }
            }
        }

        private Color GetBackgroundColor()
        {
            return HeroAssetsManager.Instance.GetHeroBackgroundColorFor(_heroData.Rank);
        }

        private Sprite GetHeroFrame()
        {
            // Rank is used directly as an index, so _rarityFrames needs an entry for every rank a
            // hero can have.
            return _rarityFrames[_heroData.Rank];
        }

        private Sprite GetClassSprite()
        {
            // Archetypes A, B and C map to the three class sprites. Any other archetype returns
            // null.
            var arquetype = HeroesManager.Instance.GetArquetype((int)_heroData.Type);

            switch(arquetype)
            {
                case FighterArquetype.A:
                    return HeroAssetsManager.Instance.STRSPRITE;
                case FighterArquetype.B:
                    return HeroAssetsManager.Instance.AGISPRITE;
                case FighterArquetype.C:
                    return HeroAssetsManager.Instance.DEFSPRITE;
                default:
                    break;
            }

            return null;
        }

        private void AnimateReactivationCooldown()
        {
            // Skips the animation when the skill rect has no Graphic to scale.
            Graphic graphicToAnimate = _powerupSkillRectTransform.GetComponent<Graphic>();
            
            if (graphicToAnimate == null)
            {
                return;
            }

            TweenManager.Instance.TryStopScaleCurve(graphicToAnimate);

            // Pops from 1.5 times size back to normal over 0.5 s with elastic easing.
            var iniScale = 1.5f * Vector3.one;
            var endScale = Vector3.one;

            TweenManager.Instance.NewScaleCurve(graphicToAnimate, iniScale, endScale, 0.5f, TweenManager.Easing.EaseOutElastic, 0.0f);
        }

        /// <summary>
        /// The click sound plays even when no callback was supplied.
        /// </summary>
        private void OnHeroClick(IControlInput controlInput, PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

            if(_onHeroClickAction != null)
            {
                _onHeroClickAction();
            }
        }

        private void OnSkillClick(IControlInput controlInput, PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);

            if (_onSkillClickAction != null)
            {
                _onSkillClickAction();
            }
        }

        /// <summary>
        /// Only this button's slot reacts: it pops the skill and restarts the idle skill animation.
        /// </summary>
        private void OnPowerupCooldownFinishedHandler(int deckIndex)
        {
            if(deckIndex == _deckIndex)
            {
                AnimateReactivationCooldown();
                
                EnablePowerupAnimation(true);
            }
        }

        /// <summary>
        /// In the activated slot, the cancel state and idle animation end and the icon pops. Every
        /// other slot only clears its black mask.
        /// </summary>
        private void OnPowerupActivatedHandler(int deckIndex)
        {
            if (deckIndex == _deckIndex)
            {
                _skillIconControl2.EnableCancel(false);
                EnablePowerupAnimation(false);
                AnimateReactivationCooldown();
            }
            else
            {
                DisableBlackMask();
            }
        }

        /// <summary>
        /// Ends with the cooldown-finished handler, which filters by deck index again. So the
        /// cancelled slot also gets the reactivation pop and its animation back, while other slots
        /// only lose the mask.
        /// </summary>
        private void OnPowerUpCancelledHandler(object sender, int deckIndex)
        {
            if (deckIndex == _deckIndex)
            {
                _skillIconControl2.EnableCancel(false);
                AnimatePop();
            }
            else
            {
                DisableBlackMask();
            }
            
            OnPowerupCooldownFinishedHandler(deckIndex);
        }
    }
}
