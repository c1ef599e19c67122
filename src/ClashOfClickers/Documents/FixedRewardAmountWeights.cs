/*
 * Weighted picker of percentage buckets: each added pair sets a bucket's upper percent and its
 * weight, and a draw returns a random percent inside the chosen bucket as a 0..1 factor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Documents
{
	public class FixedRewardAmountWeights
	{
		List<KeyValuePair<int,int>> _amountPercentageWeights;
		List<int> _weightSteps;
		int _totalWeight;

		public FixedRewardAmountWeights()
		{
			_amountPercentageWeights = new List<KeyValuePair<int, int>>();
			_weightSteps = new List<int>();
			_totalWeight = 0;
		}

		public void AddWeight(int amountPercentage, int weight)
		{
			_amountPercentageWeights.Add(new KeyValuePair<int, int>(amountPercentage, weight));
			_totalWeight += weight;
			_weightSteps.Add(_totalWeight);
		}

		public float GetRandomInverseLerp()
		{
			int weightStep = Random.Range(0, _totalWeight);

			int i = 0;
			// Finds the first cumulative step above the roll: weights (50,3),(100,1) give steps
			// 3,4, so rolls 0–2 pick 0–50% and roll 3 picks 50–100%. Zero-weight buckets are never
			// chosen; at least one positive weight is required.
			while (weightStep >= _weightSteps[i])
				++i;

			int upperLimit = _amountPercentageWeights[i].Key;
			int lowerLimit = (i != 0) ? _amountPercentageWeights[i-1].Key : 0;

			int rndAmount = Random.Range(lowerLimit, upperLimit+1);

			return rndAmount / 100f;
		}
	}
}
