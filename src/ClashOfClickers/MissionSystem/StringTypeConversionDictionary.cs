/*
 * Editor-created asset that maps identifiers from mission data to the classes and reward enum
 * values that implement them. Each lookup scans its array in order for the first entry whose Id
 * matches.
 */
using System;
using UnityEngine;

namespace ClashOfClickers.MissionSystem
{
    [CreateAssetMenu]
    public class StringTypeConversionDictionary : ScriptableObject
    {
        [Serializable]
        public class TypeConversionData
        {
            public string Id;
            public string TypeName;

            /// <summary>
            /// Resolved on every read with Type.GetType, which returns null when the name does not
            /// resolve.
            /// </summary>
            public Type Type { get { return Type.GetType(TypeName); } }
        }

        [Serializable]
        public abstract class EnumTypeConversionData
        {
            public string Id;
        }

        [Serializable]
        public class RewardTypeConversionData : EnumTypeConversionData
        {
            public Reward.RewardType RewardType;
        }

        [SerializeField] private TypeConversionData[] _missionsTypeDictionary;
        [SerializeField] private TypeConversionData[] _restrictionsTypeDictionary;
        [SerializeField] private RewardTypeConversionData[] _rewardsTypeDictionary;

        /// <summary>
        /// Returns null when no entry has this ID.
        /// </summary>
        public Type GetMissionClassType(string missionType)
        {
            return GetTypeWithId(missionType, _missionsTypeDictionary, "Mission of type " + missionType + " not found");
        }

        public Type GetRestrictionClassType(string restrictionType)
        {
            return GetTypeWithId(restrictionType, _restrictionsTypeDictionary, "Element of type " + restrictionType + " not found");
        }

        public Reward.RewardType GetRewardEnum(string rewardType)
        {
            return _rewardsTypeDictionary[IndexOf(rewardType, _rewardsTypeDictionary)].RewardType;
        }

        private Type GetTypeWithId(string id, TypeConversionData[] container, string errorMessage)
        {
            int index = 0;

            while (index < container.Length && container[index].Id != id)
            {
                index++;
            }

            return index >= container.Length ? null : container[index].Type;
        }

        /// <summary>
        /// Returns the first matching position, or the collection's length when none matches.
        /// </summary>
        private int IndexOf(string enumName, EnumTypeConversionData[] enumCollection)
        {
            int index = 0;

            while (index < enumCollection.Length && enumCollection[index].Id != enumName)
            {
                index++;
            }

            return index;
        }
    }
}
