/*
 * Filters orb-generation events by game state and, optionally, by generation type.
 */
using System.Collections.Generic;

namespace ClashOfClickers.MissionSystem
{
    public class OrbsGenerationTypeRestriction : Restriction
    {
        string _orbsGeneratioGameState;
        string _orbsGenerationType;

        public OrbsGenerationTypeRestriction(List<string> parameters)
            : base(parameters)
        {
            _orbsGeneratioGameState = parameters[0];
            // With no second parameter, any generation type passes once the game state matches.
            _orbsGenerationType = parameters.Count > 1 ? parameters[1] : null;
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            if (!_orbsGeneratioGameState.Equals(eventArgs.Arguments["GameState"] as string))
            {
                return false;
            }
            return _orbsGenerationType == null || _orbsGenerationType.Equals(eventArgs.Arguments["GenerationType"] as string);
        }
    }
}
