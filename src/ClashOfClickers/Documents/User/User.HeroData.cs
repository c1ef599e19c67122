using System;
using ClashOfClickers.Managers;
using Newtonsoft.Json;

namespace ClashOfClickers.Documents
{
    public partial class User
    {
        /// <summary>
        /// Saved state of one hero, owned (AllyHeroes, keyed by Id) or faced at the current stage
        /// (EnemyHeroes). Not the prefab map PoolManager.HeroData.
        /// </summary>
        public class HeroData
        {
            public int Id;
            public PoolManager.HeroType Type;
            public int Rank;
            public int Level;
            public CocDouble ExperiencePoints = new CocDouble();

            /// <summary>
            /// Life as a fraction: 1 is full health, 0 or less is dead.
            /// </summary>
            public float Hp;

            public DateTime DeadDate;
            public DateTime AddLifeDate;
            public int NumBattlesBeforeDead;
            public int RankWhenDied;
            public int LevelWhenDied;

            /// <summary>
            /// False until the player has looked at the hero, which keeps its new-hero notice on.
            /// </summary>
            public bool Seen;

            /// <summary>
            /// Read from Hp, so it is never stored apart from it.
            /// </summary>
            [JsonIgnore]
            public bool IsAlive
            {
                get { return Hp > 0f; }
            }

            /// <summary>
            /// A copy that can be changed (simulated level-ups, merges) without touching the saved
            /// hero; the experience points are copied too, not shared.
            /// </summary>
            public HeroData DuplicateHero()
            {
                HeroData copy = (HeroData)MemberwiseClone();
                copy.ExperiencePoints = new CocDouble(ExperiencePoints);
                return copy;
            }
        }
    }
}
