/*
 * Base for mission restrictions built from string parameters. Each subclass parses its own
 * parameters and judges mission events.
 */
using System;
using System.Collections.Generic;

namespace ClashOfClickers.MissionSystem {

    public abstract class Restriction
    {
        /// <summary>
        /// Parameters are ignored here; each subclass reads them itself.
        /// </summary>
        public Restriction(List<string> parameters)
        {
        }

		public abstract bool EventMeetsRestriction(Mission.EventArgs eventArgs);

        /// <summary>
        /// Defaults to reachable; subclasses override it when the player's collection can make a
        /// mission impossible.
        /// </summary>
        public virtual bool CanBeCompletedByPlayer()
        {
            return true;
        }
    }
}
