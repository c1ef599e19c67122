using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A battle through the game's own joins: the battle screen loaded from Resources/ by the screen
    /// manager, troops spawned in groups from the pools, fighters searching, approaching and hitting
    /// each other under AIManager (their attack clips' events deal the damage), the end of the
    /// battle, the result screen and the reward. The singletons are process-wide, so these run with
    /// the other boot tests.
    /// </summary>
    [Collection("BootData")]
    public class BattleJobTests
    {
        /// <summary>
        /// The scene singletons the battle reaches, with the inspector values it needs (the boot
        /// scene's, for the battle's part). Only those not made by an earlier test are built.
        /// </summary>
        static readonly (Type type, string description)[] Singletons =
        {
            (typeof(CocScreenManager), "{\"name\": \"CocScreenManager\", \"components\": [\"CocScreenManager\"]}"),
            (typeof(BehaviourModifiersManager), "{\"name\": \"BehaviourModifiersManager\", \"components\": [\"BehaviourModifiersManager\"]}"),
            (typeof(GachaManager), "{\"name\": \"GachaManager\", \"components\": [\"GachaManager\"]}"),
            (typeof(GameBattleManager), "{\"name\": \"GameBattleManager\", \"components\": [\"GameBattleManager\", \"AlliesSpawnManager\", \"EnemiesSpawnManager\", \"HeroAlliesSpawnManager\", \"HeroEnemiesSpawnManager\", \"NotificationSpawnManager\", \"FXBattleSpawnManager\", \"FXPowerUpsSpawnManager\"]}"),
            (typeof(BoosterManager), "{\"name\": \"BoosterManager\", \"components\": [\"BoosterManager\"]}"),
            (typeof(BattleRewardManager), "{\"name\": \"BattleRewardManager\", \"components\": [\"BattleRewardManager\"]}"),
            (typeof(PowerupManager), "{\"name\": \"PowerupManager\", \"components\": [\"PowerupManager\"]}"),
            (typeof(PluginsTemplate.Managers.NativeManager), "{\"name\": \"NativeManager\", \"components\": [\"NativeManager\"]}"),
            (typeof(LeaderboardAchievementsManager), "{\"name\": \"LeaderboardAchievementsManager\", \"components\": [{\"type\": \"LeaderboardAchievementsManager\", \"fields\": {\"_leaderboardIdAndroid\": \"leaderboard_stage\", " +
                "\"_achievementsIdAndroid\": [\"achievement_zillionaire\", \"achievement_taphalla\", \"achievement_dreamteam\", \"achievement_scarecrow\", \"achievement_berserker\", \"achievement_believer\", \"achievement_armyghosts\", \"achievement_sacredtree\", \"achievement_gearup\", \"achievement_conquistador\"]}}]}"),
            (typeof(TaldeNor.Audio.AudioManager), "{\"name\": \"AudioManager\", \"components\": [\"TaldeNor.Audio.AudioManager\"]}"),
            (typeof(ClashOfClickers.Tutorial.CocTutorialManager), "{\"name\": \"CocTutorialManager\", \"components\": [\"CocTutorialManager\"]}"),
            (typeof(PluginsTemplate.Managers.AnalyticsManager), "{\"name\": \"AnalyticsManager\", \"components\": [\"AnalyticsManager\"]}"),
            (typeof(AppsFlyerManager), "{\"name\": \"AppsFlyerManager\", \"components\": [\"AppsFlyerManager\"]}"),
            (typeof(TextsInGameData), "{\"name\": \"TextsInGameData\", \"components\": [\"TextsInGameData\"]}"),
            (typeof(AIManager), "{\"name\": \"AIManager\", \"components\": [\"AIManager\"]}"),
            (typeof(HeroSkillsAssetsController), "{\"name\": \"HeroSkillsAssetsController\", \"components\": [\"HeroSkillsAssetsController\"]}"),
            (typeof(InputManager), "{\"name\": \"InputManager\", \"components\": [\"InputManager\"]}"),
            (typeof(TaldeNor.UI.TweenManager), "{\"name\": \"TweenManager\", \"components\": [\"TweenManager\"]}"),
            (typeof(PondMaskController), "{\"name\": \"PondMaskController\", \"components\": [\"PondMaskController\"]}"),
            (typeof(BattleData), "{\"name\": \"BattleData\", \"components\": [{\"type\": \"BattleData\", \"fields\": {" +
                "\"AllyDamageColor\": [1, 0.3, 0.3], \"EnemyDamageColor\": [1, 0.3, 0.3], \"DamageColorCurve\": {\"keys\": [{\"time\": 0, \"value\": 0}, {\"time\": 0.5, \"value\": 1}, {\"time\": 1, \"value\": 0}]}," +
                "\"DamageFromHeroGlowSeconds\": 0.3, \"DamageFromUnitGlowSeconds\": 0.15, \"GlowAnimationColor\": [1, 1, 1], \"GlowAnimationDelaySeconds\": 0.5, \"GlowAnimationSeconds\": 1," +
                "\"AlphaAnimationDelaySeconds\": 0, \"AlphaAnimationSeconds\": 2, \"AudioDelay\": 0.2, \"SpawnAllyGroupFrequency\": 2, \"SpawnEnemyGroupFrequency\": 2," +
                "\"AllyUnitsSpawnedPerGroup\": 4, \"EnemyUnitsSpawnedPerGroup\": 4, \"MinSecondsBeforeUsePowerUp\": 3, \"MaxSecondsBeforeUsePowerUp\": 8, \"MaxHpToTriggerPowerUps\": 0.5," +
                "\"MaxHpToTriggerHealingInmediatly\": 0.7, \"MinHeroesWithLessThanMaxHpToTriggerHealingInmediatly\": 2," +
                "\"HealingGlowColors\": [{\"duration\": 0.25, \"color\": [0.5, 1, 0.5]}, {\"duration\": 0.25, \"color\": [1, 1, 1]}]," +
                "\"PondGlowColors\": [{\"duration\": 0.25, \"color\": [0.7, 0.4, 1]}, {\"duration\": 0.25, \"color\": [1, 1, 1]}]," +
                "\"MixedPondAndHealingGlowColors\": [{\"duration\": 0.25, \"color\": [0.5, 1, 0.5]}, {\"duration\": 0.25, \"color\": [0.7, 0.4, 1]}]}}]}"),
            (typeof(UnitAssetsManager), "{\"name\": \"UnitAssetsManager\", \"components\": [{\"type\": \"UnitAssetsManager\", \"fields\": {" +
                "\"_allyAnimatorControllers\": [\"@Battle/Animators/Warrior\", \"@Battle/Animators/Warrior\", \"@Battle/Animators/Warrior\"]," +
                "\"_enemyAnimatorControllers\": [\"@Battle/Animators/Warrior\", \"@Battle/Animators/Warrior\", \"@Battle/Animators/Warrior\"]}}]}"),
            (typeof(HeroAssetsManager), "{\"name\": \"HeroAssetsManager\", \"components\": [{\"type\": \"HeroAssetsManager\", \"fields\": {" +
                "\"_heroAssetsReferences\": [" + string.Join(", ", Enumerable.Range(0, 12).Select(i => "{\"hero\": " + i + "}")) + "]," +
                "\"_heroFXSettingsList\": [" + string.Join(", ", Enumerable.Range(0, 6).Select(i => "{\"_rarity\": " + i + ", \"_scale\": 1}")) + "]}}]}"),
            (typeof(PoolManager), "{\"name\": \"PoolManager\", \"components\": [{\"type\": \"PoolManager\", \"fields\": {" +
                "\"battleWarriorObject\": {\"prefabs\": [{\"prefab\": \"@Battle/Warrior\", \"amount\": 10}]}," +
                "\"heroList\": [" + string.Join(", ", Enumerable.Range(0, 12).Select(i => "{\"_type\": " + i + ", \"_prefab\": \"@Battle/Hero\"}")) + "]," +
                "\"poolList\": [" +
                    "{\"type\": \"BattleFXFight\", \"prefabs\": [{\"prefab\": \"@Battle/FX/Fight\", \"amount\": 5}]}," +
                    "{\"type\": \"BattleBattleDead\", \"prefabs\": [{\"prefab\": \"@Battle/FX/Dead\", \"amount\": 5}]}," +
                    "{\"type\": \"BattleHeroDead\", \"prefabs\": [{\"prefab\": \"@Battle/FX/Dead\", \"amount\": 1}]}," +
                    "{\"type\": \"BattleHeroDamageAlly\", \"prefabs\": [{\"prefab\": \"@Battle/FX/Dead\", \"amount\": 1}]}," +
                    "{\"type\": \"BattleHeroDamageEnemy\", \"prefabs\": [{\"prefab\": \"@Battle/FX/Dead\", \"amount\": 1}]}]}}]}"),
        };

        static bool s_booted;
        static readonly List<string> s_errors = new List<string>();
        static BattleJobTests()
        {
            Application.logMessageReceived += (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) s_errors.Add(message + "\n" + stack);
            };
        }
        static string Errors => string.Join("\n", s_errors.Take(5));

        /// <summary>
        /// The boot scene's battle part, made and initialised once in Startup's order, then a new
        /// player past the tutorial at the given stage with an army recruited at the buildings.
        /// </summary>
        static void Boot(int stage, int unitsPerBuilding)
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "battle-tests", Guid.NewGuid().ToString("N"));
            if (EconomyManager.Instance == null)
            {
                var managers = new GameObject("Managers");
                managers.AddComponent<HeroesManager>();
                var economy = managers.AddComponent<EconomyManager>();
                managers.AddComponent<UserManager>();
                economy.Init(new GameObject("Startup").AddComponent<GoogleSpreadsheet>());
                economy.LoadData();
            }
            if (GameBuilderManager.Instance == null)
            {
                new GameObject("Builder").AddComponent<GameBuilderManager>().Init();
            }
            if (!s_booted)
            {
                foreach (var (type, description) in Singletons)
                {
                    var singleton = type;
                    while (!singleton.IsGenericType || singleton.GetGenericTypeDefinition() != typeof(Singleton<>)) singleton = singleton.BaseType;
                    if (singleton.GetProperty("Instance").GetValue(null) == null) SceneBuilder.Build(description);
                }
            }
            UserManager.Instance.Init();
            UserManager.Instance.ActiveSave = true;
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();
            if (!s_booted)
            {
                s_booted = true;
                Sounds.LoadData();
                PluginsTemplate.Managers.AnalyticsManager.Instance.Init();
                PoolManager.Instance.Init();
                PlayerLoopRunner.RunUntil(() => PoolManager.Instance.LoadingFinished(), 10f);
                BehaviourModifiersManager.Instance.Init();
                GachaManager.Instance.Init();
                GameBattleManager.Instance.Init();
                BoosterManager.Instance.Init();
                HeroesManager.Instance.Init();
                BattleRewardManager.Instance.Init();
                PowerupManager.Instance.Init();
                LeaderboardAchievementsManager.Instance.Init();
            }

            while (UserManager.Instance.CurrentTutorial < ClashOfClickers.Documents.User.TutorialState.FREE_TIME) UserManager.Instance.GoToNextTutorial();
            UserManager.Instance.SetStage(stage);
            foreach (var building in new[] { GameBuilderManager.BuildingType.A, GameBuilderManager.BuildingType.B, GameBuilderManager.BuildingType.C })
                UserManager.Instance.IncreaseUnit(building, unitsPerBuilding, 1);
            EconomyManager.Instance.CacheEnemyArmy();
            HeroesManager.Instance.Init();
            BattleRewardManager.Instance.Init();
        }

        /// <summary>
        /// The builder's way into a battle (without the cloud transition): the battle screen and its
        /// HUD loaded and shown, then a tap to fight.
        /// </summary>
        static void StartBattle()
        {
            CocScreenManager.Instance.LoadScreenPrefabAsync<BattleHUDScreenController>();
            CocScreenManager.Instance.LoadScreenPrefabAsync<BattleScreenController>(() =>
            {
                BattleScreenController.ScreenController.ConfigureBattle(false, true, GameBattleManager.BattleMode.Normal);
                CocScreenManager.Instance.ShowScreen(BattleScreenController.ScreenController);
            });
            Assert.True(PlayerLoopRunner.RunUntil(() => GameBattleManager.Instance.State == GameBattleManager.GameBattleState.PreTransition, 5f), Errors);
            PlayerLoopRunner.RunSeconds(1f);
            Input.Tap(Vector2.zero);
            Assert.True(PlayerLoopRunner.RunUntil(() => GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Playing, 2f), GameBattleManager.Instance.State + Errors);
        }

        static bool Ended() => GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Win || GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Lost;

        [Fact]
        public void ABattleWonRaisesTheStageAndPaysTheReward()
        {
            Boot(1, 20);
            var user = UserManager.Instance;
            CocDouble gold = user.Resource2;
            CocDouble reward = EconomyManager.Instance.GetRewardForStage(0);

            StartBattle();
            Assert.True(PlayerLoopRunner.RunUntil(Ended, 70f));

            Assert.Equal(GameBattleManager.GameBattleState.Win, GameBattleManager.Instance.State);
            Assert.Equal(2, user.Stage);
            Assert.Equal(2, user.RecordStage);
            Assert.Equal(1, user.Victories);
            Assert.Equal(gold + reward, user.Resource2);
            Assert.Equal(new[] { BattleRewardManager.Instance.GachaIndex }, user.PendingRewards);
        }
    }
}
