/*
 * Computes CIE colour values for a set of spectra seen under a white reference. The white spectrum
 * is integrated first to find a scale that gives it Y = 100. It is then multiplied point by point
 * into the other spectra, and that product is integrated against the chosen observer's colour
 * matching functions. The resulting XYZ give chromaticity x, y and CIE L*a*b* relative to the
 * white point's XYZ. All of this runs once in the constructor; afterwards the properties only read
 * or overwrite the stored numbers.
 */
using System;
using System.Collections.Generic;


namespace Theta
{
    public class clsCIE
    {
        private double xTri;
        private double yTri;
        private double zTri;

        private double xCC;
        private double yCC;
        private double zCC;

        private double xwTri;
        private double ywTri;
        private double zwTri;

        private double xwCC;
        private double ywCC;
        private double zwCC;

        /// <summary>
        /// L*, a*, b* of the merged spectrum, taken relative to the white point held in xwTri,
        /// ywTri and zwTri.
        /// </summary>
        private double Lstar;
        private double astar;
        private double bstar;
        private CIEStandardObserver observer;
        /// <summary>
        /// Scale factor 100 divided by the unscaled white's Y. SetWhitePoint sets it, and it is
        /// applied to the merged spectrum's tristimulus so that both results share one scale.
        /// </summary>
        private double normalization;

        public clsCIE(double[] wavelengths, List<clsSpectrumData> spectrums, clsSpectrumData White, CIEStandardObserver Observer)
        {
            HandleCIE(wavelengths, spectrums, White, Observer);
        }

        /// <summary>
        /// SetWhitePoint must run before the tristimulus call because it sets normalization. The
        /// white is appended to the caller's list for the merge and removed again at the end, so
        /// the caller's list is changed while this runs and the Add and RemoveAt must stay paired.
        /// </summary>
        private void HandleCIE(double[] wavelengths, List<clsSpectrumData> spectrums, clsSpectrumData White, CIEStandardObserver CIEObserver)
        {
            observer = CIEObserver;
            SetWhitePoint(wavelengths, White, CIEObserver);
            // The white's values multiply into the product, so a reflectance of 0.5 at a
            // wavelength where the white is 80 gives 40 there.
            spectrums.Add(White);
            clsSpectrumData spectrum = MergeSpectrums(wavelengths, spectrums);
            double[] tri = CalculateTristimulus(wavelengths, spectrum, observer, normalization);
            xTri = tri[0];
            yTri = tri[1];
            zTri = tri[2];

            double[] chroma = CalculateChromaticity(xTri, yTri, zTri);
            xCC = chroma[0];
            yCC = chroma[1];
            zCC = chroma[2];

            double[] Lab = CalculateLab(xTri, yTri, zTri, xwTri, ywTri, zwTri);
            Lstar = Lab[0];
            astar = Lab[1];
            bstar = Lab[2];

            // Removes the last item, which is the white added above, and leaves the caller's list
            // as it came in.
            spectrums.RemoveAt(spectrums.Count - 1);
        }

        /// <summary>
        /// Setters on these properties only store the value; x, y and the L*a*b* fields are not
        /// recomputed from a new X, Y or Z.
        /// </summary>
        public double X
        {
            get { return xTri; }
            set { xTri = value; }
        }

        public double Y
        {
            get { return yTri; }
            set { yTri = value; }
        }

        public double Z
        {
            get { return zTri; }
            set { zTri = value; }
        }

        public double x
        {
            get { return xCC; }
            set { xCC = value; }
        }

        public double y
        {
            get { return yCC; }
            set { yCC = value; }
        }
        
        public double Xw
        {
            get { return xwTri; }
            set { xwTri = value; }
        }

        public double Yw
        {
            get { return ywTri; }
            set { ywTri = value; }
        }

        public double Zw
        {
            get { return zwTri; }
            set { zwTri = value; }
        }

