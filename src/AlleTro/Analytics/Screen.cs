using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace AlleTro.Analytics
{
    /// <summary>
    /// The screen the player is on and when it was opened, so Analytics.SendScreen can close the
    /// previous screen with the seconds spent on it before it opens the next one.
    /// </summary>
    public class Screen : MonoBehaviour
    {
        private static string currentScreen;
        private static System.DateTime screenStartTime;

        /// <summary>
        /// True until the first screen is opened.
        /// </summary>
        public static bool FirstScreenEvent()
        {
            return currentScreen == null;
        }

        public static string StartScreenName(string screen)
        {
            currentScreen = screen;
            return screen;
        }

        public static Dictionary<string, string> StartScreenTime()
        {
            screenStartTime = UnbiasedTimeManager.Instance.dateTime;
            return new Dictionary<string, string> { { Constants.QuantityKey, Constants.StartTimeValue } };
        }

        public static string EndScreenName()
        {
            return currentScreen;
        }

        /// <summary>
        /// Seconds since the current screen opened, with one decimal, e.g. "12.5".
        /// </summary>
        public static Dictionary<string, string> EndScreenTime()
        {
            double seconds = (UnbiasedTimeManager.Instance.dateTime - screenStartTime).TotalSeconds;
            return new Dictionary<string, string> { { Constants.QuantityKey, seconds.ToString("0.0", CultureInfo.InvariantCulture) } };
        }
    }
}
