/*
 * Event data wrapping a new crow's OfferingCrowData in a settable Offering property.
 */
using System;
using ClashOfClickers.Managers;

namespace ClashOfClickers.Event
{
    public class NewCrowEventArgs : EventArgs
    {
        public NewCrowEventArgs(OfferingCrowData offering)
        {
            Offering = offering;
        }

        public OfferingCrowData Offering { get; set; }
    }

}
