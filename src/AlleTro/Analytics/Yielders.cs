/*
 * Caches WaitForSecondsRealtime objects by duration, so a coroutine yielding the same delay
 * repeatedly reuses one object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlleTro.Analytics
{
    public static class Yielders
    {
        private static readonly Dictionary<float, WaitForSecondsRealtime> _timeInterval = new Dictionary<float, WaitForSecondsRealtime>(100);

        public static WaitForSecondsRealtime Get(float seconds)
        {
            // Keys match by exact float value. The capacity of 100 is only an initial size, and
            // the cache grows without limit.
            if( !_timeInterval.ContainsKey(seconds) )
            {
                _timeInterval.Add(seconds, new WaitForSecondsRealtime(seconds));
            }

            return _timeInterval[seconds];
        }

    }
}
