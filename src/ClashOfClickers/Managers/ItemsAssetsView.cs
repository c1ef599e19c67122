/*
 * Looks up display assets for inventory items. Rarity tiers map to background colors, and each
 * inventory item identifier maps to a sprite, all read from fields assigned in the Unity
 * Inspector. Callers pass a BackgroundColor tier or a UserInventory.Items value and get back the
 * matching asset. The class holds no state beyond those serialized fields and never writes them at
 * runtime, so its methods can be called in any order once the component is loaded. The static
 * import of User lets UserInventory resolve without qualification.
 */
using static ClashOfClickers.Documents.User;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// A MonoBehaviour, so its colors and sprites are set on a scene or prefab instance, and
    /// callers work through a reference to that component.
    /// </summary>
    public class ItemsAssetsView : MonoBehaviour
    {
        /// <summary>
        /// Nothing in this class writes these colors; their values come only from what the
        /// Inspector serialized.
        /// </summary>
        [Header("Background Colors")]
        [SerializeField] private Color COMMON;
        [SerializeField] private Color RARE;
        [SerializeField] private Color VERY_RARE;
        /// <summary>
        /// The plain item background has no property of its own and is reached only through
        /// GetItemBackgroundColor.
        /// </summary>
        [SerializeField] private Color ITEM;
        /// <summary>
        /// Each getter returns a copy of the stored struct, so changing the returned Color leaves
        /// the serialized value untouched.
        /// </summary>
        public Color COMMONCOLOR { get { return COMMON; } }
        public Color RARECOLOR { get { return RARE; } }
        public Color VERYRARECOLOR { get { return VERY_RARE; } }

        /// <summary>
        /// Each sprite field is named exactly like the UserInventory.Items member that
        /// GetItemSprite maps to it, and a field left unassigned in the Inspector leaves that item
        /// with no sprite.
        /// </summary>
        [Header("Sprites")]
        [SerializeField] private Sprite INGOT_GOLD;
        [SerializeField] private Sprite INGOT_SILVER;
        [SerializeField] private Sprite INGOT_BRONCE;
        [SerializeField] private Sprite INGOT_IRON;
        [SerializeField] private Sprite INGOT_STEEL;
        [SerializeField] private Sprite SKIN_PIG;
        [SerializeField] private Sprite SKIN_WILD_PIG;
        [SerializeField] private Sprite SKIN_GOLDEN_WILD_PIG;
        [SerializeField] private Sprite SKIN_WOLF;
        [SerializeField] private Sprite SKIN_BEAR;
        [SerializeField] private Sprite SKIN_DEER;
        [SerializeField] private Sprite BRACELET_LEATHER;
        [SerializeField] private Sprite BRACELET_METAL;
        [SerializeField] private Sprite BRACELET_BEJEWELLED;
        [SerializeField] private Sprite RING_METAL;
        [SerializeField] private Sprite RING_BEJEWELLED;
        [SerializeField] private Sprite RING_GOLD;
        [SerializeField] private Sprite CAPE_NORMAL;
        [SerializeField] private Sprite CAPE_SNUG;
        [SerializeField] private Sprite CAPE_FEATHERS;
        [SerializeField] private Sprite STONE_RUNES_NORMAL;
        [SerializeField] private Sprite STONE_RUNES_MAGIC;
        [SerializeField] private Sprite STONE_RUNES_SACRED;
        [SerializeField] private Sprite STONE_RUNES_FIRE;
        [SerializeField] private Sprite STONE_RUNES_ICE;
        [SerializeField] private Sprite SPEAR_NORMAL;
        [SerializeField] private Sprite SPEAR_MAGIC;
        [SerializeField] private Sprite AXE_NORMAL;
        [SerializeField] private Sprite AXE_HEAVY;
        [SerializeField] private Sprite AXE_DECORATED;
        [SerializeField] private Sprite PLATE_FRUIT;
        [SerializeField] private Sprite PLATE_PIG;
        [SerializeField] private Sprite SWORD_FIRE;
        [SerializeField] private Sprite CROWN_ICE;
        [SerializeField] private Sprite CLOTH_RED;
        [SerializeField] private Sprite CLOTH_GREEN;
        [SerializeField] private Sprite CLOTH_PURPLE;
        [SerializeField] private Sprite CLOTH_WHITE;
        [SerializeField] private Sprite CLOTH_GOLDEN;
        [SerializeField] private Sprite HELMET_PAN;
        [SerializeField] private Sprite HELMET_WOOD;
        [SerializeField] private Sprite HELMET_METAL;
        [SerializeField] private Sprite HELMET_WINGED;
        [SerializeField] private Sprite FEATHERS_CROW;
        [SerializeField] private Sprite FEATHERS_EAGLE;
        [SerializeField] private Sprite NECKLACE_LEATHER;
        [SerializeField] private Sprite NECKLACE_METAL;
        [SerializeField] private Sprite NECKLACE_GOLD;
        [SerializeField] private Sprite MEAT_CHICKEN;
        [SerializeField] private Sprite MEAT_BONE;
        [SerializeField] private Sprite BARREL_SMALL;
        [SerializeField] private Sprite BARREL_BIG;
        [SerializeField] private Sprite LEATHER_SMALL;
        [SerializeField] private Sprite LEATHER_BIG;
        [SerializeField] private Sprite BOOTS_SIMPLE;
        [SerializeField] private Sprite BOOTS_GOOD;
        [SerializeField] private Sprite BOOTS_ENFORCED;
        [SerializeField] private Sprite INK_BLACK;
        [SerializeField] private Sprite INK_RED;
        [SerializeField] private Sprite INK_PURPLE;
        [SerializeField] private Sprite CHEST_SMALL;
        [SerializeField] private Sprite CHEST_BIG;
        [SerializeField] private Sprite CHEST_ARMORED;
        [SerializeField] private Sprite HORN_GLASS;
        [SerializeField] private Sprite HORN_JUG;
        
        /// <summary>
        /// Rarity tiers accepted by GetCollectibleBackgroundColor; with no explicit values they
        /// number 0, 1 and 2 in declaration order, which matters if a tier is ever stored or cast
        /// as an int.
        /// </summary>
        public enum BackgroundColor
        {
            COMMON, RARE, VERY_RARE
        }

        /// <summary>
        /// For the three named tiers, the result equals COMMONCOLOR, RARECOLOR or VERYRARECOLOR,
        /// since it goes through those same getters.
        /// </summary>
        public Color GetCollectibleBackgroundColor(BackgroundColor color)
        {
            // Switching on the enum, rather than indexing an array, keeps the tier-to-color
            // mapping independent of the enum's numeric order.
            switch (color)
            {
                case BackgroundColor.COMMON: return COMMONCOLOR;
                case BackgroundColor.RARE: return RARECOLOR;
                case BackgroundColor.VERY_RARE: return VERYRARECOLOR;
                // Reached only when an int outside 0 to 2 is cast to BackgroundColor; it returns
                // white instead of throwing, so a bad tier shows as a white background rather than
                // an error.
                default: return Color.white;
            }
        }
        
        /// <summary>
        /// Non-collectible items share this single color regardless of rarity, unlike the tiered
        /// lookup above.
        /// </summary>
        public Color GetItemBackgroundColor()
        {
            return ITEM;
        }

        /// <summary>
        /// Maps an inventory item to its sprite with one case per field, and every sprite field
        /// above has a matching case; adding an item means adding both a field and a case, or the
        /// item falls through to null.
        /// </summary>
        public Sprite GetItemSprite(UserInventory.Items item)
        {
            // The switch does not depend on the numeric values of Items, so reordering that enum
            // does not change which sprite an item gets.
            switch (item)
            {
                // Each case returns the field with the enum member's name, for example
                // Items.RING_GOLD gives the RING_GOLD field; this pairing is kept by hand, so a
                // case naming a different field would still compile.
                case UserInventory.Items.INGOT_GOLD: return INGOT_GOLD;
                case UserInventory.Items.INGOT_SILVER: return INGOT_SILVER;
                case UserInventory.Items.INGOT_BRONCE: return INGOT_BRONCE;
                case UserInventory.Items.INGOT_IRON: return INGOT_IRON;
                case UserInventory.Items.INGOT_STEEL: return INGOT_STEEL;
                case UserInventory.Items.SKIN_PIG: return SKIN_PIG;
                case UserInventory.Items.SKIN_WILD_PIG: return SKIN_WILD_PIG;
                case UserInventory.Items.SKIN_GOLDEN_WILD_PIG: return SKIN_GOLDEN_WILD_PIG;
                case UserInventory.Items.SKIN_WOLF: return SKIN_WOLF;
                case UserInventory.Items.SKIN_BEAR: return SKIN_BEAR;
                case UserInventory.Items.SKIN_DEER: return SKIN_DEER;
                case UserInventory.Items.BRACELET_LEATHER: return BRACELET_LEATHER;
                case UserInventory.Items.BRACELET_METAL: return BRACELET_METAL;
                case UserInventory.Items.BRACELET_BEJEWELLED: return BRACELET_BEJEWELLED;
                case UserInventory.Items.RING_METAL: return RING_METAL;
                case UserInventory.Items.RING_BEJEWELLED: return RING_BEJEWELLED;
                case UserInventory.Items.RING_GOLD: return RING_GOLD;
                case UserInventory.Items.CAPE_NORMAL: return CAPE_NORMAL;
                case UserInventory.Items.CAPE_SNUG: return CAPE_SNUG;
                case UserInventory.Items.CAPE_FEATHERS: return CAPE_FEATHERS;
                case UserInventory.Items.STONE_RUNES_NORMAL: return STONE_RUNES_NORMAL;
                case UserInventory.Items.STONE_RUNES_MAGIC: return STONE_RUNES_MAGIC;
                case UserInventory.Items.STONE_RUNES_SACRED: return STONE_RUNES_SACRED;
                case UserInventory.Items.STONE_RUNES_FIRE: return STONE_RUNES_FIRE;
                case UserInventory.Items.STONE_RUNES_ICE: return STONE_RUNES_ICE;
                case UserInventory.Items.SPEAR_NORMAL: return SPEAR_NORMAL;
                case UserInventory.Items.SPEAR_MAGIC: return SPEAR_MAGIC;
                case UserInventory.Items.AXE_NORMAL: return AXE_NORMAL;
                case UserInventory.Items.AXE_HEAVY: return AXE_HEAVY;
                case UserInventory.Items.AXE_DECORATED: return AXE_DECORATED;
                case UserInventory.Items.PLATE_FRUIT: return PLATE_FRUIT;
                case UserInventory.Items.PLATE_PIG: return PLATE_PIG;
                case UserInventory.Items.SWORD_FIRE: return SWORD_FIRE;
                case UserInventory.Items.CROWN_ICE: return CROWN_ICE;
                case UserInventory.Items.CLOTH_RED: return CLOTH_RED;
                case UserInventory.Items.CLOTH_GREEN: return CLOTH_GREEN;
                case UserInventory.Items.CLOTH_PURPLE: return CLOTH_PURPLE;
                case UserInventory.Items.CLOTH_WHITE: return CLOTH_WHITE;
                case UserInventory.Items.CLOTH_GOLDEN: return CLOTH_GOLDEN;
                case UserInventory.Items.HELMET_PAN: return HELMET_PAN;
                case UserInventory.Items.HELMET_WOOD: return HELMET_WOOD;
                case UserInventory.Items.HELMET_METAL: return HELMET_METAL;
                case UserInventory.Items.HELMET_WINGED: return HELMET_WINGED;
                case UserInventory.Items.FEATHERS_CROW: return FEATHERS_CROW;
                case UserInventory.Items.FEATHERS_EAGLE: return FEATHERS_EAGLE;
                case UserInventory.Items.NECKLACE_LEATHER: return NECKLACE_LEATHER;
                case UserInventory.Items.NECKLACE_METAL: return NECKLACE_METAL;
                case UserInventory.Items.NECKLACE_GOLD: return NECKLACE_GOLD;
                case UserInventory.Items.MEAT_CHICKEN: return MEAT_CHICKEN;
                case UserInventory.Items.MEAT_BONE: return MEAT_BONE;
                case UserInventory.Items.BARREL_SMALL: return BARREL_SMALL;
                case UserInventory.Items.BARREL_BIG: return BARREL_BIG;
                case UserInventory.Items.LEATHER_SMALL: return LEATHER_SMALL;
                case UserInventory.Items.LEATHER_BIG: return LEATHER_BIG;
                case UserInventory.Items.BOOTS_SIMPLE: return BOOTS_SIMPLE;
                case UserInventory.Items.BOOTS_GOOD: return BOOTS_GOOD;
                case UserInventory.Items.BOOTS_ENFORCED: return BOOTS_ENFORCED;
                case UserInventory.Items.INK_BLACK: return INK_BLACK;
                case UserInventory.Items.INK_RED: return INK_RED;
                case UserInventory.Items.INK_PURPLE: return INK_PURPLE;
                case UserInventory.Items.CHEST_SMALL: return CHEST_SMALL;
                case UserInventory.Items.CHEST_BIG: return CHEST_BIG;
                case UserInventory.Items.CHEST_ARMORED: return CHEST_ARMORED;
                case UserInventory.Items.HORN_GLASS: return HORN_GLASS;
                case UserInventory.Items.HORN_JUG: return HORN_JUG;
                // Covers Items members that have no case and values cast from out-of-range ints;
                // callers must handle null here, which is also what they get for a listed item
                // whose sprite is unassigned.
                default: return null;
            }
        }
    }
}
