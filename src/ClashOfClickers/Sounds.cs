/*
 * Holds the game's sound effect and music handles as static fields, loads them in one pass through
 * AudioManager.Instance, and exposes them through read-only static properties. LoadData fills each
 * field from an asset path under Audio/. Most paths go through LoadSoundFX, and the two music
 * tracks go through LoadMusic. Variant clips are grouped into arrays: three per unit attack or
 * creation set, and four for combo runes. The properties only return the stored reference, with no
 * loading, caching or null checks, so LoadData has to run after AudioManager.Instance is reachable
 * and before any property is read for playback.
 */
using TaldeNor.Audio;
using UnityEngine;

namespace ClashOfClickers
{
    /// <summary>
    /// Static class with no constructor logic, so the app holds one shared set of handles and there
    /// is nothing to instantiate. All state lives in the private static fields below, and only
    /// LoadData writes them.
    /// </summary>
    public static class Sounds
    {

        /// <summary>
        /// Like every field here except _audioComboRunes, this starts as null and stays null until
        /// LoadData assigns it. Any property read earlier hands back null.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioBuilderAmbient;
        /// <summary>
        /// Becomes a three-element array in LoadData, one controller per file suffix _1 to _3. A
        /// caller choosing a variant must use an index from 0 to 2. Indexing before LoadData
        /// throws, because the field itself is still null rather than an empty array.
        /// </summary>
        private static TaldeNor.Audio.AudioController[] _audioUnitAAttack;
        /// <summary>
        /// Also three entries, but each load passes two trailing arguments, 1f and -0.05f. The unit
        /// B creation array uses the same values with the sign flipped (+0.05f).
        /// </summary>
        private static TaldeNor.Audio.AudioController[] _audioUnitACreation;
        private static TaldeNor.Audio.AudioController[] _audioUnitBAttack;
        private static TaldeNor.Audio.AudioController[] _audioUnitBCreation;
        /// <summary>
        /// The C attack set uses the same 128 and 0.2f arguments as the A and B attack sets, so all
        /// three attack groups are loaded identically apart from their paths.
        /// </summary>
        private static TaldeNor.Audio.AudioController[] _audioUnitCAttack;
        /// <summary>
        /// Unlike the A and B creation sets, these entries are loaded with only the path, the flag
        /// and 120, leaving every later LoadSoundFX argument out.
        /// </summary>
        private static TaldeNor.Audio.AudioController[] _audioUnitCCreation;
        private static TaldeNor.Audio.AudioController _audioUnitDruidPray;
        /// <summary>
        /// Its load passes 1 and 0.4f after the 0.3f. This is the only single-clip character sound
        /// in LoadData with a sixth argument.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioUnitExplosion;
        /// <summary>
        /// Filled by LoadMusic rather than LoadSoundFX, so it is created without the boolean flag
        /// the effect loads take. It gets 0.1f, while the builder track beside it gets 0.4f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioBattleMusic;
        private static TaldeNor.Audio.AudioController _audioBuilderMusic;
        /// <summary>
        /// The tap_house clip is loaded with 0.7f. Its neighbour _audioTapHouseNo, like
        /// _audioTapNoUnits, passes only the path, the flag and 128.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioTapHouse;
        private static TaldeNor.Audio.AudioController _audioTapHouseNo;
        private static TaldeNor.Audio.AudioController _audioTapNoUnits;
        private static TaldeNor.Audio.AudioController _audioTapOrbs;
        private static TaldeNor.Audio.AudioController _audioTempleEvolution;
        /// <summary>
        /// Loaded from the Totem folder. This pair keeps the horgr prefix without the audio prefix,
        /// and the public getters match it as HorgrLevelUpRune and HorgrLevelUpTotem.
        /// </summary>
        private static TaldeNor.Audio.AudioController _horgrLevelUpRune;
        private static TaldeNor.Audio.AudioController _horgrLevelUpTotem;
        /// <summary>
        /// Close and open are declared in this order but exposed in the opposite order in the
        /// getter region. Both are loaded with the same 128 and 0.7f, so order has no effect.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioTransitionClose;
        private static TaldeNor.Audio.AudioController _audioTransitionOpen;
        private static TaldeNor.Audio.AudioController _audioTutorialHand;
        private static TaldeNor.Audio.AudioController _audioTutorialMission;
        private static TaldeNor.Audio.AudioController _audioTutorialMissionCheck;
        /// <summary>
        /// Loaded with 120 and no float, one of the few UI sounds that uses 120 instead of 128.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioUIBattleComboBar;
        /// <summary>
        /// The defeat clip gets 120 and 0.9f, while the victory clip on the next field is loaded
        /// with only 128.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioUIBattleEndDefeat;
        private static TaldeNor.Audio.AudioController _audioUIBattleEndVictory;
        /// <summary>
        /// The only UI load with a fifth argument: 1f followed by 2f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioUIBattleWarning;
        private static TaldeNor.Audio.AudioController _audioUIButtonDisabled;
        private static TaldeNor.Audio.AudioController _audioUIButtonDismiss;
        private static TaldeNor.Audio.AudioController _audioUIButtonFight;
        private static TaldeNor.Audio.AudioController _audioUIButtonReadyFight;
        private static TaldeNor.Audio.AudioController _audioUIButtonSelectMenu;
        private static TaldeNor.Audio.AudioController _audioUIOfflineOrbs;
        private static TaldeNor.Audio.AudioController _audioUIPanelClose;
        private static TaldeNor.Audio.AudioController _audioUIPanelEnter;
        private static TaldeNor.Audio.AudioController _audioUIShipEvolve;
        private static TaldeNor.Audio.AudioController _audioUIUpgradeEvolve;
        private static TaldeNor.Audio.AudioController _audioUIUpgradeOrbs;
        private static TaldeNor.Audio.AudioController _audioUIHeroesRock;
        /// <summary>
        /// Exposed as AudioUIFastForward even though the field has no UI in its name. The same
        /// holds for _audioBuy, _audioBuySkill and _audioCountLoop below, whose getters add UI to
        /// the name.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioFastForward;
        private static TaldeNor.Audio.AudioController _audioBuy;
        private static TaldeNor.Audio.AudioController _audioBuySkill;
        private static TaldeNor.Audio.AudioController _audioCountLoop;
        /// <summary>
        /// Loaded from ui_booster_02, while _audioBoosterActivation further down comes from
        /// ui_booster_01. The two booster fields point at different files.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioBoosterGachaFX;
        private static TaldeNor.Audio.AudioController _audioNewRarity;
        private static TaldeNor.Audio.AudioController _audioUIReward;
        private static TaldeNor.Audio.AudioController _audioUIDailyLoginDay;
        
