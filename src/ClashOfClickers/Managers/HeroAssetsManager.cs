/*
 * Supplies hero presentation assets: card sprites, rarity frames and bars, card tints, class
 * icons, background colors, per-rarity FX settings and per-hero sounds. Callers pass plain
 * integers for a hero type or a rarity, and most getters bounds-check them against the serialized
 * arrays, returning null or white when out of range. Awake reorders the hero asset array so each
 * entry sits at the index of its hero enum value, which every hero-indexed getter relies on. Sound
 * references are not serialized; they are filled the first time any sound getter runs.
 */
using TaldeNor.Audio;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = System.Object;
using static TaldeNor.CustomExtensions.ArrayExtension;
using Random = UnityEngine.Random;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
    public class HeroAssetsManager : Singleton<HeroAssetsManager>
    {
        /// <summary>
        /// Entries may be listed in any order in the inspector; after Awake, index i holds the
        /// entry whose hero value casts to i.
        /// </summary>
        [SerializeField] private HeroAssets[] _heroAssetsReferences;
        /// <summary>
        /// Indexed directly by rarity integer, so element order must match HeroRarity order.
        /// </summary>
        [SerializeField] private Sprite[] _frames;
        [SerializeField] private Sprite[] _framesBar;
        /// <summary>
        /// Per-rarity card tint, indexed like _frames; out-of-range rarities fall back to white in
        /// GetRarityCardColor.
        /// </summary>
        [SerializeField] private Color[] _rarityCards;

        [Header("Class Sprites")]
        [SerializeField] private Sprite STR;
        [SerializeField] private Sprite AGI;
        [SerializeField] private Sprite DEF;

        [Header("Background Colors")]
        [SerializeField] private Color NORMAL;
        [SerializeField] private Color COMMON;
        [SerializeField] private Color RARE;
        [SerializeField] private Color ULTRA;
        [SerializeField] private Color EPIC;
        [SerializeField] private Color LEGENDARY;
        
        [Header("Rarity-based settings")]
        [SerializeField] private HeroFXSettings[] _heroFXSettingsList;
        
        /// <summary>
        /// Values run 0 to 5 in declared order, so ULTRA is 3 and EPIC is 4; integer rarities
        /// passed to the getters are read on this scale.
        /// </summary>
        public enum HeroRarity : int
        {
            NORMAL,
            COMMON,
            RARE,
            ULTRA,
            EPIC,
            LEGENDARY
        }

        public Sprite STRSPRITE => STR;
        public Sprite AGISPRITE => AGI;
        public Sprite DEFSPRITE => DEF;

        public Color NORMALCOLOR => NORMAL;
        public Color COMMONCOLOR => COMMON;
        public Color RARECOLOR => RARE;
        public Color EPICCOLOR => EPIC;
        public Color ULTRACOLOR => ULTRA;
        public Color LEGENDARYCOLOR => LEGENDARY;



        /// <summary>
        /// Visual settings for one rarity. Name is write-only and is only assigned by
        /// UpdateNameOfElements to label the element in the inspector.
        /// </summary>
        [System.Serializable]
        public class HeroFXSettings
        {
            [ReadOnly, SerializeField] private string _name;
            [SerializeField] private HeroRarity _rarity;
            [SerializeField] private float _scale;
            [SerializeField] private Sprite _rarityShadow;
            [SerializeField] private bool _shouldEnableParticleSystem1;
            [SerializeField] private bool _shouldEnableParticleSystem2;
            [SerializeField] private Color _particleSystem2Color;

            public string Name { set => _name = value; }
            public HeroRarity Rarity => _rarity;
            public float Scale => _scale;
            public Sprite RarityShadow => _rarityShadow;
            public bool ShouldEnableParticleSystem1 => _shouldEnableParticleSystem1;
            public bool ShouldEnableParticleSystem2 => _shouldEnableParticleSystem2;
            public Color ParticleSystem2Color => _particleSystem2Color;
        }

        [Serializable]
        private class HeroAssets
        {
            public PoolManager.HeroType hero;
            public Sprite heroCardSprite;
            /// <summary>
            /// Hidden because these are set in code by InitSounds, not authored in the inspector.
            /// </summary>
            [HideInInspector] public AudioController heroFightSound;
            [HideInInspector] public AudioController heroGachaSound;
            [HideInInspector] public AudioController heroAttackSound;
        }

        /// <summary>
        /// The predicate compares each entry's Rarity value rather than its position, so the
        /// inspector order of _heroFXSettingsList does not affect which entry matches.
        /// </summary>
        public HeroFXSettings GetHeroFXSettings(int rarityIndex)
        {
            return _heroFXSettingsList.Find(heroSettings => (int)heroSettings.Rarity == rarityIndex);
        }

        protected override void Awake()
        {
            base.Awake();
            // The reorder has to run here, before anything indexes _heroAssetsReferences by hero
            // type.
            OrderArrayByEnum();
        }
        
        /// <summary>
        /// Unity editor callback when inspector values change; keeps the FX setting labels in step
        /// with their rarity.
        /// </summary>
        private void OnValidate()
        {
            UpdateNameOfElements();
        }

        /// <summary>
        /// After the reorder, heroType 3 returns the sprite of the entry whose hero value is 3; -1
        /// or any value at or above the array length returns null.
        /// </summary>
        public Sprite GetHeroSprite(int heroType)
        {
            if (heroType < 0 || heroType >= _heroAssetsReferences.Length)
            {
                return null;
            }
            return _heroAssetsReferences[heroType].heroCardSprite;
        }
        
        /// <summary>
        /// Battle cards currently use the same sprite as the regular hero card.
        /// </summary>
        public Sprite GetHeroBattleCardSprite(int heroType)
        {
            return GetHeroSprite(heroType);
        }

        public Sprite GetFrameSprite(int heroRarity)
        {
            if (heroRarity < 0 || heroRarity >= _frames.Length)
            {
                return null;
            }
            return _frames[heroRarity];
        }

        public Sprite GetFrameBarSprite(int heroRarity)
        {
            if (heroRarity < 0 || heroRarity >= _framesBar.Length)
            {
                return null;
            }
            return _framesBar[heroRarity];
        }

        public Color GetRarityCardColor(int heroRarity)
        {
            if (heroRarity < 0 || heroRarity >= _rarityCards.Length)
            {
                return Color.white;
            }
            return _rarityCards[heroRarity];
        }

        public AudioController GetHeroFightSound(int heroType)
        {
            // Entry 0's fight sound acts as the marker that InitSounds has not yet run. This check
            // comes before the bounds check, so it reads element 0 even when heroType is invalid
            // and needs a non-empty array.
            if (_heroAssetsReferences[0].heroFightSound == null)
                InitSounds();
            
            if (heroType < 0 || heroType >= _heroAssetsReferences.Length)
            {
                return null;
            }
            return _heroAssetsReferences[heroType].heroFightSound;
        }

        public AudioController GetHeroGachaSound(int heroType)
        {
            // Tests the fight sound, not the gacha sound, because InitSounds assigns all three
            // sounds together.
            if (_heroAssetsReferences[0].heroFightSound == null)
                InitSounds();
            
            if (heroType < 0 || heroType >= _heroAssetsReferences.Length)
            {
                return null;
            }
            return _heroAssetsReferences[heroType].heroGachaSound;
        }

        public AudioController GetHeroAttackSound(int heroType)
        {
            // Same lazy-initialization marker as the other sound getters.
            if (_heroAssetsReferences[0].heroFightSound == null)
                InitSounds();
           
            if (heroType < 0 || heroType >= _heroAssetsReferences.Length)
            {
                return null;
            }
            return _heroAssetsReferences[heroType].heroAttackSound;
        }

        /// <summary>
        /// Casts rank to HeroRarity; rank 4 becomes EPIC and returns the EPIC color, while anything
        /// outside 0 to 5 hits default and returns white. Unlike GetRarityCardColor, this reads the
        /// named color fields, not an array.
        /// </summary>
        public Color GetHeroBackgroundColorFor(int rank)
        {
            switch ((HeroRarity) rank)
            {
                case HeroRarity.NORMAL:
                    return this.NORMALCOLOR;
                case HeroRarity.COMMON:
                    return this.COMMONCOLOR;
                case HeroRarity.RARE:
                    return this.RARECOLOR;
                case HeroRarity.EPIC:
                    return this.EPICCOLOR;
                case HeroRarity.ULTRA:
                    return this.ULTRACOLOR;
                case HeroRarity.LEGENDARY:
                    return this.LEGENDARYCOLOR;
                default:
                    break;
            }

            return Color.white;
        }
        
        
        
        /// <summary>
        /// Example: entries with hero values 2, 0, 1 end up in the order 0, 1, 2. Every hero value
        /// must be distinct and below the array length: a value out of range throws, and duplicates
        /// overwrite each other, leaving a null slot.
        /// </summary>
        private void OrderArrayByEnum()
        {
            HeroAssets[] orderedHeroAssets = new HeroAssets[_heroAssetsReferences.Length];

            for (int i = 0; i < _heroAssetsReferences.Length; i++)
            {
                // Places each entry at the index given by its own hero value instead of its
                // inspector position.
                orderedHeroAssets[(int)_heroAssetsReferences[i].hero] = _heroAssetsReferences[i];
            }

            // Replaces the serialized array for this run, so later lookups by index hit the
            // reordered entries.
            _heroAssetsReferences = orderedHeroAssets;
        }

        /// <summary>
        /// Writes indices 0 to 11, so the array needs at least twelve entries. Index n and n+6 get
        /// the same attack sound, and n+6 gets the Premium fight and gacha variants. Slot numbers
        /// refer to hero enum values because the array has been reordered by then.
        /// </summary>
        private void InitSounds()
        {
            _heroAssetsReferences[0].heroFightSound = Sounds.AudioHeroFightBerserker;
            _heroAssetsReferences[0].heroGachaSound = Sounds.AudioHeroGachaBerserker;
            _heroAssetsReferences[0].heroAttackSound = Sounds.AudioHeroAttack2;

            _heroAssetsReferences[6].heroFightSound = Sounds.AudioHeroFightBerserkerPremium;
            _heroAssetsReferences[6].heroGachaSound = Sounds.AudioHeroGachaBerserkerPremium;
            _heroAssetsReferences[6].heroAttackSound = Sounds.AudioHeroAttack2;
            
            _heroAssetsReferences[1].heroFightSound = Sounds.AudioHeroFightFreyja;
            _heroAssetsReferences[1].heroGachaSound = Sounds.AudioHeroGachaFreyja;
            _heroAssetsReferences[1].heroAttackSound = Sounds.AudioHeroAttack3;

            _heroAssetsReferences[7].heroFightSound = Sounds.AudioHeroFightFreyjaPremium;
            _heroAssetsReferences[7].heroGachaSound = Sounds.AudioHeroGachaFreyjaPremium;
            _heroAssetsReferences[7].heroAttackSound = Sounds.AudioHeroAttack3;
            
            _heroAssetsReferences[2].heroFightSound = Sounds.AudioHeroFightGiantFire;
            _heroAssetsReferences[2].heroGachaSound = Sounds.AudioHeroGachaGiantFire;
            _heroAssetsReferences[2].heroAttackSound = Sounds.AudioHeroAttack1;

            _heroAssetsReferences[8].heroFightSound = Sounds.AudioHeroFightGiantFirePremium;
            _heroAssetsReferences[8].heroGachaSound = Sounds.AudioHeroGachaGiantFirePremium;
            _heroAssetsReferences[8].heroAttackSound = Sounds.AudioHeroAttack1;
            
            _heroAssetsReferences[3].heroFightSound = Sounds.AudioHeroFightGiantIce;
            _heroAssetsReferences[3].heroGachaSound = Sounds.AudioHeroGachaGiantIce;
            _heroAssetsReferences[3].heroAttackSound = Sounds.AudioHeroAttack1;

            _heroAssetsReferences[9].heroFightSound = Sounds.AudioHeroFightGiantIcePremium;
            _heroAssetsReferences[9].heroGachaSound = Sounds.AudioHeroGachaGiantIcePremium;
            _heroAssetsReferences[9].heroAttackSound = Sounds.AudioHeroAttack1;
            
            _heroAssetsReferences[4].heroFightSound = Sounds.AudioHeroFightOdin;
            _heroAssetsReferences[4].heroGachaSound = Sounds.AudioHeroGachaOdin;
            _heroAssetsReferences[4].heroAttackSound = Sounds.AudioHeroAttack2;

            _heroAssetsReferences[10].heroFightSound = Sounds.AudioHeroFightOdinPremium;
            _heroAssetsReferences[10].heroGachaSound = Sounds.AudioHeroGachaOdinPremium;
            _heroAssetsReferences[10].heroAttackSound = Sounds.AudioHeroAttack2;
            
            _heroAssetsReferences[5].heroFightSound = Sounds.AudioHeroFightValkyria;
            _heroAssetsReferences[5].heroGachaSound = Sounds.AudioHeroGachaValkyria;
            _heroAssetsReferences[5].heroAttackSound = Sounds.AudioHeroAttack3;
            
            _heroAssetsReferences[11].heroFightSound = Sounds.AudioHeroFightValkyriaPremium;
            _heroAssetsReferences[11].heroGachaSound = Sounds.AudioHeroGachaValkyriaPremium;
            _heroAssetsReferences[11].heroAttackSound = Sounds.AudioHeroAttack3;
        }
        
        private void UpdateNameOfElements()
        {
            // Unity shows the first string field of a serialized element as its array label, so
            // each element appears as its rarity name, such as LEGENDARY.
            foreach (var hero in _heroFXSettingsList)
            {
                hero.Name = hero.Rarity.ToString();
            }
        }
    }
}
