/*
 * Drives a single booster-offer badge. ConfigOffering stores the booster id, value and dealer,
 * then fills the icon, background color and tooltip. Show turns the parent on and subscribes to
 * language changes, so the tooltip is rebuilt in the current language. Hide plays every PANEL_OUT
 * animation and turns the parent off only when the last one reports completion. Init must run
 * first: it sets BoosterId to -1, which IsActive reads as "no offering", and it loads the
 * animations that Hide reads.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using I2.Loc;
using TaldeNor.DesignPatterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    [Serializable]
    public class OfferingTimerControl
    {
        [SerializeField] private GameObject _parent;
        [SerializeField] private Image _background;
        [SerializeField] private Text _timerText;
        [SerializeField] private Image _icon;
        [SerializeField] private Tooltip _tooltip;

        // Animation
        [SerializeField] private float _animationScale = 1.2f;
        [SerializeField] private float _animationDuration = 1.0f;
        [SerializeField] private TaldeNor.UI.TweenManager.Easing _animationCurve;
        private UnityEngine.UI.Graphic _parentGraphic;
        private Dictionary<CocAnimation.AnimationTypes, List<CocAnimation>> _animations;
        private int _outAnimationsCounter;

        private float _offeringValue;
        private ClashOfClickers.Documents.User.OfferingDealer? _dealer;
        private const int TapOffering = 3;
        private const int ComboOffering = 4;

        public int BoosterId { get; private set; }

        /// <summary>
        /// -1 means no offering. Init, RemoveOffering and Deactivate all set it.
        /// </summary>
        public bool IsActive { get { return BoosterId != -1; } }

        /// <summary>
        /// This reads the parent's own active flag, so it becomes false only after the out
        /// animations started by Hide have finished, not when Hide is called.
        /// </summary>
        public bool IsShowing { get { return _parent.activeSelf; } }

        public void Init()
        {
            BoosterId = -1;
            _animations = CocAnimation.GetAnimationsOf(_parent);
            _parentGraphic = _parent.GetComponent<UnityEngine.UI.Graphic>();
        }

        public void ConfigOffering(int boosterId, float offeringValue, ClashOfClickers.Documents.User.OfferingDealer? dealer)
        {
            BoosterId = boosterId;
            _offeringValue = offeringValue;
            _dealer = dealer;
            _icon.sprite = RewardsAssetsManager.Instance.GetBoosterIcon(boosterId);
            _background.color = RewardsAssetsManager.Instance.GetBoosterBackgroundColor(boosterId);
            _tooltip.SetTooltipText(GetBoosterTooltipText(boosterId, offeringValue));
        }

        public void RemoveOffering()
        {
            BoosterId = -1;
            Hide();
        }

        /// <summary>
        /// Unlike RemoveOffering, this turns the parent off at once and plays no out animation.
        /// </summary>
        public void Deactivate()
        {
            BoosterId = -1;
            _parent.SetActive(false);
        }

        public void Show()
        {
            _parent.SetActive(true);
            // Removing the handler before adding it keeps a single subscription when Show is
            // called repeatedly, so OnLocalize runs once per language change.
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
            LocalizationManager.OnLocalizeEvent += OnLocalize;
        }

        public void Hide()
        {
            // The counter is set before any animation starts, so each completion callback counts
            // down and only the last one turns the parent off. For example, three PANEL_OUT
            // animations count 3, 2, 1, 0, and only the third callback hides the badge.
            _outAnimationsCounter = _animations[CocAnimation.AnimationTypes.PANEL_OUT].Count;
            foreach (CocAnimation a in _animations[CocAnimation.AnimationTypes.PANEL_OUT])
            {
                a.Play(DeactivateAtLastAnimation, true);
            }
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void Update(TimeSpan timeLeft)
        {
            // The class keeps no clock of its own; the caller supplies the remaining time on every
            // call.
            _timerText.text = TimeUtil.FormatTimeSpan(timeLeft, 2);
        }

        private void DeactivateAtLastAnimation()
        {
            // With an empty PANEL_OUT list no callback runs, so the parent stays active.
            if (--_outAnimationsCounter == 0)
            {
                _parent.SetActive(false);
            }
        }

        private string GetBoosterTooltipText(int boosterId, float offeringValue)
        {
            // The text is always built with the booster offer formatter, whatever booster type the
            // id has. It receives the dealer stored by ConfigOffering, so call ConfigOffering
            // before anything else.
            string values = OfferingManager.Instance.OfferingInfoFuncs[GlobalConstants.OfferBooster].Invoke(boosterId, offeringValue, _dealer);
            // The localized description for the booster id is used as a format string, and the
            // formatter's output fills its placeholder.
            return string.Format(TextsInGameData.Instance.GetTooltipDescription(boosterId), values);
        }

        /// <summary>
        /// Rebuilds the tooltip from the stored BoosterId and _offeringValue when the language
        /// changes while the badge is shown.
        /// </summary>
        private void OnLocalize()
        {
            _tooltip.SetTooltipText(GetBoosterTooltipText(BoosterId, _offeringValue));
        }
    }
}
