/*
 * Event data reporting whether the gacha at index GachaInd is available; both values have setters,
 * so any holder of the instance can change them.
 */
using System;

namespace ClashOfClickers.Event
{
    public class GachaAvailabilityChangeEventArgs : EventArgs
    {
        private bool _isAvailable;
        private int _gachaInd;

        public GachaAvailabilityChangeEventArgs(bool isAvailable, int gachaInd)
        {
            _isAvailable = isAvailable;
            _gachaInd = gachaInd;
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
            set { _isAvailable = value; }
        }

        public int GachaInd
        {
            get { return _gachaInd; }
            set { _gachaInd = value; }
        }
    }
}
