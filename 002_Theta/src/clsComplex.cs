/*
 * Represents a complex number that keeps its Cartesian parts and its polar magnitude and phase
 * side by side, filling all four from whichever pair a constructor receives. The arithmetic and
 * transcendental methods return new instances built through the Cartesian path, so magnitude and
 * phase of a result are recomputed from its parts; Pow with exponent 1 is the exception and hands
 * back its argument. The operators only forward to the named static methods, and Cos and Sin are
 * composed from I, Exp, Multiply, Add, Subtract and Divide. Array helpers copy one component out
 * of each element of a one- or two-dimensional array into a new array of the same shape.
 */
namespace Theta
{
    using System;

    public class clsComplex : object
    {
        /// <summary>
        /// The four fields describe one value twice; the constructors and the RealPart and ImagPart
        /// setters update them together, and nothing sets magnitude or phase alone after
        /// construction.
        /// </summary>
        private double realPart;
        private double imagPart;
        private double magnitude;
        private double phase;

        public clsComplex(double real, double imag)
        {
            this.HandleComplexConstruction(real, imag, ComplexType.cartesian);
        }

        /// <summary>
        /// type chooses whether z1 and z2 are read as real and imaginary parts or as magnitude and
        /// phase in radians.
        /// </summary>
        public clsComplex(double z1, double z2, ComplexType type)
        {
            this.HandleComplexConstruction(z1, z2, type);
        }

        public clsComplex(double real)
        {
            this.HandleComplexConstruction(real, 0.0, ComplexType.cartesian);
        }

        public clsComplex()
        {
            this.HandleComplexConstruction(0.0, 0.0, ComplexType.cartesian);
        }

        public static clsComplex Add(clsComplex z1, clsComplex z2)
        {
            return new clsComplex(z1.RealPart + z2.RealPart, z1.ImagPart + z2.ImagPart);
        }

        public static clsComplex Add(clsComplex z1, double x2)
        {
            return new clsComplex(z1.RealPart + x2, z1.ImagPart);
        }

        public static clsComplex Add(double x1, clsComplex z2)
        {
            return new clsComplex(z2.RealPart + x1, z2.ImagPart);
        }

        public static clsComplex Conjugate(clsComplex z1)
        {
            return new clsComplex(z1.RealPart, -z1.ImagPart);
        }

        public static clsComplex Cos(clsComplex z1)
        {
            // Uses cos z = (e^(iz) + e^(-iz)) / 2, with x holding iz and z2 holding -iz.
            clsComplex x = Multiply(I, z1);
            clsComplex z2 = Multiply(-1.0, x);
            clsComplex z3 = Exp(x);
            clsComplex z4 = Exp(z2);
            return Multiply(Add(z3, z4), 0.5);
        }

        public static clsComplex Divide(clsComplex z1, clsComplex z2)
        {
            // Multiplies the numerator by the divisor's conjugate; for (1+2i)/(3+4i) this gives
            // real 11, imag 2 and num3 25, so the result is 0.44 + 0.08i.
            double real = (z1.RealPart * z2.RealPart) + (z1.ImagPart * z2.ImagPart);
            double imag = (z1.ImagPart * z2.RealPart) - (z1.RealPart * z2.ImagPart);
            double num3 = (z2.RealPart * z2.RealPart) + (z2.ImagPart * z2.ImagPart);
            // A zero divisor makes num3 zero, so any numerator gives NaN or infinite parts rather
            // than an exception.
            real = real / num3;
            imag = imag / num3;
            return new clsComplex(real, imag);
        }

        public static clsComplex Divide(double x1, clsComplex z2)
        {
            return Divide(new clsComplex(x1, 0.0), z2);
        }

        public static double[] Argument(clsComplex[] z1)
        {
            double[] numArray = new double[z1.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                // Reads the stored phase, so values built in polar form report their phase
                // unreduced, not the Atan2 of their parts.
                numArray[i] = z1[i].Phase;
            }
            return numArray;
        }

