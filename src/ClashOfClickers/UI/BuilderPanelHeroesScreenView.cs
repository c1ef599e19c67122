/*
 * Runs the hero deck screen: a scrolling list of owned heroes, a row of deck slots filled from
 * UserManager's deck ids, affinity markers between neighbouring slots, and a floating copy of a
 * card that follows the pointer while dragging. Init stores the four card callbacks, builds the
 * hidden floating card, starts the scroll and then fills the deck through RefreshDeck. The deck
 * cards are built in a coroutine, one frame per new card when cascading. CardsInitialized turns
 * true only after both the scroll has reported its items and a deck pass has finished. Card
 * presses on deck cards come back through the private forwarders to the callbacks given to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace ClashOfClickers.UI
{
    public class BuilderPanelHeroesScreenView : ScreenView
    {
        public const int CardsPerPage = 6;

        public static event Action OnHeroesCascadeInitFinished;

        /// <summary>
        /// Handle of the running fill animation, kept so a new ShowTapAndHoldTimer call can stop
        /// the previous one first.
        /// </summary>
        private Coroutine _tapAndHoldTimerCoroutine;

        [SerializeField]
        private float _tapAndHoldDuration = 0.5f;

        [SerializeField]
        private CocPanel _heroesPanel;
        [SerializeField]
        private Canvas _panelCanvas;
        [SerializeField]
        private RectTransform _blockingCanvasRectTransform;
        [SerializeField]
        private ControlInput _closeButtonControlInput;
        [SerializeField]
        private HeroCardControl _heroCardControlPrefab;
        [SerializeField]
        private CocInfiniteScroll _heroesScroll;
        [SerializeField]
        private PrefabInstantiator _floatingCardPrefabInstantiator;
        /// <summary>
        /// Created anew by each Init call; stays hidden and non-interactive except while a card is
        /// being dragged.
        /// </summary>
        private HeroCardControl _floatingHeroCardControl;
        [SerializeField]
        private Image _tapAndHoldTimerImage;

        [Header("Deck")]
        [SerializeField]
        private RectTransform[] _deckAreaPositions;
        [Header("Deck Buttons")]
        [SerializeField]
        private GameObject _deckButtons;
        [SerializeField]
        private GameObject _deckButtonsGlow;
        [SerializeField]
        private ControlInput _deckButtonControlInput1;
        [SerializeField]
        private ControlInput _deckButtonControlInput2;
        [SerializeField]
        private ControlInput _deckButtonControlInput3;
        [Header("Deck Remove Card Buttons")]
        [SerializeField]
        private ControlInput _deckRemoveCardControlInput1;
        [SerializeField]
        private ControlInput _deckRemoveCardControlInput2;
        [SerializeField]
        private ControlInput _deckRemoveCardControlInput3;
        [Header("Deck Buttons block input")]
        [SerializeField]
        private GameObject _deckButtonsBlockInputGameObject;
        [SerializeField]
        private ControlInput _deckButtonsBlockInputControlInput;
        [Header("Affinities")]
        [SerializeField]
        private GameObject[] _affinitiesSprites;

        /// <summary>
        /// One card per deck slot, created the first time that slot holds a hero; entries stay null
        /// for slots that have never held one, and the whole array is null until the first deck
        /// pass runs.
        /// </summary>
        private HeroCardControl[] _heroCardsInDeck;

        private Action<int> _cardDownAction;
        private Action<int> _cardClickedAction;
        private Action<int> _cardTapAndHoldAction;
        private Action<int> _cardResetTapAndHoldAction;

        private Coroutine _makeCardFollowFingerCoroutine;

        private int _currentPage;
        private bool _cardsInitialized;
        /// <summary>
        /// Set by the scroll's instantiation event and copied into _cardsInitialized at the end of
        /// each deck pass, so a deck pass that ends before the scroll is ready leaves
        /// CardsInitialized false.
        /// </summary>
        private bool _scrollCardsReady;


        #region Properties

        public CocPanel HeroesPanel { get { return _heroesPanel; } }
        public CocInfiniteScroll HeroesScroll { get { return _heroesScroll; } }
        public ControlInput FloatingCardControlInput { get { return _floatingHeroCardControl.CardControlInput; } }
        public float TapAndHoldDuration { get { return _tapAndHoldDuration; } }

        public ControlInput CloseButtonControlInput { get { return _closeButtonControlInput; } }

        //Deck
        public ControlInput DeckButtonControlInput1 { get { return _deckButtonControlInput1; } }
        public ControlInput DeckButtonControlInput2 { get { return _deckButtonControlInput2; } }
        public ControlInput DeckButtonControlInput3 { get { return _deckButtonControlInput3; } }

        public ControlInput DeckRemoveCardControlInput1 { get { return _deckRemoveCardControlInput1; } }
        public ControlInput DeckRemoveCardControlInput2 { get { return _deckRemoveCardControlInput2; } }
        public ControlInput DeckRemoveCardControlInput3 { get { return _deckRemoveCardControlInput3; } }

        public ControlInput DeckBlockControlInput { get { return _deckButtonsBlockInputControlInput; } }

        public bool CardsInitialized { get { return _cardsInitialized; } }

        #endregion

        /// <summary>
        /// Both readiness flags are cleared and the page reset before anything is built, so
        /// CardsInitialized stays false until the scroll event and a later deck pass both complete.
        /// </summary>
        public void Init(Action<int> onCardDownAction, Action<int> onCardClickedAction, Action<int> onCardTapAndHoldAction, Action<int> onCardResetTapAndHoldAction, int numItems,
                         CocInfiniteScroll.ItemConfigurer itemConfigure, bool cascade = true)
        {
            _cardsInitialized = false;
            _scrollCardsReady = false;

            _currentPage = 0;

            _cardDownAction = onCardDownAction;
            _cardClickedAction = onCardClickedAction;
            _cardTapAndHoldAction = onCardTapAndHoldAction;
            _cardResetTapAndHoldAction = onCardResetTapAndHoldAction;

            //Init floating card
            _floatingHeroCardControl = _floatingCardPrefabInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
            // Its input is disabled and it ignores raycasts so, while it sits under the finger,
            // pointer events still reach what lies beneath it.
            _floatingHeroCardControl.CardControlInput.Enabled = false;
            _floatingHeroCardControl.GetComponent<Graphic>().raycastTarget = false;
            _floatingHeroCardControl.gameObject.SetActive(false);

            // Removing the handler before adding it keeps a single subscription when Init is
            // called more than once on the same view.
            _heroesScroll.OnItemsInstantiationFinished -= OnItemsInstantiationFinishedHandler;
            _heroesScroll.OnItemsInstantiationFinished += OnItemsInstantiationFinishedHandler;
            _heroesScroll.Init(numItems, itemConfigure, cascade);

            // reset hides the deck buttons, and cascade makes newly created deck cards appear one
            // per frame.
            RefreshDeck(reset: true, cascade: true);
        }

        /// <summary>
        /// Instantiate and/or set information of all deck visual cards
        /// </summary>
        /// <param name="reset">First time? (false from "Back Button Pressed")</param>
        public void RefreshDeck(bool reset = false, bool cascade = false)
        {
            // Starting a new deck pass stops every coroutine on this component, including any
            // running tap-and-hold timer or drag follow.
            InstantiateAndConfigureDeck(_currentPage, cascade);

            if (reset)
                ActivateDeckButtons(false);

            SetupDeckRemoveButtons();
            RefreshAffinities();
        }

        public void RefreshCard(int heroId)
        {
            // Does nothing when no shown card has this id.
            var heroCard = GetHeroCardControlById(heroId);
            if (heroCard != null)
            {
                heroCard.UpdateDinamicInfo();
            }
        }

        public void ActivateDeckButtons(bool show)
        {
            // The input-blocking object is toggled together with the buttons and their glow, so it
            // only blocks while the buttons are shown.
            _deckButtonsBlockInputGameObject.SetActive(show);
            _deckButtons.SetActive(show);
            _deckButtonsGlow.SetActive(show);
        }

        public void RefreshAffinities()
        {
            // A negative deck id means an empty slot, and it maps to HeroType -1 instead of
            // looking up hero data.
            int type1 = (int)(UserManager.Instance.IdsDeckPlayerHeroes[0] < 0 ? (PoolManager.HeroType)(-1) : UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[0]).Type);
            int type2 = (int)(UserManager.Instance.IdsDeckPlayerHeroes[1] < 0 ? (PoolManager.HeroType)(-1) : UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[1]).Type);
            int type3 = (int)(UserManager.Instance.IdsDeckPlayerHeroes[2] < 0 ? (PoolManager.HeroType)(-1) : UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[2]).Type);

            // Affinity is checked in both directions for each adjacent pair, for example with slot
            // types 2, 0 and an empty slot (-1), sprites 0 and 1 show AffinityWith(2,0) and
            // AffinityWith(0,2), while 2 and 3 compare type 0 against -1. Slots one and three are
            // never compared.
            _affinitiesSprites[0].SetActive(HeroesManager.Instance.AffinityWith(type1, type2));
            _affinitiesSprites[1].SetActive(HeroesManager.Instance.AffinityWith(type2, type1));
            _affinitiesSprites[2].SetActive(HeroesManager.Instance.AffinityWith(type2, type3));
            _affinitiesSprites[3].SetActive(HeroesManager.Instance.AffinityWith(type3, type2));
        }

        public void ShowTapAndHoldTimer(bool show, int heroId)
        {
            // Stopping first keeps only one fill animation running when a new card is pressed
            // before the old timer ends.
            if (_tapAndHoldTimerCoroutine != null)
                StopCoroutine(_tapAndHoldTimerCoroutine);

            if (show)
            {
                _tapAndHoldTimerImage.gameObject.SetActive(true);
                // Places the ring over the pressed card; GetHeroCardObjectById needs the id to
                // belong to a shown card.
                _tapAndHoldTimerImage.transform.position = GetHeroCardObjectById(heroId).transform.position;

                _tapAndHoldTimerCoroutine = StartCoroutine(TapAndHoldTimerCoroutine());
            }
            else
            {
                _tapAndHoldTimerImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the ring linearly over _tapAndHoldDuration, e.g. with 0.5 seconds, after 0.25
        /// seconds the fill is 0.25 / 0.5 = 0.5.
        /// </summary>
        private IEnumerator TapAndHoldTimerCoroutine()
        {
            var timer = 0f;
            while (timer < _tapAndHoldDuration)
            {
                float t = timer / _tapAndHoldDuration;
                _tapAndHoldTimerImage.fillAmount = t;

                timer += Time.deltaTime;
                yield return null;
            }

            // The loop exits just before reaching the full duration, so the fill is set to 1
            // explicitly; with a duration of zero the loop never runs and the ring is full at
            // once.
            _tapAndHoldTimerImage.fillAmount = 1;
        }

        public void MakeCardFollowFinger(int heroId)
        {
            // The scroll is frozen so dragging the card does not also scroll the list.
            _heroesScroll.ScrollRect.enabled = false;

            var heroCardGOToFollow = GetHeroCardObjectById(heroId);

            var heroData = UserManager.Instance.GetAllyHeroDataById(heroId);

            // The source card is hidden and its scale reset to one while the floating copy stands
            // in for it.
            heroCardGOToFollow.SetActive(false);
            heroCardGOToFollow.transform.localScale = Vector3.one;

            _floatingHeroCardControl.gameObject.SetActive(true);
            // The floating copy gets the hero's data but no callbacks, so it only displays.
            _floatingHeroCardControl.Configure(heroId, heroData, null, null, null, null, null, null, null, 1f, true, null, true);
            _floatingHeroCardControl.EnableAscendAlert(HeroesManager.Instance.CanAscend(heroData));

            // Only one follow coroutine may run; a previous drag's coroutine is stopped before the
            // new one starts.
            if (_makeCardFollowFingerCoroutine != null)
                StopCoroutine(_makeCardFollowFingerCoroutine);
            _makeCardFollowFingerCoroutine = StartCoroutine(MakeCardFollowFingerCoroutine(heroCardGOToFollow));
        }

        /// <summary>
        /// Re-enables the scroll and hides the floating copy.
        /// </summary>
        public void StopCardFollowFinger(int heroId)
        {
            _heroesScroll.ScrollRect.enabled = true;

            _floatingHeroCardControl.gameObject.SetActive(false);
            if (_makeCardFollowFingerCoroutine != null)
                StopCoroutine(_makeCardFollowFingerCoroutine);
        }

        /// <summary>
        /// Runs until stopped, starting from the source card's position and then moving the
        /// floating card toward the pointer each frame.
        /// </summary>
        private IEnumerator MakeCardFollowFingerCoroutine(GameObject heroCardGameObject)
        {
            _floatingHeroCardControl.transform.position = heroCardGameObject.transform.position;
            var floatingHeroCardRT = _floatingHeroCardControl.GetComponent<RectTransform>();

            while (true)
            {
                Vector2 pos;
                // Converts the pointer's screen position into a local point of the blocking
                // canvas, using the panel canvas camera.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_blockingCanvasRectTransform, Input.mousePosition, _panelCanvas.worldCamera, out pos);

                // Moves a fraction 10 * deltaTime of the remaining gap per frame, e.g. about 0.17
                // of it at 60 frames per second, so the card trails the finger smoothly instead of
                // jumping.
                floatingHeroCardRT.anchoredPosition = Vector2.Lerp(floatingHeroCardRT.anchoredPosition, pos, 10 * Time.deltaTime);

                yield return null;
            }
        }

        /// <summary>
        /// Get HeroCardControl being shown on selectors or hero screen with the given heroId
        /// </summary>
        /// <param name="heroId"></param>
        /// <returns></returns>
        public HeroCardControl GetHeroCardControlById(int heroId)
        {
            //Careful with possible nullReference (!)
            var heroCard = _heroCardsInDeck.Find(card => { return card != null && card.HeroId == heroId; });
            // Deck cards are searched first, so a hero shown both in the deck and in the scroll
            // resolves to its deck card.
            if (heroCard != null) return heroCard;

            // Falls back to the scroll's current items and returns null when neither holds the id.
            foreach (RectTransform heroCardRT in _heroesScroll.Items)
            {
                if (heroCardRT.GetComponent<HeroCardControl>().HeroId == heroId)
                    return heroCardRT.GetComponent<HeroCardControl>();
            }

            return null;
        }

        public GameObject GetHeroCardObjectById(int heroId)
        {
            // Dereferences the lookup result, so the id must belong to a shown card.
            return GetHeroCardControlById(heroId).gameObject;
        }

        /// <summary>
        /// Get HeroCardControl being shown on selectors or hero screen
        /// </summary>
        /// <param name="indexInList">sortedList order!</param>
        /// <returns></returns>
        public HeroCardControl GetHeroCardControlByOrder(int indexInList)
        {
            // Maps a position in UserManager's sorted hero list to that hero's id and then to its
            // shown card.
            return GetHeroCardControlById(UserManager.Instance.SortedHeroList[indexInList].Id);
        }

        public void DisableNotifications()
        {
            // Clears notifications on scroll items only; deck cards keep theirs.
            foreach (RectTransform heroCardRT in _heroesScroll.Items)
            {
                heroCardRT.GetComponent<HeroCardControl>().EnableNotification(false);
            }
        }


        private void OnItemsInstantiationFinishedHandler()
        {
            // Both flags and the static event are set only when the event has at least one
            // listener.
            if (OnHeroesCascadeInitFinished != null)
            {
                _cardsInitialized = true;
                _scrollCardsReady = true;
                OnHeroesCascadeInitFinished();
            }
        }

        private void InstantiateAndConfigureDeck(int heroesPage, bool cascade)
        {
            StopAllCoroutines();
            // Coroutines cannot start on an inactive object, so on an inactive screen the deck is
            // left unchanged.
            if (gameObject.activeInHierarchy) StartCoroutine(InstantiateAndConfigureDeckCoroutine(heroesPage, cascade));
        }

        private IEnumerator InstantiateAndConfigureDeckCoroutine(int heroesPage, bool cascade)
        {
            _cardsInitialized = false;

            // Sized once to the deck length and reused by later passes so existing cards are
            // reconfigured rather than recreated.
            if (_heroCardsInDeck == null)
                _heroCardsInDeck = new HeroCardControl[UserManager.Instance.IdsDeckPlayerHeroes.Length];

            var heroList = UserManager.Instance.SortedHeroList;
            var heroCount = heroList.Count;

            // With no heroes at all the slots are left untouched.
            if (heroCount > 0)
            {
                for (var iHero = 0; iHero < _heroCardsInDeck.Length; ++iHero)
                {
                    // A slot id of -1 means an empty slot here, while the affinity and
                    // remove-button checks treat any negative id as empty.
                    if (UserManager.Instance.IdsDeckPlayerHeroes[iHero] != -1)
                    {
                        if (_heroCardsInDeck[iHero] == null)
                        {
                            // With cascade on, each new card waits one frame before it is created,
                            // spreading creation across frames.
                            if (cascade) yield return null; //Wait until next frame
                            _heroCardsInDeck[iHero] = Instantiate(_heroCardControlPrefab);
                        }

                        var hero = UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[iHero]);

                        _heroCardsInDeck[iHero].Configure(UserManager.Instance.IdsDeckPlayerHeroes[iHero], hero, null, OnCardClick, OnCardDown, null, null,
                        OnCardTapAndHold, OnCardResetTapAndHold, _tapAndHoldDuration, true, null, true);

                        _heroCardsInDeck[iHero].UpdateDinamicInfo();
                        _heroCardsInDeck[iHero].EnableNotification(!hero.Seen);

                        _heroCardsInDeck[iHero].EnableAscendAlert(HeroesManager.Instance.CanAscend(hero));
                    }
                    else
                    {
                        if (_heroCardsInDeck[iHero] != null)
                        {
                            // An emptied slot keeps its card object but clears it with id -1 and
                            // hides it.
                            _heroCardsInDeck[iHero].Configure(-1, null, null, null, null, null, null, null, null, 1f, true, null, true);
                            _heroCardsInDeck[iHero].gameObject.SetActive(false);
                        }
                    }

                    if (_heroCardsInDeck[iHero] != null)
                    {
                        // Parenting with worldPositionStays false snaps the card onto the slot's
                        // layout; resetting rotation and moving it to the last sibling draws it
                        // upright above the slot's other children.
                        _heroCardsInDeck[iHero].transform.SetParent(_deckAreaPositions[iHero], false);
                        _heroCardsInDeck[iHero].transform.localRotation = Quaternion.identity;
                        _heroCardsInDeck[iHero].transform.SetAsLastSibling();
                    }
                }
            }

            // Becomes true only when the scroll items were already reported.
            _cardsInitialized = _scrollCardsReady;

            yield return null;
        }


        private void OnCardDown(int heroIndex)
        {
            // Each forwarder checks for null, so cards work even when Init received no callback
            // for that event.
            if (_cardDownAction != null)
                _cardDownAction(heroIndex);
        }

        private void OnCardClick(int heroIndex)
        {
            if (_cardClickedAction != null)
                _cardClickedAction(heroIndex);
        }

        private void OnCardTapAndHold(int heroIndex)
        {
            if (_cardTapAndHoldAction != null)
                _cardTapAndHoldAction(heroIndex);
        }

        private void OnCardResetTapAndHold(int heroIndex)
        {
            if (_cardResetTapAndHoldAction != null)
                _cardResetTapAndHoldAction(heroIndex);
        }

        /// <summary>
        /// Each of the three remove buttons is shown only when its slot holds a non-negative hero
        /// id.
        /// </summary>
        public void SetupDeckRemoveButtons()
        {
            _deckRemoveCardControlInput1.gameObject.SetActive(UserManager.Instance.IdsDeckPlayerHeroes[0] >= 0);
            _deckRemoveCardControlInput2.gameObject.SetActive(UserManager.Instance.IdsDeckPlayerHeroes[1] >= 0);
            _deckRemoveCardControlInput3.gameObject.SetActive(UserManager.Instance.IdsDeckPlayerHeroes[2] >= 0);
        }
    }
}
