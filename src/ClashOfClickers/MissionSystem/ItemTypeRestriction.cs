/*
 * Passes a mission event only when its ObjectType argument equals the configured object type.
 */
using System;
using System.Collections.Generic;

namespace ClashOfClickers.MissionSystem
{
    public class ItemTypeRestriction : Restriction
    {
        string _objectType;

        public ItemTypeRestriction(List<string> parameters)
            : base(parameters)
        {
            _objectType = parameters[0];
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            // A non-string argument becomes null through `as` and fails the comparison.
            return _objectType.Equals(eventArgs.Arguments["ObjectType"] as string);
        }
    }
}