        public static double[,] Argument(clsComplex[,] z1)
        {
            double[,] numArray = new double[z1.GetLength(0), z1.GetLength(1)];
            // Columns are the outer loop and rows the inner one; each cell is read from the
            // matching index, so order does not change the result. A null array or null element
            // throws when it is reached.
            for (int i = 0; i < numArray.GetLength(1); i++)
            {
                for (int j = 0; j < numArray.GetLength(0); j++)
                {
                    numArray[j, i] = z1[j, i].Phase;
                }
            }
            return numArray;
        }

        private void HandleComplexConstruction(double z1, double z2, ComplexType type)
        {
            // Any type value matching neither case leaves all four fields at zero.
            switch (type)
            {
                case ComplexType.cartesian:
                    this.realPart = z1;
                    this.imagPart = z2;
                    this.magnitude = Math.Sqrt((z1 * z1) + (z2 * z2));
                    // Atan2 puts the phase in (-π, π]; for example (-1, 0) gives π and (0, 0)
                    // gives 0.
                    this.phase = Math.Atan2(z2, z1);
                    break;

                case ComplexType.polar:
                    // Polar input is stored as given without reduction: polar(2, 3π) keeps phase
                    // 3π while its parts come out near (-2, 0), and polar(-2, 0) keeps Magnitude
                    // -2 with RealPart -2.
                    this.magnitude = z1;
                    this.phase = z2;
                    this.realPart = z1 * Math.Cos(z2);
                    this.imagPart = z1 * Math.Sin(z2);
                    break;
            }
        }

        public static double[] Imaginary(clsComplex[] z1)
        {
            double[] numArray = new double[z1.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                numArray[i] = z1[i].ImagPart;
            }
            return numArray;
        }

        public static double[,] Imaginary(clsComplex[,] z1)
        {
            double[,] numArray = new double[z1.GetLength(0), z1.GetLength(1)];
            for (int i = 0; i < numArray.GetLength(1); i++)
            {
                for (int j = 0; j < numArray.GetLength(0); j++)
                {
                    numArray[j, i] = z1[j, i].ImagPart;
                }
            }
            return numArray;
        }

        public static clsComplex Exp(clsComplex z1)
        {
            // Computes e^a(cos b + i sin b) from the stored parts, so a purely imaginary input
            // stays on the unit circle.
            double d = Math.Exp(z1.realPart);
            return new clsComplex(d * Math.Cos(z1.imagPart), d * Math.Sin(z1.imagPart));
        }

        public static clsComplex Log(clsComplex z1)
        {
            // Gives the principal logarithm with imaginary part from Atan2 rather than the stored
            // phase; a zero input yields negative infinity for the real part and 0 for the
            // imaginary part.
            double real = Math.Log(z1.Magnitude);
            double imag = Math.Atan2(z1.ImagPart, z1.RealPart);
            return new clsComplex(real, imag);
        }

        public bool IsZero
        {
            get
            {
                // Exact comparison, so tiny rounding residue counts as nonzero, while a negative
                // zero part still counts as zero.
                return (((this.realPart == 0.0) && (this.imagPart == 0.0)) ? true : false);
            }
        }

        public static clsComplex I
        {
            get
            {
                // A new instance is built on every access, so changing one returned value does not
                // affect later uses of I.
                return new clsComplex(0.0, 1.0);
            }
        }

        public double ImagPart
        {
            get
            {
                return this.imagPart;
            }
            set
            {
                // Magnitude and phase are recomputed from both parts, so a value built in polar
                // form is reduced to the Atan2 range after any set.
                this.imagPart = value;
                this.magnitude = Math.Sqrt((this.realPart * this.realPart) + (this.imagPart * this.imagPart));
                this.phase = Math.Atan2(this.imagPart, this.realPart);
            }
        }

        public static double[] Modulus(clsComplex[] z1)
        {
            double[] numArray = new double[z1.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                numArray[i] = z1[i].Magnitude;
            }
            return numArray;
        }

        public static double[,] Modulus(clsComplex[,] z1)
        {
            double[,] numArray = new double[z1.GetLength(0), z1.GetLength(1)];
            for (int i = 0; i < numArray.GetLength(1); i++)
            {
                for (int j = 0; j < numArray.GetLength(0); j++)
                {
                    numArray[j, i] = z1[j, i].Magnitude;
                }
            }
            return numArray;
        }

