/*
 * Passes power-up events whose PowerUpType argument, as text, equals the configured type.
 */
using System;
using System.Collections.Generic;

namespace ClashOfClickers.MissionSystem
{
	public class PowerUpTypeRestriction : Restriction
	{
		string _objectType;

		public PowerUpTypeRestriction(List<string> parameters)
			: base(parameters)
		{
			_objectType = parameters[0];
		}

		public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
		{
			// ToString lets the argument be an enum or a string; an enum is compared by its member
			// name.
			return _objectType.Equals(eventArgs.Arguments["PowerUpType"].ToString());
		}
	}
}
