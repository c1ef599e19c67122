/*
 * Achievements tab panel. It fills an infinite scroll with one row per achievement and redraws the
 * rows whenever the economy manager raises its C1 change event. Init, called from Start, gives the
 * scroll the row count and AchievementRowConfigure. The scroll then calls AchievementRowConfigure
 * for each row object it shows. Every time the panel is enabled, the scroll's record of rows
 * already shown is reset.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
    public class TabAchievements : CocTabContent
    {
        [SerializeField] private CocInfiniteScroll _scroll;
        [SerializeField] private ControlInput _resetStarsButton;

        private int _numAchievements;
        
        private void Awake()
        {
            // Removing the handler before adding it keeps at most one subscription from this
            // instance.
            Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnC1EconomyChange;
            Singleton<EconomyManager>.Instance.OnC1EconomyChange += OnC1EconomyChange;

            _resetStarsButton.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            _scroll.ResetItemsShownAlready();
        }

        private void Start()
        {
            Init();
        }

        private void OnDestroy()
        {
            Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnC1EconomyChange;
        }

        public override void Init()
        {
            // The fixed row count is stored in a field because AchievementRowConfigure compares
            // indices against it.
            _numAchievements = 10;
            _scroll.Init(_numAchievements, AchievementRowConfigure, true);
        }

        private void AchievementRowConfigure(GameObject go, int index, bool firstTimeShowing)
        {
            if (go != null)
            {
                AchievementRowControl rowControl = go.GetComponent<AchievementRowControl>();

                // Rows with an index at or beyond the count are hidden. Each index is cast
                // directly to the Achieve enum, so row order follows enum order: index 0 maps to
                // the enum value 0.
                if (index < _numAchievements)
                {
                    rowControl.gameObject.SetActive(true);
                    
                    rowControl.Configure((LeaderboardAchievementsManager.Achieve)(index));

                    if (firstTimeShowing)
                    {
                        rowControl.PlayFirstTimeAnimations();
                    }
                }
                else
                {
                    rowControl.gameObject.SetActive(false);
                }
            }
        }

        public override void Refresh()
        {
        }

        private void OnC1EconomyChange(object sender, System.EventArgs e)
        {
            _scroll.RefreshItems();
        }

        private void OnResetStarsButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            for (int i = 0; i < Singleton<UserManager>.Instance.AchievementStars.Count; i++)
            {
                Singleton<UserManager>.Instance.AchievementStars[i] = 0;
            }
            _scroll.RefreshItems();
        }
    }
}
