/*
 * Shows one hero as a UI card and passes pointer input on the card to callbacks that receive the
 * hero id. Configure or ConfigureGenericHero first wires the ControlInput handlers through
 * ConfigureCommonElements, activates and enables the card, then calls ChangeHeroConfiguration,
 * which loads the hero's economy documents and sprites and runs UpdateDinamicInfo to apply every
 * refresh step to the current HeroData. Life-bar filling and the dead-state countdown run as
 * coroutines whose handles are kept in fields, so a later refresh can stop the running one before
 * starting another. Heal and revive feedback reuse RefreshLife and RefreshDeadState, and a
 * localization change re-runs UpdateDinamicInfo.
 */
using System.Collections;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using TaldeNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
    public class HeroCardControl : MonoBehaviour
    {
        public int HeroId
        {
            get
            {
                return _heroId;
            }
        }

        public ControlInput CardControlInput
        {
            get
            {
                return _cardControlInput;
            }
        }

        public Sprite SpriteClass
        {
            get
            {
                return _spriteClass.sprite;
            }
        }

        public bool ShowLifeBar
        {
            get
            {
                return _showLifeBar;
            }
            set
            {
                _showLifeBar = value;
            }
        }

        public GameObject Glow
        {
            get
            {
                return _glowGameObject;
            }
        }

        public Image Frame
        {
            get
            {
                return _heroFrame;
            }
        }

        public delegate void OnLifeBarCompletelyFilledHandler();

        /// <summary>
        /// Raised by RefreshLifeCoroutine when the bar reaches full after starting from a lower
        /// fill, so a bar that is already full when the coroutine starts does not raise it.
        /// </summary>
        public event OnLifeBarCompletelyFilledHandler OnLifeBarCompletelyFilled;

        [SerializeField]
        private Text _tempHeroName;

        [SerializeField]
        private ControlInput _cardControlInput = null;

        [Header("Background")]
        [SerializeField]
        private Image _background = null;

        [Header("Class")]
        [SerializeField]
        private Image _spriteClass;

        [Header("Level")]
        [SerializeField]
        private Text _levelText = null;

        [Header("Life")]
        [SerializeField]
        private GameObject _lifeBarBorder = null;

        [SerializeField]
        private GameObject _lifeBar = null;

        [SerializeField]
        private Image _lifeBarImage = null;
        /// <summary>
        /// Instantiated under the life bar image by PlayLifeBarHealFeedback only while
        /// _lifeBarParticlesTransform is null, so every later heal reuses that one instance.
        /// </summary>
        [SerializeField]
        private RectTransform _lifeBarParticlesPrefab = null;
        [SerializeField]
        private Vector3 _lifeBarParticlesScale = Vector3.one;

        [Header("Dead")]
        [SerializeField]
        private GameObject _deadStateGameObject = null;

        [SerializeField]
        private Text _deadStateTimer = null;

        [Header("Revive feedback")]
        [SerializeField]
        private Image _whiteMask = null;

        [SerializeField]
        private Color _whiteMaskStartColor;

        [SerializeField]
        private Color _whiteMaskEndColor;

        [SerializeField]
        private float _whiteMaskAnimDuration;

        [SerializeField]
        private TweenManager.Easing _whiteMaskAnimEasing;

        [SerializeField]
        private RectTransform _reviveParticlesPosition = null;

        [SerializeField]
        private Vector3 _reviveParticlesScale = Vector3.one;

        [Header("Disabled")]
        [SerializeField]
        private GameObject _disabledStateGameObject = null;

        [Header("Sprites")]
        [SerializeField]
        private Image _heroCardSprite = null;

        [SerializeField]
        private Image _heroFrame = null;

        [SerializeField]
        private Image _heroFrameBar = null;

        [SerializeField]
        private GameObject _inDeckIcon = null;

        [SerializeField]
        private GameObject _opacityMask = null;

        [Header("Glow")]
        [SerializeField]
        private GameObject _glowGameObject = null;

        [Header("Alert")]
        [SerializeField]
        private GameObject _alert;

        [Header("Ascend Alert")]
        [SerializeField]
        private GameObject _ascendAlertGameObject = null;

        [Header("Merge Bonus")]
        [SerializeField]
        private Text _bonusByMergeValueLabel = null;
        [SerializeField]
        private GameObject _bonusByMergeStaticLabel = null;

        private bool _showLifeBar;
        /// <summary>
        /// Null hides both merge bonus labels; any other value is shown as a percentage, for
        /// example "12" becomes "+12%".
        /// </summary>
        private string _bonusByMerge = null;
        private DocHero _docHero = null;
        private DocTierLevel _docTierHero = null;
        private HeroData _heroData;
        private System.Action<int> _onCardDownAction;
        private System.Action<int> _onCardBeginDragAction;
        private System.Action<int> _onCardEndDragAction;
        private System.Action<int> _onCardClickAction;
        private System.Action<int> _onCardTapAndHoldAction;
        private System.Action<int> _onCardResetTapAndHoldAction;
        /// <summary>
        /// Kept so RefreshDeadState can stop the countdown it started earlier before starting a new
        /// one; otherwise two countdowns would write the same timer label.
        /// </summary>
        private Coroutine _deadTimerCoroutine;
        /// <summary>
        /// Kept so RefreshLife can stop the previous fill loop before starting another, leaving one
        /// loop writing the bar's fill amount.
        /// </summary>
        private Coroutine _refreshLifeCoroutine;

        private bool _cardEnabled = true;
        private bool _allowDeadState = true;
        /// <summary>
        /// Stays -1 until a hero is configured, and generic cards keep -1; this value is passed to
        /// every input callback.
        /// </summary>
        private int _heroId = -1;
        private RectTransform _lifeBarParticlesTransform;
        /// <summary>
        /// Reset to zero when the particles are created, and only its x is changed afterwards, so
        /// the particles stay at the bar's vertical origin.
        /// </summary>
        private Vector3 _lifeBarParticlesPosition;

        /// <summary>
        /// The flags are stored before ChangeHeroConfiguration because its refresh steps read them.
        /// With a negative heroId that call stores the id and returns, so the earlier HeroData and
        /// visuals stay as they were.
        /// </summary>
        public void Configure(int heroId, HeroData heroData = null, ScrollRect scrollRect = null, System.Action<int> onCardClickAction = null, System.Action<int> onCardDownAction = null, System.Action<int> onCardBeginDragAction = null,
            System.Action<int> onCardEndDragAction = null, System.Action<int> onCardTapAndHoldAction = null, System.Action<int> onCardResetTapAndHoldAction = null, float tapAndHoldDuration = 1f, bool showLifeBar = true, string bonusByMerge = null, bool allowDeadState = true)
        {
            ConfigureCommonElements(scrollRect, onCardClickAction, onCardDownAction, onCardBeginDragAction, onCardEndDragAction, onCardTapAndHoldAction, onCardResetTapAndHoldAction, tapAndHoldDuration);

            _showLifeBar = showLifeBar;
            _bonusByMerge = bonusByMerge;
            _allowDeadState = allowDeadState;

            // The object is activated before the refresh so that activeInHierarchy can be true
            // when RefreshLife and RefreshDeadState try to start their coroutines.
            gameObject.SetActive(true);

            EnableCard(true);

            ChangeHeroConfiguration(heroId, heroData);
        }

        /// <summary>
        /// Builds a placeholder HeroData with id -1 and Hp 1, which fills the bar completely. It
        /// passes checkId false so the negative id still loads documents and sprites. The life bar
        /// and the merge bonus are turned off, while _allowDeadState keeps whatever value it had
        /// before.
        /// </summary>
        public void ConfigureGenericHero(int heroType, int rank, int level = 1, ScrollRect scrollRect = null, System.Action<int> onCardClickAction = null, System.Action<int> onCardDownAction = null, System.Action<int> onCardBeginDragAction = null,
            System.Action<int> onCardEndDragAction = null, System.Action<int> onCardTapAndHoldAction = null, System.Action<int> onCardResetTapAndHoldAction = null, float tapAndHoldDuration = 1f, bool simpleMode = false)
        {
            ConfigureCommonElements(scrollRect, onCardClickAction, onCardDownAction, onCardBeginDragAction, onCardEndDragAction, onCardTapAndHoldAction, onCardResetTapAndHoldAction, tapAndHoldDuration);

            _heroData = new HeroData();
            _heroData.Id = -1;
            _heroData.Rank = rank;
            _heroData.Hp = 1;
            _heroData.Level = level;
            _heroData.Type = (PoolManager.HeroType)heroType;
            _showLifeBar = false;
            _bonusByMerge = null;

            gameObject.SetActive(true);

            EnableCard(true);

            ChangeHeroConfiguration(_heroData.Id, _heroData, false);
        }

        /// <summary>
        /// The id is stored before the early return, so callbacks and the deck check use the new id
        /// even when no hero data is loaded. Hp is written directly as the fill amount, so
        /// RefreshLife's coroutine starts from the current Hp and does not animate on
        /// configuration.
        /// </summary>
        public void ChangeHeroConfiguration(int heroId, HeroData heroData, bool checkId = true)
        {
            _heroId = heroId;

            if (checkId && heroId < 0)
            {
                return;
            }

            _heroData = heroData;
            _docHero = Singleton<EconomyManager>.Instance.GetHeroes((int)_heroData.Type);
            _docTierHero = Singleton<EconomyManager>.Instance.GetDocTierHeroes(_heroData.Rank, (int)_heroData.Type, _heroData.Level);

            _heroCardSprite.sprite = Singleton<HeroAssetsManager>.Instance.GetHeroSprite((int)_heroData.Type);
            // For heroId 7 the label reads "7-" followed by the document's name.
            _tempHeroName.text = heroId + "-" + _docHero.Name;
            _lifeBarImage.fillAmount = _heroData.Hp;

            UpdateDinamicInfo();
        }

        /// <summary>
        /// Re-reads the tier document because Rank or Level may have changed on the HeroData the
        /// card holds. Every refresh step reads _heroData, so a hero must have been configured
        /// before this runs.
        /// </summary>
        public void UpdateDinamicInfo()
        {
            _docTierHero = Singleton<EconomyManager>.Instance.GetDocTierHeroes(_heroData.Rank, (int)_heroData.Type, _heroData.Level);

            RefreshLife();
            RefreshDeadState();
            RefreshLevel();
            RefreshFrame();
            RefreshBackgroundColor();
            RefreshClass();
            RefreshIconDeck();
            RefreshBonusByMerge();
        }

        /// <summary>
        /// Only shows or hides the disabled overlay, which is the inverse of the flag; the input
        /// handlers in this class do not read _cardEnabled.
        /// </summary>
        public void EnableCard(bool enableCard)
        {
            _cardEnabled = enableCard;
            _disabledStateGameObject.SetActive(!_cardEnabled);
        }

        public void ChangeSpriteColor(Color c)
        {
            _heroCardSprite.color = c;
        }

        public void ShowGlow(bool show)
        {
            _glowGameObject.SetActive(show);
        }

        public void EnableOpacityMask(bool enable)
        {
            _opacityMask.SetActive(enable);
        }

        public void EnableNotification(bool show)
        {
            _alert.SetActive(show);
        }

        public void EnableAscendAlert(bool enable)
        {
            _ascendAlertGameObject.SetActive(enable);
        }

        /// <summary>
        /// Lets other code trigger the click callback without a pointer; unlike OnCardClick, it
        /// plays no sound.
        /// </summary>
        public void RunCardClickAction()
        {
            if (_onCardClickAction != null)
            {
                _onCardClickAction(_heroId);
            }
        }

        /// <summary>
        /// RefreshLife restarts the fill loop first; that loop moves the particles along the bar
        /// each frame and turns their emission off once the fill is within 0.02 of Hp. The particle
        /// instance is created on the first heal only, then placed at the current fill edge and set
        /// emitting.
        /// </summary>
        public void PlayLifeBarHealFeedback()
        {
            RefreshLife();

            if (_lifeBarParticlesTransform == null)
            {
                _lifeBarParticlesTransform = Instantiate(_lifeBarParticlesPrefab, _lifeBarImage.rectTransform);
                _lifeBarParticlesTransform.localScale = _lifeBarParticlesScale;
                _lifeBarParticlesPosition = Vector3.zero;
            }

            UpdateLifeBarParticlesPosition();
            EnableLifeBarParticlesEmission(true);
        }

        /// <summary>
        /// The dead overlay is refreshed after half of _whiteMaskAnimDuration, the same half value
        /// given to the color tween; for example, with 0.8 seconds the overlay changes after 0.4
        /// seconds. The mask object is activated here and is not deactivated in this class.
        /// </summary>
        public void PlayReviveFeedback()
        {
            StartCoroutine(RefreshDeadStateDelayed(_whiteMaskAnimDuration / 2));

            _whiteMask.gameObject.SetActive(true);
            Singleton<TweenManager>.Instance.NewColorCurve(_whiteMask, _whiteMaskStartColor, _whiteMaskEndColor, _whiteMaskAnimDuration / 2, _whiteMaskAnimEasing, 0, TweenManager.LoopMode.PingPong, _whiteMaskAnimDuration);

            FXScreenController.ScreenController.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_02, _reviveParticlesPosition, _reviveParticlesScale);

            PlayLifeBarHealFeedback();
        }

        /// <summary>
        /// Each input handler ignores the control and event data and forwards only the hero id; a
        /// null callback means the event is ignored.
        /// </summary>
        private void OnCardDown(IControlInput controlInput, PointerEventData eventData)
        {
            if (_onCardDownAction != null)
            {
                _onCardDownAction(_heroId);
            }
        }

        private void OnCardBeginDrag(IControlInput controlInput, PointerEventData eventData)
        {
            if (_onCardBeginDragAction != null)
            {
                _onCardBeginDragAction(_heroId);
            }
        }

        private void OnCardEndDrag(IControlInput controlInput, PointerEventData eventData)
        {
            if (_onCardEndDragAction != null)
            {
                _onCardEndDragAction(_heroId);
            }
        }

        private void OnCardClick(IControlInput controlInput, PointerEventData eventData)
        {
            // The select sound plays on every click, even when no click callback is set.
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            RunCardClickAction();
        }

        private void OnCardTapAndHold(IControlInput controlInput, PointerEventData eventData)
        {
            if (_onCardTapAndHoldAction != null)
            {
                _onCardTapAndHoldAction(_heroId);
            }
        }

        private void OnCardResetTapAndHold(IControlInput controlInput, PointerEventData eventData)
        {
            if (_onCardResetTapAndHoldAction != null)
            {
                _onCardResetTapAndHoldAction(_heroId);
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription when a card is
        /// configured again. The callbacks are always replaced, so passing null clears one set
        /// earlier, while the scroll rect is replaced only when one is given.
        /// </summary>
        private void ConfigureCommonElements(ScrollRect scrollRect, System.Action<int> onCardClickAction, System.Action<int> onCardDownAction, System.Action<int> onCardBeginDragAction, System.Action<int> onCardEndDragAction, System.Action<int> onCardTapAndHoldAction, 
            System.Action<int> onCardResetTapAndHoldAction, float tapAndHoldDuration)
        {
            if (scrollRect != null)
            {
                _cardControlInput.ScrollRect = scrollRect;
            }

            _cardControlInput.OnInputDownEvent -= OnCardDown;
            _cardControlInput.OnInputDownEvent += OnCardDown;

            _cardControlInput.OnInputClickEvent -= OnCardClick;
            _cardControlInput.OnInputClickEvent += OnCardClick;

            _cardControlInput.OnBeginDragEvent -= OnCardBeginDrag;
            _cardControlInput.OnBeginDragEvent += OnCardBeginDrag;

            _cardControlInput.OnEndDragEvent -= OnCardEndDrag;
            _cardControlInput.OnEndDragEvent += OnCardEndDrag;

            _cardControlInput.OnInputTapAndHoldEvent -= OnCardTapAndHold;
            _cardControlInput.OnInputTapAndHoldEvent += OnCardTapAndHold;

            _cardControlInput.OnInputResetTapAndHoldEvent -= OnCardResetTapAndHold;
            _cardControlInput.OnInputResetTapAndHoldEvent += OnCardResetTapAndHold;

            _cardControlInput.TapAndHoldDuration = tapAndHoldDuration;

            _onCardDownAction = onCardDownAction;
            _onCardClickAction = onCardClickAction;
            _onCardBeginDragAction = onCardBeginDragAction;
            _onCardEndDragAction = onCardEndDragAction;
            _onCardTapAndHoldAction = onCardTapAndHoldAction;
            _onCardResetTapAndHoldAction = onCardResetTapAndHoldAction;
        }

        /// <summary>
        /// Start runs only once the object is active, so a card that is never activated does not
        /// follow localization changes; OnDestroy removes the handler so a destroyed card is not
        /// called.
        /// </summary>
        private void Start()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateDinamicInfo;
            I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateDinamicInfo;
        }

        private void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateDinamicInfo;
        }

        #region Refresh methods

        /// <summary>
        /// Unity cannot start a coroutine on an inactive object, so an inactive card only shows the
        /// bar; its fill is left as ChangeHeroConfiguration or a previous loop set it.
        /// </summary>
        private void RefreshLife()
        {
            if (_showLifeBar)
            {
                _lifeBar.SetActive(true);
                _lifeBarBorder.SetActive(true);

                if (_refreshLifeCoroutine != null)
                {
                    StopCoroutine(_refreshLifeCoroutine);
                }

                if (gameObject.activeInHierarchy)
                {
                    _refreshLifeCoroutine = StartCoroutine(RefreshLifeCoroutine());
                }
            }
            else
            {
                if (_refreshLifeCoroutine != null)
                {
                    StopCoroutine(_refreshLifeCoroutine);
                }

                _lifeBar.SetActive(false);
                _lifeBarBorder.SetActive(false);
            }
        }

        /// <summary>
        /// The dead overlay is optional. When dead state is not allowed the overlay is hidden
        /// whatever the Hp; otherwise it shows for a hero that is not alive, and its countdown
        /// restarts.
        /// </summary>
        private void RefreshDeadState()
        {
            if (_deadStateGameObject != null)
            {
                if (!_allowDeadState)
                {
                    _deadStateGameObject.SetActive(false);
                }
                else
                {
                    _deadStateGameObject.SetActive(!_heroData.IsAlive);
                    if (_deadTimerCoroutine != null)
                    {
                        StopCoroutine(_deadTimerCoroutine);
                    }

                    if (!_heroData.IsAlive && gameObject.activeInHierarchy)
                    {
                        _deadTimerCoroutine = StartCoroutine(DeadTimeCoroutine());
                    }
                }
            }
        }

        #endregion Refresh methods

        /// <summary>
        /// Reads the remaining time once and then counts down locally, once per second. For
        /// example, 125.4 seconds is shown as 125.4, then 124.4, and so on, with 0.4 as the last
        /// value. When the loop ends the label keeps its last text and the overlay stays until the
        /// next RefreshDeadState; with zero or less, nothing is written.
        /// </summary>
        private IEnumerator DeadTimeCoroutine()
        {
            double remainingSeconds = HeroesManager.Instance.GetHeroSecondsLeftToRevive(_heroData);
            while (remainingSeconds > 0)
            {
                var remainingTimeSpan = System.TimeSpan.FromSeconds(remainingSeconds);
                _deadStateTimer.text = TimeUtil.FormatTimeSpan(remainingTimeSpan);

                remainingSeconds--;
                yield return new WaitForSeconds(1);
            }
        }

        private void RefreshLevel()
        {
            // For Level 5 the text is the localized label, a space and "5".
            _levelText.text = TextsInGameData.Instance.HEROES_LEVEL_LABEL + " " + _heroData.Level;
        }

        private void RefreshFrame()
        {
            // The frame sprite is chosen by rank; the frame bar is optional and is skipped when it
            // is not assigned.
            _heroFrame.sprite = HeroAssetsManager.Instance.GetFrameSprite(_heroData.Rank);

            if (_heroFrameBar != null)
            {
                _heroFrameBar.sprite = HeroAssetsManager.Instance.GetFrameBarSprite(_heroData.Rank);
            }
        }

        private void RefreshBackgroundColor()
        {
            _background.color = HeroAssetsManager.Instance.GetHeroBackgroundColorFor(_heroData.Rank);
        }

        /// <summary>
        /// Each of the archetypes A, B and C selects its own class sprite; any other value leaves
        /// the previous sprite, which SpriteClass exposes.
        /// </summary>
        private void RefreshClass()
        {
            switch (HeroesManager.Instance.GetArquetype((int)_heroData.Type))
            {
                case Fighter.FighterArquetype.A:
                    _spriteClass.sprite = HeroAssetsManager.Instance.STRSPRITE;
                    break;

                case Fighter.FighterArquetype.B:
                    _spriteClass.sprite = HeroAssetsManager.Instance.AGISPRITE;
                    break;

                case Fighter.FighterArquetype.C:
                    _spriteClass.sprite = HeroAssetsManager.Instance.DEFSPRITE;
                    break;
            }
        }

        private void RefreshIconDeck()
        {
            // The lookup uses _heroId, so it follows the id stored by ChangeHeroConfiguration even
            // when that call returned early.
            if (HeroesManager.Instance.ExistsInDeck(HeroesManager.Instance.DeckPlayerHeroes, _heroId))
            {
                _inDeckIcon.SetActive(true);
            }
            else
            {
                _inDeckIcon.SetActive(false);
            }
        }

        private void RefreshBonusByMerge()
        {
            if (_bonusByMerge == null)
            {
                _bonusByMergeValueLabel.gameObject.SetActive(false);
            }
            else
            {
                _bonusByMergeValueLabel.text = "+" + _bonusByMerge + "%";
                _bonusByMergeValueLabel.gameObject.SetActive(true);
            }
            
            // The static label follows the same null check as the value label, so both always show
            // or hide together.
            _bonusByMergeStaticLabel.SetActive(_bonusByMerge != null);
        }

        #region CoroutineLifeBarFilling

        /// <summary>
        /// The start fill is captured once. While the hero is alive the bar moves toward Hp, and
        /// while the hero is dead the bar is held at zero. The loop keeps running until the fill
        /// reaches 1, so it keeps following later Hp changes, checking every 0.15 seconds once the
        /// bar has caught up.
        /// </summary>
        private IEnumerator RefreshLifeCoroutine()
        {
            float initialFillAmount = _lifeBarImage.fillAmount;
            float timer = 0;

            do
            {
                if (_heroData.IsAlive)
                {
                    // Within 0.02 of Hp the bar snaps to the exact value and the heal particles
                    // stop emitting.
                    if (Mathf.Abs(_lifeBarImage.fillAmount - _heroData.Hp) < 0.02f)
                    {
                        _lifeBarImage.fillAmount = _heroData.Hp;
                        EnableLifeBarParticlesEmission(false);
                        yield return new WaitForSeconds(0.15f);
                    }
                    else
                    {
                        // Lerp clamps its progress to 1, so the bar reaches Hp after (1 - start
                        // fill) seconds. For example, with a start fill of 0.4 and Hp 1, after 0.3
                        // seconds the progress is 0.5 and the fill is 0.7, and the bar is full
                        // after 0.6 seconds. The timer keeps growing, so later Hp changes jump
                        // straight to the new value.
                        _lifeBarImage.fillAmount = Mathf.Lerp(initialFillAmount, _heroData.Hp, timer / (1 - initialFillAmount));
                        UpdateLifeBarParticlesPosition();
                        timer += Time.deltaTime;
                        yield return null;
                    }
                }
                else
                {
                    // A dead hero's bar is emptied and checked again each second, so the loop
                    // keeps running until the hero is revived and the bar fills.
                    _lifeBarImage.fillAmount = 0;
                    yield return new WaitForSeconds(1);
                }
            }
            while (_heroData != null && _lifeBarImage.fillAmount < 1f);

            // Comparing with the start fill keeps a bar that was already full from notifying.
            if (_heroData != null && !Mathf.Approximately(_lifeBarImage.fillAmount, initialFillAmount))
            {
                // Notify that life bar is full
                NotifyLifeBarCompletelyFilled();
            }
        }

        private void NotifyLifeBarCompletelyFilled()
        {
            if (OnLifeBarCompletelyFilled != null)
            {
                OnLifeBarCompletelyFilled();
            }
        }

        /// <summary>
        /// Turns the emission module of every child particle system on or off; particles already
        /// emitted finish their lifetime. Does nothing before the first heal creates the instance.
        /// </summary>
        private void EnableLifeBarParticlesEmission(bool enable)
        {
            if (_lifeBarParticlesTransform != null)
            {
                var particleSystems = _lifeBarParticlesTransform.GetComponentsInChildren<ParticleSystem>();
                foreach (var ps in particleSystems)
                {
                    var emission = ps.emission;
                    emission.enabled = enable;
                }
            }
        }

        /// <summary>
        /// Places the particles at the fill fraction of the rect's width from its left edge. For
        /// example, with a rect from -50 to 50 and a fill of 0.3, x is -20. It also reactivates the
        /// instance.
        /// </summary>
        private void UpdateLifeBarParticlesPosition()
        {
            if (_lifeBarParticlesTransform != null)
            {
                _lifeBarParticlesTransform.gameObject.SetActive(true);
                _lifeBarParticlesPosition.x = Mathf.Lerp(_lifeBarImage.rectTransform.rect.min.x, _lifeBarImage.rectTransform.rect.max.x, _lifeBarImage.fillAmount);
                _lifeBarParticlesTransform.anchoredPosition3D = _lifeBarParticlesPosition;
            }
        }

        #endregion CoroutineLifeBarFilling

        private IEnumerator RefreshDeadStateDelayed(float delayInSeconds)
        {
            yield return new WaitForSeconds(delayInSeconds);
            RefreshDeadState();
        }
    }
}
