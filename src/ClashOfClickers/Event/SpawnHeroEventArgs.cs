/*
 * Event data carrying a hero ID; the constructor's type argument is stored as HeroId.
 */
using System;

namespace ClashOfClickers.Event
{
    public class SpawnHeroEventArgs : EventArgs
    {
        private int _heroId;

        public SpawnHeroEventArgs(int type)
        {
            _heroId = type;
        }

        public int HeroId
        {
            get { return _heroId; }
        }
    }
}
