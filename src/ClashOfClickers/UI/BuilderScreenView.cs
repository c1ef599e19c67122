/*
 * Drives the builder screen's scene: it hands serialized scene references (paths, transforms,
 * camera, villager spots) to other code, swaps the temple prefab by stage, and runs a timed temple
 * evolution effect. The effect combines a glow material, mask fades, particles, sound and camera
 * shake. AnimateSetTempleStage, OnEnable, OnDisable and the temple coroutine share the flags
 * _animatedTempleChanging, _startAnimatedTempleChange and _animatedTempleIndex. With them, an
 * animation requested or interrupted while the object is inactive is replayed on the next enable.
 * SetTempleStage must have loaded a temple before any material swap, because the swap walks the
 * renderers it collects. The rest are small UI helpers for merchant notifications, produce icon
 * tweens, unit rate labels and the combo multiplier badge.
 */
using UnityEngine;
using TaldeNor.Audio;
using ClashOfClickers.Tutorial;
using TaldeNor.DesignPatterns;
using System.Collections;
using UnityEngine.UI;
using ClashOfClickers.Event;
using TaldeNor;
using System.Collections.Generic;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
    public class BuilderScreenView : ScreenView
    {
        #region MEMBERS

        [SerializeField] private BezierSpline[] _pathsBuildingA;
        [SerializeField] private BezierSpline[] _pathsBuildingB;
        [SerializeField] private BezierSpline[] _pathsBuildingC;
        [SerializeField] private BezierSpline[] _pathsCrow;

        [SerializeField] private Transform _tapZone;
        [SerializeField] private Transform _totem;
        [SerializeField] private Transform _totemTransform;
        [SerializeField] private GameObject _rootGameObject;
        [SerializeField] private Camera _camera;
        [SerializeField] private Canvas _canvas;
        [SerializeField] private GameObject _sceneObjects;
        [SerializeField] private Transform _water;
        [SerializeField] private Transform _ship;
        private Animation _camAnim;

        [SerializeField] private Graphic[] _buildingSprites;
        [SerializeField] private Transform[] _buildingPoints;
        [SerializeField] private SpriteRenderer[] _buildingSpritesRender;
        [SerializeField] private Canvas[] _buildingCanvas;
        
        [SerializeField] private HorgrController _horgrController;
        [SerializeField] private Transform _builderVillagersPositions;

        private Coroutine _templeMaskAnimationCoroutine;

        /// <summary>
        /// Cache of world positions built lazily from the children of _builderVillagersPositions by
        /// the BuilderVillagerPositions getter.
        /// </summary>
        private List<Vector3> _builderVillagersTakenPositions = new List<Vector3>();
        [SerializeField] private FacingInfo[] _builderVillagersFacingInfo;

        /// <summary>
        /// Exposed read-only through HorgrLevelUpEveryPerkBuyCount and not read anywhere else here.
        /// </summary>
        [SerializeField] private int _horgrLevelUpEveryPerkBuyCount = 5;



        [Header("Temple evolution")]
        [SerializeField] private Transform _templeParent;
        [SerializeField] private int _templesCount;
        /// <summary>
        /// Passed to string.Format with the stage number as argument {0} to build the Resources
        /// path of each temple prefab.
        /// </summary>
        [SerializeField] private string _templeResourceNameFormat;
        [SerializeField] private SpriteRenderer _templeMask;
        /// <summary>
        /// Local Y positions for the temple mask; the two tutorial heights are chosen between by
        /// screen shape in SetTempleMaskTutorialHeight.
        /// </summary>
        [SerializeField] private float _templeMaskDefaultHeight;
        [SerializeField] private float _templeMaskTutorialHeight;
        [SerializeField] private float _templeMaskTutorialHeightOnSuperpanoramicScreens;
        /// <summary>
        /// Seconds the evolution coroutine waits before any effect starts; added to the duration in
        /// TempleAnimationDuration.
        /// </summary>
        [SerializeField] private float _templeAnimationWaitTimeBeforeStart;
        [SerializeField] private float _templeAnimationDuration;
        /// <summary>
        /// Seconds into the glow phase at which the temple prefab is swapped for the new stage; it
        /// must be below _templeAnimationDuration or the swap never happens.
        /// </summary>
        [SerializeField] private float _templeAnimationPeekTime;
        [SerializeField] private Material _templeAnimationMaterial;
        [SerializeField] private Material _templeDefaultMaterial;
        [SerializeField] private string _templeAnimationMaterialPropertyName;
        [SerializeField] private AnimationCurve _templeGlowAnimationCurve;
        [SerializeField] private AnimationCurve _templeMaskAnimationCurve;
        /// <summary>
        /// Ceiling for mask alpha: SetTempleMaskAlpha multiplies its 0..1 rate by this value.
        /// </summary>
        [SerializeField][Range(0f, 1f)] private float _templeMaskMaxAlpha;
        [SerializeField] private ParticleSystem[] _templeParticles;
        [SerializeField] private ShakeEffect _cameraShakeComponent;
        [SerializeField] private ShakeEffect.Parameters _templeEvolutionShakeParameters;

        /// <summary>
        /// -1 matches no stage, so the first SetTempleStage call always loads a temple.
        /// </summary>
        private int _currentTemple = -1;
        private Coroutine _templeAnimationCoroutine;
        /// <summary>
        /// Deferral state: set when an animation is requested or cut off while the object is
        /// inactive, consumed by OnEnable using _animatedTempleIndex.
        /// </summary>
        private bool _startAnimatedTempleChange = false;
        private int _animatedTempleIndex = -1;
        private bool _animatedTempleChanging = false;

        [Header("Clouds")]
        [SerializeField] private GameObject _dustStorm;
        [SerializeField] private EnvironmentBattleCloud[] _environmentBattleClouds;

        [Header("Ship customizer")]
        [SerializeField] private ShipCustomizer _shipCustomizer;

        [Header("Merchandant animatioin")]
        [SerializeField] private Animation _merchandantAnim;
        [SerializeField] private GameObject _merchandantMessage;

        [Header("Unproduce Units")]
        [SerializeField] private Graphic[] _produceIconGraphic;
        [SerializeField] private ControlInput _unproduceUnitA;
        [SerializeField] private ControlInput _unproduceUnitB;
        [SerializeField] private ControlInput _unproduceUnitC;
        [SerializeField] private Text _unitARate;
        [SerializeField] private Text _unitBRate;
        [SerializeField] private Text _unitCRate;
        [SerializeField] private Vector2 _buildingAnimationScale;

        [Header("Merchant Notification")]
        [SerializeField]private GameObject _merchantNotificationGameObject;
        [SerializeField]private Text _merchantNotificationText;
        [SerializeField]private Graphic _merchantNotificationGraphic;
        [SerializeField]private Vector2 _merchantNotificationAnimationScale;

        [Header("Horgr Combo Info")]
        [SerializeField] private GameObject _horgrComboInfoParent;
        [SerializeField] private CocAnimator _enableComboInfoAnimator;
        [SerializeField] private CocAnimator _stateChangeComboInfoAnimator;
        [SerializeField] private Text _horgrComboInfoLabel;
        [SerializeField] private Image _horgrComboInfoBackground;
        [SerializeField] private Color _horgrComboInfoNormalColor;
        [SerializeField] private Color _horgrComboInfoBoosterColor;

        private const string _percentSign = "%";
        /// <summary>
        /// Sprite renderers of the currently instantiated temple; null until SetTempleStage first
        /// loads one.
        /// </summary>
        private SpriteRenderer[] _templeRenderers;
        #endregion

        public BezierSpline[] PathsBuildingA { get { return _pathsBuildingA; } set { _pathsBuildingA = value; } }
        public BezierSpline[] PathsBuildingB { get { return _pathsBuildingB; } set { _pathsBuildingB = value; } }
        public BezierSpline[] PathsBuildingC { get { return _pathsBuildingC; } set { _pathsBuildingC = value; } }
        public BezierSpline[] PathsCrow { get { return _pathsCrow; } }
        public Transform TapZone { get { return _tapZone; } set { _tapZone = value; } }
        public Transform Totem { get { return _totem; } set { _totem = value; } }
        public Transform TotemTransform { get { return _totemTransform; } set { _totemTransform = value; } }
        public Transform Ship { get { return _ship; } set { _ship = value; } }
        public Transform Water { get { return _water; } set { _water = value; } }
        public GameObject RootGameObject { get { return _rootGameObject; } }
        public Camera Camera { get { return _camera; } }
        public Animation CamAnim { get { return _camAnim; } }
        public Graphic[] BuildingSprites { get { return _buildingSprites; } }
        public Transform[] BuildingPoints { get { return _buildingPoints; } }

        public HorgrController HorgrController { get { return _horgrController; } }
        public List<Vector3> BuilderVillagerPositions
        {
            get
            {
                // Refills whenever the list is empty, so a caller that removes every entry gets
                // the full set again on the next read; positions are captured once and do not
                // follow later child movement.
                if (_builderVillagersTakenPositions == null || _builderVillagersTakenPositions.Count <= 0)
                {
                    for (int i = 0; i < _builderVillagersPositions.childCount; i++)
                    {
                        _builderVillagersTakenPositions.Add(_builderVillagersPositions.GetChild(i).transform.position);
                    }
                }

                return _builderVillagersTakenPositions;
            }
        }
        public FacingInfo[] BuilderVillagersFacingInfo { get { return _builderVillagersFacingInfo; } }
        public SpriteRenderer TempleMask { get { return _templeMask; } }
        public ShipCustomizer ShipCustomizer { get { return _shipCustomizer; } }
        public Animation MerchandantAnim { get {return _merchandantAnim;}}

        public Graphic[] ProduceIconGraphic{ get { return _produceIconGraphic; }}
        public ControlInput UnproduceUnitA { get {return _unproduceUnitA;}}
        public ControlInput UnproduceUnitB { get {return _unproduceUnitB;}}
        public ControlInput UnproduceUnitC { get {return _unproduceUnitC;}}
        public Graphic UnproduceUnitAGraphic{ get; private set;}
        public Graphic UnproduceUnitBGraphic{ get; private set;}
        public Graphic UnproduceUnitCGraphic{ get; private set;}

        public int HorgrLevelUpEveryPerkBuyCount { get { return _horgrLevelUpEveryPerkBuyCount; } }
        /// <summary>
        /// Total time from starting the evolution to restoring the default material: the pre-start
        /// wait plus the glow phase, ignoring frame rounding.
        /// </summary>
        public float TempleAnimationDuration { get { return _templeAnimationDuration + _templeAnimationWaitTimeBeforeStart; } }
        public bool AnimatedTempleChanging { get { return _animatedTempleChanging; } }

        #region METHODS

        #region UNITY LIFECYCLE
        private void Awake()
        {
            // The camera object is expected to carry an Animation component; CamAnim returns
            // whatever this finds.
            _camAnim = _camera.GetComponent<Animation>();
            UnproduceUnitAGraphic = UnproduceUnitA.GetComponent<Graphic>();
            UnproduceUnitBGraphic = UnproduceUnitB.GetComponent<Graphic>();
            UnproduceUnitCGraphic = UnproduceUnitC.GetComponent<Graphic>();
            // A zero duration makes the fade coroutine set alpha 0 and disable the mask before its
            // first yield, so the mask starts hidden.
            SetTempleMaskAlpha(0f, 0f);
            SetTempleMaskDefaultHeight();
            _unproduceUnitA.TapAndHoldDuration = 0f;
            _unproduceUnitB.TapAndHoldDuration = 0f;
            _unproduceUnitC.TapAndHoldDuration = 0f;
        }

        private void Start()
        {
            for (int i = 0; i < _environmentBattleClouds.Length; i++)
            {
                _environmentBattleClouds[i].Init();
            }
        }

        private void OnEnable()
        {
            // Replays an animation that was requested while inactive or cut off by OnDisable,
            // using the stage stored in _animatedTempleIndex.
            if (_startAnimatedTempleChange)
            {
                StartTempleAnimation(_animatedTempleIndex);
                _startAnimatedTempleChange = false;
            }
        }

        private void OnDisable()
        {
            // A running temple animation stops with the object, so its state is restored and the
            // animation is replayed when the object is enabled again.
            if (_animatedTempleChanging)
            {
                _animatedTempleChanging = false;
                // Clears the handle so a later AnimateSetTempleStage does not try to stop a
                // coroutine that already died with the object.
                _templeAnimationCoroutine = null;
                if (_templeRenderers != null)
                    SetTempleMaterial(_templeDefaultMaterial);
                _startAnimatedTempleChange = true;
            }
        }

        #endregion

        #region PUBLIC METHODS

        public void SetTempleStage(int stage, bool noPrestigeDone)
        {
            // With noPrestigeDone the stage is clamped into 1.._templesCount, e.g. with 5 temples
            // stage 7 gives 5 and stage 0 gives 1; otherwise the last temple is always shown.
            int requestedStageResource = noPrestigeDone ? Mathf.Clamp(stage, 1, _templesCount) : _templesCount;
            // Reloads only on a real change, so repeated calls with the same resolved stage keep
            // the current instance and its renderers.
            if (requestedStageResource != _currentTemple)
            {
                _currentTemple = requestedStageResource;
                // Rune stones are switched on only when the resolved stage is the final temple.
                _horgrController.SetRunesStonesState(IsLastTempleStageActive());

                // Only the first child is destroyed, so the parent is expected to hold just the
                // one temple instance.
                if (_templeParent.childCount > 0)
                    Destroy(_templeParent.GetChild(0).gameObject);

                GameObject resource = Resources.Load(string.Format(_templeResourceNameFormat, requestedStageResource)) as GameObject;
                GameObject instantiatedTemple = Instantiate(resource, _templeParent);

                // Replaces the renderer list that SetTempleMaterial iterates, so material swaps
                // after this point affect the new temple.
                _templeRenderers = instantiatedTemple.GetComponentsInChildren<SpriteRenderer>();
            }
        }

        public bool IsLastTempleStageActive()
        {
            return _currentTemple == _templesCount;
        }

        public void AnimateSetTempleStage(int stage)
        {
            // A running evolution is stopped without restoring its material; the new coroutine
            // reapplies materials and restores the default at its end.
            if (_templeAnimationCoroutine != null)
            {
                _animatedTempleChanging = false;
                StopCoroutine(_templeAnimationCoroutine);
            }

            // Coroutines cannot start on an inactive object, so the request is deferred and
            // replayed in OnEnable.
            if (gameObject.activeInHierarchy)
            {
                StartTempleAnimation(stage);
            }
            else
            {
                _startAnimatedTempleChange = true;
                _animatedTempleIndex = stage;
            }
        }

        /// <summary>
        /// Rates above 0 and up to 1 are shifted up by 1 before display. Each label shows
        /// floor(rate / ship strength level * 100) followed by "%". For example, rate 0.5 becomes
        /// 1.5, and with a level of 3 that is 1.5 / 3 * 100 = 50, shown as "50%". A rate of 4 with
        /// the same level shows "133%".
        /// </summary>
        public void SetUnitRates(float rateA, float rateB, float rateC)
        {
            rateA = (rateA > 0f && rateA <= 1f) ? rateA + 1f : rateA;
            rateB = (rateB > 0f && rateB <= 1f) ? rateB + 1f : rateB;
            rateC = (rateC > 0f && rateC <= 1f) ? rateC + 1f : rateC;
            _unitARate.text = (Mathf.Floor(rateA / EconomyManager.Instance.GetShipStrengthCurrentLevel() * 100f)).ToString() + _percentSign;
            _unitBRate.text = (Mathf.Floor(rateB / EconomyManager.Instance.GetShipStrengthCurrentLevel() * 100f)).ToString() + _percentSign;
            _unitCRate.text = (Mathf.Floor(rateC / EconomyManager.Instance.GetShipStrengthCurrentLevel() * 100f)).ToString() + _percentSign;
        }

        /// <summary>
        /// Each call cancels the previous fade, so only the latest target applies; the coroutine
        /// calls this every frame with duration 0 to set alpha directly.
        /// </summary>
        public void SetTempleMaskAlpha(float alphaRate, float duration)
        {
            if (_templeMaskAnimationCoroutine != null)
            {
                StopCoroutine(_templeMaskAnimationCoroutine);
            }
            _templeMaskAnimationCoroutine = StartCoroutine(TempleMaskAlphaAnimation(alphaRate * _templeMaskMaxAlpha, duration));
        }

        /// <summary>
        /// StartCoroutine runs this body up to its first yield at once, so with duration 0 the loop
        /// is skipped and the final alpha is applied in the same call.
        /// </summary>
        private IEnumerator TempleMaskAlphaAnimation(float alpha, float duration)
        {
            // The mask is enabled before fading in and disabled only after reaching zero, so a
            // fade-out stays visible until it finishes.
            if(alpha > 0f)
            {
                _templeMask.enabled = true;
            }
            Color color = _templeMask.color;
            float oriAlpha = color.a;
            // Interpolates from the alpha found at start, so an interrupted fade continues from
            // wherever the previous one left it.
            for(float time = 0f; time < duration; time += Time.deltaTime)
            {
                color.a = Mathf.Lerp(oriAlpha, alpha, (time / duration));
                _templeMask.color = color;
                yield return null;
            }
            color.a = alpha;
            _templeMask.color = color;
            if(alpha <= 0f)
            {
                _templeMask.enabled = false;
            }
            yield return null;
        }

        public void SetRenderElementsActive(bool active)
        {
            // Hides or shows both the scene objects and the screen canvas together.
            _sceneObjects.SetActive(active);
            _canvas.enabled = active;
        }

        public void EnablePanelHiddenElements(bool enable)
        {
            _dustStorm.SetActive(enable);
        }

        public void SetHorgrComboInfo(float comboMultiplier, bool isBoosterActive)
        {
            _horgrComboInfoParent.SetActive(true);
            // Shows the multiplier with an "x" prefix, e.g. 1.5 becomes "x1.5".
            _horgrComboInfoLabel.text = "x" + comboMultiplier;
            _horgrComboInfoBackground.color = isBoosterActive ? _horgrComboInfoBoosterColor : _horgrComboInfoNormalColor;
            _stateChangeComboInfoAnimator.Play(null, null, true);
        }

        public void HideHorgrComboInfo()
        {
            _enableComboInfoAnimator.Play(null, DeactivateHorgrComboInfo, true);
        }

        public void DeactivateHorgrComboInfo()
        {
            _horgrComboInfoParent.SetActive(false);
        }

        public void SetTempleMaskTutorialHeight()
        {
            Vector3 position = _templeMask.transform.localPosition;
            // Uses the taller-screen height on devices reporting a super-panoramic screen and the
            // normal tutorial height otherwise.
            position.y = ResolutionCocfigurator.DeviceHasSuperPanoramicScreen() ? _templeMaskTutorialHeightOnSuperpanoramicScreens : _templeMaskTutorialHeight;
            _templeMask.transform.localPosition = position;
        }

        public void SetTempleMaskDefaultHeight()
        {
            Vector3 position = _templeMask.transform.localPosition;
            position.y = _templeMaskDefaultHeight;
            _templeMask.transform.localPosition = position;
        }

        public void SetBuildingGenerationState(bool[] showParameters)
        {
            // showParameters and _buildingSpritesRender need at least as many entries as
            // _buildingCanvas; a shown building gets its canvas enabled and a white tint, a hidden
            // one a grey tint.
            for(int i = 0; i < _buildingCanvas.Length; i++)
            {
                _buildingCanvas[i].enabled = showParameters[i];
                _buildingSpritesRender[i].color = showParameters[i] ? Color.white : Color.grey;
            }
        }

        public void SetMerchandantMessageActive(bool state)
        {
            _merchandantMessage.SetActive(state);
        }

        public void ActiveMerchantNotification(bool show, int numOffers = 0)
        {
            // The badge stays hidden during a forced tutorial even when show is true; the offer
            // count text is updated either way.
            _merchantNotificationGameObject.SetActive(show && !CocTutorialManager.Instance.IsRunningForcedTutorial);
            _merchantNotificationText.text = numOffers.ToString();   
        }

        public void ShowMerchantNotification(bool activate, bool animate = false, float delay = 0f)
        {
            float animationDuration = 0.3f;
            // In the scale vector, x is the shown scale and y the hidden scale: activating tweens
            // from y to x, deactivating from x to y.
            float baseScale = activate ? _merchantNotificationAnimationScale.y : _merchantNotificationAnimationScale.x;
            float targetScale = activate ? _merchantNotificationAnimationScale.x : _merchantNotificationAnimationScale.y;

            // Any running scale tween on the badge is stopped first so a new tween or a direct
            // scale set is not overwritten by it.
            TweenManager.Instance.TryStopScaleCurve(_merchantNotificationGraphic);

            if(animate)
            {    
                TweenManager.Instance.NewScaleCurve( _merchantNotificationGraphic,
                                                    new Vector3(baseScale, baseScale, baseScale), 
                                                    new Vector3(targetScale, targetScale, targetScale),
                                                    animationDuration,
                                                    TweenManager.Easing.EaseInOutQuart,
                                                    delay,
                                                    TweenManager.LoopMode.None);
            }
            else
            {
                _merchantNotificationGraphic.rectTransform.localScale = new Vector3(targetScale,targetScale,targetScale);
            }      
           
        }

        public void ShowBuildingGraphics(bool activate, bool animate = false, float delay = 0f)
        {
            float animationDuration = 0.6f;
            float baseScale = activate ? _buildingAnimationScale.y : _buildingAnimationScale.x;
            float targetScale = activate ? _buildingAnimationScale.x : _buildingAnimationScale.y;

            foreach (Graphic graphic in _produceIconGraphic)
            {
                TweenManager.Instance.TryStopScaleCurve(graphic);

                // Icons already at the target scale are snapped instead of tweened, so repeating a
                // call does not replay the elastic bounce from the base scale.
                if (animate && graphic.rectTransform.localScale != new Vector3(targetScale, targetScale, targetScale))
                {
                    TweenManager.Instance.NewScaleCurve(graphic, 
                                                        new Vector3(baseScale, baseScale, baseScale), 
                                                        new Vector3(targetScale, targetScale, targetScale),
                                                        animationDuration,
                                                        TweenManager.Easing.EaseOutElastic,
                                                        delay,
                                                        TweenManager.LoopMode.None);
                }
                else
                {
                    graphic.rectTransform.localScale = new Vector3(targetScale, targetScale, targetScale);
                }
            }
           
        }
        #endregion

        #region PRIVATE METHODS
        private void StartTempleAnimation(int stage)
        {
            // Stores the stage so OnDisable and OnEnable can restart this same evolution if the
            // object is disabled midway.
            _animatedTempleIndex = stage;
            _templeAnimationCoroutine = StartCoroutine(TempleAnimationCoroutine(stage));
        }
        #endregion

        #region COROUTINES
        /// <summary>
        /// Sequence: wait, then start sound, particles, mask and shake, then apply the glow
        /// material and run the per-frame glow and mask curves. The temple swaps once at the peek
        /// time, and the default material returns at the end. For example, with a 2 second duration
        /// and 0.8 peek, the curves are evaluated at timer/2 each frame. The swap happens on the
        /// first frame with timer at or past 0.8, where lerpValue is at least 0.4.
        /// </summary>
        private IEnumerator TempleAnimationCoroutine(int stage)
        {
            // Set before the wait so OnDisable also treats the waiting phase as an animation in
            // progress.
            _animatedTempleChanging = true;
            yield return new WaitForSeconds(_templeAnimationWaitTimeBeforeStart);
            AudioManager.Instance.PlayAudio(Sounds.AudioTempleEvolution);
            foreach (ParticleSystem particle in _templeParticles)
            {
                particle.Play();
            }
            SetTempleMaskAlpha(_templeMaskAnimationCurve.Evaluate(0f), 0f);
            _cameraShakeComponent.Play(_templeEvolutionShakeParameters);
            float timer = 0f;
            bool peekTimeReached = false;
            SetTempleMaterial(_templeAnimationMaterial);
            while (timer < _templeAnimationDuration)
            {
                float lerpValue = timer / _templeAnimationDuration;
                // Sets the value on the shared material asset, so every temple, Horgr and rune
                // renderer using it glows in step.
                _templeAnimationMaterial.SetFloat(_templeAnimationMaterialPropertyName, _templeGlowAnimationCurve.Evaluate(lerpValue));
                // The mask is left at the last evaluated curve value after the loop; nothing here
                // fades it back out.
                SetTempleMaskAlpha(_templeMaskAnimationCurve.Evaluate(lerpValue), 0f);
                if (!peekTimeReached && timer >= _templeAnimationPeekTime)
                {
                    peekTimeReached = true;
                    // The stage is clamped as for a pre-prestige temple; the new prefab brings its
                    // own materials, hence the glow material is reapplied right after.
                    SetTempleStage(stage, true);
                    SetTempleMaterial(_templeAnimationMaterial);
                }
                yield return null;
                // The timer advances after the yield, so the first frame evaluates the curves at
                // exactly 0.
                timer += Time.deltaTime;
            }

            // The default material is restored when the loop finishes, or by OnDisable if the
            // object is disabled midway.
            SetTempleMaterial(_templeDefaultMaterial);
            _animatedTempleChanging = false;
        }

        /// <summary>
        /// Assigns sharedMaterial so all temple renderers reference the same material instance that
        /// the coroutine animates, and applies it to the Horgr and its runes as well. It needs
        /// _templeRenderers to have been filled by SetTempleStage.
        /// </summary>
        private void SetTempleMaterial(Material material)
        {
            foreach(SpriteRenderer renderer in _templeRenderers)
            {
                renderer.sharedMaterial = material;
            }

            _horgrController.SetHorgrMaterial(material);
            _horgrController.SetRunesMaterial(material);
        }
        #endregion

        #endregion

        #region AUX_CLASSES
        /// <summary>
        /// Per-villager flags, serializable so the array can be filled in the Inspector; code can
        /// only read them.
        /// </summary>
        [System.Serializable]
        public class FacingInfo
        {
            [SerializeField] private bool _shouldFaceCamera;
            [SerializeField] private bool _shouldFlipX;

            public bool ShouldFaceCamera { get { return _shouldFaceCamera; } }
            public bool ShouldFlipX { get { return _shouldFlipX; } }
        }
        #endregion
    }
}
