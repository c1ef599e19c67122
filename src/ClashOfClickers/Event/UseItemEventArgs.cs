/*
 * Event data carrying the integer amount of an item use, fixed at construction.
 */
using System;

namespace ClashOfClickers.Event
{
    public class UseItemEventArgs : EventArgs
    {
        private int _amount;

        public UseItemEventArgs(int amount)
        {
            _amount = amount;
        }

        public int Amount
        {
            get { return _amount; }
        }
    }
}
