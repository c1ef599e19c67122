/*
 * A singleton front for hero skill art that forwards every call to the HeroSkillsAssetsView held
 * in View. View must be assigned before any lookup, or the call fails with a null reference.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    public class HeroSkillsAssetsController : Singleton<HeroSkillsAssetsController>
    {
        public HeroSkillsAssetsView View
        {
            get;
            set;
        }

        public HeroSkillsAssetsView.SkillSprites GetSkillSprite(HeroesManager.SkillType skillType, int skillIndex, bool simplifiedIcon = true)
        {
            return View.GetSkillSprite(skillType, skillIndex, simplifiedIcon);
        }

        public Color GetSkillStateColor(SkillIconControl.ColorState colorState)
        {
            return View.GetSkillStateColor(colorState);
        }

        public string GetSkillAnalName(HeroesManager.SkillType skillType, int skillIndex)
        {
            return View.GetSkillAnalName(skillType, skillIndex);
        }
    }
}
