using System;

namespace Theta
{
    /// <summary>This class holds values representing a fractional number, that is, it tracks and reports the
    /// numerator and denominator. It provides a decimal value, the reduced number and reduced denominator.</summary>
    public class clsFraction
    {
        /// <summary>Numerator of the fraction in it's current state.</summary>
        private int numerator;

        /// <summary>Denominator of the fraction in it's current state.</summary>
        private int denominator;

        /// <summary>Numerator in its reduced fractional form.</summary>
        private int reducedNumerator;

        /// <summary>Denominator in it's reduced fractional form.</summary>
        private int reducedDenominator;

        #region Constructors

        /// <summary>Constructor</summary>
        /// <param name="num">The desired numerator</param>
        /// <param name="denom">The desired denominator</param>
        /// <remarks>
        /// clsFraction f = new clsFraction(1, 10);
        /// </remarks>
        public clsFraction(int num, int denom)
        {
            numerator = num;
            denominator = denom;

            reducedNumerator = num;
            reducedDenominator = denom;

            // The reduced values are worked out once here; setting Numerator or Denominator later
            // leaves them unchanged.
            FractionReduce(num, denom);
        }

        #endregion

        #region Properties

        /// <summary>Gets and sets the numerator of this fraction</summary>
        public int Numerator
        {
            get { return numerator; }
            set { numerator = value; }
        }

        /// <summary>Gets and sets the denominator of this fraction.</summary>
        public int Denominator
        {
            get { return denominator; }
            set { denominator = value; }
        }

        /// <summary>Represents teh fractions reduced numerator.</summary>
        public int ReduceNumerator
        {
            get { return reducedNumerator; }
        }

        /// <summary>Represents this fraction's reduced denominator.</summary>
        public int ReduceDenominator
        {
            get { return reducedDenominator; }
        }

        /// <summary>Computes this fraction's decimal value numerator/denominator.</summary>
        public double Value
        {
            // A zero denominator gives infinity or NaN, not an exception, because the division is
            // done in double.
            get { return (double)numerator / (double)denominator; }
        }

        /// <summary>Converts this object into a string.</summary>
        /// <remarks>
        /// String s = f.ToString();
        /// </remarks>
        public override string ToString()
        {
            // This uses the stored values, not the reduced ones; for example 2/4 prints as "2/4".
            return string.Format("{0}/{1}", numerator, denominator);
        }

        #endregion

        #region Methods

        /// <summary>Private method to compute the greatest common divisor of two integers.</summary>
        /// <param name="num1">Numerator of the fraction.</param>
        /// <param name="num2">Denominator value of the fraction.</param>
        /// <returns>The greatest common divisor of the absolute values.</returns>
        private int util_gcd(int num1, int num2)
        {
            num1 = Math.Abs(num1);
            num2 = Math.Abs(num2);
            // Euclid's method on absolute values; for example 8 and 12 run through 8,4 and 4,0 and
            // return 4.
            while (num1 > 0)
            {
                int i = num1;
                num1 = num2 % num1;
                num2 = i;
            }

            return num2;
        }

        /// <summary>Private method to reduce the numerator and denominator to their lowest form.</summary>
        /// <param name="numerator">The fraction's numerator.</param>
        /// <param name="denominator">The fraction's denominator.</param>
        private void FractionReduce(int numerator, int denominator)
        {
            int gcd = util_gcd(numerator, denominator);
            // A gcd of zero only comes from 0/0, and the values are then left as given.
            if (gcd == 0) return;

            // now reduce the fraction
            reducedNumerator = reducedNumerator / gcd;
            reducedDenominator = reducedDenominator / gcd;
        }

        #endregion
    }
}
