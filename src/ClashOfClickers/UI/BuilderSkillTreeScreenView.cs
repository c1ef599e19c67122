/*
 * Draws and refreshes the skill tree: the nodes, the three pages with their selector buttons and
 * markers, the selected skill's info panel and the buy button. Init configures each node with its
 * index, icon, colours and OnTreeNodeClick as callback, then opens the Experience page and
 * highlights the manager's first skill after power-ups. Every node click moves the selection and
 * runs UpdateInfo, which reads MetaSkillManager and UserManager to redraw nodes, info and price.
 * Skill-indexed arrays (nodes, icons) and page-indexed arrays (page objects, button images,
 * markers) must stay parallel.
 */
using TaldeNor;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using ClashOfClickers.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
	/// <summary>
	/// Class <code>BuilderSkillTreeScreenView</code> extends <see cref="ScreenView"/>
	/// and defines configurations for the BuilderSkillTreeScreen.
	/// </summary>
	public class BuilderSkillTreeScreenView : ScreenView
	{
        #region Types
        /// <summary>
        /// Values 0 to 2 are cast to int to index the page arrays, so NumMetaSkillsPages must equal
        /// the number of values.
        /// </summary>
        public enum MetaSkillsPages
        {
            PAGE_EXPERIENCE,
            PAGE_RESOURCES,
            PAGE_COMBAT
        }
        public const int NumMetaSkillsPages = 3;
        #endregion Types

        #region Non-Inspector Variables
        #endregion Non-Inspector Variables

        #region Properties
        public CocPanel SkillTreePanel
        {
            get { return _skillTreePanel; }
        }

        public ControlInput CloseButtonControlInput
        {
            get { return _closeButtonControlInput; }
        }

        public ControlInput[] PageSelectControlInputs
        {
            get { return _pageSelectControlInputs; }
        }

        public ControlInput BuySkillControlInput
        {
            get { return _buySkillControlInput; }
        }

        /// <summary>
        /// Index of the selected node; the controller buys the skill at this index.
        /// </summary>
        public int HighlightedSkill
        {
            get { return _highlightedSkill; }
        }

        public Graphic FocusOnSkill
        {
            get { return _focusOnSkill; }
        }

        public Graphic FocusOnBottomArea
        {
            get { return _focusOnBottomArea; }
        }

        public Vector3 ParticlesScale
        {
            get { return _particlesScale; }
        }
        #endregion Properties
        #region Inspector Variables
        [SerializeField]
        private CocPanel _skillTreePanel;
        [SerializeField]
        private ControlInput _closeButtonControlInput;
        [SerializeField]
        private ControlInput[] _pageSelectControlInputs;

        /// <summary>
        /// Both arrays are indexed by page and need at least NumMetaSkillsPages entries.
        /// </summary>
        [SerializeField]
        private GameObject[] _pageGameObjects;
        [SerializeField]
        private Image[] _pageButtonsImage;
        [SerializeField]
        private Color _pageInactiveColor;

        /// <summary>
        /// One marker per page, indexed by the position of a node's parent in _pageGameObjects, so
        /// it stays parallel to that array.
        /// </summary>
        [SerializeField]
        private GameObject[] _notifications;

        [Header("Skill Nodes")]
        [SerializeField]
        private MetaSkillTreeNode[] _metaSkillNodes;
        [SerializeField]
        private Sprite[] _metaSkillIcons;
        [SerializeField]
        private Color _metaSkillIconActiveColor;
        [SerializeField]
        private Color _metaSkillIconInactiveColor;
        [SerializeField]
        private Color _metaSkillBgActiveColor;
        [SerializeField]
        private Color _metaSkillBgInactiveColor;
        [SerializeField]
        private Color _metaSkillBranchActiveColor;
        [SerializeField]
        private Color _metaSkillBranchInactiveColor;

        [Header("Info")]
        [SerializeField]
        private Image _selectedSkillIcon;
        [SerializeField]
        private Text _selectedSkillText;
        [SerializeField]
        private Text _selectedSkillCurrentLevel;
        [SerializeField]
        private Text _selectedSkillNextLevel;
        [SerializeField]
        private Text _selectedSkillCurrentStats;
        [SerializeField]
        private Text _selectedSkillNextStats;
        [SerializeField]
        private GameObject _nextLevelInfo;
        [SerializeField]
        private GameObject _lockedInfo;
        [SerializeField]
        private Text _lockedText;
        
        [Header("Buy Skill Button")]
        [SerializeField]
        private ControlInput _buySkillControlInput;
        [SerializeField]
        private Button _buySkillButton;
        [SerializeField]
        private Text _buySkillPriceText;
        [SerializeField]
        private Image _buySkillIcon;
        [SerializeField]
        private Color _pricePurchasableColor;
        [SerializeField]
        private Color _priceNotPurchasableColor;

        [Header("Focus On Objects")]
        [SerializeField]
        private Graphic _focusOnSkill;
        [SerializeField]
        private Graphic _focusOnBottomArea;

        /// <summary>
        /// Starts as PAGE_EXPERIENCE, the enum default, so the first page change hides page 0
        /// before showing its target.
        /// </summary>
        private MetaSkillsPages _currentSkillPage;
        /// <summary>
        /// Starts at 0 and OnTreeNodeClick deselects the node at the old value first, so node 0
        /// must exist before the first click.
        /// </summary>
        private int _highlightedSkill;

        [Header("Particles")]
        [SerializeField]
        private Vector3 _particlesScale = Vector3.one;

        #endregion Inspector Variables

        #region Public Methodss
        public void Init()
        {
            for(int i = 0; i < _metaSkillNodes.Length; ++i)
            {
                _metaSkillNodes[i].Configure(i, _metaSkillIcons[i], _metaSkillIconActiveColor, _metaSkillIconInactiveColor, _metaSkillBgActiveColor,
                                            _metaSkillBgInactiveColor, _metaSkillBranchActiveColor, _metaSkillBranchInactiveColor, OnTreeNodeClick);
            }

            // All pages are hidden and greyed here because ChangeToMetaSkillPage only touches the
            // current page and the target.
            for(int i = 0; i < NumMetaSkillsPages; ++i)
            {
                _pageGameObjects[i].SetActive(false);
                _pageButtonsImage[i].color = _pageInactiveColor;
            }

            _selectedSkillIcon.color = _metaSkillIconActiveColor;

            ChangeToMetaSkillPage(MetaSkillsPages.PAGE_EXPERIENCE);

            // OnTreeNodeClick deselects and then reselects this same index, so it ends selected
            // and the panels are filled.
            _highlightedSkill = Singleton<MetaSkillManager>.Instance.GetFirstMetaSkillAfterPowerUps();
            OnTreeNodeClick(_highlightedSkill);
        }

        public void UpdateInfo()
        {
            UpdateSkillTreeNodes();
            UpdateSkillInfo();
            UpdateBuySkillButton();
        }

        public void ChangeToMetaSkillPage(MetaSkillsPages skillPage)
        {
            // Example: from Resources (1) to Combat (2), page 1 is hidden and greyed and page 2 is
            // shown in white. Choosing the current page hides it and shows it again, so it stays
            // visible.
            _pageGameObjects[(int)_currentSkillPage].SetActive(false);
            _pageButtonsImage[(int)_currentSkillPage].color = _pageInactiveColor;
        
            _currentSkillPage   = skillPage;

            _pageGameObjects[(int)_currentSkillPage].SetActive(true);
            _pageButtonsImage[(int)_currentSkillPage].color = Color.white;
        }

        public void OnTreeNodeClick(int skillIndex)
        {
            // The old node must be deselected before the index is overwritten, or it would stay
            // selected.
            _metaSkillNodes[_highlightedSkill].SelectNode(false);
            _highlightedSkill = skillIndex;
            _metaSkillNodes[_highlightedSkill].SelectNode(true);

            UpdateInfo();

            // Reaches the controller through the ScreenManager lookup, so clicks and Init need the
            // controller screen to be registered.
            BuilderSkillTreeScreenController.ScreenController.NotifySkillClicked();
        }

        public RectTransform GetRectTransformOfHighlightedSkill()
        {
            return _metaSkillNodes[_highlightedSkill].GetComponent<RectTransform>();
        }

        #endregion Public Methodss

        #region Private Methods
        private void UpdateSkillTreeNodes()
        {
            // All markers are cleared first, then set again below by any node that qualifies.
            for(int i = 0; i < _notifications.Length; i++)
                _notifications[i].SetActive(false);

            for (int i = 0; i < _metaSkillNodes.Length; ++i)
            {
                _metaSkillNodes[i].UpdateInfo();
                // A page's marker lights if at least one node on it is both available and
                // affordable to buy.
                UpdateParent(_metaSkillNodes[i].transform, Singleton<MetaSkillManager>.Instance.IsMetaSkillAvailable(i) && Singleton<MetaSkillManager>.Instance.CanBuyMetaSkill(i));
            }
        }

        private void UpdateSkillInfo()
        {
            _selectedSkillIcon.overrideSprite = _metaSkillIcons[_highlightedSkill];
            _selectedSkillText.text         = Singleton<TextsInGameData>.Instance.GetShopSkillName(_highlightedSkill);

            SetCurrentLevel();

            // A skill that is unavailable or already maxed gets the locked text instead of the buy
            // button. A state of -1 also hides the next-level block, even when buying is possible.
            bool isUnlocked     = Singleton<MetaSkillManager>.Instance.IsMetaSkillAvailable(_highlightedSkill) && !Singleton<MetaSkillManager>.Instance.IsMetaSkillMaxed(_highlightedSkill);
            SetNextLevelInfo(isUnlocked && (Singleton<UserManager>.Instance.MetaSkillState[_highlightedSkill] != -1));
            SetBuyButton(isUnlocked);

            if (isUnlocked)
                SetNextLevel();
            else
                SetLockedInfo();
        }

        private void UpdateBuySkillButton()
        {
            CocDouble price = Singleton<MetaSkillManager>.Instance.GetMetaSkillPriceForNextLevel(_highlightedSkill);

            // ForceBuy takes precedence over price. A negative price counts as no further level:
            // it shows the max-points text and disables the button.
            if (BuilderSkillTreeScreenController.ScreenController.ForceBuy)
            {
                _buySkillPriceText.text = Singleton<TextsInGameData>.Instance.GetShopSkillTreeFreePoints();
                _buySkillButton.interactable = Singleton<MetaSkillManager>.Instance.CanBuyMetaSkill(_highlightedSkill);
            }
            else if (price >= new CocDouble(0, 0))
            {
                _buySkillPriceText.text = price.ToPrettyString(2);
                _buySkillButton.interactable = Singleton<MetaSkillManager>.Instance.CanBuyMetaSkill(_highlightedSkill);
            }
            else
            {
                _buySkillPriceText.text = Singleton<TextsInGameData>.Instance.GetShopSkillTreeMaxPoints();
                _buySkillButton.interactable = false;
            }

            // The icon and price colours follow the button's interactable state, whichever branch
            // set it.
            _buySkillIcon.color = _buySkillButton.interactable ? _buySkillButton.colors.normalColor : _buySkillButton.colors.disabledColor;
            _buySkillPriceText.color = _buySkillButton.interactable ? _pricePurchasableColor : _priceNotPurchasableColor;
        }

        public void EnableNotifications(bool enable)
        {
        }

        private void SetCurrentLevel()
        {
            // A state of -1 counts as level 0. Example: state -1 shows "1", state 2 shows "3". A
            // value of 0.15 shows "+15%", 0 shows "0%", and -0.05 shows "-5%".
            int currentSkillLevel = Singleton<UserManager>.Instance.MetaSkillState[_highlightedSkill] != -1 ? Singleton<UserManager>.Instance.MetaSkillState[_highlightedSkill] : 0;

            _selectedSkillCurrentLevel.text = (currentSkillLevel + 1).ToString();
            _selectedSkillCurrentStats.text     = (Singleton<MetaSkillManager>.Instance.GetSkillValueAtLevel(_highlightedSkill, currentSkillLevel) * 100.0f).ToString("+#;-#;0") + "%";
        }

        private void SetNextLevel()
        {
            // Only called when the skill is unlocked. The stat uses the raw state plus one, so a
            // state of -1 shows the value at level 0.
            int currentSkillLevel = Singleton<UserManager>.Instance.MetaSkillState[_highlightedSkill];
            int nextSkillLevel = currentSkillLevel + 1;

            _selectedSkillNextLevel.text    = (Singleton<UserManager>.Instance.GetMetaSkillUserLevel(_highlightedSkill) + 1).ToString();
            _selectedSkillNextStats.text    = (Singleton<MetaSkillManager>.Instance.GetSkillValueAtLevel(_highlightedSkill, nextSkillLevel) * 100.0f).ToString("+#;-#;0") + "%";
        }

        private void SetBuyButton(bool enable)
        {
            // Exactly one of the buy button and the locked block is visible at a time.
            _buySkillButton.gameObject.SetActive(enable);
            _lockedInfo.SetActive(!enable);
        }

        private void SetNextLevelInfo(bool enable)
        {
            _nextLevelInfo.SetActive(enable);
        }

        private void SetLockedInfo()
        {
            // Maxed skills show the max-level text; any other locked skill shows the
            // dependency-locked text.
            if (Singleton<MetaSkillManager>.Instance.IsMetaSkillMaxed(_highlightedSkill))
                _lockedText.text = Singleton<TextsInGameData>.Instance.SHOP_SKILLTREE_MAX_LEVEL;
            else
                _lockedText.text = Singleton<TextsInGameData>.Instance.SHOP_SKILLTREE_DEPENDENCY_LOCKED;
        }

        private void UpdateParent(Transform skillTransform, bool isAvailable)
        {
            // The node's parent must be one of the page objects, so that its position picks the
            // marker for that page.
            if(isAvailable)
                _notifications[_pageGameObjects.IndexOf(skillTransform.parent.gameObject)].SetActive(true);
        }

        #endregion Private Methods
    }
}
