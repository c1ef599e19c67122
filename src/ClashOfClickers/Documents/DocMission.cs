/*
 * Mission definition: id and type, a restriction type with string parameters, the stage needed to
 * start, ranges for the target and reward amounts, and chest mission points.
 */
using System.Collections.Generic;

namespace ClashOfClickers.Documents
{
	public class DocMission 
	{
		public string Id { get; set; }
		public string Type { get; set; }

		public string RestrictionType { get; set; }
		public List<string> RestrictionParameters { get; set; }

        public int MinStageReachedToStartMission { get; set; }
        
        public NumericRange TargetAmountRange { get; set; }

		public string RewardType { get; set; }
		public NumericRange RewardAmountRange { get; set; }
        public int ChestMissionPoints { get; set; }
    }
}
