/*
 * Notification settings record: a type, an active flag and repeat options.
 */
namespace ClashOfClickers.Documents
{
    public class DocLocalNotification
    {
        public string Type { get; set; }
        public bool IsActive { get; set; }

        public bool Repeat { get; set; }
        public int RepeatTimePeriod { get; private set; }
        public int RepetitionsCount { get; private set; }

        /// <summary>
        /// Sets the period and the count together; the Repeat flag is left unchanged.
        /// </summary>
        public void SetRepeatTimes(int repeatPeriodTime, int repetitionsCount)
        {
            RepeatTimePeriod = repeatPeriodTime;
            RepetitionsCount = repetitionsCount;
        }
    }
}
