using System;
using UnityEngine;
using ClashOfClickers.Managers;
using ClashOfClickers;
using ClashOfClickers.UI;
using UnityEngine.UI;
using ClashOfClickers.Documents;
using ClashOfClickers.Tutorial;
using TaldeNor;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using TaldeNor.Utils;
using PluginsTemplate.Managers;

/// <summary>
/// Prestige manager.
/// </summary>
public class PrestigeManager : Singleton<PrestigeManager>
{
	#region Members

	private bool _recentPrestigeDone;

	#endregion

	#region Properties

	/// <summary>
	/// Gets a value indicating whether the most recent prestige is done.
	/// </summary>
	/// <value><c>true</c> if recent prestige done; otherwise, <c>false</c>.</value>
	public bool RecentPrestigeDone { get { return _recentPrestigeDone; } }

	#endregion

	#region Methods

	/// <summary>
	/// Init this manager.
	/// </summary>
	public void Init()
	{
		BuilderHUDScreenController.OnBattleBegin -= OnBattleBeginHandler;
		BuilderHUDScreenController.OnBattleBegin += OnBattleBeginHandler;

		GameBuilderManager.Instance.OnPrestige -= OnPrestigeHandler;
		GameBuilderManager.Instance.OnPrestige += OnPrestigeHandler;
	}

	/// <summary>
	/// Gets the prestige prestige points (when doing prestige).
	/// </summary>
	/// <returns>The prestige prestige points.</returns>
	public CocDouble GetPrestigePrestigePoints()
	{
		// When doing prestige
		return GetBasePrestigePoints();
	}

	/// <summary>
	/// Gets the base prestige points.
	/// </summary>
	/// <returns>The base prestige points.</returns>
	public CocDouble GetBasePrestigePoints()
	{
		return EconomyManager.Instance.CalculateBasePrestigePoints ();
	}

	/// <summary>
	/// Each prestige always restarts the player at stage 1.
	/// </summary>
	public int GetPrestigeStage()
	{
		return 1;
	}

	/// <summary>
	/// Gets the prestige resource 1.
	/// </summary>
	/// <returns>The prestige resource 1.</returns>
	public CocDouble GetPrestigeResource1()
	{
		// From total
		return UserManager.Instance.RecordPrestigeResource1 * EconomyManager.GlobalParameters.PrestigeResource1Factor;
	}

	/// <summary>
	/// Gets the prestige resource 2.
	/// </summary>
	/// <returns>The prestige resource 2.</returns>
	public CocDouble GetPrestigeResource2()
	{
		// From total
		return UserManager.Instance.RecordPrestigeResource2 * EconomyManager.GlobalParameters.PrestigeResource2Factor;
	}

	public CocDouble GetPrestigeSoulsAfterRagnarok()
	{
		return GetBasePrestigePoints();
	}
		
	/// <summary>
	/// Clears the flag that OnPrestigeHandler sets, then has the economy check the prestige points
	/// again.
	/// </summary>
	public void ResetRecentPrestige()
	{
		_recentPrestigeDone = false;
		EconomyManager.Instance.CheckIfPPEconomyChanged ();
	}

	/// <summary>
	/// Prestige is recommended once the current stage has reached the record stage.
	/// </summary>
	public bool IsPrestigeRecommended()
	{
		// Ready to prestige
		return UserManager.Instance.Stage >= UserManager.Instance.RecordStage;
	}

	/// <summary>
	/// Raises the prestige event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">E.</param>
	private void OnPrestigeHandler(object sender, EventArgs e)
	{
		// Update prestige count ++
		UserManager.Instance.NumPrestigeDone += 1;

		// The upgrade resource count is reset on every prestige, after NumPrestigeDone has been
		// incremented, so analytics reports the new count.
		UserManager.Instance.UpgradeResources.NumUpgradeResources = 0;

		// Analytics event
		AnalyticsManager.Instance.SendEventPrestige(UserManager.Instance.NumPrestigeDone,
			this.GetPrestigePrestigePoints(), UserManager.Instance.Stage);

		AppsFlyerManager.Instance.SendCustomRichEvent ("af_Prestige");

		// Set prestige flag
		_recentPrestigeDone = true;

		// New PP
		GameBuilderManager.Instance.ModifyPrestigePoints(GetPrestigePrestigePoints(), true, true);
		// New prestige points are granted before upgrades, units, ship and resource 1 are reset.
		EconomyManager.Instance.ResetUpgrades ();

		// Remove BASE units
		GameBuilderManager.Instance.UnProduceAllUnits(false);
		
		EconomyManager.Instance.ResetShip ();

		// Restore all to initial state
		GameBuilderManager.Instance.ResetResource1 ();

		// The stage goes back to GetPrestigeStage only after the analytics event has reported the
		// stage that was reached.
		UserManager.Instance.SetStage(GetPrestigeStage());

		// New Heroes
		HeroesManager.Instance.ChooseNewHeroes ();

		// Update Freemium Bar
		BuilderHUDFreemiumBarScreenController.ScreenController.UpdateProgress(true);

		// The save comes after every reset and after the previous Resource2 total is stored, so
		// the saved data holds the finished prestige.
		UserManager.Instance.SetPreviousResource2Total (UserManager.Instance.Resource2Total);
		UserManager.Instance.SavePlayerData(false);

		// Fast forward is recalculated last, once the stage and resources have been reset.
		FastForwardManager.Instance.RecalculateFastForward ();
	}

	private void OnBattleBeginHandler( BuilderHUDScreenController sender, EventArgs e )
	{
	}

	#endregion
}
