using ClashOfClickers.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Documents
{
	/// <summary>
	/// Ascend item (collectible) gacha reward; each portion is an item drawn among the items of one
	/// rarity.
	/// </summary>
	public class CollectibleGachaRewardInfo : FixedGachaRewardInfo
	{
		int _rarity;

		public CollectibleGachaRewardInfo(int rarity, int minAmount, int maxAmount, int minDivisions, int maxDivisions, FixedRewardAmountWeights amountWeights)
			: base(GachaManager.GachaRewardType.INVENTORY_ITEM, minAmount, maxAmount, minDivisions, maxDivisions, amountWeights)
		{
			_rarity = rarity;
		}

		public override List<DocGachaReward> GetRandomRewards()
		{
			List<DocGachaReward> returnedRewards = base.GetRandomRewards();

			List<int> itemsOfRarity = new List<int>();
			for (int i = 0; i < EconomyManager.Instance.GetCollectiblesCount(); i++)
			{
				if (EconomyManager.Instance.GetCollectible(i).Rarity == _rarity)
				{
					itemsOfRarity.Add(i);
				}
			}

			foreach (var reward in returnedRewards)
			{
				reward.Rarity = _rarity;
				//subtype = collectible index (UserInventory.Items)
				reward.SubType = itemsOfRarity[Random.Range(0, itemsOfRarity.Count)];
			}

			return returnedRewards;
		}
	}
}
