/*
 * Holds tutorial tuning values on a singleton, along with a list of tutorial missions that plug
 * into the mission system through IMission. Each mission reports itself as fully progressed, so
 * only its saved state decides whether it shows as complete or claimed. That state lives in
 * UserManager's TutorialMissionsState array, indexed by the mission's position in Missions.
 * GetMissionState fills the array lazily and SetMissionClaimed overwrites entries in it.
 * Reordering or inserting into Missions therefore changes which saved state each mission reads.
 */
using System;
using ClashOfClickers.MissionSystem;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.Managers {

    public class TutorialData : Singleton<TutorialData> {

        //BATTLE INFO
        public int TargetOrbsRecollected1 = 50;
        public int TargetOrbsRecollected2 = 55;
        public int TargetOrbsRecollected3 = 60;
        public int TargetOrbsRecollected4 = 65;

        public int TargetRecruitUnits1 = 10;
        public int TargetRecruitUnits2 = 50;
        public int TargetRecruitUnits3 = 100;
        public int TargetRecruitUnits4 = 150;

        public int StagePrestigeTutorial = 6;
        public int SkillTreeNode = 11;
        public float WaitUseHeroInBattle = 2f;
        public float WaitUsePowerUpInBattle = 2f;

        public int GachaIndexReplaced;
        public int InitialOrbs = 1100;

        public Mission[] Missions;

        [Serializable]
        public class Mission : IMission {

            [SerializeField]
            private string _missionId;
            [SerializeField]
            private int _targetAmount;
            [SerializeField]
            private Reward.RewardType _rewardType;
            [SerializeField]
            private int _rewardAmount;
            [SerializeField]
            private int _chestMissionPoints;

            public string Id {
                get { return _missionId; }
            }

            public string Description {
                get {
                    string result = TaldeNor.DesignPatterns.Singleton<TextsInGameData>.Instance.GetDescriptionOfMissionWithId(_missionId);
                    // Only texts containing a {0} placeholder are formatted, with the target
                    // amount printed by ToPrettyString(2); any other text is returned as is.
                    return result.Contains("{0}") ? string.Format(result, TargetAmount.ToPrettyString(2)) : result;
                }
            }

            public MissionSystem.Mission.State CurrentState {
                get { return TaldeNor.DesignPatterns.Singleton<TutorialData>.Instance.GetMissionState(this); }
            }

            public bool Showing { get; set; }

            public int Position { get; set; }

            /// <summary>
            /// Progress is fixed at full and CurrentAmount mirrors TargetAmount, so a tutorial
            /// mission never tracks partial progress.
            /// </summary>
            public float NormalizedProgress {
                get { return 1f; }
            }

            public CocDouble CurrentAmount {
                get { return TargetAmount; }
            }

            public CocDouble TargetAmount {
                get { return _targetAmount; }
            }

            public Reward Reward {
                get {
                    // A new Reward is built on each read, and the configured amount is applied as
                    // its multiplier rather than as a flat value.
                    return new Reward(_rewardType) {
                        AmountMultiplier = _rewardAmount
                    };
                }
            }

            public CocDouble RewardAmount {
                get { return _rewardAmount; }
            }

            public int ChestMissionPoints {
                get { return _chestMissionPoints; }
            }

            public void Hide() {
                Showing = false;
                // Hiding is what records the mission as Claimed in the saved state; ClaimReward
                // only grants the reward and leaves the state unchanged.
                TaldeNor.DesignPatterns.Singleton<TutorialData>.Instance.SetMissionClaimed(this);
            }

            public void ClaimReward() {
                Reward.GiveReward(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.Stage);
            }
        }

        public bool AreAllTutorialMissionsClaimed() {
            // True when no mission reports a state other than Claimed; each CurrentState read may
            // first create or extend the saved array.
            return Missions.Find(m => m.CurrentState != MissionSystem.Mission.State.Claimed) == null;
        }

        /// <summary>
        /// Lazily creates the saved state array sized to Missions.Length with every entry Complete,
        /// so tutorial missions start claimable. A saved array shorter than Missions is extended,
        /// keeping its entries and marking the added ones Complete.
        /// </summary>
        public MissionSystem.Mission.State GetMissionState(Mission mission) {
            int i = Missions.IndexOf(mission);
            var saved = UserManager.Instance.TutorialMissionsState;
            if(saved == null || saved.Length < Missions.Length) {
                UserManager.Instance.TutorialMissionsState = new MissionSystem.Mission.State[Missions.Length];
                for(int j = 0; j < UserManager.Instance.TutorialMissionsState.Length; j++) {
                    UserManager.Instance.TutorialMissionsState[j] = saved != null && j < saved.Length ? saved[j] : MissionSystem.Mission.State.Complete;
                }
            }
            return UserManager.Instance.TutorialMissionsState[i];
        }

        public void SetMissionClaimed(Mission mission) {
            int i = Missions.IndexOf(mission);
            // Writes straight into the saved array without resizing it, so it relies on
            // GetMissionState having already created an array that covers this index, as any read
            // of CurrentState does.
            UserManager.Instance.TutorialMissionsState[i] = MissionSystem.Mission.State.Claimed;
        }
    }
}
