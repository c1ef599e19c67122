/*
 * Popup that lists, row by row, the stage at which each hero rarity tier starts and whether the
 * user has reached it. The rows are built once, on the first Init that finds _initPopup false.
 * They are created from a prefab under a content transform using EconomyManager rarity data and
 * the user's RecordStage. Showing plays a select sound, while the close button hides the popup
 * directly through the base class.
 */
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
    public class PopupStageInfo : CocPopup
    {
        [Header("Stage Info Popup")]
        [SerializeField] private Transform                  _stageProgressContent           = null;
        [SerializeField] private GameObject                 _stageRarityProgressPrefab      = null;
        [SerializeField] private ControlInput               _closeButton                    = null;

        /// <summary>
        /// The guard keeps rows from being instantiated a second time when Init runs again after
        /// _initPopup is already true.
        /// </summary>
        public override void Init()
        {
            if (!_initPopup)
            {
                base.Init();
                InstantiateProgressRows();
            }
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);
            if (isEnable)
            {
                _closeButton.OnInputClickEvent                  -= OnCloseButtonClick;
                _closeButton.OnInputClickEvent                  += OnCloseButtonClick;
            }
            else
            {
                _closeButton.OnInputClickEvent                  -= OnCloseButtonClick;
            }
        }

        /// <summary>
        /// Plays the select sound on every call, showing or hiding. customData is not forwarded.
        /// </summary>
        public override void Show(bool show, bool animate, object customData = null)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            base.Show(show, animate);
        }

        /// <summary>
        /// Calls base.Show, not this class's Show, so closing plays only the close sound and not
        /// the select sound.
        /// </summary>
        private void OnCloseButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<AudioManager>.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            base.Show(false, true);
        }

        private void InstantiateProgressRows()
        {
            // first row - stage 1 with all rarities (since it will be the first one and all heroes have the same rarity)
            int[] heroesRarities = new int[Singleton<EconomyManager>.Instance.GetHeroesRarity(0).MaxRarity + 1];
            for (int i = 0; i < heroesRarities.Length; i++)
                heroesRarities[i] = i;

            InstantiateRow(1, true, heroesRarities);

            // instantiate a row per heroRarity
            // skip first one, the one which is not unlocked
            for (int i = 1; i < Singleton<EconomyManager>.Instance.GetHeroesRarityCount(); i++)
                InstantiateRow(Singleton<EconomyManager>.Instance.GetHeroesRarity(i).StageIni, Singleton<EconomyManager>.Instance.GetHeroesRarity(i).StageIni <= Singleton<UserManager>.Instance.RecordStage, Singleton<EconomyManager>.Instance.GetHeroesRarity(i).MaxRarity);
        }

        /// <summary>
        /// Instantiates the prefab under the content transform. The prefab must carry a
        /// StageRarityProgressRowControl, since the component is used right away.
        /// </summary>
        private void InstantiateRow(int stageIni, bool stageUnlocked, params int[] rarities)
        {
            StageRarityProgressRowControl row = Instantiate(_stageRarityProgressPrefab, _stageProgressContent).GetComponent<StageRarityProgressRowControl>();
            row.SetRow(stageIni, stageUnlocked, rarities);
        }
    }
}
