/*
 * Base for gacha rewards of one fixed type. It draws a total between the min and max amounts
 * through weighted percentage buckets, then splits that total into a random number of reward
 * entries. Subclasses call the base GetRandomRewards and fill extra fields on each entry. The
 * reward type is stored as the enum's int value.
 */
using ClashOfClickers.Managers;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Documents
{
	public abstract class FixedGachaRewardInfo
	{
		int _minAmount;
		int _maxAmount;

		int _minDivisions;
		int _maxDivisions;

		int _rewardType;

		FixedRewardAmountWeights _amountWeights;
		
		public FixedGachaRewardInfo(GachaManager.GachaRewardType rewardType, int minAmount, int maxAmount, int minDivisions, int maxDivisions, FixedRewardAmountWeights amountWeights)
		{
			_minAmount = minAmount;
			_maxAmount = maxAmount;
			_minDivisions = minDivisions;
			_maxDivisions = maxDivisions;
			
			_amountWeights = amountWeights;

			_rewardType = (int)rewardType;
		}

		public int MinAmount { get => _minAmount; }
		public int MaxAmount { get => _maxAmount;}

		public virtual List<DocGachaReward> GetRandomRewards()
		{
			List<DocGachaReward> returnedRewards = new List<DocGachaReward>();

			// Random.Range on ints excludes the upper bound, hence the +1 so _maxDivisions itself
			// can be drawn.
			int wantedDivisions = Random.Range(_minDivisions, _maxDivisions + 1);

			CocDouble maxAmount = GetRandomAmount().Round();

			// A total that rounds to 0 or below yields an empty list.
			if (maxAmount > 0)
			{
				for (int i = 1; i <= wantedDivisions; ++i)
				{
					// Each non-last division keeps one unit for each later division and takes 1
					// plus a random share of the rest; the last takes the remainder. Example: 3
					// divisions, total 10: i=1, value 0.4 gives 1+Round(2.8)=4, leaving 6; i=2,
					// value 0.5 gives 3, leaving 3; i=3 takes 3.
					CocDouble rewardAmount = (wantedDivisions != i) ? 1 + (Random.value * (maxAmount - 1- (wantedDivisions - i))).Round() : maxAmount;

					// With a total too small for one unit per division the random part goes
					// negative, and entries under 1 are dropped, so fewer entries than
					// wantedDivisions come back.
					if (rewardAmount >= 1)
					{
						DocGachaReward reward = new DocGachaReward();
						reward.Type = _rewardType;
						reward.Count = rewardAmount;
						maxAmount -= reward.Count;
						returnedRewards.Add(reward);
					}
				}
			}

			return returnedRewards;
		}

		CocDouble GetRandomAmount()
		{
			float factor = _amountWeights.GetRandomInverseLerp();

			// Mathf.Lerp clamps the factor to 0..1, keeping the amount within
			// _minAmount.._maxAmount; the float result is converted to CocDouble.
			return Mathf.Lerp(_minAmount, _maxAmount, factor);
		}
	}
}
