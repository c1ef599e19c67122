/*
 * Drives the visuals of a chest-opening reward screen: the chest opening, a reveal card for each
 * reward, and a final grid summarising every reward. Init builds the hero card and a fixed pool of
 * summary rows and elements, and must run before the other methods use them. A caller then uses
 * Reset and ShowGachaAnimationPanel to prepare the panel, ActivateOpenChestAnimation to open the
 * chest, StartGachaSpinAndShowReward once per reward, and ShowRewardsSummary at the end. Reward
 * data is read from GachaManager.LastRewards and LastBoughtGachaIndex, so those must describe the
 * current purchase before these methods run. _heroRewardIndex is shared state: the reveal step
 * sets it and PlayHeroAudio reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BuilderGachaScreenView : ScreenView
    {
        [Header("Animations")]
        [SerializeField] private CocPanel _gachaAnimationCocPanel;
        /// <summary>
        /// Plays the chest opening; its GameObject is turned off when the opening ends, and Reset
        /// turns it back on for the next purchase.
        /// </summary>
        [SerializeField] private CocAnimator _openChestAnimator;
        [SerializeField] private CocAnimator _closeChestAnimator;
        /// <summary>
        /// Effects shown while the chest opens; FXWarmerCoroutine also toggles them once at
        /// start-up.
        /// </summary>
        [SerializeField] private CocAnimator _openEffectsAnimator;

        [Header("Gacha Animation Panel")]
        [SerializeField] private GameObject _background;
        [SerializeField] private GameObject _tapToSummonObjects;
        [SerializeField] private ControlInput _tapToSummonControlInput;
        [SerializeField] private ControlInput _tapToSkipControlInput;
        [SerializeField] private GameObject _afterSpinObjects;
        [SerializeField] private PrefabInstantiator _cardHeroControlInstantiator;
        [SerializeField] private GameObject _rewardInfoItem;
        /// <summary>
        /// Read by callers through SecondsToStartAnim; nothing in this class waits on it.
        /// </summary>
        [SerializeField] private float _secondsToStartAnim = 1f;
        /// <summary>
        /// Parent of the reward reveal elements; FXWarmerCoroutine moves it aside for one frame
        /// together with the open effects.
        /// </summary>
        [SerializeField] private Transform _rewardsBaseTransform;

        [Header("After Spin Buttons")]
        [SerializeField] private ControlInput _continueControlInput;
        [SerializeField] private GameObject _currencyGameObject;
        [SerializeField] private Image _currencyIconSprite;
        [SerializeField] private Text _currencyText;
        /// <summary>
        /// Shows the rewards-left count; ShowRewardsSummary hides it and Reset shows it again.
        /// </summary>
        [SerializeField] private Text _roundsLeftText;
        [SerializeField] private Renderer _openChestParticleRenderer;
        [SerializeField] private Image _chestTopPieceSprite;
        [SerializeField] private Image _chestOpenTopPieceSprite;
        [SerializeField] private Image _chestBottomPieceSprite;

        [Header("Gacha Animation Panel - Active Boosters")]
        [SerializeField] private BoosterFeedbackControl _cardsDropBoosterFeedbackController;
        [SerializeField] private Graphic _cardsDropBoosterFeedbackGraphic;

        [Header("Gacha Animation Panel - Reward Info Hero")]
        [SerializeField] private Canvas _frontLayerParticleCanvas;
        [SerializeField] private Renderer _heroParticleRenderer;
        [SerializeField] private CocAnimator _rewardHeroInfoAnimator;
        [SerializeField] private Text _rewardHeroInfoName;
        [SerializeField] private Text _rewardHeroInfoRarityText;
        [SerializeField] private Image _rewardHeroInfoRarityBackgroundImage;
        [SerializeField] private Text _rewardHeroInfoCountText;
        [SerializeField] private Mask _rewardHeroMaskComponent;
        [SerializeField] private GameObject _rewardHeroMaskImage;
        [SerializeField] private Canvas _rewardHeroInfoCountBoosterCanvas;
        [SerializeField] private Text _rewardHeroInfoCountBoosterText;
        [SerializeField] private CocAnimation _rewardHeroInfoCountBoosterAnimation;
        [SerializeField] private CocAnimation _rewardHeroInfoCountAnimation;
        [SerializeField] private Renderer _rewardHeroInfoCountBoosterParticles;
        /// <summary>
        /// Card instance created by Init from _cardHeroControlInstantiator and reused for every
        /// hero reward, so Init must run before any hero reward is revealed.
        /// </summary>
        private HeroCardControl _rewardCardHeroInfo;

        [Header("Gacha Animation Panel - Reward Info Item")]
        [SerializeField] private CocAnimator _rewardItemInfoAnimator;
        [SerializeField] private Text _rewardItemInfoName;
        [SerializeField] private Text _rewardItemInfoCount;
        [SerializeField] private Image _rewardItemSprite;
        [SerializeField] private Image _rewardItemBackground;
        [SerializeField] private Mask _rewardItemMaskComponent;
        [SerializeField] private GameObject _rewardItemMaskImage;

        [Header("Gacha Animation Panel - Item Sprites")]
        [SerializeField] private Sprite _hardCurrencySprite;
        [SerializeField] private Sprite _soft2PointsSprite;
        /// <summary>
        /// Indexed directly by reward SubType for ITEM rewards, so each item SubType needs a
        /// matching entry in this array.
        /// </summary>
        [SerializeField] private Sprite[] _itemSprite;
        /// <summary>
        /// SubType of the hero being revealed, or -1 after an item reveal; PlayHeroAudio plays a
        /// hero sound only when this is not -1.
        /// </summary>
        private int _heroRewardIndex;

        [Header("Gacha Summary")]
        [SerializeField] private GameObject _summaryParent;
        /// <summary>
        /// _maxSummaryRows times _maxSummaryRewardsPerRow sets how many summary elements Init
        /// creates, which caps how many rewards the summary can show.
        /// </summary>
        [SerializeField] private int _maxSummaryRows;
        [SerializeField] private int _maxSummaryRewardsPerRow;
        [SerializeField] private GameObject _summaryRowPrefab;
        [SerializeField] private RewardSummaryInfo _rewardSummaryElementPrefab;
        /// <summary>
        /// Horizontal spacing between summary elements in the same row, in the units of the
        /// position passed to ConfigureAnimations.
        /// </summary>
        [SerializeField] private float _elementSeparation = 350f;
        /// <summary>
        /// Stagger added per element position; it delays each element's animation and its reward
        /// sound by the same amount.
        /// </summary>
        [SerializeField] private float _delayBetweenElements;
        /// <summary>
        /// Summary pools filled once by Init; element index is row * _maxSummaryRewardsPerRow +
        /// column.
        /// </summary>
        private GameObject[] _summaryRows;
        private RewardSummaryInfo[] _summaryElements;
        /// <summary>
        /// Created fresh on each ShowRewardsSummary call and destroyed in that animation's
        /// completion callback.
        /// </summary>
        private CocAnimator _summaryAnimator;

        [Header("Sounds Delay")]
        [SerializeField] private float _heroSoundDelay;
        /// <summary>
        /// Delays of the reveal sounds, in seconds, passed as delayInSeconds.
        /// </summary>
        [SerializeField] private float _itemSoundDelay;

        public CocPanel GachaAnimationCocPanel
        {
            get { return _gachaAnimationCocPanel; }
        }

        public CocAnimator OpenChestAnimator
        {
            get { return _openChestAnimator; }
        }
        public CocAnimator CloseChestAnimator
        {
            get { return _closeChestAnimator; }
        }

        public ControlInput TapToSummonControlInput
        {
            get { return _tapToSummonControlInput; }
        }

        public ControlInput TapToSkipControlInput
        {
            get { return _tapToSkipControlInput; }
        }

        public ControlInput ContinueControlInput
        {
            get { return _continueControlInput; }
        }

        public float SecondsToStartAnim
        {
            get { return _secondsToStartAnim; }
        }

        public void Init()
        {
            // The card is created from the instantiator and kept; turning off raycastTarget stops
            // it from catching taps meant for the tap inputs.
            _rewardCardHeroInfo =
                _cardHeroControlInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
            _rewardCardHeroInfo.GetComponent<Graphic>().raycastTarget = false;
            // The open lid stays hidden until ActivateOpenChestAnimation turns it on.
            _chestOpenTopPieceSprite.enabled = false;

            // Warm up movements of insterted prefabs. This is to avoid lag when playing animations.
            StartCoroutine(FXWarmerCoroutine());

            // Init summary
            _summaryRows = new GameObject[_maxSummaryRows];
            // Flat array sized rows * per-row; with 2 rows and 3 per row it holds 6 elements,
            // indices 0 to 5.
            _summaryElements = new RewardSummaryInfo[_maxSummaryRows * _maxSummaryRewardsPerRow];

            // Every row and element is created up front and only toggled later, so
            // ShowRewardsSummary creates nothing but its animator.
            for (int i = 0; i < _maxSummaryRows; i++)
            {
                _summaryRows[i] = Instantiate(_summaryRowPrefab, _summaryParent.transform);

                for (int j = 0; j < _maxSummaryRewardsPerRow; j++)
                {
                    int index = i * _maxSummaryRewardsPerRow + j;
                    _summaryElements[index] = Instantiate(_rewardSummaryElementPrefab, _summaryRows[i].transform);
                    // Each element gets the same sprite set this view uses for its own reveal
                    // card.
                    _summaryElements[index].Init(_hardCurrencySprite, _soft2PointsSprite, _itemSprite);
                }
            }
        }

        public void Reset()
        {
            // ActivateOpenChestAnimation turns this object off when the opening finishes, so it
            // has to be turned back on before the next purchase.
            _openChestAnimator.gameObject.SetActive(true);
            _openChestAnimator.StopAndReset();
            _closeChestAnimator.StopAndReset();

            // Also undoes ActivateOpenChestAnimation, whose effects may still be active if their
            // animation never completed.
            DisableOpenChestEffects();
            _roundsLeftText.gameObject.SetActive(true);

            ActivateGachaAnimationPanel(false);
            _chestOpenTopPieceSprite.enabled = false;

            // Reapplies the fixed sorting layers each time the screen is reset.
            SetSortingOrders();
        }

        private IEnumerator FXWarmerCoroutine()
        {
            // The effects and reward elements are shifted 2000 units along x so they can be active
            // for one frame without showing on screen.
            Vector3 fxOffset = new Vector3(2000f, 0f, 0f);
            _openEffectsAnimator.transform.localPosition += fxOffset;
            _rewardsBaseTransform.localPosition += fxOffset;

            _openEffectsAnimator.gameObject.SetActive(true);
            _rewardHeroInfoAnimator.gameObject.SetActive(true);
            _rewardItemInfoAnimator.gameObject.SetActive(true);

            // Waits one frame with everything active; the offset is then removed and the objects
            // turned off again, leaving them where they started.
            yield return null;

            _openEffectsAnimator.transform.localPosition -= fxOffset;
            _rewardsBaseTransform.localPosition -= fxOffset;

            _openEffectsAnimator.gameObject.SetActive(false);
            _rewardHeroInfoAnimator.gameObject.SetActive(false);
            _rewardItemInfoAnimator.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets a fixed stack of sorting orders, each 1 above the previous: open-chest and hero
        /// particles at 66, the front particle canvas at 67, booster particles at 68 and the
        /// booster count canvas at 69.
        /// </summary>
        public void SetSortingOrders()
        {
            // Reward Info Hero Layers
            //-> Behind Reward Panel
            _heroParticleRenderer.sortingOrder = _openChestParticleRenderer.sortingOrder = 66; 
            //-> In front of Reward Panel
            _frontLayerParticleCanvas.sortingOrder = _openChestParticleRenderer.sortingOrder + 1; 
            //-> In front of Reward Panel
            _rewardHeroInfoCountBoosterParticles.sortingOrder = _frontLayerParticleCanvas.sortingOrder + 1;
            //-> In front of particles
            _rewardHeroInfoCountBoosterCanvas.sortingOrder = _rewardHeroInfoCountBoosterParticles.sortingOrder + 1;
        }

        public void ActivateGachaAnimationPanel(bool show)
        {
            _gachaAnimationCocPanel.gameObject.SetActive(show);
        }

        // Callbacks
        public void ActivateOpenChestAnimation(Action callback)
        {
            // Plays the opening sound, shows the effects and the open lid, then plays the chest
            // animation.
            Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioGachaOpenChest, false);

            _openEffectsAnimator.gameObject.SetActive(true);
            _chestOpenTopPieceSprite.enabled = true;
            _openChestAnimator.Play(null, () =>
            {
                // When the completion callback runs, it checks whether the animator still exists,
                // since the view may have been destroyed during the animation. If it does, the
                // callback hides the chest, plays the effects (which turn themselves off when
                // done) and then calls the caller's callback. If it does not, the caller's
                // callback is never called.
                if (_openChestAnimator != null)
                {
                    _openChestAnimator.gameObject.SetActive(false);

                    _openEffectsAnimator.Play(null, DisableOpenChestEffects, true);

                    callback();
                }
            }, true);
        }

        public void ShowGachaAnimationPanel(bool show, int totalRewardsToShow)
        {
            // Hiding only turns the panel off; everything below runs only when showing.
            ActivateGachaAnimationPanel(show);

            if (show)
            {
                int gachaIndex = Singleton<GachaManager>.Instance.LastBoughtGachaIndex;

                // Puts the tap-to-summon prompt back and hides after-spin labels, the skip input
                // and the summary.
                ResetGachaAnimationElements();

                // Enable objects if gacha is currency
                if (Singleton<GachaManager>.Instance.IsGachaShop(gachaIndex)
                    && Singleton<GachaManager>.Instance.IsGachaAvailable(gachaIndex))
                {
                    _currencyGameObject.SetActive(true);
                    // The gacha's currency value is cast to GachaCurrency and also used as an
                    // index into CurrencyIcons, so the icon order must follow the enum order.
                    GachaManager.GachaCurrency gachaCurrency = (GachaManager.GachaCurrency) Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).Currency;
                    _currencyIconSprite.sprite = Singleton<GachaManager>.Instance.CurrencyIcons[(int) (gachaCurrency)];

                    // FREE shows the icon but then hides the whole display; each other matched
                    // currency shows the player's balance of that resource, and an unmatched
                    // currency keeps the previous text.
                    if (gachaCurrency == GachaManager.GachaCurrency.FREE)
                    {
                        _currencyGameObject.SetActive(false);
                    }
                    else if (gachaCurrency == GachaManager.GachaCurrency.SOFT1)
                    {
                        _currencyText.text = Singleton<UserManager>.Instance.Resource1.ToPrettyString();
                    }
                    else if (gachaCurrency == GachaManager.GachaCurrency.SOFT2)
                    {
                        _currencyText.text = Singleton<UserManager>.Instance.Resource2.ToPrettyString();
                    }
                    else if (gachaCurrency == GachaManager.GachaCurrency.HARD1)
                    {
                        _currencyText.text = Singleton<UserManager>.Instance.Resource3Hard.ToPrettyString();
                    }
                    else if (gachaCurrency == GachaManager.GachaCurrency.SOULS)
                    {
                        _currencyText.text = Singleton<UserManager>.Instance.PrestigePoints.ToPrettyString();
                    }
                }
                else
                {
                    _currencyGameObject.SetActive(false);
                }

                _roundsLeftText.text = totalRewardsToShow.ToString();

                // The gacha's IconIndex picks one ChestPieces entry, which supplies the closed
                // lid, open lid and bottom sprites.
                _chestTopPieceSprite.sprite = Singleton<GachaManager>.Instance.ChestPieces[Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).IconIndex].TopChestPiece;
                _chestOpenTopPieceSprite.sprite = Singleton<GachaManager>.Instance.ChestPieces[Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).IconIndex].OpenTopChestPiece;
                _chestBottomPieceSprite.sprite = Singleton<GachaManager>.Instance.ChestPieces[Singleton<EconomyManager>.Instance.GetGacha(gachaIndex).IconIndex].BottomChestPiece;

                // The drop booster feedback is only considered for gachas that can give heroes.
                if (Singleton<GachaManager>.Instance.DoesGachaContainRewardType(gachaIndex, GachaManager.GachaRewardType.HERO))
                {
                    _cardsDropBoosterFeedbackController.StartFeedbackIfNecessary();
                }
            }
        }

        // Callbacks
        public void StartGachaSpinAndShowReward(int rewardToShowIndex, int remainingRewardsToShow)
        {
            Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioGachaContinue, false);
            // Notifies the screen controller through its static ScreenController reference before
            // any reward is shown.
            BuilderGachaScreenController.ScreenController.NotifyGachaAnimationStarted();

            int gachaIndex = Singleton<GachaManager>.Instance.LastBoughtGachaIndex;
            // The wallet shows again only while the gacha is still available, is a shop gacha and
            // the remaining count passed in is negative; otherwise it is hidden.
            if (Singleton<GachaManager>.Instance.IsGachaAvailable(gachaIndex)
                && remainingRewardsToShow < 0
                && Singleton<GachaManager>.Instance.IsGachaShop(gachaIndex))
            {
                _currencyGameObject.SetActive(true);
            }
            else
            {
                _currencyGameObject.SetActive(false);
            }

            _roundsLeftText.text = remainingRewardsToShow.ToString();

            // New tap to skip
            _tapToSummonObjects.SetActive(false);

            // New Labels
            _afterSpinObjects.SetActive(true);

            // Both reveal panels are turned off first; the branch below turns the matching one
            // back on through its mask setup.
            _rewardHeroInfoAnimator.gameObject.SetActive(false);
            _rewardItemInfoAnimator.gameObject.SetActive(false);

            // Reward Info
            Documents.DocGachaReward reward = Singleton<GachaManager>.Instance.LastRewards[rewardToShowIndex];

            // Reward Hero Info
            if (reward.Type == (int) GachaManager.GachaRewardType.HERO)
            {
                // Starts the hero reveal animation with its mask on; the mask is turned off when
                // that animation completes.
                ConfigureHeroMask();

                _rewardHeroInfoAnimator.gameObject.SetActive(true);
                // For now, we only have generic heroes
                _rewardCardHeroInfo.ConfigureGenericHero(reward.SubType, reward.Rarity, reward.Level);
                _rewardInfoItem.SetActive(false);

                _rewardHeroInfoName.text =
                    Singleton<TextsInGameData>.Instance.GetHeroName(reward.SubType);
                _rewardHeroInfoRarityText.text =
                    Singleton<TextsInGameData>.Instance.GetHeroRarity(reward.Rarity);
                _rewardHeroInfoRarityBackgroundImage.color =
                    Singleton<HeroAssetsManager>.Instance.GetHeroBackgroundColorFor(reward.Rarity);
                _rewardHeroInfoCountText.text = "x" + reward.Count;

                // Set booster information
                _rewardHeroInfoCountBoosterParticles.gameObject.SetActive(false);
                // The base count animation is rewound for every hero, and it plays only when the
                // booster is active.
                _rewardHeroInfoCountAnimation.ResetToBeginning();

                // With the extra hero cards booster active, the shown count is the reward count
                // times (1 + bonus), truncated to an integer: 10 cards with a 0.5 bonus shows x15,
                // and 3 cards shows x4 because 4.5 is truncated.
                if (Singleton<BoosterManager>.Instance.IsBoosterTypeActive(Documents.DocBooster.EnumType
                    .ExtraHeroCards))
                {
                    _rewardHeroInfoCountBoosterParticles.gameObject.SetActive(true);
                    _rewardHeroInfoCountBoosterText.gameObject.SetActive(true);
                    int boostedCount =
                        (int) (reward.Count.ToInt() *
                               (1 + Singleton<BoosterManager>.Instance.GetBonusValue(Documents.DocBooster.EnumType
                                    .ExtraHeroCards)));
                    _rewardHeroInfoCountBoosterText.text = "x" + boostedCount;
                    _rewardHeroInfoCountBoosterAnimation.Play();
                    _rewardHeroInfoCountAnimation.Play();

                    Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(
                        Sounds.AudioBoosterGachaFX, delayInSeconds: 0.5f);

                    // Any scale tween already running on the booster icon is stopped first, so
                    // repeated reveals start a new pulse from 1.3 back down to 1.
                    Singleton<TweenManager>.Instance.TryStopScaleCurve(_cardsDropBoosterFeedbackGraphic);
                    Singleton<TweenManager>.Instance.NewScaleCurve(_cardsDropBoosterFeedbackGraphic,
                        Vector3.one * 1.3f,
                        Vector3.one,
                        1f,
                        TweenManager.Easing.EaseOutElastic,
                        0.5f);
                }
                else
                {
                    _rewardHeroInfoCountBoosterText.gameObject.SetActive(false);
                }

                // Stored for PlayHeroAudio, which plays this hero's own gacha sound.
                _heroRewardIndex = reward.SubType;
                Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioGachaHero,
                    delayInSeconds: _heroSoundDelay);
            }
            // Rewards Info Item
            else
            {
                ConfigureItemMask();

                Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioGachaItem,
                    delayInSeconds: _itemSoundDelay);

                // -1 marks an item reveal, so PlayHeroAudio stays silent.
                _heroRewardIndex = -1;
                // Default item background; the collectible branch replaces it with a color based
                // on rarity.
                _rewardItemBackground.color = Singleton<ItemsAssetsController>.Instance.GetItemBackgroundColor();

                // Hard Currency
                if (reward.Type == (int) GachaManager.GachaRewardType.HARD_CURRENCY)
                {
                    _rewardItemInfoName.text =
                        Singleton<TextsInGameData>.Instance.SHOP_GACHA_REWARD_HARDCURRENCY_LABEL;
                    _rewardItemSprite.sprite = _hardCurrencySprite;
                    _rewardItemInfoCount.text = "x" + reward.Count;
                }
                // Powerup
                else if (reward.Type == (int) GachaManager.GachaRewardType.ITEM)
                {
                    _rewardItemInfoName.text =
                        Singleton<TextsInGameData>.Instance.GetShopPowerupsItemName(reward.SubType);
                    // SubType selects the sprite from _itemSprite, so an out-of-range SubType
                    // fails here.
                    _rewardItemSprite.sprite = _itemSprite[reward.SubType];
                    _rewardItemInfoCount.text = "x" + reward.Count;
                }
                // Soft Currency
                else if (reward.Type == (int) GachaManager.GachaRewardType.SOFT2)
                {
                    _rewardItemInfoName.text = Singleton<TextsInGameData>.Instance.SHOP_GACHA_REWARD_SOFT2_LABEL;
                    _rewardItemSprite.sprite = _soft2PointsSprite;
                    // Only this currency count is formatted with ToPrettyString; the other counts
                    // use plain text.
                    _rewardItemInfoCount.text = "x" + reward.Count.ToPrettyString();
                }
                // Collectible
                else if (reward.Type == (int) GachaManager.GachaRewardType.INVENTORY_ITEM)
                {
                    _rewardItemInfoName.text =
                        Singleton<TextsInGameData>.Instance.GetInventoryItemName((Documents.User.UserInventory.Items) reward.SubType);

                    // The collectible's rarity gives a BackgroundId, which is cast to
                    // ItemsAssetsView.BackgroundColor to pick the background.
                    Documents.DocCollectible collectible =
                        Singleton<EconomyManager>.Instance.GetCollectible(reward.SubType);
                    int backgroundId =
                        Singleton<EconomyManager>.Instance.GetCollectibleRarity(collectible.Rarity)
                            .BackgroundId;
                    _rewardItemBackground.color =
                        Singleton<ItemsAssetsController>.Instance.GetCollectibleBackgroundColor(
                            (ItemsAssetsView.BackgroundColor) backgroundId);

                    _rewardItemSprite.sprite = Singleton<ItemsAssetsController>.Instance.GetItemSprite((Documents.User.UserInventory.Items) reward.SubType);
                    _rewardItemInfoCount.text = "x" + reward.Count;
                }
            }
        }

        // Callbacks
        public void PlayHeroAudio()
        {
            // Does nothing after an item reveal, because the item branch set the index to -1.
            if (_heroRewardIndex != -1)
            {
                Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(
                    Singleton<HeroAssetsManager>.Instance.GetHeroGachaSound(_heroRewardIndex), false);
            }
        }

        public void ShowRewardsSummary(Action callback)
        {
            // Starts the chest closing animation without a completion callback; the summary is
            // built at the same time.
            _closeChestAnimator.Play(null, null, true);

            _afterSpinObjects.SetActive(true);
            _tapToSummonObjects.SetActive(false);
            _rewardCardHeroInfo.gameObject.SetActive(false);
            _rewardInfoItem.SetActive(false);
            _roundsLeftText.gameObject.SetActive(false);


            // UI
            _rewardHeroInfoAnimator.gameObject.SetActive(false);
            _rewardItemInfoAnimator.gameObject.SetActive(false);

            // Rows needed for the reward count, rounded up: 5 rewards at 3 per row gives ceil(5/3)
            // = 2 rows.
            int rows = Mathf.CeilToInt((float) (Singleton<GachaManager>.Instance.LastRewards.Count) /
                                       (float) _maxSummaryRewardsPerRow);
            // Turns on exactly the rows needed; the remaining pooled rows are hidden.
            for (int i = 0; i < _summaryRows.Length; i++)
            {
                _summaryRows[i].SetActive(i < rows);
            }

            // Within the used rows, an element is turned on only if a reward exists for its index.
            // With 5 rewards and 3 per row, elements 0 to 4 are on and element 5 is off.
            for (int i = 0; i < rows * _maxSummaryRewardsPerRow; i++)
            {
                if (i < _summaryElements.Length)
                {
                    if (i < Singleton<GachaManager>.Instance.LastRewards.Count)
                    {
                        _summaryElements[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _summaryElements[i].gameObject.SetActive(false);
                    }
                }
            }

            _summaryParent.SetActive(true);

            // Elements animations
            Vector2 pos = Vector2.zero;
            float offsetCurrent = 0f;

            // Gacha Animator
            _summaryAnimator = _summaryParent.AddComponent<CocAnimator>();

            for (int i = 0; i < _maxSummaryRows; i++)
            {
                // A full row holds _maxSummaryRewardsPerRow rewards; the last partial row holds
                // the remainder. With 5 rewards and 3 per row, row 1 has 5 % 3 = 2.
                int numRewards = _maxSummaryRewardsPerRow;
                if ((i + 1) * _maxSummaryRewardsPerRow > Singleton<GachaManager>.Instance.LastRewards.Count)
                {
                    numRewards = Singleton<GachaManager>.Instance.LastRewards.Count % _maxSummaryRewardsPerRow;
                }
            
                for (int j = 0; j < _maxSummaryRewardsPerRow; j++)
                {
                    int index = i * _maxSummaryRewardsPerRow + j;
            
                    // in active heirarcht
                    if (_summaryElements[index].gameObject.activeInHierarchy)
                    {
                        // Centers the row on x = 0. With 3 rewards and a spacing of 350, the x
                        // values are -350, 0 and 350; with 2 rewards they are -175 and 175.
                        pos.x = (j - (numRewards - 1) / 2f) * _elementSeparation;
                        // The delay grows with the row and falls with the column, so the rightmost
                        // element in a row animates first. With 3 per row, row 0 gets delays 2d, d
                        // and 0, and a two-reward row 1 gets 4d and 3d, where d is
                        // _delayBetweenElements.
                        offsetCurrent = (i * _maxSummaryRewardsPerRow + ((numRewards - 1) - j)) * _delayBetweenElements;

                        _summaryElements[index].ConfigureAnimations(offsetCurrent, pos);
                        _summaryElements[index].Configure(Singleton<GachaManager>.Instance.LastRewards[index], offsetCurrent);

                        // Each element plays its own reward sound, timed to match its animation
                        // delay.
                        Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioGachaReward, delayInSeconds:offsetCurrent);
                    }
                }
            }

            // When the summary animation completes, the temporary animator is destroyed before the
            // caller's callback runs, so the next summary can add a new one.
            _summaryAnimator.Play(null, () =>
            {
                Destroy(_summaryAnimator);
                callback();
            }, true);
        }

        public void InAnimationFinished()
        {
            // Enables the summon tap input and hides the background once the intro animation has
            // finished.
            EnableTapToOpenButton();
            DisableBackground();
        }

        private void ResetGachaAnimationElements()
        {
            // about to start, disable skip
            _tapToSummonObjects.SetActive(true);
            _afterSpinObjects.SetActive(false);
            // The skip input starts hidden for each new opening sequence.
            _tapToSkipControlInput.gameObject.SetActive(false);

            _summaryParent.SetActive(false);
        }

        private void DisableBackground()
        {
            _background.SetActive(false);
        }

        private void EnableTapToOpenButton()
        {
            _tapToSummonControlInput.Enabled = true;
        }

        private void ConfigureHeroMask()
        {
            // The mask is cleared and the animator rewound first, so starting a new reveal cuts
            // off any reveal still running.
            DisableHeroMask();

            _rewardHeroInfoAnimator.StopAndReset();
            EnableMask(_rewardHeroMaskComponent, _rewardHeroMaskImage);
            _rewardHeroInfoAnimator.gameObject.SetActive(true);
            // DisableHeroMask is the completion callback, so the mask stays on only while the
            // reveal animation is playing.
            _rewardHeroInfoAnimator.Play(null, DisableHeroMask, true);
        }

        private void ConfigureItemMask()
        {
            // Same sequence as ConfigureHeroMask, using the item reveal objects.
            DisableItemMask();

            _rewardItemInfoAnimator.StopAndReset();
            EnableMask(_rewardItemMaskComponent, _rewardItemMaskImage);
            _rewardItemInfoAnimator.gameObject.SetActive(true);
            _rewardItemInfoAnimator.Play(null, DisableItemMask, true);
        }

        private void EnableMask(Mask maskComponent, GameObject imageComponent)
        {
            maskComponent.enabled = true;
            imageComponent.SetActive(true);
        }

        private void DisableHeroMask()
        {
            _rewardHeroMaskComponent.enabled = false;
            _rewardHeroMaskImage.SetActive(false);
        }

        private void DisableItemMask()
        {
            _rewardItemMaskComponent.enabled = false;
            _rewardItemMaskImage.SetActive(false);
        }

        private void DisableOpenChestEffects()
        {
            // Checks whether the animator still exists, since this can run as a late animation
            // callback or from Reset.
            if (_openEffectsAnimator != null)
            {
                _openEffectsAnimator.gameObject.SetActive(false);
            }
        }
    }
}
