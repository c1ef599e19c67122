/*
 * Opening fills the four texts from EconomyManager and the global parameters. Each pay button asks
 * FastForwardManager whether that payment is possible, builds the result config, runs the fast
 * forward, then closes this popup and opens the result popup with that config. The texts are
 * refreshed only when the popup opens, so they keep the values of that moment until it opens
 * again.
 */
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Asks the player to confirm a fast forward: shows the stage it jumps to, the gold it gives
    /// and its two prices (orbs or gems). Paying runs the fast forward and opens the result popup.
    /// </summary>
    public class PopupConfirmFastForward : CocPopup
    {
        #region Serialized Fields
        [Header("CONFIRM FAST FORWARD POPUP")]
        [SerializeField]
        private Text _targetStageText;

        [SerializeField]
        private Text _rewardText;

        [SerializeField]
        private Text _c1PriceText;

        [SerializeField]
        private Text _c3PriceText;

        [SerializeField]
        private ControlInput _closeControlInput;

        [SerializeField]
        private ControlInput _payC1ControlInput;

        [SerializeField]
        private ControlInput _payC3ControlInput;
        #endregion

        #region CocPopup Methods
        public override void Show(bool show = true, bool animate = true, object customData = null)
        {
            if (show)
            {
                _targetStageText.text = Singleton<EconomyManager>.Instance.GetFastForwardTargetStage().ToString();
                _rewardText.text = Singleton<EconomyManager>.Instance.GetFastForwardReward().ToPrettyString();
                _c1PriceText.text = Singleton<EconomyManager>.Instance.GetFastForwardC1Cost(true).ToPrettyString();
                // The gem price is a fixed global parameter, not worked out from the stage, and is
                // printed with plain ToString, unlike the other amounts.
                _c3PriceText.text = EconomyManager.GlobalParameters.SkipStageGemPrice.ToString();

                Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);
            }

            // Reached both when opening and when closing; the texts above are set only on the way
            // in.
            base.Show(show, animate, customData);
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Handlers are removed whatever isEnable is, so repeated activations never stack them
            // and a deactivation leaves none.
            _closeControlInput.OnInputClickEvent -= OnCloseClick;
            _payC1ControlInput.OnInputClickEvent -= OnPayC1Click;
            _payC3ControlInput.OnInputClickEvent -= OnPayC3Click;

            if (isEnable)
            {
                _closeControlInput.OnInputClickEvent += OnCloseClick;
                _payC1ControlInput.OnInputClickEvent += OnPayC1Click;
                _payC3ControlInput.OnInputClickEvent += OnPayC3Click;
            }
        }
        #endregion

        #region Auxiliary Methods
        private void OnCloseClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);

            Show(false);
        }

        private void OnPayC1Click(IControlInput controlInput, PointerEventData eventData)
        {
            // When the orbs can't be spent, the click does nothing: no sound and no popup.
            if (FastForwardManager.Instance.CanDoFastForwardSpendingC1())
            {
                // The config is built before DoFastForwardSpendingC1 runs, so it holds the values
                // from before the fast forward.
                PopupResultFastForward.PopupResultFastForwardConfig result = GetResultConfig();
                FastForwardManager.Instance.DoFastForwardSpendingC1();
                ShowResult(result);
            }
        }

        /// <summary>
        /// Without the gems, the buy-gems popup opens with the gem price.
        /// </summary>
        private void OnPayC3Click(IControlInput controlInput, PointerEventData eventData)
        {
            // Three outcomes. If the fast forward can be done with gems, it runs. If it can't be
            // done and the gems can't be paid, the buy-gems popup opens. If it can't be done but
            // the gems could be paid, nothing happens.
            if (FastForwardManager.Instance.CanDoFastForwardSpendingC3())
            {
                PopupResultFastForward.PopupResultFastForwardConfig result = GetResultConfig();
                FastForwardManager.Instance.DoFastForwardSpendingC3();
                ShowResult(result);
            }
            else if (!FastForwardManager.Instance.CanPayFastForwardC3Cost())
            {
                // The gem price is cast to CocDouble before it is passed as the buy-gems popup's
                // custom data.
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.BuyGemsPopup, true, true, (CocDouble)EconomyManager.GlobalParameters.SkipStageGemPrice);
            }
        }

        /// <summary>
        /// Read before paying: the fast forward moves the stage and recalculates its parameters.
        /// </summary>
        private PopupResultFastForward.PopupResultFastForwardConfig GetResultConfig()
        {
            // The arguments are, in order, the reward, the stage before the jump and the stage it
            // lands on.
            return new PopupResultFastForward.PopupResultFastForwardConfig(
                Singleton<EconomyManager>.Instance.GetFastForwardReward(),
                Singleton<UserManager>.Instance.Stage,
                Singleton<EconomyManager>.Instance.GetFastForwardTargetStage());
        }

        private void ShowResult(PopupResultFastForward.PopupResultFastForwardConfig result)
        {
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIBuy);

            // Closes without animation, just before the result popup is asked to open.
            Show(false, false);

            PopupsScreenController.GetAndShowPopup(PopupsScreenController.ResultFastForwardPopup, true, true, result);
        }
        #endregion
    }
}
