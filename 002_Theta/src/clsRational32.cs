/*
 * Holds an unsigned 32-bit fraction for display and conversion only, with no arithmetic and no
 * reduction. The two-argument constructor turns a zero numerator into 0/1, the one-argument form
 * fixes the denominator at 1, and the parameterless form keeps the 0/1 field defaults.
 */
using System.Numerics;
using System.Windows.Forms;
using DotNetMatrix;


namespace Theta
{
    public class clsRational32
    {
        private uint numerator = 0;
        private uint denominator = 1;

        /// <summary>
        /// Initializes the components of a clsRational32 instance. 
        /// Numerator and denominator values are initialized to zero and one, respectively.
        /// </summary>

        public clsRational32()
        {
            
        }

        public clsRational32(uint numerator, uint denominator)
        {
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

        public clsRational32(uint numerator)
        {
            this.numerator = numerator;
            denominator = 1;
        }

        public uint Numerator
        {
            get { return numerator; }
        }

        public uint Denominator
        {
            get { return denominator; }
        }

        public double DoubleValue
        {
            // Plain double division, so a nonzero numerator over a stored zero denominator gives
            // positive infinity.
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

        /// <summary>
        /// Prints "n / d", or just n when the denominator is 1.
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
    }
}
