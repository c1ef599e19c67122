/*
 * Serializable shop section row: a string id and an integer position.
 */
using System;

namespace ClashOfClickers.Documents
{
	[Serializable]
	public class DocShopSection
	{
		public string Id { get; set; }
		public int Position { get; set; }
	}
}
