// Stand-in for Unity's UnityEngine.Handheld: the device's activity indicator, shown here as a log line.
using System;

namespace UnityEngine
{
    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        static AndroidActivityIndicatorStyle _style = AndroidActivityIndicatorStyle.DontShow;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { _style = style; }

        public static void StartActivityIndicator()
        {
            if (_style != AndroidActivityIndicatorStyle.DontShow) Console.WriteLine("[Handheld] activity indicator on (" + _style + ")");
        }

        /// <summary>
        /// This logs even when no indicator was started or the style is DontShow. Unity has nothing
        /// to hide then and prints nothing.
        /// </summary>
        public static void StopActivityIndicator() { Console.WriteLine("[Handheld] activity indicator off"); }
    }
}