        /// <summary>
        /// Each hero has a plain and a Premium field loaded from matching paths under Audio/Heroes.
        /// All twelve fight loads use 102 and 0.9f, so the pairs differ only in their file.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioHeroFightBerserker;
        private static TaldeNor.Audio.AudioController _audioHeroFightBerserkerPremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroFightFreyja;
        private static TaldeNor.Audio.AudioController _audioHeroFightFreyjaPremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroFightGiantFire;
        private static TaldeNor.Audio.AudioController _audioHeroFightGiantFirePremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroFightGiantIce;
        private static TaldeNor.Audio.AudioController _audioHeroFightGiantIcePremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroFightOdin;
        private static TaldeNor.Audio.AudioController _audioHeroFightOdinPremium;

        private static TaldeNor.Audio.AudioController _audioHeroFightValkyria;
        private static TaldeNor.Audio.AudioController _audioHeroFightValkyriaPremium;
        
        /// <summary>
        /// Not a distinct asset: LoadData loads it from the same FightBerserker path and with the
        /// same arguments as _audioHeroFightBerserker.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioHeroFightPlaceholder;


        /// <summary>
        /// The gacha counterparts of the fight pairs, loaded from Gacha-prefixed files. All of them
        /// use 102 with 0.75f instead of the fight set's 0.9f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioHeroGachaBerserker;
        private static TaldeNor.Audio.AudioController _audioHeroGachaBerserkerPremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroGachaFreyja;
        private static TaldeNor.Audio.AudioController _audioHeroGachaFreyjaPremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroGachaGiantFire;
        private static TaldeNor.Audio.AudioController _audioHeroGachaGiantFirePremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroGachaGiantIce;
        private static TaldeNor.Audio.AudioController _audioHeroGachaGiantIcePremium;
        
        private static TaldeNor.Audio.AudioController _audioHeroGachaOdin;
        private static TaldeNor.Audio.AudioController _audioHeroGachaOdinPremium;

        private static TaldeNor.Audio.AudioController _audioHeroGachaValkyria;
        private static TaldeNor.Audio.AudioController _audioHeroGachaValkyriaPremium;
        
        /// <summary>
        /// Like the fight placeholder, this is loaded from the GachaBerserker path with the
        /// Berserker gacha arguments.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioHeroGachaPlaceholder;


        /// <summary>
        /// Three separate fields rather than an array. Each is loaded with its own float: 0.35f,
        /// 0.4f and 0.65f for attacks 1 to 3. A caller selecting by number has to map it to the
        /// matching getter itself.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioHeroAttack1;
        private static TaldeNor.Audio.AudioController _audioHeroAttack2;
        private static TaldeNor.Audio.AudioController _audioHeroAttack3;
        private static TaldeNor.Audio.AudioController _audioHeroDead;
        /// <summary>
        /// Stored without the audio prefix and exposed as EnemyHorn. It is loaded from the Heroes
        /// folder with 128 and 0.9f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _enemyHorn;
        private static TaldeNor.Audio.AudioController _audioPowerUpMeteor;
        private static TaldeNor.Audio.AudioController _audioPowerUpHealing;
        /// <summary>
        /// The pond and resurrection power-ups are loaded with only the path, the flag and 128.
        /// Meteor and healing add 0.8f and 0.9f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioPowerUpPond;
        private static TaldeNor.Audio.AudioController _audioPowerUpResurrection;

        /// <summary>
        /// The three crow sounds share 122 and 0.65f, a value used nowhere else in LoadData.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioCrowAppear;
        private static TaldeNor.Audio.AudioController _audioCrowReward;
        private static TaldeNor.Audio.AudioController _audioCrowTap;

        private static TaldeNor.Audio.AudioController _audioComboLevelUp;
        /// <summary>
        /// Allocated with four slots when the class is initialized, so unlike the other fields it
        /// is never null. Its slots are null until LoadData fills them. A repeat LoadData refills
        /// this same array instead of replacing it.
        /// </summary>
        private static TaldeNor.Audio.AudioController[] _audioComboRunes = new TaldeNor.Audio.AudioController[4];
        /// <summary>
        /// Exposed as ComboMaxLevel and loaded from the ComboMaxLevel path, so only the field uses
        /// the FinalLevel wording.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioComboFinalLevel;

