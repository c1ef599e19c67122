using System;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// Scene singleton holding the battle's tuning, set in the inspector: hit and death glows,
    /// troop spawn rhythm, the enemy AI's power-up triggers and the pond mask colour cycles.
    /// </summary>
    public class BattleData : Singleton<BattleData>
    {
        //DAMAGE GLOW
        public Color AllyDamageColor;
        public Color EnemyDamageColor;
        /// <summary>
        /// Glow amount over the normalized time of a damage flash.
        /// </summary>
        public AnimationCurve DamageColorCurve;
        /// <summary>
        /// Flash length of a hit from a hero; the heroes also play the hit FX only for this length.
        /// </summary>
        public float DamageFromHeroGlowSeconds;
        public float DamageFromUnitGlowSeconds;

        //HERO DEATH
        public Color GlowAnimationColor;
        public float GlowAnimationDelaySeconds;
        public float GlowAnimationSeconds;
        public float AlphaAnimationDelaySeconds;
        public float AlphaAnimationSeconds;

        //AUDIO
        /// <summary>
        /// Delay of a hero's attack sound.
        /// </summary>
        public float AudioDelay;

        //SPAWN
        /// <summary>
        /// Seconds between two troop groups; a group's spawns are spread over the same time.
        /// </summary>
        public float SpawnAllyGroupFrequency;
        public float SpawnEnemyGroupFrequency;
        public int AllyUnitsSpawnedPerGroup;
        public int EnemyUnitsSpawnedPerGroup;

        //ENEMY POWER-UPS
        public float MinSecondsBeforeUsePowerUp;
        public float MaxSecondsBeforeUsePowerUp;
        /// <summary>
        /// HP fraction (0..1) under which an enemy hero makes the enemy use its power-up.
        /// </summary>
        public float MaxHpToTriggerPowerUps;
        /// <summary>
        /// HP fraction (0..1) that counts a hero as hurt for an immediate healing.
        /// </summary>
        public float MaxHpToTriggerHealingInmediatly;
        public int MinHeroesWithLessThanMaxHpToTriggerHealingInmediatly;

        //POND MASKS
        public MaskGlowColor[] HealingGlowColors;
        public MaskGlowColor[] PondGlowColors;
        public MaskGlowColor[] MixedPondAndHealingGlowColors;

        /// <summary>
        /// One step of a mask colour cycle: the colour is shown once its duration has passed.
        /// </summary>
        [Serializable]
        public class MaskGlowColor
        {
            public float duration;
            public Color color;
        }
    }
}
