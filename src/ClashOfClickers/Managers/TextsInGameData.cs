/*
 * Maps fixed and computed localization term ids to translated text through I2 Localization's
 * LocalizationManager, and exposes them on a singleton instance. Fixed UI texts are read-only
 * properties that do a new lookup on every read, with no cache or shared state, so the result
 * follows whatever language the library has active at call time. Indexed texts are built by
 * appending zero-padded numbers or ToString names to a category prefix, so hero 3 becomes
 * "Heroes/HEROES_HERO_NAME03". Many of these methods catch any exception and return a fixed
 * English error text instead. GetOfferingName is the only method that combines several lookups: it
 * fills a slot in an offering name with a hero rarity, a shop gacha name or an inventory item name
 * taken from other methods here.
 */
using System;
using static ClashOfClickers.Documents.User;
using I2.Loc;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Managers
{
    public class TextsInGameData : Singleton<TextsInGameData>
    {
        /// <summary>
        /// Composite format for the recruit-units tutorial mission term. The {0} slot receives the
        /// building type's ToString text, appended straight after RECRUIT_UNITS with no separator,
        /// so a type whose text is X yields "Tutorial/TUTORIAL_MISSION_RECRUIT_UNITSX". Renaming
        /// that type's members therefore changes which term ids are looked up.
        /// </summary>
        private const string RecruitUnitsTutorialMissionNameFormat = "Tutorial/TUTORIAL_MISSION_RECRUIT_UNITS{0}";

        /// <summary>
        /// Category prefix that GetDescriptionOfMissionWithId puts in front of mission ids. It
        /// already ends in the slash, so callers pass only the bare id: "ABC" becomes
        /// "Missions/ABC".
        /// </summary>
        private const string MissionTermIdPrefix = "Missions/";

        //BUILDER
        public string BATTLE_BUTTON_READY
        {
            // Builder-screen texts resolve under the "Builder/" category, and each term id equals
            // the property name. Every read is a separate library call, so a string kept by a
            // caller stays in the language that was active when it was read.
            get
            {
                return LocalizationManager.GetTermTranslation("Builder/BATTLE_BUTTON_READY");
            }
        }

        public string NOT_ENOUGH_ORBS
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Builder/NOT_ENOUGH_ORBS");
            }
        }

        public string NO_MORE_TROOPS_BUILDER
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Builder/NO_MORE_TROOPS_BUILDER");
            }
        }

        public string TOTEM_MESSAGE
        {
            get
            { 
                return LocalizationManager.GetTermTranslation("Builder/TOTEM_MESSAGE");
            }
        }

        public string BUILDER_COST_UNIT
        {
            get
            { 
                // BUILDER_COST_UNIT is returned untouched. Unlike GetShopPowerupsItemDescription,
                // nothing is formatted into it here, so any slot in the translation is left for
                // the caller to fill.
                return LocalizationManager.GetTermTranslation("Builder/BUILDER_COST_UNIT");
            }
        }

        public string UNITS_MESSAGE_STRONG
        {
            get
            { 
                return LocalizationManager.GetTermTranslation("Builder/UNITS_MESSAGE_STRONG");
            }
        }

        public string UNITS_MESSAGE_WEAK
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Builder/UNITS_MESSAGE_WEAK");
            }
        }

        public string NOT_ENOUGH_UNITS
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Builder/NOT_ENOUGH_UNITS");
            }
        }
        //---------------------------------------------------------

        //TUTORIAL
        public string TUTORIAL_CONTEXT_WELCOME
        { 
            // Fixed tutorial texts use the "Tutorial/" category. Other context terms with the same
            // TUTORIAL_CONTEXT_ prefix can still be reached through GetLevelUpTutorialContextText,
            // which builds that prefix from a suffix the caller supplies.
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_WELCOME");
            }
        }

        public string TUTORIAL_CONTEXT_BATTLEREWARD
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_BATTLEREWARD");
            }
        }

        public string TUTORIAL_CONTEXT_ORBUPGRADE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_ORBUPGRADE");
            }
        }

        public string TUTORIAL_CONTEXT_USEHERO
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_USEHERO");
            }
        }

        public string TUTORIAL_CONTEXT_SHIPUPGRADE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_SHIPUPGRADE");
            }
        }

        public string TUTORIAL_CONTEXT_CHEST
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_CHEST");
            }
        }

        public string TUTORIAL_CONTEXT_EQUIPHERO
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_EQUIPHERO");
            }
        }

        public string TUTORIAL_CONTEXT_PRESTIGE_1
        { 
            get
            { 
                // The prestige context steps present as properties are 1, 3 and 4. A step without
                // a property here can only be read through GetLevelUpTutorialContextText with its
                // suffix, for example "PRESTIGE_2".
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_PRESTIGE_1");
            }
        }

        public string TUTORIAL_CONTEXT_PRESTIGE_3
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_PRESTIGE_3");
            }
        }

        public string TUTORIAL_CONTEXT_PRESTIGE_4
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_PRESTIGE_4");
            }
        }

        public string TUTORIAL_CONTEXT_POTION_1
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_POTION_1");
            }
        }

        public string TUTORIAL_CONTEXT_APPLE_1
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_APPLE_1");
            }
        }

        public string TUTORIAL_CONTEXT_SKILLTREE_1
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_SKILLTREE_1");
            }
        }

        public string TUTORIAL_CONTEXT_RANKUP_1
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_RANKUP_1");
            }
        }

        public string TUTORIAL_CONTEXT_MISSIONS_START
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_MISSIONS_START");
            }
        }

        public string TUTORIAL_CONTEXT_MISSIONS_CLAIM
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_MISSIONS_CLAIM");
            }
        }

        public string TUTORIAL_CONTEXT_FINAL_1
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_FINAL_1");
            }
        }

        /// <summary>
        /// Tutorial mission titles share the TUTORIAL_MISSION_ prefix. The recruit-units titles of
        /// this family are not fixed properties; they come from GetRecruitUnitsTutorialMissionName
        /// with the building type appended.
        /// </summary>
        public string TUTORIAL_MISSION_COLLECTORB
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_MISSION_COLLECTORB");
            }
        }

        public string TUTORIAL_MISSION_WINBATTLE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_MISSION_WINBATTLE");
            }
        }

        public string TUTORIAL_MISSION_ORBUPGRADE
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_MISSION_ORBUPGRADE");
            }
        }

        public string TUTORIAL_MISSION_SHIPUPGRADE
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_MISSION_SHIPUPGRADE");
            }
        }

        public string TUTORIAL_MISSION_LEVEL_UP
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_MISSION_LEVEL_UP");
            }
        }

        public string TUTORIAL_MISSION_RANK_UP
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_MISSION_RANK_UP");
            }
        }

        public string GetLevelUpTutorialContextText(string tutorialLevelUp)
        {
            // The suffix is appended as given, with no padding or case change. "RANKUP_1" gives
            // "Tutorial/TUTORIAL_CONTEXT_RANKUP_1", the same term that TUTORIAL_CONTEXT_RANKUP_1
            // reads. A null suffix concatenates as empty and gives "Tutorial/TUTORIAL_CONTEXT_".
            // Any exception from the lookup is swallowed and replaced by the fixed English error
            // text, which callers receive as ordinary text.
            try
            {
                return LocalizationManager.GetTermTranslation("Tutorial/TUTORIAL_CONTEXT_" + tutorialLevelUp);
            }
            catch (Exception)
            {
                return "ERROR LEVEL UP TUTORIAL CONTEXT";
            }
        }

        public string GetRecruitUnitsTutorialMissionName(GameBuilderManager.BuildingType unitType)
        {
            // This method has no try/catch, so any exception from ToString or from the lookup
            // reaches the caller. string.Format fills only {0}, and the format constant has no
            // other slots.
            return LocalizationManager.GetTermTranslation(string.Format(RecruitUnitsTutorialMissionNameFormat, unitType.ToString()));
        }
        //---------------------------------------------------------

        //GENERAL
        public string PLAYER_ACTION_TAP
        {
            // General texts resolve under "General/". They are shared labels used across screens,
            // and each term id matches its property name.
            get
            {
                return LocalizationManager.GetTermTranslation("General/PLAYER_ACTION_TAP");
            }
        }

        public string PLAYER_ACTION_TAP_OR_SWIPE
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/PLAYER_ACTION_TAP_OR_SWIPE");
            }
        }

        public string PLAYER_ACTION_TAP_AND_HOLD
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/PLAYER_ACTION_TAP_AND_HOLD");
            }
        }

        public string LOCKED
        {
            get
            {
                // The General LOCKED term is separate from SHIP_LEVEL_LOCKED and from the hero
                // lock messages, so editing one does not change the others.
                return LocalizationManager.GetTermTranslation("General/LOCKED");
            }
        }

        public string BUTTON_CONFIRMATION
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_CONFIRMATION");
            }
        }

        public string BUTTON_OPTIONS
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_OPTIONS");
            }
        }

        public string BUTTON_MUSIC
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_MUSIC");
            }
        }

        public string BUTTON_SOUND_EFFECTS
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_SOUND_EFFECTS");
            }
        }

        public string BUTTON_NOTIFICATION
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_NOTIFICATION");
            }
        }

        public string BUTTON_RATE_US
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_RATE_US");
            }
        }

        public string BUTTON_CONTACT
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_CONTACT");
            }
        }

        public string BUTTON_CONFIRMATION_ON
        {
            get
            {
                // The ON and OFF variants are separate terms. This class does not choose between
                // them; the caller reads the one that matches the current state.
                return LocalizationManager.GetTermTranslation("General/BUTTON_CONFIRMATION_ON");
            }
        }

        public string BUTTON_CONFIRMATION_OFF
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/BUTTON_CONFIRMATION_OFF");
            }
        }

        public string COMING_SOON
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/COMING_SOON");
            }
        }

        public string KEEP_PLAYING
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/KEEP_PLAYING");
            }
        }

        public string TRANSITION_TO_BATTLE
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/TRANSITION_TO_BATTLE");
            }
        }

        public string TRANSITION_TO_BUILDER
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/TRANSITION_TO_BUILDER");
            }
        }

        public string DATE_FORMAT_DAYS
        {
            get
            {
                // DATE_FORMAT_DAYS, HOURS, MINUTES and SECONDS are returned only as translated
                // text. No date or duration is formatted into them here, so putting real values
                // into them happens in the caller.
                return LocalizationManager.GetTermTranslation("General/DATE_FORMAT_DAYS");
            }
        }

        public string DATE_FORMAT_HOURS
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/DATE_FORMAT_HOURS");
            }
        }

        public string DATE_FORMAT_MINUTES
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/DATE_FORMAT_MINUTES");
            }
        }

        public string DATE_FORMAT_SECONDS
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/DATE_FORMAT_SECONDS");
            }
        }

        public string DAILY_LOGIN_CLAIM
        {
            get
            {
                return LocalizationManager.GetTermTranslation("General/DAILY_LOGIN_CLAIM");
            }
        }
        //---------------------------------------------------------

        //LOCAL NOTIFICATIONS
        public string LOCAL_NOTIFICATION_OFFLINE
        {
            // Local notification texts resolve under "LocalNotifications/" at the moment of the
            // call. A returned string does not change if the language changes afterwards.
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_OFFLINE");
            }
        }

        public string LOCAL_NOTIFICATION_ENERGY
        {
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_ENERGY");
            }
        }

        public string LOCAL_NOTIFICATION_LIFE
        {
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_LIFE");
            }
        }

        public string LOCAL_NOTIFICACTION_SPECIAL_OFFER_ENDS
        {
            get
            {
                // The property name is spelled NOTIFICACTION but the term id is spelled
                // NOTIFICATION, and the same holds for the STARTS variant below. When matching
                // code to the localization source, search by the term id.
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_SPECIAL_OFFER_ENDS");
            }
        }

        public string LOCAL_NOTIFICACTION_SPECIAL_OFFER_STARTS
        {
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_SPECIAL_OFFER_STARTS");
            }
        }

        public string LOCAL_NOTIFICATION_MERCHANT
        {
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_MERCHANT");
            }
        }

        public string LOCAL_NOTIFICATION_DAILY_LOGIN_REWARD_AVAILABLE
        {
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_DAILY_LOGIN_REWARD_AVAILABLE");
            }
        }

        public string LOCAL_NOTIFICATION_DAILY_LOGIN_REMINDER_REWARD_EXPIRES
        {
            get
            {
                return LocalizationManager.GetTermTranslation("LocalNotifications/LOCAL_NOTIFICATION_DAILY_LOGIN_REMINDER_REWARD_EXPIRES");
            }
        }

        public string LocalNotificationForGachaWithIndex(int index)
        {
            string termId;
            // Only two indexes map to a term: 3 to the periodic gacha text and 4 to the daily
            // gacha text. Every other index, including 0 and negatives, leaves termId empty and
            // still calls the library with it. There is no try/catch here, so whatever the library
            // does with that id is passed straight back.
            switch (index)
            {
                case 3:
                    termId = "LocalNotifications/LOCAL_NOTIFICATION_PERIODIC_GACHA";
                    break;
                case 4:
                    termId = "LocalNotifications/LOCAL_NOTIFICATION_DAILY_GACHA";
                    break;
                default:
                    termId = string.Empty;
                    break;                    
            }

            return LocalizationManager.GetTermTranslation(termId);
        }
        //---------------------------------------------------------
        //POPUPS
        public string OFFLINE_EARNINGS
        { 
            get
            { 
                // OFFLINE_EARNINGS and OFFLINE_EARNINGS_NO_BOOSTER are separate "Popups/" terms.
                // The choice between them is made by the caller, not here.
                return LocalizationManager.GetTermTranslation("Popups/OFFLINE_EARNINGS");
            }
        }

        public string FAST_FORWARD_TITLE
        {
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/FAST_FORWARD_TITLE");
            }
        }

        public string FAST_FORWARD_RESULT_TITLE
        { 
            get
            {
                return LocalizationManager.GetTermTranslation("Popups/FAST_FORWARD_RESULT_TITLE");
            }
        }

        public string FAST_FORWARD_RESULT_EARNED
        { 
            get
            {
                return LocalizationManager.GetTermTranslation("Popups/FAST_FORWARD_RESULT_EARNED");
            }
        }

        public string OFFLINE_EARNINGS_NO_BOOSTER
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/OFFLINE_EARNINGS_NO_BOOSTER");
            }
        }

        public string ANSWER_YES
        { 
            get
            { 
                // ANSWER_YES and ANSWER_NO are generic popup answers kept apart from the General
                // confirmation ON/OFF pair.
                return LocalizationManager.GetTermTranslation("Popups/ANSWER_YES");
            }
        }

        public string ANSWER_NO
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/ANSWER_NO");
            }
        }

        public string ACHIEVEMENTS_NOT_AVAILABLE_TITLE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/ACHIEVEMENTS_NOT_AVAILABLE_TITLE");
            }
        }

        public string LEADERBOARD_NOT_AVAILABLE_TITLE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/LEADERBOARD_NOT_AVAILABLE_TITLE");
            }
        }
        
        /// <summary>
        /// Achievement and leaderboard unavailability messages exist per platform, as separate IOS
        /// and ANDROID terms, beside the shared titles above. This class does no platform check, so
        /// callers pick the variant.
        /// </summary>
        public string ACHIEVEMENTS_NOT_AVAILABLE_IOS
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/ACHIEVEMENTS_NOT_AVAILABLE_IOS");
            }
        }

        public string ACHIEVEMENTS_NOT_AVAILABLE_ANDROID
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/ACHIEVEMENTS_NOT_AVAILABLE_ANDROID");
            }
        }

        public string LEADERBOARD_NOT_AVAILABLE_IOS
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/LEADERBOARD_NOT_AVAILABLE_IOS");
            }
        }

        public string LEADERBOARD_NOT_AVAILABLE_ANDROID
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Popups/LEADERBOARD_NOT_AVAILABLE_ANDROID");
            }
        }
        //---------------------------------------------------------
        //PREFIGHT
        public string MENU_TITLE_PREFIGHT
        { 
            // Pre-fight texts resolve under "Prefight/".
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/MENU_TITLE_PREFIGHT");
            }
        }

        public string DIFFICULTY_1
        {
            get
            { 
                // The four difficulty labels are fixed properties, not an indexed lookup. Adding a
                // fifth level needs a new property here as well as a new term.
                return LocalizationManager.GetTermTranslation("Prefight/DIFFICULTY_1");
            }
        }

        public string DIFFICULTY_2
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/DIFFICULTY_2");
            }
        }

        public string DIFFICULTY_3
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/DIFFICULTY_3");
            }
        }

        public string DIFFICULTY_4
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/DIFFICULTY_4");
            }
        }

        public string PLAYER_STRENGTH
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/PLAYER_STRENGTH");
            }
        }

        public string ENEMY_STRENGTH
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/ENEMY_STRENGTH");
            }
        }

        public string PLAYER_ARMY
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/PLAYER_ARMY");
            }
        }

        public string BATTLE_BUTTON_FIGHT
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/BATTLE_BUTTON_FIGHT");
            }
        }

        public string DISBAND_BUTTON_BATTLE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prefight/DISBAND_BUTTON_BATTLE");
            }
        }

        public string PREFIGHT_LEVEL
        { 
            get
            { 
                // PREFIGHT_LEVEL is separate from UPGRADE_ORBS_LEVEL, SHIP_LEVEL and
                // HEROES_LEVEL_LABEL, so each screen's level label can be translated on its own.
                return LocalizationManager.GetTermTranslation("Prefight/PREFIGHT_LEVEL");
            }
        }
        //---------------------------------------------------------
        //UPGRADE ORBS
        public string MENU_TITLE_ORBS
        { 
            get
            { 
                // Orb upgrade texts resolve under "UpgradeOrbs/". The names and perk descriptions
                // below are indexed rather than fixed.
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/MENU_TITLE_ORBS");
            }
        }

        public string UPGRADE_ORBS_LEVEL_UP
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/UPGRADE_ORBS_LEVEL_UP");
            }
        }

        public string UPGRADE_ORBS_EVOLVE
        { 
            get
            {
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/UPGRADE_ORBS_EVOLVE");
            }
        }

        public string UPGRADE_ORBS_LEVEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/UPGRADE_ORBS_LEVEL");
            }
        }

        public string GetUpgradeOrbsUpgradeName(int indexUpgrade)
        {
            try
            {
                // The index is zero-padded to at least two digits between the fixed parts. 4 gives
                // "UpgradeOrbs/UPGRADE_ORBS_UPGRADE04_NAME" and 12 gives "...UPGRADE12_NAME"; 123
                // stays three digits and -1 becomes "-01". On any exception the fixed error text
                // is returned.
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/UPGRADE_ORBS_UPGRADE" + indexUpgrade.ToString("00") + "_NAME");
            }
            catch(Exception)
            {
                return "ERROR UPGRADE ORBS NAME";
            }
        }

        public string GetUpgradeOrsPerkDescription(int indexPerk)
        {
            try
            {
                // Perk descriptions use the same padding, so perk 7 reads
                // "UpgradeOrbs/UPGRADE_ORBS_PERK07_DESCRIPTION". The method name is spelled Ors
                // while the category is UpgradeOrbs; callers must use the name as written.
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/UPGRADE_ORBS_PERK" + indexPerk.ToString("00") + "_DESCRIPTION");
            }
            catch(Exception)
            {
                return "ERROR UPGRADE PERK DESCRIPTION";
            }
        }

        public string GetUpgradeOrbsPerkDescriptionForAllHeroes(int indexPerk)
        {
            try
            {
                // This is the same perk key with an _ALL_HEROES suffix, so perk 7 reads
                // "...PERK07_DESCRIPTION_ALL_HEROES". A perk index read through both methods needs
                // both terms.
                return LocalizationManager.GetTermTranslation("UpgradeOrbs/UPGRADE_ORBS_PERK" + indexPerk.ToString("00") + "_DESCRIPTION_ALL_HEROES");
            }
            catch(Exception)
            {
                return "ERROR UPGRADE PERK DESCRIPTION FOR ALL HEROES";
            }
        }
        //---------------------------------------------------------
        //SHIP
        public string MENU_TITLE_SHIP
        { 
            get
            { 
                // Ship texts resolve under "Ship/", with term ids matching the property names.
                return LocalizationManager.GetTermTranslation("Ship/MENU_TITLE_SHIP");
            }
        }

        public string TROOPS_EVOLUTION
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/TROOPS_EVOLUTION");
            }
        }

        public string TROOPS_EVOLUTION_DESCRIPTION
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/TROOPS_EVOLUTION_DESCRIPTION");
            }
        }

        public string SHIP_COST_UNIT
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/SHIP_COST_UNIT");
            }
        }

        public string SHIP_UPGRADE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/SHIP_UPGRADE");
            }
        }

        public string LEVEL_UP_SHIP
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/LEVEL_UP_SHIP");
            }
        }

        public string SHIP_LEVEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/SHIP_LEVEL");
            }
        }

        /// <summary>
        /// SHIP_LEVEL_LOCKED is its own term and is not built from SHIP_LEVEL, so both must be
        /// translated.
        /// </summary>
        public string SHIP_LEVEL_LOCKED
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Ship/SHIP_LEVEL_LOCKED");
            }
        }
        //---------------------------------------------------------
        //BATTLE
        public string BATTLE_BEGIN
        { 
            get
            { 
                // Battle texts resolve under "Battle/".
                return LocalizationManager.GetTermTranslation("Battle/BATTLE_BEGIN");
            }
        }

        public string BATTLE_BEGIN_TAPSWIPE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Battle/BATTLE_BEGIN_TAPSWIPE");
            }
        }

        public string BATTLE_USE_POWERUP
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Battle/BATTLE_USE_POWERUP");
            }
        }

        public string RESULT_VICTORY
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Battle/RESULT_VICTORY");
            }
        }

        public string RESULT_DEFEAT
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Battle/RESULT_DEFEAT");
            }
        }

        public string PLAYER_POWER
        { 
            get
            { 
                // PLAYER_POWER and ENEMY_POWER are separate terms from the Prefight
                // PLAYER_STRENGTH and ENEMY_STRENGTH. Changing one pair does not affect the other.
                return LocalizationManager.GetTermTranslation("Battle/PLAYER_POWER");
            }
        }

        public string ENEMY_POWER
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Battle/ENEMY_POWER");
            }
        }
        //---------------------------------------------------------
        //OFFERING
        public string GetOfferingName(int indexOffering, int subType)
        {
            string trans;
            // Offering 6 ignores subType and always reads subtype slot 00, so (6, 5) looks up
            // "Offerings/OFFERINGS_NAME_06_00".
            if(indexOffering == 6) //quest offering: subtype is always 0
            {
                trans = DoGetOfferingName(indexOffering, 0);
            }
            else if(indexOffering == 7) //hero offering: subtype represents rarity
            {
                // Offerings 7, 8 and 9 also read the 00 slot, but they treat that translation as a
                // composite format and put a name from another lookup into {0}. Trace (7, 2): the
                // base term is "Offerings/OFFERINGS_NAME_07_00", and {0} gets GetHeroRarity(2),
                // the text of "Heroes/HEROES_RARITY02".
                trans = DoGetOfferingName(indexOffering, 0);
                // string.Format runs outside DoGetOfferingName's try. A translation with a slot
                // beyond {0}, or with a malformed brace, therefore throws to the caller. If the
                // base lookup fell back to "ERROR OFFERING NAME", that text has no slots and
                // passes through unchanged.
                trans = string.Format(trans, GetHeroRarity(subType));
            }            
            else if(indexOffering == 8) //equipment offering: subtype represents shop gacha
            {
                trans = DoGetOfferingName(indexOffering, 0);
                // The gacha name comes from GetShopGachaName, which appends the index without
                // padding. subType 3 fills {0} with the text of "Shop/SHOP_GACHA_NAME_3".
                trans = string.Format(trans, GetShopGachaName(subType));
            }
            else if (indexOffering == 9) //item offering: subtype represents inventory item
            {
                trans = DoGetOfferingName(indexOffering, 0);
                // subType is cast to the inventory item type and named through
                // GetInventoryItemName. That method's term id is "InventoryItems/" plus the item's
                // ToString text.
                trans = string.Format(trans, GetInventoryItemName((UserInventory.Items)subType));
            }
            else //all other offerings default to default format
            {
                // Every other offering index uses subType directly as the second padded number, so
                // (3, 1) reads "Offerings/OFFERINGS_NAME_03_01".
                trans = DoGetOfferingName(indexOffering, subType);
            }

            return trans;
        }

        private string DoGetOfferingName(int indexOffering, int subType)
        {
            try
            {
                // Both numbers are padded to two digits and joined by an underscore, the same
                // scheme the short and long descriptions below use. Any exception yields the fixed
                // error text, which GetOfferingName may then pass through string.Format.
                return LocalizationManager.GetTermTranslation("Offerings/OFFERINGS_NAME_" + indexOffering.ToString("00") + "_" + subType.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR OFFERING NAME";
            }
        }

        public string GetOfferingShortDescription(int indexOffering, int subType)
        {
            try
            {
                // Short descriptions skip GetOfferingName's special cases. For offerings 6 to 9
                // the caller's subType goes straight into the key, so (7, 2) reads
                // "Offerings/OFFERINGS_SHORT_DESCRIPTION_07_02", not the 00 slot.
                return LocalizationManager.GetTermTranslation("Offerings/OFFERINGS_SHORT_DESCRIPTION_" + indexOffering.ToString("00") + "_" + subType.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR OFFERING SHORT DESCRIPTION";
            }
        }

        public string GetOfferingDescription(int indexOffering, int subType)
        {
            try
            {
                // Full descriptions use the same two-number key with DESCRIPTION_ in place of
                // SHORT_DESCRIPTION_, and nothing is formatted into them here.
                return LocalizationManager.GetTermTranslation("Offerings/OFFERINGS_DESCRIPTION_" + indexOffering.ToString("00") + "_" + subType.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR OFFERING DESCRIPTION";
            }
        }

        public string OFFERINGS_FREE
        {
            get
            { 
                // The fixed offering labels share the "Offerings/" category with the indexed names
                // above but take no index.
                return LocalizationManager.GetTermTranslation("Offerings/OFFERINGS_FREE");
            }
        }

        public string OFFERINGS_DOUBLE_REWARD
        {
            get
            { 
                return LocalizationManager.GetTermTranslation("Offerings/OFFERINGS_DOUBLE_REWARD");
            }
        }

        public string OFFERINGS_YOUR_REWARD
        {
            get
            { 
                return LocalizationManager.GetTermTranslation("Offerings/OFFERINGS_YOUR_REWARD");
            }
        }
        //---------------------------------------------------------
        //TOOLTIP
        public string GetTooltipDescription(int boosterId)
        {
            try
            {
                // Booster tooltips key on the booster id padded to two digits, so id 5 reads
                // "Tooltips/TOOLTIP_BOOSTER_05".
                return LocalizationManager.GetTermTranslation("Tooltips/TOOLTIP_BOOSTER_" + boosterId.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR TOOLTIP DESCRIPTION";
            }
        }

        public string TOOLTIP_PRESTIGE_POINTS_DESCRIPTION
        { 
            get
            { 
                // The property name and the term id differ: the prestige points text is stored
                // under "Tooltips/TOOLTIP_TOPBAR_C4". Renaming either side must keep this mapping.
                return LocalizationManager.GetTermTranslation("Tooltips/TOOLTIP_TOPBAR_C4");
            }
        }
        //---------------------------------------------------------
        //HEROES
        public string GetHeroName(int indexHero)
        {
            try
            {
                // Hero texts key on a two-digit index appended straight to the term name with no
                // separator, so hero 3 reads "Heroes/HEROES_HERO_NAME03". The skill, power-up,
                // rarity and affinity lookups below follow the same pattern.
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_HERO_NAME" + indexHero.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO NAME";
            }
        }

        public string GetHeroSkillName(int indexSkill)
        {
            try
            {
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_SKILL_NAME" + indexSkill.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO SKILL NAME";
            }
        }

        public string GetHeroSkillDescription(int indexSkill)
        {
            try
            {
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_SKILL_DESCRIPTION" + indexSkill.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO SKILL DESCRIPTION";
            }
        }

        public string GetHeroPowerUpName(int indexSkill)
        {
            try
            {
                // The power-up name and description methods take a parameter named indexSkill, but
                // they build HEROES_POWERUP_ keys, so the number selects a power-up term.
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_POWERUP_NAME" + indexSkill.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO POWERUP NAME";
            }
        }

        public string GetHeroPowerUpDescription(int indexSkill)
        {
            try
            {
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_POWERUP_DESCRIPTION" + indexSkill.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO POWERUP DESCRIPTION";
            }
        }

        public string GetHeroRarity(int indexRarity)
        {
            try
            {
                // GetOfferingName also calls this method for hero offerings, so rarity terms feed
                // offering titles as well as hero texts.
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_RARITY" + indexRarity.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO RARITY";
            }
        }

        public string GetHeroAffinitySkill()
        {
            try
            {
                // This method takes no index; every call reads the single HEROES_AFFINITY_SKILL
                // term, while the affinity power-ups below are indexed.
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_AFFINITY_SKILL");
            }
            catch(Exception)
            {
                return "ERROR HERO AFFINITY SKILL";
            }
        }

        public string GetHeroAffinityPowerUp(int index)
        {
            try
            {
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_AFFINITY_POWERUP" + index.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR HERO AFFINITY POWER UP";
            }
        }

        public string HEROES_REVIVE_COUNTDOWN
        { 
            get
            { 
                // The revive and rested countdowns are separate terms. Any remaining time is put
                // into them by the caller.
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_REVIVE_COUNTDOWN");
            }
        }

        public string HEROES_RESTED_COUNTDOWN
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_RESTED_COUNTDOWN");
            }
        }

        public string HEROES_MAX_RANK_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_MAX_RANK_LABEL");
            }
        }

        public string HEROES_NEXTRANK_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_NEXTRANK_LABEL");
            }
        }

        public string HEROES_HEAL_BUTTON_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_HEAL_BUTTON_LABEL");
            }
        }

        public string HEROES_REVIVE_BUTTON_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_REVIVE_BUTTON_LABEL");
            }
        }

        public string HEROES_LEVEL_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_LEVEL_LABEL");
            }
        }

        public string HEROES_MAX_LEVEL_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_MAX_LEVEL_LABEL");
            }
        }

        public string HEROES_RARITY_LOCKED_MESSAGE
        { 
            get
            { 
                // The term id has none of the underscores that the property name has between
                // RARITY, LOCKED and MESSAGE: HEROES_RARITYLOCKEDMESSAGE.
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_RARITYLOCKEDMESSAGE");
            }
        }

        public string HEROES_ASCEND_BATTLE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_ASCEND_BATTLE");
            }
        }

        public string HEROES_ASCEND_LEVEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_ASCEND_LEVEL");
            }
        }

        public string HEROES_ASCEND_LOCKED_STAGE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_ASCEND_LOCKED_STAGE");
            }
        }

        public string HEROES_ASCEND_LOCKED_LEVEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Heroes/HEROES_ASCEND_LOCKED_LEVEL");
            }
        }
        //---------------------------------------------------------
        //SHOP
        public string GetShopGachaName(int index)
        {
           // This is the only integer index in this class appended without padding: 3 reads
           // "Shop/SHOP_GACHA_NAME_3" and 12 reads "Shop/SHOP_GACHA_NAME_12". There is no
           // try/catch, so lookup exceptions reach the caller, including GetOfferingName.
           return LocalizationManager.GetTermTranslation("Shop/SHOP_GACHA_NAME_" + index);
        }

        public string SHOP_GACHA_FREE_LABEL
        { 
            get
            { 
                // The fixed shop labels resolve under "Shop/"; the indexed shop lookups follow
                // below.
                return LocalizationManager.GetTermTranslation("Shop/SHOP_GACHA_FREE_LABEL");
            }
        }

        public string SHOP_GACHA_REWARD_HARDCURRENCY_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_GACHA_REWARD_HARDCURRENCY_LABEL");
            }
        }

        public string SHOP_GACHA_REWARD_SOFT2_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_GACHA_REWARD_SOFT2_LABEL");
            }
        }

        public string SHOP_INFO_PREMIUM_GACHA_DESCRIPTION
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_INFO_PREMIUM_GACHA_DESCRIPTION");
            }
        }

        public string SHOP_INFO_PRESTIGE_GACHA_DESCRIPTION
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_INFO_PRESTIGE_GACHA_DESCRIPTION");
            }
        }

        public string SHOP_GACHA_INFO_TOTAL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_GACHA_INFO_TOTAL");
            }
        }

        public string SHOP_SKILLTREE_DEPENDENCY_LOCKED
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_SKILLTREE_DEPENDENCY_LOCKED");
            }
        }

        public string SHOP_SKILLTREE_MAX_LEVEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_SKILLTREE_MAX_LEVEL");
            }
        }

        public string SHOP_GACHA_SUMMON_BUTTON_LABEL
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Shop/SHOP_GACHA_SUMMON_BUTTON_LABEL");
            }
        }

        public string GetShopPowerupsItemName(int indexItem)
        {
            try
            {
                return LocalizationManager.GetTermTranslation("Shop/SHOP_POWERUPS_ITEM_NAME" + indexItem.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR SHOP POWERUP NAME";
            }
        }

        public string GetShopPowerupsItemDescription(int indexItem)
        {
            try
            {
                // Only items 1 and 2 get a percentage, 0.25 and 1.00; every other index keeps 0.
                // The value is multiplied by 100 and passed as {0}, so item 1 fills 25, item 2
                // fills 100 and item 3 fills 0. The number is formatted with the current culture.
                float porcentage = 0;
                switch (indexItem)
                {
                    case 1:
                        porcentage = 0.25f;
                        break;
                    case 2:
                        porcentage = 1.00f;
                        break;
                }
                
                // string.Format is inside the try, so a malformed or null translation is caught
                // and becomes the fixed error text instead of throwing.
                return string.Format(LocalizationManager.GetTermTranslation("Shop/SHOP_POWERUPS_ITEM_DESCRIPTION" + indexItem.ToString("00")), porcentage*100);
            }
            catch(Exception)
            {
                return "ERROR SHOP POWERUP DESCRIPTION";
            }
        }

        public string GetShopSkillName(int indexSkill)
        {
            try
            {
                // Skill tree names use the two-digit padding appended directly, so skill 8 reads
                // "Shop/SHOP_SKILLTREE_SKILLNAME08".
                return LocalizationManager.GetTermTranslation("Shop/SHOP_SKILLTREE_SKILLNAME" + indexSkill.ToString("00"));
            }
            catch (Exception)
            {
                return "ERROR SHOP SKILL NAME";
            }
        }

        public string GetShopSkillTreeFreePoints()
        {
            try
            {
                // These are fixed terms wrapped in try/catch like the indexed ones. Each method's
                // fallback text differs, so an error message shows which lookup failed.
                return LocalizationManager.GetTermTranslation("Shop/SHOP_SKILLTREE_FREE");
            }
            catch(Exception)
            {
                return "ERROR SHOP SKILL TREE FREE";
            }
        }

        public string GetShopSkillTreeMaxPoints()
        {
            try
            {
                return LocalizationManager.GetTermTranslation("Shop/SHOP_SKILLTREE_MAX");
            }
            catch(Exception)
            {
                return "ERROR SHOP SKILL TREE MAX";
            }
        }

        public string GetSpecialOfferTitle(int offerId)
        {
            // For these ints "D2" pads the same way as "00", so offer 5 reads
            // "Shop/SHOP_SPECIAL_OFFER_05". There is no try/catch here.
            return LocalizationManager.GetTermTranslation("Shop/SHOP_SPECIAL_OFFER_" + offerId.ToString("D2"));
        }

        public string SHOP_ITEM_OWNED_AMOUNT
        {
            get
            {
                return LocalizationManager.GetTermTranslation("Shop/SHOP_ITEM_OWNED_AMOUNT");
            }
        }
        //---------------------------------------------------------
        //PRESTIGE
        public string PRESTIGE_BONUS_DESC
        { 
            get
            { 
                // Prestige texts resolve under "Prestige/", with term ids matching the property
                // names.
                return LocalizationManager.GetTermTranslation("Prestige/PRESTIGE_BONUS_DESC");
            }
        }

        public string PRESTIGE_SOULS_DESC
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prestige/PRESTIGE_SOULS_DESC");
            }
        }

        public string PRESTIGE_WARNING
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prestige/PRESTIGE_WARNING");
            }
        }

        public string PRESTIGE_HINT
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Prestige/PRESTIGE_HINT");
            }
        }
        //---------------------------------------------------------
        //SETTINGS
        public string SETTINGS_SOUND_ON
        { 
            get
            { 
                // Settings has its own ON/OFF terms for sound, music and notifications, distinct
                // from the General BUTTON_CONFIRMATION_ON/OFF pair and from the General
                // BUTTON_MUSIC label.
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_SOUND_ON");
            }
        }

        public string SETTINGS_SOUND_OFF
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_SOUND_OFF");
            }
        }

        public string SETTINGS_MUSIC_ON
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_MUSIC_ON");
            }
        }

        public string SETTINGS_MUSIC_OFF
        { 
            get    
            { 
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_MUSIC_OFF");
            }
        }

        public string SETTINGS_NOTIFICATION_ON
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_NOTIFICATION_ON"); 
            }
        }

        public string SETTINGS_NOTIFICATION_OFF
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_NOTIFICATION_OFF");
            }
        }

        public string SETTINGS_SUPPORT_MESSAGE
        { 
            get
            { 
                return LocalizationManager.GetTermTranslation("Settings/SETTINGS_SUPPORT_MESSAGE");
            }
        }
        //---------------------------------------------------------
        //INVENTORY ITEMS
        public string GetInventoryItemRarity(int indexRarity)
        {
            try
            {
                // Item rarity uses its own ITEM_RARITY terms, separate from the hero rarity terms,
                // with the same two-digit padding: 2 reads "InventoryItems/ITEM_RARITY02".
                return LocalizationManager.GetTermTranslation("InventoryItems/ITEM_RARITY" + indexRarity.ToString("00"));
            }
            catch(Exception)
            {
                return "ERROR INVENTORY ITEM RARITY";
            }
        }

        public string GetInventoryItemName(UserInventory.Items item)
        {
            // The key is the item's ToString text with no extra word or padding, so renaming a
            // member of the item type changes which term is read. GetOfferingName reaches this
            // method for item offerings.
            return LocalizationManager.GetTermTranslation("InventoryItems/" + item.ToString());
        }

        public string GetInventoryItemDescription(UserInventory.Items item)
        {
            // The description appends _DESCRIPTION to the same name-based key. Neither this method
            // nor the name lookup catches exceptions.
            return LocalizationManager.GetTermTranslation("InventoryItems/" + item.ToString() + "_DESCRIPTION");
        }
        //---------------------------------------------------------
        //MISSIONS
        public string GetDescriptionOfMissionWithId(string missionId)
        {
            // missionId is appended as given, with no padding or case change. A null id
            // concatenates as empty and reads "Missions/".
            return LocalizationManager.GetTermTranslation(MissionTermIdPrefix + missionId);
        }
        //---------------------------------------------------------
        //ACHIEVEMENTS
        public string GetAchievementName(int achievementId)
        {
            // The achievement name, description and after-description keys share the two-digit id.
            // Achievement 9 reads ACHIEVEMENT_NAME_09, ACHIEVEMENT_DESCRIPTION_09 and
            // ACHIEVEMENT_DESCRIPTION_AFTER_09 under "Achievements/". None of these methods
            // catches exceptions.
            return LocalizationManager.GetTermTranslation("Achievements/ACHIEVEMENT_NAME_" + achievementId.ToString("00"));
        }

        public string GetAchievementDescription(int achievementId)
        {
            return LocalizationManager.GetTermTranslation("Achievements/ACHIEVEMENT_DESCRIPTION_" + achievementId.ToString("00"));
        }

        public string GetAchievementDescriptionAfter(int achievementId)
        {
            return LocalizationManager.GetTermTranslation("Achievements/ACHIEVEMENT_DESCRIPTION_AFTER_" + achievementId.ToString("00"));
        }
        //---------------------------------------------------------
    }
}
