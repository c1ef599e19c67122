/*
 * Checks whether the ally units reported by a mission event make up at least a configured share of
 * the ship's current strength. The first parameter names the event argument holding the unit
 * count, and the second is the minimum rate.
 */
using System;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.MissionSystem
{
    public class AllyUnitsRateRestriction : Restriction
    {
        string _allyUnitType;
        float _allyUnitsRate;

        public AllyUnitsRateRestriction(List<string> parameters)
            : base(parameters)
        {
            _allyUnitType = parameters[0];
            // Invariant culture makes a value such as "0.5" parse the same on every device locale.
            _allyUnitsRate = Single.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            // Float division: 3 units over strength 4 gives 0.75.
            float allyUnitsRateAchieved = (float)(int)eventArgs.Arguments[_allyUnitType] / Singleton<EconomyManager>.Instance.GetShipStrengthCurrentLevel();
            // A configured rate of 0 means "no allies", so it passes only when the achieved rate
            // is exactly 0; otherwise, with a rate of 0.5, 3 units over strength 4 passes.
            return _allyUnitsRate != 0 ? _allyUnitsRate <= allyUnitsRateAchieved : allyUnitsRateAchieved == 0;
        }
    }
}
