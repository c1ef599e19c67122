/*
 * Holds inspector-set tables of reward prefabs and booster visuals for reward displays.
 * AddRewardSpriteCompositionTo picks a prefab by offer kind, sub type and payment type. It puts an
 * instance under a UI parent at the parent's origin and configures its FXRewardCustomControl when
 * one is present. The booster getters index a separate array by id.
 */
using System;
using TaldeNor;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.Managers
{
	public class RewardsAssetsManager : Singleton<RewardsAssetsManager>
	{
		[Serializable]
		public class RewardSpriteCompositionArray
		{
			[SerializeField]
			public string RewardName;
			[SerializeField]
			public SpriteCompositionPerPayment[] SubTypes;
		}

		[Serializable]
		public class SpriteCompositionPerPayment
		{
			[SerializeField]
			public GameObject[] Payments;
		}

		[SerializeField]
		private RewardSpriteCompositionArray[] _RewardSpriteCompos;

		[Serializable]
		public class BoosterInterface
		{
			public Sprite Icon;
			public Color BackgroundColor;
		}

		[SerializeField]
		private BoosterInterface[] _boosterInterfaces;

		/// <summary>
		/// The indices are not range-checked, so each must lie within its array or the array access
		/// throws.
		/// </summary>
		public FXRewardCustomControl AddRewardSpriteCompositionTo(RectTransform parent, int offerKind, int subType, int paymentType = 0, bool shouldDeleteParentsChildren = true)
		{
			if (shouldDeleteParentsChildren)
			{
				foreach (Transform child in parent.transform)
				{
					// Unity's Destroy is deferred to the end of the frame, so the old children
					// still exist during the rest of this call.
					GameObject.Destroy(child.gameObject);
				}
			}

			GameObject item = GameObject.Instantiate(_RewardSpriteCompos[offerKind].SubTypes[subType].Payments[paymentType]);
		    RectTransform rt = item.GetComponent<RectTransform>();
            rt.SetParent(parent);
			rt.anchoredPosition = Vector3.zero;
			rt.localRotation = Quaternion.identity;
			rt.localScale = Vector3.one;

		    FXRewardCustomControl fxReward = item.GetComponent<FXRewardCustomControl>();
		    if (fxReward != null)
		    {
		        fxReward.ConfigureFromOfferKind(offerKind, subType);
		    }
            // Null when the prefab has no FXRewardCustomControl.
            return fxReward;
		}

		public Sprite GetBoosterIcon(int boosterId)
		{
			// boosterId indexes _boosterInterfaces directly, so ids must lie within its length.
			return _boosterInterfaces[boosterId].Icon;
		}
		public Color GetBoosterBackgroundColor(int boosterId)
		{
			return _boosterInterfaces[boosterId].BackgroundColor;
		}
	}
}
