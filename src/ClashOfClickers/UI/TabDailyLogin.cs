/*
 * Daily login tab. It builds one graphics cell per reward day and shows each day's icon, amount,
 * tooltip, claimed tick and outline. It also drives a claim button that counts down to the next
 * reward. Awake subscribes to DailyLoginManager, screen-transition and button events, then calls
 * Init to create the cells; every later step indexes _dailyRewardGraphics by day. OnEnable
 * reconfigures all days and starts a once-per-second button refresh, which OnDisable stops. A
 * claim goes through DailyLoginManager, whose claimed event starts a feedback animation; when the
 * animation finishes, the claimed day and the next day are redrawn with animation.
 */
using System;
using System.Collections;
using ClashOfClickers.DailyLogin;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class TabDailyLogin : CocTabContent
    {
        /// <summary>
        /// Offer-kind ids compared with DocOfferingDailyLogin.OfferKind to choose the resource,
        /// hero and gacha handling.
        /// </summary>
        private const int OfferingIdResource2 = 4;
        private const int OfferingIdHeroBase = 7;
        private const int OfferingIdGacha = 8;

        [Header("Daily Login")]
        [SerializeField] private GridLayoutGroup _rewardGrid;
        [SerializeField] private DailyLoginRewardGraphics _dailyRewardGraphicsPrefab;
        /// <summary>
        /// Cell for the last day. It is placed in the scene rather than instantiated from the
        /// prefab.
        /// </summary>
        [SerializeField] private DailyLoginRewardGraphics _day21Graphics;
        /// <summary>
        /// Indexed by day, like _dailyRewardGraphics, so this array and _tooltipGraphics need at
        /// least AmountOfDailyRewards entries.
        /// </summary>
        [SerializeField] private Tooltip[] _rewardTooltips;
        [SerializeField] private Graphic[] _tooltipGraphics;
        [SerializeField] private ControlInput _dailyLoginButton;
        [SerializeField] private Text _dailyLoginButtonText;
        [SerializeField] private ControlInput _qaButton;
        
        
        /// <summary>
        /// Cells indexed by zero-based day. InstantiateDailyRewardGraphics fills the array.
        /// </summary>
        private DailyLoginRewardGraphics[] _dailyRewardGraphics;
        
        private void Awake()
        {
            // Each handler is removed before it is added, which keeps at most one subscription per
            // handler for this instance.
            Singleton<DailyLoginManager>.Instance.OnDailyLoginRewardClaimed -= OnDailyLoginRewardClaimed;
            Singleton<DailyLoginManager>.Instance.OnDailyLoginRewardClaimed += OnDailyLoginRewardClaimed;
            
            Singleton<DailyLoginManager>.Instance.OnNewDailyLoginDayBegan -= OnNewDailyLoginDayBegan;
            Singleton<DailyLoginManager>.Instance.OnNewDailyLoginDayBegan += OnNewDailyLoginDayBegan;

            Singleton<DailyLoginManager>.Instance.OnDailyLoginProgressWasReset -= OnDailyLoginProgressWasReset;
            Singleton<DailyLoginManager>.Instance.OnDailyLoginProgressWasReset += OnDailyLoginProgressWasReset;

            CocScreenManager.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
            CocScreenManager.Instance.OnScreenTransitionEnd += OnScreenTransitionEnd;

            _dailyLoginButton.OnInputClickEvent -= OnDailyLoginButtonClick;
            _dailyLoginButton.OnInputClickEvent += OnDailyLoginButtonClick;
            
            _qaButton.OnInputClickEvent -= OnQAButtonClick;
            _qaButton.OnInputClickEvent += OnQAButtonClick;

            // Init runs in Awake so the cells exist before OnEnable calls ConfigureDailyRewards,
            // since Unity calls OnEnable after Awake.
            Init(); 
        }
        
        private void OnDestroy()
        {
            // The singletons and the screen manager are null-checked before unsubscribing, because
            // they may already be gone during teardown.
            if (Singleton<DailyLoginManager>.Instance != null)
            {
                Singleton<DailyLoginManager>.Instance.OnDailyLoginRewardClaimed -= OnDailyLoginRewardClaimed;
                Singleton<DailyLoginManager>.Instance.OnNewDailyLoginDayBegan -= OnNewDailyLoginDayBegan;
                Singleton<DailyLoginManager>.Instance.OnDailyLoginProgressWasReset -= OnDailyLoginProgressWasReset;
            }

            if (CocScreenManager.Instance != null)
            {
                CocScreenManager.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
            }
            
            _dailyLoginButton.OnInputClickEvent -= OnDailyLoginButtonClick;
            _qaButton.OnInputClickEvent -= OnQAButtonClick;
        }
        
        private void Start()
        {
            UpdateDailyLoginButton();
        }

        private void OnEnable()
        {
            ConfigureDailyRewards();
            // The coroutine updates the button at once and then every second, which keeps the
            // countdown text current.
            StartCoroutine(UpdateDailyLoginButtonCoroutine());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }
        
        public override void Init()
        {
            InstantiateDailyRewardGraphics();
            SetOnClickAnyCellCallback(OnClickCellHandler);

            ConfigureQAHUD();
        }

        public override void Refresh()
        {
        }
        
        /// <summary>
        /// The day arrives from the cell's Tag. Only gacha rewards react: they open the buy-gacha
        /// popup for the reward's subtype.
        /// </summary>
        private void OnClickCellHandler(int day)
        {
            DocOfferingDailyLogin reward = Singleton<DailyLoginManager>.Instance.GetRewardForDay(day);

            if (reward.OfferKind == OfferingIdGacha)
            {
                DocGacha docGacha = Singleton<EconomyManager>.Instance.GetGacha(reward.Subtype);
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGachaPopup, true, true, new PopupBuyGacha.ShowParameters(reward.Subtype, docGacha, false)); 
            }
        }
        
        #region CALLBACK SUBSCRIPTIONS
        
        private void OnDailyLoginRewardClaimed(OfferingManager.RewardInfo rewardInfo)
        {
            UpdateDailyLoginButton();
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.CrowReward);

            // LastDailyLoginRewardClaimed, read after the claim, decides which day's cell the
            // feedback comes from.
            ShowRewardFeedback(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed, rewardInfo);
        }
        
        private void OnNewDailyLoginDayBegan()
        {
            UpdateDailyLoginButton();
        }
        
        private void OnDailyLoginProgressWasReset()
        {
            ConfigureDailyRewards();
        }

        private void OnScreenTransitionEnd(ScreenController screenController, bool isTransitionIn)
        {
            // Only the transition out of the builder gacha screen triggers the animated redraw of
            // the claimed day and the next day.
            if (screenController == BuilderGachaScreenController.ScreenController && !isTransitionIn)
            {
                UpdateClaimedDayAndNextOne();
            }
        }
        
        private void OnDailyLoginButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<DailyLoginManager>.Instance.ClaimCurrentDailyReward();
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
        }

        private void OnQAButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Moves the stored next-day date to the current time. The button that calls this is
            // hidden by ConfigureQAHUD.
            Singleton<UserManager>.Instance.DailyLoginNextDayDate = TimeUtil.Instance.Now();
        }
        #endregion
        
        #region HELPER METHODS

        private void ConfigureDailyRewards()
        {
            for (int i = 0; i < DailyLoginManager.AmountOfDailyRewards; ++i)
            {
                DocOfferingDailyLogin docReward = Singleton<DailyLoginManager>.Instance.GetRewardForDay(i);
                // For hero rewards, the rarity replaces the subtype before both the icon and the
                // tooltip use it.
                int subtypeCopyAsHero = GetUpdatedSubtypeIfItsAHero(i, docReward.OfferKind, docReward.Subtype);

                // Resource2 amounts come from OfferingManager for the daily login dealer. Which
                // ConfigureRewardForDay overload runs depends on the type CalculateResource2
                // returns.
                if (docReward.OfferKind == OfferingIdResource2)
                {
                    ConfigureRewardForDay(
                        day: i, 
                        rewardId: docReward.OfferKind, 
                        subtype: subtypeCopyAsHero, 
                        amount: Singleton<OfferingManager>.Instance.CalculateResource2(docReward.Amount, OfferingDealer.DailyLogin));
                }
                else
                {
                    // Other kinds use the free-payment value cast to int, which drops any fraction
                    // for the label.
                    ConfigureRewardForDay(
                        day: i, 
                        rewardId: docReward.OfferKind, 
                        subtype: subtypeCopyAsHero, 
                        amount: (int)docReward.GetValue(OfferPaymentType.FREE, false));
                }

                UpdateStateOfDailyReward(i);

                // Tooltip text receives the float value without the int cast, and gacha cells get
                // no tooltip graphic.
                ConfigureRewardTooltip(i,
                enable: ShouldEnableTooltip(docReward),
                text: GetTooltipDescription(docReward.OfferKind, docReward.GetValue(OfferPaymentType.FREE, false), subtypeCopyAsHero));
            }
        }

        private void UpdateStateOfDailyRewards()
        {
            for (int i = 0; i < DailyLoginManager.AmountOfDailyRewards; ++i)
            {
                UpdateStateOfDailyReward(i);
            }
        }

        private void UpdateStateOfDailyReward(int day, bool animate = false)
        {
            // The animate flag is passed through, so only animated updates play the claim
            // animations and sound.
            MarkDailyRewardAsClaimed(day, claimed: Singleton<DailyLoginManager>.Instance.HasRewardBeenClaimed(day), animate);
            
            // The outline goes only to the day after the last claimed one, clamped into range. A
            // stored value of -1 gives day 0. If the last index N-1 is stored, N clamps back to
            // N-1, so the final day keeps the outline.
            EnableOutline(
                day: day, 
                shouldEnableOutline: day == Mathf.Clamp(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed + 1, 0, DailyLoginManager.AmountOfDailyRewards - 1));
        }
        
        private int GetUpdatedSubtypeIfItsAHero(int day, int offerKind, int subtype)
        {
            if (offerKind == OfferingIdHeroBase)
            {
                // Find gives null when no recorded hero reward matches this day, which leads to
                // the else branch.
                DailyLoginUserData.HeroReward heroReward = Singleton<UserManager>.Instance.DailyLoginHeroRewards.Find(hero => hero.DayItWasReceived == day);

                if (heroReward != null)
                {
                    subtype = heroReward.Rarity;
                }
                // When a new "I9" hero is unlocked we need to update tab icon manually by verifying the max unlocked rarity
                else
                {
                    subtype = Singleton<HeroesManager>.Instance.GetRarityByAddingToMaxUnlockedRarity(subtype);
                }
            }

            return subtype;
        }

        private bool ShouldEnableTooltip(DocOfferingDailyLogin docReward)
        {
            // Gacha cells get no tooltip, because clicking them opens a popup instead.
            return docReward.OfferKind != OfferingIdGacha;
        }

        private string GetTooltipDescription(
            int offeringId, float amount, int subtype)
        {
            return Singleton<OfferingManager>.Instance.GetOfferingLocalizedDescription(
                offeringId,
                subtype,
                amount,
                subtype,
                OfferingDealer.DailyLogin
            );
        }

        private IEnumerator UpdateDailyLoginButtonCoroutine()
        {
            while (true)
            {
                UpdateDailyLoginButton();
                yield return new WaitForSeconds(1f);
            }
        }

        private void UpdateDailyLoginButton()
        {
            _dailyLoginButton.Enabled = Singleton<DailyLoginManager>.Instance.IsCurrentDailyLoginRewardClaimable();
            
            if (Singleton<DailyLoginManager>.Instance.IsCurrentDailyLoginRewardClaimable())
            {
                SetButtonText(Singleton<TextsInGameData>.Instance.DAILY_LOGIN_CLAIM);
            }
            else
            {
                // When no reward is claimable, the button text shows the time left until the next
                // reward.
                SetButtonText(TimeUtil.FormatTimeSpan(Singleton<DailyLoginManager>.Instance.GetTimeUntilNextReward()));
            }
        }

        private void ConfigureQAHUD()
        {
            _qaButton.gameObject.SetActive(false);
        }

        private void ShowRewardFeedback(int day, OfferingManager.RewardInfo rewardInfo)
        {
            DocOfferingDailyLogin reward = Singleton<DailyLoginManager>.Instance.GetRewardForDay(day);
            
            // Gacha rewards return here without a feedback animation, so this path does not redraw
            // any cell.
            if (reward.OfferKind == OfferingIdGacha)
            {
                return;
            }
            FXScreenController.ScreenController.ConfigureFeedbackInformation(
                reward.OfferKind,
                GetUpdatedSubtypeIfItsAHero(day, reward.OfferKind, reward.Subtype),
                GetRectTransformOfDay(day)
            );

            // Cells are redrawn only after the feedback animation finishes, so the tick appears
            // after the effect.
            FXScreenController.ScreenController.StartFeedbackAnimation(onFinishedCallback: () => UpdateClaimedDayAndNextOne(), rewardInfo: rewardInfo);
        }
        
        private void UpdateClaimedDayAndNextOne()
        {
            // Nothing is redrawn while the stored last claimed day is negative. On the final day,
            // both updates below hit the same clamped cell.
            if (Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed >= 0)
            {
                UpdateStateOfDailyReward(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed, true);
                
                int currentDay = Mathf.Clamp(Singleton<UserManager>.Instance.LastDailyLoginRewardClaimed + 1, 0, DailyLoginManager.AmountOfDailyRewards - 1);
                UpdateStateOfDailyReward(currentDay, true);
            }
        }

        #region UI RELATED METHODS

        private void InstantiateDailyRewardGraphics()
        {
            _dailyRewardGraphics = new DailyLoginRewardGraphics[DailyLoginManager.AmountOfDailyRewards];
            
            int i = 0;
            // Prefab instances fill indices 0 to AmountOfDailyRewards-2 in grid order. The loop
            // leaves i at the last index, which takes the scene cell. For example, with 3 days,
            // cells 0 and 1 are instantiated and cell 2 is _day21Graphics.
            for (; i < DailyLoginManager.AmountOfDailyRewards - 1; ++i)
            {
                DailyLoginRewardGraphics graphics = Instantiate(_dailyRewardGraphicsPrefab);
                // Passing false keeps the prefab's local transform values, so the grid layout
                // places the cell.
                graphics.transform.SetParent(_rewardGrid.transform, false);

                _dailyRewardGraphics[i] = graphics;
            }
            
            _dailyRewardGraphics[i] = _day21Graphics;
        }

        private void SetOnClickAnyCellCallback(Action<int> onCellClickCallback)
        {
            for (int i = 0; i < _dailyRewardGraphics.Length; ++i)
            {
                var controlInput = _dailyRewardGraphics[i].ControlInput;
                // The day is stored in Tag and read back when the handler runs. The lambda shares
                // the single loop variable i, so capturing i would give every handler its final
                // value.
                controlInput.Tag = i;
                // The handler runs on pointer up rather than on the click event.
                controlInput.OnInputUpEvent += (paramA, paramB) =>
                {
                    onCellClickCallback.Invoke((int) controlInput.Tag);
                };
            }
        }
        
        private void ConfigureRewardForDay(int day, int rewardId, int subtype, int amount)
        {
            DailyLoginRewardGraphics graphics = _dailyRewardGraphics[day];
            
            // An amount of 250 shows as "x250". The day label is one-based, so day 0 shows "1".
            graphics.Amount.text = "x" + amount;
            graphics.Day.text = (day + 1).ToString();

            Singleton<RewardsAssetsManager>.Instance.AddRewardSpriteCompositionTo(graphics.IconPlaceholder, rewardId, subtype);
        }
        
        private void ConfigureRewardForDay(int day, int rewardId, int subtype, CocDouble amount)
        {
            DailyLoginRewardGraphics graphics = _dailyRewardGraphics[day];
            
            // The CocDouble overload formats with ToPrettyString(0) instead of plain
            // concatenation.
            graphics.Amount.text = "x" + amount.ToPrettyString(0);
            graphics.Day.text = (day + 1).ToString();

            Singleton<RewardsAssetsManager>.Instance.AddRewardSpriteCompositionTo(graphics.IconPlaceholder, rewardId, subtype);
        }
        
        private void ConfigureRewardTooltip(int day, bool enable, string text)
        {
            _tooltipGraphics[day].enabled = enable;
            _rewardTooltips[day].SetTooltipText(text);
        }
        
        private void MarkDailyRewardAsClaimed(int day, bool claimed = true, bool animate = false)
        {
            DailyLoginRewardGraphics graphics = _dailyRewardGraphics[day];
            
            graphics.Tick.SetActive(claimed);
            graphics.OpacityMask.SetActive(claimed);
            // Some cells have no day opacity mask, so that one is toggled only when present.
            if (graphics.DayOpacityMask != null)
            {
                graphics.DayOpacityMask.SetActive(claimed);
            }
            
            //feedback for claimed daily reward
            if (animate)
            {
                // An animated update plays every claim animation on the cell and one sound. The
                // plain update only toggles objects.
                foreach(CocAnimation anim in graphics.OnRewardClaimedAnimations)
                {
                    anim.Play(null, true);
                }
                Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIDailyLoginDay);
            }
        }
        
        private void EnableOutline(int day, bool shouldEnableOutline)
        {
            DailyLoginRewardGraphics graphics = _dailyRewardGraphics[day];
            
            // Every day's outline is reset, which stops a previously outlined cell. Only the
            // chosen day starts playing again.
            graphics.OutlineAnimation.ResetToBeginning();
            if (shouldEnableOutline)
            {
                graphics.OutlineAnimation.Play(null, true);
            }
        }

        private void SetButtonText(string text)
        {
            _dailyLoginButtonText.text = text;
        }

        private RectTransform GetRectTransformOfDay(int day)
        {
            // The icon placeholder is the rect passed to the feedback animation as its source
            // position.
            return _dailyRewardGraphics[day].IconPlaceholder;
        }
        #endregion
        #endregion
    }
}
