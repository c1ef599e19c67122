/*
 * Event data carrying a warrior's integer ID, fixed at construction and read-only.
 */
using System;

namespace ClashOfClickers.Event
{
    public class AttackEventArgs : EventArgs
    {
        private int _warriorID;

        public AttackEventArgs(int id)
        {
            _warriorID = id;
        }

        public int WarriorID
        {
            get { return _warriorID; }
        }
    }
}