        /// <summary>
        /// The gacha flow sounds mostly use 0.75f. _audioGachaHero passes no float, and
        /// _audioGachaItem passes 0.45f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioGachaOpenChest;
        private static TaldeNor.Audio.AudioController _audioGachaContinue;
        private static TaldeNor.Audio.AudioController _audioGachaHero;
        private static TaldeNor.Audio.AudioController _audioGachaItem;
        private static TaldeNor.Audio.AudioController _audioGachaReward;

        private static TaldeNor.Audio.AudioController _audioMerchantButton;
        /// <summary>
        /// Loaded with 108 and 0.75f, the only load in the class that uses 108.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioMerchantAmbient;
        
        /// <summary>
        /// The heroes panel sounds come from the HeroesPanel folder. Mead passes no float, while
        /// apple, level-up and ascend each pass 0.8f.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioMead;
        private static TaldeNor.Audio.AudioController _audioApple;
        private static TaldeNor.Audio.AudioController _audioHeroLevelUp;
        private static TaldeNor.Audio.AudioController _audioHeroAscend;

        /// <summary>
        /// These four single sounds each come from a different folder (Prestige, and three files
        /// under UI). Each has a public getter in its own region.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioPrestige;
        private static TaldeNor.Audio.AudioController _audioBoosterActivation;
        /// <summary>
        /// Loaded from ui_missions_01, so the file name does not match the field name.
        /// </summary>
        private static TaldeNor.Audio.AudioController _audioChestMissionCompleted;
        private static TaldeNor.Audio.AudioController _audioAchievement;

        #region Audio Getters
        
        // GAMEPLAY
        public static TaldeNor.Audio.AudioController AudioBuilderAmbient { get { return _audioBuilderAmbient; } }
        /// <summary>
        /// The array getters return the live array, not a copy, so writing an element through them
        /// changes it for every caller. After a second LoadData these return the new arrays, while
        /// a reference captured earlier still points at the old ones.
        /// </summary>
        public static TaldeNor.Audio.AudioController[] AudioUnitAAttack { get { return _audioUnitAAttack; } }
        public static TaldeNor.Audio.AudioController[] AudioUnitACreation { get { return _audioUnitACreation; } }
        public static TaldeNor.Audio.AudioController[] AudioUnitBAttack { get { return _audioUnitBAttack; } }
        public static TaldeNor.Audio.AudioController[] AudioUnitBCreation { get { return _audioUnitBCreation; } }
        public static TaldeNor.Audio.AudioController[] AudioUnitCAttack { get { return _audioUnitCAttack; } }
        public static TaldeNor.Audio.AudioController[] AudioUnitCCreation { get { return _audioUnitCCreation; } }
        public static TaldeNor.Audio.AudioController AudioUnitDruidPray { get { return _audioUnitDruidPray; } }
        /// <summary>
        /// Returns the controller loaded from unit_explosion. It is null if read before LoadData.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioUnitExplosion { get { return _audioUnitExplosion; } }
        /// <summary>
        /// Music handles are read here like the effects. Their only difference is that LoadData
        /// builds them through LoadMusic.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioBattleMusic { get { return _audioBattleMusic; } }
        public static TaldeNor.Audio.AudioController AudioBuilderMusic { get { return _audioBuilderMusic; } }
        public static TaldeNor.Audio.AudioController AudioTapHouse { get { return _audioTapHouse; } }
        public static TaldeNor.Audio.AudioController AudioTapHouseNo { get { return _audioTapHouseNo; } }
        public static TaldeNor.Audio.AudioController AudioTapNoUnits { get { return _audioTapNoUnits; } }
        public static TaldeNor.Audio.AudioController AudioTapOrbs { get { return _audioTapOrbs; } }
        public static TaldeNor.Audio.AudioController AudioTempleEvolution { get { return _audioTempleEvolution; } }
        /// <summary>
        /// Getter name keeps the field's horgr spelling without the Audio prefix.
        /// </summary>
        public static TaldeNor.Audio.AudioController HorgrLevelUpRune { get { return _horgrLevelUpRune; } }
        public static TaldeNor.Audio.AudioController HorgrLevelUpTotem { get { return _horgrLevelUpTotem; } }
        public static TaldeNor.Audio.AudioController AudioTransitionOpen { get { return _audioTransitionOpen; } }
        public static TaldeNor.Audio.AudioController AudioTransitionClose { get { return _audioTransitionClose; } }
        public static TaldeNor.Audio.AudioController AudioTutorialHand { get { return _audioTutorialHand; } }
        public static TaldeNor.Audio.AudioController AudioTutorialMission { get { return _audioTutorialMission; } }
        public static TaldeNor.Audio.AudioController AudioTutorialMissionCheck { get { return _audioTutorialMissionCheck; } }

