/*
 * Skill upgrade requisites per hero, rarity and skill; nothing here ties the two arrays' lengths
 * together.
 */
namespace ClashOfClickers.Documents
{
	public class DocSkillsUpgradeRequisites
	{
		public int HeroId { get; set; }
		public int HeroRarity { get; set; }
		public int Skill { get; set; }
		public string[] CollectableItems { get; set; }
		public int[] Amounts { get; set; }
	}
}
