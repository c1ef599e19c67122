/*
 * Fills an information popup for an enemy hero: name, rank, health and damage, a hero card, and
 * one row per skill. ConfigureHeroEnemyInfo loads the hero's user data and its economy documents,
 * then SetHeroParameters and SetSkill write them into the UI. The hero card is created in
 * OnEnable, so the popup must have been enabled before it is configured. A skill row shows either
 * power-up values or behaviour-modifier values, each turned into a two-decimal number and
 * formatted into a localised description. The close button hides the popup.
 */
using System;

using TaldeNor.UI;
using TaldeNor.DesignPatterns;

using ClashOfClickers.Documents;
using ClashOfClickers.Managers;

using UnityEngine.UI;
using UnityEngine;
using TaldeNor.Audio;
using static ClashOfClickers.Managers.BehaviourModifiersManager;
using static ClashOfClickers.Managers.HeroesManager;

namespace ClashOfClickers.UI
{
    public class PopupEnemyHeroInfo : CocPopup
    {
        #region Inspector variables
        [Header("Enemy Hero Values")]
        [SerializeField]
        private Text _heroName;
        [SerializeField]
        private Text _heroRank;

        [SerializeField]
        private Text _damageText;
        [SerializeField]
        private Text _lifeText;

        [SerializeField]
        private PrefabInstantiator _heroCardControlInstantiator;
        /// <summary>
        /// Created once in OnEnable and reused afterwards; it is null until the popup is first
        /// enabled.
        /// </summary>
        private HeroCardControl _heroCardControl;

        [Header("Skills")]
        [SerializeField] private Text[] _skillsName;
        [SerializeField] private SkillIconControl[] _skillsIcons;
        [SerializeField] private Text[] _skillsLevel;
        [SerializeField] private Text[] _skillsDescription;

        [Header("Popup Buttons")]
        [SerializeField]
        private ControlInput _closeControlInput;
        #endregion

        #region Private fields
        /// <summary>
        /// Set by ConfigureHeroEnemyInfo and read by SetHeroParameters and SetSkill, which rely on
        /// them being current.
        /// </summary>
        private User.HeroData         _heroData;
        private DocHero               _docHero;
        private DocTierLevel          _docTierHero;
        #endregion

        #region Public methods
        public void ConfigureHeroEnemyInfo(int heroId)
        {
            _heroData = UserManager.Instance.GetEnemyHeroDataById(heroId);
            _docHero = EconomyManager.Instance.GetHeroes((int)_heroData.Type);
            // Tier stats depend on rank, hero type and level together.
            _docTierHero = EconomyManager.Instance.GetDocTierHeroes(_heroData.Rank, (int)_heroData.Type, _heroData.Level);

            SetHeroParameters();

            // Slot i gets the hero's i-th skill. Slots past SkillsCount keep whatever they showed
            // before.
            for(int i = 0; i < _docHero.SkillsCount; i++)
            {
                SetSkill(_docHero.GetSkillId(i), _docHero.GetSkillType(i), i);
            }
        }

        public override void Init()
        {
            base.Init();
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
                _closeControlInput.OnInputClickEvent += OnCloseButtonClick;

                // The enter sound plays here, when controls activate, rather than in Show.
                AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
            }
            else
            {
                _closeControlInput.OnInputClickEvent -= OnCloseButtonClick;
            }
        }

        private void OnEnable()
        {
            // Only the first enable creates the card; later enables reuse it.
            if(_heroCardControl == null)
            {
                _heroCardControl = _heroCardControlInstantiator.InstantiatePrefabAndAutoDestroy().GetComponent<HeroCardControl>();
            }
        }
        #endregion

