/*
 * Hero gacha rewards: the base class splits the card total into entries, then each entry gets this
 * rarity, a hero index that no earlier entry uses, and a weighted random level.
 */
using ClashOfClickers.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Documents
{
	public class HeroGachaRewardInfo : FixedGachaRewardInfo
	{
		int _rarity;

		int _minLevel;
		int _maxLevel;
		FixedRewardAmountWeights _levelWeights;

		public HeroGachaRewardInfo(int rarity, int minCardsAmount, int maxCardsAmount, int minDivisions, int maxDivisions, FixedRewardAmountWeights amountWeights, int minLevel, int maxLevel, FixedRewardAmountWeights levelWeights) 
			: base(GachaManager.GachaRewardType.HERO, minCardsAmount, maxCardsAmount, minDivisions, maxDivisions,  amountWeights)
		{
			_rarity = rarity;
			_minLevel = minLevel;
			_maxLevel = maxLevel;
			_levelWeights = levelWeights;
		}

		public override List<DocGachaReward> GetRandomRewards()
		{
			List<DocGachaReward> returnedRewards = base.GetRandomRewards();

			//Has to differ
			List<int> differentSubtypes = new List<int>();

			foreach (var reward in returnedRewards)
			{
				reward.Rarity = _rarity;

				// The level is redrawn on every retry; there must be no more entries than
				// GetHeroesCount(), or no unused index remains and the loop never exits.
				do
				{
					//subtype = hero type
					reward.SubType = Random.Range(0, EconomyManager.Instance.GetHeroesCount());
					reward.Level = GetRandomLevel();
				} while (differentSubtypes.Contains(reward.SubType));

				differentSubtypes.Add(reward.SubType);
			}

			return returnedRewards;
		}

		int GetRandomLevel()
		{
			float factor = _levelWeights.GetRandomInverseLerp();

			// The int cast truncates, so _maxLevel comes only from a factor of exactly 1; levels
			// 1–10 with factor 0.5 give 5.
			return (int)Mathf.Lerp(_minLevel, _maxLevel, factor);
		}
	}
}
