namespace ClashOfClickers.Managers
{
    using System.Collections.Generic;
    using ClashOfClickers.Documents;
    using TaldeNor.DesignPatterns;

    /// <summary>
    /// AppsFlyerManager class deals with sending custom event to AppsFlyer
    /// </summary>
    public class AppsFlyerManager : Singleton<AppsFlyerManager>
    {
        #region Analytic Custom Events
        private const string _turorial = "af_tutorial_completion";
        private const string _custom = "af_custom1";
        private const string _success = "af_success";

        /// <summary>
        /// One dictionary is reused by every send and cleared first, so parameters never carry over
        /// between events. It is not safe for overlapping calls.
        /// </summary>
        private Dictionary<string, string> _eventParameters = new Dictionary<string, string>();

        #endregion

        /// <summary>
        /// Send Custom Rich Event to AppsFlyer
        /// </summary>
        /// <param name="eventName"></param>
        public void SendCustomRichEvent(string eventName)
        {
            _eventParameters.Clear();

            AppsFlyer.trackRichEvent(eventName, _eventParameters);
        }

        /// <summary>
        /// Send Tutorial Complete Rich Event to AppsFlyer.
        /// </summary>
        public void SendTutorialRichEvent()
        {
            _eventParameters.Clear();
            _eventParameters.Add(_success, "completed");

            AppsFlyer.trackRichEvent(_turorial, _eventParameters);
        }

        /// <summary>
        /// Sends a purchase event to AppsFlyer
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="price"></param>
        /// <param name="currencyCode"></param>
        public void SendPurchaseRichEvent(string productId, string price, string currencyCode)
        {
            _eventParameters.Clear();

            _eventParameters.Add("af_content_id", productId);
            _eventParameters.Add("af_price", price);
            _eventParameters.Add("af_currency", currencyCode);
            // Revenue and price get the same string, so quantity is not reflected in the reported
            // revenue.
            _eventParameters.Add("af_revenue", price);

            AppsFlyer.trackRichEvent("af_purchase", _eventParameters);
        }
    }
}
