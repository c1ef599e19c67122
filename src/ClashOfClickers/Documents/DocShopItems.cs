/*
 * Serializable shop item row with base quantity, price and name, plus a deal that has its own
 * price and quantity and separate first-time and repeat wait times.
 */
using System;

namespace ClashOfClickers.Documents
{
	[Serializable]
	public class DocShopItems
	{
		public int Id { get; set; }
		public int Quantity { get; set; }
		public CocDouble Price { get; set; }
		public string Name { get; set; }
		public bool DealEnabled { get; set; }
		public int DealDurationTime { get; set; }
		public int DealWaitTime { get; set; }
		public int DealWaitTimeFirstTime { get; set; }
		public CocDouble DealPrice { get; set; }
		public int DealQuantity { get; set; }
	}
}
