using System;

namespace ClashOfClickers.Documents
{
    /// <summary>
    /// A booster ("Boosters" sheet): its kind, the bonus it adds while active and for how long.
    /// </summary>
    public class DocBooster
    {
        /// <summary>
        /// The booster kinds; the sheet's Type column holds one of these names, and the booster ids
        /// follow this order.
        /// </summary>
        public enum EnumType
        {
            ExtraComboGeneration,
            ExtraSwipeGeneration,
            ExtraHeroCards,
            ExtraBattleReward,
            ExtraOfflineEarnings,
        }

        public int Id { get; set; }
        public string Type { get; set; }
        public float BonusValue { get; set; }
        public float DurationInMinutes { get; set; }

        /// <summary>
        /// Type read as an EnumType; a name that is not one of them throws.
        /// </summary>
        public EnumType GetBoosterType()
        {
            return (EnumType)Enum.Parse(typeof(EnumType), Type);
        }
    }
}
