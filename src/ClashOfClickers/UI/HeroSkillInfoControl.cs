/*
 * Fills one skill entry's name, description and colored icon. Configure picks the icon color, then
 * branches on skill type: power-ups read the values for the hero's rank from the power-up
 * document, and other skills read one value at the rank index from a behaviour modifier document.
 * Each stored fraction is shown as a positive percentage with two decimals. Every Configure hides
 * the ascend arrow, so callers show it afterwards with SetSkillReadyToAscend.
 */
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// A serializable plain class rather than a component, so its label and icon references are
    /// assigned in the inspector of the Unity object that holds it as a field.
    /// </summary>
    [System.Serializable]
    public class HeroSkillInfoControl
    {
        [SerializeField]
        private Text _nameLabel = null;

        [SerializeField]
        private Text _descriptionLabel = null;

        [SerializeField]
        private SkillIconControl _icon = null;

        [SerializeField]
        private GameObject _arrowUp = null;

        public void Configure(HeroesManager.SkillType skillType, int skillId, int heroRank)
        {
            _icon.Configure(skillType, skillId, GetSkillIconColor(skillId, skillType), true);

            if (skillType == HeroesManager.SkillType.PowerUp)
            {
                ConfigurePowerUp(skillId, heroRank);
            }
            else
            {
                ConfigureSkill(skillId, heroRank);
            }
            
            SetSkillReadyToAscend(false);
        }

        public void SetSkillReadyToAscend(bool isReady)
        {
            _arrowUp.SetActive(isReady);
        }

        /// <summary>
        /// Which value index is used depends on the power-up. A power-up not listed in the switch
        /// leaves the previous description text. For example, the value -0.075 becomes -750, is
        /// divided by 100 to give -7.5, and is shown as 7.5.
        /// </summary>
        private void ConfigurePowerUp(int powerUpId, int heroRank)
        {
            DocHeroPowerup powerUpInfo = Singleton<EconomyManager>.Instance.GetPowerUpInfo(powerUpId);
            float[] values = powerUpInfo.GetValuesAtLevel(heroRank);

            _nameLabel.text = TextsInGameData.Instance.GetHeroPowerUpName(powerUpId);

            PowerupManager.PowerupList powerupId = (PowerupManager.PowerupList)powerUpId;
            switch (powerupId)
            {
                case PowerupManager.PowerupList.METEOR_POWERUP:
                    float percentCriticalHit = Mathf.Abs(Mathf.RoundToInt(values[2] * 10000) / 100f);
                    float percentCriticalDamage = Mathf.Abs(Mathf.RoundToInt(values[3] * 10000) / 100f);
                    _descriptionLabel.text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpId), percentCriticalHit, percentCriticalDamage);
                    break;

                case PowerupManager.PowerupList.POND_POISON_POWERUP:
                    float percentPlayerDamage = Mathf.Abs(Mathf.RoundToInt(values[3] * 10000) / 100f);
                    float percentBossDamage = Mathf.Abs(Mathf.RoundToInt(values[4] * 10000) / 100f);
                    _descriptionLabel.text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpId), percentPlayerDamage, percentBossDamage);
                    break;

                case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
                    float recoverChance = Mathf.Abs(Mathf.RoundToInt(values[3] * 10000) / 100f);
                    _descriptionLabel.text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpId), recoverChance);
                    break;

                case PowerupManager.PowerupList.RESURRECTION_POWERUP:
                    float quantityToRevive = Mathf.Abs(Mathf.RoundToInt(values[2] * 10000) / 100f);
                    _descriptionLabel.text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpId), quantityToRevive);
                    break;
            }
        }

        private void ConfigureSkill(int skillId, int heroRank)
        {
            DocBehaviourModifier docBehaviourModifier = Singleton<EconomyManager>.Instance.GetBehaviourModifiers(skillId);
            int skillIndex = (int)BehaviourModifiersManager.Instance.GetIndexSkillByName(docBehaviourModifier.Type);

            _nameLabel.text = TextsInGameData.Instance.GetHeroSkillName(skillIndex);
            // The rank is used directly as the index into ValueFunctionals, so it must be within
            // that array's range. A value of 0.1234 is shown as 12.34.
            float skillValue = Mathf.Abs(Mathf.RoundToInt(docBehaviourModifier.ValueFunctionals[heroRank] * 10000) / 100f);
            _descriptionLabel.text = string.Format(TextsInGameData.Instance.GetHeroSkillDescription(skillIndex), skillValue);

            // Marks both labels' layout, vertices and material dirty, so they are rebuilt on the
            // next canvas update.
            _nameLabel.SetAllDirty();
            _descriptionLabel.SetAllDirty();
        }

        /// <summary>
        /// Power-ups get their own color. Other skills get the ally color when the skill affects
        /// the hero itself, and the enemy color otherwise.
        /// </summary>
        private SkillIconControl.ColorState GetSkillIconColor(int skillId, HeroesManager.SkillType skillType)
        {
            if (skillType == HeroesManager.SkillType.PowerUp)
            {
                return SkillIconControl.ColorState.POWER_UP;
            }
            else
            {
                // For skills the id is a behaviour modifier row, whose Type names the HeroSkill, as in
                // ConfigureSkill.
                return BehaviourModifiersManager.Instance.IsSkillAffectingSelf(BehaviourModifiersManager.Instance.GetIndexSkillByName(Singleton<EconomyManager>.Instance.GetBehaviourModifiers(skillId).Type)) ? SkillIconControl.ColorState.AFECTTING_ALLY : SkillIconControl.ColorState.AFFECTING_ENEMY;
            }
        }
    }
}
