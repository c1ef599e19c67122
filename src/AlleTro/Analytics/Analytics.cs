/*
 * Collects analytics events from game code and hands them to the NetworkManager subsystem,
 * buffering them until the subsystems are ready. Awake fills a pool of reusable Event objects, and
 * Start attaches the Location, Session, User, Screen and NetworkManager components to this
 * GameObject and initializes them. The rest of the startup waits on a callback from Location,
 * which initializes User, Session and NetworkManager and then flushes the buffered events. Until
 * then, SendEvent and SendSystemEvent store each event in one of two lists. After that, events go
 * straight to NetworkManager. System events take a priority path there.
 */
using System.Collections.Generic;
using AlleTro.Analytics.DesignPatterns;
using UnityEngine;

namespace AlleTro.Analytics
{
    public class Analytics : Singleton<Analytics>
    {
        /// <summary>
        /// Every send takes its Event from this pool; it is filled once in initPool with
        /// sizeEventsPool new events.
        /// </summary>
        private EventsPool               pool;
        /// <summary>
        /// Shared by SendEvent and SendSystemEvent, and holds only the event most recently taken
        /// from the pool; the buffered lists keep their own references.
        /// </summary>
        private Event                    eventToSend;

        private int                      sizeEventsPool = 100;

        /// <summary>
        /// Stays false until the Location callback has initialized the other subsystems; while
        /// false, events are buffered instead of sent.
        /// </summary>
        private bool                     initialized;
        /// <summary>
        /// Public events that were sent before initialization, flushed in order by
        /// SendScheduledEvents.
        /// </summary>
        private List<Event>              eventsToSend    = new List<Event>();
        /// <summary>
        /// System events that were sent before initialization; these are flushed ahead of the
        /// public ones.
        /// </summary>
        private List<Event>              systemEvents    = new List<Event>();

        public bool Initialized { get { return this.initialized; } }

        protected override void Awake()
        {
            // Keeps this GameObject, and with it every subsystem component added in Start, alive
            // across scene loads.
            DontDestroyOnLoad(this.gameObject);
            // The pool is created here, before Start, so SendEvent can already take events during
            // the buffered phase.
            initPool();
            base.Awake();
        }

        void Start()
        {
            // The components must be added before initAllSubSystems reaches them through
            // Singleton<T>.Instance.
            addAllSubSystems();
            initAllSubSystems();
        }

        public void SendEvent(string category, 
                              string action, 
                              string label, 
                              Dictionary<string, string> customDimensions = null)
        {
            this.eventToSend = this.pool.Get();

            // Custom dimensions are applied before InitEvent because SetCustomDimensions clears
            // the event's dictionary first; in the other order, the action, category, label and
            // date entries would be wiped.
            if (customDimensions != null && customDimensions.Count > 0) {
                this.eventToSend.SetCustomDimensions(customDimensions);
            }

            this.eventToSend.InitEvent(action, category, label);

            if (!this.initialized)
            {
                this.eventsToSend.Add(this.eventToSend);
            }
            else
            {
                Singleton<NetworkManager>.Instance.EnqueueEvent(this.eventToSend);
                    // Only public events record the last event date; system events in
                    // SendSystemEvent do not.
                    Singleton<Session>.Instance.SaveLastEventDate();
            }
        }

        public void SendScreen(string screen)
        {
            // The first screen sends only a start event; every later call first closes the
            // previous screen with an end event and then opens the new one, so two events are
            // sent.
            if(Screen.FirstScreenEvent()) {
                SendEvent(Constants.ScreenEventValue, Constants.StartEventValue, Screen.StartScreenName(screen), Screen.StartScreenTime());
            }
            else {
                SendEvent(Constants.ScreenEventValue, Constants.EndEventValue, Screen.EndScreenName(), Screen.EndScreenTime());
                SendEvent(Constants.ScreenEventValue, Constants.StartEventValue, Screen.StartScreenName(screen), Screen.StartScreenTime());
            }
        }

        /* Internal use */
        public void SendSystemEvent(string category,
                              string action,
                              string label,
                              Dictionary<string, string> customDimensions = null
                            )
        {
            this.eventToSend = this.pool.Get();

            if (customDimensions != null && customDimensions.Count > 0) {
                this.eventToSend.SetCustomDimensions(customDimensions);
            }

            this.eventToSend.InitEvent(action, category, label);

            if (!this.initialized)
            {
                // Before initialization, system events go to their own list so
                // SendAllScheduledEvents can flush them ahead of the public events.
                this.systemEvents.Add(this.eventToSend);
            }
            else
            {
                // Once initialized, system events use the priority path instead of the normal
                // queue.
                Singleton<NetworkManager>.Instance.SendEventWithPriority(this.eventToSend);
            }
        }
        private void addAllSubSystems()
        {
            addSubSystem<Location>(gameObject);
            addSubSystem<Session>(gameObject);
            addSubSystem<User>(gameObject);
            addSubSystem<Screen>(gameObject);
            addSubSystem<NetworkManager>(gameObject);
        }

        /// <summary>
        /// Each subsystem becomes a component on this same GameObject, so it shares the
        /// DontDestroyOnLoad lifetime set in Awake.
        /// </summary>
        private void addSubSystem<T> (GameObject go) where T: MonoBehaviour
        {
            go.AddComponent<T>();
        }

