/*
 * Signed 32-bit counterpart of the unsigned fraction, with the same constructors and text output
 * and no arithmetic, reduction or sign normalisation. The two-argument constructor forces the
 * denominator to 1 when the numerator is zero.
 */
using System.Numerics;
using System.Windows.Forms;
using DotNetMatrix;


namespace Theta
{
    public class clsSRational32
    {
        private int numerator = 0;
        private int denominator = 1;

        /// <summary>
        /// Initializes the components of a clsSRational32 instance. 
        /// Numerator and denominator values are initialized to zero and one, respectively.
        /// </summary>

        public clsSRational32()
        {
            
        }

        public clsSRational32(int numerator, int denominator)
        {
            // The sign stays where it was given, so 3 and -4 are stored and printed as "3 / -4".
            this.numerator = numerator;
            if (numerator == 0)
            {
                this.denominator = 1;
            }
            else
            {
                this.denominator = denominator;
            }
        }

        public clsSRational32(int numerator)
        {
            this.numerator = numerator;
            denominator = 1;
        }

        public int Numerator
        {
            get { return numerator; }
        }

        public int Denominator
        {
            get { return denominator; }
        }

        public double DoubleValue
        {
            // Double division. A zero denominator, possible only with a nonzero numerator, gives
            // positive or negative infinity.
            get { return ((double)numerator / (double)denominator); }
        }

        public string NumeratorToString()
        {
            return (this.numerator.ToString());
        }

        public string DenomiatorToString()
        {
            return (this.denominator.ToString());
        }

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
    }
}