        #region Private methods
        private void OnCloseButtonClick(IControlInput controlInput, UnityEngine.EventSystems.PointerEventData eventData)
        {
            AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelClose);
            Show(false, true);
        }

        private void SetHeroParameters()
        {
            _heroName.text = TextsInGameData.Instance.GetHeroName((int)_heroData.Type);
            _heroRank.text = TextsInGameData.Instance.GetHeroRarity(_heroData.Rank);
            _lifeText.text = "x " + _docTierHero.Health.ToString();
            _damageText.text = "x " + _docTierHero.Damage.ToString();

            // An enemy hero is no owned hero: its card has no id, so no player-deck state shows.
            _heroCardControl.ConfigureGenericHero((int)_heroData.Type, _heroData.Rank, _heroData.Level);
        }

        private void SetSkill(int skillId, int skillType, int skillIndex)
        {
            // A skill id is a behaviour modifier row, whose Type names the HeroSkill; a power-up id
            // names no skill and takes the power-up colour, as in HeroSkillInfoControl.
            bool isPowerUp = skillType == (int)HeroesManager.SkillType.PowerUp;
            // Power-ups skip the behaviour-modifier lookup. For other skills, the self test picks
            // the ally colour or the enemy colour.
            bool skillAffectingSelf = !isPowerUp && BehaviourModifiersManager.Instance.IsSkillAffectingSelf(BehaviourModifiersManager.Instance.GetIndexSkillByName(EconomyManager.Instance.GetBehaviourModifiers(skillId).Type));

            _skillsIcons[skillIndex].Configure((HeroesManager.SkillType)skillType, skillId, isPowerUp ? SkillIconControl.ColorState.POWER_UP : skillAffectingSelf ? SkillIconControl.ColorState.AFECTTING_ALLY : SkillIconControl.ColorState.AFFECTING_ENEMY);

            // The level label shows the rank's rarity text, the same text as _heroRank.
            _skillsLevel[skillIndex].text = TextsInGameData.Instance.GetHeroRarity(_heroData.Rank);

            if (skillType == (int)HeroesManager.SkillType.PowerUp)
            {
                DocHeroPowerup powerUpInfo = EconomyManager.Instance.GetPowerUpInfo(skillId);
                // Values are fetched for the hero's Rank, which serves as the power-up level here.
                float[] powerUpValues = powerUpInfo.GetValuesAtLevel(_heroData.Rank);

                _skillsName[skillIndex].text = TextsInGameData.Instance.GetHeroPowerUpName(skillId);

                // Each listed power-up fills its own placeholders. An id not listed leaves the
                // description text unchanged.
                switch ((PowerupManager.PowerupList)skillId)
                {
                    case PowerupManager.PowerupList.METEOR_POWERUP:
                        // Each value becomes an unsigned number with two decimals: -0.1567 × 10000
                        // rounds to -1567, divided by 100 gives -15.67, and it is shown as 15.67.
                        float meteorDiscoveryPercentage = Mathf.Abs(Mathf.RoundToInt(powerUpValues[(int)PowerupManager.MeteorPowerupValuesTypes.MEG_THROW_PERCENTAGE] * 100 * 100) / 100f);
                        float meteorErraticDiscoveryPercentage = Mathf.Abs(Mathf.RoundToInt(powerUpValues[(int)PowerupManager.MeteorPowerupValuesTypes.MEG_THROW_ERRATIC_PERCENTAGE] * 100 * 100) / 100f);
                        _skillsDescription[skillIndex].text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpInfo.Id),
                                                                            meteorDiscoveryPercentage,
                                                                            meteorErraticDiscoveryPercentage);
                        break;
                    case PowerupManager.PowerupList.POND_POISON_POWERUP:
                        float pondPoisonDamage = Mathf.Abs(Mathf.RoundToInt(powerUpValues[(int)PowerupManager.PondPoisonPowerupValuesTypes.DAMAGE_PERCENTAGE] * 100 * 100) / 100f);
                        float pondPoisonDamageErratic = Mathf.Abs(Mathf.RoundToInt(powerUpValues[(int)PowerupManager.PondPoisonPowerupValuesTypes.DAMAGE_ERRATIC_PERCENTAGE] * 100 * 100) / 100f);
                        _skillsDescription[skillIndex].text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpInfo.Id),
                                                                            pondPoisonDamage,
                                                                            pondPoisonDamageErratic);
                        break;
                    case PowerupManager.PowerupList.DIVINE_HEALING_POWERUP:
                        float divineHealingDiscovery = Mathf.Abs(Mathf.RoundToInt(powerUpValues[(int)PowerupManager.DivineHealingPowerupValuesTypes.HP_PERECENTAGE] * 100 * 100) / 100f);
                        _skillsDescription[skillIndex].text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpInfo.Id),
                                                                            divineHealingDiscovery);
                        break;
                    case PowerupManager.PowerupList.RESURRECTION_POWERUP:
                        // The duration goes through the same ×10000, round, ÷100 and
                        // absolute-value steps as the percentage cases.
                        float resurectionDiscovery = Mathf.Abs(Mathf.RoundToInt(powerUpValues[(int)PowerupManager.ResurrectionPowerupValuesTypes.DURATION] * 100 * 100) / 100f);
                        _skillsDescription[skillIndex].text = string.Format(TextsInGameData.Instance.GetHeroPowerUpDescription(powerUpInfo.Id),
                                                                            resurectionDiscovery);
                        break;
                }
            }
            else
            {
                DocBehaviourModifier heroBehaviourModifier = EconomyManager.Instance.GetBehaviourModifiers(skillId);
                int behaviourSkillIndex = (int)BehaviourModifiersManager.Instance.GetIndexSkillByName(heroBehaviourModifier.Type);

                _skillsName[skillIndex].text = TextsInGameData.Instance.GetHeroSkillName(behaviourSkillIndex);
                // ValueFunctionals is indexed by Rank and converted as in the power-up cases, so
                // 0.25 shows as 25.
                float value = Mathf.Abs(Mathf.RoundToInt(heroBehaviourModifier.ValueFunctionals[_heroData.Rank] * 100 * 100) / 100f);

                _skillsDescription[skillIndex].text = string.Format(TextsInGameData.Instance.GetHeroSkillDescription(behaviourSkillIndex), value);
            }
        }
        #endregion
    }
}
