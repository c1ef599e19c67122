/*
 * Offers to revive a hero by spending apples. Init creates the hero card once, and
 * OnControlsActivate attaches the close, use and life-bar-filled handlers. Show configures the
 * card from the HeroData passed as customData, shows the player's apple count and the price, and
 * colours the price by whether the player can afford it. A successful use spends the apples, plays
 * the card's revive feedback and disables the button. The popup then closes when the card reports
 * its life bar is full. Without enough apples, the more-apples popup opens instead.
 */
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using static ClashOfClickers.UI.FXScreenController;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class PopupReviveHero : CocPopup
    {
        [Header("REVIVE HERO POPUP")]
        [SerializeField]
        private ControlInput _closeControlInput;
        [SerializeField]
        private ControlInput _useButton;
        [SerializeField]
        private PrefabInstantiator _heroCardInstantiator;
        [SerializeField]
        private Text _amount;
        [SerializeField]
        private Text _price;
        
        [SerializeField]
        private Color _playerHasEnoughApples = Color.white;
        [SerializeField]
        private Color _playerHasNotEnoughApples = Color.red;
        
        [Header("Focus on Objects")]
        [SerializeField]
        private Graphic _focusOnHero;
        [SerializeField]
        private Graphic _focusOnRevive;
        private HeroCardControl _heroCard;
        private HeroData _heroData;
        private const string PriceFormat = "x{0}";
        public ControlInput UseAppleButton { get { return _useButton; } }
        public Graphic FocusOnHero { get { return _focusOnHero; } }
        public Graphic FocusOnRevive { get { return _focusOnRevive; } }

        public override void Init()
        {
            base.Init();

            // The null check means repeated Init calls reuse the existing card instead of
            // instantiating another one.
            if (_heroCard == null)
            {
                _heroCard = _heroCardInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
            }
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Removing each handler before adding it keeps it to a single subscription when
                // controls are enabled more than once.
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent += OnCloseButtonClick;

                _useButton.OnInputClickEvent -= OnUseButtonClick;
                _useButton.OnInputClickEvent += OnUseButtonClick;

                _heroCard.OnLifeBarCompletelyFilled -= OnLifeBarCompletelyFilled;
                _heroCard.OnLifeBarCompletelyFilled += OnLifeBarCompletelyFilled;
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _useButton.OnInputClickEvent -= OnUseButtonClick;
                _heroCard.OnLifeBarCompletelyFilled -= OnLifeBarCompletelyFilled;
            }
        }

        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            // customData is deliberately not forwarded; the base receives null.
            base.Show(show, animate, null);

            if (show)
            {
                // This is a direct cast, so customData must be a HeroData; any other type throws
                // InvalidCastException.
                _heroData = (HeroData)customData;

                _heroCard.Configure(_heroData.Id, _heroData);

                _amount.text = UserManager.Instance.IdunApples.ToString();
                // PriceFormat turns a cost of 3 apples into "x3".
                _price.text = string.Format(PriceFormat, HeroesManager.Instance.GetApplesCountNecessaryToRevive(_heroData));
                _price.color = !HeroesManager.Instance.HasEnoughApples(_heroData) ? _playerHasNotEnoughApples : _playerHasEnoughApples;

                AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            }
        }

        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }

        private void OnUseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            // Affordability is checked again at click time, because the apple count may have
            // changed since Show.
            if(HeroesManager.Instance.HasEnoughApples(_heroData))
            {
                HeroesManager.Instance.UseIdunApple(_heroData.Id);
                AudioManager.Instance.PlayAudio(Sounds.AudioApple);

                _heroCard.PlayReviveFeedback();

                if (ScreenManager.Instance.IsScreenVisible<BuilderHeroInfoScreenController>())
                {
                    BuilderHeroInfoScreenController.ScreenController.RefreshPanel();
                }

                // The button stays disabled while the revive feedback plays, which prevents a
                // second spend before the card's life bar fills and closes the popup.
                controlInput.Enabled = false; // waiting hero card revive feedback
                // Only the owned count is refreshed here; the price text and its colour keep the
                // values set in Show.
                _amount.text = UserManager.Instance.IdunApples.ToString();
            }
            else
            {
                AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonDisabled);
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.MoreApplesPopup, true);
            }
        }

        /// <summary>
        /// Fired by the hero card when its revive feedback has filled the life bar; it ends the
        /// popup after a successful revive.
        /// </summary>
        private void OnLifeBarCompletelyFilled()
        {
            Show(false);
        }
    }
}
