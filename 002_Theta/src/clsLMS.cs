/*
 * Holds one colour as three cone responses, L, M and S, and supplies static 3x3 chromatic
 * adaptation matrices picked by a ColorAppearanceModelMatrix value, together with their inverses.
 * The instance and the static methods are independent: no member applies a matrix to its own L, M
 * and S values. Each call builds a new GeneralMatrix, so a caller may change the returned matrix
 * without affecting later calls.
 */
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Data type to transform to the Long/Medium/Short cone space.  Based off of methods described at http://www.cvl.isy.liu.se/ScOut/Study/PCAonColor.htm.   
    /// </summary>
    public class clsLMS
    {
        // L-Medium-S cone responses.
        private double l;
        private double m;
        private double s;

        /// <summary>
        /// Stores the three responses exactly as given, with no scaling or range check.
        /// </summary>
        public clsLMS(double Lcone, double Mcone, double Scone)
        {
            l = Lcone;
            m = Mcone;
            s = Scone;
        }

        /// <summary>
        /// Fills a new 3x3 matrix row by row for the chosen model. An enum value that no case
        /// handles returns the matrix with no elements set.
        /// </summary>
        public static GeneralMatrix ChromaticAdaptionMatrix(ColorAppearanceModelMatrix type)
        {
            GeneralMatrix temp = new GeneralMatrix(3, 3);

            switch (type)
            {
                // SetElement(row, column, value): each group of three lines is one row of the
                // matrix.
                case ColorAppearanceModelMatrix.BradfordTransformation:
                    temp.SetElement(0, 0, 0.8951);
                    temp.SetElement(0, 1, 0.2664);
                    temp.SetElement(0, 2, -0.1614);

                    temp.SetElement(1, 0, -0.7502);
                    temp.SetElement(1, 1, 1.7135);
                    temp.SetElement(1, 2, 0.0367);

                    temp.SetElement(2, 0, 0.0389);
                    temp.SetElement(2, 1, -0.0685);
                    temp.SetElement(2, 2, 1.0296);
                    break;
                case ColorAppearanceModelMatrix.BradfordTransformationSpectrallySharpened:
                    temp.SetElement(0, 0, 0.8562);
                    temp.SetElement(0, 1, 0.3372);
                    temp.SetElement(0, 2, -0.1934);

                    temp.SetElement(1, 0, -0.8360);
                    temp.SetElement(1, 1, 1.8327);
                    temp.SetElement(1, 2, 0.0033);

                    temp.SetElement(2, 0, 0.0357);
                    temp.SetElement(2, 1, -0.0469);
                    temp.SetElement(2, 2, 1.0112);
                    break;
                // Both Hunt-Pointer-Estevez variants have zeros in the first two columns of the
                // third row, so the third output depends only on the third input.
                case ColorAppearanceModelMatrix.HuntPointerEstevezTransformationD65:
                    temp.SetElement(0, 0, 0.4002);
                    temp.SetElement(0, 1, 0.7076);
                    temp.SetElement(0, 2, -0.0808);

                    temp.SetElement(1, 0, -0.2263);
                    temp.SetElement(1, 1, 1.1653);
                    temp.SetElement(1, 2, 0.0457);

                    temp.SetElement(2, 0, 0.0000);
                    temp.SetElement(2, 1, 0.0000);
                    temp.SetElement(2, 2, 0.9182);
                    break;
                case ColorAppearanceModelMatrix.HuntPointerEstevezTransformationEqualEnergy:
                    temp.SetElement(0, 0, 0.38971);
                    temp.SetElement(0, 1, 0.68898);
                    temp.SetElement(0, 2, -0.07868);

                    temp.SetElement(1, 0, -0.22981);
                    temp.SetElement(1, 1, 1.18340);
                    temp.SetElement(1, 2, 0.04641);

                    temp.SetElement(2, 0, 0.00000);
                    temp.SetElement(2, 1, 0.00000);
                    temp.SetElement(2, 2, 1.00000);
                    break;
                case ColorAppearanceModelMatrix.MCAT02:
                    temp.SetElement(0, 0, 0.7328);
                    temp.SetElement(0, 1, 0.4296);
                    temp.SetElement(0, 2, -0.1624);

                    temp.SetElement(1, 0, -0.7036);
                    temp.SetElement(1, 1, 1.6975);
                    temp.SetElement(1, 2, 0.0061);

                    temp.SetElement(2, 0, 0.0030);
                    temp.SetElement(2, 1, 0.0136);
                    temp.SetElement(2, 2, 0.9834);
                    break;
            }

            // The matrix is never cached, so a fresh copy is built on every call.
            return temp;
        }

        public static GeneralMatrix InverseChromaticAdaptionMatrix(ColorAppearanceModelMatrix type)
        {
            GeneralMatrix temp = new GeneralMatrix(3, 3);
            temp = clsLMS.ChromaticAdaptionMatrix(type);
            // Inverts the same matrix that ChromaticAdaptionMatrix returns for the chosen type, so
            // multiplying the two gives the identity up to rounding.
            return temp.Inverse();
        }

        public double L
        {
            get { return l; }
            set { l = value; }
        }

        public double M
        {
            get { return m; }
            set { m = value; }
        }

        public double S
        {
            get { return s; }
            set { s = value; }
        }
    }
}
