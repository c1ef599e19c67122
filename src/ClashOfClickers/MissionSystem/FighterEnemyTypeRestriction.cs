/*
 * Decides whether the fighter in a mission event matches a wanted enemy kind and, optionally, a
 * wanted class. The first parameter must be exactly HeroArgument or UnitArgument. The optional
 * second parameter is compared against a class name derived from the fighter's archetype.
 */
using System;
using System.Collections.Generic;

namespace ClashOfClickers.MissionSystem
{
    public class FighterEnemyTypeRestriction : Restriction
    {
        string _unitType;
        string _unitClass;

        const string HeroArgument = "Heroe";
        const string UnitArgument = "Unidad";

        const string StrengthClass = "Fuerza";
        const string AgilityClass = "Agilidad";
        const string DefenseClass = "Defensa";

        public FighterEnemyTypeRestriction(List<string> parameters)
            : base(parameters)
        {
            _unitType = parameters[0];
            // A missing or empty class parameter accepts any archetype.
            _unitClass = parameters.Count > 1 ? parameters[1] : null;
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            Fighter fighterKilled = eventArgs.Arguments["Fighter"] as Fighter;

            // Any other first parameter, or a fighter of the other kind or a null fighter, fails
            // every event.
            if (!((_unitType == HeroArgument && fighterKilled is HeroEnemy) || (_unitType == UnitArgument && fighterKilled is WarriorEnemy)))
            {
                //not this type of restriction
                return false;
            }
            return string.IsNullOrEmpty(_unitClass) || _unitClass.Equals(GetArquetypeNameOf(fighterKilled));
        }

        /// <summary>
        /// Maps archetype A, B and C to the Defensa, Agilidad and Strength-class strings. Any other
        /// archetype gives null, which never equals a non-empty class filter.
        /// </summary>
        private string GetArquetypeNameOf(Fighter fighter)
        {
            switch (fighter.Arquetype)
            {
                case Fighter.FighterArquetype.A:
                    return DefenseClass;
                case Fighter.FighterArquetype.B:
                    return AgilityClass;
                case Fighter.FighterArquetype.C:
                    return StrengthClass;
            }
            return null;
        }
    }
}