        // UI
        public static TaldeNor.Audio.AudioController AudioUIBattleComboBar { get { return _audioUIBattleComboBar; } }
        /// <summary>
        /// Returns the handle loaded with 120 and 0.9f, which differs from the victory handle next
        /// to it.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioUIBattleEndDefeat { get { return _audioUIBattleEndDefeat; } }
        public static TaldeNor.Audio.AudioController AudioUIBattleEndVictory { get { return _audioUIBattleEndVictory; } }
        public static TaldeNor.Audio.AudioController AudioUIBattleWarning { get { return _audioUIBattleWarning; } }
        public static TaldeNor.Audio.AudioController AudioUIButtonDisabled { get { return _audioUIButtonDisabled; } }
        public static TaldeNor.Audio.AudioController AudioUIButtonDismiss { get { return _audioUIButtonDismiss; } }
        public static TaldeNor.Audio.AudioController AudioUIButtonFight { get { return _audioUIButtonFight; } }
        public static TaldeNor.Audio.AudioController AudioUIButtonReadyFight { get { return _audioUIButtonReadyFight; } }
        public static TaldeNor.Audio.AudioController AudioUIButtonSelectMenu { get { return _audioUIButtonSelectMenu; } }
        public static TaldeNor.Audio.AudioController AudioUIOfflineOrbs { get { return _audioUIOfflineOrbs; } }
        public static TaldeNor.Audio.AudioController AudioUIPanelClose { get { return _audioUIPanelClose; } }
        public static TaldeNor.Audio.AudioController AudioUIPanelEnter { get { return _audioUIPanelEnter; } }
        public static TaldeNor.Audio.AudioController AudioUIShipEvolve { get { return _audioUIShipEvolve; } }
        public static TaldeNor.Audio.AudioController AudioUIUpgradeEvolve { get { return _audioUIUpgradeEvolve; } }
        public static TaldeNor.Audio.AudioController AudioUIUpgradeOrbs { get { return _audioUIUpgradeOrbs; } }
        public static TaldeNor.Audio.AudioController AudioUIHeroesRock { get { return _audioUIHeroesRock; } }
        /// <summary>
        /// Maps to _audioFastForward. The UI in the getter name is not part of the field name.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioUIFastForward { get { return _audioFastForward; } }
        public static TaldeNor.Audio.AudioController AudioUIBuy { get { return _audioBuy; } }
        public static TaldeNor.Audio.AudioController AudioUIBuySkill { get { return _audioBuySkill; } }
        public static TaldeNor.Audio.AudioController AudioUICountLoop { get { return _audioCountLoop; } }
        /// <summary>
        /// Backed by the ui_booster_02 load, not the AudioBoosterActivation clip.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioBoosterGachaFX { get { return _audioBoosterGachaFX; } }
        public static TaldeNor.Audio.AudioController AudioNewRarity { get { return _audioNewRarity; } }
        public static TaldeNor.Audio.AudioController AudioUIReward { get { return _audioUIReward; } }
        public static TaldeNor.Audio.AudioController AudioUIDailyLoginDay { get { return _audioUIDailyLoginDay; } }
        
