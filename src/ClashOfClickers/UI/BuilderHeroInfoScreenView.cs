/*
 * Shows one ally hero on a Unity screen: name, rarity, damage and health, heal and revive
 * controls, and an animated experience bar, with two tabs for levelling up and ascending.
 * Configure loads the hero from UserManager and keeps a copy as the simulated hero, and
 * RefreshNextExp draws the bar from that copy. InitTabs must run before any tab or page method,
 * and Configure before any refresh, because those read the fields they set. The bar animation's
 * progress is kept in fields between calls, so each new animation starts where the last one
 * stopped.
 */
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BuilderHeroInfoScreenView : ScreenView
    {

        [SerializeField] private ControlInput _closeButtonControlInput;
        [SerializeField] private Text _heroNameText;

        [SerializeField] private HeroCardControl _heroCardControlPrefab;
        [SerializeField] private GameObject _heroCardBackgroundPrefab;

        [Header("Screens")]
        [SerializeField] private CocPanel _screenHero;

        public CocPanel ScreenHero => _screenHero;

        [Header("Pages")]
        [SerializeField] private GameObject _upgradePageBlockedTooltip;

        [Header("Hero Area")]
        [SerializeField] private Transform _heroStatsTransform;
        /// <summary>
        /// Created on the first Configure and reused for later heroes.
        /// </summary>
        private HeroCardControl _card;
        [SerializeField] private PrefabInstantiator _cardInstantiator;
        [SerializeField] private Text _rarityText;
        [SerializeField] private Image _rarityImage;
        [SerializeField] private GameObject _arrowsUpParent;
        [SerializeField] private Image[] _arrowsUp;
        [SerializeField] private RectTransform _experienceBar;
        [SerializeField] private Text _damageText, _healthText;
        [SerializeField] private CocButton _affinitiesButton;
        [SerializeField] private Text _levelText, _expText;
        [SerializeField] private Image _experienceBarImage;
        [SerializeField] private Color _experienceBarNormalColor, _experienceBarNextLevelColor;

        [Header("Life")]
        [SerializeField] private GameObject _heroHealGameObject;
        [SerializeField] private ControlInput _heroHealButtonControlInput;

        [Header("Revive")]
        [SerializeField] private GameObject _heroReviveGameObject;
        [SerializeField] private ControlInput _heroReviveApplesButtonControlInput;

        [Header("Upgrade")]
        [SerializeField] private Color _baseColor;
        [SerializeField] private Color _animColor;
        [SerializeField] private Color _upColor;
        /// <summary>
        /// Right offset of the bar rect at a full level; the shown fill is this width times the
        /// fractional part of the absolute fill.
        /// </summary>
        [SerializeField] private float _widthExpBar;

        [Header("Ascend Area")]
        [SerializeField] private GameObject _ascendNotification;

        [Header("Focus On Objects")]
        [SerializeField] private Graphic _focusOnHeroeStats;
        [SerializeField] private Graphic _focusOnAscend;

        [Header("Debug Objects")]
        [SerializeField] private GameObject _testButtons;
        [SerializeField] private ControlInput _testKillControlInput;
        [SerializeField] private ControlInput _testSlapControlInput;

        /// <summary>
        /// Stays -1 until Configure is called.
        /// </summary>
        private int _heroId = -1;
        private DocTierLevel _docTierHero;

        private HeroData _heroData;
        /// <summary>
        /// Copy made by DuplicateHero in Configure and exposed through SimulatedHero; when its
        /// Level differs from _heroData.Level, the screen shows a pending level up.
        /// </summary>
        private HeroData _heroSimulated;

        private Coroutine _deadTimerCoroutine;
        private Coroutine _lifeBarCoroutine;
        private Coroutine _animateLevelUpCoroutine;
        /// <summary>
        /// Level plus progress within it, so 3.25 means level 3 with a quarter of the next
        /// threshold. It starts at 0 and persists across animations, so the bar runs from the last
        /// shown value to the new target.
        /// </summary>
        private float _animBarAbsoluteFill;
        /// <summary>
        /// Integer part of _animBarAbsoluteFill last written to the level text; a change in it
        /// marks a level boundary crossing.
        /// </summary>
        private int _animBarCurrentLevel;
        /// <summary>
        /// Last animated damage and health values; these are the starting points for the next
        /// interpolation.
        /// </summary>
        private float _animCurrentHeroPower;
        private float _animCurrentHeroLife;

        private HeroPages _currentHeroPage;
        public enum HeroPages
        {
            UPGRADE,
            ASCEND,
        }

        private CocTabManager _tabManager;
        private TabHeroInfoLevelUp _tabLevelUp;
        private TabHeroInfoAscend _tabAscend;
        
        public CocButton MergeButton => _tabLevelUp.MergeButton;
        public ControlInput CloseButtonControlInput => _closeButtonControlInput;
        public ControlInput UseAppleButtonControlInput => _heroReviveApplesButtonControlInput;
        public ControlInput HealButtonControlInput => _heroHealButtonControlInput;
        public Transform HeroStatsTransform => _heroStatsTransform;
        public int CurrentHeroId { get { return _heroId; } }
        public HeroData CurrentHeroData { get { return _heroData; } }
        public HeroData SimulatedHero {
          get { return _heroSimulated; }
          set { _heroSimulated = value; } }
        public List<int> HeroesIdsToMerge { get { return _tabLevelUp.HeroesIdsToMerge; } }
        public CocButton AffinitiesButton { get { return _affinitiesButton; } }
        /// <summary>
        /// Falls back to fetching tab index 1 when _tabAscend is still null, which still requires
        /// _tabManager from InitTabs.
        /// </summary>
        public CocButton AscendButtonRarity  
        {
            get
            {
                if (_tabAscend == null)
                {
                    _tabAscend = _tabManager.GetTabContent(1) as TabHeroInfoAscend;
                }
                return _tabAscend.AscendButtonRarity;
            }
        }
        public CocInfiniteScroll HeroesScroll { get { return _tabLevelUp.HeroesScroll; } }
        public Graphic FocusOnHeroeStats { get { return _focusOnHeroeStats; }}
        public Graphic FocusOnAscend { get { return _focusOnAscend; }}
        public GameObject TestButtons { get { return _testButtons; } }
        public ControlInput TestKillControlInput { get { return _testKillControlInput; } }
        public ControlInput TestSlapControlInput { get { return _testSlapControlInput; } }

        /// <summary>
        /// Tab index 0 is the level-up tab and index 1 is the ascend tab, matching the HeroPages
        /// values that ChangeToPage casts to int.
        /// </summary>
        public void InitTabs()
        {
            _tabManager = GetComponent<CocTabManager>();
            _tabManager.Init();
            _tabLevelUp = _tabManager.GetTabContent(0) as TabHeroInfoLevelUp;
            _tabAscend = _tabManager.GetTabContent(1) as TabHeroInfoAscend;
        }

        /// <summary>
        /// Both parameters are ignored; only the level-up tab is initialised.
        /// </summary>
        public void Init(int numItems, bool cascadeInstantiation = true)
        {
            _tabLevelUp.Init();
        }
        /// <summary>
        /// Every call replaces the simulated hero with a fresh copy, so any preview from the
        /// previous hero or visit is dropped.
        /// </summary>
        public void Configure(int heroId)
        {
            _heroId = heroId;
            _heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
            _heroSimulated = _heroData.DuplicateHero();
            if (_card == null)
            {
                _card = _cardInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
            }
            _card.Configure(heroId, _heroData);
            _card.UpdateDinamicInfo();
        }

        /// <summary>
        /// RefreshUpgrade runs last. Because StartCoroutine runs synchronously to its first yield,
        /// the animation writes the damage and health texts at once, replacing the values
        /// RefreshHeroStats just set.
        /// </summary>
        public void RefreshPanel(bool animate = true)
        {
            RefreshHeroInfo();
            RefreshHeroStats();
            RefreshLife();
            RefreshRevive();
            RefreshRarity();
            RefreshCard();
            RefreshAscend();
            RefreshUpgrade(animate);
        }

        /// <summary>
        /// Updates only the text-based parts; stats, life and the experience bar are left as they
        /// are.
        /// </summary>
        public void RefreshDynamicTexts()
        {
            RefreshHeroInfo();
            RefreshRarity();
            RefreshAscend();
        }

        // Refreshes the dynamic info shown on the hero card
        public void RefreshCard()
        {
            _card.UpdateDinamicInfo();
        }

        #region Grid LV1
        public void ClearHeroList()
        {
            _tabLevelUp.ClearHeroList();
        }
        #endregion


        #region Pages
        /// <summary>
        /// When the hero is at the maximum level for its current rank, the upgrade tab is locked
        /// and the blocked tooltip is shown; otherwise both are reversed.
        /// </summary>
        public void UpdateTabs()
        {
            if (Singleton<HeroesManager>.Instance.HasHeroReachedMaxLevelForCurrentRank(_heroData))
            {
                _upgradePageBlockedTooltip.SetActive(true);
                _tabManager.LockTab(0);
            }
            else
            {
                _upgradePageBlockedTooltip.SetActive(false);
                _tabManager.UnlockTab(0);
            }
        }

        /// <summary>
        /// Opens the ascend page only when the upgrade tab is locked, so UpdateTabs should run
        /// first for the lock state to be current.
        /// </summary>
        public void GoToInitialPage()
        {
            if (_tabManager.IsTabLocked(0))
            {
                ChangeToPage(HeroPages.ASCEND);
            }
            else
            {
                ChangeToPage(HeroPages.UPGRADE);
            }
        }

        /// <summary>
        /// A locked tab only plays the close sound and keeps the current page.
        /// </summary>
        public void ChangeToPage(HeroPages heroPage)
        {
            if (_tabManager.IsTabLocked((int)heroPage))
            {
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
                return;
            }
            _tabManager.ClickTab((int)heroPage);
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
        }

        #endregion

        /// <summary>
        /// The level-up tab is refreshed only while it is active in the hierarchy, but the
        /// experience bar is always redrawn.
        /// </summary>
        public void RefreshUpgrade(bool animate = true)
        {
            if (_tabLevelUp != null && _tabLevelUp.gameObject.activeInHierarchy)
            {
                _tabLevelUp.Refresh();
            }
            RefreshNextExp(animate);
        }

        public void RefreshRarity()
        {
            _rarityText.text = Singleton<TextsInGameData>.Instance.GetHeroRarity(_heroData.Rank);
            _rarityImage.color = Singleton<HeroAssetsManager>.Instance.GetHeroBackgroundColorFor(_heroData.Rank);
        }
        public void EnableAscendNotification(bool enable)
        {
            _ascendNotification.SetActive(enable);
        }

        /// <summary>
        /// After a merge, if the hero has hit the rank's level cap, the page switches to ascend
        /// before UpdateTabs locks tab 0. The final refresh is not animated, so stats and bar jump
        /// to their new values.
        /// </summary>
        public void OnFinishedMergeAnimation()
        {
            ClearHeroList();     
            _tabLevelUp.HeroesScroll.MoveToTop();   
            if (Singleton<HeroesManager>.Instance.HasHeroReachedMaxLevelForCurrentRank(_heroData))
            {
                ChangeToPage(HeroPages.ASCEND);
                UpdateTabs();
            }
            RefreshPanel(false);
        }

        /// <summary>
        /// Tab 0 is unlocked without re-checking the level cap. At maximum rank the upgrade page is
        /// opened; otherwise only the hero list scroll is reset.
        /// </summary>
        public void OnFinishedRarityUpAnimation()
        {
            _upgradePageBlockedTooltip.SetActive(false);
            _tabManager.UnlockTab(0);
            if (_heroData.Rank == GlobalConstants.MaxHeroRank)
            {
                ChangeToPage(HeroPages.UPGRADE);
            }
            else
            {
                _tabLevelUp.HeroesScroll.MoveToTop();
            }
            RefreshPanel(false);
        }

        public void PauseHandlingC2ChangeEvent()
        {
            _tabLevelUp.PauseHandlingC2ChangeEvent();
        }

        public void UnpauseHandlingC2ChangeEvent()
        {
            _tabLevelUp.UnpauseHandlingC2ChangeEvent();
        }

        #region Debug KillButtons
        /// <summary>
        /// Debug action: setting HP to 0 makes the next refresh show the revive area and hide the
        /// heal button.
        /// </summary>
        private void OnTestKillClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Singleton<UserManager>.Instance.SetAllyHeroHp(_heroId, 0);
            RefreshPanel();
        }  

        #endregion
          
        #region Life
        /// <summary>
        /// The heal button exists only for living heroes, and it is ON only when HeroesManager
        /// reports the hero's life at the potion threshold.
        /// </summary>
        private void RefreshLife()
        {
            if(_heroData.IsAlive)
            {
                _heroHealGameObject.SetActive(true);
                if(Singleton<HeroesManager>.Instance.IsHeroLifeThresholdForPotion(_heroData.Id))
                {
                    _heroHealButtonControlInput.GetComponent<CocButton>().SetState(CocButton.State.ON);
                }
                else
                {
                    _heroHealButtonControlInput.GetComponent<CocButton>().SetState(CocButton.State.OFF);
                }
            }
            else
            {
                _heroHealGameObject.SetActive(false);
            }
        }
        #endregion

        #region Revive

        /// <summary>
        /// Revive controls are the complement of the heal area: shown only for a dead hero.
        /// </summary>
        private void RefreshRevive()
        {
            if(!_heroData.IsAlive)
            {
                _heroReviveGameObject.SetActive(true);
            }
            else
            {
                _heroReviveGameObject.SetActive(false);
            }
        }

        #endregion

        #region Hero Area
        private void RefreshHeroInfo()
        {
            _heroNameText.text = Singleton<TextsInGameData>.Instance.GetHeroName((int)_heroData.Type);
        }

        /// <summary>
        /// Stats come from the economy tier table for the real hero's rank, type and level, not the
        /// simulated one.
        /// </summary>
        private void RefreshHeroStats()
        {
            _docTierHero = Singleton<EconomyManager>.Instance.GetDocTierHeroes(_heroData.Rank, (int)_heroData.Type, _heroData.Level);
            _healthText.text = "x " + _docTierHero.Health;
            _damageText.text = "x " + _docTierHero.Damage;
        }
        #endregion


        #region Ascend Area
        /// <summary>
        /// Tab 1 is fetched again on each call, and its Refresh runs only while it is active in the
        /// hierarchy.
        /// </summary>
        public void RefreshAscend()
        {
            _tabAscend = _tabManager.GetTabContent(1) as TabHeroInfoAscend;
            if (_tabAscend != null && _tabAscend.gameObject.activeInHierarchy)
            {
                _tabAscend.Refresh();
            }
        }
        #endregion 

        #region Upgrade Area      
        
        /// <summary>
        /// The fill is the simulated hero's experience divided by its next-level threshold. For
        /// example, 50 of 200 gives 0.25, and at level 3 the target absolute fill is 3.25. A zero
        /// threshold leaves the fraction at 1, a full bar.
        /// </summary>
        private void RefreshNextExp(bool animate = true)
        {
            bool levelUp = _heroSimulated.Level != _heroData.Level;
            RefreshLevelUp(levelUp);
            // The bar uses the next-level color while any heroes are selected to merge.
            _experienceBarImage.color = HeroesIdsToMerge.Count > 0 ? _experienceBarNextLevelColor : _experienceBarNormalColor;
            CocDouble nextLevelExperienceNeeded = Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(_heroSimulated);
            DocTierLevel heroDocTier = Singleton<EconomyManager>.Instance.GetDocTierHeroes(_heroSimulated.Rank, (int)_heroSimulated.Type, _heroSimulated.Level);
            float fraction = 1f;
            if (nextLevelExperienceNeeded != CocDouble.Zero)
            {
                CocDouble currentExpFraction = _heroSimulated.ExperiencePoints / nextLevelExperienceNeeded;
                fraction = float.Parse(currentExpFraction.ToStringDouble());
            }
            // Stops any running animation so two coroutines never write the bar and texts in the
            // same frame.
            if (_animateLevelUpCoroutine != null)
            {
                StopCoroutine(_animateLevelUpCoroutine);
            }
            if (animate)
            {
                _animateLevelUpCoroutine = StartCoroutine(AnimateLevelUpCoroutine(fraction, _heroSimulated.Level, _heroSimulated, heroDocTier, animate));
            }
            else
            {
                // Without animation, one MoveNext with animate false gives a zero duration, so the
                // loop is skipped and the final state is applied immediately.
                AnimateLevelUpCoroutine(fraction, _heroSimulated.Level, _heroSimulated, heroDocTier, animate).MoveNext();
            }
            
        }

        /// <summary>
        /// The duration grows with the square root of the distance travelled. From 2.5 to 3.25 the
        /// distance is 0.75 and the time is about 0.69 seconds; from 3.25 to 7.25 it is 1.6
        /// seconds.
        /// </summary>
        private IEnumerator AnimateLevelUpCoroutine(float fillAmount, int toLevel, HeroData heroSim, DocTierLevel heroDocTier, bool animate)
        {
            float timer = 0f;
            float duration = !animate ? 0 :  0.8f * Mathf.Sqrt(Mathf.Abs(fillAmount + toLevel - _animBarAbsoluteFill));
            float initAbsoluteFill = _animBarAbsoluteFill;
            float initHeroPower = _animCurrentHeroPower;
            float initHeroLife = _animCurrentHeroLife;
            // The threshold is for the level at the start of the animation; it is recomputed
            // whenever the fill crosses into another level.
            CocDouble nextLevelExperienceNeeded = Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank((int)_animBarAbsoluteFill, heroSim.Rank);

            while (timer < duration)
            {
                float t = timer / duration;
                // t*(2-t) is an ease-out: at t = 0.5 the interpolation is already 0.75 of the way.
                _animBarAbsoluteFill = Mathf.Lerp(initAbsoluteFill, fillAmount + toLevel, t * (2f - t));
                _experienceBar.offsetMax = new Vector2(_widthExpBar * (_animBarAbsoluteFill % 1f), _experienceBar.offsetMax.y);
                _expText.text = (nextLevelExperienceNeeded * (_animBarAbsoluteFill % 1f)).ToPrettyString(2) + "/" + nextLevelExperienceNeeded.ToPrettyString(2);
                _animCurrentHeroPower = Mathf.Lerp(initHeroPower, heroDocTier.Damage, t * (2f - t));
                _animCurrentHeroLife = Mathf.Lerp(initHeroLife, heroDocTier.Health, t * (2f - t));
                _damageText.text = "x" + _animCurrentHeroPower.ToString("F0");
                _healthText.text = "x" + _animCurrentHeroLife.ToString("F0");

                // A change in the integer part means a level boundary was crossed. Going up while
                // animating plays the full level-up feedback; going down, such as when merge
                // choices are removed, plays only a small scale pop on the level text.
                int absoluteFillFloorLV = ((int)_animBarAbsoluteFill);
                if (absoluteFillFloorLV != _animBarCurrentLevel)
                {
                    bool levelUp = absoluteFillFloorLV > _animBarCurrentLevel;
                    _animBarCurrentLevel = absoluteFillFloorLV;
                    _levelText.text = _animBarCurrentLevel + "/" + GlobalConstants.NumLevelsInRarity[heroSim.Rank];
                    nextLevelExperienceNeeded = Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank((int)_animBarAbsoluteFill, heroSim.Rank);
                    if (levelUp == true && animate != false)
                    {
                        LevelUpVisualFeedback();
                    }
                    else
                    {
                        Singleton<TweenManager>.Instance.TryStopScaleCurve(_levelText);
                        Singleton<TweenManager>.Instance.NewScaleCurve(_levelText, 0.7f * Vector3.one, Vector3.one, 0.2f, TweenManager.Easing.EaseOutQuart);
                    }
                }

                // The timer advances after each frame's update, so the first frame draws at t = 0.
                timer += Time.deltaTime;
                yield return null;
            }

            // Snaps to the exact target so rounding in the loop, or a zero duration, still leaves
            // correct values.
            _animBarAbsoluteFill = fillAmount + toLevel;
            _animBarCurrentLevel = (int)_animBarAbsoluteFill;
            nextLevelExperienceNeeded = Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(_animBarCurrentLevel, heroSim.Rank);
            // At the rarity's last level the bar is drawn full and the label replaces the numbers;
            // with animation, the feedback plays here as well.
            if (_animBarCurrentLevel == GlobalConstants.NumLevelsInRarity[heroSim.Rank])
            {
                _expText.text = Singleton<TextsInGameData>.Instance.HEROES_MAX_LEVEL_LABEL;
                _experienceBar.offsetMax = new Vector2(_widthExpBar, _experienceBar.offsetMax.y);
                if (animate)
                {
                    LevelUpVisualFeedback();
                }
            }
            else
            {
                _expText.text = (nextLevelExperienceNeeded * (_animBarAbsoluteFill % 1f)).ToPrettyString(2) + "/" + nextLevelExperienceNeeded.ToPrettyString(2);
                _experienceBar.offsetMax = new Vector2(_widthExpBar * (_animBarAbsoluteFill % 1f), _experienceBar.offsetMax.y);
            }
            _levelText.text = _animBarCurrentLevel + "/" + GlobalConstants.NumLevelsInRarity[heroSim.Rank];
            // The animation fields end on the tier values, which become the start point of the
            // next animation.
            _animCurrentHeroPower = heroDocTier.Damage;
            _animCurrentHeroLife = heroDocTier.Health;
            _damageText.text = "x" + _animCurrentHeroPower.ToString("F0");
            _healthText.text = "x" + _animCurrentHeroLife.ToString("F0");
        }

        /// <summary>
        /// Each tween is stopped before a new one starts, so repeated level-ups restart the effect
        /// instead of stacking.
        /// </summary>
        private void LevelUpVisualFeedback()
        {
            
            Singleton<TweenManager>.Instance.TryStopScaleCurve(_levelText);
            Singleton<TweenManager>.Instance.NewScaleCurve(_levelText, 1.4f * Vector3.one, Vector3.one, 0.2f, TweenManager.Easing.EaseOutQuad);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_levelText);
            Singleton<TweenManager>.Instance.NewColorCurve(_levelText, _animColor, _upColor, 1f, TweenManager.Easing.EaseInQuart);

            foreach (Image a in _arrowsUp)
            {
                Singleton<TweenManager>.Instance.TryStopScaleCurve(a);
                Singleton<TweenManager>.Instance.NewScaleCurve(a, 1.4f * Vector3.one, Vector3.one, 0.2f, TweenManager.Easing.EaseOutQuad);
            }

            Singleton<TweenManager>.Instance.TryStopColorCurve(_damageText);
            Singleton<TweenManager>.Instance.NewColorCurve(_damageText, _animColor, _upColor, 1f, TweenManager.Easing.EaseInQuart);
            Singleton<TweenManager>.Instance.TryStopScaleCurve(_damageText);
            Singleton<TweenManager>.Instance.NewScaleCurve(_damageText, 1.4f * Vector3.one, Vector3.one, 0.2f, TweenManager.Easing.EaseOutQuad);
            Singleton<TweenManager>.Instance.TryStopColorCurve(_healthText);
            Singleton<TweenManager>.Instance.NewColorCurve(_healthText, _animColor, _upColor, 1f, TweenManager.Easing.EaseInQuart);
            Singleton<TweenManager>.Instance.TryStopScaleCurve(_healthText);
            Singleton<TweenManager>.Instance.NewScaleCurve(_healthText, 1.4f * Vector3.one, Vector3.one, 0.2f, TweenManager.Easing.EaseOutQuad);
        }

        /// <summary>
        /// Arrows and the up color mark that the simulated level differs from the stored one;
        /// otherwise the base color is restored.
        /// </summary>
        private void RefreshLevelUp(bool levelUp)
        {
            _arrowsUpParent.SetActive(levelUp);
            _levelText.color = !levelUp ? _baseColor : _upColor;
            _damageText.color = !levelUp ? _baseColor : _upColor;
            _healthText.color = !levelUp ? _baseColor : _upColor;
        }
        #endregion
    }
}
