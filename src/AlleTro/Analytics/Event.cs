/*
 * Holds a single analytics record and produces the signed request for it. InitEvent and
 * SetCustomDimensions fill one dictionary. CalculateBody merges that dictionary with the user info
 * and wraps it as a Record for the events stream. It then serializes the object to a UTF-8 body
 * and signs it through Header. RetryAttemp lengthens the timeout and re-serializes and re-signs
 * the event for each new attempt.
 */
using System.Collections.Generic;
using AlleTro.Analytics.DesignPatterns;
using UnityEngine;

namespace AlleTro.Analytics
{
    public class Event
    {
        /// <summary>
        /// Added to the timeout once per retry; see RetryAttemp.
        /// </summary>
        private readonly float          timeoutMultiplier   = 2.5f;

        private int                     retryCount;
        private float                   customTimeout;

        private Header                  header;

        /// <summary>
        /// JsonUtility writes only fields marked [SerializeField] or public, so this field and
        /// Record are the only parts of the request body.
        /// </summary>
        [SerializeField]
        private string                  DeliveryStreamName;

        [SerializeField]
        private Record                  Record;

        private byte[]                  body;
        private string                  apiMethod;
        private JSONObject              json;
        private Dictionary<string, string> customDimensions;

        public int RetryCount { get { return this.retryCount; } }
        public float CustomTimeout { get { return this.customTimeout; } }
        public Header Header { get { return this.header; } }
        public byte[] Body { get { return this.body; } }

        public Event()
        {
            this.header = new Header();
            this.customDimensions = new Dictionary<string, string>();
        }

        public void InitEvent(string action, string category, string label)
        {
            // These keys go into the same dictionary that SetCustomDimensions fills, so they must
            // be added after it.
            this.customDimensions.Add(Constants.ActionKey, action);
            this.customDimensions.Add(Constants.CategoryKey, category);
            this.customDimensions.Add(Constants.LabelKey, label);
            this.customDimensions.Add(Constants.DateKey, FormatDate.FormatAnalyticsDateTime(UnbiasedTimeManager.Instance.dateTime));
        }
        
        public void RetryAttemp(float defualtTimeout)
        {
            this.retryCount++;
            // A 10-second default gives 12.5 on the first retry and 15 on the second.
            this.customTimeout = defualtTimeout + this.retryCount * this.timeoutMultiplier;
            // The event is re-signed, so the header picks up a fresh timestamp for the new
            // attempt.
            UpdateHeader();
        }

        public void SetCustomDimensions(Dictionary<string, string> customDimensions)
        {
            this.customDimensions.Clear();
            this.customDimensions = this.customDimensions.Merge(customDimensions);
        }

        public void CalculateBody(string method = null)
        {
            // The sequence number is advanced before the user info is merged, so each body carries
            // a new value.
            Singleton<User>.Instance.CalculateSequenceNumber();
            this.json = new JSONObject(customDimensions.Merge(Singleton<User>.Instance.UserInfo));
            this.apiMethod = this.chooseApiMethod(method);
            this.DeliveryStreamName = Constants.EventsStreamKey;
            this.Record = new Record(this.json.ToString());
            // The body and the signed content are produced from the same pretty-printed
            // serialization, which keeps the signature matching the bytes that are sent.
            this.body = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(this, true).ToString());
            this.header.CalculateHeader(JsonUtility.ToJson(this, true).ToString(), this.apiMethod);
        }

        private void UpdateHeader()
        {
            this.body = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(this, true).ToString());
            this.header.CalculateHeader(JsonUtility.ToJson(this, true).ToString(), this.apiMethod);
        }

        private string chooseApiMethod(string method)
        {
            // With no method given, the target defaults to the Firehose PutRecord action.
            return method == null ? Constants.PutRecordTargetAmazon : method;
        }
    }
}
