/*
 * Event data for a crow ending, giving its integer ID and whether it was tapped; both are set in
 * the constructor and read-only.
 */
using System;

namespace ClashOfClickers.Event
{
    public class CrowEndEventArgs : EventArgs
    {
        private int _crowID;
        private bool _tapped;

        public CrowEndEventArgs(int id, bool tapped)
        {
            _crowID = id;
            _tapped = tapped;
        }

        public int CrowID
        {
            get { return _crowID; }
        }

        public bool Tapped
        {
            get { return _tapped; }
        }
    }
}
