/*
 * Event data for a level-up, carrying the GameBuilderManager.BuildingType concerned and an integer
 * experience value, both set once in the constructor.
 */
using ClashOfClickers.Managers;
using System;

namespace ClashOfClickers.Event
{
    public class LevelUpEventArgs : EventArgs
    {
        private GameBuilderManager.BuildingType _type;
        private int _exp;

        public LevelUpEventArgs(GameBuilderManager.BuildingType type, int exp)
        {
            _type = type;
            _exp = exp;
        }

        public GameBuilderManager.BuildingType Type
        {
            get { return _type; }
        }
        public int Exp
        {
            get { return _exp; }
        }
    }
}
