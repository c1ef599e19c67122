/*
 * Event data carrying a hero's integer ID, set in the constructor and read-only.
 */
using System;

namespace ClashOfClickers.Event
{
    public class HeroEventArgs : EventArgs
    {
        private int _heroID;

        public HeroEventArgs(int id)
        {
            _heroID = id;
        }

        public int HeroID
        {
            get { return _heroID; }
        }
    }
}
