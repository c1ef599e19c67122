/*
 * Holds the prestige panel's serialized references and runs its prestige effect sequence on
 * timers. Init returns the panel to its static state and fills the bonus texts and prestige-button
 * lock from PrestigeManager's recommendation. StartAnimation shows the animation layer, blocks
 * input, and schedules each effect with Invoke using its own serialized delay. It also schedules
 * two GameBuilderManager notifications: the Horgr change and the end of the animation.
 * EndAnimation, which the controller calls from its end handler, shows the result popup and hides
 * the effects again.
 */
using TaldeNor;
using TaldeNor.UI;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BuilderPanelPrestigeScreenView : ScreenView
    {
        [Header("Panel General")] [SerializeField]
        private CocPanel _prestigePanel;

        [SerializeField] private GameObject _panelGeneral;
        [SerializeField] private ControlInput _closeBtt;
        [SerializeField] private ControlInput _backgroundControlInput;
        [SerializeField] private ControlInput _skillTreeBtt;
        [SerializeField] private GameObject _skillTreeNotification;
        [SerializeField] private GameObject _prestigeNotification;
        [SerializeField] private ControlInput _doPrestigeBtt;
        [SerializeField] private ControlInput _prestigeLockedTooltipBtt;
        [SerializeField] private GameObject _doPrestigeLock;
        [SerializeField] private GameObject _doPrestigeLockText;
        [SerializeField] private Text _prestigePointsTotalBonus;
        [SerializeField] private Text _prestigePointsDelta;
        [SerializeField] private Text _prestigePointsDeltaBonus;

        [Header("Animation")] [SerializeField] private GameObject _panelAnim;

        /// <summary>
        /// Seconds after StartAnimation before the mask clip plays. Each effect delay is measured
        /// from StartAnimation, not from the previous effect.
        /// </summary>
        [Header("Mascara oscura")] [SerializeField]
        private float _maskDelay = 3f;

        [SerializeField] private Animation _mask;
        [SerializeField] private GameObject _blockInput;

        [Header("Frames de rayitos del horg")] [SerializeField]
        private float _raysDelay = 2f;

        /// <summary>
        /// With the defaults, the ray starts at a tenth of its height and tweens on Y only up to
        /// full scale.
        /// </summary>
        [Header("Gran rayo de arriba")] [SerializeField]
        private Vector3 _bigRayIniScale = new Vector3(1f, 0.1f, 1f);

        [SerializeField] private Vector3 _bigRayEndScale = new Vector3(1f, 1f, 1f);
        [SerializeField] private float _bigRayDuration = .5f;
        /// <summary>
        /// With the defaults, the ray grows from 3 s to 3.5 s while its alpha fades over the same
        /// span, and DisapearBigRay hides it at 3.5 s.
        /// </summary>
        [SerializeField] private float _bigRayDelay = 3f;
        [SerializeField] private Graphic _bigRay;
        [SerializeField] private float _bigRayAlphaDuration = .5f;
        [SerializeField] private float _bigRayAlphaDelay = 3f;

        [Header("Explosion")] [SerializeField] private float _explosionDelay = 3f;
        [SerializeField] private Animation _explosion;

        [Header("Honda expansiva")] [SerializeField]
        private float _expansiveDelay = 3f;

        [SerializeField] private Animation _expansive;

        [SerializeField] private ParticleSystem _particles;

        /// <summary>
        /// With the defaults (6 s here, 4 s for `_popupResultDelay`), the end notification fires at
        /// 4 s, two seconds before the Horgr change notification.
        /// </summary>
        [Header("Animación cambio de Horgr")]
        [SerializeField] private float _changeHorgrDelay = 6f;

        [Header("Focus On Objects")]
        [SerializeField] private Graphic _focusOnRewards;

        [Header("Pop up")] [SerializeField] private float _popupResultDelay = 4f;

        public CocPanel PrestigePanel
        {
            get { return _prestigePanel; }
        }

        public GameObject PanelGeneral
        {
            get { return _panelGeneral; }
        }

        public ControlInput CloseBtt
        {
            get { return _closeBtt; }
        }

        public ControlInput BackgroundControlInput
        {
            get { return _backgroundControlInput; }
        }

        public ControlInput OpenSkillTreeBtt
        {
            get { return _skillTreeBtt; }
        }

        public ControlInput DoPrestigeBtt
        {
            get { return _doPrestigeBtt; }
        }

        public ControlInput PrestigeLockedTooltipBtt
        {
            get { return _prestigeLockedTooltipBtt; }
        }

        public GameObject DoPrestigeLockText
        {
            get { return _doPrestigeLockText; }
        }

        public float RaysDelay
        {
            get { return _raysDelay; }
        }

        public float BigRayDelay
        {
            get { return _bigRayDelay; }
        }

        public Graphic FocusOnRewards
        {
            get { return _focusOnRewards; }
        }

        /// <summary>
        /// Called on every screen activation. It asks IsPrestigeRecommended separately for the
        /// texts and for the button lock.
        /// </summary>
        public void Init()
        {
            _panelGeneral.SetActive(true);
            _panelAnim.SetActive(false);
            DisableAnimation();

            SetPrestigeOrbsBonus(PrestigeManager.Instance.IsPrestigeRecommended());
            UnlockPrestigeButton(PrestigeManager.Instance.IsPrestigeRecommended());
        }

        public void StartAnimation()
        {
            _panelAnim.SetActive(true);
            _blockInput.SetActive(true);

            _mask.gameObject.SetActive(false);
            // Invoke calls the method by name; nameof keeps that name in step with the method if
            // it is renamed.
            Invoke(nameof(PlayMask), _maskDelay);

            //Big ray of light
            _bigRay.gameObject.SetActive(true);
            // Alpha is set back to 1 because the previous run's fade left the ray fully
            // transparent.
            _bigRay.color = new Color(_bigRay.color.r, _bigRay.color.g, _bigRay.color.b, 1f);
            // Any running scale tween is stopped first so a leftover one can't fight the new one
            // over the ray's scale.
            TweenManager.Instance.TryStopScaleCurve(_bigRay);
            _bigRay.transform.localScale = _bigRayIniScale;
            TweenManager.Instance.NewScaleCurve(_bigRay,
                _bigRayIniScale, _bigRayEndScale,
                _bigRayDuration, TweenManager.Easing.EaseOutCubic,
                _bigRayDelay);
            TweenManager.Instance.NewColorCurveAlpha(_bigRay,
                1f, 0f,
                _bigRayAlphaDuration, TweenManager.Easing.EaseOutCubic,
                _bigRayAlphaDelay);
            // Hides the ray exactly when its scale tween ends: 3 + 0.5 = 3.5 s with the defaults.
            Invoke(nameof(DisapearBigRay), _bigRayDelay + _bigRayDuration);

            _explosion.gameObject.SetActive(false);
            Invoke(nameof(PlayExplosion), _explosionDelay);

            _expansive.gameObject.SetActive(false);
            Invoke(nameof(PlayExpansive), _expansiveDelay);

            _particles.Play();

            Invoke(nameof(NotifyChangeHorgrAnimationBegin), _changeHorgrDelay);
            // This is the only call that ends the sequence. The controller's end handler responds
            // by clearing its flag and calling EndAnimation.
            Invoke(nameof(NotifyEndAnimation), _popupResultDelay);
        }

        public void EndAnimation()
        {
            // The result popup opens before the input blocker is removed, so nothing else can be
            // clicked in between.
            PopupsScreenController.GetAndShowPopup(
                PopupsScreenController.PrestigeResultPopup);
            _blockInput.SetActive(false);
            _panelAnim.SetActive(false);
            DisableAnimation();
        }

        public void EnableSkillTreeNotification(bool enable)
        {
            _skillTreeNotification.SetActive(enable);
        }

        public void EnablePrestigeNotification(bool enable)
        {
            _prestigeNotification.SetActive(enable);
        }

        /// <summary>
        /// Shared by Init and EndAnimation. The big ray isn't touched here because DisapearBigRay
        /// hides it on its own timer.
        /// </summary>
        private void DisableAnimation()
        {
            _particles.Stop();
            _expansive.gameObject.SetActive(false);
            _explosion.gameObject.SetActive(false);
            _mask.gameObject.SetActive(false);
        }

        private void DisapearBigRay()
        {
            _bigRay.gameObject.SetActive(false);
        }

        private void PlayExpansive()
        {
            _expansive.gameObject.SetActive(true);
            // Rewind restarts the clip from its first frame, so a second prestige plays the full
            // effect again.
            _expansive.Rewind();
            _expansive.Play();
        }

        private void PlayExplosion()
        {
            _explosion.gameObject.SetActive(true);
            _explosion.Rewind();
            _explosion.Play();
        }

        private void PlayMask()
        {
            _mask.gameObject.SetActive(true);
            _mask.Rewind();
            _mask.Play();
        }

        private void NotifyChangeHorgrAnimationBegin()
        {
            GameBuilderManager.Instance.NotifyChangeHorgrAnimationBegin();
        }

        private void NotifyEndAnimation()
        {
            GameBuilderManager.Instance.NotifyPrestigeEndAnim();
        }

        private void SetPrestigeOrbsBonus(bool prestigeRecommended)
        {
            // The current multiplier is shown as a percentage; for example, 1.5 becomes 150 before
            // two-decimal formatting and the "%" sign.
            _prestigePointsTotalBonus.text =
                (EconomyManager.Instance.CalculatePrestigeMultiplier() * 100f).ToPrettyString(2) +
                "%";

            if (prestigeRecommended)
            {
                CocDouble prestigePoints = PrestigeManager.Instance.GetBasePrestigePoints();
                CocDouble multitude =
                    EconomyManager.Instance.CalculatePrestigeMultiplier(prestigePoints +
                                                                        UserManager.Instance
                                                                            .LifetimePrestigePoints);
                multitude *= 100f;
                _prestigePointsDeltaBonus.text = multitude.ToPrettyString(2) + "%";
                _prestigePointsDelta.text = prestigePoints.ToPrettyString(2);
            }
            else
            {
                // Without a recommendation there is no preview, so both delta fields show a dash.
                _prestigePointsDeltaBonus.text = "-";
                _prestigePointsDelta.text = "-";
            }
        }

        private void UnlockPrestigeButton(bool prestigeRecommended)
        {
            // The button's enabled state is always the opposite of the lock icon and the tooltip
            // button, so exactly one of the two is usable.
            _doPrestigeBtt.Enabled = prestigeRecommended;
            _doPrestigeLock.SetActive(!prestigeRecommended);
            _prestigeLockedTooltipBtt.gameObject.SetActive(!prestigeRecommended);
        }
    }
}
