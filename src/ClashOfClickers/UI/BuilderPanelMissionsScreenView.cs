/*
 * Holds the serialized pieces of the missions panel and hands them to its controller. InitTabs
 * must run before TabManager or TabMissions are used; TabMissions is fetched from tab index 0 on
 * first access and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.UI;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using TaldeNor.CustomExtensions;
using static ClashOfClickers.Documents.User;
using System;
using Math = System.Math;

namespace ClashOfClickers.UI
{
    public class BuilderPanelMissionsScreenView : ScreenView
    {
        [SerializeField]
        private CocPanel _animatedPanel;
        [SerializeField]
        private ControlInput _closePanelButton;
        [SerializeField]
        private ControlInput _blockInputPanel;
        [SerializeField]
        private GameObject _callToActionTabMissions;
        [SerializeField]
        private GameObject _callToActionTabDaily;
        [SerializeField]
        private GameObject _callToActionTabAchievements;

        private CocTabManager _tabManager;

        private TabMissions _tabMissions;

        #region Properties

        public CocPanel AnimatedPanel { get { return _animatedPanel; } }

        public ControlInput ClosePanelButton { get { return _closePanelButton; } }

        public CocTabManager TabManager
        {
            get
            {
                return _tabManager;
            }
        }

        public TabMissions TabMissions
        {
            get
            {
                // If tab 0 is not a TabMissions, the cast gives null and the lookup is repeated on
                // every access.
                if (_tabMissions == null)
                    _tabMissions = _tabManager.GetTabContent(0) as TabMissions;
                return _tabMissions;
            }
        }

        public GameObject CallToActionTabMissions { get { return _callToActionTabMissions; } }
        public GameObject CallToActionTabDaily { get { return _callToActionTabDaily; } }
        public GameObject CallToActionTabAchievements { get { return _callToActionTabAchievements; } }

        #endregion

        public void InitTabs()
        {
            // The tab manager lives on this same GameObject and is looked up here, not serialized.
            _tabManager = GetComponent<CocTabManager>();
            _tabManager.Init();
        }
    }
}
