namespace Theta
{
    /// <summary>
    /// This class describes a complex rational number.
    /// </summary>
    public class clsComplexRational
    {
        clsRational realPart;
        clsRational imagPart;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public clsComplexRational()
        {
            realPart = new clsRational();
            imagPart = new clsRational();
        }
        /// <summary>
        /// Initialize class using rational numbers for the complex parts.
        /// </summary>
        /// <param name="realPart"></param>
        /// <param name="imagPart"></param>
        public clsComplexRational(clsRational realPart, clsRational imagPart)
        {
            this.realPart = realPart;
            this.imagPart = imagPart;
        }
        /// <summary>
        /// Initialize class using clsComplex class.  This conversion approximates the components of cnum as rational.
        /// </summary>
        /// <param name="cnum"></param>
        public clsComplexRational(clsComplex cnum)
        {
            // Scales by 1e15 to approximate a double as a fraction; precision depends on how
            // clsRational stores these doubles.
            realPart = new clsRational(cnum.RealPart * 1.0E+15, 1.0E+15);
            imagPart = new clsRational(cnum.ImagPart * 1.0E+15, 1.0E+15);
        }
        /// <summary>
        /// Real part of complex number.
        /// </summary>
        public clsRational RealPart
        {
            get { return realPart; }
        }
        /// <summary>
        /// Imaginary part of complex number.
        /// </summary>
        public clsRational ImagPart
        {
            get { return imagPart; }
        }
        /// <summary>
        /// Returns values as a double precision complex value.
        /// </summary>
        public clsComplex ComplexValue
        {
            get 
            {
                // The cast makes the division floating point, not integer.
                double realVal = (double)realPart.Numerator / (double)realPart.Denominator;
                double imagVal = (double)imagPart.Numerator / (double)imagPart.Denominator;
                return new clsComplex(realVal,imagVal);
                
            }

        }
        /// <summary>
        /// Add two complex rational numbers.
        /// </summary>
        /// <param name="z1"></param>
        /// <param name="z2"></param>
        /// <returns></returns>
        public static clsComplexRational Add(clsComplexRational z1, clsComplexRational z2)
        {
            clsRational rpart = clsRational.Add(z1.RealPart, z2.RealPart);
            clsRational ipart = clsRational.Add(z1.ImagPart, z2.ImagPart);
            return new clsComplexRational(rpart, ipart);
        }
        /// <summary>
        /// Multiply two complex rationals.
        /// </summary>
        /// <param name="z1"></param>
        /// <param name="z2"></param>
        /// <returns></returns>
        public static clsComplexRational Multiply(clsComplexRational z1, clsComplexRational z2)
        {
            clsRational rpart, ipart;

            //real part
            rpart = clsRational.Subtract(clsRational.Multiply(z1.RealPart, z2.RealPart), clsRational.Multiply(z1.ImagPart, z2.ImagPart));
            //imag part
            ipart = clsRational.Add(clsRational.Multiply(z1.RealPart, z2.ImagPart), clsRational.Multiply(z1.ImagPart, z2.RealPart));

            return new clsComplexRational(rpart, ipart);
        }
        /// <summary>
        /// Scalar multiply a complex rational.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="z1"></param>
        /// <returns></returns>
        public static clsComplexRational ScalarMultiply(clsRational a, clsComplexRational z1)
        {
            return new clsComplexRational(clsRational.Multiply(a, z1.RealPart), clsRational.Multiply(a, z1.ImagPart));
        }
        /// <summary>
        /// Take complex rational to a power.
        /// </summary>
        /// <param name="z1"></param>
        /// <param name="exponent"></param>
        /// <returns></returns>
        public static clsComplexRational Pow(clsComplexRational z1, int exponent)
        {

            switch (exponent)
            {
                case 0:
                    //Return z^0 = 1
                    return new clsComplexRational(new clsComplex(1, 0));
                case 1:
                    //Return z^1 = z.
                    return z1;
                default:
                    //Return z^exponent.
                    clsComplexRational result = new clsComplexRational(z1.realPart, z1.imagPart);
                    for (int i = 1; i < exponent; i++)
                    {
                        result = Multiply(result, z1);
                    }
                    return result;
            }
        }

    }

}
