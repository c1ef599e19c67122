/*
 * Passes any mission event while the player's current deck holds at least one hero of a configured
 * type. The event itself is ignored, so the result depends only on the deck at the moment of
 * checking.
 */
using System;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;

namespace ClashOfClickers.MissionSystem
{
    public class HeroTypeInDeckRestriction : Restriction
    {
        private PoolManager.HeroType _targetHeroType;

        public HeroTypeInDeckRestriction(List<string> parameters)
            : base(parameters)
        {
            // Enum.Parse is case-sensitive here and throws when the parameter is not a HeroType
            // name, so a bad mission definition fails at construction.
            _targetHeroType = (PoolManager.HeroType)Enum.Parse(typeof(PoolManager.HeroType), parameters[0]);
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            foreach (int heroIndex in Singleton<UserManager>.Instance.IdsDeckPlayerHeroes)
            {
                // Negative entries in the deck ID array are skipped rather than looked up.
                if (heroIndex < 0)
                {
                    continue;
                }

                PoolManager.HeroType playerHeroType = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroIndex).Type;
                if (playerHeroType == _targetHeroType)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
