/*
 * Keeps how many of each ascend item the player owns, as one int field per item, next to an Items
 * enum whose numeric values are the item indices that ascend-item chest rewards store in SubType.
 * The 65 enum values and the 65 count fields are listed in the same order, so the nth field holds
 * the count of the nth item. A new profile gets a fresh inventory, so every count starts at 0.
 */
namespace ClashOfClickers.Documents
{
    public partial class User
    {
        /// <summary>
        /// Counts of the ascend items (collectibles) the player owns, one field per item, plus the
        /// running total that UserManager keeps beside them.
        /// </summary>
        public class UserInventory
        {
            /// <summary>
            /// One value per collectible: the value is the row index in the "Collectibles" sheet
            /// and the names are the strings the "HeroesAscendRequisites" sheet lists, so neither
            /// the order nor the spelling may change.
            /// </summary>
            public enum Items
            {
                /// <summary>
                /// Values count from 0 in declaration order, so INGOT_GOLD is 0, MEAT_BONE is 49
                /// and HORN_JUG is 64, the 65th row of the sheet.
                /// </summary>
                INGOT_GOLD,
                INGOT_SILVER,
                INGOT_BRONCE,
                INGOT_IRON,
                INGOT_STEEL,
                SKIN_PIG,
                SKIN_WILD_PIG,
                SKIN_GOLDEN_WILD_PIG,
                SKIN_WOLF,
                SKIN_BEAR,
                SKIN_DEER,
                BRACELET_LEATHER,
                BRACELET_METAL,
                BRACELET_BEJEWELLED,
                RING_METAL,
                RING_BEJEWELLED,
                RING_GOLD,
                CAPE_NORMAL,
                CAPE_SNUG,
                CAPE_FEATHERS,
                STONE_RUNES_NORMAL,
                STONE_RUNES_MAGIC,
                STONE_RUNES_SACRED,
                STONE_RUNES_FIRE,
                STONE_RUNES_ICE,
                SPEAR_NORMAL,
                SPEAR_MAGIC,
                AXE_NORMAL,
                AXE_HEAVY,
                AXE_DECORATED,
                PLATE_FRUIT,
                PLATE_PIG,
                SWORD_FIRE,
                CROWN_ICE,
                CLOTH_RED,
                CLOTH_GREEN,
                CLOTH_PURPLE,
                CLOTH_WHITE,
                CLOTH_GOLDEN,
                HELMET_PAN,
                HELMET_WOOD,
                HELMET_METAL,
                HELMET_WINGED,
                FEATHERS_CROW,
                FEATHERS_EAGLE,
                NECKLACE_LEATHER,
                NECKLACE_METAL,
                NECKLACE_GOLD,
                MEAT_CHICKEN,
                MEAT_BONE,
                BARREL_SMALL,
                BARREL_BIG,
                LEATHER_SMALL,
                LEATHER_BIG,
                BOOTS_SIMPLE,
                BOOTS_GOOD,
                BOOTS_ENFORCED,
                INK_BLACK,
                INK_RED,
                INK_PURPLE,
                CHEST_SMALL,
                CHEST_BIG,
                CHEST_ARMORED,
                HORN_GLASS,
                /// <summary>
                /// A value added after HORN_JUG becomes 65 and leaves every existing index
                /// unchanged, while one inserted earlier would shift every later item to another
                /// sheet row and another saved index.
                /// </summary>
                HORN_JUG,
            }

            /// <summary>
            /// A separate plain field, so writing one of the counts below leaves it unchanged; it
            /// starts at 0 like the counts.
            /// </summary>
            public int TotalItems;

            /// <summary>
            /// Counts follow the enum order from here on, one field per item. As public fields of
            /// the saved User they go into the JSON under their own names, so renaming a field
            /// leaves the count saved under the old name unread.
            /// </summary>
            public int ingotGold;
            public int ingotSilver;
            public int ingotBronce;
            public int ingotIron;
            public int ingotSteel;
            public int skinPig;
            public int skinWildPig;
            public int skinGoldenWildPig;
            public int skinWolf;
            public int skinBear;
            public int skinDeer;
            public int braceletLeather;
            public int braceletMetal;
            public int braceletBejewelled;
            public int ringMetal;
            public int ringBejewelled;
            public int ringGold;
            public int capeNormal;
            public int capeSnug;
            public int capeFeathers;
            public int stoneRunesNormal;
            public int stoneRunesMagic;
            public int stoneRunesSacred;
            public int stoneRunesFire;
            public int stoneRunesIce;
            public int spearNormal;
            public int spearMagic;
            public int axeNormal;
            public int axeHeavy;
            public int axeDecorated;
            public int plateFruit;
            public int platePig;
            public int swordFire;
            public int crownIce;
            public int clothRed;
            public int clothGreen;
            public int clothPurple;
            public int clothWhite;
            public int clothGolden;
            public int helmetPan;
            public int helmetWood;
            public int helmetMetal;
            public int helmetWinged;
            public int feathersCrow;
            public int feathersEagle;
            public int necklaceLeather;
            public int necklaceMetal;
            public int necklaceGold;
            public int meatChicken;
            /// <summary>
            /// Holds the count for MEAT_BONE, value 49, which it matches by its position in the
            /// list and not by its spelling.
            /// </summary>
            public int metaBone;
            public int barrelSmall;
            public int barrelBig;
            public int leatherSmall;
            public int leatherBig;
            public int bootsSimple;
            public int bootsGood;
            public int bootsEnforced;
            public int inkBlack;
            public int inkRed;
            public int inkPurple;
            public int chestSmall;
            public int chestBig;
            public int chestArmored;
            public int hornGlass;
            /// <summary>
            /// The last count, for HORN_JUG (64); a new item's field goes after it to keep the
            /// positions matching.
            /// </summary>
            public int hornJug;
        }
    }
}