        private void initAllSubSystems()
        {
            // The time manager is initialized before anything else; InitEvent and Header read
            // their timestamps from UnbiasedTimeManager.Instance.dateTime.
            UnbiasedTimeManager.Init();
            
            // User, Session and NetworkManager are initialized only inside Location's completion
            // callback, and the buffered events are flushed only after them, so nothing is
            // enqueued before NetworkManager.Init runs.
            Singleton<Location>.Instance.Init(() => 
            {
                Singleton<User>.Instance.Init();
                Singleton<Session>.Instance.Init();
                Singleton<NetworkManager>.Instance.Init();
                SendAllScheduledEvents();
            });
        }

        private void SendAllScheduledEvents()
        {
            SendScheduledSystemEvents();
            // The flag flips between the two flushes: system events are enqueued first, then new
            // calls stop buffering, and then the earlier public events follow.
            this.initialized = true;
            SendScheduledEvents();
        }

        private void initPool()
        {
            pool = new EventsPool();
            // With sizeEventsPool at 100, the pool starts with 100 fresh Event objects.
            for(int i=0; i<sizeEventsPool; i++) {
                pool.Put(new Event());
            }
        }

        private void SendScheduledEvents()
        {
            if (this.eventsToSend.Count > 0)
            {
                // Buffered events go through EnqueueEvent in the order they were sent; the list
                // itself is left as it is.
                foreach(Event e in eventsToSend) {
                    Singleton<NetworkManager>.Instance.EnqueueEvent(e);
                }
            }
        }

        private void SendScheduledSystemEvents()
        {
            if (this.systemEvents.Count > 0)
            {
                foreach(Event e in systemEvents) {
                    Singleton<NetworkManager>.Instance.EnqueueEvent(e);
                }
            }
        }
    }

    /// <summary>
    /// Holds the shared strings: Firehose endpoint, header names and API targets, PlayerPrefs keys,
    /// event JSON field names and fixed event values.
    /// </summary>
    public static class Constants
    {
        #region Amazon
        public static readonly string EndPointAmazon = "https://firehose.eu-west-1.amazonaws.com/";
        public static readonly string HostAmazon = "firehose.eu-west-1.amazonaws.com";

        public static readonly string ContentTypeHeaderKey = "Content-Type";
        public static readonly string ContentLengthHeaderKey = "Content-Length";
        public static readonly string HostHeaderKey = "Host";
        public static readonly string AuthorizationHeaderKey = "Authorization";
        public static readonly string AmazonTargetHeaderKey = "X-Amz-Target";
        public static readonly string AmazonDateHeaderKey = "X-Amz-Date";

        public static readonly string ContentTypeAmazon = "application/x-amz-json-1.1";
        public static readonly string ListStreamTargetAmazon = "Firehose_20150804.ListDeliveryStreams";
        public static readonly string PutRecordTargetAmazon = "Firehose_20150804.PutRecord";
        public static readonly string AWSSecretKey = "YOUR_AWS_SECRET_KEY";
        public static readonly string AWSAccesKey = "YOUR_AWS_ACCESS_KEY";
        public static readonly string AmazonService = "firehose";
        public static readonly string AmazonRegion = "eu-west-1";

        public static readonly string HTTPMethodPost = "POST";
        public static readonly string HTTPQueryParam = "/";
        #endregion

        #region Stream
        public static readonly string StreamDefaultKey = "-stream";
        public static readonly string EventsStreamKey = "events-stream";
        #endregion

        #region Keys
        public static readonly string UserIDPlayerPrefsKey = "ALLETRO_ANALYTICS_USER_ID";
        public static readonly string SequencePlayerPrefsKey = "ALLETRO_ANALYTICS_SEQUENCE";
        public static readonly string CityPlayerPrefsKey = "ALLETRO_ANALYTICS_CITY";
        public static readonly string CountryCodePlayerPrefsKey = "ALLETRO_ANALYTICS_COUNTRY_CODE";
        public static readonly string SessionTimePlayerPrefsKey = "ALLETRO_ANALYTICS_SESSION_TIME";
        public static readonly string SessionInBGPlayerPrefsKey = "ALLETRO_ANALYTICS_SESSION_IN_BG";

        public static readonly string ActionKey = "action";
        public static readonly string CategoryKey = "category";
        public static readonly string LabelKey = "label";
        public static readonly string DateKey = "date";
        public static readonly string AdvertisingIdentifierKey = "user_id";
        public static readonly string QuantityKey = "quantity";
        public static readonly string AnalyticsClientVersionKey = "analytics_version";
        public static readonly string DeviceModelKey = "device";
        public static readonly string OperatingSystemKey = "os";
        public static readonly string OperatingSystemVersionKey = "os_version";
        public static readonly string BundleIdentifierKey = "bundle_id";
        public static readonly string VersionKey = "version";
        public static readonly string CityKey = "city";
        public static readonly string CountryCodeKey = "country_code";
        public static readonly string SessionDateKey = "session_date";

        public static readonly string SuspendEventValue = "suspend";
        public static readonly string ResumeEventValue = "resume";
        public static readonly string ScreenEventValue = "Screen";
        public static readonly string InstallEventValue = "Install";
        public static readonly string SessionEventValue = "Session";
        public static readonly string StartTimeValue = "0.0";
        public static readonly string UnknownValue = "unknown";
        public static readonly string StartEventValue = "start";
        public static readonly string EndEventValue = "end";
        public static readonly string AndroidOSValue = "android";
        public static readonly string IOSOSValue = "ios";
        public static readonly string SequenceValue = "sequence";

        public static readonly string Version = "0.5.0";

        public static readonly string EmptyString = string.Empty;
        public static readonly string InvalidAdverstisingIdentifier = "00000000-0000-0000-0000-000000000000";
        #endregion
    }
}
