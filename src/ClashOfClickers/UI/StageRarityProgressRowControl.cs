/*
 * Fills one row of the stage rarity table with the row's first stage number, an unlocked marker
 * and one entry per rarity passed in.
 */
using UnityEngine;
using UnityEngine.UI;

using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    public class StageRarityProgressRowControl : MonoBehaviour
    {

        [Header("Stage Info Popup")]
        [SerializeField] private GameObject     _stageUnlocked;

        [SerializeField] private Text           _stageIni;
        [SerializeField] private GameObject[]   _rarityInfos;
        [SerializeField] private Image[]        _rarityIcons;
        [SerializeField] private Text[]         _rarityNames;

        /// <summary>
        /// Entries beyond the given rarities are hidden, and rarities beyond the entry count are
        /// ignored; for example, three entries and two rarities show the first two. _rarityIcons
        /// and _rarityNames must be at least as long as _rarityInfos.
        /// </summary>
        public void SetRow(int stageIni, bool stageUnlocked, params int[] _rarities)
        {
            _stageUnlocked.SetActive(stageUnlocked);

            _stageIni.text = stageIni.ToString();

            for(int i = 0; i < _rarityInfos.Length; ++i)
            {
                if(i < _rarities.Length)
                {
                    _rarityInfos[i].SetActive(true);
                    _rarityIcons[i].color = HeroAssetsManager.Instance.GetRarityCardColor(_rarities[i]);
                    _rarityNames[i].text  = TextsInGameData.Instance.GetHeroRarity(_rarities[i]);
                }
                else
                    _rarityInfos[i].SetActive(false);
            }

        }

    }
}
