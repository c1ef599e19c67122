/*
 * Data record tying one hero to another through a modifier id, powerup name and values.
 */
namespace ClashOfClickers.Documents
{
	public class DocHeroesAffinity
	{
		public int HeroId { get; set; }
		public int AffinityWith { get; set; }
		public int ModifierId { get; set; }
		public string PowerUpName { get; set; }
		public float[] Values { get; set; }
	}
}
