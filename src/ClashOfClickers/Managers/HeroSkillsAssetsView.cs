/*
 * Holds the inspector-assigned sprites and colours for hero skills and power-ups and answers
 * lookups for them. Awake copies both serialized arrays into dictionaries keyed by type and then
 * clears the arrays, so lookups work only after Awake. A passive skill index is resolved to a name
 * through EconomyManager and then to a hero skill through BehaviourModifiersManager. A power-up
 * index is cast straight to the power-up enum.
 */
using UnityEngine;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;

namespace ClashOfClickers.Managers
{
    public class HeroSkillsAssetsView : MonoBehaviour
    {
        [System.Serializable]
        public class SkillSprites
        {
            public Sprite BG;
            public Sprite Icon;
        }

        [Header("SKILL COLORS")]
        [SerializeField] private Color NEUTRAL;
        [SerializeField] private Color AFFECTING_ALLY;
        [SerializeField] private Color AFFECTING_ENEMY;
        [SerializeField] private Color POWER_UP;

        [Header("Powerups Icon Sprites")]
        [SerializeField]
        private PowerUpSpritesInfo[] _powerUpSprites;
        /// <summary>
        /// This is built in Awake from _powerUpSprites and is null until then.
        /// </summary>
        private Dictionary<PowerupManager.PowerupList, PowerUpSpritesInfo> _powerUpSpritesDictionary;

        [Header("Hero Skills Sprites")]
        [SerializeField]
        private SkillSpritesInfo[] _skillSpritesInfo;
        private Dictionary<BehaviourModifiersManager.HeroSkill, SkillSpritesInfo> _skillSpritesDictionary;
        
        private void Awake()
        {
            _skillSpritesDictionary = new Dictionary<BehaviourModifiersManager.HeroSkill, SkillSpritesInfo>();
            foreach(SkillSpritesInfo info in _skillSpritesInfo)
            {
                // Dictionary.Add throws on a repeated key, so two entries for the same skill type
                // stop Awake before the rest are added.
                _skillSpritesDictionary.Add(info.SkillType, info);
            }
            _skillSpritesInfo = null;

            _powerUpSpritesDictionary = new Dictionary<PowerupManager.PowerupList, PowerUpSpritesInfo>();
            foreach(PowerUpSpritesInfo info in _powerUpSprites)
            {
                _powerUpSpritesDictionary.Add(info.PowerUpType, info);
            }
            _powerUpSprites = null;
        }

        public SkillSprites GetSkillSprite(HeroesManager.SkillType skillType, int skillIndex, bool simplified = true )
        {
            // The enum's default value is treated as passive as well.
            if(skillType == HeroesManager.SkillType.Passive || skillType == default(HeroesManager.SkillType))
            {
                string skillName = Singleton<EconomyManager>.Instance.GetBehaviourModifiers(skillIndex).Type;
                // The chain runs from index to modifier type name to hero skill. A skill with no
                // sprite entry returns null.
                BehaviourModifiersManager.HeroSkill heroSkill = Singleton<BehaviourModifiersManager>.Instance.GetIndexSkillByName(skillName);

                SkillSpritesInfo skillInfo;
                if (_skillSpritesDictionary.TryGetValue(heroSkill, out skillInfo))
                {
                    return skillInfo.Sprites;
                }
                return null;
            }
            else if(skillType == HeroesManager.SkillType.PowerUp)
            {
                // skillIndex must be the enum's numeric value, not a position in the serialized
                // array.
                PowerupManager.PowerupList type = (PowerupManager.PowerupList)skillIndex;

                PowerUpSpritesInfo powerUpInfo;
                if (_powerUpSpritesDictionary.TryGetValue(type, out powerUpInfo))
                {
                    // With simplified true, which is the default, this returns the simplified pair
                    // instead of the common one.
                    return powerUpInfo.GetSprites(simplified);
                }
                return null;
            }

            // Any other skill type has no sprites.
            return null;
        }

        public string GetSkillAnalName(HeroesManager.SkillType skillType, int skillIndex)
        {
            if (skillType == HeroesManager.SkillType.Passive || skillType == default(HeroesManager.SkillType))
            {
                string skillName = Singleton<EconomyManager>.Instance.GetBehaviourModifiers(skillIndex).Type;

                // Returns the hero skill's enum name, which is the same key GetSkillSprite uses
                // for passive skills.
                return Singleton<BehaviourModifiersManager>.Instance.GetIndexSkillByName(skillName).ToString();
            }

            else if (skillType == HeroesManager.SkillType.PowerUp)
            {
                // A number with no matching enum member is returned as its digits.
                string powerUpName = ((PowerupManager.PowerupList)skillIndex).ToString();
                return powerUpName;
            }

            return null;
        }

        public Color GetSkillStateColor(SkillIconControl.ColorState colorState)
        {
            switch (colorState)
            {
                case SkillIconControl.ColorState.NEUTRAL:
                    return NEUTRAL;

                case SkillIconControl.ColorState.AFECTTING_ALLY:
                    return AFFECTING_ALLY;

                case SkillIconControl.ColorState.AFFECTING_ENEMY:
                    return AFFECTING_ENEMY;

                case SkillIconControl.ColorState.POWER_UP:
                    return POWER_UP;

                default:
                    // States without a colour field fall back to white.
                    return Color.white;
            }
        }




        #region SERIALIZABLES_CLASSES

        [System.Serializable]
        private class SkillSpritesInfo
        {
            /// <summary>
            /// Every new inspector entry starts with this value. Leaving it unchanged on two
            /// entries gives Awake a duplicate key.
            /// </summary>
            public BehaviourModifiersManager.HeroSkill SkillType = BehaviourModifiersManager.HeroSkill.BLOCK_POWERUP_1;
            public SkillSprites Sprites = null;
        }

        [System.Serializable]
        private class PowerUpSpritesInfo
        {
            public PowerupManager.PowerupList PowerUpType = PowerupManager.PowerupList.NONE;

            [SerializeField] private SkillSprites _commonSprites;
            [SerializeField] private SkillSprites _simplifiedSprites;

            public SkillSprites GetSprites(bool simplified)
            {
                // Chooses between the two sprite pairs configured for this power-up.
                return (simplified) ? _simplifiedSprites : _commonSprites;
            }
        }

        #endregion
    }
}
