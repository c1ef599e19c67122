namespace ClashOfClickers
{
    /// <summary>
    /// Whole-number counterpart of CocDouble: an amount held as a long.
    /// </summary>
    public class CocInt
    {
        private long value;

        public CocInt(long value)
        {
            this.value = value;
        }

        /// <summary>
        /// The product truncated toward zero, like an int cast.
        /// </summary>
        public static CocInt operator *(CocInt l, float r)
        {
            return new CocInt((long)(l.value * (double)r));
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