        public static double ModulusSquared(clsComplex z1)
        {
            // Wraps the value in a one-element array and reuses the array overload.
            return ModulusSquared(new clsComplex[] { z1 })[0];
        }

        public static double[] ModulusSquared(clsComplex[] z1)
        {
            double[] numArray = new double[z1.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                // Squares the stored magnitude, so polar(-2, 0) gives 4 even though its Modulus is
                // -2.
                numArray[i] = z1[i].Magnitude * z1[i].Magnitude;
            }
            return numArray;
        }

        public static double[,] ModulusSquared(clsComplex[,] z1)
        {
            double[,] numArray = new double[z1.GetLength(0), z1.GetLength(1)];
            for (int i = 0; i < numArray.GetLength(1); i++)
            {
                for (int j = 0; j < numArray.GetLength(0); j++)
                {
                    numArray[j, i] = z1[j, i].Magnitude * z1[j, i].Magnitude;
                }
            }
            return numArray;
        }

        public double Magnitude
        {
            get
            {
                return this.magnitude;
            }
        }

        public static clsComplex Multiply(clsComplex z1, clsComplex z2)
        {
            double real = ((z1.RealPart * z2.RealPart) - (z1.ImagPart * z2.ImagPart));
            double imag = ((z1.RealPart * z2.ImagPart) + (z1.ImagPart * z2.RealPart));
            return new clsComplex(real, imag);
        }

        public static clsComplex Multiply(clsComplex z1, double x2)
        {
            double real = z1.RealPart * x2;
            double imag = z1.ImagPart * x2;
            return new clsComplex(real, imag);
        }

        public static clsComplex Multiply(double x1, clsComplex z2)
        {
            double real = z2.RealPart * x1;
            double imag = z2.ImagPart * x1;
            return new clsComplex(real, imag);
        }

        public static clsComplex[,] Multiply(clsComplex[,] z1, clsComplex[,] z2)
        {
            // Multiplies element by element, not as a matrix product; the result takes z1's shape,
            // so a smaller z2 throws and extra cells in a larger z2 are ignored.
            int length = z1.GetLength(0);
            int num2 = z1.GetLength(1);
            clsComplex[,] complexArray = new clsComplex[length, num2];
            for (int i = 0; i < num2; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    complexArray[j, i] = Multiply(z1[j, i], z2[j, i]);
                }
            }
            return complexArray;
        }

        public static clsComplex operator +(clsComplex z1, clsComplex z2)
        {
            return Add(z1, z2);
        }

        public static clsComplex operator +(clsComplex z1, double x2)
        {
            return Add(z1, x2);
        }

        public static clsComplex operator +(double x1, clsComplex z2)
        {
            return Add(x1, z2);
        }

        public static clsComplex operator -(clsComplex z1, clsComplex z2)
        {
            return Subtract(z1, z2);
        }

        public static clsComplex operator -(clsComplex z1, double x2)
        {
            return Subtract(z1, x2);
        }

        public static clsComplex operator -(double x1, clsComplex z2)
        {
            return Subtract(x1, z2);
        }

        public static clsComplex operator /(clsComplex z1, clsComplex z2)
        {
            return Divide(z1, z2);
        }

        public static clsComplex operator /(double x1, clsComplex z2)
        {
            return Divide(x1, z2);
        }

        public static clsComplex operator /(clsComplex z1, double x2)
        {
            // Multiplies by 1/x2, so dividing by zero gives infinite parts, or NaN for a part that
            // is zero.
            return Multiply(1.0 / x2, z1);
        }

        public static clsComplex operator *(clsComplex z1, clsComplex z2)
        {
            return Multiply(z1, z2);
        }

        public static clsComplex operator *(double x1, clsComplex z2)
        {
            return Multiply(x1, z2);
        }

        public static clsComplex operator *(clsComplex z1, double x2)
        {
            // Goes through the full complex product with (x2, 0), which for finite inputs gives
            // the same parts as Multiply(z1, x2).
            return Multiply(z1, new clsComplex(x2, 0.0));
        }

