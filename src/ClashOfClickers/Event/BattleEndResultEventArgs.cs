/*
 * Event data for a finished battle: whether it was won and how many ally units survived, both
 * settable.
 */
using System;

namespace ClashOfClickers.Event
{
    public class BattleEndResultEventArgs : EventArgs
    {

        public BattleEndResultEventArgs(bool battleWin, int allyAliveUnits)
        {
            BattleWin = battleWin;
            AllyAliveUnits = allyAliveUnits;
        }

        public bool BattleWin { get; set; }

        public int AllyAliveUnits { get; set; }
    }
}
