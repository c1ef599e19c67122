/*
 * Crow offering with separate values for FREE, AD and HC payment, each scaled at read time by the
 * base class's stage multiplier, plus an unscaled HC price.
 */
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.Documents
{
    public class DocOfferingCrow : DocOffering
    {

        /// <summary>
        /// The raw value is scaled on every read, so the result follows the current stage: a stored
        /// 50 with a multiplier of 2 reads as 100.
        /// </summary>
        public float                    ValFree             {
            get { return _valFree * GetValMultiplierForCurrentStage(); }
            set { _valFree = value; }
        }
        public float                    ValAd               {
            get { return _valAd * GetValMultiplierForCurrentStage(); }
            set { _valAd = value; }
        }
        public float                    ValHc               {
            get { return _valHc * GetValMultiplierForCurrentStage(); }
            set { _valHc = value; }
        }
        /// <summary>
        /// The price is returned as stored, without the stage multiplier.
        /// </summary>
        public float                    PriceHc             {
            get { return _priceHc; }
            set { _priceHc = value; }
        }
        
              
        public DocOfferingCrow()                                                { Dealer = OfferingDealer.Crow; }

        /// <summary>
        /// Picks ValFree, ValAd or ValHc by payment type and ignores isRewardX2; any other enum
        /// value falls back to ValFree.
        /// </summary>
        public override float GetValue(OfferPaymentType paymentType = OfferPaymentType.FREE, bool isRewardX2 = false)
        {
            switch (paymentType)
            {
                case OfferPaymentType.FREE:
                    return ValFree;

                case OfferPaymentType.AD:
                    return ValAd;

                case OfferPaymentType.HC:
                    return ValHc;
            }
            return ValFree;
        }

        private float                   _valFree;
        private float                   _valAd;
        private float                   _valHc;
        private float                   _priceHc;
    }
}