        public static clsComplex Pow(clsComplex z1, int exponent)
        {
            switch (exponent)
            {
                case 0:
                    // Any base, including zero, gives 1 for exponent 0.
                    return new clsComplex(1.0, 0.0);

                case 1:
                    // Returns the argument itself, so setting RealPart or ImagPart on the result
                    // also changes z1.
                    return z1;
            }
            // Starts from a copy and multiplies by z1 once per further power; exponent 3 copies z1
            // and multiplies twice to reach z1³.
            clsComplex complex = new clsComplex(z1.realPart, z1.imagPart);
            for (int i = 1; i < exponent; i++)
            {
                complex = Multiply(complex, z1);
            }
            return complex;
        }

        public static clsComplex Reciprocal(clsComplex z1)
        {
            // Divides the conjugate by |z|²; 3+4i gives 0.12 - 0.16i, and zero gives NaN parts.
            double real = z1.RealPart / ((z1.RealPart * z1.RealPart) + (z1.ImagPart * z1.ImagPart));
            double imag = -z1.ImagPart / ((z1.RealPart * z1.RealPart) + (z1.ImagPart * z1.ImagPart));
            return new clsComplex(real, imag);
        }

        public static clsComplex ScalarMultiply(double a, clsComplex z1)
        {
            return new clsComplex(a * z1.RealPart, a * z1.ImagPart);
        }

        public static clsComplex Sin(clsComplex z1)
        {
            clsComplex i = I;
            // Uses sin z = (e^(iz) - e^(-iz)) / (2i); the final step divides by 2i through Divide
            // rather than scaling by a real number.
            clsComplex complex2 = Multiply(2.0, i);
            clsComplex x = i * z1;
            clsComplex z2 = Multiply(-1.0, x);
            clsComplex z3 = Exp(x);
            clsComplex z4 = Exp(z2);
            return ((z3 - z4) / complex2);
        }

        public static clsComplex Subtract(clsComplex z1, clsComplex z2)
        {
            return new clsComplex(z1.RealPart - z2.RealPart, z1.ImagPart - z2.ImagPart);
        }

        public static clsComplex Subtract(clsComplex z1, double x2)
        {
            return Subtract(z1, new clsComplex(x2, 0.0));
        }

        public static clsComplex Subtract(double x1, clsComplex z2)
        {
            return Subtract(new clsComplex(x1, 0.0), z2);
        }

        /// <summary>
        /// Parts print with nine decimals and the imaginary-unit symbol before the imaginary value.
        /// </summary>
        public override string ToString()
        {
            string text;
            // For a negative imaginary part the minus sign goes in the separator and the magnitude
            // is printed, so the sign never appears twice; format argument 2 is printed before
            // argument 1.
            if (this.imagPart < 0.0)
            {
                text = string.Format("{0:f9} - {2}{1:f9}", this.realPart, Math.Abs(this.imagPart), clsSpecialCharacters.Get(MathSymbol.ii));
            }
            else
            {
                text = string.Format("{0:f9} + {2}{1:f9}", this.realPart, this.imagPart, clsSpecialCharacters.Get(MathSymbol.ii));
            }
            return text;
        }

        public double RealPart
        {
            get
            {
                return this.realPart;
            }
            set
            {
                // Same recomputation as the ImagPart setter, keeping magnitude and phase in step
                // with the new part.
                this.realPart = value;
                this.magnitude = Math.Sqrt((this.realPart * this.realPart) + (this.imagPart * this.imagPart));
                this.phase = Math.Atan2(this.imagPart, this.realPart);
            }
        }

        public static double[] Real(clsComplex[] z1)
        {
            double[] numArray = new double[z1.Length];
            for (int i = 0; i < numArray.Length; i++)
            {
                numArray[i] = z1[i].RealPart;
            }
            return numArray;
        }

        public static double[,] Real(clsComplex[,] z1)
        {
            double[,] numArray = new double[z1.GetLength(0), z1.GetLength(1)];
            for (int i = 0; i < numArray.GetLength(1); i++)
            {
                for (int j = 0; j < numArray.GetLength(0); j++)
                {
                    numArray[j, i] = z1[j, i].RealPart;
                }
            }
            return numArray;
        }

        public double Phase
        {
            get
            {
                // Only a getter exists; the phase changes only through construction or the part
                // setters.
                return this.phase;
            }
        }
    }
}
