using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// Track monetary events.
    /// </summary>
	public static class GA_Business
    {
        /// <summary>
        /// Tracks a monetary event - if you had Google Play IAP.
        /// </summary>
        /// <param name="currency">Which currency you want the events tracked against.</param>
        /// <param name="amount">The amount of resources that the player just purchased.</param>
        /// <param name="itemType">
        /// The item type purchased as on your marketing webpage (ex. MyMegaPack).
        /// You can use this to find out the most popular items.
        /// </param>
        /// <param name="itemId">
        /// The identifier of the item.
        /// Used when a player can purchase more than one item of a type. ex. MyMegaPack.Pack3
        /// </param>
        /// <param name="cartType">Where in the game the purchase was made.</param>
        public static void NewEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            // "google_play" tags the store, and receipt and signature are passed on for
            // validation. In GameAnalytics, amount is in cents and currency is an ISO 4217 code,
            // so 0.99 USD is ("USD", 99).
            GA_Wrapper.AddBusinessEventWithReceipt(currency, amount, itemType, itemId, cartType, receipt, "google_play", signature);
        }

        /// <summary>
        /// Tracks a monetary event.
        /// </summary>
        /// <param name="currency">Which currency you want the events tracked against.</param>
        /// <param name="amount">The amount of resources that the player just purchased.</param>
        /// <param name="itemType">
        /// The item type purchased as on your marketing webpage (ex. MyMegaPack).
        /// You can use this to find out the most popular items.
        /// </param>
        /// <param name="itemId">
        /// The identifier of the item.
        /// Used when a player can purchase more than one item of a type. ex. MyMegaPack.Pack3
        /// </param>
        /// <param name="cartType">Where in the game the purchase was made.</param>
        public static void NewEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            // Same event without receipt or store tag, so it cannot be validated.
            GA_Wrapper.AddBusinessEvent(currency, amount, itemType, itemId, cartType);
        }
    }
}
