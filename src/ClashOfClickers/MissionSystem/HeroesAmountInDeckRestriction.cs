/*
 * Ties a mission event to the number of ally heroes in the deck.
 */
using System;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;

namespace ClashOfClickers.MissionSystem
{
    public class HeroesAmountInDeckRestriction : Restriction
    {
        int _heroesAmountRequired;

        public HeroesAmountInDeckRestriction(List<string> parameters)
            : base(parameters)
        {
            _heroesAmountRequired = Int32.Parse(parameters[0]);
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            // Requires exactly the configured count; a deck with more heroes than required fails
            // too.
            return _heroesAmountRequired == Singleton<UserManager>.Instance.GetAllyHeroesInDeckCount();
        }

        public override bool CanBeCompletedByPlayer()
        {
            // The mission is reachable once the player owns at least that many heroes, even if
            // they are not all in the deck.
            return _heroesAmountRequired <= Singleton<ClashOfClickers.Managers.UserManager>.Instance.GetAllyHeroDataCount();
        }
    }
}
