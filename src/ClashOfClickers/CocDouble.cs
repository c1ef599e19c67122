/*
 * Stores a number as a double mantissa times a power of ten held in an int order, so values can go
 * past the range of a double. Every constructor except the copy constructor ends in ConstructFrom;
 * the string constructor reaches it only when parsing succeeds. ConstructFrom leaves one digit
 * before the point and folds any negative order back into the mantissa at order 0. The arithmetic
 * operators combine raw fields and rely on that same normalization, and so do the comparisons,
 * which read order first and mantissa second. Formatting methods turn the pair back into plain,
 * scientific or letter-suffixed text, and Newtonsoft.Json persists the two private fields
 * directly.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace ClashOfClickers
{
    public class CocDouble
    {
        [JsonProperty]
        private double mantissa;
        [JsonProperty]
        private int order;

        /// <summary>
        /// Round returns values above this order unchanged. Ceil uses FloatMaxOrder the same way
        /// because it goes through float, whose range ends near 3.4e38.
        /// </summary>
        private const int IntegerMaxOrder = 9;
        private const int FloatMaxOrder = 37;

        /// <summary>
        /// Indexed by order / 3, so entry 0 (empty) covers values below 1000 and "K" covers orders
        /// 3 to 5; GetMagnitudeLetters builds two-letter codes once the index runs past the table.
        /// </summary>
        public static string[] PrettyStringOrders =
            { string.Empty, "K", "M", "B", "T", "Q", "QU", "SX", "SP", "OC", "NO" };

        /// <summary>
        /// Builds a new instance on every read.
        /// </summary>
        public static CocDouble Zero => new CocDouble();

        public CocDouble() { ConstructFrom(0, 0); }

        public CocDouble(int mantissa, int order = 0) { ConstructFrom(mantissa, order); }

        public CocDouble(float mantissa, int order = 0) { ConstructFrom(mantissa, order); }

        public CocDouble(double mantissa, int order = 0) { ConstructFrom(mantissa, order); }

        public CocDouble(string number)
        {
            double output;
            // Only digits, the first '-' and the first ',' or '.' survive, and a comma becomes a
            // dot, so "1 500,5 gold" parses as 1500.5. If parsing fails nothing is assigned and
            // the value stays zero.
            var str = RemoveNotNumericCharacters(number);
            if (double.TryParse(str.Replace(',', '.'),
                    System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                    System.Globalization.CultureInfo.InvariantCulture, out output))
                ConstructFrom(output);
        }

        public CocDouble(CocDouble origin)
        {
            mantissa = origin.mantissa;
            order = origin.order;
        }

        [JsonIgnore]
        public bool IsNegative => mantissa < 0;

        /// <summary>
        /// Returns 0 when neither operator holds; a null argument throws ArgumentNullException from
        /// the operators.
        /// </summary>
        public int CompareTo(CocDouble value)
        {
            if (this > value)
                return 1;
            if (this < value)
                return -1;
            return 0;
        }

        public override string ToString()
        {
            // Past order 308 the power of ten exceeds the range of a double and the product
            // becomes infinity.
            var number = mantissa * System.Math.Pow(10, order);
            return System.Math.Truncate(number).ToString("F0");
        }

        public string ToStringScientific()
        {
            // Mantissa 1.2345 at order 4 prints as "1.2345e4"; ToStringScientificShort below keeps
            // one decimal, giving "1.2e4".
            return mantissa.ToString("#,0.##############################") + "e" + order;
        }

        public string ToStringScientificShort()
        {
            return mantissa.ToString("#,0.#") + "e" + order;
        }

        public string ToStringDouble()
        {
            return (mantissa * System.Math.Pow(10.0, order)).ToString("#,0.##############################");
        }

        /// <summary>
        /// Returns formatted string for displaying
        /// </summary>
        public string ToPrettyString(int decimals = 2)
        {
            // The group index picks the suffix, and the remainder scales the mantissa into it:
            // mantissa 1.2345 at order 4 gives group 1 and remainder 1, so number is 12.345 and
            // the text is "12.34K".
            var prettyStringOrder = order / 3;
            var mod = (order % 3);

            var number = mantissa * System.Math.Pow(10, mod);

            string mantissaText;
            if (prettyStringOrder > 0)
            {
                var ceil = System.Math.Pow(10, decimals);
                // Flooring instead of rounding never shows more than the value; the tiny nudge
                // keeps a product that lands just below a whole number, such as 1229.9999999, from
                // flooring one step too low.
                number = System.Math.Floor(number * ceil + 1e-10f) / ceil;
                mantissaText = number.ToString("F" + decimals);
            }
            else
            {
                // Below 1000 the cast drops any fraction toward zero, so 999.9 shows as "999".
                mantissaText = ((int)number).ToString();
            }

            var symbols = GetMagnitudeLetters(decimals);

            return mantissaText + symbols;
        }

        public string ToStringFormattedWithDots()
        {
            // Dots go in every three digits, working left from the first comma, the first space,
            // or the end of the string: "1234567" becomes "1.234.567". The loop stops once three
            // or fewer digits remain in front.
            var str = ToString();
            var index = str.IndexOf(",");
            if (index == -1)
            {
                index = str.IndexOf(" ");
                if (index == -1)
                {
                    index = str.Length;
                }
            }
            while (index > 3)
            {
                index -= 3;
                str = str.Insert(index, ".");
            }
            return str;
        }

        public int ToInt()
        {
            return (int) System.Math.Truncate(mantissa * System.Math.Pow(10, order));
        }

        public float ToFloat()
        {
            return (float) (mantissa * System.Math.Pow(10.0, order));
        }

        /// <summary>
        /// Returns rounded copy of current object
        /// </summary>
        public CocDouble Round()
        {
            // Math.Round on a double rounds halves to even, so 2.5 becomes 2; the result is
            // renormalized by the constructor.
            return order <= IntegerMaxOrder
                ? new CocDouble(System.Math.Round(mantissa * System.Math.Pow(10, order)))
                : new CocDouble(mantissa, order);
        }

        public CocDouble RoundMantissa(int digit)
        {
            // Truncate(digit + 1) keeps digit decimals. Rounding then works in steps of 1 /
            // (2·10^(digit−1)): digit 1 gives steps of 0.5, so 3.7 becomes 7.4, then 7, then 3.5.
            var copy = Truncate(digit + 1);
            var mulipy = System.Math.Pow(10, digit - 1) * 2;
            // The fields are scaled directly, then ConstructFrom renormalizes, so 9.99 rounded this
            // way becomes mantissa 1 at the next order.
            copy.mantissa *= mulipy;
            // Mathf.Round works in float and returns the even integer on exact halves.
            copy.mantissa = Mathf.Round((float) copy.mantissa);
            copy.mantissa /= mulipy;
            copy.ConstructFrom(copy.mantissa, copy.order);
            return copy;
        }

        /// <summary>
        /// Returns ceil value copy of current object
        /// </summary>
        public CocDouble Ceil()
        {
            // The full value goes through float before Mathf.Ceil, so only about seven significant
            // digits survive: 1.23456789e9 loses its low digits before the ceiling is taken.
            return order <= FloatMaxOrder
                ? new CocDouble(Mathf.Ceil((float) (mantissa * System.Math.Pow(10, order))))
                : new CocDouble(mantissa, order);
        }

        /// <summary>
        /// N-th root
        /// </summary>
        /// <param name="c"> Value to take the root of </param>
        /// <param name="nthRoot"> Root Index </param>
        /// <returns>N-th root of c</returns>
        public static CocDouble NThRoot(CocDouble c, int nthRoot)
        {
            // A zero index throws DivideByZeroException at the remainder test.
            int order;
            double mantissa;
            // Order is never negative, so an order that the index doesn't divide is detected here.
            // The remainder's tens are borrowed into the mantissa so the divided order stays whole:
            // the square root of 4e5 is sqrt(40) = 6.32 at order 2, about 632.
            if (c.order % nthRoot != 0)
            {
                order = (c.order - c.order % nthRoot) / nthRoot;
                mantissa = System.Math.Pow(c.mantissa * System.Math.Pow(10, c.order % nthRoot), 1.0 / nthRoot);
                return new CocDouble(mantissa, order);
            }
            
            // An evenly divisible order splits directly: the cube root of 8e6 is 2 at order 2,
            // that is 200.
            order = c.order / nthRoot;
            mantissa = System.Math.Pow(c.mantissa, 1.0 / nthRoot);
            return new CocDouble(mantissa, order);
        }

        /// <summary>
        /// Returns Pow x^exp copy of current object
        /// </summary>
        /// <param name="c"> Current object c </param>
        /// <param name="exp"> Pow object exp </param>
        public static CocDouble Pow(CocDouble c, CocDouble exp)
        {
            // Computes c^exp as (m·10^i1)^(em·10^i2). powed holds (m·10^i1)^em, and raising it to
            // the whole power 10^i2 supplies the rest of the exponent, since em·10^i2 is exp's
            // value.
            var mantissa = c.mantissa;
            var expMantissa = exp.mantissa;

            int i1 = c.order;
            int i2 = exp.order;

            //Разбиваем число на мантиссу и 10^экспонента
            CocDouble powMantissa = (CocDouble) System.Math.Pow(mantissa, expMantissa);
            // For 200^1.5: 2^1.5 is 2.828, and 10^1.5 squared for i1 = 2 is 1e3, so powed is
            // 2.828e3; i2 is 0, so the final power is 1 and the result is about 2828.
            CocDouble powTenExp = (CocDouble) System.Math.Pow(10, expMantissa);

            CocDouble powed = powMantissa * CocDouble.Pow(powTenExp, i1);

            //Значение до которого идет возведение в степень
            int endExp = (int) System.Math.Pow(10, i2);
            //Возведение exp операций
            CocDouble final = CocDouble.Pow(powed, endExp);

            return final;
        }

        /// <summary>
        /// Returns Pow x^exp copy of current object 
        /// </summary>
        /// <param name="c"> Current object c </param>
        /// <param name="exp"> Pow exp </param>
        public static CocDouble Pow(CocDouble c, int exp)
        {
            // Order multiplies by the exponent and the constructor renormalizes: 3e2 cubed is 27
            // at order 6, stored as 2.7e7. A negative exponent folds back to order 0: 2e2 to the
            // −1 ends as 0.005.
            return new CocDouble(System.Math.Pow(c.mantissa, exp), c.order * exp);
        }

        /// <summary>
        /// Returns Pow x^exp copy of current object 
        /// </summary>
        /// <param name="c"> Current object c </param>
        /// <param name="exp"> Pow exp </param>
        public static CocDouble Pow(CocDouble c, float exp)
        {
            // Both the float and double overloads end in the CocDouble overload, so any fractional
            // exponent takes the decomposition above.
            return Pow(c, (double) exp);
        }

        /// <summary>
        /// Returns Pow x^exp copy of current object
        /// </summary>
        /// <param name="c"> Current object c </param>
        /// <param name="exp"> Pow exp </param>
        public static CocDouble Pow(CocDouble c, double exp)
        {
            return Pow(c, (CocDouble) exp);
        }

        public static CocDouble Lerp(CocDouble a, CocDouble b, float t)
        {
            var s = b - a;
            // Mathf.Lerp clamps t into [0, 1], so t outside that range returns a or b.
            return a + s * Mathf.Lerp(0, 1, t);
        }

        #region Overloads

        /// <summary>
        /// Returns truncated copy of current object
        /// </summary>
        /// <param name="digits">Indexes of numbers after dot</param>
        public CocDouble Truncate(int digits = 3)
        {
            // The decrement means Truncate(3) keeps two mantissa decimals: 1.23456e5 becomes
            // 1.23e5.
            digits--;
            var multiplier = System.Math.Pow(10, digits);
            return new CocDouble(System.Math.Truncate(mantissa * multiplier) / multiplier, order);
        }

        public string GetMagnitudeLetters(int decimals = 2)
        {
            // Order 33 gives index 11, the first past the table, so the result is "aa"; index 12
            // gives "ab" and index 22 gives "ba". The second letter cycles through only as many
            // letters as the table has entries.
            var prettyStringOrder = order / 3;

            var length = PrettyStringOrders.Length;

            if (prettyStringOrder < length)
            {
                return PrettyStringOrders[prettyStringOrder];
            }

            var secondSimbolCode = System.Convert.ToUInt32('a') + (prettyStringOrder - length) / length;
            char firstSimbol = (char)secondSimbolCode;
            char secondSimbol = (char) ((prettyStringOrder - length) % length + System.Convert.ToUInt32('a'));

            return firstSimbol + "" + secondSimbol;
        }

        public static string RemoveNotNumericCharacters(string str)
        {
            var numbers = new System.Text.StringBuilder();

            var isNegativeSymbol = false;
            var isDecimalSeparator = false;

            foreach (var symbol in str)
            {
                // Once the flags are set, later minus signs and separators are dropped, so only
                // the first of each is kept.
                if ((symbol >= '0' && symbol <= '9') ||
                    (symbol == '-' && !isNegativeSymbol) ||
                    ((symbol == ',' || symbol == '.') && !isDecimalSeparator))
                {
                    numbers.Append(symbol);

                    if (symbol == '-' && !isNegativeSymbol)
                    {
                        isNegativeSymbol = true;
                    }

                    if (symbol == ',' || symbol == '.')
                    {
                        if (!isDecimalSeparator)
                        {
                            isDecimalSeparator = true;
                        }
                    }
                }
            }

            return numbers.ToString();
        }

        #endregion

        #region Operators

        /// <summary>
        /// -- +
        /// </summary>
        public static implicit operator CocDouble(double value)
        {
            // The int, float and double operator overloads all convert their scalar through here,
            // so each scalar is normalized before the fields are combined.
            return new CocDouble(value);
        }

        public static explicit operator CocDouble(string value)
        {
            return new CocDouble(value);
        }

        /// <summary>
        /// Performs addition on two CocDouble objects
        /// </summary>
        /// <param name="l">Left Side Operand</param>
        /// <param name="r">Right Side Operand</param>
        /// <returns>ClashOfClickers.CocDouble</returns>
        public static CocDouble operator +(CocDouble l, CocDouble r)
        {
            // The operand with the smaller order is scaled down to the larger order: 1.5e3 + 2e1
            // gives 1.5 + 0.02 = 1.52 at order 3. Mathf.Pow works in float, so an order gap beyond
            // float range divides by infinity and the smaller operand contributes zero.
            var addOrder = System.Math.Max(l.order, r.order);
            var leftMantissa = l.mantissa / Mathf.Pow(10, addOrder - l.order);
            var rightMantissa = r.mantissa / Mathf.Pow(10, addOrder - r.order);

            return new CocDouble(leftMantissa + rightMantissa, addOrder);
        }

        public static CocDouble operator ++(CocDouble l)
        {
            // Returns a new object; the operand itself is left unchanged, and the same holds for
            // decrement.
            return l + 1;
        }

        public static CocDouble operator +(CocDouble l, int r)
        {
            return l + (double) r;
        }

        public static CocDouble operator +(int l, CocDouble r)
        {
            return (double) l + r;
        }

        public static CocDouble operator +(CocDouble l, float r)
        {
            return l + (double) r;
        }

        public static CocDouble operator +(float l, CocDouble r)
        {
            return (double) l + r;
        }

        public static CocDouble operator +(CocDouble l, double r)
        {
            return l + (CocDouble) r;
        }

        public static CocDouble operator +(double l, CocDouble r)
        {
            return (CocDouble) l + r;
        }

        /// <summary>
        /// -
        /// </summary>
        public static CocDouble operator -(CocDouble l)
        {
            // ConstructFrom measures the magnitude with Abs, so the sign stays in the mantissa and
            // the order is kept.
            return new CocDouble(-l.mantissa, l.order);
        }

        public static CocDouble operator -(CocDouble l, CocDouble r)
        {
            // Equal operands cancel to mantissa 0, which ConstructFrom resets to order 0.
            return l + -r;
        }

        public static CocDouble operator --(CocDouble l)
        {
            return l - 1;
        }

        public static CocDouble operator -(CocDouble l, int r)
        {
            return l - (double) r;
        }

        public static CocDouble operator -(int l, CocDouble r)
        {
            return (double) l - r;
        }

        public static CocDouble operator -(CocDouble l, float r)
        {
            return l - (double) r;
        }

        public static CocDouble operator -(float l, CocDouble r)
        {
            return (double) l - r;
        }

        public static CocDouble operator -(CocDouble l, double r)
        {
            return l - (CocDouble) r;
        }

        public static CocDouble operator -(double l, CocDouble r)
        {
            return (CocDouble) l - r;
        }

        /// <summary>
        /// *
        /// </summary>
        public static CocDouble operator *(CocDouble l, CocDouble r)

        {
            // Mantissas multiply and orders add: 5e3 times 4e2 is 20 at order 5, renormalized to
            // 2e6.
            return new CocDouble(l.mantissa * r.mantissa, l.order + r.order);
        }

        public static CocDouble operator *(CocDouble l, int r)
        {
            return l * (double) r;
        }

        public static CocDouble operator *(int l, CocDouble r)
        {
            return (double) l * r;
        }

        public static CocDouble operator *(CocDouble l, float r)
        {
            return l * (double) r;
        }

        public static CocDouble operator *(float l, CocDouble r)
        {
            return (double) l * r;
        }

        public static CocDouble operator *(CocDouble l, double r)
        {
            return l * (CocDouble) r;
        }

        public static CocDouble operator *(double l, CocDouble r)
        {
            return (CocDouble) l * r;
        }

        /// <summary>
        /// /
        /// </summary>
        public static CocDouble operator /(CocDouble l, CocDouble r)
        {
            // 2e2 / 4e3 gives 0.5 at order −1, which normalizes to 5 at order −2 and then folds to
            // 0.05 at order 0.
            return new CocDouble(l.mantissa / r.mantissa, l.order - r.order);
        }

        public static CocDouble operator /(CocDouble l, int r)
        {
            return l / (double) r;
        }

        public static CocDouble operator /(int l, CocDouble r)
        {
            return (double) l / r;
        }

        public static CocDouble operator /(CocDouble l, float r)
        {
            return l / (double) r;
        }

        public static CocDouble operator /(float l, CocDouble r)
        {
            return (double) l / r;
        }

        public static CocDouble operator /(CocDouble l, double r)
        {
            return l / (CocDouble) r;
        }

        public static CocDouble operator /(double l, CocDouble r)
        {
            return (CocDouble) l / r;
        }

        public static bool operator ==(CocDouble l, CocDouble r)
        {
            if (ReferenceEquals(l, r))
            {
                return true;
            }

            if (ReferenceEquals(l, null) || ReferenceEquals(r, null))
            {
                return false;
            }

            // Equality is an exact match of both raw fields; two nulls are equal, and a single
            // null is not.
            return l.Equals(r);
        }

        public static bool operator !=(CocDouble l, CocDouble r)
        {
            return !(l == r);
        }

        public static bool operator <(CocDouble l, CocDouble r)
        {
            if (ReferenceEquals(l, null))
            {
                throw new System.ArgumentNullException("leftSide");
            }

            if (ReferenceEquals(r, null))
            {
                throw new System.ArgumentNullException("rightSide");
            }

            // With normalized fields a higher order means a larger magnitude. A lower order is
            // smaller only against a non-negative right side, and a higher order is smaller when
            // the left side is negative, so −5e2 < 5 holds through the second clause. Equal orders
            // fall back to the mantissa.
            return l.order < r.order && !r.IsNegative || l.order > r.order && l.IsNegative ||
                   l.order == r.order && l.mantissa < r.mantissa;
        }

        public static bool operator >(CocDouble l, CocDouble r)
        {
            if (ReferenceEquals(l, null))
            {
                throw new System.ArgumentNullException("leftSide");
            }

            if (ReferenceEquals(r, null))
            {
                throw new System.ArgumentNullException("rightSide");
            }

            return l.order < r.order && r.IsNegative || l.order > r.order && !l.IsNegative ||
                   l.order == r.order && l.mantissa > r.mantissa;
        }

        public static bool operator <=(CocDouble l, CocDouble r)
        {
            // The < test runs first, so a null operand throws before == is reached; the same holds
            // for >=.
            return l < r || l == r;
        }

        public static bool operator >=(CocDouble l, CocDouble r)
        {
            return l > r || l == r;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;

            // Any argument that is not a CocDouble makes this cast throw InvalidCastException.
            var cocDouble = (CocDouble) obj;
            if (order != cocDouble.order) return false;
            return mantissa == cocDouble.mantissa;
        }

        public override int GetHashCode()
        {
            // Equal objects share their mantissa, so hashing it alone is consistent with Equals.
            return mantissa.GetHashCode();
        }

        #endregion

        private void ConstructFrom(double mantissa, int order = 0)
        {
            if (mantissa != 0)
            {
                // 1234.5 gives shift 3, so the stored pair is 1.2345 at order 3; 0.05 gives shift
                // −2, so it becomes 5 at order −2 before the fold below.
                var shift = (int) System.Math.Floor(System.Math.Log10(System.Math.Abs(mantissa)));
                mantissa /= System.Math.Pow(10, shift);
                order += shift;
            }
            else
            {
                mantissa = 0;
                order = 0;
            }

            // A negative order is pushed back into the mantissa so order stays at 0 or above: 5 at
            // order −2 becomes 0.05 at order 0.
            if (order < 0)
            {
                mantissa /= System.Math.Pow(10, System.Math.Abs(order));
                order = 0;
            }

            this.mantissa = mantissa;
            this.order = order;
        }
    }
}
