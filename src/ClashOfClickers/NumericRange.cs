using System.Globalization;

namespace ClashOfClickers
{
    /// <summary>
    /// A closed range of numbers, written "min-max" in the sheets (for example "3-5").
    /// </summary>
    public class NumericRange
    {
        public double Min { get; private set; }
        public double Max { get; private set; }

        public NumericRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Reads "min-max"; a single number gives a range of that one value.
        /// </summary>
        public static NumericRange Parse(string text)
        {
            string[] parts = text.Split('-');
            double min = double.Parse(parts[0], CultureInfo.InvariantCulture);
            double max = parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : min;
            return new NumericRange(min, max);
        }
    }
}
