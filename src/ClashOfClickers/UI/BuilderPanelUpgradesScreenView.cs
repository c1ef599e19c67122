/*
 * Holds the scene references for the upgrades screen and builds and updates its rows. Init must
 * run before anything else, because it hides the info panel and creates the row list. A coroutine
 * then creates one row per frame for each upgrade index not yet present, and rows are only ever
 * appended, so list position equals upgrade index. Refresh, notification and buy-effect calls look
 * up rows by upgrade index. The info panel is filled with the same perk sprites plus a big icon
 * loaded from Resources.
 */
using System.Collections;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public class BuilderPanelUpgradesScreenView : ScreenView
    {
        #region Fields
        [SerializeField]
        private CocPanel _upgradesPanel;

        [SerializeField]
        private ControlInput _closeButtonControlInput;
        [SerializeField]
        private ControlInput _backgroundControlInput;

        [SerializeField]
        private ControlInput _upgradeMultiplierControlInput;
        [SerializeField]
        private Text _upgradeMultiplierButtonText;

        [SerializeField]
        private UpgradeRowControl _upgradeRowPrefab;
        [SerializeField]
        private Transform _rootForUpgradeRows;

        /// <summary>
        /// Indexed directly by upgrade index, with one sprite per upgrade.
        /// </summary>
        [SerializeField]
        private List<Sprite> _upgradeIconsSprites;

        /// <summary>
        /// Indexed by a perk's PerkType cast to int, not by the perk's position.
        /// </summary>
        [SerializeField]
        private List<Sprite> _upgradePerksIconsSprites;
        
        [SerializeField]
        private UpgradePanelControl _upgradePanel;

        /// <summary>
        /// Null until Init runs; Init replaces it with a new empty list.
        /// </summary>
        private List<UpgradeRowControl> _upgradeRowsList;

        [SerializeField]
        private ScrollRect _upgradePanelScrollRect;

        [SerializeField]
        private Vector3 _particlesScale = Vector3.one;

        #endregion

        /// <summary>
        /// D2 pads the index to two digits, so upgrade index 3 loads "Upgrades/Upgrade_03".
        /// </summary>
        private const string UpgradeBigIconPathFormat = "Upgrades/Upgrade_{0:D2}";

        #region Properties

        public CocPanel UpgradesPanel
        {
            get { return _upgradesPanel; }
        }

        public List<UpgradeRowControl> UpgradeRowsList
        {
            get { return _upgradeRowsList; }
        }

        /// <summary>
        /// ControlInput del boton de close del panel
        /// </summary>
        public ControlInput CloseButtonControlInput
        {
            get
            {
                return _closeButtonControlInput;
            }
        }

        /// <summary>
        /// ControlInput del background (para cerrar)
        /// </summary>
        public ControlInput BackgroundControlInput
        {
            get
            {
                return _backgroundControlInput;
            }
        }

        public ControlInput UpgradeMultiplierControlInput
        {
            get
            {
                return _upgradeMultiplierControlInput;
            }
        }

        public Text UpgradeMultiplierButtonText
        {
            get
            {
                return _upgradeMultiplierButtonText;
            }
        }

        public Vector3 ParticlesScale
        {
            get { return _particlesScale; }
        }

        #endregion

        #region Methods
        public void Init()
        {
            _upgradePanel.gameObject.SetActive(false);
            _upgradeRowsList = new List<UpgradeRowControl>();
        }
        public void InstantiateUpgradeRowPrefabs(System.Action<int, EconomyManager.UpgradeLevelUpPurchaseData> onBuyButtonClickAction,
            System.Action<int> onInfoButtonClickAction, System.Action onFinishedCallback)
        {
            StartCoroutine(InstantiateUpgradeRowPrefabsCoroutine(onBuyButtonClickAction,
                onInfoButtonClickAction, onFinishedCallback));
        }

        private IEnumerator InstantiateUpgradeRowPrefabsCoroutine(System.Action<int, EconomyManager.UpgradeLevelUpPurchaseData> onBuyButtonClickAction,
            System.Action<int> onInfoButtonClickAction, System.Action onFinishedCallback)
        {
            // The loop starts at the current row count, so rows from an earlier activation are
            // kept and only the missing ones up to GlobalConstants.NumberUpgradeResources are
            // added. Each new row waits one frame first. If no rows are missing, the callback runs
            // at once without waiting a frame.
            for (int i = _upgradeRowsList.Count; i < GlobalConstants.NumberUpgradeResources; i++)
            {
                yield return null;

                InstantiateUpgradeRowPrefab(i, onBuyButtonClickAction, onInfoButtonClickAction);
            }
            onFinishedCallback();
        }

        private void InstantiateUpgradeRowPrefab(int i,
            System.Action<int, EconomyManager.UpgradeLevelUpPurchaseData> onBuyButtonClickAction,
            System.Action<int> onInfoButtonClickAction)
        {
            // Each upgrade owns five consecutive perk slots starting at i*5; for example, upgrade
            // 2 reads perks 10 through 14. Each perk's type then picks its sprite.
            var perkSprites = new[]
            {
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(i*5).PerkType],
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(i*5 + 1).PerkType],
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(i*5 + 2).PerkType],
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(i*5 + 3).PerkType],
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(i*5 + 4).PerkType]
            };


            UpgradeRowControl UpgradeRow =
                Instantiate(_upgradeRowPrefab, _rootForUpgradeRows, false);
            UpgradeRow.ConfigUpgradeRow(i, _upgradeIconsSprites[i], perkSprites, onBuyButtonClickAction,
                onInfoButtonClickAction, _upgradePanelScrollRect);
            // The row is appended only after it is configured, which keeps its list position equal
            // to i.
            _upgradeRowsList.Add(UpgradeRow);
        }

        public void UpdateUpgradesRows(bool updateCache)
        {
            for (int i = 0; i < _upgradeRowsList.Count; i++)
            {
                UpdateUpgradeRow(i, updateCache);
            }
        }

        public void UpdateUpgradeRow(int row, bool updateCache)
        {
            // Dynamic info is refreshed only when UpdateShowStatus returns true; otherwise the row
            // is left as it is.
            if (_upgradeRowsList[row].UpdateShowStatus())
            {
                _upgradeRowsList[row].UpdateDynamicInfo(updateCache);
            }
        }

        public void OpenAndConfigureUpgradePanel(int upgradeIndex)
        {
            //Setup Reference
            _upgradePanel.gameObject.SetActive(true);
            // The panel object is activated before OpenPanel because Init deactivates it, and a
            // close with deactiveOnClose can deactivate it again.
            _upgradePanel.OpenPanel();

            // Uses the same five-slot perk lookup as row creation, starting at upgradeIndex*5.
            var perkSprites = new[]
            {
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(upgradeIndex*5).PerkType],
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(upgradeIndex*5 + 1).PerkType]
                , _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(upgradeIndex*5 + 2).PerkType],
                _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(upgradeIndex*5 + 3).PerkType]
                , _upgradePerksIconsSprites[(int) Singleton<EconomyManager>.Instance.GetUpgradePerks(upgradeIndex*5 + 4).PerkType]
            };

            var bigIcon = Resources.Load<Sprite>(string.Format(UpgradeBigIconPathFormat, upgradeIndex));

            //Configure panel
            _upgradePanel.ConfigurePanel(upgradeIndex, bigIcon, new List<Sprite>(perkSprites));
        }

        public void CloseUpgradePanel(bool animate = true, bool deactiveOnClose = true)
        {
            // Skipped while the panel is inactive, for example after Init or after a close that
            // deactivated it.
            if (_upgradePanel.gameObject.activeInHierarchy)
            {
                _upgradePanel.ClosePanel(animate, deactiveOnClose);
            }
        }

        /// <summary>
        /// This method and RunUpgradeBuySuccessFX look up rows by upgrade index, so that row must
        /// already have been created.
        /// </summary>
        public void ActivateNotification(int upgradeIndex, bool activate)
        {
            _upgradeRowsList[upgradeIndex].ActivateNotification(activate);
        }

        public void RunUpgradeBuySuccessFX(int upgradeIndex)
        {
            _upgradeRowsList[upgradeIndex].RunBuySuccessFX();
        }

        #endregion
    }
}
