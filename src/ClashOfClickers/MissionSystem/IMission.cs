namespace ClashOfClickers.MissionSystem
{
    /// <summary>
    /// What a mission row shows and claims, for regular and tutorial missions alike.
    /// </summary>
    public interface IMission
    {
        string Id { get; }

        string Description { get; }

        Mission.State CurrentState { get; }

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        float NormalizedProgress { get; }

        CocDouble CurrentAmount { get; }

        CocDouble TargetAmount { get; }

        Reward Reward { get; }

        CocDouble RewardAmount { get; }

        int ChestMissionPoints { get; }

        void ClaimReward();
    }
}
