/*
 * Links mission events to one upgrade index and reports that mission as reachable only once that
 * upgrade is discovered.
 */
using System.Collections.Generic;
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.MissionSystem
{
	public class UpgradeIndexRestriction : Restriction
	{
		private int _upgradeIndex;

		public UpgradeIndexRestriction(List<string> parameters)
			: base(parameters)
		{
			_upgradeIndex = int.Parse(parameters[0]);
		}

		public override bool EventMeetsRestriction(Mission.EventArgs eventArgs)
		{
			// The event's UpgradeIndex argument must hold a boxed int for this cast.
			return _upgradeIndex == (int)eventArgs.Arguments["UpgradeIndex"];
		}

		public override bool CanBeCompletedByPlayer ()
		{
			// The configured index is used directly as a position in the user's upgrade list.
			DataSingleUpgradeResources dataUpgrade = Singleton<UserManager>.Instance.UpgradeResources.DataUpgradeResourcesList[_upgradeIndex];
			return dataUpgrade.Discovered;
		}

	}
}
