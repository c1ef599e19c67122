/*
 * Accepts every mission event; the parameter list is ignored.
 */
using System.Collections.Generic;

namespace ClashOfClickers.MissionSystem
{
    public class NoRestriction : Restriction
    {
        public NoRestriction(List<string> parameters) : base(parameters)
        {
        }

        public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
        {
            return true;
        }
    }
}
