/*
 * Drives the builder HUD: it holds scene references set in the Unity inspector and shows, hides,
 * moves and scales them through TweenManager curves. Awake caches the blocking foreground's alpha,
 * and Init relies on that cached value, so Init must run after Awake. Init also resets the
 * offering timers and subscribes to the prestige animation events on GameBuilderManager. Temporal
 * offerings use a pool of timer slots, where a slot is free while its BoosterId is -1, plus one
 * dedicated control for boosters that BoosterManager reports as locking Horgr. Most other methods
 * pair a show flag with an optional animation and delay, and stop any running curve on the same
 * graphic before starting a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;
using ClashOfClickers.Managers;
using TaldeNor.UI;
using TaldeNor.Audio;
using TaldeNor.CustomExtensions;
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// A ScreenView whose public getters expose its inspector references so other code can wire
    /// input and place notifications.
    /// </summary>
    public class BuilderHUDScreenView : ScreenView
    {

        [SerializeField] private Canvas _canvas;

        /// <summary>
        /// Input and graphic of the overlay toggled by ShowBlockingForeground; its authored alpha
        /// is the level shown.
        /// </summary>
        [SerializeField] private ControlInput _blockingForegroundControlInput;
        [SerializeField] private Graphic _blockingForegroundGraphic;

        /// <summary>
        /// The two colors AnimateButtonSelected tweens between, in either direction.
        /// </summary>
        [SerializeField] private Color _upgradesButtonsSelectedColor;
        [SerializeField] private Color _upgradesButtonsUnselectedColor;

        [Header("Fight Button")]
        [SerializeField] private ControlInput _fightButton;
        /// <summary>
        /// Fight button Y when hidden; Init overwrites this default with the button's current
        /// anchored Y.
        /// </summary>
        [SerializeField] private float fightButtonIniY = -150f;
        /// <summary>
        /// Fight button Y when shown, and also the target when leaving the prefight state.
        /// </summary>
        [SerializeField] private float fightButtonEndY = 285f;
        [SerializeField] private Graphic _fightButtonAnimGraphic;
        [SerializeField] private Graphic _fightButtonGraphic;
        [SerializeField] private Graphic _fightTextGraphic;
        [SerializeField] private Text _fightButtonTextDifficultyText;
        [SerializeField] private Image _fightButtonDifficulty;
        /// <summary>
        /// Prefight Y values; the super-panoramic one is used when ResolutionCocfigurator reports
        /// such a screen.
        /// </summary>
        [SerializeField] private float fightButtonPrefightY;
        [SerializeField] private float fightButtonPrefightYSuperPanoramic;

        [Header("HUDRoot")]
        [SerializeField] private GameObject _HUDRootGameObject;

        [Header("Widgets")]
        [SerializeField] private WidgetChests _widgetChests;
        [SerializeField] private WidgetItems _widgetItems;
        public WidgetChests WidgetChests{ get { return _widgetChests; } }
        public WidgetItems WidgetItems{ get { return _widgetItems; } }

        [Header("Spawn Notification Points")]
        [SerializeField] private Transform _totemTransform;
        [SerializeField] private Transform _shipIsFullTransform;
        [SerializeField] private Transform _buildingATransform;
        [SerializeField] private Transform _buildingBTransform;
        [SerializeField] private Transform _buildingCTransform;
        [SerializeField] private Transform _notEnoughUnitsTransform;
        [SerializeField] private Transform _notificationCanvasTransform;

        [Header("Offering timers")]
        [SerializeField] private OfferingTimerControl[] _offeringTimerControls;
        /// <summary>
        /// Single timer used only for boosters that lock Horgr, so such a booster never takes a
        /// pool slot.
        /// </summary>
        [SerializeField] private OfferingTimerControl _lockingHorgrBoosterTimerControl;

        [Header("Special Offer")]
        [SerializeField] private Graphic _specialOfferGraphic;
        /// <summary>
        /// x is the shown scale and y the hidden scale, as ShowSpecialOffer reads them.
        /// </summary>
        [SerializeField] private Vector2 _specialOfferAnimationScale;
        [SerializeField] private ControlInput _specialOfferControlInput;
        [SerializeField] private Text _specialOfferClockText;
        /// <summary>
        /// Exposed through the property below; this view does not read it itself.
        /// </summary>
        [SerializeField] private float _specialOfferPopupAutoShowDelaySeconds = 1f;

        [Header("Horgr Evolution")]
        [SerializeField] private Graphic _evolutionParticle;
        /// <summary>
        /// Scale and alpha timings for the evolution particle; each delay counts from
        /// StartEvolutionAnimation.
        /// </summary>
        [SerializeField] private Vector3 _evolutionParticleIniScale = new Vector3(1,0.1f,1);
        [SerializeField] private Vector3 _evolutionParticleEndScale = new Vector3(1,1,1);
        [SerializeField] private float _evolutionParticleDuration = 0.5f;
        [SerializeField] private float _evolutionParticleDelay = 3f;
        [SerializeField] private float _evolutionParticleAlphaDuration = 0.5f;
        [SerializeField] private float _evolutionParticleAlphaDelay = 3f;

        [Space(10)]
        [SerializeField] private Animation _explosion;
        /// <summary>
        /// Seconds after StartEvolutionAnimation before PlayExplosion runs via Invoke.
        /// </summary>
        [SerializeField] private float _explosionDelay;

        public float SpecialOfferPopupAutoShowDelaySeconds {
            get { return _specialOfferPopupAutoShowDelaySeconds;}
        }
        public float HorgrEvolutionAnimationDuration {
            // Delay plus scale duration, e.g. 3 + 0.5 = 3.5 s with the defaults; the alpha timing
            // is not included, though with its defaults it also ends at 3.5 s.
            get { return _evolutionParticleDelay + _evolutionParticleDuration;}
        }

        [Header("Fast forward")]
        [SerializeField] private ControlInput _fastForwardBtt;
        [SerializeField] private GameObject _fastForwardGlow;
        [SerializeField] private Graphic _fastForwardParentGraphic;
        [SerializeField] private Graphic _fastForwardButtonGraphic;
        /// <summary>
        /// Colors applied by ChangeFastForwardButtonColor.
        /// </summary>
        [SerializeField] private Color _fastForwardAvailableColor;
        [SerializeField] private Color _fastForwardUnavailableColor;
        
        
        [Header("Focus")]
        [SerializeField] private Graphic[] _focusOnBuildings;

        [Header("Mask")]
        [SerializeField] private Animation _offeringMask;

        [Header("Tapdaq")]
        [SerializeField] private Graphic _tapdaqButtonGraphics;
        [SerializeField] private ControlInput _tapdaqButtonControlInput;

        [Header("QA")]
        [SerializeField] private ControlInput _openQAControlInput;

        public Canvas Canvas { get { return _canvas;}}

        public ControlInput BlockingForegroundControlInput { get { return _blockingForegroundControlInput;}}

        public ControlInput FightButton { get { return _fightButton; } }
        public Graphic FightButtonGraphic { get { return _fightButtonGraphic; } }
        public Text FightButtonDifficultyText { get { return _fightButtonTextDifficultyText; } }
        public Image FightButtonDifficulty { get { return _fightButtonDifficulty; } }
        public Transform TotemTransform { get { return _totemTransform; } }
        public Transform ShipIsFullTransform { get { return _shipIsFullTransform; } }
        public Transform BuildingATransform { get { return _buildingATransform; }}
        public Transform BuildingBTransform { get { return _buildingBTransform; }}
        public Transform BuildingCTransform { get { return _buildingCTransform; }}
        public Transform NotEnoughUnityTransform { get { return _notEnoughUnitsTransform; }}
        public Transform NotificationCanvasTransform { get { return _notificationCanvasTransform; }}
        public ControlInput SpecialOfferControlInput { get { return _specialOfferControlInput; }}
        public Text SpecialOfferClockText { get { return _specialOfferClockText; }}

        public ControlInput FastForwardBtt { get { return _fastForwardBtt; }}
        public GameObject FastForwardGlow { get { return _fastForwardGlow; }}

        public ControlInput OpenQAControlInput { get { return _openQAControlInput; }}

        public Graphic[] FocusOnBuildings { get { return _focusOnBuildings; } }

        public ControlInput TapdaqButtonControlInput { get { return _tapdaqButtonControlInput; } }

        /// <summary>
        /// Authored alpha of the blocking foreground, read in Awake and used as the shown level by
        /// ShowBlockingForeground and the prestige end handler.
        /// </summary>
        private float _blockingForegroundGraphicAlpha;
        
        void Awake()
        {
            // Read before any tween changes it, so later hides and shows go back to the authored
            // alpha and not to zero.
            _blockingForegroundGraphicAlpha = _blockingForegroundGraphic.color.a;
        }

        public void Init()
        {
            // The position laid out in the scene becomes the hidden Y that ShowFightButton uses.
            fightButtonIniY = _fightButtonAnimGraphic.rectTransform.anchoredPosition.y;
            
            configureQAHUD();
            InitOfferingTimers();
            DisableOfferingMask();

            // Hidden at once; this needs the alpha cached in Awake.
            ShowBlockingForeground(show: false, animate: false);

            _evolutionParticle.gameObject.SetActive(false);
            _explosion.gameObject.SetActive(false);

            // Removing each handler before adding it keeps repeated Init calls from subscribing
            // twice.
            GameBuilderManager.Instance.OnPrestigeStartAnim -= OnPrestigeStartAnimHandler;
            GameBuilderManager.Instance.OnPrestigeStartAnim += OnPrestigeStartAnimHandler;

            GameBuilderManager.Instance.OnPrestigeEndAnim -= OnPrestigeEndAnimHandler;
            GameBuilderManager.Instance.OnPrestigeEndAnim += OnPrestigeEndAnimHandler;

            // A static flag on the controller can keep the fight button down from the first frame.
            if (BuilderHUDScreenController.FightButtonForcedHidden)
            {
                ShowFightButton(false);
            }
        }
        
        public void UpdateShipCapacity()
        {
        }

        public void ShowBlockingForeground(bool show, bool animate)
        {
            // When showing, the alpha goes from 0 to the cached value, e.g. 0 to 0.6; when hiding,
            // it goes from 0.6 to 0.
            float fromAlpha = show ? 0f : _blockingForegroundGraphicAlpha;
            float toAlpha = show ? _blockingForegroundGraphicAlpha : 0f;

            if (show)
            {
                // Activated before the tween starts so the fade-in is visible.
                _blockingForegroundGraphic.gameObject.SetActive(true);
            }

            TweenManager.Instance.TryStopColorCurve(_blockingForegroundGraphic);
            // Stopping any running alpha tween first keeps two curves from fighting over the same
            // graphic. With animate false the duration is zero, so the target alpha is applied at
            // once. When hiding, disableWhenFinished is set, so the foreground is only turned back on by
            // the SetActive call above when shown again.
            TweenManager.Instance.NewColorCurveAlpha( _blockingForegroundGraphic, fromAlpha, toAlpha, animate ? 0.30f : 0f, TweenManager.Easing.EaseOutQuad, loopedDurationSeconds: 100000.0f, disableWhenFinished: !show );
        }

        /// <summary>
        /// Showing moves the button from the hidden Y to the shown Y, and hiding moves it back;
        /// both go through MoveFightButton.
        /// </summary>
        public void ShowFightButton(bool activate, bool animate = false, float delay = 0)
        {
            // After Init, showing animates from the scene Y to 285 with the default shown Y.
            float initY = activate? fightButtonIniY : fightButtonEndY;
            float endY = activate? fightButtonEndY : fightButtonIniY;
            
            MoveFightButton(initY, endY, animate, delay);
        }

        /// <summary>
        /// Unlike ShowFightButton, this starts from wherever the button is now.
        /// </summary>
        public void ToggleFightButtonPrefightState(bool isPrefight, bool animate = false, float delay = 0f)
        {
            float initY = _fightButtonAnimGraphic.rectTransform.anchoredPosition.y;
            // Prefight picks a Y by screen type; leaving prefight returns to the shown Y.
            float endY = isPrefight ? (ResolutionCocfigurator.DeviceHasSuperPanoramicScreen() ? fightButtonPrefightYSuperPanoramic : fightButtonPrefightY) : fightButtonEndY;

            MoveFightButton(initY, endY, animate, delay);
        }

        /// <summary>
        /// Only Y changes; X is kept from the current anchored position.
        /// </summary>
        public void MoveFightButton(float initY, float endY, bool animate = false, float delay = 0)
        {
            float x;
            x = _fightButtonAnimGraphic.rectTransform.anchoredPosition.x;

            float duration = 0.3f;

            Vector2 desiredValue;
            desiredValue = new Vector2(x, endY);

            // A running move is stopped first, so a new call takes over from an earlier one.
            TweenManager.Instance.TryStopPositionCurve(_fightButtonAnimGraphic);

            if (animate)
            {
                // Already at the target, no curve is started; otherwise the curve starts at initY,
                // not at the current position.
                if( _fightButtonAnimGraphic.GetComponent<RectTransform>().anchoredPosition != desiredValue )
                {
                    TweenManager.Instance.NewPositionCurve( _fightButtonAnimGraphic, new Vector2(x, initY), desiredValue, duration, TweenManager.Easing.EaseInOutQuart, delay );
                }
            }
            else
            {
                // Without animation the button snaps to endY, and the delay is ignored.
                _fightButtonAnimGraphic.rectTransform.anchoredPosition = desiredValue;
            }
        }

        /// <summary>
        /// The animate and delay arguments are not read; the show and hide pop is always animated,
        /// with a random length between 0.7 and 1.3 s.
        /// </summary>
        public void ShowFastForwardButton(bool activate, bool animate = false, float delay = 0f)
        {
            if (activate)
            {
                // With no scale curve running, the button grows from zero to full size after a 0.5
                // s delay.
                if (!TweenManager.Instance.HasScaleCurve(_fastForwardParentGraphic))
                {
                    TweenManager.Instance.NewScaleCurve( _fastForwardParentGraphic, 
                                                         Vector3.zero, 
                                                         Vector3.one, 
                                                         0.7f + 0.6f * UnityEngine.Random.value,
                                                         TweenManager.Easing.EaseOutElastic,
                                                         0.5f);
                }
                else
                {
                    // A curve already running, such as a hide, is cut off and the button snaps to
                    // full size.
                    TweenManager.Instance.StopScaleCurve(_fastForwardParentGraphic);
                    _fastForwardParentGraphic.transform.localScale = Vector3.one;
                }
            }
            else
            {
                // Any running pop is stopped so the shrink starts cleanly from full size, with no
                // delay.
                if (TweenManager.Instance.HasScaleCurve(_fastForwardParentGraphic))
                {
                    TweenManager.Instance.StopScaleCurve(_fastForwardParentGraphic);
                }

                TweenManager.Instance.NewScaleCurve( _fastForwardParentGraphic,
                                                     Vector3.one,
                                                     Vector3.zero,
                                                     0.7f + 0.6f * UnityEngine.Random.value,
                                                     TweenManager.Easing.EaseOutElastic);
            }
        }
        
        /// <summary>
        /// Starts an endless pulse of the fight text between 1 and 1.1 scale.
        /// </summary>
        public void ShowFightButtonReady(bool activate)
        {
            if(activate)
            {
                // The pulse and the ready sound start only if no scale curve is running, so
                // repeated calls do not replay the sound.
                if(!TweenManager.Instance.HasScaleCurve(_fightTextGraphic))
                {
                    TweenManager.Instance.NewScaleCurve(_fightTextGraphic, Vector3.one, Vector3.one * 1.1f, 1f, TweenManager.Easing.EaseOutSineHalf, loopMode: TweenManager.LoopMode.Loop, loopedDurationSeconds: 100000.0f);                    
                    AudioManager.Instance.PlayAudio( Sounds.AudioUIButtonReadyFight );
                }
            }
            else if(!activate)
            {
                // Stops the pulse; the text keeps whatever scale it had when stopped.
                TweenManager.Instance.TryStopScaleCurve(_fightTextGraphic);                
            }
        }

        /// <summary>
        /// Only the Graphic and ControlInput components on the root are toggled; the GameObject and
        /// its children stay active.
        /// </summary>
        public void ShowHUDRoot( bool activate )
        {
            ShowButton(_HUDRootGameObject.gameObject, activate);
        }

        /// <summary>
        /// Unlike ShowHUDRoot, this turns the whole root and its children on or off.
        /// </summary>
        public void SetActiveRootHUD( bool activate )
        {
            _HUDRootGameObject.SetActive( activate );
        }

        /// <summary>
        /// Either component may be missing; a missing one is skipped.
        /// </summary>
        public void ShowButton(GameObject button, bool activate)
        {
            Graphic graphic = button.GetComponent<Graphic>();
            if(graphic != null)
            {
                graphic.enabled = activate;
            }

            ControlInput controlInput = button.GetComponent<ControlInput>();
            if(controlInput != null)
            {
                controlInput.enabled = activate;
            }
        }

        public void AnimateButtonSelected(Graphic button, bool selected)
        {
            if(button == null)
            {
                return;
            }

            // The tween always starts from the opposite color, so the button flashes even if it
            // already had the target color.
            Color fromColor = selected ? _upgradesButtonsUnselectedColor : _upgradesButtonsSelectedColor;
            Color toColor = selected ? _upgradesButtonsSelectedColor : _upgradesButtonsUnselectedColor;

            TweenManager.Instance.TryStopColorCurve(button);
            TweenManager.Instance.NewColorCurve(button, fromColor, toColor, 0.1f, TweenManager.Easing.EaseInOutCubic, loopedDurationSeconds: 100000.0f);
        }

        /// <summary>
        /// Plays the Horgr evolution: the particle stretches in after its delay and fades out after
        /// its own delay, and the explosion runs later.
        /// </summary>
        public void StartEvolutionAnimation()
        {    
        
            _evolutionParticle.gameObject.SetActive(true);
            // Alpha is reset to 1 in case an earlier run left the particle faded.
            _evolutionParticle.color = new Color(_evolutionParticle.color.r, _evolutionParticle.color.g, _evolutionParticle.color.b, 1);

            TweenManager.Instance.TryStopPositionCurve(_evolutionParticle);
            // The scale is reset here so the particle does not show its old scale while the scale
            // curve waits out its delay.
            _evolutionParticle.transform.localScale = _evolutionParticleIniScale;
            
            TweenManager.Instance.NewScaleCurve(_evolutionParticle, _evolutionParticleIniScale, _evolutionParticleEndScale, _evolutionParticleDuration, TweenManager.Easing.EaseOutCubic, _evolutionParticleDelay, loopedDurationSeconds: 100000.0f);
            TweenManager.Instance.NewColorCurveAlpha(_evolutionParticle, 1, 0, _evolutionParticleAlphaDuration, TweenManager.Easing.EaseOutCubic, _evolutionParticleAlphaDelay, loopedDurationSeconds: 100000.0f);
        
            // Invoke finds the method by name, so renaming PlayExplosion would silently stop the
            // explosion.
            Invoke("PlayExplosion", _explosionDelay);
        }

        /// <summary>
        /// Only the particle is hidden; a pending explosion Invoke still runs.
        /// </summary>
        public void StopEvolutionAnimation()
        {
            _evolutionParticle.gameObject.SetActive(false);
        }
        
        public void ChangeFastForwardButtonColor(bool isFastForwardAvailable)
        {
            _fastForwardButtonGraphic.color = isFastForwardAvailable ? _fastForwardAvailableColor : _fastForwardUnavailableColor;
        }

        /// <summary>
        /// Each slot and the locking control is initialised and hidden; Init calls this.
        /// </summary>
        public void InitOfferingTimers()
        {
            for (int i = 0; i < _offeringTimerControls.Length; i++)
            {
                _offeringTimerControls[i].Init();
                _offeringTimerControls[i].Hide();
            }

            _lockingHorgrBoosterTimerControl.Init();
            _lockingHorgrBoosterTimerControl.Hide();
        }

        /// <summary>
        /// Hides without deactivating, so ShowActiveBoosters can bring active timers back.
        /// </summary>
        public void HideAllBoosters()
        {
            for (int i = 0; i < _offeringTimerControls.Length; i++)
            {
                _offeringTimerControls[i].Hide();
            }
            _lockingHorgrBoosterTimerControl.Hide();
        }

        /// <summary>
        /// Only active, showing timers whose booster does not lock Horgr are hidden; the locking
        /// control is never touched here.
        /// </summary>
        public void HideAllNonLockingBoosters()
        {
            foreach (OfferingTimerControl offeringTimerControl in _offeringTimerControls)
                if ( offeringTimerControl.IsActive && 
                    offeringTimerControl.IsShowing &&
                    !BoosterManager.Instance.IsBoosterLockingHorg(offeringTimerControl.BoosterId))
                {
                    offeringTimerControl.Hide();
                }
        }

        /// <summary>
        /// True when a pool slot or the locking control holds this id; the IsActive flag is not
        /// checked.
        /// </summary>
        public bool IsBoosterTimerActive(int boosterId)
        {                                    
            OfferingTimerControl offeringTimerControl = _offeringTimerControls.Find(o => o.BoosterId == boosterId);
            return ( offeringTimerControl != null ||
                     _lockingHorgrBoosterTimerControl.BoosterId == boosterId );
        }

        /// <summary>
        /// Shows each active timer that is hidden, reversing the hide methods above.
        /// </summary>
        public void ShowActiveBoosters()
        {
            foreach (OfferingTimerControl offeringTimerControl in _offeringTimerControls)
                if( offeringTimerControl.IsActive && !offeringTimerControl.IsShowing )
                {
                    offeringTimerControl.Show();
                }
            
            if( _lockingHorgrBoosterTimerControl.IsActive && !_lockingHorgrBoosterTimerControl.IsShowing )
            {
                _lockingHorgrBoosterTimerControl.Show();
            }
        }

        /// <summary>
        /// Horgr-locking boosters always go to the dedicated control and replace whatever it held;
        /// others need a free pool slot.
        /// </summary>
        public void ActivateTemporalOffering(int boosterId, 
                                             float offeringValue,
                                             OfferingDealer? dealer)
        {
            OfferingTimerControl offeringTimer;
            if(BoosterManager.Instance.IsBoosterLockingHorg(boosterId))
            {
                offeringTimer = _lockingHorgrBoosterTimerControl;
            }
            else
            {
                // This takes the first slot whose BoosterId is -1. If every slot is taken, it
                // yields null and the offering is not shown.
                offeringTimer = GetFreeOfferingTimer();
            }
            if (offeringTimer == null)
            {
                return;
            }
            offeringTimer.ConfigOffering(boosterId, offeringValue, dealer);
            offeringTimer.Show();
        }

        /// <summary>
        /// Any active timer whose booster id is missing from the list has its offering removed.
        /// </summary>
        public void HideFinishedTemporalOfferings(List<int> activeOfferings)
        {
            foreach (OfferingTimerControl offeringTimerControl in _offeringTimerControls)
                if (offeringTimerControl.IsActive && !activeOfferings.Contains(offeringTimerControl.BoosterId))
                {
                    offeringTimerControl.RemoveOffering();
                }

            if (_lockingHorgrBoosterTimerControl.IsActive && !activeOfferings.Contains(_lockingHorgrBoosterTimerControl.BoosterId))
            {
                _lockingHorgrBoosterTimerControl.RemoveOffering();
            }
        }

        /// <summary>
        /// Deactivates each pool slot and the locking control.
        /// </summary>
        public void DeactivateTemporalOfferings()
        {
            foreach (OfferingTimerControl offeringTimerControl in _offeringTimerControls)
                offeringTimerControl.Deactivate();
            _lockingHorgrBoosterTimerControl.Deactivate();
        }

        /// <summary>
        /// Updates only a timer that holds this booster and is active; unknown ids are ignored.
        /// </summary>
        public void UpdateTemporalOffering(int boosterId, TimeSpan timeLeft)
        {
            OfferingTimerControl offeringTimer = GetOfferingTimerOf(boosterId);
            if (offeringTimer != null && offeringTimer.IsActive)
            {
                offeringTimer.Update(timeLeft);
            }
        }

        /// <summary>
        /// With a scale of (1, 0), showing goes from 0 to 1 and hiding from 1 to 0.
        /// </summary>
        public void ShowSpecialOffer( bool activate, bool animate = false, float delay = 0f )
        {
            float duration = 0.3f;
            float sourceScale = activate ? _specialOfferAnimationScale.y : _specialOfferAnimationScale.x;
            float value = activate ? _specialOfferAnimationScale.x : _specialOfferAnimationScale.y;

            TweenManager.Instance.TryStopScaleCurve( _specialOfferGraphic );

            // Already at the target scale, no curve runs; the scale is set directly instead.
            if( animate && ( _specialOfferGraphic.rectTransform.localScale != new Vector3( value, value, value ) ) )
            {
                TweenManager.Instance.NewScaleCurve( _specialOfferGraphic, 
                                                     new Vector3( sourceScale, sourceScale, sourceScale ), 
                                                     new Vector3( value, value, value ),
                                                     duration, 
                                                     TweenManager.Easing.EaseInOutQuart, 
                                                     delay );
            }
            else
            {
                _specialOfferGraphic.rectTransform.localScale = new Vector3( value, value, value );
            }
        }

        /// <summary>
        /// Rewind restarts the mask animation from its first frame even when it was already
        /// playing.
        /// </summary>
        public void PlayOfferingMask()
        {
            _offeringMask.gameObject.SetActive(true);
            _offeringMask.Rewind();
            _offeringMask.Play();
        }

        /// <summary>
        /// Init calls this so the mask starts hidden.
        /// </summary>
        public void DisableOfferingMask()
        {
            _offeringMask.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Scales the Tapdaq cross-promo button between 0 and 1; unlike ShowSpecialOffer, it
        /// animates even when already at the target.
        /// </summary>
        public void ShowCrossPromoButton( bool activate, bool animate = false, float delay = 0f )
        {
            float duration = 0.3f;
            float sourceScale = activate ? 0 : 1.0f;
            float value = activate ? 1.0f : 0;

            TweenManager.Instance.TryStopScaleCurve( _tapdaqButtonGraphics );

            if(animate)
            {
                TweenManager.Instance.NewScaleCurve( _tapdaqButtonGraphics, 
                                                     new Vector3( sourceScale, sourceScale, sourceScale ), 
                                                     new Vector3( value, value, value ),
                                                     duration, 
                                                     TweenManager.Easing.EaseInOutQuart, 
                                                     delay );
            }
            else
            {
                _tapdaqButtonGraphics.rectTransform.localScale = new Vector3( value, value, value );
            }
        }

        /// <summary>
        /// During the prestige animation the foreground's alpha is set to 0 directly, without
        /// stopping any alpha tween on it.
        /// </summary>
        private void OnPrestigeStartAnimHandler(object sender, EventArgs e)
        {
            _blockingForegroundGraphic.color = new Color(_blockingForegroundGraphic.color.r, _blockingForegroundGraphic.color.g, _blockingForegroundGraphic.color.b, 0f);
        }

        /// <summary>
        /// Restores the cached alpha after the prestige animation.
        /// </summary>
        private void OnPrestigeEndAnimHandler(object sender, EventArgs e)
        {
            _blockingForegroundGraphic.color = new Color(_blockingForegroundGraphic.color.r, _blockingForegroundGraphic.color.g, _blockingForegroundGraphic.color.b, _blockingForegroundGraphicAlpha);
        }

        /// <summary>
        /// The lock wobbles 20 degrees on Z in ping-pong for 0.4 s, then, after a 0.4 s delay,
        /// grows to 1.5 and fades out over 0.3 s.
        /// </summary>
        private void AnimateBuildingUnlock(Image lockImage)
        {
            lockImage.gameObject.SetActive(true);

            // All three curve types are stopped so a repeated unlock starts from a clean state.
            TweenManager.Instance.TryStopRotationCurve(lockImage);
            TweenManager.Instance.TryStopScaleCurve(lockImage);
            TweenManager.Instance.TryStopColorCurve(lockImage);

            TweenManager.Instance.NewRotationCurve(lockImage, new Vector3(0, 0, 0), new Vector3(0, 0, 20), 0.08f, TweenManager.Easing.EaseInOutSine, loopedDurationSeconds: 0.4f, loopMode: TweenManager.LoopMode.PingPong);
            TweenManager.Instance.NewScaleCurve(lockImage, new Vector3(1, 1, 1), new Vector3(1.5f, 1.5f, 1.5f), 0.3f, TweenManager.Easing.EaseOutQuart, 0.4f, loopedDurationSeconds: 100000.0f);
            TweenManager.Instance.NewColorCurveAlpha(lockImage, 1, 0, 0.3f, TweenManager.Easing.EaseOutQuart, 0.4f, loopedDurationSeconds: 100000.0f);
        }

        /// <summary>
        /// Rewind before Play restarts the explosion from its first frame.
        /// </summary>
        private void PlayExplosion()
        {
            _explosion.gameObject.SetActive(true);
            _explosion.Rewind();
            _explosion.Play();
        }

        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        private void configureQAHUD()
        {
            // Called from Init, so the QA open control starts hidden.
            _openQAControlInput.gameObject.SetActive(false);
        }

        private void PrestigeEndAnimationCallback()
        {
            // Clears PrestigeManager's recent-prestige state.
            PrestigeManager.Instance.ResetRecentPrestige();
        }
        
        private OfferingTimerControl GetFreeOfferingTimer()
        {
            // A BoosterId of -1 marks a free slot; the caller handles a null result.
            return _offeringTimerControls.Find(o => o.BoosterId == -1);
        }

        private OfferingTimerControl GetOfferingTimerOf(int boosterId)
        {
            // The locking control is checked first, so it takes priority over a pool slot with the
            // same id.
            if (_lockingHorgrBoosterTimerControl.BoosterId == boosterId)
            {
                return _lockingHorgrBoosterTimerControl;
            }

            return _offeringTimerControls.Find(o => o.BoosterId == boosterId);
        }
    }
}
