/*
 * Shows a detail panel for one upgrade: its name, icon, level, generation per second and a row of
 * perks, each marked unlocked or locked. ConfigurePanel fills the views from the user's upgrade
 * data, the economy manager and the in-game texts. OpenPanel and ClosePanel show and hide it
 * through the panel component, and the close button is wired to ClosePanel only while the panel is
 * open.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class UpgradePanelControl : MonoBehaviour
    {

        #region Attributes

        [SerializeField] private CocPanel _cocPanel;

        [SerializeField] private Text _upgradeTitleText;
        [SerializeField] private Image _upgradeIcon;
        [SerializeField] private Text _upgradeLevelText;
        [SerializeField] private Text _upgradeRatio;

        [SerializeField] private Image[] _perksIcons;
        [SerializeField] private GameObject[] _perksLocks;
        [SerializeField] private Text[] _perksDescriptions;

        [SerializeField] private ControlInput _closeButtonControlInput;
        [SerializeField] private GameObject _blackPanel;

        [SerializeField] private Color _lockedPerkColor;
        [SerializeField] private Color _unlockedPerkColor;

        #endregion

        #region Methods

        void Awake()
        {
        }

        public void OpenPanel()
        {
            // Removing before adding keeps a single subscription when the panel is opened more
            // than once.
            _closeButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;
            _closeButtonControlInput.OnInputClickEvent += OnCloseButtonClick;

            _blackPanel.SetActive(true);
            _cocPanel.Show(true, true, null, true);
        }

        public void ClosePanel(bool animate = true, bool deactiveOnClose = true)
        {
            _closeButtonControlInput.OnInputClickEvent -= OnCloseButtonClick;

            // With deactiveOnClose the whole object is turned off after the hide animation;
            // otherwise only the black backdrop is hidden and the object stays active.
            if (deactiveOnClose)
            {
                _cocPanel.Show(false, animate, () =>
                {
                    // Unity's overloaded null check skips the deactivation if the object was
                    // destroyed before the animation ended.
                    if (gameObject != null)
                    {
                        gameObject.SetActive(false);
                    }
                }, true);
            }
            else
            {
                _cocPanel.Show(false, animate, () =>
                {
                    _blackPanel.SetActive(false);
                }, true);
            }
        }

        /// <summary>
        /// perksIcons and the three perk arrays must hold at least as many entries as _perksIcons,
        /// since the loop indexes all of them by the same i.
        /// </summary>
        public void ConfigurePanel(int upgradeIndex, Sprite upgradeIcon, List<Sprite> perksIcons)
        {
            int perkLevel = Singleton<UserManager>.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex].PerksLevel;

            _upgradeTitleText.text = Singleton<TextsInGameData>.Instance.GetUpgradeOrbsUpgradeName(upgradeIndex);
            _upgradeIcon.sprite = upgradeIcon;
            _upgradeLevelText.text = Singleton<TextsInGameData>.Instance.UPGRADE_ORBS_LEVEL + " " + Singleton<UserManager>.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex].Level.ToString();
            _upgradeRatio.text = Singleton<EconomyManager>.Instance.GetUpgradeGenerationCurrentLevel(upgradeIndex, true).ToPrettyString(2) + "/s";

            for (int i = 0; i < _perksIcons.Length; i++)
            {
                // Perks are stored five per upgrade, so for upgrade 2 perk i reads index 2 * 5 +
                // i, which covers 10 to 14.
                DocUpgradePerk perkData = Singleton<EconomyManager>.Instance.GetUpgradePerks(upgradeIndex * 5 + i);

                _perksIcons[i].overrideSprite = perksIcons[i];
                // Perks below the user's perk level are unlocked: with perkLevel 2, perks 0 and 1
                // get the unlocked color and no lock, and the rest stay locked.
                _perksIcons[i].color = (i < perkLevel) ? _unlockedPerkColor : _lockedPerkColor;

                _perksLocks[i].SetActive(i >= perkLevel);

                // Builds the sign and the percentage, so a ModifierValue of -0.25 gives "-25% "
                // and 0.5 gives "+50% "; zero gets a plus sign.
                _perksDescriptions[i].text = GetSignFloat(perkData.ModifierValue) + Mathf.Abs(perkData.ModifierValue * 100).ToString() + "% ";

                if (perkData.PerkType == EconomyManager.PerkTypes.PerkHeroLifeRecoverTimeModifier || perkData.PerkType == EconomyManager.PerkTypes.PerkHeroReviveTimeModifier)
                {
                    // Hero timer perks with SubType -1 apply to all heroes, so they get the
                    // all-heroes text and skip the hero name appended below.
                    if (perkData.SubType == -1)
                    {
                        _perksDescriptions[i].text += Singleton<TextsInGameData>.Instance.GetUpgradeOrbsPerkDescriptionForAllHeroes((int)perkData.PerkType);
                        continue;
                    }
                }

                _perksDescriptions[i].text += Singleton<TextsInGameData>.Instance.GetUpgradeOrsPerkDescription((int)perkData.PerkType);

                // Any other hero timer perk names its hero, taken from SubType.
                if (perkData.PerkType == EconomyManager.PerkTypes.PerkHeroLifeRecoverTimeModifier || perkData.PerkType == EconomyManager.PerkTypes.PerkHeroReviveTimeModifier)
                {
                    _perksDescriptions[i].text += " " + Singleton<TextsInGameData>.Instance.GetHeroName(perkData.SubType);
                }
            }

        }
        #endregion

        #region Events
        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose, false, 1f, 0f);
            ClosePanel();
        }
        #endregion

        #region Helper
        private string GetSignFloat(float f)
        {
            string myString = "";
            if (f < 0)
            {
                myString = "-";
            }
            else
            {
                myString = "+";
            }
            return myString;
        }
        #endregion
    }
}
