/*
 * Event data naming an item deal by integer ID and whether it is active, both fixed at
 * construction and read-only.
 */
using System;

namespace ClashOfClickers.Event
{
    public class ItemDealEventArgs : EventArgs
    {
        private int _itemID;
        private bool _active;

        public ItemDealEventArgs(int id, bool active)
        {
            _itemID = id;
            _active = active;
        }

        public int ItemID
        {
            get { return _itemID; }
        }

        public bool Active
        {
            get { return _active; }
        }
    }
}
