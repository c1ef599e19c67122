/*
 * Event data carrying an offer index in the settable OfferKind property.
 */
using System;

public class MerchantOfferEventArgs : EventArgs
{
    public MerchantOfferEventArgs(int offerIndex)
    {
        OfferKind = offerIndex;
    }

    public int OfferKind { get; set; }
}
