using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;

namespace ClashOfClickers.MissionSystem
{
    /// <summary>
    /// Base of the missions: each subclass subscribes to one game event and reports it through
    /// OnMissionEventHandler; the events its restriction accepts count toward a target drawn from
    /// the data's range, and reaching it completes the mission, which can then be claimed for its
    /// reward.
    /// </summary>
    public abstract class Mission : IMission
    {
        #region Subclasses

        public enum State
        {
            InProgress,
            Complete,
            Claimed
        }

        /// <summary>
        /// One game event: the amount it adds to the mission and the named details restrictions
        /// read.
        /// </summary>
        public class EventArgs : System.EventArgs
        {
            /// <summary>
            /// Shared event of amount 1 without details, for events that only count.
            /// </summary>
            public static readonly EventArgs Default = GetNewDefaultEvent();

            public CocDouble Amount { get; private set; }

            public Dictionary<string, object> Arguments { get; private set; }

            public EventArgs(CocDouble amount)
            {
                Amount = amount;
                Arguments = new Dictionary<string, object>();
            }

            /// <summary>
            /// A new event of amount 1, for callers that fill in their own details.
            /// </summary>
            public static EventArgs GetNewDefaultEvent()
            {
                return new EventArgs(1);
            }
        }

        /// <summary>
        /// What the save keeps of a current mission; its type and restriction come back from the
        /// mission data with the same id.
        /// </summary>
        [System.Serializable]
        public class PersistenceData
        {
            public string Id;
            public State State;
            public CocDouble CurrentAmount;
            public CocDouble TargetAmount;
            public CocDouble RewardAmount;
        }

        #endregion

        #region Events

        public delegate void MissionUpdateEventHandler();

        /// <summary>
        /// Raised whenever the progress or the state changes.
        /// </summary>
        public event MissionUpdateEventHandler OnMissionUpdate = delegate { };

        /// <summary>
        /// Raised once, when the target is reached.
        /// </summary>
        public event System.Action<Mission> OnMissionCompleted = delegate { };

        #endregion

        #region Private data

        private readonly Restriction _restriction;
        private readonly MissionStatistics _statistics;
        private PersistenceData _data;

        #endregion

        #region Properties

        public string Id
        {
            get { return _data.Id; }
        }

        public string Description
        {
            get
            {
                string result = Singleton<TextsInGameData>.Instance.GetDescriptionOfMissionWithId(Id);
                return result.Contains("{0}") ? string.Format(result, TargetAmount.ToPrettyString(2)) : result;
            }
        }

        public State CurrentState
        {
            get { return _data.State; }
        }

        public float NormalizedProgress
        {
            get { return Mathf.Clamp01((CurrentAmount / TargetAmount).ToFloat()); }
        }

        public CocDouble CurrentAmount
        {
            get { return _data.CurrentAmount; }
        }

        public CocDouble TargetAmount
        {
            get { return _data.TargetAmount; }
        }

        public Reward Reward { get; private set; }

        public CocDouble RewardAmount
        {
            get { return _data.RewardAmount; }
        }

        public int ChestMissionPoints { get; private set; }

        /// <summary>
        /// The mission's state as the save keeps it: the mission works on this object itself, so
        /// a save holding it holds the latest progress. Setting it puts back what a save kept.
        /// </summary>
        public PersistenceData Persistence
        {
            get { return _data; }
            set
            {
                _data = value;
                Reward = new Reward(Reward.Type) { AmountMultiplier = value.RewardAmount };
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Draws the target and the reward amount from their ranges; the mission starts in
        /// progress from zero.
        /// </summary>
        protected Mission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
        {
            _restriction = restriction;
            _statistics = statistics;
            ChestMissionPoints = chestPointsMission;

            _data = new PersistenceData
            {
                Id = id,
                State = State.InProgress,
                CurrentAmount = CocDouble.Zero,
                TargetAmount = CocDouble.Lerp(targetAmountRange.Min, targetAmountRange.Max, Random.value).Round(),
                RewardAmount = CocDouble.Lerp(rewardAmountRange.Min, rewardAmountRange.Max, Random.value).Round()
            };
            Reward = new Reward(rewardType) { AmountMultiplier = _data.RewardAmount };
        }

        #endregion

        #region Public methods

        public void ClaimReward()
        {
            _data.State = State.Claimed;
            Reward.GiveReward(Singleton<UserManager>.Instance.Stage);
            OnMissionUpdate();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Counts an event the restriction accepts toward the target, while the mission is in
        /// progress; reaching the target completes the mission.
        /// </summary>
        protected void OnMissionEventHandler(EventArgs eventArgs)
        {
            if (CurrentState != State.InProgress || !_restriction.EventMeetsRestriction(eventArgs))
            {
                return;
            }

            _statistics.UpdateProgressOnCurrentCycle(eventArgs.Amount);
            _data.CurrentAmount = _data.CurrentAmount + eventArgs.Amount;

            if (_data.CurrentAmount >= _data.TargetAmount)
            {
                _data.CurrentAmount = new CocDouble(_data.TargetAmount);
                _data.State = State.Complete;
                _statistics.CompleteMission();
                OnMissionUpdate();
                OnMissionCompleted(this);
            }
            else
            {
                OnMissionUpdate();
            }
        }

        #endregion
    }
}
