/*
 * Displays one node of the meta-skill tree. Configure stores the skill index, the click callback,
 * the icon and three active/inactive colour pairs, then calls UpdateInfo. UpdateInfo asks
 * MetaSkillManager whether the skill is available and applies that single flag to the icon,
 * background, level badge, branch connectors and call-to-action marker. The node listens to no
 * manager events, so its owner must call UpdateInfo again after anything changes. Clicks play a UI
 * sound and pass the skill index back, and SelectNode toggles the glow that Awake hides.
 */
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class MetaSkillTreeNode : MonoBehaviour
    {
        #region Inspector Variables

        [SerializeField]
        private ControlInput _controlInput = null;
        [SerializeField]
        private Image _backgroundImage = null;
        [SerializeField]
        private Image _iconImage = null;
        [SerializeField]
        private Image _levelBackgroundImage = null;
        [SerializeField]
        private Text _levelText = null;
        [SerializeField]
        private Image _callToActionImage = null;
        [SerializeField]
        private Image _selectionGlow = null;
        /// <summary>
        /// Connector images tinted with the branch colours; the array may be null for nodes without
        /// connectors.
        /// </summary>
        [SerializeField]
        private Image[] _branchImages = null;
        #endregion

        #region Private Variables
        private int _skillIndex;

        private Action<int> OnClickAction;

        private Color _inactiveIconColor;
        private Color _activeIconColor;
        private Color _inactiveBgColor;
        private Color _activeBgColor;
        private Color _inactiveBranchColor;
        private Color _activeBranchColor;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            // Nodes start unselected until SelectNode(true) is called.
            _selectionGlow.gameObject.SetActive(false);
        }
        #endregion

        #region Public Methods
        public void Configure(int skillIndex, Sprite icon, Color activeIconColor, Color inactiveIconColor, Color activeBgColor, Color inactiveBgColor, Color activeBranchColor, Color inactiveBranchColor ,Action<int> onClickAction)
        {
            _skillIndex = skillIndex;

            // Remove-then-add keeps a single click handler when a node is configured more than
            // once.
            _controlInput.OnInputClickEvent -= OnClick;
            _controlInput.OnInputClickEvent += OnClick;

            OnClickAction = onClickAction;

            _iconImage.sprite = icon;

            _activeIconColor = activeIconColor;
            _inactiveIconColor = inactiveIconColor;
            
            _activeBgColor = activeBgColor;
            _inactiveBgColor = inactiveBgColor;
            
            _activeBranchColor = activeBranchColor;
            _inactiveBranchColor = inactiveBranchColor;

            UpdateInfo();
        }

        public void UpdateInfo()
        {
            bool available = Singleton<MetaSkillManager>.Instance.IsMetaSkillAvailable(_skillIndex);
            ActivateIcon(available);
            ActivateBackground(available);
            ActivateLevelText(available);
            ActivateBranches(available);
            ActivateCallToAction(available);
        }

        public void SelectNode(bool select)
        {
            _selectionGlow.gameObject.SetActive(select);
        }
        #endregion

        #region Private methods
        private void OnClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            OnClickAction(_skillIndex);
        }

        private void ActivateIcon(bool activate)
        {
            _iconImage.color = (activate ? _activeIconColor : _inactiveIconColor);
        }

        private void ActivateBackground(bool activate)
        {
            _backgroundImage.color = (activate ? _activeBgColor : _inactiveBgColor);
        }

        private void ActivateLevelText(bool activate)
        {
            // The level badge is hidden for unavailable skills, and its text is refreshed only
            // while the badge is shown.
            _levelBackgroundImage.gameObject.SetActive(activate);

            if (activate)
            {
                // Shows the user's level over the length of the skill's price list. For example,
                // level 2 with 5 prices reads "2/5".
                _levelText.text = Singleton<UserManager>.Instance.GetMetaSkillUserLevel(_skillIndex) + "/" + Singleton<EconomyManager>.Instance.GetMetaSkills(_skillIndex).Prices.Length;
            }
        }

        private void ActivateBranches(bool activate)
        {
            // Nodes without connectors skip tinting entirely.
            if (_branchImages != null)
            {
                foreach (Image branchImage in _branchImages)
                {
                    branchImage.color = activate ? _activeBranchColor : _inactiveBranchColor;
                }
            }
        }

        private void ActivateCallToAction(bool activate)
        {
            bool canBuy = Singleton<MetaSkillManager>.Instance.CanBuyMetaSkill(_skillIndex);
            // The marker appears only when the skill is both available and buyable according to
            // MetaSkillManager.
            _callToActionImage.gameObject.SetActive(activate && canBuy);
        }
        #endregion
    }
}
