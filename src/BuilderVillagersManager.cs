/*
 * Shows builder villagers in step with the player's bought upgrades: one villager becomes visible
 * for every _spawnVillagerEveryNewUpgradeCount upgrades bought, up to the number of spawn slots.
 * Init must run first. It sets each slot's facing and works out how many villagers the current
 * purchase total already earns. It then shows those villagers, hides the rest, and subscribes to
 * EconomyManager level-ups so that later purchases reveal more slots in list order.
 */
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class BuilderVillagersManager : MonoBehaviour
{
    /// <summary>
    /// The step between villagers: with 2, five bought upgrades give 5 / 2 = 2 villagers by integer
    /// division.
    /// </summary>
    [SerializeField] private int _spawnVillagerEveryNewUpgradeCount = 2;

    private List<BuilderVillager> _currentBuilderVillagerSpawns;
    private BuilderScreenView.FacingInfo[] _villagersFacingInfo;

    /// <summary>
    /// Indices of slots that are still hidden, kept in reveal order; ActivateNewVillager always
    /// takes the front entry.
    /// </summary>
    private List<int> _notActivatedYetList;

    public void Init(List<BuilderVillager> currentBuilderVillagerSpawns, BuilderScreenView.FacingInfo[] villagersSpawnFacingInfo)
    {
        // The facing array is indexed by spawn position, so it needs at least as many entries as
        // there are spawns.
        for (int i = 0, count = currentBuilderVillagerSpawns.Count; i < count; i++)
        {
            currentBuilderVillagerSpawns[i].SetVillagerFacingDirection(villagersSpawnFacingInfo[i]);
        }

        int initialVillagers = UserManager.Instance.GetNumberOfBoughtUpgrades() / _spawnVillagerEveryNewUpgradeCount;
        // Clamping keeps the count within the available slots: with 3 slots, 10 bought upgrades
        // and a step of 2, 5 becomes 3.
        initialVillagers = Mathf.Clamp(initialVillagers, 0, currentBuilderVillagerSpawns.Count);

        _currentBuilderVillagerSpawns = currentBuilderVillagerSpawns;
        _villagersFacingInfo = villagersSpawnFacingInfo;

        InitActivateVillagers(initialVillagers);

        // Removing the handler before adding it keeps a repeated Init from subscribing it twice.
        Singleton<EconomyManager>.Instance.OnUpgradeLevelUp -= OnUpgradeLevelUpHandler;
        Singleton<EconomyManager>.Instance.OnUpgradeLevelUp += OnUpgradeLevelUpHandler;
    }

    public void InitActivateVillagers(int activeVillagers)
    {
        // The queue is rebuilt from scratch, so each call starts again from every slot in index
        // order.
        _notActivatedYetList = new List<int>();
        for (int i = 0; i < _currentBuilderVillagerSpawns.Count; ++i) _notActivatedYetList.Add(i);

        for (int i = 0; i < activeVillagers; ++i) ActivateNewVillager();
        // Only slots still in the queue after activation are hidden; activated slots stay active.
        for (int i = 0; i < _notActivatedYetList.Count; ++i)
            _currentBuilderVillagerSpawns[_notActivatedYetList[i]].gameObject.SetActive(false);
    }

    private void OnUpgradeLevelUpHandler(int upgradeIndex, int levelUpsCount)
    {
        DataSingleUpgradeResources upgradeResources = UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[upgradeIndex];
        // Only a first purchase counts (the level is then just the levels bought, 1, 10 or 50),
        // and a villager appears when the bought total hits a multiple of the step.
        if (upgradeResources.Level == levelUpsCount && UserManager.Instance.GetNumberOfBoughtUpgrades() % _spawnVillagerEveryNewUpgradeCount == 0)
        {
            ActivateNewVillager();
        }
    }

    private void ActivateNewVillager()
    {
        // Once every slot is shown, further level-ups change nothing.
        if (_notActivatedYetList.Count <= 0) return;
        const int positionInActivationsQueue = 0;
        int spawnPosition = _notActivatedYetList[positionInActivationsQueue];
        _notActivatedYetList.RemoveAt(positionInActivationsQueue);
        _currentBuilderVillagerSpawns[spawnPosition].gameObject.SetActive(true);
        // The facing is applied again after the object has been switched on.
        _currentBuilderVillagerSpawns[spawnPosition].SetVillagerFacingDirection(_villagersFacingInfo[spawnPosition]);
    }
}
