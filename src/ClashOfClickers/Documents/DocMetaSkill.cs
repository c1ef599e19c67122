/*
 * Meta skill record with an id, type, dependency id, float values and CocDouble prices.
 */
namespace ClashOfClickers.Documents
{
	public class DocMetaSkill
	{
		public int Id { get; set; }
		public string Type { get; set; }
		public int Dependency { get; set; }

		public float[] Values { get; set; }
		public CocDouble[] Prices { get; set; }
	}
}
