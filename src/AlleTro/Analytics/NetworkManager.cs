using System.Collections;
using System.Collections.Generic;
using AlleTro.Analytics.DesignPatterns;
using AlleTro.IAPValidator;
using UnityEngine;

namespace AlleTro.Analytics
{
    /// <summary>
    /// Posts the events, one at a time and in queue order, to the records service. A send that
    /// fails or times out is signed again and queued at the back, up to maxRetries times.
    /// </summary>
    public class NetworkManager : Singleton<NetworkManager>
    {
        /// <summary>
        /// Where the records are posted. A run or a test points it at another service before the
        /// first send; the signature still names Constants.HostAmazon.
        /// </summary>
        public static string EndPoint = Constants.EndPointAmazon;

        private readonly float defaultTimeout = 10f;
        private readonly int maxRetries = 3;
        private readonly float idleInterval = 0.5f;

        private readonly List<Event> queue = new List<Event>();
        private bool initialized;

        public void Init()
        {
            if (this.initialized)
            {
                return;
            }
            this.initialized = true;
            StartCoroutine(sendLoop());
        }

        /// <summary>
        /// The body (and its signature) is made now, so the record carries the user data and the
        /// sequence number of the moment it was queued.
        /// </summary>
        public void EnqueueEvent(Event e)
        {
            e.CalculateBody();
            this.queue.Add(e);
        }

        /// <summary>
        /// Same as EnqueueEvent, but the event goes before every queued one.
        /// </summary>
        public void SendEventWithPriority(Event e)
        {
            e.CalculateBody();
            this.queue.Insert(0, e);
        }

        private IEnumerator sendLoop()
        {
            while (true)
            {
                if (this.queue.Count == 0)
                {
                    yield return Yielders.Get(this.idleInterval);
                    continue;
                }

                Event e = this.queue[0];
                this.queue.RemoveAt(0);
                yield return send(e);
            }
        }

        private IEnumerator send(Event e)
        {
            float timeout = e.RetryCount == 0 ? this.defaultTimeout : e.CustomTimeout;
            WWW www = new WWW(EndPoint, e.Body, e.Header.HeaderDict);
            yield return new WWWTimeout(www, timeout);

            bool sent = www.isDone && string.IsNullOrEmpty(www.error);
            if (!sent)
            {
                Debug.LogWarning("[ANALYTICS] record not sent (" + (www.isDone ? www.error : "timeout") + "), retry " + e.RetryCount);
                if (e.RetryCount < this.maxRetries)
                {
                    e.RetryAttemp(this.defaultTimeout);
                    this.queue.Add(e);
                }
            }
            www.Dispose();
        }
    }
}
