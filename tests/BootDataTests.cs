/*
 * Checks the economy managers against the raw economy JSON they load, and checks the player's
 * profile as UserManager saves it to PlayerPrefs and reads it back. Every test calls Boot first,
 * then usually s_user.Init. The managers are built on the first Boot and kept in static fields, so
 * every later test reuses the same loaded data and UserManager. Each Boot also moves the save
 * folder, which gives each test its own PlayerPrefs. Expected values are always read from the same
 * JSON rows the managers parsed, so the tests follow the data rather than fixed numbers.
 */
using System;
using System.IO;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The singletons and PlayerPrefs are process-wide, so these tests run alone.
    /// </summary>
    [CollectionDefinition("BootData", DisableParallelization = true)]
    public class BootDataCollection
    {
    }

    /// <summary>
    /// The economy data read through EconomyManager (GoogleSpreadsheet → DocumentManager) and the
    /// player's profile saved and read back by UserManager through PlayerPrefs.
    /// </summary>
    [Collection("BootData")]
    public class BootDataTests
    {
        /// <summary>
        /// The expected values: the same data file the spreadsheet loader reads, parsed once per
        /// process.
        /// </summary>
        static readonly JObject Economy = JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootPath, GoogleSpreadsheet.DataFile + ".json")));
        /// <summary>
        /// Maps each sheet name to an array of rows, and each row maps a column name to its cell.
        /// </summary>
        static readonly JObject Sheets = (JObject)Economy["sheets"];

        /// <summary>
        /// Filled on the first Boot and reused by every later test, since the managers are never
        /// rebuilt.
        /// </summary>
        static EconomyManager s_economy;
        static UserManager s_user;
        static bool s_loadFinished;
        static readonly System.Collections.Generic.List<string> s_loadErrors = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The boot scene's pieces the data jobs need, made once: a singleton can't be made again
        /// after it is destroyed.
        /// </summary>
        static void Boot()
        {
            // A new, empty folder on every call, so no test sees another test's save.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "boot-data-tests", Guid.NewGuid().ToString("N"));
            if (s_economy != null)
            {
                // On later calls only the save switch is reset, because
                // SavingWaitsForActiveSaveUnlessForced leaves it off on the shared UserManager.
                s_user.ActiveSave = true;
                return;
            }

            var managers = new GameObject("Managers");
            // Its Update needs the tutorial manager this world lacks, and a frame runs for the data.
            managers.AddComponent<HeroesManager>().enabled = false;
            s_economy = managers.AddComponent<EconomyManager>();
            s_user = managers.AddComponent<UserManager>();
            var gss = new GameObject("Startup").AddComponent<GoogleSpreadsheet>();

            // Init comes before the handlers and LoadData, and the finish handler is attached
            // before loading so it can't miss the event.
            s_economy.Init(gss);
            s_economy.OnLoadDataFinish += () => s_loadFinished = true;
            // Errors and exceptions are collected only while the load's frame runs; the handler is
            // removed right after.
            Application.LogCallback onLog = (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) s_loadErrors.Add(message);
            };
            Application.logMessageReceived += onLog;
            s_economy.LoadData();
            PlayerLoopRunner.RunFrame();
            Application.logMessageReceived -= onLog;
        }

        /// <summary>
        /// Reloads PlayerPrefs from its file, so what Init reads is what was written to disk.
        /// </summary>
        static void ReloadPlayerPrefs()
        {
            Application.persistentDataPath = Application.persistentDataPath;
        }

        [Fact]
        public void TheEconomySheetsAreReadIntoTheDocuments()
        {
            Boot();
            s_user.Init();

            Assert.True(s_loadFinished);
            Assert.Empty(s_loadErrors);
            // The data version is the file's version and build joined by a dash.
            Assert.Equal((string)Economy["version"] + "-" + (string)Economy["build"], s_economy.CurrentDataVersion);

            var army = (JArray)Sheets["Enemy - Army"];
            // Rows are 0-based and levels 1-based, so level 2 is army[1] and stage 3's reward is
            // army[2].
            Assert.Equal((int)army[1]["EnemyAmount"], s_economy.GetEnemyArmyAtLevel(2).EnemyAmount);
            Assert.Equal(new CocDouble((string)army[2]["Reward"]), s_economy.GetRewardForStage(3));

            var maxOffline = Sheets["Global Parameters"].First(p => (string)p["Name"] == "MaxMinutesOffline");
            // Parsed with the invariant culture, because the cell uses a decimal point.
            Assert.Equal(double.Parse((string)maxOffline["Value"], System.Globalization.CultureInfo.InvariantCulture), EconomyManager.GlobalParameters.MaxMinutesOffline);

            var boosters = (JArray)Sheets["Boosters"];
            Assert.Equal(boosters.Count, s_economy.GetBoostersCount());
            // Booster id 1 is read from boosters[1], so ids match row positions.
            Assert.Equal(Enum.Parse<DocBooster.EnumType>((string)boosters[1]["Type"]), s_economy.GetBooster(1).GetBoosterType());

            Assert.Equal(((JArray)Sheets["Gachas"]).Count, s_economy.GetGachasCount());
            Assert.Equal(((JArray)Sheets["Collectibles"]).Count, s_economy.GetCollectiblesCount());
            Assert.Equal(((JArray)Sheets["Missions"]).Count, s_economy.Missions.Missions.Count);
            Assert.Equal(((JArray)Sheets["MissionChest"]).Count, s_economy.Missions.MissionChests.Count);
        }

        [Fact]
        public void TheProfileIsSavedToPlayerPrefsAndReadBack()
        {
            Boot();
            s_user.Init();
            // A new profile starts at stage 1 with no heroes.
            Assert.Equal(1, s_user.Stage);
            Assert.Equal(0, s_user.GetAllyHeroDataCount());

            s_user.ModifyResource1(new CocDouble(1234));
            // heroes[1] goes into deck slot 0, and heroes[0] is removed after the save, so the
            // read-back has to restore it.
            var heroes = s_user.AddHero(PoolManager.HeroType.FREYJA_NORMAL, 1, 2);
            s_user.IdsDeckPlayerHeroes[0] = heroes[1];
            // The stage goes from 1 to 2, the record stage follows it, and one tutorial step from
            // the start is RECRUIT_UNITS_1.
            s_user.IncreaseStage();
            s_user.GoToNextTutorial();
            s_user.SpecialOffersStatus.PendingOffers.Add(3);
            var nextDay = new DateTime(2030, 1, 2, 3, 4, 5);
            s_user.DailyLoginNextDayDate = nextDay;
            // Not forced; this works because Boot left ActiveSave on.
            s_user.SavePlayerData();

            // Changed after the save: the read-back must bring the saved values back.
            s_user.ModifyResource1(new CocDouble(1));
            s_user.RemoveHero(heroes[0]);
            // The file is re-read before the raw string is taken and before Init parses it.
            ReloadPlayerPrefs();
            string stored = PlayerPrefs.GetString("ud");
            s_user.Init();

            // The stored text has no plain "Resource1" key, yet the value 1234 still comes back.
            Assert.DoesNotContain("Resource1", stored);
            Assert.Equal(new CocDouble(1234), s_user.Resource1);
            Assert.Equal(2, s_user.Stage);
            Assert.Equal(2, s_user.RecordStage);
            Assert.Equal(User.TutorialState.RECRUIT_UNITS_1, s_user.CurrentTutorial);
            Assert.Equal(new[] { 3 }, s_user.SpecialOffersStatus.PendingOffers);
            Assert.Equal(nextDay, s_user.DailyLoginNextDayDate);
            Assert.Equal(heroes[1], s_user.IdsDeckPlayerHeroes[0]);
            // Two heroes again, although one was removed after the save.
            Assert.Equal(2, s_user.SortedHeroList.Count);
            var hero = s_user.GetAllyHeroDataById(heroes[0]);
            Assert.Equal(PoolManager.HeroType.FREYJA_NORMAL, hero.Type);
            Assert.Equal(1, hero.Rank);
            Assert.True(hero.IsAlive);
        }

        [Fact]
        public void TheSheetsDecimalsReadAlikeOnAMachineWithADecimalComma()
        {
            Boot();
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so parsing that used the current culture
                // would misread the cells. The finally block restores the culture because it is
                // process-wide.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var formulas = new FormulaManager();
                // A FormulaManager of its own, loaded the same way as in Boot, with one frame for
                // its data.
                formulas.Init(new GameObject("Startup").AddComponent<GoogleSpreadsheet>());
                formulas.LoadData();
                PlayerLoopRunner.RunFrame();

                var upgrade = Sheets["Upgrade Resources"][0];
                Assert.Equal(new CocDouble(double.Parse((string)upgrade["MultFactorC1"], System.Globalization.CultureInfo.InvariantCulture)), formulas.GetUpgradeResources(0).MultFactorC1);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnUnreadableSaveGivesANewProfile()
        {
            Boot();
            // Unparsable text under the profile key; Init drops it, builds a new profile and
            // writes that profile over the key.
            PlayerPrefs.SetString("ud", "not a saved profile");

            s_user.Init();

            Assert.Equal(1, s_user.Stage);
            Assert.Equal(CocDouble.Zero, s_user.Resource1);
            // A new profile has 25 upgrade entries.
            Assert.Equal(25, s_user.UpgradeResources.DataUpgradeResourcesList.Count);
            Assert.NotEqual("not a saved profile", PlayerPrefs.GetString("ud"));
        }

        [Fact]
        public void SavingWaitsForActiveSaveUnlessForced()
        {
            Boot();
            s_user.Init();
            // With saving off, the unforced save is skipped, so the read-back still holds 0 orbs;
            // the forced save writes anyway.
            s_user.ActiveSave = false;

            s_user.ModifyResource1(new CocDouble(5));
            s_user.SavePlayerData();
            ReloadPlayerPrefs();
            s_user.Init();
            Assert.Equal(CocDouble.Zero, s_user.Resource1);

            s_user.ModifyResource1(new CocDouble(5));
            s_user.SavePlayerData(true);
            ReloadPlayerPrefs();
            s_user.Init();
            Assert.Equal(new CocDouble(5), s_user.Resource1);
        }

        [Fact]
        public void AChestCostsAndGivesWhatTheRowOfThePlayersStageSays()
        {
            Boot();
            s_user.Init();
            var shop = Sheets["Gachas"].First(g => (string)g["GachaType"] == "Shop");
            int gachaId = (int)shop["GachaId"];
            // The shop gacha's reward rows in sheet order; at least two are needed for
            // lastMaxStage.
            var ranges = Sheets["NewGachaRewards"].Where(r => (int)r["GachaId"] == gachaId).ToList();
            // The second-to-last row's MaxStage is the last bound before the final row.
            int lastMaxStage = (int)ranges[ranges.Count - 2]["MaxStage"];

            // The first row, its last stage, and one stage past it, which falls into the next row.
            foreach (int stage in new[] { 1, lastMaxStage, lastMaxStage + 1 })
            {
                s_user.SetStage(stage);
                // The first row whose MaxStage is at or above the stage, or else the last row. For
                // example, with MaxStage 10 and 30, stage 10 picks the first row and stage 11 the
                // second.
                var row = ranges.FirstOrDefault(r => stage <= (int)r["MaxStage"]) ?? ranges.Last();
                DocGacha gacha = s_economy.GetGacha(gachaId);

                Assert.Equal(new CocDouble((string)row["Price"]), gacha.Price);
                // Exactly one fixed reward is hard currency, and it must equal the row's
                // GemsReward.
                var gems = gacha.GetFixedRewards().Single(r => r.Type == (int)GachaManager.GachaRewardType.HARD_CURRENCY);
                Assert.Equal(new CocDouble((int)row["GemsReward"]), gems.Count);
                var cards = gacha.GetHeroCardsAmountRangePerRarity().Single();
                // The cell holds "min-max", so "2-4" becomes [2, 4] and is compared to the single
                // rarity range's Key and Value.
                Assert.Equal(((string)row["HeroRarity1Cards"]).Split('-').Select(int.Parse), new[] { cards.Key, cards.Value });
            }
        }
    }
}
