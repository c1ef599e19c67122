/*
 * Owns an ordered list of CocTab and keeps one of them active. Init gives each tab its index and a
 * back-reference, deactivates all of them and activates the first. ClickTab, reached through a
 * tab's click handler, deactivates the stored active tab, activates the clicked one, records it
 * and plays a UI sound. Lock, unlock and lock queries are passed to the tab at the given index.
 */
using System.Collections.Generic;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.UI
{
    public class CocTabManager : MonoBehaviour
    {
        [SerializeField] private bool _initOnStart;
        
        [SerializeField] private List<CocTab> _tabs;

        /// <summary>
        /// Starts at 0, which matches the tab that Init activates. Init needs at least one tab in
        /// the list.
        /// </summary>
        private int _currentActiveTab;

        private void Start()
        {
            if (_initOnStart)
            {
                Init();
            }
        }

        public void Init()
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].SetManagerAndIndex(this, i);
                _tabs[i].Deactivate();
            }

            _tabs[0].Activate();
        }

        public CocTabContent GetTabContent(int index)
        {
            return _tabs[index].TabContent;
        }
        
        public void ClickTab(int tabClicked)
        {
            _tabs[_currentActiveTab].Deactivate();
            _tabs[tabClicked].Activate();

            _currentActiveTab = tabClicked;

            //play audio
            Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
        }

        public bool IsTabLocked(int tab)
        {
            return _tabs[tab].Locked;
        }

        public void LockTab(int tabToLock)
        {
            _tabs[tabToLock].Lock();
        }

        public void UnlockTab(int tabToLock)
        {
            _tabs[tabToLock].Unlock();
        }
    }
}
