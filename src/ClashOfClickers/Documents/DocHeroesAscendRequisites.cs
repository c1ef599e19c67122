/*
 * Data record listing collectable item names and amounts, in two separate arrays, for a hero and
 * rarity.
 */
namespace ClashOfClickers.Documents
{
    public class DocHeroesAscendRequisites
    {
        public int HeroId { get; set; }
        public int HeroRarity { get; set; }
        public string[] CollectableItems { get; set; }
        public int[] Amounts { get; set; }
    }
}
