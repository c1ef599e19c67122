/*
 * Holds the widgets of the pre-battle screen and fills them from the user and economy managers:
 * the player's three-slot hero deck, the enemy hero cards, the enemy unit percentages, both sides'
 * battle power and the affinity markers between adjacent deck slots. Init must run before any card
 * setup, because it builds the per-slot click delegates that SetupAllyDeckCard attaches. InitCards
 * then spawns the card prefabs in a coroutine, one per frame after a short wait, and scales each
 * one in. Clicking an ally card opens the hero info screen for whoever sits in that slot at click
 * time. Clicking an enemy card opens an info popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
    public class BuilderPrefightScreenView : ScreenView
    {
        #region TYPES

        public enum HWPItemButtonTag
        {
            APPLE_0,
            APPLE_1,
            APPLE_2,
            LIFE_POTION_0,
            LIFE_POTION_1,
            LIFE_POTION_2,
        }
        #endregion TYPES

        #region VARIABLES

        /// <summary>
        /// Init hides it; afterwards only ShowBlackBackground and HideBlackBackground change it.
        /// </summary>
        [SerializeField] private Image _blackBackground;
        [SerializeField] private CocPanel _prefightPanel;
        [SerializeField] private ControlInput _backControlInput;
        [SerializeField] private Text _currentStrength;
        [SerializeField] private Text _enemyStrength;
        [SerializeField] private RectTransform _unitARefundSpawnTransform;
        [SerializeField] private RectTransform _unitBRefundSpawnTransform;
        [SerializeField] private RectTransform _unitCRefundSpawnTransform;
        [Header("PPT")]
        [SerializeField] private ControlInput _infoBtt;
        [Header("Deck")]
        [SerializeField] private PrefabInstantiator[] _allyDeckCardControlInstantiator;
        /// <summary>
        /// Filled at runtime, not serialized. The array is allocated when the InitCards coroutine
        /// starts, and each entry is set on a later frame.
        /// </summary>
        private HeroCardControl[] _allyDeckCardControl;
        [SerializeField] private ControlInput _deckModifyControlInput;
        /// <summary>
        /// Four markers. Indices 0 and 1 sit between slots 0 and 1, and indices 2 and 3 between
        /// slots 1 and 2, one marker for each direction of the pair.
        /// </summary>
        [SerializeField] private GameObject[] _affinitiesSprites;
        [Header("Enemy Units Info")]
        [SerializeField] private Text _enemyUnitARate;
        [SerializeField] private Text _enemyUnitBRate;
        [SerializeField] private Text _enemyUnitCRate;
        [Header("Enemy Heroes Info")]
        [SerializeField] private PrefabInstantiator[] _enemyDeckCardControlInstantiator;
        /// <summary>
        /// Runtime counterpart of the enemy instantiators, indexed like them and exposed through
        /// EnemyHeroes.
        /// </summary>
        private HeroCardControl[] _enemyDeckCardControl;
        [Header("Focus On Objects")]
        [SerializeField] private Graphic _focusOnStats;

        private const string _percentSign = "%";

        #endregion VARIABLES

        #region PROPERTIES

        public CocPanel PrefightPanel
        {
            get { return _prefightPanel; }
        }

        public ControlInput BackControlInput
        {
            get { return _backControlInput; }
        }

        public Text CurrentStrength { get { return _currentStrength; } }
        public Text EnemyStrength { get { return _enemyStrength; } }
        public RectTransform UnitARefundSpawnTransform { get { return _unitARefundSpawnTransform; } }
        public RectTransform UnitBRefundSpawnTransform { get { return _unitBRefundSpawnTransform; } }
        public RectTransform UnitCRefundSpawnTransform { get { return _unitCRefundSpawnTransform; } }

        public ControlInput DeckModifyControlInput { get { return _deckModifyControlInput; } }
        /// <summary>
        /// Null until InitCards has run, since the array is created inside its coroutine.
        /// </summary>
        public HeroCardControl[] EnemyHeroes { get { return _enemyDeckCardControl; } }
        public ControlInput InfoBtt { get { return _infoBtt; } }
        public Graphic FocusOnStats { get { return _focusOnStats; } }
        #endregion PROPERTIES


        #region INIT_METHODS

        public void Init()
        {
            _blackBackground.gameObject.SetActive(false);
            // Entry i is the click handler for slot i, so SetupAllyDeckCard can attach a handler
            // only for slots 0 to 2.
            _cardClickDelegates = new List<OnInputClickDelegate>() {
                                        OnHeroCard0Click,
                                        OnHeroCard1Click,
                                        OnHeroCard2Click
            };

            SetEnemyUnitRates();
            RefreshAffinities();
        }

        public void InitCards()
        {
            // StartCoroutine runs InitHeroCards at once up to its first wait, so both card arrays
            // exist when this returns. Their entries fill in over the following frames.
            StartCoroutine(InitHeroCards());
        }
        public void SetupAllyDeckCards()
        {
            for (int i = 0; i < _allyDeckCardControl.Length; i++)
            {
                SetupAllyDeckCard(i);
            }
        }
        public void SetupAllyDeckCard(int cardIndex)
        {
            // A negative id marks an empty slot. Its card is hidden instead of configured.
            if (UserManager.Instance.IdsDeckPlayerHeroes[cardIndex] >= 0)
            {
                _allyDeckCardControl[cardIndex].gameObject.SetActive(true);
                _allyDeckCardControl[cardIndex].ShowLifeBar = true;
                _allyDeckCardControl[cardIndex].ChangeHeroConfiguration(UserManager.Instance.IdsDeckPlayerHeroes[cardIndex],
                                                                        UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[cardIndex]),
                                                                        true);
                // Removing first keeps exactly one copy of the slot's delegate attached, even when
                // the card is set up again after a deck change.
                _allyDeckCardControl[cardIndex].CardControlInput.OnInputClickEvent -= _cardClickDelegates[cardIndex];
                _allyDeckCardControl[cardIndex].CardControlInput.OnInputClickEvent += _cardClickDelegates[cardIndex];
            }
            else
            {
                _allyDeckCardControl[cardIndex].gameObject.SetActive(false);
            }
        }

        public void SetupEnemyDeckCards()
        {
            int amountOfHeroCounters = UserManager.Instance.EnemyHeroes.Count;
            for (int i = 0; i < _enemyDeckCardControl.Length; i++)
            {
                SetupEnemyDeckCard(i);
            }
        }

        public void SetupEnemyDeckCard(int cardIndex)
        {
            int amountOfHeroCounters = UserManager.Instance.EnemyHeroes.Count;
            // Slots at or beyond the enemy hero count are hidden. With two enemy heroes and three
            // slots, slots 0 and 1 are configured and slot 2 is hidden.
            _enemyDeckCardControl[cardIndex].gameObject.SetActive(cardIndex < amountOfHeroCounters);

            if (cardIndex < amountOfHeroCounters)
            {
                // The slot index serves as the enemy hero id, both for the data lookup and as the
                // first Configure argument.
                _enemyDeckCardControl[cardIndex].Configure(cardIndex, UserManager.Instance.GetEnemyHeroDataById(cardIndex),
                                                            onCardClickAction: OnEnemyCardClick);
            }
        }

        public void ShowBlackBackground()
        {
            _blackBackground.gameObject.SetActive(true);
        }

        public void HideBlackBackground()
        {
            _blackBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the info, back and deck-modify inputs are toggled; the hero cards keep their click
        /// handlers.
        /// </summary>
        public void DisableButtons()
        {
            _infoBtt.Enabled = false;
            _backControlInput.Enabled = false;
            _deckModifyControlInput.Enabled = false;
        }

        public void EnableButtons()
        {
            _infoBtt.Enabled = true;
            _backControlInput.Enabled = true;
            _deckModifyControlInput.Enabled = true;
        }

        /// <summary>
        /// The deck id is read at click time, so after a deck change this shows whoever now fills
        /// slot 0. Slots 1 and 2 work the same way.
        /// </summary>
        private void OnHeroCard0Click(IControlInput controlInput, PointerEventData eventData)
        {
            ShowHeroInfo(UserManager.Instance.IdsDeckPlayerHeroes[0]);
        }
        private void OnHeroCard1Click(IControlInput controlInput, PointerEventData eventData)
        {
            ShowHeroInfo(UserManager.Instance.IdsDeckPlayerHeroes[1]);
        }
        private void OnHeroCard2Click(IControlInput controlInput, PointerEventData eventData)
        {
            ShowHeroInfo(UserManager.Instance.IdsDeckPlayerHeroes[2]);
        }

        /// <summary>
        /// If the hero info screen is not found, nothing happens, not even a sound. Otherwise the
        /// panel is configured for the id, the UI mode becomes FULL_SCREEN_MENU and the panel is
        /// pushed at the BUILDER_HERO_INFO order. The button sound plays next, then the sound for
        /// the hero's type.
        /// </summary>
        private void ShowHeroInfo(int heroIndex)
        {
            var heroInfoPanel = CocScreenManager.Instance.GetScreen<BuilderHeroInfoScreenController>();
            if (heroInfoPanel != null)
            {
                heroInfoPanel.ConfigurePanel(heroIndex);
                CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN_MENU);
                CocScreenManager.Instance.ShowScreen(heroInfoPanel,
                        new CocScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_HERO_INFO, showMode: CocScreenManager.ShowMode.Push));
                Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
                Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(HeroAssetsManager.Instance.GetHeroGachaSound((int)UserManager.Instance.GetAllyHeroDataById(heroIndex).Type));
            }
        }

        private void OnEnemyCardClick(int heroIndex)
        {
            // The explicit cast throws if the popup that comes back is of another type, rather
            // than yielding null.
            PopupEnemyHeroInfo popUp = (PopupEnemyHeroInfo)PopupsScreenController.GetAndShowPopup(PopupsScreenController.EnemyHeroInfoPopup);
            popUp.ConfigureHeroEnemyInfo(heroIndex);
        }
        #endregion INIT_METHODS

        //Esta función establece el porcentual de tropas de tipos A, B y C que posee el enemigo
        //de tal forma que podamos mostrarlo en pantalla. Al jugador le vendrá bien para escoger sus 
        //héroes
        private void SetEnemyUnitRates()
        {
            // Works out one unit's share of 100, then scales and rounds each type's count on its
            // own. With 40 units and 10 of type A, tmp is 2.5 and A shows 25%. With one unit of
            // each type, every rate rounds 33.33 to 33, so the three values need not add up to
            // 100.
            float tmp = 100f / EconomyManager.Instance.EnemyTotalUnits;
            _enemyUnitARate.text = Mathf.Round(EconomyManager.Instance.EnemyAAmount * tmp) + _percentSign;
            _enemyUnitBRate.text = Mathf.Round(EconomyManager.Instance.EnemyBAmount * tmp) + _percentSign;
            _enemyUnitCRate.text = Mathf.Round(EconomyManager.Instance.EnemyCAmount * tmp) + _percentSign;
        }

        public void UpdatePowerMarker()
        {
            CocDouble power1 = CocDouble.Zero;
            CocDouble power2 = CocDouble.Zero;

            // Both values start at zero before the call. The first ref argument fills the player's
            // strength text and the second fills the enemy's.
            EconomyManager.Instance.GetPowerInBattle(ref power1, ref power2);

            _currentStrength.text = power1.ToPrettyString();
            _enemyStrength.text = power2.ToPrettyString();
        }

        private List<OnInputClickDelegate> _cardClickDelegates;

        public void RefreshAffinities()
        {
            // An empty slot (negative id) maps to HeroType -1, so AffinityWith decides what an
            // empty neighbour means.
            int type0 = (int)(UserManager.Instance.IdsDeckPlayerHeroes[0]<0 ? (PoolManager.HeroType)(-1) : UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[0]).Type);
            int type1 = (int)(UserManager.Instance.IdsDeckPlayerHeroes[1]<0 ? (PoolManager.HeroType)(-1) : UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[1]).Type);
            int type2 = (int)(UserManager.Instance.IdsDeckPlayerHeroes[2]<0 ? (PoolManager.HeroType)(-1) : UserManager.Instance.GetAllyHeroDataById(UserManager.Instance.IdsDeckPlayerHeroes[2]).Type);
            // Each adjacent pair is checked in both argument orders, one marker per order. Slots 0
            // and 2 are never compared.
            _affinitiesSprites[0].SetActive(HeroesManager.Instance.AffinityWith(type0, type1));
            _affinitiesSprites[1].SetActive(HeroesManager.Instance.AffinityWith(type1, type0));
            _affinitiesSprites[2].SetActive(HeroesManager.Instance.AffinityWith(type1, type2));
            _affinitiesSprites[3].SetActive(HeroesManager.Instance.AffinityWith(type2, type1));
        }
        #region IEnumerator
        private IEnumerator InitHeroCards()
        {
            // Allocated before the first yield so that later setup calls can index the arrays,
            // though each entry stays null until its frame comes.
            _allyDeckCardControl = new HeroCardControl[_allyDeckCardControlInstantiator.Length];
            _enemyDeckCardControl = new HeroCardControl[_enemyDeckCardControlInstantiator.Length];

            // Tanto para racionalizar el uso de Update, como para que los datos de los héroes
            // aparezcan de forma escalonada, hacemos que la instanciación de héroes ocurra
            // gradualmente.
            yield return new WaitForSeconds(0.1f);

            // Each pass spawns one card, configures it, starts its scale-in and yields a frame.
            // With three ally and three enemy instantiators, the cards appear on six consecutive
            // frames, starting 0.1 s after InitCards.
            for (int i = 0; i < _allyDeckCardControlInstantiator.Length; ++i)
            {
                _allyDeckCardControl[i] = _allyDeckCardControlInstantiator[i].InstantiatePrefabAndAutoDestroy()
                        .GetComponent<HeroCardControl>();
                SetupAllyDeckCard(i);
                // Scales each axis from zero to 0.8 × 0.75 = 0.6 over 0.5 with an elastic
                // ease-out, so the card overshoots before it settles.
                TweenManager.Instance.NewScaleCurve(_allyDeckCardControl[i].GetComponent<Graphic>(),
                            Vector3.zero, (0.8f * 0.75f) * Vector3.one, 0.5f, TweenManager.Easing.EaseOutElastic);
                yield return null;
            }

            for (int i = 0; i < _enemyDeckCardControlInstantiator.Length; ++i)
            {
                _enemyDeckCardControl[i] = _enemyDeckCardControlInstantiator[i].InstantiatePrefabAndAutoDestroy()
                        .GetComponent<HeroCardControl>();

                // Configured on the frame it is spawned, so a slot beyond the enemy hero count is
                // hidden before it is drawn.
                SetupEnemyDeckCard(i);
                TweenManager.Instance.NewScaleCurve(_enemyDeckCardControl[i].GetComponent<Graphic>(),
                            Vector3.zero, (0.8f * 0.75f) * Vector3.one, 0.5f, TweenManager.Easing.EaseOutElastic);
                yield return null;
            }
        }
        #endregion
    }
}
