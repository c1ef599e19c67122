using System;
using System.Globalization;

namespace AlleTro.Analytics
{
    public static class FormatDate
    {
        /// <summary>
        /// The basic ISO 8601 form AWS signing wants in X-Amz-Date, e.g. "20240131T235959Z".
        /// </summary>
        public static string FormatIso8601DateTime(DateTime date)
        {
            return date.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date written in each record, e.g. "2024-01-31 23:59:59".
        /// </summary>
        public static string FormatAnalyticsDateTime(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
