/*
 * Lets a player who has prestiged jump ahead from a stage well below their record. It decides
 * eligibility, charges soft or hard currency, grants a reward, sets the new stage and saves. Init
 * recomputes eligibility and subscribes to successful ship level ups and won battles, each of
 * which recomputes it again. Each recomputation caches economy quantities when eligible and
 * broadcasts the result, and a completed jump also raises OnFastForwardPerformed.
 */
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using ClashOfClickers.Event;

public class FastForwardManager : Singleton<FastForwardManager>
{
    #region [ Delegates ]

    public delegate void OnFastForwardChangeEventHandler(bool canFastForward);
    public delegate void FastForwardPerformedEventHandler();

    #endregion

    #region [ Events ]

    public event OnFastForwardChangeEventHandler OnFastForwardChange;
    public event FastForwardPerformedEventHandler OnFastForwardPerformed;

    /// <summary>
    /// Source label passed to the gem spend and the reward so both are tagged as stage skipping.
    /// </summary>
    const string SourceTag = "SkipStages";

    #endregion

    #region [ Public Methods ]

    /// <summary>
    /// Recalculates FastForward Parameters and subscribes to ship level up and battle end events.
    /// </summary>
    public void Init()
    {
        RecalculateFastForward();

        // Removing before adding keeps one registration each when Init is called more than once.
        Singleton<EconomyManager>.Instance.OnShipTryLevelUp -= OnShipTryLevelUpHandler;
        Singleton<EconomyManager>.Instance.OnShipTryLevelUp += OnShipTryLevelUpHandler;
        Singleton<GameBattleManager>.Instance.OnBattleEndResult -= OnBattleEndResultHandler;
        Singleton<GameBattleManager>.Instance.OnBattleEndResult += OnBattleEndResultHandler;
    }

    /// <summary>
    /// Calculates FastForward Parameters by invoking the Economy Manager.
    /// </summary>
    public void CacheFastForwardParameters()
    {
        Singleton<EconomyManager>.Instance.CalculateFastForwardQuantities();
    }

    /// <summary>
    /// Needs both the soft-currency cost and the ship level; the gem path uses the same ship level
    /// check with a fixed price from global parameters.
    /// </summary>
    public bool CanDoFastForwardSpendingC1()
    {
        return CanPayFastForwardC1Cost() && HasEnoughShipLevel();
    }

    public bool CanPayFastForwardC1Cost()
    {
        return Singleton<UserManager>.Instance.Resource1 >= Singleton<EconomyManager>.Instance.GetFastForwardC1Cost(true);
    }

    public bool HasEnoughShipLevel()
    {
        return Singleton<UserManager>.Instance.Ship.CurrentLevel >= Singleton<EconomyManager>.Instance.GetFastForwardShipLevel();
    }

    public bool CanDoFastForwardSpendingC3()
    {
        return CanPayFastForwardC3Cost() && HasEnoughShipLevel();
    }

    public bool CanPayFastForwardC3Cost()
    {
        return Singleton<UserManager>.Instance.Resource3Hard >= EconomyManager.GlobalParameters.SkipStageGemPrice;
    }

    public void DoFastForwardSpendingC1()
    {
        // Affordability is not checked here; CanDoFastForwardSpendingC1 holds that check.
        Singleton<GameBuilderManager>.Instance.UpdateResource1(-Singleton<EconomyManager>.Instance.GetFastForwardC1Cost(true), false);
        DoFastForward();   
    }

    public void DoFastForwardSpendingC3()
    {
        Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-EconomyManager.GlobalParameters.SkipStageGemPrice, SourceTag);
        DoFastForward();
    }

    /// <summary>
    /// Check if the player can fast forward (has done a prestige and is below the record stage minus the offset).
    /// </summary>
    /// <returns>If player can use fast forward, returns true, otherwise false.</returns>
    public bool CheckCanFastForward()
    {
        // E.g. record stage 50 and offset 10 give a limit of 40, so stages below 40 qualify; a
        // limit under 1 is clamped to 1.
        var maximumStage = Singleton<UserManager>.Instance.RecordStage - EconomyManager.GlobalParameters.FastForwardOffsetStage;
        if (maximumStage < 1)
        {
            maximumStage = 1;
        }

        if (Singleton<UserManager>.Instance.NumPrestigeDone > 0 && Singleton<UserManager>.Instance.Stage < maximumStage)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Recalculate the current FastForward Parameters and apply them.
    /// </summary>
    public void RecalculateFastForward()
    {
        // Parameters are cached only when eligible, and eligibility is evaluated again for the
        // broadcast.
        if (CheckCanFastForward())
        {
            CacheFastForwardParameters();
        }

        NotifyOnFastForwardChange(CheckCanFastForward());
    }

    #endregion

    void NotifyOnFastForwardChange(bool canFastForward)
    {
        if(OnFastForwardChange != null)
        {
            OnFastForwardChange(canFastForward);
        }
    }

    void OnShipTryLevelUpHandler(bool success)
    {
        if (success)
        {
            RecalculateFastForward();
        }
    }

    void OnBattleEndResultHandler(GameBattleManager sender, BattleEndResultEventArgs e)
    {
        if (e.BattleWin)
        {
            RecalculateFastForward();
        }
    }

    void DoFastForward()
    {
        // The reward and target stage are read from the economy before the stage changes. After
        // the move, heroes are rerolled, data is saved and eligibility is recomputed for the new
        // stage.
        Singleton<GameBuilderManager>.Instance.UpdateResource2(Singleton<EconomyManager>.Instance.GetFastForwardReward(), true, true, SourceTag);
        Singleton<UserManager>.Instance.SetStage(Singleton<EconomyManager>.Instance.GetFastForwardTargetStage());
        Singleton<HeroesManager>.Instance.ChooseNewHeroes();
        Singleton<UserManager>.Instance.SavePlayerData(false);
        RecalculateFastForward();

        if (OnFastForwardPerformed != null)
            OnFastForwardPerformed();
    }
}