        public double xw
        {
            get { return xwCC; }
            set { xwCC = value; }
        }

        public double yw
        {
            get { return ywCC; }
            set { ywCC = value; }
        }

        public double LStar
        {
            get { return Lstar; }
            set { Lstar = value; }
        }

        public double aStar
        {
            get { return astar; }
            set { astar = value; }
        }

        public double bStar
        {
            get { return bstar; }
            set { bstar = value; }
        }

        public CIEStandardObserver Observer
        {
            get { return observer; }
        }


        /// <summary>
        /// Recomputes both chromaticity pairs and L*a*b* from the stored tristimulus and white
        /// values, using the same formulas as CalculateChromaticity and CalculateLab.
        /// </summary>
        private void UpdateCIEValues()
        {
            //Calculate chromaticites.
            double sum = xTri + yTri + zTri;
            xCC = xTri / sum;
            yCC = yTri / sum;
            zCC = 1 - xCC - yCC;

            //Calculate white point
            sum = xwTri + ywTri + zwTri;
            xwCC = xwTri / sum;
            ywCC = ywTri / sum;
            zwCC = 1 - xwCC - ywCC;

            Lstar = 116 * f(yTri / ywTri) - 16;
            astar = 500 * (f(xTri / xwTri) - f(yTri / ywTri));
            bstar = 200 * (f(yTri / ywTri) - f(zTri / zwTri));
        }

        //This is using the CIEL*a*b*
        private double[] CalculateLab(double X, double Y, double Z, double Xw, double Yw, double Zw)
        {
            // Each ratio is taken to the white point. A sample equal to the white gives f(1) = 1,
            // so L* = 100 and a* = b* = 0. Y/Yw = 0.18 gives f ≈ 0.5646 and L* ≈ 49.5.
            double[] Lab = new double[3];
            Lab[0] = 116 * f(Y / Yw) - 16;
            Lab[1] = 500 * (f(X / Xw) - f(Y / Yw));
            Lab[2] = 200 * (f(Y / Yw) - f(Z / Zw));

            return Lab;
        }

        private double f(double s)
        {
            double res = 0;
            if (s > 0.008856)
            {
                res = Math.Pow(s, 1.0 / 3.0);
            }
            else
            {
                res = 7.787 * s + 16.0 / 116.0;
            }
            return res;
        }

        private void CalculateTristimulus(double[] wavelengths, List<double[]> specs, CIEStandardObserver observer)
        {
        }

        /// <summary>
        /// Integrates the spectrum against the observer's three colour matching functions with a
        /// rectangle sum, then multiplies by norm. All curves are sampled at the given wavelengths
        /// through spline interpolation. The step is wavelengths[1] - wavelengths[0], so the grid
        /// must hold at least two entries and is taken as evenly spaced; on a 5 nm grid each sample
        /// adds spec·cmf·5.
        /// </summary>
        private double[] CalculateTristimulus(double[] wavelengths, clsSpectrumData spectrum, CIEStandardObserver observer, double norm)
        {
            double[] spec = spectrum.GetSpectralData(wavelengths);
            double[] cmf_x = null;
            double[] cmf_y = null;
            double[] cmf_z = null;

            clsColorVisionData cvd = new clsColorVisionData();

            // The observer picks the CIE 1931 or CIE 1964 colour matching functions.
            switch (observer)
            {
                case CIEStandardObserver.TwoDegree:
                    cmf_x = cvd.Get(ColorVisionDataTypes.CIE_1931_x_2_degree_CMF).GetSpectralData(wavelengths);
                    cmf_y = cvd.Get(ColorVisionDataTypes.CIE_1931_y_2_degree_CMF).GetSpectralData(wavelengths);
                    cmf_z = cvd.Get(ColorVisionDataTypes.CIE_1931_z_2_degree_CMF).GetSpectralData(wavelengths);
                    break;
                case CIEStandardObserver.TenDegree:
                    cmf_x = cvd.Get(ColorVisionDataTypes.CIE_1964_x_10_degree_CMF).GetSpectralData(wavelengths);
                    cmf_y = cvd.Get(ColorVisionDataTypes.CIE_1964_y_10_degree_CMF).GetSpectralData(wavelengths);
                    cmf_z = cvd.Get(ColorVisionDataTypes.CIE_1964_z_10_degree_CMF).GetSpectralData(wavelengths);
                    break;
            }

            // If the observer matched neither case, the cmf arrays are still null here and
            // indexing them throws a NullReferenceException.
            double[] T = new double[3];
            double lambdaInterval = wavelengths[1] - wavelengths[0];
            for (int i = 0; i < wavelengths.Length; i++)
            {
                T[0] += spec[i] * cmf_x[i] * lambdaInterval;
                T[1] += spec[i] * cmf_y[i] * lambdaInterval;
                T[2] += spec[i] * cmf_z[i] * lambdaInterval;
            }
            T[0] *= norm;
            T[1] *= norm;
            T[2] *= norm;

            return T;
 
        }

