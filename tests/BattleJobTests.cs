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
    /// A battle as the player fights it, through the start (host/) from a save: the fight button,
    /// the prefight screen, the battle (troops spawned in groups from the pools, fighters under
    /// AIManager whose attack clips' events deal the damage, a hero card spent), the result screen
    /// and the reward. The rules it rests on (damage, how a battle ends) are checked in this
    /// process on the boot scene's battle singletons, which are process-wide, so these run with the
    /// other boot tests.
    /// </summary>
    [Collection("BootData")]
    public class BattleJobTests
    {
        /// <summary>
        /// The boot scene's singletons that the battle reaches (Resources/Scenes/Boot.scene.json,
        /// with their inspector values); each test class starts from a fresh world.
        /// </summary>
        static readonly string[] Singletons =
        {
            "CocScreenManager", "BehaviourModifiersManager", "GachaManager", "GameBuilderManager",
            "GameBattleManager", "BoosterManager", "OfferingManager", "BattleRewardManager", "PowerupManager",
            "NativeManager", "LeaderboardAchievementsManager", "AudioManager", "CocTutorialManager",
            "AnalyticsManager", "AppsFlyerManager", "TextsInGameData", "AIManager", "PondMaskController",
            "HeroSkillsAssetsController", "InputManager", "TweenManager", "BattleData", "UnitAssetsManager",
            "HeroAssetsManager", "PoolManager",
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
        static string Errors => string.Join("\n", s_errors.Skip(Math.Max(0, s_errors.Count - 5)));

        /// <summary>
        /// The boot scene's battle part, made and initialised once in Startup's order, then a new
        /// player past the tutorial at the given stage with an army recruited at the buildings.
        /// </summary>
        static void Boot(int stage, int unitsPerBuilding)
        {
            if (CocScreenManager.Instance != null && BattleScreenController.ScreenController != null)
            {
                // A battle left before its result screen is reset as that screen does; then the
                // result screen's way back (SwitchToBuilderDelayed) closes the battle's screens.
                if (GameBattleManager.Instance.State != GameBattleManager.GameBattleState.Stopped) GameBattleManager.Instance.Reset();
                if (CocScreenManager.Instance.IsScreenVisible<BattleResultScreenController>()) CocScreenManager.Instance.CloseScreen(15);
                CocScreenManager.Instance.CloseScreen(BattleHUDScreenController.ScreenController);
                CocScreenManager.Instance.CloseScreen(BattleScreenController.ScreenController);
                PlayerLoopRunner.RunSeconds(1f);
            }
            TestWorld.LoadEconomy("battle-tests");
            if (!s_booted)
            {
                var bootManagers = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootPath, "Scenes", "Boot.scene.json")))["roots"]
                    .First(r => (string)r["name"] == "Managers")["children"];
                foreach (var name in Singletons)
                    SceneBuilder.Build(bootManagers.First(m => (string)m["name"] == name).ToString());
            }
            UserManager.Instance.Init();
            UserManager.Instance.ActiveSave = true;
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();
            EconomyManager.Instance.InitCaches();
            if (!s_booted)
            {
                s_booted = true;
                Sounds.LoadData();
                PluginsTemplate.Managers.AnalyticsManager.Instance.Init();
                PoolManager.Instance.Init();
                PlayerLoopRunner.RunUntil(() => PoolManager.Instance.LoadingFinished(), 10f);
                BehaviourModifiersManager.Instance.Init();
                GachaManager.Instance.Init();
                GameBuilderManager.Instance.Init();
                GameBattleManager.Instance.Init();
                OfferingManager.Instance.Init();
                BattleRewardManager.Instance.Init();
                PowerupManager.Instance.Init();
                CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<FXScreenController>(new TaldeNor.UI.ScreenManager.ShowParameters(95));
                Assert.True(PlayerLoopRunner.RunUntil(() => CocScreenManager.Instance.IsScreenVisible<FXScreenController>(), 5f), Errors);
            }
            BoosterManager.Instance.Init();

            while (UserManager.Instance.CurrentTutorial < ClashOfClickers.Documents.User.TutorialState.FREE_TIME) UserManager.Instance.GoToNextTutorial();
            UserManager.Instance.SetStage(stage);
            foreach (var building in new[] { GameBuilderManager.BuildingType.A, GameBuilderManager.BuildingType.B, GameBuilderManager.BuildingType.C })
                UserManager.Instance.IncreaseUnit(building, unitsPerBuilding, 1);
            EconomyManager.Instance.CacheEnemyArmy();
            UserManager.Instance.IdsDeckPlayerHeroes[0] = UserManager.Instance.AddHero(PoolManager.HeroType.FREYJA_NORMAL, 1)[0];
            HeroesManager.Instance.Init();
            BattleRewardManager.Instance.Init();
        }

        /// <summary>
        /// The builder's way into a battle (BuilderScreenController.SwitchToBattleDelayed): the
        /// battle screen loaded and shown, the clouds opening onto it and its HUD; then a tap to fight.
        /// </summary>
        static void StartBattle(GameBattleManager.BattleMode mode = GameBattleManager.BattleMode.Normal)
        {
            UnityEngine.Random.InitState(17);
            CocScreenManager.Instance.LoadScreenPrefabAsync<BattleScreenController>(() =>
            {
                BattleScreenController.ScreenController.ConfigureBattle(true, true, mode);
                CocScreenManager.Instance.ShowScreen(BattleScreenController.ScreenController);
            });
            Assert.True(PlayerLoopRunner.RunUntil(() => GameBattleManager.Instance.State == GameBattleManager.GameBattleState.PreTransition, 5f), Errors);
            Assert.True(PlayerLoopRunner.RunUntil(() => CocScreenManager.Instance.IsScreenVisible<BattleHUDScreenController>(), 5f), Errors);
            PlayerLoopRunner.RunSeconds(1f);
            Input.Tap(Vector2.zero);
            Assert.True(PlayerLoopRunner.RunUntil(() => GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Playing, 2f), GameBattleManager.Instance.State + Errors);
        }

        static bool Ended() => GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Win || GameBattleManager.Instance.State == GameBattleManager.GameBattleState.Lost;

        /// <summary>
        /// The result screen once the battle has ended (it resets the battle when it shows).
        /// </summary>
        static Transform ResultScreen()
        {
            Assert.True(PlayerLoopRunner.RunUntil(() => CocScreenManager.Instance.IsScreenLoaded<BattleResultScreenController>() && CocScreenManager.Instance.IsScreenVisible<BattleResultScreenController>(), 5f), Errors);
            return BattleResultScreenController.ScreenController.transform;
        }

        /// <summary>
        /// A player's save (a first launch wrote it) taken past the tutorial at stage 1, with an
        /// army recruited at the three buildings and a hero in the deck's first slot.
        /// </summary>
        static string PlayerSave(int unitsPerBuilding)
        {
            string save = BootTests.NewSaveFolder();
            BootTests.Launch(save, "wait 10", "quit");
            Application.persistentDataPath = save;
            if (EconomyManager.Instance == null)
            {
                var managers = new GameObject("Managers");
                managers.AddComponent<HeroesManager>();
                managers.AddComponent<EconomyManager>().Init(new GameObject("Startup").AddComponent<GoogleSpreadsheet>());
                managers.AddComponent<UserManager>();
                EconomyManager.Instance.LoadData();
                PlayerLoopRunner.RunFrame();
            }
            var user = UserManager.Instance;
            user.Init();
            user.CurrentTutorial = ClashOfClickers.Documents.User.TutorialState.DONE;
            foreach (var building in new[] { GameBuilderManager.BuildingType.A, GameBuilderManager.BuildingType.B, GameBuilderManager.BuildingType.C })
                user.IncreaseUnit(building, unitsPerBuilding, 1);
            user.IdsDeckPlayerHeroes[0] = user.AddHero(PoolManager.HeroType.FREYJA_NORMAL, 1)[0];
            user.SavePlayerData(true);
            return save;
        }

        /// <summary>The profile the game saved in that folder.</summary>
        static UserManager SavedProfile(string save)
        {
            Application.persistentDataPath = save;
            UserManager.Instance.Init();
            return UserManager.Instance;
        }

        /// <summary>The fight button opens the prefight screen, the second press goes to battle, a tap starts the fight.</summary>
        static readonly string[] ToBattle =
            { "wait 10", "tap SCR_BuilderHUD/Canvas/HUDRoot/Fight", "wait 2", "show", "tap Step/Prefight", "tap SCR_BuilderHUD/Canvas/HUDRoot/Fight", "wait 4", "touch 540 960", "wait 1" };

        [Fact]
        public void ABattleWonRaisesTheStageAndPaysTheReward()
        {
            string save = PlayerSave(20);
            CocDouble reward = EconomyManager.Instance.GetRewardForStage(0);

            var steps = HostPlay.Steps(BootTests.Launch(save, ToBattle.Concat(new[] {
                "tap SCR_BattleHUD/HUD/HeroesBar/Bar/Hero1/HeroButton", "wait 3", "show", "tap Step/Fight", "wait 60", "show", "quit" }).ToArray()));

            Assert.Contains("SCR_BuilderPrefight/Prefight/Panel/Power/Enemy \"", steps[0]);
            Assert.Contains("SCR_BuilderPrefight/Prefight/Panel/Deck/HeroCard(Clone) [tap]", steps[0]);
            // During the fight: the unit counts, and the hero card spent on the hero now fighting.
            Assert.Contains("SCR_BattleHUD/HUD/TopBar/PlayerUnits \"", steps[1]);
            Assert.Contains("SCR_BattleHUD/HUD/TopBar/EnemyUnits \"", steps[1]);
            Assert.Contains("SCR_BattleHUD/HUD/HeroesBar/Bar/Hero1/DeckNumber/Level \"1\"", steps[1]);
            Assert.DoesNotContain("Hero1/HeroButton [tap]", steps[1]);
            Assert.Contains("SCR_BattleResult/Result/Rewards/Gold \"" + reward.ToPrettyString(2) + "\"", steps[2]);
            Assert.Contains("SCR_BattleResult/Result/Continue [tap]", steps[2]);

            var user = SavedProfile(save);
            Assert.Equal(2, user.Stage);
            Assert.Equal(2, user.RecordStage);
            Assert.Equal(1, user.Victories);
            Assert.Equal(reward, user.Resource2);
            Assert.Single(user.PendingRewards);
        }

        /// <summary>At stage 7 the prefight's enemy hero card opens its popup, each skill described with its values.</summary>
        [Fact]
        public void AnEnemyHerosSkillsShowTheirValues()
        {
            string save = HostPlay.SavePastTheTutorial(0, 7);
            string shown = BootTests.Launch(save, "wait 10", "tap SCR_Popups/Canvas/PopupSpecialOffer(Clone)/_closeControlInput", "wait 1",
                "tap SCR_BuilderHUD/Canvas/HUDRoot/Fight", "wait 3", "tap SCR_BuilderPrefight/Prefight/Panel/Enemy/HeroCard(Clone)", "wait 2", "show", "quit");
            const string Skills = "SCR_Popups/Canvas/PopupEnemyHeroInfo(Clone)/Skills/";
            Assert.Contains(Skills + "Skill1/Description \"+5% speed for all units\"", shown);
            Assert.Contains(Skills + "Skill2/Description \"Meteor strikes the enemy: 50% to heroes, 10% to units\"", shown);
        }

        [Fact]
        public void ABattleLostCountsTheTryAndPaysNothing()
        {
            string save = PlayerSave(1);

            var steps = HostPlay.Steps(BootTests.Launch(save, ToBattle.Concat(new[] {
                "wait 70", "show", "tap Step/Result", "tap SCR_BattleResult/Result/Continue", "wait 6", "show", "quit" }).ToArray()));

            Assert.Contains("SCR_BattleResult/Result/Continue [tap]", steps[1]);
            Assert.DoesNotContain("SCR_BattleResult/Result/Rewards/Gold", steps[1]);
            // Continue takes the player back to the builder.
            Assert.Contains("== SCR_Builder\n", steps[2]);
            Assert.DoesNotContain("== SCR_Battle", steps[2]);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Stage/_stageText \"1\"", steps[2]);
            // The army went to battle: the buildings hold no units.
            Assert.Contains("SCR_Builder/Builder/Canvas/BuildingA/Rate \"0%\"", steps[2]);

            var user = SavedProfile(save);
            Assert.Equal(1, user.Stage);
            Assert.Equal(1, user.StageTries);
            Assert.Equal(1, user.Loses);
            Assert.Equal(CocDouble.Zero, user.Resource2);
            Assert.Empty(user.PendingRewards);
        }

        /// <summary>
        /// A unit of the pool's prefab fighting for a side, started the way the pool starts its
        /// units (enabled while the battle is on), away from the battlefield.
        /// </summary>
        static T Unit<T>(Fighter.FighterArquetype arquetype, float x) where T : Fighter
        {
            var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Battle/Warrior"), new Vector3(x, 100, 0), Quaternion.identity);
            go.SetActive(false);
            var fighter = go.AddComponent<T>();
            fighter.Arquetype = arquetype;
            go.SetActive(true);
            return fighter;
        }

        /// <summary>The hit point loss of a fighter struck once by another (its attack clip's damage frame).</summary>
        static float Hit(Fighter attacker, Fighter attacked)
        {
            float before = attacked.Hp;
            attacker.BeginAttack(attacked);
            attacker.OnMakeDamageFrameCallback();
            return before - attacked.Hp;
        }

        [Fact]
        public void DamageFollowsTheArchetypeAffinityAndTheAttackedFightersModifier()
        {
            Boot(1, 1);
            StartBattle();
            var parameters = EconomyManager.GlobalParameters;
            var ally = Unit<WarriorAlly>(Fighter.FighterArquetype.A, 50);
            float damage = ally.Damage;

            // A over C: the bonus; A against A: plain; B over A: the attacked one's defense.
            Assert.Equal(damage * (1 + parameters.DamageModifier), Hit(ally, Unit<WarriorEnemy>(Fighter.FighterArquetype.C, 52)), 4);
            Assert.Equal(damage, Hit(ally, Unit<WarriorEnemy>(Fighter.FighterArquetype.A, 54)), 4);
            Assert.Equal(damage * (1 - parameters.DefenseModifier), Hit(ally, Unit<WarriorEnemy>(Fighter.FighterArquetype.B, 56)), 4);

            // The ally hero (started by its pool) takes the enemy units' damage times its own modifier.
            var hero = PoolManager.Instance.GetHeroInGame(PoolManager.Army.ALLY, UserManager.Instance.IdsDeckPlayerHeroes[0]).GetComponent<HeroAlly>();
            var enemy = Unit<WarriorEnemy>(hero.Arquetype, 58);
            Assert.Equal(enemy.Damage, Hit(enemy, hero), 4);
            BehaviourModifiersManager.Instance.RunMetaSkill("META_COMBAT_ALLY_HERO_DAMAGE_BY_ENEMY_UNITS", 0.5f);
            try
            {
                Assert.Equal(enemy.Damage * 1.5f, Hit(enemy, hero), 4);
                // An ally unit striking the same hero's side gets no such factor.
                Assert.Equal(damage, Hit(ally, Unit<WarriorEnemy>(Fighter.FighterArquetype.A, 60)), 4);
            }
            finally
            {
                BehaviourModifiersManager.Instance.ResetPassiveModifiers();
            }
            Assert.True(PlayerLoopRunner.RunUntil(Ended, 70f));
            ResultScreen();
        }

        /// <summary>
        /// Aiming a power-up while the resurrection mask still fades out (that aim just ended)
        /// leaves only the new aim's mask on the battlefield.
        /// </summary>
        [Fact]
        public void APowerupAimedWhileTheOtherMaskFadesOutShowsOnlyItsOwnMask()
        {
            Boot(1, 1);
            StartBattle();
            var battle = BattleScreenController.ScreenController;
            battle.ShowPowerupModeSprite(true, true, true);
            PlayerLoopRunner.RunSeconds(1f);
            battle.ShowPowerupModeSprite(false, true);
            PlayerLoopRunner.RunFrame();
            battle.ShowPowerupModeSprite(true, true, false);
            PlayerLoopRunner.RunSeconds(1f);

            Assert.False(battle.transform.Find("Battle/ResurrectionPowerupMode").gameObject.activeSelf);
            Assert.True(battle.transform.Find("Battle/PowerupMode").gameObject.activeSelf);
            Assert.True(PlayerLoopRunner.RunUntil(Ended, 70f));
            ResultScreen();
        }

        /// <summary>A unit fighting one enemy keeps it as its target when another enemy that was attacking the unit dies.</summary>
        [Fact]
        public void AUnitKeepsItsTargetWhenAnotherAttackerDies()
        {
            Boot(1, 1);
            StartBattle();
            var ally = Unit<WarriorAlly>(Fighter.FighterArquetype.A, 50);
            var target = Unit<WarriorEnemy>(Fighter.FighterArquetype.A, 52);
            var attacker = Unit<WarriorEnemy>(Fighter.FighterArquetype.A, 54);
            // As SearchOpponent starts a fight: the ally on its target, then the other enemy on the ally.
            foreach (var (from, to) in new (Fighter, Fighter)[] { (ally, target), (attacker, ally) })
            {
                from.BeginAttack(to);
                from.AddAttacker(to);
                GameBattleManager.Instance.NotifyBeginAttack(from, to.GetInstanceID());
            }

            var killer = Unit<WarriorAlly>(Fighter.FighterArquetype.A, 56);
            while (attacker.Hp > 0) Hit(killer, attacker);
            attacker.UpdateMethod();

            Assert.Same(target, ally.AttackerAimed);
            Assert.True(PlayerLoopRunner.RunUntil(Ended, 70f));
            ResultScreen();
        }

        [Fact]
        public void TheBattleIsLostWhenTheClockRunsOutAndAlwaysWonInTheTutorial()
        {
            var parameters = EconomyManager.GlobalParameters;
            Boot(1, 20);
            float countDown = EconomyManager.GlobalParameters.BattleCountDown;
            EconomyManager.GlobalParameters.BattleCountDown = 3;
            try
            {
                StartBattle();
                Assert.True(PlayerLoopRunner.RunUntil(Ended, 10f));
                Assert.Equal(GameBattleManager.GameBattleState.Lost, GameBattleManager.Instance.State);
                Assert.Equal(0f, GameBattleManager.Instance.TimeRemaining);
                Assert.Equal(1, UserManager.Instance.Loses);
                ResultScreen();

                // The tutorial's battle (Ftue) ends in a win whatever happens on the field.
                Boot(1, 20);
                StartBattle(GameBattleManager.BattleMode.Ftue);
                Assert.True(PlayerLoopRunner.RunUntil(Ended, 10f));
                Assert.Equal(GameBattleManager.GameBattleState.Win, GameBattleManager.Instance.State);
                Assert.Equal(2, UserManager.Instance.Stage);
                ResultScreen();
            }
            finally
            {
                EconomyManager.GlobalParameters.BattleCountDown = countDown;
            }
        }
    }
}
