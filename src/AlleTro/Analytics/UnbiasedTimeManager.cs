using System;

namespace AlleTro.Analytics
{
    /// <summary>
    /// The clock records and signatures are stamped with: the unbiased clock (not the one the
    /// player can set), in UTC as AWS signing needs.
    /// </summary>
    public class UnbiasedTimeManager
    {
        private static UnbiasedTimeManager instance;

        /// <summary>
        /// Made on first use, so an event sent before Init is still stamped.
        /// </summary>
        public static UnbiasedTimeManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UnbiasedTimeManager();
                }
                return instance;
            }
        }

        public DateTime dateTime
        {
            get { return UnbiasedTime.Instance.Now().ToUniversalTime(); }
        }

        public static void Init()
        {
            instance = Instance;
        }
    }
}
