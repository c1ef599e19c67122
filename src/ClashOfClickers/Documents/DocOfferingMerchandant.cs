/*
 * Merchant offering with a normal and a doubled variant. Val and Val2x are scaled by the stage
 * multiplier on each read, while Time2x and PriceHc are returned as stored. GetValue and GetTime
 * both choose their variant from isRewardX2 alone.
 */
using static ClashOfClickers.Documents.User;

namespace ClashOfClickers.Documents
{
    public class DocOfferingMerchandant : DocOffering
    {
        public int                      Order               {
            get { return _order; }
            set { _order = value; }
        }
        public int                      Enable2x            {
            get { return _enable2x; }
            set { _enable2x = value; }
        }
        public float                    Probability2x       {
            get { return _probability2x; }
            set { _probability2x = value; }
        }
        /// <summary>
        /// Both values scale at read time; a stored Val2x of 40 with a stage multiplier of 3 reads
        /// as 120.
        /// </summary>
        public float                    Val                 {
            get { return _val * GetValMultiplierForCurrentStage(); }
            set { _val = value; }
        }
        public float                    Val2x               {
            get { return _val2x * GetValMultiplierForCurrentStage(); }
            set { _val2x = value; }
        }
        public float                    Time2x              {
            get { return _time2x; }
            set { _time2x = value; }
        }
        public int                      PriceHc             {
            get { return _priceHc; }
            set { _priceHc = value; }
        }
       
        public DocOfferingMerchandant()                         { Dealer = OfferingDealer.Merchandant; }
        
        /// <summary>
        /// The payment type is ignored here; only isRewardX2 chooses Val2x over Val.
        /// </summary>
        public override float GetValue(OfferPaymentType paymentType = OfferPaymentType.FREE, bool isRewardX2 = false)
        {
            return !isRewardX2 ? Val : Val2x;
        }

        /// <summary>
        /// The doubled case returns Time2x; otherwise it returns the base time set through SetTime.
        /// </summary>
        public override float GetTime(bool isRewardX2 = false)
        {
            return !isRewardX2 ? base.GetTime() : Time2x;
        }

        private int                     _order;
        private int                     _enable2x;
        private float                   _probability2x;
        private float                   _val;
        private float                   _val2x;
        private float                   _time2x;
        private int                     _priceHc;
    }
}
