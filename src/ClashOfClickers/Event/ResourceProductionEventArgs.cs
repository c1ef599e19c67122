/*
 * Event data for resource production of a building type, carrying the new amount and the amount
 * before the change so handlers can compute the difference: Amount 120 with PreviousAmount 100
 * means 20 were produced.
 */
using ClashOfClickers.Managers;
using System;

namespace ClashOfClickers.Event
{
    public class ResourceProductionEventArgs : EventArgs
    {
        private int _amount;
        private int _previousAmount;
        private GameBuilderManager.BuildingType _type;

        public ResourceProductionEventArgs(GameBuilderManager.BuildingType type, int amount, int previousAmount)
        {
            _type = type;
            _amount = amount;
            _previousAmount = previousAmount;
        }

        public GameBuilderManager.BuildingType Type
        {
            get { return _type; }
        }
        public int Amount
        {
            get { return _amount; }
        }
        public int PreviousAmount
        {
            get { return _previousAmount; }
        }
    }
}
