/*
 * Serializable record for one gem shop entry: an id, a CocDouble quantity, gem-deal timers and
 * extra percent, and hero-deal settings, each deal switched by its own flag.
 */
using System;
namespace ClashOfClickers.Documents
{
	[Serializable]
	public class DocShopGems
	{
		public int Id { get; set; }
		public CocDouble Quantity { get; set; }
		public bool DealGemEnabled { get; set; }
		public int DealGemDurationTime { get; set; }
		public int DealGemWaitTimeFirstTime { get; set; }
		public int DealGemWaitTime { get; set; }
		public float DealGemExtraGemsPercent { get; set; }
		public bool DealHeroEnabled { get; set; }
		public int DealHeroIndexHero { get; set; }
		public int DealHeroCopiesHero { get; set; }
		public int DealHeroRarity { get; set; }
	}
}
