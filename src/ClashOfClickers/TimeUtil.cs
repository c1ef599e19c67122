using System;
using System.Text;

namespace ClashOfClickers
{
    /// <summary>
    /// The game's clock and the way it shows time spans. Every timer (offers, chests, daily login,
    /// heroes' revival, offline time) reads Now() here, so they all follow one clock.
    /// </summary>
    public class TimeUtil
    {
        private static TimeUtil s_instance;

        public static TimeUtil Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new TimeUtil();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Local time from UnbiasedTime, which does not follow the player moving the device clock.
        /// Local, because the daily login compares it with DateTime.Today.
        /// </summary>
        public DateTime Now()
        {
            return UnbiasedTime.Instance.Now();
        }

        /// <summary>
        /// The span as its largest units, at most maxUnits of them, from days down to seconds:
        /// 1 day 5 hours 3 minutes gives "1d 5h 3m", or "1d 5h" with maxUnits 2; a span under a
        /// second gives "0s".
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan, int maxUnits = 3)
        {
            int[] values = { timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
            string[] units = { "d", "h", "m", "s" };

            StringBuilder text = new StringBuilder();
            int shownUnits = 0;
            for (int i = 0; i < values.Length && shownUnits < maxUnits; i++)
            {
                // Units above the first non-zero one are skipped; below it every unit is shown.
                if (values[i] == 0 && shownUnits == 0)
                {
                    continue;
                }

                if (shownUnits > 0)
                {
                    text.Append(' ');
                }
                text.Append(values[i]).Append(units[i]);
                shownUnits++;
            }

            return shownUnits == 0 ? "0s" : text.ToString();
        }
    }
}
