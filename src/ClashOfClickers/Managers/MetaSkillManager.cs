/*
 * Manages the meta-skill tree, which is paid for with prestige points. Each skill's level is held
 * in UserManager.MetaSkillState: a negative value means not bought, and a non-negative value
 * indexes that skill's Prices and Values arrays from EconomyManager. A purchase checks the price
 * and the dependency, raises the level, spends the points and re-checks the SacredTree
 * achievement. Init hooks the global passive modifier computation so that every bought skill
 * applies its current value.
 */
namespace ClashOfClickers.Managers
{
    #region Using directives

    using TaldeNor.DesignPatterns;
    using PluginsTemplate.Managers;
    using System;
    using UnityEngine;
    #endregion

    public class MetaSkillManager : Singleton<MetaSkillManager>
    {
        #region Public Methods

        public void Init()
        {
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalPassiveModifiers -= OnComputeGlobalPassiveModifiersHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalPassiveModifiers += OnComputeGlobalPassiveModifiersHandler;
        }

        /// <summary>
        /// Returns -1 as a sentinel when either index is out of range, so callers test for a
        /// negative price instead of catching an exception. Example: with a 5-entry Prices array,
        /// level 5 gives -1, which is how a maxed skill shows up.
        /// </summary>
        public CocDouble GetMetaSkillPriceAtLevel(int metaSkillIndex, int level)
        {
            if (metaSkillIndex < 0 || 
                metaSkillIndex >= Singleton<EconomyManager>.Instance.GetMetaSkillsCount() || 
                level >= Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkillIndex).Prices.Length || 
                level < 0)
            {
                return new CocDouble(-1f, 0);
            }

            return Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkillIndex).Prices[level];
        }

        /// <summary>
        /// The next level is the current state plus one, so an unbought skill at -1 asks for
        /// Prices[0].
        /// </summary>
        public CocDouble GetMetaSkillPriceForNextLevel(int metaSkillIndex)
        {
            return GetMetaSkillPriceAtLevel(metaSkillIndex, Singleton<UserManager>.Instance.MetaSkillState[metaSkillIndex] + 1);
        }

        /// <summary>
        /// A skill whose dependency index is negative is always available. Otherwise its dependency
        /// must have been bought at some level.
        /// </summary>
        public bool IsMetaSkillAvailable(int metaSkillIndex)
        {
            int dependencyIndex = Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkillIndex).Dependency;

            if(dependencyIndex < 0)
                return true;

            return Singleton<UserManager>.Instance.MetaSkillState[dependencyIndex] >= 0;
        }

        /// <summary>
        /// The -1 sentinel is rejected first, so a maxed skill or an invalid index is never
        /// purchasable.
        /// </summary>
        public bool CanBuyMetaSkill(int metaSkillIndex)
        {
            CocDouble metaSkillPrice = GetMetaSkillPriceForNextLevel(metaSkillIndex);

            if (metaSkillPrice < 0d)
                return false;

            if (Singleton<UserManager>.Instance.PrestigePoints >= metaSkillPrice && IsMetaSkillAvailable(metaSkillIndex))
                return true;
            return false;
        }

        /// <summary>
        /// The price is read before the level is raised, because it depends on the current level.
        /// ComputeGlobalModifiers and the analytics event run after the increment, so both see the
        /// new level.
        /// </summary>
        public bool TryToBuyMetaSkill(int metaSkillIndex)
        {
            if (CanBuyMetaSkill(metaSkillIndex))
            {
                CocDouble metaSkillPrice = GetMetaSkillPriceForNextLevel(metaSkillIndex);

                Singleton<UserManager>.Instance.MetaSkillState[metaSkillIndex]++;

                Singleton<GameBuilderManager>.Instance.UpdatePrestigePoints(-metaSkillPrice, false);

                Singleton<LeaderboardAchievementsManager>.Instance.CheckAchievement(LeaderboardAchievementsManager.Achieve.SacredTree);

                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();

                Singleton<AnalyticsManager>.Instance.SendEventTreePoints(metaSkillPrice,
                    Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkillIndex).Values[Singleton<UserManager>.Instance.MetaSkillState[metaSkillIndex]], 
                    Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkillIndex).Type);

                return true;
            }
            return false;
        }

        public float GetSkillValueAtCurrentLevel(int metaSkill)
        {
            int currentLevel = Singleton<UserManager>.Instance.MetaSkillState[metaSkill];
            if (currentLevel < 0)
                return 0f; // not bought yet! Always return 0, because zero is the "do nothing" factor, so it's like the skill doesn't exists
            else
                return Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkill).Values[currentLevel];
        }

        public float GetSkillValueAtLevel(int metaSkill, int level)
        {
            if (level < 0)
                return 0f; // not bought yet! Always return 0, because zero is the "do nothing" factor, so it's like the skill doesn't exists
            else
                return Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkill).Values[level];
        }

        /// <summary>
        /// The top level is defined by the length of Values, not of Prices.
        /// </summary>
        public bool IsMetaSkillMaxed(int metaSkill)
        {
            return Singleton<UserManager>.Instance.MetaSkillState[metaSkill] == Singleton<EconomyManager>.Instance.GetMetaSkills(metaSkill).Values.Length - 1;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Applies each bought skill's current value, starting from GetFirstMetaSkillAfterPowerUps.
        /// Since that returns 0, every skill is scanned.
        /// </summary>
        void OnComputeGlobalPassiveModifiersHandler(BehaviourModifiersManager sender, System.EventArgs e)
        {
            for (int i = GetFirstMetaSkillAfterPowerUps(); i < Singleton<UserManager>.Instance.MetaSkillState.Count; ++i)
            {
                if (Singleton<UserManager>.Instance.MetaSkillState[i] >= 0)
                {
                    Singleton<BehaviourModifiersManager>.Instance.RunMetaSkill(Singleton<EconomyManager>.Instance.GetMetaSkills(i).Type, GetSkillValueAtCurrentLevel(i), true);
                }
            }
        }

        public int GetFirstMetaSkillAfterPowerUps()
        {
            return 0;
        }
        #endregion
    }
}
