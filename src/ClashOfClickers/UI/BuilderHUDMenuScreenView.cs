/*
 * Drives a bottom HUD bar of five menu buttons (prestige, upgrades, ship, heroes, shop) that can
 * slide in and out, show lock and notification badges, and tint the selected button. Awake caches
 * each button's base Image and copies the normal and pressed colors from the prestige button. Init
 * must run after Awake: it records the bar's resting height and then refreshes locks,
 * notifications and colors from the two per-slot flag arrays on UserManager. ShowButtons then
 * moves the bar between that resting height and a point 300 units below it, either tweened or at
 * once.
 */
using UnityEngine;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BuilderHUDMenuScreenView : ScreenView
    {
        /// <summary>
        /// Graphic to move away from the screen before showing another HUD Menu
        /// </summary>
        [SerializeField] private Graphic _buttonsGraphic;

        //control inputs
        [SerializeField, Header("Control Inputs")] private ControlInput _buttonPrestigeControlInput;
        [SerializeField] private ControlInput _buttonUpgradesControlInput;
        [SerializeField] private ControlInput _buttonShipControlInput;
        [SerializeField] private ControlInput _buttonHeroesControlInput;
        [SerializeField] private ControlInput _buttonShopControlInput;

        /// <summary>
        /// Gets the prestige control input.
        /// </summary>
        /// <value>The button prestige control input.</value>
        public ControlInput ButtonPrestigeControlInput
        {
            get { return _buttonPrestigeControlInput; }
        }
        /// <summary>
        /// Gets the upgrades control input.
        /// </summary>
        /// <value>The button upgrades control input.</value>
        public ControlInput ButtonUpgradesControlInput
        {
            get { return _buttonUpgradesControlInput; }
        }
        /// <summary>
        /// Gets the ship control input.
        /// </summary>
        /// <value>The button ship control input.</value>
        public ControlInput ButtonShipControlInput
        {
            get { return _buttonShipControlInput; }
        }
        /// <summary>
        /// Gets the heroes control input.
        /// </summary>
        /// <value>The button heroes control input.</value>
        public ControlInput ButtonHeroesControlInput
        {
            get { return _buttonHeroesControlInput; }
        }
        /// <summary>
        /// Gets the shop control input.
        /// </summary>
        /// <value>The button shop control input.</value>
        public ControlInput ButtonShopControlInput
        {
            get { return _buttonShopControlInput; }
        }

        /// <summary>
        /// Base images of the five buttons, taken in Awake from the ControlInput objects. Each is
        /// tinted together with the serialized icon for the same slot.
        /// </summary>
        Button _buttonPrestige;
        Image _imagePrestige;
        Image _imageUpgrades;
        Image _imageShip;
        Image _imageHeroes;
        Image _imageShop;
        [SerializeField] private Image _imagePrestigeIcon;
        [SerializeField] private Image _imageUpgradesIcon;
        [SerializeField] private Image _imageShipIcon;
        [SerializeField] private Image _imageHeroesIcon;
        [SerializeField] private Image _imageShopIcon;

        /// <summary>
        /// Both colors come from the prestige button's ColorBlock, so all five buttons share the
        /// prestige button's normal and pressed tints.
        /// </summary>
        private Color _buttonNormalColor;
        private Color _buttonPressedColor;

        /// <summary>
        /// Notification graphics
        /// </summary>
        [SerializeField, Header("Notifications")] private Graphic[] _notificationButtonsGraphic;

        /// <summary>
        /// Locks  graphics
        /// </summary>
        [SerializeField, Header("Locks")] private Graphic[] _lockButtonsGraphic;

        /// <summary>
        /// Resting Y of the bar, captured in Init. The hidden position is 300 units below it: with
        /// a value of 120, the hidden Y is -180.
        /// </summary>
        float _finalY;

        /// <summary>
        /// Only exposed through LockTexts; nothing in this class writes to these texts.
        /// </summary>
        [SerializeField, Header("Lock Texts")] private Text[] _lockTexts;

        /// <summary>
        /// Gets the lock texts.
        /// </summary>
        /// <value>The lock texts.</value>
        public Text[] LockTexts
        {
            get { return _lockTexts; }
        }

        [SerializeField, Header("Booster effect")] private GameObject _boosterEffect;
        /// <summary>
        /// Gets the booster effect.
        /// </summary>
        /// <value>The booster effect.</value>
        public GameObject BoosterEffect
        {
            get { return _boosterEffect; }
        }

        public void Awake()
        {
            _buttonPrestige = this._buttonPrestigeControlInput.GetComponent<Button>();
            _imagePrestige = this._buttonPrestigeControlInput.GetComponent<Image>();
            _imageUpgrades = this._buttonUpgradesControlInput.GetComponent<Image>();
            _imageShip = this._buttonShipControlInput.GetComponent<Image>();
            _imageHeroes = this._buttonHeroesControlInput.GetComponent<Image>();
            _imageShop = this._buttonShopControlInput.GetComponent<Image>();

            // SetupButtonsColors reads these fields, so Awake has to run before Init or the
            // buttons get default (zero) colors.
            _buttonNormalColor = _buttonPrestige.colors.normalColor;
            _buttonPressedColor = _buttonPrestige.colors.pressedColor;
        }

        public void Init()
        {
            // Reads the position at the moment of the call, so calling Init while the bar is slid
            // away would make that offset the new resting point.
            _finalY = _buttonsGraphic.rectTransform.anchoredPosition.y;

            SetupButtonsLocks();
            SetupButtonsNotifications();
            SetupButtonsColors();
        }

        public void ShowButtons(bool show, bool animate, float delay)
        {
            float x = _buttonsGraphic.rectTransform.anchoredPosition.x;
            float tweenDuration = 0.3f;
            // With _finalY at 120, showing slides from -180 up to 120 and hiding slides from 120
            // down to -180.
            float initialY = show ? _finalY - 300 : _finalY;
            float finalY = show ? _finalY : _finalY - 300;
            Vector2 finalPosition = new Vector2(x, finalY);

            // Any running curve on the bar is stopped first, so a new slide or an instant
            // placement is not overridden by an earlier tween still in progress.
            TweenManager.Instance.TryStopPositionCurve(_buttonsGraphic);

            if (animate)
            {
                // The tween always starts from the fixed start point, not from the current
                // position. This check keeps a bar that already sits at its target from jumping
                // back and replaying the slide.
                if (_buttonsGraphic.GetComponent<RectTransform>().anchoredPosition != finalPosition)
                {
                    TweenManager.Instance.NewPositionCurve(_buttonsGraphic, new Vector2(x, initialY), finalPosition, tweenDuration, TweenManager.Easing.EaseInOutQuart, delay);
                }
            }
            else
            {
                // Without animation the delay argument is ignored and the bar is placed at once.
                _buttonsGraphic.rectTransform.anchoredPosition = finalPosition;
            }
        }

        public void SetupButtonsLocks()
        {
            // Slot i of AllowBuilderMenu maps to element i of the inspector lock array. Slots with
            // no graphic, or past the array's end, are skipped. A lock is shown exactly when the
            // menu is not allowed.
            for (int i = 0; i < UserManager.Instance.AllowBuilderMenu.Length; i++)
            {
                if (i < _lockButtonsGraphic.Length && _lockButtonsGraphic[i] != null)
                {
                    _lockButtonsGraphic[i].gameObject.SetActive(!UserManager.Instance.AllowBuilderMenu[i]);
                }

                
            }
        }

        public void SetupButtonsNotifications()
        {
            for (int i = 0; i < UserManager.Instance.NotificationBuilderMenu.Length; i++)
            {
                if (i < _notificationButtonsGraphic.Length && _notificationButtonsGraphic[i] != null)
                {
                    // A badge appears only for slots that both have a notification and are
                    // allowed. AllowBuilderMenu is read at the same index, so it must be at least
                    // as long as NotificationBuilderMenu.
                    _notificationButtonsGraphic[i].gameObject.SetActive(UserManager.Instance.NotificationBuilderMenu[i] && UserManager.Instance.AllowBuilderMenu[i]);
                }
            }
        }

        /// <summary>
        /// Each selection setter tints both the button's base image and its separate icon image
        /// with the pressed or normal color.
        /// </summary>
        public void SetButtonPrestigeSelected(bool pressed)
        {
            SetupButtonColor(pressed, _imagePrestige, _imagePrestigeIcon);
        }
        public void SetButtonUpgradesSelected(bool pressed)
        {
            SetupButtonColor(pressed, _imageUpgrades, _imageUpgradesIcon);
        }
        public void SetButtonShipSelected(bool pressed)
        {
            SetupButtonColor(pressed, _imageShip, _imageShipIcon);
        }
        public void SetButtonHeroesSelected(bool pressed)
        {
            SetupButtonColor(pressed, _imageHeroes, _imageHeroesIcon);
        }
        public void SetButtonShopSelected(bool pressed)
        {
            SetupButtonColor(pressed, _imageShop, _imageShopIcon);
        }

        /// <summary>
        /// Resets all five buttons to the normal color. Init calls this so that no button starts
        /// out looking selected.
        /// </summary>
        public void SetupButtonsColors()
        {
            SetButtonPrestigeSelected(false);
            SetButtonUpgradesSelected(false);
            SetButtonShipSelected(false);
            SetButtonHeroesSelected(false);
            SetButtonShopSelected(false);
        }

        void SetupButtonColor(bool pressed, Image baseImage, Image iconImage)
        {
            // The icon gets the same tint as the base image, so the pair always changes together.
            baseImage.color = pressed ? _buttonPressedColor : _buttonNormalColor;
            iconImage.color = pressed ? _buttonPressedColor : _buttonNormalColor;
        }

    }
}
