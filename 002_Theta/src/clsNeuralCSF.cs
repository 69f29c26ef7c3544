/*
 * Supplies neural contrast-sensitivity values as frequency–sensitivity pairs and turns one of them
 * into a spatial-domain weighting kernel. GetCampbellGreenNeuralCSF returns a fixed table, while
 * the Thibos overloads evaluate a fifth-order polynomial in log10 sensitivity, either on a list of
 * frequencies or on a 2D array that is flattened with clsArray.Array2Vector, evaluated, and
 * refilled. The weighting function builds a centred 128×128 radial frequency grid, evaluates the
 * fit on it, forward-transforms it with clsFourier.FFTW, signs the magnitudes by phase and
 * normalises to the centre value. All methods are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Theta
{
    public class clsNeuralCSF
    {
        #region Public Constructors

        public clsNeuralCSF()
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Intensity values to be used for neural contrast sensitivity function based on Campbell & Green (1965)
        /// </summary>
        public static List<clsPoint2D> GetCampbellGreenNeuralCSF()
        {
            // Rows rise in X from 4 to 60 with gaps at 14, 27, 39 and 52, and a new list is built
            // on every call.
            List<clsPoint2D> output = new List<clsPoint2D>()
                {

                new clsPoint2D(4.00, 157.83),
                new clsPoint2D(5.00, 175.08),
                new clsPoint2D(6.00, 198.29),
                new clsPoint2D(7.00, 211.02),
                new clsPoint2D(8.00, 219.96),
                new clsPoint2D(9.00, 219.96),
                new clsPoint2D(10.00, 211.02),
                new clsPoint2D(11.00, 202.44),
                new clsPoint2D(12.00, 194.22),
                new clsPoint2D(13.00, 178.75),
                new clsPoint2D(15.00, 161.14),
                new clsPoint2D(16.00, 145.87),
                new clsPoint2D(17.00, 133.70),
                new clsPoint2D(18.00, 123.05),
                new clsPoint2D(19.00, 113.25),
                new clsPoint2D(20.00, 102.10),
                new clsPoint2D(21.00, 92.04),
                new clsPoint2D(22.00, 84.71),
                new clsPoint2D(23.00, 77.96),
                new clsPoint2D(24.00, 71.76),
                new clsPoint2D(25.00, 66.04),
                new clsPoint2D(26.00, 59.54),
                new clsPoint2D(28.00, 54.79),
                new clsPoint2D(29.00, 49.40),
                new clsPoint2D(30.00, 45.46),
                new clsPoint2D(31.00, 41.84),
                new clsPoint2D(32.00, 38.51),
                new clsPoint2D(33.00, 35.44),
                new clsPoint2D(34.00, 31.95),
                new clsPoint2D(35.00, 28.80),
                new clsPoint2D(36.00, 26.51),
                new clsPoint2D(37.00, 24.40),
                new clsPoint2D(38.00, 22.00),
                new clsPoint2D(40.00, 19.83),
                new clsPoint2D(41.00, 17.88),
                new clsPoint2D(42.00, 16.11),
                new clsPoint2D(43.00, 14.53),
                new clsPoint2D(44.00, 13.10),
                new clsPoint2D(45.00, 11.81),
                new clsPoint2D(46.00, 10.21),
                new clsPoint2D(47.00, 9.20),
                new clsPoint2D(48.00, 8.13),
                new clsPoint2D(49.00, 7.03),
                new clsPoint2D(50.00, 6.21),
                new clsPoint2D(51.00, 5.26),
                new clsPoint2D(53.00, 4.64),
                new clsPoint2D(54.00, 3.93),
                new clsPoint2D(55.00, 3.47),
                new clsPoint2D(56.00, 2.94),
                new clsPoint2D(57.00, 2.49),
                new clsPoint2D(58.00, 2.20),
                new clsPoint2D(59.00, 1.82),
                new clsPoint2D(60.00, 1.51)
            };
            return output;
        }

        public static double[,] GetThibosNeuralCSFFit()
        {
            int dim = 128;
            double[,] spatialFreqs_cpd = new double[dim, dim];
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    // The +1 puts zero frequency at index [63, 64], one column left of the grid in
                    // GetThibosNeuralWeightingFunction; X runs −63 to 64 and Y 64 to −63, so
                    // corner radii reach about 90.5 and fall outside the fit's 0–64 range.
                    double x = j - (dim / 2) + 1;
                    double y = (dim / 2) - i;
                    double sqrRad = x * x + y * y;
                    spatialFreqs_cpd[j, i] = Math.Sqrt(sqrRad);
                }

            }
            return GetThibosNeuralCSFFit(spatialFreqs_cpd);
        }

        public static double[,] GetThibosNeuralCSFFit(double[,] spatialFreqs_cpd)
        {
            int nx = spatialFreqs_cpd.GetLength(0);
            int ny = spatialFreqs_cpd.GetLength(1);
            double[,] output = new double[nx, ny];
            List<clsPoint2D> output1D = GetThibosNeuralCSFFit(clsArray.Array2Vector(spatialFreqs_cpd));
            int count = 0;
            // Refills with the first index varying fastest, so list entry count = y·nx + x; for nx
            // = 128, element [5, 2] takes entry 261.
            for (int y = 0; y < ny; y++)
                for (int x = 0; x < nx; x++)
                {
                    output[x, y] = output1D[count].Y;
                    count++;
                }
            return output;
        }

        public static List<clsPoint2D> GetThibosNeuralCSFFit(double[] spatialFreqs_cpd)
        {
            List<clsPoint2D> output = new List<clsPoint2D>();
            // Coefficients run from the u^5 term down to the constant, and the polynomial gives
            // log10 of sensitivity.
            double[] p = { 2.8876e-08, -5.2957e-06, 0.00035818, -0.011241, 0.12704, 1.8636 };
            for (int i = 0; i < spatialFreqs_cpd.Length; i++)
            {
                // Frequencies outside 0–64 get sensitivity 0 but keep their X, so the output
                // always has one point per input, in input order.
                if (spatialFreqs_cpd[i] >= 0 && spatialFreqs_cpd[i] <= 64)
                {
                    double u = spatialFreqs_cpd[i];
                    double d = p[0] * Math.Pow(u, 5);
                    d += p[1] * Math.Pow(u, 4);
                    d += p[2] * Math.Pow(u, 3);
                    d += p[3] * u * u;
                    d += p[4] * u;
                    d += p[5];
                    double y = Math.Pow(10, d);
                    // Zero frequency keeps the full value, about 73.0 (10^1.8636), while every
                    // other in-range frequency is halved, e.g. u = 10 gives d ≈ 2.318, about 208,
                    // stored as about 104.
                    if (u == 0)
                        output.Add(new clsPoint2D(u, y));
                    else
                        output.Add(new clsPoint2D(u, 0.5 * y));
                }
                else
                {
                    output.Add(new clsPoint2D(spatialFreqs_cpd[i], 0));
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the neural weighting function derived from the Thibos neural CSF fit
        /// </summary>
        public static double[,] GetThibosNeuralWeightingFunction()
        {
            int dim = 128;
            double[,] spatialFreqs_cpd = new double[dim, dim];
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    // Unlike the grid in the parameterless GetThibosNeuralCSFFit, x = j − 64 here,
                    // so X runs −64 to 63.
                    double x = j - (dim / 2);
                    double y = (dim / 2) - i;
                    double sqrRad = x * x + y * y;
                    spatialFreqs_cpd[j, i] = Math.Sqrt(sqrRad);
                }

            }
            // This builds a centred 128x128 frequency grid with zero at (64, 64), where
            // clsFourier.FFTW's swap puts it, then transforms its CSF to the spatial domain.
            double[,] spectrum = GetThibosNeuralCSFFit(spatialFreqs_cpd);


            bool blackBorder = true;
            clsComplex[,] Spectrum = clsFourier.FFTW(spectrum, TransformDirection.Forward, blackBorder);

            double[,] weightingFunction = new double[dim, dim];
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    weightingFunction[j, i] = Spectrum[j, i].Magnitude;
                   // Magnitude takes a negative sign when the phase lies outside ±π/2, so a value
                   // with phase π becomes −magnitude and the kernel stays real-valued.
                   if (Spectrum[j, i].Phase > 0.5 * Math.PI || Spectrum[j, i].Phase < -0.5 * Math.PI)
                    {
                       weightingFunction[j, i] *= -1;
                    }
                }
            }

            // The factor is the reciprocal of the value at [64, 64]; a zero there makes the factor
            // infinite.
            weightingFunction = clsArray.Scale(weightingFunction, 1 / weightingFunction[dim / 2, dim / 2]);
            return weightingFunction;

        }

        #endregion Public Methods
    }
}
