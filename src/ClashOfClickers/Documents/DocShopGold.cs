/*
 * Serializable gold shop row: id, float quantity factor, CocDouble price.
 */
using System;

namespace ClashOfClickers.Documents
{
	[Serializable]
	public class DocShopGold
	{
		public int Id { get; set; }
		public float QuantityFactor { get; set; }
		public CocDouble Price { get; set; }
	}
}
