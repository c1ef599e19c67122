using AlleTro.Analytics.DesignPatterns;
using UnityEngine;

namespace AlleTro.Analytics
{
    /// <summary>
    /// Opens a session when analytics start and reports when the app goes to the background and
    /// comes back. The date of the last event sent is kept across launches.
    /// </summary>
    public class Session : Singleton<Session>
    {
        private bool initialized;

        public void Init()
        {
            string lastEventDate = PlayerPrefs.GetString(Constants.SessionTimePlayerPrefsKey, Constants.EmptyString);
            Singleton<Analytics>.Instance.SendSystemEvent(Constants.SessionEventValue, Constants.StartEventValue, lastEventDate);
            this.initialized = true;
        }

        public void SaveLastEventDate()
        {
            PlayerPrefs.SetString(Constants.SessionTimePlayerPrefsKey, FormatDate.FormatAnalyticsDateTime(UnbiasedTimeManager.Instance.dateTime));
        }

        /// <summary>
        /// Going to the background stores its date and sends "suspend"; coming back sends
        /// "resume" labelled with that date.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!this.initialized)
            {
                return;
            }

            if (paused)
            {
                string date = FormatDate.FormatAnalyticsDateTime(UnbiasedTimeManager.Instance.dateTime);
                PlayerPrefs.SetString(Constants.SessionInBGPlayerPrefsKey, date);
                PlayerPrefs.Save();
                Singleton<Analytics>.Instance.SendSystemEvent(Constants.SessionEventValue, Constants.SuspendEventValue, date);
            }
            else
            {
                Singleton<Analytics>.Instance.SendSystemEvent(Constants.SessionEventValue, Constants.ResumeEventValue,
                    PlayerPrefs.GetString(Constants.SessionInBGPlayerPrefsKey, Constants.EmptyString));
            }
        }
    }
}