        // HEROES
        public static TaldeNor.Audio.AudioController AudioHeroFightBerserker { get { return _audioHeroFightBerserker; } }
        /// <summary>
        /// Premium getters return their own fields, loaded from the Premium-suffixed files, never
        /// the plain hero's handle.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioHeroFightBerserkerPremium { get { return _audioHeroFightBerserkerPremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroFightFreyja { get { return _audioHeroFightFreyja; } }
        public static TaldeNor.Audio.AudioController AudioHeroFightFreyjaPremium { get { return _audioHeroFightFreyjaPremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroFightGiantFire { get { return _audioHeroFightGiantFire; } }
        public static TaldeNor.Audio.AudioController AudioHeroFightGiantFirePremium { get { return _audioHeroFightGiantFirePremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroFightGiantIce { get { return _audioHeroFightGiantIce; } }
        public static TaldeNor.Audio.AudioController AudioHeroFightGiantIcePremium { get { return _audioHeroFightGiantIcePremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroFightOdin { get { return _audioHeroFightOdin; } }
        public static TaldeNor.Audio.AudioController AudioHeroFightOdinPremium { get { return _audioHeroFightOdinPremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroFightValkyria { get { return _audioHeroFightValkyria; } }
        public static TaldeNor.Audio.AudioController AudioHeroFightValkyriaPremium { get { return _audioHeroFightValkyriaPremium; } }
        
        /// <summary>
        /// Returns the handle loaded from the Berserker fight file, so playing it sounds like the
        /// Berserker fight clip.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioHeroFightPlaceholder { get { return _audioHeroFightPlaceholder; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroGachaBerserker { get { return _audioHeroGachaBerserker; } }
        public static TaldeNor.Audio.AudioController AudioHeroGachaBerserkerPremium { get { return _audioHeroGachaBerserkerPremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroGachaFreyja { get { return _audioHeroGachaFreyja; } }
        public static TaldeNor.Audio.AudioController AudioHeroGachaFreyjaPremium { get { return _audioHeroGachaFreyjaPremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroGachaGiantFire { get { return _audioHeroGachaGiantFire; } }
        public static TaldeNor.Audio.AudioController AudioHeroGachaGiantFirePremium { get { return _audioHeroGachaGiantFirePremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroGachaGiantIce { get { return _audioHeroGachaGiantIce; } }
        public static TaldeNor.Audio.AudioController AudioHeroGachaGiantIcePremium { get { return _audioHeroGachaGiantIcePremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroGachaOdin { get { return _audioHeroGachaOdin; } }
        public static TaldeNor.Audio.AudioController AudioHeroGachaOdinPremium { get { return _audioHeroGachaOdinPremium; } }
        
        public static TaldeNor.Audio.AudioController AudioHeroGachaValkyria { get { return _audioHeroGachaValkyria; } }
        public static TaldeNor.Audio.AudioController AudioHeroGachaValkyriaPremium { get { return _audioHeroGachaValkyriaPremium; } }
        
        /// <summary>
        /// Returns the handle loaded from the Berserker gacha file.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioHeroGachaPlaceholder { get { return _audioHeroGachaPlaceholder; } }

        // POWERUPS
        public static TaldeNor.Audio.AudioController AudioPowerUpMeteor { get { return _audioPowerUpMeteor; } }
        /// <summary>
        /// All four power-up getters return single controllers. None of them is an array, so each
        /// power-up has exactly one clip.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioPowerUpHealing { get { return _audioPowerUpHealing; } }
        public static TaldeNor.Audio.AudioController AudioPowerUpPond { get { return _audioPowerUpPond; } }
        public static TaldeNor.Audio.AudioController AudioPowerUpResurrection { get { return _audioPowerUpResurrection; } }

        // HEROES BATTLE
        public static TaldeNor.Audio.AudioController AudioHeroAttack1 { get { return _audioHeroAttack1; } }
        public static TaldeNor.Audio.AudioController AudioHeroAttack2 { get { return _audioHeroAttack2; } }
        public static TaldeNor.Audio.AudioController AudioHeroAttack3 { get { return _audioHeroAttack3; } }
        public static TaldeNor.Audio.AudioController AudioHeroDead { get { return _audioHeroDead; } }
        /// <summary>
        /// EnemyHorn drops the Audio prefix like the field it returns.
        /// </summary>
        public static TaldeNor.Audio.AudioController EnemyHorn { get { return _enemyHorn; } }

        // CROW
        public static TaldeNor.Audio.AudioController CrowAppear { get { return _audioCrowAppear; } }
        /// <summary>
        /// The crow getters also drop the Audio prefix used by their fields.
        /// </summary>
        public static TaldeNor.Audio.AudioController CrowReward { get { return _audioCrowReward; } }
        public static TaldeNor.Audio.AudioController CrowTap { get { return _audioCrowTap; } }
        
        // COMBO
        public static TaldeNor.Audio.AudioController ComboLevelUp { get { return _audioComboLevelUp; } }
        /// <summary>
        /// Returns the same four-slot array for the whole app lifetime, since the field is never
        /// reassigned. Elements 0 to 3 hold ComboRunes1 to ComboRunes4 once LoadData has run.
        /// </summary>
        public static TaldeNor.Audio.AudioController[] ComboRunes { get { return _audioComboRunes; } }
        /// <summary>
        /// Backed by _audioComboFinalLevel, which LoadData fills from the ComboMaxLevel file.
        /// </summary>
        public static TaldeNor.Audio.AudioController ComboMaxLevel { get { return _audioComboFinalLevel; } }
        
        // GACHA
        public static TaldeNor.Audio.AudioController AudioGachaOpenChest { get { return _audioGachaOpenChest; } }
        /// <summary>
        /// Returns the handle loaded from gacha_continue with 0.75f.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioGachaContinue { get { return _audioGachaContinue; } }
        public static TaldeNor.Audio.AudioController AudioGachaHero { get { return _audioGachaHero; } }
        public static TaldeNor.Audio.AudioController AudioGachaItem { get { return _audioGachaItem; } }
        public static TaldeNor.Audio.AudioController AudioGachaReward { get { return _audioGachaReward; } }
        
        // MERCHANTS
        public static TaldeNor.Audio.AudioController MerchantButton { get { return _audioMerchantButton; } }
        /// <summary>
        /// Backed by the load that uses 108, the one merchant sound given a float.
        /// </summary>
        public static TaldeNor.Audio.AudioController MerchantAmbient { get { return _audioMerchantAmbient; } }
        
        // HEROES PANEL
        public static TaldeNor.Audio.AudioController AudioMead { get { return _audioMead; } }
        /// <summary>
        /// Returns the apple handle, loaded with 0.8f unlike the mead handle above it.
        /// </summary>
        public static TaldeNor.Audio.AudioController AudioApple { get { return _audioApple; } }
        public static TaldeNor.Audio.AudioController AudioHeroLevelUp { get { return _audioHeroLevelUp; } }
        public static TaldeNor.Audio.AudioController AudioHeroAscend { get { return _audioHeroAscend; } }
        
        // PRESTIGE
        public static TaldeNor.Audio.AudioController Prestige { get { return _audioPrestige; } }
        
        // BOOSTERS
        public static TaldeNor.Audio.AudioController AudioBoosterActivation { get { return _audioBoosterActivation; } }
        
        // MISSIONS
        public static TaldeNor.Audio.AudioController AudioChestMissionCompleted { get { return _audioChestMissionCompleted; } }
 
        // Achievement
        public static TaldeNor.Audio.AudioController AudioAchievement { get { return _audioAchievement; }}
        
        #endregion

        public static object AudiomanagerBindings { get; private set; }

        /// <summary>
        /// Runs every load in a fixed order and assigns each result straight to its field. It
        /// depends on AudioManager.Instance being reachable for each call. If one call throws, the
        /// fields assigned before it keep their new values and the rest keep their previous ones,
        /// which are null on a first run.
        /// </summary>
        public static void LoadData()
        {
            // The ambient clip is loaded with 128 and 0.1f.
            _audioBuilderAmbient = AudioManager.Instance.LoadSoundFX("Audio/Ambient/builder_ambient", true, 128, 0.1f);

            // Each call to LoadData builds a new array here, so a second call swaps in fresh
            // controllers rather than reusing the old array.
            _audioUnitAAttack = new AudioController[]
            {
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_a_attack_1", true, 128, 0.2f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_a_attack_2", true, 128, 0.2f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_a_attack_3", true, 128, 0.2f)
            };

            // Both trailing arguments, 1f and -0.05f, are repeated for all three creation
            // variants, so the variants differ only by file.
            _audioUnitACreation = new AudioController[]
            {
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_a_creation_1", true, 120, 0.6f, 1f, -0.05f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_a_creation_2", true, 120, 0.6f, 1f, -0.05f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_a_creation_3", true, 120, 0.6f, 1f, -0.05f)
            };

            // Same argument pattern as the A attack set, with the path switched to the unit_b
            // files.
            _audioUnitBAttack = new AudioController[]
            {
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_b_attack_1", true, 128, 0.2f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_b_attack_2", true, 128, 0.2f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_b_attack_3", true, 128, 0.2f)
            };

            // Mirrors the A creation block except for the last argument, +0.05f instead of -0.05f.
            _audioUnitBCreation = new AudioController[]
            {
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_b_creation_1", true, 120, 0.6f, 1f, 0.05f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_b_creation_2", true, 120, 0.6f, 1f, 0.05f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_b_creation_3", true, 120, 0.6f, 1f, 0.05f)
            };

            _audioUnitCAttack = new AudioController[]
            {
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_c_attack_1", true, 128, 0.2f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_c_attack_2", true, 128, 0.2f),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_c_attack_3", true, 128, 0.2f)
            };

            // Only three arguments per entry, unlike the A and B creation sets.
            _audioUnitCCreation = new AudioController[]
            {
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_c_creation_1", true, 120),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_c_creation_2", true, 120),
                AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_c_creation_3", true, 120)
            };

            // The druid clip gets 128 and 0.6f.
            _audioUnitDruidPray = AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_druid_pray", true, 128, 0.6f);
            // The integer 1 in the fifth position is widened to float if that parameter is a
            // float, so writing it without an f changes nothing.
            _audioUnitExplosion = AudioManager.Instance.LoadSoundFX("Audio/Characters/unit_explosion", true, 128, 0.3f, 1, 0.4f);

            // The two tracks use LoadMusic's three-argument form: path, 128 and a float.
            _audioBattleMusic = AudioManager.Instance.LoadMusic("Audio/Music/battle_music", 128, 0.1f);
            _audioBuilderMusic = AudioManager.Instance.LoadMusic("Audio/Music/builder_music", 128, 0.4f);

            // Only the house and orb taps carry floats, 0.7f and 0.65f.
            _audioTapHouse = AudioManager.Instance.LoadSoundFX("Audio/Taps/tap_house", true, 128, 0.7f);
            _audioTapHouseNo = AudioManager.Instance.LoadSoundFX("Audio/Taps/tap_house_no", true, 128);
            _audioTapNoUnits = AudioManager.Instance.LoadSoundFX("Audio/Taps/tap_no_units", true, 128);
            _audioTapOrbs = AudioManager.Instance.LoadSoundFX("Audio/Taps/tap_orbs", true, 128, 0.65f);

            // The temple sound is loaded with only the path, the flag and 128.
            _audioTempleEvolution = AudioManager.Instance.LoadSoundFX("Audio/Temple/temple_evolution", true, 128);

            _horgrLevelUpRune = AudioManager.Instance.LoadSoundFX("Audio/Totem/horgr_level_up_rune", true, 128);
            _horgrLevelUpTotem = AudioManager.Instance.LoadSoundFX("Audio/Totem/horgr_level_up_totem", true, 128);

            // Close is loaded before open, matching the field order rather than the getter order.
            _audioTransitionClose = AudioManager.Instance.LoadSoundFX("Audio/Transition/transition_close", true, 128, 0.7f);
            _audioTransitionOpen = AudioManager.Instance.LoadSoundFX("Audio/Transition/transition_open", true, 128, 0.7f);

            // The tutorial sounds all share 128 and 0.7f.
            _audioTutorialHand = AudioManager.Instance.LoadSoundFX("Audio/Tutorial/tutorial_hand", true, 128, 0.7f);
            _audioTutorialMission = AudioManager.Instance.LoadSoundFX("Audio/Tutorial/tutorial_mission", true, 128, 0.7f);
            _audioTutorialMissionCheck = AudioManager.Instance.LoadSoundFX("Audio/Tutorial/tutorial_mission_check", true, 128, 0.7f);

            // Loaded with 120 and no float.
            _audioUIBattleComboBar = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_battle_combo_bar", true, 120);

            // Defeat and victory differ in both the integer (120 versus 128) and whether a float
            // is passed.
            _audioUIBattleEndDefeat = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_battle_end_defeat", true, 120, 0.9f);
            _audioUIBattleEndVictory = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_battle_end_victory", true, 128);

            // Passes 1f and then 2f, the only UI load with a fifth argument.
            _audioUIBattleWarning = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_battle_warning", true, 128, 1f, 2f);
            _audioUIButtonDisabled = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_button_disabled", true, 128, 0.7f);
            _audioUIButtonDismiss = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_button_dismiss", true, 128, 0.7f);

            // The fight button is loaded with 0.6f.
            _audioUIButtonFight = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_button_fight", true, 128, 0.6f);

            // The ready-fight and select-menu buttons use 120 and no float.
            _audioUIButtonReadyFight = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_button_ready_fight", true, 120);
            _audioUIButtonSelectMenu = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_button_select_menu", true, 120);
            _audioUIOfflineOrbs = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_offline_orbs", true, 128, 0.7f);
            _audioUIPanelClose = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_panel_close", true, 128, 0.65f);
            _audioUIPanelEnter = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_panel_enter", true, 128, 0.25f);
            _audioUIShipEvolve = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_ship_evolve", true, 128, 1f);
            _audioUIUpgradeEvolve = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_upgrade_evolve", true, 128, 1f);
            // The upgrade-orbs clip is loaded with 128 and 0.4f.
            _audioUIUpgradeOrbs = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_upgrade_orbs", true, 128, 0.4f);
            _audioUIUpgradeOrbs = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_upgrade_orbs", true, 128, 0.4f);
            // The field and getter say HeroesRock, while the file is ui_heroes_card_rock.
            _audioUIHeroesRock = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_heroes_card_rock", true, 128);
            _audioFastForward = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_fast_forward", true, 128);
            _audioBuy = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_buy", true, 128);
            _audioBuySkill = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_buy_skill", true, 128);
            // The count-loop clip gets 0.5f.
            _audioCountLoop = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_count_loop", true, 128, 0.5f);
            // Loaded from ui_booster_02. The activation sound further down uses ui_booster_01.
            _audioBoosterGachaFX = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_booster_02", true, 128, 0.8f);
            _audioNewRarity = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_new_rarity", true, 128, 0.8f);
            _audioUIReward = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_reward", true, 128);
            _audioUIDailyLoginDay = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_dailylogin_day", true, 128, 0.8f);
            
            // Every hero fight load from here on uses 102 and 0.9f. A new hero pair added here
            // would follow the same pattern.
            _audioHeroFightBerserker = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightBerserker", true, 102, 0.9f);
            _audioHeroFightBerserkerPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightBerserkerPremium", true, 102, 0.9f);
            
            _audioHeroFightFreyja = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightFreyja", true, 102, 0.9f);
            _audioHeroFightFreyjaPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightFreyjaPremium", true, 102, 0.9f);
            
            _audioHeroFightGiantFire = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightGiantFire", true, 102, 0.9f);
            _audioHeroFightGiantFirePremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightGiantFirePremium", true, 102, 0.9f);
            
            _audioHeroFightGiantIce = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightGiantIce", true, 102, 0.9f);
            _audioHeroFightGiantIcePremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightGiantIcePremium", true, 102, 0.9f);
            
            _audioHeroFightOdin = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightOdin", true, 102, 0.9f);
            _audioHeroFightOdinPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightOdinPremium", true, 102, 0.9f);

            _audioHeroFightValkyria = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightValkyria", true, 102, 0.9f);
            _audioHeroFightValkyriaPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightValkyriaPremium", true, 102, 0.9f);
            
            // Reuses the FightBerserker path and arguments, so the placeholder and the Berserker
            // field load the same file.
            _audioHeroFightPlaceholder = AudioManager.Instance.LoadSoundFX("Audio/Heroes/FightBerserker", true, 102, 0.9f);
            
            // The gacha hero loads switch to 0.75f but keep 102.
            _audioHeroGachaBerserker = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaBerserker", true, 102, 0.75f);
            _audioHeroGachaBerserkerPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaBerserkerPremium", true, 102, 0.75f);
            
            _audioHeroGachaFreyja = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaFreyja", true, 102, 0.75f);
            _audioHeroGachaFreyjaPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaFreyjaPremium", true, 102, 0.75f);
            
            _audioHeroGachaGiantFire = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaGiantFire", true, 102, 0.75f);
            _audioHeroGachaGiantFirePremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaGiantFirePremium", true, 102, 0.75f);
            
            _audioHeroGachaGiantIce = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaGiantIce", true, 102, 0.75f);
            _audioHeroGachaGiantIcePremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaGiantIcePremium", true, 102, 0.75f);
            
            _audioHeroGachaOdin = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaOdin", true, 102, 0.75f);
            _audioHeroGachaOdinPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaOdinPremium", true, 102, 0.75f);

            _audioHeroGachaValkyria = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaValkyria", true, 102, 0.75f);
            _audioHeroGachaValkyriaPremium = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaValkyriaPremium", true, 102, 0.75f);
            
            // Reuses the GachaBerserker path for the gacha placeholder.
            _audioHeroGachaPlaceholder = AudioManager.Instance.LoadSoundFX("Audio/Heroes/GachaBerserker", true, 102, 0.75f);
            
            // Each attack clip gets a different float, rising from 0.35f to 0.65f across the
            // three.
            _audioHeroAttack1 = AudioManager.Instance.LoadSoundFX("Audio/Heroes/hero_attack_1", true, 128, 0.35f);
            _audioHeroAttack2 = AudioManager.Instance.LoadSoundFX("Audio/Heroes/hero_attack_2", true, 128, 0.4f);
            _audioHeroAttack3 = AudioManager.Instance.LoadSoundFX("Audio/Heroes/hero_attack_3", true, 128, 0.65f);
            _audioHeroDead = AudioManager.Instance.LoadSoundFX("Audio/Heroes/hero_die", true, 128, 0.5f);
            // The horn is loaded from the Heroes folder with 0.9f.
            _enemyHorn = AudioManager.Instance.LoadSoundFX("Audio/Heroes/EnemyHorn", true, 128, 0.9f);

            // Meteor and healing pass floats (0.8f, 0.9f). Pond and resurrection below do not.
            _audioPowerUpMeteor = AudioManager.Instance.LoadSoundFX("Audio/PowerUps/PowerUpMeteor", true, 128, 0.8f);
            _audioPowerUpHealing = AudioManager.Instance.LoadSoundFX("Audio/PowerUps/PowerUpHealing", true, 128, 0.9f);
            _audioPowerUpPond = AudioManager.Instance.LoadSoundFX("Audio/PowerUps/PowerUpPond", true, 128);
            _audioPowerUpResurrection = AudioManager.Instance.LoadSoundFX("Audio/PowerUps/PowerUpResurrection", true, 128);

            // The crow clips are loaded with 122 and 0.65f each.
            _audioCrowAppear = AudioManager.Instance.LoadSoundFX("Audio/Crow/CrowAppear", true, 122, 0.65f);
            _audioCrowReward = AudioManager.Instance.LoadSoundFX("Audio/Crow/CrowReward", true, 122, 0.65f);
            _audioCrowTap = AudioManager.Instance.LoadSoundFX("Audio/Crow/CrowTap", true, 122, 0.65f);

            // Slot index is the file number minus one, and the float rises by 0.1f per slot. For
            // example, ComboRunes3 goes into slot 2 with 0.5f, and ComboRunes4 into slot 3 with
            // 0.6f. These four writes need the array allocated at class initialization, since
            // nothing here creates it.
            _audioComboRunes[0] = AudioManager.Instance.LoadSoundFX("Audio/Combo/ComboRunes1", true, 128, 0.3f);
            _audioComboRunes[1] = AudioManager.Instance.LoadSoundFX("Audio/Combo/ComboRunes2", true, 128, 0.4f);
            _audioComboRunes[2] = AudioManager.Instance.LoadSoundFX("Audio/Combo/ComboRunes3", true, 128, 0.5f);
            _audioComboRunes[3] = AudioManager.Instance.LoadSoundFX("Audio/Combo/ComboRunes4", true, 128, 0.6f);

            // The final-level clip is written to _audioComboFinalLevel, which ComboMaxLevel
            // returns.
            _audioComboLevelUp = AudioManager.Instance.LoadSoundFX("Audio/Combo/ComboLevelUp", true, 128, 0.8f);
            _audioComboFinalLevel = AudioManager.Instance.LoadSoundFX("Audio/Combo/ComboMaxLevel", true, 128, 0.9f);

            // Most gacha clips use 0.75f. The hero clip passes none, and the item clip passes
            // 0.45f.
            _audioGachaOpenChest = AudioManager.Instance.LoadSoundFX("Audio/Gacha/gacha_open_chest", true, 128, 0.75f);
            _audioGachaContinue = AudioManager.Instance.LoadSoundFX("Audio/Gacha/gacha_continue", true, 128, 0.75f);
            _audioGachaHero = AudioManager.Instance.LoadSoundFX("Audio/Gacha/gacha_hero", true, 128);
            _audioGachaItem = AudioManager.Instance.LoadSoundFX("Audio/Gacha/gacha_item", true, 128, 0.45f);
            _audioGachaReward = AudioManager.Instance.LoadSoundFX("Audio/Gacha/gacha_reward", true, 128, 0.75f);

            // The merchant button passes no float, while the ambient clip on the next line uses
            // 108 and 0.75f.
            _audioMerchantButton = AudioManager.Instance.LoadSoundFX("Audio/Merchant/MerchantButton", true, 128);
            _audioMerchantAmbient = AudioManager.Instance.LoadSoundFX("Audio/Merchant/MerchantAmbient", true, 108, 0.75f);
            
            // Mead is loaded with only three arguments, and the other heroes panel clips add 0.8f.
            _audioMead = AudioManager.Instance.LoadSoundFX("Audio/HeroesPanel/Mead", true, 128);
            _audioApple = AudioManager.Instance.LoadSoundFX("Audio/HeroesPanel/Apple", true, 128, 0.8f);
            _audioHeroLevelUp = AudioManager.Instance.LoadSoundFX("Audio/HeroesPanel/hero_levelup", true, 128, 0.8f);
            _audioHeroAscend = AudioManager.Instance.LoadSoundFX("Audio/HeroesPanel/hero_ascend", true, 128, 0.8f);

            // Prestige is loaded with 0.65f.
            _audioPrestige = AudioManager.Instance.LoadSoundFX("Audio/Prestige/Prestige", true, 128, 0.65f);
            
            // The booster activation clip comes from ui_booster_01, distinct from the gacha
            // booster file.
            _audioBoosterActivation = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_booster_01", true, 128, 0.7f);

            // The mission chest clip loads ui_missions_01 with 0.7f.
            _audioChestMissionCompleted = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_missions_01", true, 128, 0.7f);

            // The last load in LoadData. Achievements use only the path, the flag and 128.
            _audioAchievement = AudioManager.Instance.LoadSoundFX("Audio/UI/ui_achievements", true, 128);


        }
    }
}
