using System.Numerics;

namespace ClashOfClickers
{
    /// <summary>
    /// Whole number of any size, the integer counterpart of CocDouble.
    /// </summary>
    public class CocInt
    {
        private BigInteger value;

        public CocInt(long value) { this.value = value; }

        private CocInt(BigInteger value) { this.value = value; }

        public override string ToString()
        {
            return value.ToString();
        }

        public static CocInt operator *(CocInt l, float r)
        {
            // Whole factors multiply exactly; a fraction truncates the product toward zero.
            if (r == System.Math.Floor(r))
                return new CocInt(l.value * new BigInteger(r));
            return new CocInt(new BigInteger((double) l.value * r));
        }
    }
}
