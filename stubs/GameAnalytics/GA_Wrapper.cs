// Stands in for the GameAnalytics SDK's native wrapper (GameAnalyticsSDK.Wrapper.GA_Wrapper), which
// the vendored GA_Business and GA_Design events call. No analytics service is reached: the events
// are logged with what they are given.
using UnityEngine;

namespace GameAnalyticsSDK.Wrapper
{
    public static class GA_Wrapper
    {
        public static void AddBusinessEventWithReceipt(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string store, string signature)
        {
            Debug.Log("[GameAnalytics] business " + currency + " " + amount + " " + itemType + ":" + itemId +
                " cart " + cartType + " store " + store + " receipt " + receipt + " signature " + signature);
        }

        public static void AddBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Debug.Log("[GameAnalytics] business " + currency + " " + amount + " " + itemType + ":" + itemId + " cart " + cartType);
        }

        public static void AddDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("[GameAnalytics] design " + eventName + " = " + eventValue);
        }

        public static void AddDesignEvent(string eventName)
        {
            Debug.Log("[GameAnalytics] design " + eventName);
        }
    }
}