        /// <summary>
        /// Computes x = X/(X+Y+Z), y the same way, and z = 1 - x - y. Equal X, Y and Z give 1/3
        /// each, and a zero sum gives NaN.
        /// </summary>
        private double[] CalculateChromaticity(double X, double Y, double Z)
        {
            double[] chroma = new double[3];
            double sum = X + Y + Z;
            chroma[0] = X / sum;
            chroma[1] = Y / sum;
            chroma[2] = 1.0 - chroma[0] - chroma[1];

            return chroma;
        }

        /// <summary>
        /// Integrates the white with norm 1, then scales it so its Y becomes exactly 100. For
        /// example, a raw Y of 250 gives normalization 0.4, and a raw X of 240 becomes Xw = 96.
        /// </summary>
        private void SetWhitePoint(double[] wavelengths, clsSpectrumData white, CIEStandardObserver observer)
        {
            double[] tri = CalculateTristimulus(wavelengths, white, observer, 1);
            normalization = 100.0 / tri[1];
            xwTri = normalization * tri[0];
            ywTri = normalization * tri[1];
            zwTri = normalization * tri[2];

            double[] chrom = CalculateChromaticity(xwTri, ywTri, zwTri);
            xwCC = chrom[0];
            ywCC = chrom[1];
            zwCC = chrom[2];
        }

        /// <summary>
        /// Uses the same pointwise product as clsSpectrumData.MergeSpectrums. The first spectrum is
        /// copied and each later one multiplies in. The result is a new spectrum whose points sit
        /// exactly on the given wavelength grid.
        /// </summary>
        private clsSpectrumData MergeSpectrums(double[] wavelengths, List<clsSpectrumData> spectrums)
        {
            double[] mergedSpecValues = new double[wavelengths.Length];
            for (int i = 0; i < spectrums.Count; i++)
            {
                double[] specValues = spectrums[i].GetSpectralData(wavelengths);
                for (int j = 0; j < wavelengths.Length; j++)
                {
                    if (i == 0)
                    {
                        mergedSpecValues[j] = specValues[j];
                    }
                    else
                    {
                        mergedSpecValues[j] = mergedSpecValues[j] * specValues[j];
                    }
                }
            }
            clsSpectrumData mergedSpectrum = new clsSpectrumData();
            mergedSpectrum.StartLambda = wavelengths[0];
            mergedSpectrum.EndLambda = wavelengths[wavelengths.Length - 1];
            mergedSpectrum.DeltaLambda = wavelengths[1] - wavelengths[0];
            clsPoint2D[] pts = new clsPoint2D[wavelengths.Length];
            for (int i = 0; i < wavelengths.Length; i++)
            {
                pts[i] = new clsPoint2D(wavelengths[i], mergedSpecValues[i]);
            }
            mergedSpectrum.Data = pts;
            return mergedSpectrum;
        }


    }
}
