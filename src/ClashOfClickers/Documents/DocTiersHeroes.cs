/*
 * Nested hero stat tables: a rank holds a list of tiers, and each tier holds a list of level rows
 * with health, damage, revive and add-life values.
 */
using System.Collections.Generic;

namespace ClashOfClickers.Documents
{
	public class DocRankHeroes
	{
		/// <summary>
		/// Created empty in the constructor so Add works at once, but as a public field a caller
		/// can still replace it, even with null.
		/// </summary>
		public List<DocTiersHeroes> TiersPerRank;

		public DocRankHeroes()
		{
			TiersPerRank = new List<DocTiersHeroes>();
		}
	}

	public class DocTiersHeroes
	{
		public List<DocTierLevel> LevelsPerTier;


		public DocTiersHeroes()
		{
			LevelsPerTier = new List<DocTierLevel>();
		}
	}
	
	public class DocTierLevel
	{
		public int Level { get; set; }
		public float Health { get; set; }
		public float Damage { get; set; }
		public float TimeRevive { get; set; }
		public float TimeAddLife { get; set; }
		public int ApplesRevive { get; set; }
	}
}
