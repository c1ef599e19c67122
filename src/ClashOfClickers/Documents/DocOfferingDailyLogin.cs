/*
 * Daily login offering whose value is a fixed Amount.
 */
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.Documents
{
    public class DocOfferingDailyLogin : DocOffering
    {
        public float Amount { get; set; }
        
        public DocOfferingDailyLogin() { Dealer = OfferingDealer.DailyLogin; }
        
        /// <summary>
        /// Ignores both arguments and returns Amount without the stage multiplier.
        /// </summary>
        public override float GetValue(OfferPaymentType paymentType = OfferPaymentType.FREE, bool isRewardX2 = false)
        {
            return Amount;
        }
    }
}
