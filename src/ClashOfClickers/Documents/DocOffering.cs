/*
 * Abstract base for offerings. It stores an id, kind, subtype, weight, description, dealer and a
 * time value, and leaves GetValue to each subclass. Subclasses fix the Dealer in their
 * constructors through the protected setter. GetValMultiplierForCurrentStage lets them scale
 * values by the player's stage, using a per-kind multiplier list from EconomyManager.
 */
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.Documents
{
    public abstract class DocOffering
    {
        /// <summary>
        /// Each subclass decides which of the two arguments matter; they default to FREE and false.
        /// </summary>
        public abstract float GetValue(OfferPaymentType paymentType = OfferPaymentType.FREE, bool isRewardX2 = false);
        
        public int                      Id                  {
            get { return _id; }
            set { _id = value; }
        }

        public int                      OfferKind           {
            get { return _offerKind; }
            set { _offerKind = value; }
        }
        public int                      Subtype             {
            get { return _subtype; }
            set { _subtype = value; }
        }

        public float                    Weight              {
            get { return _weight; }
            set { _weight = value; }
        }
        public string                   Description         {
            get { return _description; }
            set { _description = value; }
        }

        public OfferingDealer           Dealer              {
            get { return _dealer; }
            protected set { _dealer = value; }
        }

        /// <summary>
        /// Returns the stored time in the base class; an override may use isRewardX2 to pick
        /// another value.
        /// </summary>
        public virtual float GetTime(bool isRewardX2 = false)             { return _time; }
        public void SetTime(float time)                                   { _time = time; }
        
        
        protected DocOffering()                                 { }


	    /// <summary>
	    /// Looks up the multiplier list for this offer kind and returns the Value of the first
	    /// entry whose Key is at or above the current stage. With keys 10 and 20 and values 2 and
	    /// 3, stage 5 gives 2 and stage 15 gives 3; stage 25, past every key, gets the last value,
	    /// 3. A missing, null or empty list gives 1.
	    /// </summary>
	    protected int GetValMultiplierForCurrentStage()
	    {
		    if (Singleton<EconomyManager>.Instance.OfferingStageMultipliers.TryGetValue(_offerKind, out var multiplierList))
		    {
			    if (multiplierList != null
				    && multiplierList.Count > 0)
			    {
				    for (var i = 0; i < multiplierList.Count; i++)
				    {
					    if (Singleton<UserManager>.Instance.Stage <= multiplierList[i].Key)
					    {
						    return multiplierList[i].Value;
					    }
				    }

				    return multiplierList[multiplierList.Count - 1].Value;
			    }
		    }

		    return 1;
	    }

        private int                     _id;
        private int                     _offerKind;
        private int                     _subtype;
        private float                   _weight;
        private float                   _time;
        private string                  _description;
        private OfferingDealer          _dealer;
    }
}
