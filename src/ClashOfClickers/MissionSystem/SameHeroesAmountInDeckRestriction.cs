/*
 * Checks how many heroes of one type the deck or the collection holds. A required amount N above 1
 * means some type must appear at least N times. N equal to 1 means every deck hero must have a
 * different type. Both checks reuse one dictionary of counts per type, so calls share state and
 * are not reentrant.
 */
using System;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.MissionSystem
{
    public class SameHeroesAmountInDeckRestriction : Restriction
    {
        Dictionary<int, int> _heroeTypesInDeck;
        int _heroesAmountRequired;

        public SameHeroesAmountInDeckRestriction(List<string> parameters)
            : base(parameters)
        {
            _heroesAmountRequired = Int32.Parse(parameters[0]);
            _heroeTypesInDeck = new Dictionary<int, int>();
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            // Counts are rebuilt on each call, because the dictionary persists between calls.
            _heroeTypesInDeck.Clear();

            foreach (int heroIndex in Singleton<UserManager>.Instance.IdsDeckPlayerHeroes)
            {
                if (heroIndex < 0)
                {
                    continue;
                }

                int playerHeroType = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(heroIndex).Type;
                AddHeroTypeToDictionary(playerHeroType);

                // Stops as soon as any type reaches N; for N of 2, a deck of types 3, 5, 3 passes
                // at the third hero.
                if (_heroesAmountRequired > 1 && _heroeTypesInDeck[playerHeroType] >= _heroesAmountRequired)
                {
                    //completed
                    return true;
                }
            }
            // For N of 1, distinct types must equal the deck array's length, negative slots
            // included; types 3, 5 and 7 over three slots pass, but one empty slot fails.
            return _heroesAmountRequired == 1 && _heroeTypesInDeck.Count == Singleton<UserManager>.Instance.IdsDeckPlayerHeroes.Length;
        }

        /// <summary>
        /// Counts owned heroes by type, with the same N rules as the deck check.
        /// </summary>
        public override bool CanBeCompletedByPlayer()
        {
            _heroeTypesInDeck.Clear();
            // The same counting runs over every owned hero instead of the deck.
            Dictionary<int, HeroData>.Enumerator heroeData = Singleton<ClashOfClickers.Managers.UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (heroeData.MoveNext())
            {
                AddHeroTypeToDictionary((int)heroeData.Current.Value.Type);

                if (_heroesAmountRequired > 1)
                {
                    if (_heroeTypesInDeck[(int)heroeData.Current.Value.Type] >= _heroesAmountRequired)
                    {
                        return true;
                    }
                }
            }
            // For N of 1, owning at least as many distinct types as the deck has slots is enough.
            return _heroesAmountRequired == 1 && _heroeTypesInDeck.Count >= Singleton<UserManager>.Instance.IdsDeckPlayerHeroes.Length;

        }

        /// <summary>
        /// Increments the count for a type, starting it at 1 when first seen.
        /// </summary>
        private void AddHeroTypeToDictionary(int heroType)
        {
            if (_heroeTypesInDeck.ContainsKey(heroType))
            {
                _heroeTypesInDeck[heroType] += 1;
            }
            else
            {
                _heroeTypesInDeck[heroType] = 1;
            }
        }
    }
}
