/*
 * Exact rational arithmetic on BigInteger numerator and denominator pairs, with conversions from
 * int, uint, double, decimal and string, and approximate Log, Exp, Sqrt and Pow built from power
 * series. Values are stored exactly as given. Only Reduce divides out the common factor and moves
 * the sign to the numerator, and the arithmetic methods call it unless their isReduced flag is
 * false. Conversions back to double and decimal first truncate through ToSignificantFigures. Sqrt
 * and Pow are composed from Log and Exp, so they inherit Log's convergence range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using System.Globalization;
using DotNetMatrix;


namespace Theta
{
    /// <summary>
    /// Instances are in lowest terms with a positive denominator only when they came from Reduce.
    /// Numerator and Denominator expose the stored pair as it is.
    /// </summary>
    public class clsRational
    {
        private BigInteger numerator;
        private BigInteger denominator;

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// Numerator and denominator values are initialized to zero and one, respectively.
        /// </summary>

        public clsRational()
        {
            numerator = new BigInteger(0);
            denominator = new BigInteger(1);
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">BigInteger value</param>
        /// <param name="denominator">BigInteger value</param>

        public clsRational(BigInteger numerator, BigInteger denominator)
        {
            this.numerator = numerator;
            this.denominator = denominator;
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">integer value</param>
        /// <param name="denominator">integer value</param>

        public clsRational(int numerator, int denominator)
        {
            this.numerator = new BigInteger(numerator);
            // A zero numerator forces the denominator to 1, so 0/5 and even 0/0 become 0/1. Reduce
            // relies on this for its zero-denominator case.
            if (numerator == 0)
            {
                this.denominator = new BigInteger(1);
            }
            else
            {
                this.denominator = new BigInteger(denominator);
            }
        }

        /// <summary>
        /// Initializes the components of a clsRational instance.
        /// </summary>
        /// <param name="numerator">integer value</param>

        public clsRational(int numerator)
        {
            this.numerator = new BigInteger(numerator);
            denominator = new BigInteger(1);
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">double value</param>
        /// <param name="denominator">double value</param>

        public clsRational(double numerator, double denominator)
        {
            // Both parts are rounded with Math.Round, which rounds halves to even, so 2.5 becomes
            // 2 and 3.5 becomes 4. The zero test below looks at the unrounded numerator.
            this.numerator = new BigInteger(Math.Round(numerator));
            if (numerator == 0.0)
            {
                this.denominator = new BigInteger(1);
            }
            else
            {
                this.denominator = new BigInteger(Math.Round(denominator));
            }
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">double value</param>

        public clsRational(double numerator)
        {
            this.numerator = new BigInteger(Math.Round(numerator));
            denominator = new BigInteger(1);
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">decimal value</param>
        /// <param name="denominator">decimal value</param>

        public clsRational(decimal numerator, decimal denominator)
        {
            // Rounds in the same way as the double overload, since Math.Round on decimal also
            // rounds halves to even. A zero numerator again forces the denominator to 1.
            this.numerator = new BigInteger(Math.Round(numerator));
            if (numerator == 0.0m)
            {
                this.denominator = new BigInteger(1);
            }
            else
            {
                this.denominator = new BigInteger(Math.Round(denominator));
            }
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">decimal value</param>

        public clsRational(decimal numerator)
        {
            // Converts exactly through the invariant text form, where the digits after the point
            // become a power-of-ten denominator. For 12.345m the text is "12.345" with the point
            // at index 2, so three zeros follow the 1 and the result is 12345/1000, left
            // unreduced.
            string s = numerator.ToString(CultureInfo.InvariantCulture);
            int index = s.IndexOf(".");
            if (index < 0)
            {
                this.numerator = BigInteger.Parse(s);
                this.denominator = new BigInteger(1);
                return;
            }
            // Trailing zeros kept by the decimal survive in both parts, so 1.50m gives 150/100. A
            // leading minus stays in the numerator text and parses as negative.
            string snumerator = s.Substring(0, index) + s.Substring(index + 1);
            int n = s.Length;
            string sdenominator = "1";
            for (int i = 0; i < n - index - 1; i++)
            {
                sdenominator = sdenominator + "0";
            }
            this.numerator = BigInteger.Parse(snumerator);
            this.denominator = BigInteger.Parse(sdenominator);
        }

        /// <summary>
        /// Initializes the components of a clsRational instance. 
        /// </summary>
        /// <param name="numerator">string value</param>
        /// <param name="denominator">string value</param>

        public clsRational(string numerator, string denominator)
        {
            // BigInteger.Parse throws FormatException on text that is not an integer. Nothing is
            // reduced or sign-normalised.
            this.numerator = BigInteger.Parse(numerator);
            this.denominator = BigInteger.Parse(denominator);
        }

        /// <summary>
        /// Unlike the int overloads, this one keeps the given denominator when the numerator is
        /// zero.
        /// </summary>
        public clsRational(uint numerator, uint denominator)
        {
            this.numerator = new BigInteger(numerator);
            this.denominator = new BigInteger(denominator);
        }

        public BigInteger Numerator
        {
            get { return numerator; }
        }
        public BigInteger Denominator
        {
            get { return denominator; }
        }

        /// <summary>
        /// Truncates to 14 digits after the point before converting. For example, 1/3 becomes
        /// 33333333333333/10^14 and then the nearest double, so digits past the 14th place are
        /// dropped rather than rounded.
        /// </summary>
        public double DoubleValue
        {
            get 
            {
                clsRational r = clsRational.ToSignificantFigures(this, 14);
                return (double)r.numerator / (double)r.denominator; 
            }

        }

        /// <summary>
        /// Truncates in the same way as DoubleValue but to 26 places, then divides the two parts as
        /// decimals. Converting either part throws OverflowException if it exceeds decimal's range.
        /// </summary>
        public decimal DecimalValue
        {
            get
            {
                clsRational r = clsRational.ToSignificantFigures(this, 26);
                 return (decimal)r.numerator / (decimal)r.denominator;
            }

        }

        public string NumeratorToString()
        {
            return (this.numerator.ToString());
        }

        public string DenomiatorToString()
        {
            return (this.denominator.ToString());
        }

        /// <summary>
        /// Prints "n / d", or only n when the stored denominator is 1. An unreduced value such as
        /// 2/4 prints as stored.
        /// </summary>
        public override string ToString()
        {
            string a = this.numerator.ToString();
            string b = this.denominator.ToString();
            if (b != "1")
            {
                a += " / ";
                a += b;
            }
            return (a);
        }

        /// <summary>
        /// Returns a new instance in lowest terms with the sign carried by the numerator, and
        /// leaves the input unchanged. For 6/-4 the gcd is 2, giving 3/-2, and the
        /// positive-over-negative branch yields -3/2.
        /// </summary>
        public static clsRational Reduce(clsRational rational)
        {
            clsRational result = null;
            BigInteger gcd = BigInteger.GreatestCommonDivisor(rational.numerator, rational.denominator);
            // GreatestCommonDivisor is zero only when both parts are zero. Substituting 1 keeps
            // the divisions below from throwing.
            if (gcd.IsZero)
            {
                gcd = BigInteger.One;
            }
            BigInteger n = BigInteger.Divide(rational.numerator, gcd);
            BigInteger d = BigInteger.Divide(rational.denominator, gcd);
            // The branches below cover all nine sign combinations of n and d, so result is never
            // left null.
            int nsign = BigInteger.Compare(n, 0);
            int dsign = BigInteger.Compare(d, 0);
            if (((nsign < 0 && dsign > 0) || (nsign > 0 && dsign > 0)))
            {
                result = new clsRational(n, d);
            }
            if ((nsign < 0 && dsign < 0))
            {
                result = new clsRational(BigInteger.Abs(n), BigInteger.Abs(d));
            }
            if ((nsign > 0 && dsign < 0))
            {
                result = new clsRational(BigInteger.Negate(n), BigInteger.Abs(d));
            }
            if ((nsign == 0 && dsign != 0))
            {
                result = new clsRational();
            }
            // Every zero denominator ends here, n/0 included, after the gcd step turns n/0 into
            // ±1/0. The int constructor turns 0,0 into 0/1, so the result is 0/1.
            if (dsign == 0)
            {
                result = new clsRational(0, 0);
            }
            return (result);
        }

        /// <summary>
        /// Reduces by default. The overload with isReduced false returns the raw cross-multiplied
        /// form.
        /// </summary>
        public static clsRational Add(clsRational rational1, clsRational rational2)
        {
            return (clsRational.Add(rational1, rational2, true));
        }

        public static clsRational Add
            (
            clsRational rational1,
            clsRational rational2,
            bool isReduced
            )
        {
            clsRational result = null;
            // Object.Equals boxes both BigIntegers and compares their values, so equal
            // denominators take the path that only adds numerators: 1/4 + 2/4 gives 3/4 directly.
            // Equal values stored differently, such as 1/2 and 2/4, take the general path.
            if (Object.Equals(rational1.Denominator, rational2.Denominator))
            {
                result = new clsRational(BigInteger.Add(rational1.numerator, rational2.numerator), rational1.denominator);
                if (isReduced)
                {
                    result = clsRational.Reduce(result);
                }
            }
            else
            {
                // The general path computes a/b + c/d = (ad + cb)/(bd), for example 1/2 + 1/3 = (3
                // + 2)/6 = 5/6, without seeking a smaller common denominator.
                BigInteger n1 = BigInteger.Multiply(rational1.Numerator, rational2.Denominator);
                BigInteger n2 = BigInteger.Multiply(rational2.Numerator, rational1.Denominator);
                BigInteger n = BigInteger.Add(n1, n2);
                BigInteger d = BigInteger.Multiply(rational1.Denominator, rational2.Denominator);
                result = new clsRational(n, d);
                if (isReduced)
                {
                    result = clsRational.Reduce(result);
                }
            }
            return (result);
        }

        public static clsRational Subtract(clsRational rational1, clsRational rational2)
        {
            return (clsRational.Subtract(rational1, rational2, true));
        }

        public static clsRational Subtract
            (
            clsRational rational1,
            clsRational rational2,
            bool isReduced
            )
        {
            clsRational result = null;
            // Mirrors Add with the operand order significant: the result is rational1 minus
            // rational2.
            if (Object.Equals(rational1.Denominator, rational2.Denominator))
            {
                result = new clsRational(BigInteger.Subtract(rational1.numerator, rational2.numerator), rational1.denominator);
                if (isReduced)
                {
                    result = clsRational.Reduce(result);
                }
            }
            else
            {
                BigInteger n1 = BigInteger.Multiply(rational1.Numerator, rational2.Denominator);
                BigInteger n2 = BigInteger.Multiply(rational2.Numerator, rational1.Denominator);
                BigInteger n = BigInteger.Subtract(n1, n2);
                BigInteger d = BigInteger.Multiply(rational1.Denominator, rational2.Denominator);
                result = new clsRational(n, d);
                if (isReduced)
                {
                    result = clsRational.Reduce(result);
                }
            }
            return (result);
        }

        public static clsRational Multiply(clsRational rational1, clsRational rational2)
        {
            return (clsRational.Multiply(rational1, rational2, true));
        }

        public static clsRational Multiply
            (
            clsRational rational1,
            clsRational rational2,
            bool isReduced
            )
        {
            clsRational result = null;
            // Numerators and denominators multiply straight across. For example, 2/3 · 3/4 gives
            // 6/12, which Reduce turns into 1/2.
            BigInteger n = BigInteger.Multiply(rational1.Numerator, rational2.Numerator);
            BigInteger d = BigInteger.Multiply(rational1.Denominator, rational2.Denominator);
            result = new clsRational(n, d);
            if (isReduced)
            {
                result = clsRational.Reduce(result);
            }
            return (result);
        }

        public static clsRational[] MultiplyTermwise(clsRational[] rational1, clsRational[] rational2)
        {
            return (clsRational.MultiplyTermwise(rational1, rational2, true));
        }

        public static clsRational[] MultiplyTermwise
            (
            clsRational[] rational1, 
            clsRational[] rational2,
            bool isReduced
            )
        {
            // Multiplies only the first min(length) pairs and ignores the extra entries of the
            // longer array.
            int n = Math.Min(rational1.Length, rational2.Length);
            clsRational[] result = new clsRational[n];
            for (int i = 0; i < n; i++)
            {
                BigInteger num = BigInteger.Multiply(rational1[i].Numerator, rational2[i].Numerator);
                BigInteger den = BigInteger.Multiply(rational1[i].Denominator, rational2[i].Denominator);
                result[i] = new clsRational(num, den);
                if (isReduced)
                {
                    result[i] = clsRational.Reduce(result[i]);
                }
            }
            return (result);
        }

        public static clsRational Divide(clsRational rational1, clsRational rational2)
        {
            return (clsRational.Divide(rational1, rational2, true));
        }

        public static clsRational Divide
            (
            clsRational rational1,
            clsRational rational2,
            bool isReduced
            )
        {
            clsRational result = null;
            // Multiplies by the swapped second operand, so 1/2 ÷ 3/4 = 4/6. A zero divisor leaves
            // a zero denominator, which Reduce turns into 0/1 and the unreduced form keeps.
            BigInteger n = BigInteger.Multiply(rational1.Numerator, rational2.Denominator);
            BigInteger d = BigInteger.Multiply(rational1.Denominator, rational2.Numerator);
            result = new clsRational(n, d);
            if (isReduced)
            {
                result = clsRational.Reduce(result);
            }
            return (result);
        }

        /// <summary>
        /// BigInteger is an immutable value type, so the new instance shares no mutable state with
        /// the original.
        /// </summary>
        public static clsRational Copy(clsRational rational)
        {
            return (new clsRational(rational.numerator, rational.denominator));
        }

        public static clsRational Sum(List<clsRational> terms)
        {
            return (clsRational.Sum(terms, true));
        }

        /// <summary>
        /// Starts from 0/1, so an empty list returns zero. The extra Reduce after each Add keeps
        /// the running sum in lowest terms whatever isReduced says, which stops denominators
        /// compounding across many terms.
        /// </summary>
        public static clsRational Sum(List<clsRational> terms, bool isReduced)
        {
            clsRational sum = new clsRational();

            for (int i = 0; i < terms.Count; i++)
            {
                sum = clsRational.Add(sum, terms[i], isReduced);
                sum = clsRational.Reduce(sum);
            }
            return (sum);
        }

        public static clsRational Sum(clsRational[] terms)
        {
            return (clsRational.Sum(terms, true));
        }

        /// <summary>
        /// Array form of the list Sum, with the same Reduce after each step.
        /// </summary>
        public static clsRational Sum(clsRational[] terms, bool isReduced)
        {
            clsRational sum = new clsRational();

            for (int i = 0; i < terms.Length; i++)
            {
                sum = clsRational.Add(sum, terms[i], isReduced);
                sum = clsRational.Reduce(sum);
            }
            return (sum);
        }

       /// <summary>
       /// Flips only the numerator's sign. The denominator and any common factors stay as stored.
       /// </summary>
       public static clsRational Negate(clsRational rational)
        {
            return (new clsRational(BigInteger.Negate(rational.numerator), rational.denominator));
        }
       
       /// <summary>
       /// Swaps the parts without reducing. A negative value therefore gets its sign in the
       /// denominator, and zero becomes 1/0 until Reduce is applied.
       /// </summary>
       public static clsRational Reciprocal(clsRational rational)
        {
            return (new clsRational(rational.denominator, rational.numerator));
        }

        /// <summary>
        /// Builds Factorial of the sum of ks over the product of Factorial of each k, both
        /// accumulated in double. The double constructor then rounds them to integers, and the
        /// fraction is not reduced.
        /// </summary>
        public static clsRational Multinomial(List<int> ks)
        {
            double den_numerator = 0.0;
            double den_denominator = 1.0;
            for (int i = 0; i < ks.Count; i++)
            {
                den_numerator += ks[i];
                den_denominator *= clsSpecialFunctions.Factorial(ks[i]);
            }
            return (new clsRational(clsSpecialFunctions.Factorial(den_numerator), den_denominator));
        }

        /// <summary>
        /// The count is of digits after the decimal point. The value is scaled by 10^sigFigs,
        /// divided with BigInteger.Divide (which truncates toward zero), and put back over the same
        /// power of ten. With sigFigs 2, 2/3 gives 66/100, reduced to 33/50.
        /// </summary>
        public static clsRational ToSignificantFigures(clsRational rational, int sigFigs)
        {
            BigInteger number = new BigInteger(Math.Pow(10.0, sigFigs));
            return (clsRational.Reduce(new clsRational(BigInteger.Divide(BigInteger.Multiply(number, rational.numerator), rational.denominator), number)));
        }


        /// <summary>
        /// Approximates ln x with the alternating series y - y²/2 + y³/3 - … where y = x - 1, which
        /// converges only for 0 &lt; x ≤ 2. With x = 3/2 the first terms are 1/2, -1/8 and 1/24.
        /// The loop stops when a term's magnitude, read through DecimalValue, is at most 1e-26, or
        /// after 2000 terms.
        /// </summary>
        public static clsRational Log(clsRational x)
        {
            int max_iterations = 2000;
            int N = 1;
            clsRational sum = new clsRational();
            int sign = 1;
            clsRational y = clsRational.Subtract(x, new clsRational(1));
            clsRational y_power_N = clsRational.Copy(y);
            // term starts at 1 only so that the loop is entered. After that it holds the magnitude
            // of the latest term.
            clsRational term = new clsRational(1);
            while (term.DecimalValue > new decimal(0.00000000000000000000000001) && N < max_iterations)
            {
                clsRational new_term = new clsRational();
                if (sign == 1)
                {
                    new_term = clsRational.Multiply(y_power_N, new clsRational(1, N));
                }
                else
                {
                    new_term = clsRational.Multiply(clsRational.Negate(y_power_N), new clsRational(1, N));
                }
                sum = clsRational.Add(sum, new_term);
                // Truncating the running sum to 28 places on every pass keeps its reduced
                // denominator a divisor of a fixed power of ten, instead of growing with each
                // term.
                sum = clsRational.ToSignificantFigures(sum, 28);
                sign = sign * (-1);
                y_power_N = clsRational.Multiply(y_power_N, y);
                N++;
                // new_term comes from a reduced Multiply, so its denominator is positive and the
                // numerator's sign is the term's sign. A zero term, as when x is 1, ends the loop
                // after one pass with a sum of 0.
                if (BigInteger.Compare(new_term.Numerator, 0) > 0)
                {
                    term = clsRational.Copy(new_term);
                }
                else
                {
                    term = clsRational.Copy(clsRational.Negate(new_term));
                }
            }
            return (sum);
        }

        /// <summary>
        /// Sums the Taylor series 1 + x + x²/2! + … exactly, with no truncation, so denominators
        /// grow with the factorials. The loop compares |term|·10^26 with the term's denominator, so
        /// it runs while the last term exceeds 1e-26, and it stops after at most 69 terms. For x =
        /// 1 the terms are 1, 1/2, 1/6 and so on.
        /// </summary>
        public static clsRational Exp(clsRational x)
        {
            int max_iterations = 70;
            int N = 1;
            clsRational sum = new clsRational(1);
            clsRational x_power_N = clsRational.Copy(x);
            clsRational term = new clsRational(1);
            while (BigInteger.Compare(BigInteger.Multiply(term.numerator, BigInteger.Pow(10, 26)), term.denominator) > 0 && N < max_iterations)
            {
                clsRational reciprocal_factorial = new clsRational(BigInteger.One, clsRational.Factorial(N));
                clsRational new_term = clsRational.Multiply(x_power_N, reciprocal_factorial);
                sum = clsRational.Add(sum, new_term);
                x_power_N = clsRational.Multiply(x_power_N, x);
                N++;
                // The loop test uses the magnitude of the newest term; because the numerator sign
                // is read after reduction, the denominator is positive here.
                if (BigInteger.Compare(new_term.numerator, 0) > 0)
                {
                    term = clsRational.Copy(new_term);
                }
                else
                {
                    term = clsRational.Copy(clsRational.Negate(new_term));
                }
            } 
            return (sum);
        }

        /// <summary>
        /// Computed as exp(½ ln x), so x must lie in Log's range 0 &lt; x ≤ 2. The result carries
        /// the truncation of both series.
        /// </summary>
        public static clsRational Sqrt(clsRational x)
        {
            return (clsRational.Exp(clsRational.Multiply(new clsRational(1, 2), clsRational.Log(x))));
        }

        /// <summary>
        /// Returns exp(x · ln y), that is y raised to the power x, with y limited to Log's range.
        /// </summary>
        public static clsRational Pow(clsRational x, clsRational y)
        {
            return (clsRational.Exp(clsRational.Multiply(x, clsRational.Log(y))));
        }

        /// <summary>
        /// Recursive with 1 as the base case, so recursion depth equals n. For example,
        /// Factorial(4) = Factorial(3)·4 = 24.
        /// </summary>
        public static BigInteger Factorial(int n)
        {
            if (n == 1)
            {
                return (new BigInteger(1));
            }
            else
            {
                return (clsRational.Factorial(n - 1) * n);
            }
        }

        
    }
}
