using System;
using System.Collections.Generic;
using System.IO;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.MissionSystem;
using PluginsTemplate.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The mission system on the managers it listens to: a mission built from the mission data
    /// through the type conversion asset counts the builder's orb events that its restriction
    /// accepts, completes, is replaced when claimed, pays its reward and fills the chest; its
    /// state lives in the saved profile. The singletons are process-wide, so these run with the
    /// other boot tests.
    /// </summary>
    [Collection("BootData")]
    public class MissionsTests
    {
        const string ManagerDescription =
            "{\"name\": \"MissionSystem\", \"components\": [{\"type\": \"MissionSystemManager\", \"fields\": {" +
            "\"_typeConversionDictionary\": \"@MissionSystem/StringTypeConversionDictionary\", \"_concurrentMissionsCount\": 1}}]}";

        /// <summary>
        /// Passive online orbs count; a tap's active orbs don't.
        /// </summary>
        static readonly DocMission PassiveOrbs = new DocMission
        {
            Id = "PassiveOrbs", Type = "GenerateOrbs",
            RestrictionType = "OrbsGenerationTypeRestriction", RestrictionParameters = new List<string> { "Online", "Pasiva" },
            MinStageReachedToStartMission = 1, TargetAmountRange = new NumericRange(100, 100),
            RewardType = "Gems", RewardAmountRange = new NumericRange(7, 7), ChestMissionPoints = 2,
        };

        static readonly DocMission EarnGold = new DocMission
        {
            Id = "EarnGold", Type = "EarnGold", RestrictionType = "NoRestriction", RestrictionParameters = new List<string>(),
            MinStageReachedToStartMission = 1, TargetAmountRange = new NumericRange(50, 50),
            RewardType = "Gold", RewardAmountRange = new NumericRange(1, 1), ChestMissionPoints = 1,
        };

        /// <summary>
        /// A new player with the economy loaded, the builder, and the mission data set to the
        /// given missions (the sheet's own rows come back after the test).
        /// </summary>
        internal static MissionSystemManager Boot(List<DocMission> savedDocs, params DocMission[] docs)
        {
            TestWorld.LoadEconomy("missions-tests");
            if (GameBuilderManager.Instance == null)
            {
                new GameObject("Builder").AddComponent<GameBuilderManager>().Init();
            }
            UserManager.Instance.Init();
            UserManager.Instance.ActiveSave = true;
            // Startup's order once the data and the profile are in; a tap's orbs need them.
            TestWorld.InitAfterData();
            // Paying a currency reports it to analytics.
            if (AnalyticsManager.Instance == null)
            {
                SceneBuilder.Create("Analytics", typeof(AnalyticsManager));
            }

            List<DocMission> data = EconomyManager.Instance.Missions.Missions;
            savedDocs.AddRange(data);
            data.Clear();
            data.AddRange(docs);

            var missions = SceneBuilder.Build(ManagerDescription).GetComponent<MissionSystemManager>();
            missions.Init();
            return missions;
        }

        internal static void RestoreData(List<DocMission> savedDocs)
        {
            EconomyManager.Instance.Missions.Missions.Clear();
            EconomyManager.Instance.Missions.Missions.AddRange(savedDocs);
        }

        [Fact]
        public void AMissionCountsTheEventsItsRestrictionAcceptsAndPaysItsRewardWhenClaimed()
        {
            var savedDocs = new List<DocMission>();
            try
            {
                MissionSystemManager missions = Boot(savedDocs, PassiveOrbs);
                EconomyManager.Instance.Missions.Missions.Add(EarnGold);
                Mission mission = missions.CurrentMissions[0];
                Assert.Equal(PassiveOrbs.Id, mission.Id);
                Assert.Equal(new CocDouble(100), mission.TargetAmount);

                var completed = new List<Mission>();
                var replaced = new List<Mission>();
                missions.OnMissionComplete += m => completed.Add(m);
                missions.OnMissionReplaced += (old, m) => replaced.Add(m);

                GameBuilderManager.Instance.NotifyVisualGenerationOrb(new CocDouble(60));
                GameBuilderManager.Instance.GenerateResourceTap();
                Assert.Equal(new CocDouble(60), mission.CurrentAmount);
                Assert.Equal(0.6f, mission.NormalizedProgress, 3);
                Assert.Equal(Mission.State.InProgress, mission.CurrentState);
                Assert.False(missions.IsAnyMissionCompleted);

                GameBuilderManager.Instance.NotifyVisualGenerationOrb(new CocDouble(60));
                Assert.Equal(Mission.State.Complete, mission.CurrentState);
                Assert.Equal(new CocDouble(100), mission.CurrentAmount);
                Assert.Equal(new[] { mission }, completed);
                Assert.True(missions.IsAnyMissionCompleted);
                Assert.True(missions.ThereIsPendingCompletedMissionsToNotify);
                Assert.Same(mission, missions.DequeuePendingMissionCompletedToNotify());
                Assert.False(missions.ThereIsPendingCompletedMissionsToNotify);

                // Claimed as the missions tab does: replaced first, then the reward paid.
                CocDouble gems = UserManager.Instance.Resource3Hard;
                Mission next = missions.GenerateNewMissionToReplace(mission);
                mission.ClaimReward();

                Assert.Equal(Mission.State.Claimed, mission.CurrentState);
                Assert.Equal(gems + 7, UserManager.Instance.Resource3Hard);
                Assert.Equal(EarnGold.Id, next.Id);
                Assert.Same(next, missions.CurrentMissions[0]);
                Assert.Equal(new[] { next }, replaced);
                Assert.Equal(2, missions.ChestMission.Progress);
                Assert.Equal(1, UserManager.Instance.PlayerMissionStatisctics.Find(s => s.MissionId == PassiveOrbs.Id).TimesCompleted);

                // The claimed mission no longer counts; the new one does, and keeps its progress in
                // the profile.
                GameBuilderManager.Instance.NotifyVisualGenerationOrb(new CocDouble(500));
                Assert.Equal(new CocDouble(100), mission.CurrentAmount);
                GameBuilderManager.Instance.ModifyResource2(new CocDouble(20), true, true, "Test");
                Assert.Equal(new CocDouble(20), next.CurrentAmount);
                Assert.Equal(EarnGold.Id, UserManager.Instance.CurrentMissions[0].Id);
                Assert.Equal(new CocDouble(20), UserManager.Instance.CurrentMissions[0].CurrentAmount);
            }
            finally
            {
                RestoreData(savedDocs);
            }
        }

        [Fact]
        public void TheRunningMissionsAndTheChestComeBackFromTheSavedProfile()
        {
            var savedDocs = new List<DocMission>();
            try
            {
                MissionSystemManager missions = Boot(savedDocs, EarnGold);
                EconomyManager.Instance.Missions.Missions.Add(PassiveOrbs);

                // A skipped mission is replaced by another, at no chest points.
                Mission skipped = missions.CurrentMissions[0];
                Mission skippedEvent = null;
                missions.OnMissionSkipped += (old, m) => skippedEvent = old;
                missions.SkipMission(skipped);
                Mission running = missions.CurrentMissions[0];
                Assert.Same(skipped, skippedEvent);
                Assert.Equal(PassiveOrbs.Id, running.Id);
                Assert.Equal(0, missions.ChestMission.Progress);

                GameBuilderManager.Instance.NotifyVisualGenerationOrb(new CocDouble(30));
                missions.ChestMission.AddPoints(3);
                Assert.Equal(3, missions.ChestMission.Progress);
                UserManager.Instance.SavePlayerData();

                // A restart: the profile read back from PlayerPrefs, the missions built again.
                Application.persistentDataPath = Application.persistentDataPath;
                UserManager.Instance.Init();
                missions.Init();

                Mission restored = missions.CurrentMissions[0];
                Assert.NotSame(running, restored);
                Assert.Equal(PassiveOrbs.Id, restored.Id);
                Assert.Equal(new CocDouble(30), restored.CurrentAmount);
                Assert.Equal(new CocDouble(100), restored.TargetAmount);
                Assert.Equal(new CocDouble(7), restored.RewardAmount);
                Assert.Equal(3, missions.ChestMission.Progress);

                // The chest holds no more than it requires, and then waits to be claimed.
                missions.ChestMission.AddPoints(10);
                Assert.Equal(missions.ChestMission.MissionPointsRequired, missions.ChestMission.Progress);
                Assert.True(missions.ChestMission.MissionComplete);
            }
            finally
            {
                RestoreData(savedDocs);
            }
        }
    }
}
