/*
 * Serializable record giving the maximum rarity for the stage span from StageIni to StageEnd.
 */
namespace ClashOfClickers.Documents
{
	using System;

	[Serializable]
	public class DocHeroesRarity
	{
		public int StageIni { get; set; }
		public int StageEnd { get; set; }
		public int MaxRarity { get; set; }
	}
}
