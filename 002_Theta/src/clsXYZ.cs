/*
 * Represents a CIE XYZ tristimulus colour and computes it from sampled spectra. The spectral
 * constructors multiply the supplied spectra together point by point on a wavelength grid chosen
 * by the caller. They then integrate that product against the two-degree or ten-degree
 * colour-matching functions taken from clsColorVisionData. The chromaticity methods divide each
 * component by X+Y+Z. The static helpers need no instance: they build MacAdam ellipses, trace the
 * spectral locus, convert batches of spectra scaled to a white spectrum with Y = 100, and look up
 * white-point chromaticities, which the white-point constructor turns back into XYZ.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Theta
{
    /// <summary>
    /// Defines a color data type in CIEXYZ space.
    /// </summary>
    public class clsXYZ
    {
        private double x;
        private double y;
        private double z;
        /// <summary>
        /// Decides which colour-matching tables the spectral code loads, and is copied into the
        /// results of the static helpers.
        /// </summary>
        private CIEStandardObserver observer;
        // normalization factor for use with reflectance based colors.
        private double normalization;

        /// <summary>
        /// Takes the tristimulus values as given; normalization starts at 1.
        /// </summary>
        public clsXYZ(double XTri, double YTri, double ZTri, CIEStandardObserver CIEObserver)
        {
            x = XTri;
            y = YTri;
            z = ZTri;
            normalization = 1;

            observer = CIEObserver;
        }

        /// <summary>
        /// Turns a white point's (x, y) chromaticity into XYZ scaled so that Y = 100. For D65 with
        /// the two-degree observer, x = 0.31271 and y = 0.32902 give X = 100*0.31271/0.32902 ≈
        /// 95.04 and Z = 100*(1-0.31271-0.32902)/0.32902 ≈ 108.89.
        /// </summary>
        public clsXYZ(WhitePoint white, CIEStandardObserver CIEObserver)
        {
            normalization = 1;
            observer = CIEObserver;

            clsPoint2D ChromaCoords = WhiteChromaticityCoordinates(white, observer);

            // Dividing by the y chromaticity scales the whole point, so Y comes out as exactly
            // 100.
            x = 100 * (ChromaCoords.X / ChromaCoords.Y);
            y = 100;
            z = 100 * (1 - ChromaCoords.X - ChromaCoords.Y) / ChromaCoords.Y;
        }

        /// <summary>
        /// Wraps the single spectrum in a one-item list so that the multi-spectrum path does the
        /// work.
        /// </summary>
        public clsXYZ(double[] wavelengths, clsSpectrumData spectrum, CIEStandardObserver CIEObserver)
        {
            List<clsSpectrumData> spectrums = new List<clsSpectrumData>();
            spectrums.Add(spectrum);
            HandleXYZ(wavelengths, spectrums, CIEObserver);
        }

        /// <summary>
        /// Every spectrum in the list is sampled at the same wavelengths and multiplied together
        /// before integration. An illuminant and a reflectance, for example, combine into one
        /// stimulus.
        /// </summary>
        public clsXYZ(double[] wavelengths, List<clsSpectrumData> spectrums, CIEStandardObserver CIEObserver)
        {
            HandleXYZ(wavelengths, spectrums, CIEObserver);
        }

        private void HandleXYZ(double[] wavelengths, clsSpectrumData spectrum, CIEStandardObserver CIEObserver)
        {
            List<clsSpectrumData> spectrums = new List<clsSpectrumData>();
            spectrums.Add(spectrum);
            HandleXYZ(wavelengths, spectrums, CIEObserver);
        }

        /// <summary>
        /// Sets the observer before integration, because CalculateTristimulus picks its tables from
        /// that value. Normalization is fixed at 1 here, so X, Y and Z are the raw integrals with
        /// no scaling to a white.
        /// </summary>
        private void HandleXYZ(double[] wavelengths, List<clsSpectrumData> spectrums, CIEStandardObserver CIEObserver)
        {
            observer = CIEObserver;
            normalization = 1;

            // merge the spectrums into one.
            clsSpectrumData temp = MergeSpectrums(wavelengths, spectrums);

            // calculate tristimulus responses.
            double[] results = CalculateTristimulus(wavelengths, temp, observer, normalization);

            x = results[0];
            y = results[1];
            z = results[2];
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public double Z
        {
            get { return z; }
            set { z = value; }
        }

        public CIEStandardObserver Observer
        {
            get { return observer; }
            set { observer = value; }
        }
        /// <summary>
        /// Normalization constant used to convert the color point to luminance data
        /// </summary>
        public double Normalization
        {
            get { return normalization; }
            set { normalization = value; }
        }

        /// <summary>
        /// gets the point's chromaticity coordinates.
        /// </summary>
        public clsPoint2D ChromaticityCoordinates()
        {
            // Gives the (x, y) chromaticity. For X = 95.04, Y = 100 and Z = 108.89 the sum is
            // 303.93, so x ≈ 0.3127 and y ≈ 0.3290, which brings back the white point the second
            // constructor started from. A point with X+Y+Z = 0 gives 0/0, which is NaN for
            // doubles.
            double s = x + y + z;
            return new clsPoint2D(x / s, y / s);
        }

        public clsPoint3D ChromaticityCoordinates3D()
        {
            // Same division as the two-dimensional version, with z kept as well, so the three
            // coordinates add up to 1.
            double s = x + y + z;
            return new clsPoint3D(x / s, y / s, z / s);
        }

        /// <summary>
        /// Approximates each tristimulus integral by a Riemann sum. The stimulus and each
        /// colour-matching function are resampled at the same wavelengths, so index i refers to one
        /// wavelength in all four arrays.
        /// </summary>
        private double[] CalculateTristimulus(double[] wavelengths, clsSpectrumData spectrum, CIEStandardObserver observer, double norm)
        {
            double[] data = spectrum.GetSpectralData(wavelengths);

            double[] xbar = null;
            double[] ybar = null;
            double[] zbar = null;

            clsColorVisionData ColorData = new clsColorVisionData();

            // Two-degree and ten-degree data are loaded; any other observer leaves xbar null and the
            // loop below throws.
            switch (observer)
            {
                case CIEStandardObserver.TwoDegree:
                    xbar = ColorData.Get(ColorVisionDataTypes.CIE_1931_x_2_degree_CMF).GetSpectralData(wavelengths);
                    ybar = ColorData.Get(ColorVisionDataTypes.CIE_1931_y_2_degree_CMF).GetSpectralData(wavelengths);
                    zbar = ColorData.Get(ColorVisionDataTypes.CIE_1931_z_2_degree_CMF).GetSpectralData(wavelengths);
                    break;
                case CIEStandardObserver.TenDegree:
                    xbar = ColorData.Get(ColorVisionDataTypes.CIE_1964_x_10_degree_CMF).GetSpectralData(wavelengths);
                    ybar = ColorData.Get(ColorVisionDataTypes.CIE_1964_y_10_degree_CMF).GetSpectralData(wavelengths);
                    zbar = ColorData.Get(ColorVisionDataTypes.CIE_1964_z_10_degree_CMF).GetSpectralData(wavelengths);
                    break;
                default:
                    break;
            }

            // NOTE: no handling for missing color vision data.

            // ok calc the tristimulus values.
            double[] results = new double[3];

            // delta wavelength.
            double DL = wavelengths[1] - wavelengths[0];

            // The step DL comes from the first two wavelengths, so the grid must be evenly spaced
            // and hold at least two samples. For 380, 385, 390 and so on, DL = 5 and each term is
            // data*cmf*5.
            for (int i = 0; i < wavelengths.Length; i++)
            {
                results[0] += data[i] * xbar[i] * DL;
                results[1] += data[i] * ybar[i] * DL;
                results[2] += data[i] * zbar[i] * DL;
            }

            // Applies the caller's normalisation factor after summing, so scaling by a single
            // factor leaves the chromaticity unchanged.
            results[0] *= norm;
            results[1] *= norm;
            results[2] *= norm;

            return results;
        }

        /// <summary>
        /// Combines the spectra into a point-by-point product on the given grid. The first spectrum
        /// is copied and each later one multiplies into the running result: samples of 0.8 and 0.5
        /// at one wavelength merge to 0.4. An empty list leaves every value at 0.
        /// </summary>
        private clsSpectrumData MergeSpectrums(double[] wavelengths, List<clsSpectrumData> spectrums)
        {
            // pointwise multiple the spectrums into one.
            // first determine the size of the data sample.
            double[] results = new double[wavelengths.Length];

            for (int j = 0; j < spectrums.Count; j++)
            {
                double[] temp = spectrums[j].GetSpectralData(wavelengths);

                for (int i = 0; i < wavelengths.Length; i++)
                {
                    // Copying the first spectrum, rather than multiplying it, is needed because
                    // the results array starts at zero.
                    if (j == 0)
                    {
                        results[i] = temp[i];
                    }
                    else
                    {
                        results[i] *= temp[i];
                    }
                }
            }
            
            // The merged spectrum takes its start, end and step from the grid, so later resampling
            // at the same wavelengths lines up one to one.
            clsSpectrumData merged = new clsSpectrumData();
            merged.StartLambda = wavelengths[0];
            merged.EndLambda = wavelengths[wavelengths.Length - 1];
            merged.DeltaLambda = wavelengths[1] - wavelengths[0];

            clsPoint2D[] tempData = new clsPoint2D[wavelengths.Length];

            for (int i = 0; i < wavelengths.Length; i++)
            {
                tempData[i] = new clsPoint2D(wavelengths[i], results[i]);
            }
            merged.Data = tempData;
            
            return merged;
        }

        #region static methods
        /// <summary>
        /// Builds 25 ellipses from parallel arrays: index i of major, minor, theta and Centers all
        /// describe ellipse i. The centres are CIE 1931 (x, y) chromaticities, and theta is passed
        /// in degrees as listed.
        /// </summary>
        public static clsEllipse[] MacAdamEllipses(MacAdamEllipseType type)
        {
            // define the ellipses from the MacAdams paper.
            clsEllipse[] Ell = new clsEllipse[25];

            // 1931 CIE chromaticity coordinates of the ellispes.
            clsPoint2D[] Centers = new clsPoint2D[25];

            // major and minor axes of the ellipse.
            double[] major = new double[] { 0.85, 2.2, 2.5, 9.6, 4.7, 5.8, 5.0, 3.8, 4.0, 4.4, 2.1, 3.1, 2.3, 3.8, 3.2, 2.6, 2.9, 2.4, 2.6, 2.3, 2.5, 2.8, 2.4, 2.9, 3.6 };
            double[] minor = new double[] { 0.35, 0.55, 0.50, 2.30, 2.00, 2.30, 2.00, 1.90, 1.50, 1.20, 0.95, 0.90, 0.90, 1.60, 1.40, 1.30, 1.10, 1.20, 1.30, 0.90, 1.00, 0.95, 0.55, 0.60, 0.95 };

            // rotations in degrees.
            double[] theta = new double[] { 62.5, 77.0, 55.5, 105.0, 112.5, 100.0, 92.0, 110.0, 75.5, 70.0, 104.0, 72.0, 58.0, 65.5, 51.0, 20.0, 28.5, 29.5, 13.0, 60.0, 47.0, 34.5, 57.5, 54.0, 40.0 };

            // chromaticity coordinates
            Centers[0] = new clsPoint2D(0.16, 0.057);
            Centers[1] = new clsPoint2D(0.187, 0.118);
            Centers[2] = new clsPoint2D(0.253, 0.125);
            Centers[3] = new clsPoint2D(0.150, 0.680);
            Centers[4] = new clsPoint2D(0.131, 0.521);
            Centers[5] = new clsPoint2D(0.212, 0.550);
            Centers[6] = new clsPoint2D(0.258, 0.450);
            Centers[7] = new clsPoint2D(0.152, 0.365);
            Centers[8] = new clsPoint2D(0.280, 0.385);
            Centers[9] = new clsPoint2D(0.380, 0.498);
            Centers[10] = new clsPoint2D(0.160, 0.200);
            Centers[11] = new clsPoint2D(0.228, 0.250);
            Centers[12] = new clsPoint2D(0.305, 0.323);
            Centers[13] = new clsPoint2D(0.385, 0.393);
            Centers[14] = new clsPoint2D(0.472, 0.399);
            Centers[15] = new clsPoint2D(0.527, 0.350);
            Centers[16] = new clsPoint2D(0.475, 0.300);
            Centers[17] = new clsPoint2D(0.510, 0.236);
            Centers[18] = new clsPoint2D(0.596, 0.283);
            Centers[19] = new clsPoint2D(0.344, 0.284);
            Centers[20] = new clsPoint2D(0.390, 0.237);
            Centers[21] = new clsPoint2D(0.441, 0.198);
            Centers[22] = new clsPoint2D(0.278, 0.223);
            Centers[23] = new clsPoint2D(0.300, 0.163);
            Centers[24] = new clsPoint2D(0.365, 0.153);

            // for each ellipse; rescale the length of major and minor axes of the 
            // elliptical orbit so it matches the desired axes.
            for (int i = 0; i < Ell.Length; i++)
            {
                // The listed axis lengths are scaled down by the chosen type. Unscaled multiplies
                // by 0.001, so 0.85 becomes 0.00085, and ScaledBy10 multiplies by 0.01, giving
                // 0.0085. ScaledBy1000 and any other value keep 0.85. The arrays are local, so
                // each call starts again from the listed values.
                switch (type)
                {
                    case MacAdamEllipseType.Unscaled:
                        major[i] = 0.001 * major[i];
                        minor[i] = 0.001 * minor[i];
                        break;
                    case MacAdamEllipseType.ScaledBy10:
                        major[i] = 0.01 * major[i];
                        minor[i] = 0.01 * minor[i];
                        break;
                    case MacAdamEllipseType.ScaledBy1000:
                        break;
                    default:
                        break;
                }

                Ell[i] = new clsEllipse(major[i], minor[i], Centers[i], theta[i]);
            }

            return Ell;
        }

        /// <summary>
        /// Traces the boundary of the chromaticity diagram. Sample i of the three colour-matching
        /// functions is used as the XYZ of a single wavelength and reduced to (x, y). The three
        /// tables must have the same length and the same sample order, and only the two-degree and
        /// ten-degree observers load them.
        /// </summary>
        public static clsPoint2D[] SpectralLocus(CIEStandardObserver observer)
        {
            clsColorVisionData tempColor = new clsColorVisionData();

            clsSpectrumData xbar = null;
            clsSpectrumData ybar = null;
            clsSpectrumData zbar = null;

            // get the CIE Data for the observer standards.
            switch (observer)
            {
                case CIEStandardObserver.TwoDegree:
                    xbar = tempColor.Get(ColorVisionDataTypes.CIE_1931_x_2_degree_CMF);
                    ybar = tempColor.Get(ColorVisionDataTypes.CIE_1931_y_2_degree_CMF);
                    zbar = tempColor.Get(ColorVisionDataTypes.CIE_1931_z_2_degree_CMF);
                    break;
                case CIEStandardObserver.TenDegree:
                    xbar = tempColor.Get(ColorVisionDataTypes.CIE_1964_x_10_degree_CMF);
                    ybar = tempColor.Get(ColorVisionDataTypes.CIE_1964_y_10_degree_CMF);
                    zbar = tempColor.Get(ColorVisionDataTypes.CIE_1964_z_10_degree_CMF);
                    break;
                default:
                    break;
            }

            // calculate the chromaticity coordinates for each x,y,z data point.
            clsPoint2D[] results = new clsPoint2D[xbar.Data.Length];

            for (int i = 0; i < xbar.Data.Length; i++)
            {
                // Data[i].Y is the function value at that sample, not the Y tristimulus value; .X
                // of each point holds the wavelength.
                double x = xbar.Data[i].Y;
                double y = ybar.Data[i].Y;
                double z = zbar.Data[i].Y;

                // Construct a XYZ Object.
                clsXYZ XYZ = new clsXYZ(x, y, z, observer);

                // Get the Chromaticity Coordinates.
                clsPoint2D chroma = XYZ.ChromaticityCoordinates();

                // save the result.
                results[i] = new clsPoint2D(chroma.X, chroma.Y);
            }
            return results;
        }

        /// <summary>
        /// Converts many spectra at once. The colour-matching functions and the white are resampled
        /// at spectrums[0]'s wavelengths, but every spectrum is read by raw index from its own
        /// Data. All spectra must therefore share the first one's grid and length.
        /// </summary>
        public static clsXYZ[] Spectrum2XYZ(List<clsSpectrumData> spectrums, CIEStandardObserver observer, clsSpectrumData white)
        {
            // calculate the size of the arrays
            int spectrumDataLength = spectrums[0].Data.Length;

            // get the color standard data.

            //xbar, ybar, zbar are the CIE standard observer color data.
            double[] xbar = null;
            double[] ybar = null;
            double[] zbar = null;

            clsColorVisionData tempColor = new clsColorVisionData();

            // The two-degree and ten-degree observers fill the colour-matching arrays; for any
            // other observer the integration loop throws on null.
            switch (observer)
            {
                case CIEStandardObserver.TwoDegree:
                    xbar = tempColor.Get(ColorVisionDataTypes.CIE_1931_x_2_degree_CMF).GetSpectralData(spectrums[0].Wavelengths);
                    ybar = tempColor.Get(ColorVisionDataTypes.CIE_1931_y_2_degree_CMF).GetSpectralData(spectrums[0].Wavelengths);
                    zbar = tempColor.Get(ColorVisionDataTypes.CIE_1931_z_2_degree_CMF).GetSpectralData(spectrums[0].Wavelengths);
                    break;
                case CIEStandardObserver.TenDegree:
                    xbar = tempColor.Get(ColorVisionDataTypes.CIE_1964_x_10_degree_CMF).GetSpectralData(spectrums[0].Wavelengths);
                    ybar = tempColor.Get(ColorVisionDataTypes.CIE_1964_y_10_degree_CMF).GetSpectralData(spectrums[0].Wavelengths);
                    zbar = tempColor.Get(ColorVisionDataTypes.CIE_1964_z_10_degree_CMF).GetSpectralData(spectrums[0].Wavelengths);
                    break;
                default:
                    break;
            }

            int numSpectrums = spectrums.Count;

            clsXYZ[] xYZResults = new clsXYZ[numSpectrums];

            double[] tempResults = new double[3];
            double[] whiteResults = new double[3];

            // determine the delta lambda between the sampling frequency.
            double DL = spectrums[0].Wavelengths[1] - spectrums[0].Wavelengths[0];

            // calculate the Y normalization factor.
            for (int i = 0; i < spectrumDataLength; i++)
            {
                // calculation of the normalization
                whiteResults[0] += white.GetSpectralData(spectrums[0].Wavelengths[i]) * xbar[i] * DL;
                // The white is read one wavelength at a time through GetSpectralData, so it may
                // use a different sampling from the input spectra.
                whiteResults[1] += white.GetSpectralData(spectrums[0].Wavelengths[i]) * ybar[i] * DL;
                whiteResults[2] += white.GetSpectralData(spectrums[0].Wavelengths[i]) * zbar[i] * DL;
            }


            for (int k = 0; k < numSpectrums; k++)
            {
                // A new zeroed array for each spectrum keeps one spectrum's sums from carrying
                // over into the next.
                tempResults = new double[3];

                // calculation of the tristimulus values.
                for (int i = 0; i < spectrumDataLength; i++)
                {
                    tempResults[0] += spectrums[k].Data[i].Y * xbar[i] * DL;
                    tempResults[1] += spectrums[k].Data[i].Y * ybar[i] * DL;
                    tempResults[2] += spectrums[k].Data[i].Y * zbar[i] * DL;
                }

                // All three axes take the white's Y factor, so the white itself has Y = 100.
                tempResults[0] *= 100 / whiteResults[1];
                // If the white's Y integral is 250 the factor is 0.4, so a spectrum whose raw Y is
                // 125 ends up with Y = 50.
                tempResults[1] *= 100 / whiteResults[1];
                tempResults[2] *= 100 / whiteResults[1];

                // Each result carries the observer used for integration, so colours built from it
                // can pick matching tables later.
                xYZResults[k] = new clsXYZ(tempResults[0], tempResults[1], tempResults[2], observer);
            }

            return xYZResults;
        }

        /// <summary>
        /// Looks up the (x, y) chromaticity of a named white. Any observer other than TwoDegree
        /// takes the second branch of each case, so it gets the ten-degree values. A WhitePoint
        /// with no case returns the point exactly as new clsPoint2D() built it.
        /// </summary>
        public static clsPoint2D WhiteChromaticityCoordinates(WhitePoint white, CIEStandardObserver observer)
        {
            clsPoint2D results = new clsPoint2D();

            switch (white)
            {
                case WhitePoint.A:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.44757;
                        results.Y = 0.40745;
                    }
                    else
                    {
                        results.X = 0.45117;
                        results.Y = 0.40594;
                    }
                    break;
                case WhitePoint.B:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.34842;
                        results.Y = 0.35161;
                    }
                    else
                    {
                        results.X = 0.3498;
                        results.Y = 0.3527;
                    }
                    break;
                case WhitePoint.C:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.31006;
                        results.Y = 0.31616;
                    }
                    else
                    {
                        results.X = 0.31039;
                        results.Y = 0.31905;
                    }
                    break;
                case WhitePoint.D50:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.34567;
                        results.Y = 0.3585;
                    }
                    else
                    {
                        results.X = 0.34773;
                        results.Y = 0.35952;
                    }
                    break;
                case WhitePoint.D55:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.33242;
                        results.Y = 0.34743;
                    }
                    else
                    {
                        results.X = 0.33411;
                        results.Y = 0.34877;
                    }
                    break;
                case WhitePoint.D65:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.31271;
                        results.Y = 0.32902;
                    }
                    else
                    {
                        results.X = 0.31382;
                        results.Y = 0.33100;
                    }
                    break;
                case WhitePoint.D75:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.29902;
                        results.Y = 0.31485;
                    }
                    else
                    {
                        results.X = 0.29968;
                        results.Y = 0.31740;
                    }
                    break;
                case WhitePoint.E:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        // E is the equal-energy point, one third on each axis.
                        results.X = 1.0 / 3.0;
                        results.Y = 1.0 / 3.0;
                    }
                    else
                    {
                        // Both observers share the same equal-energy coordinates, so this case
                        // does not depend on the observer.
                        results.X = 1.0 / 3.0;
                        results.Y = 1.0 / 3.0;
                    }
                    break;
                case WhitePoint.F1:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.31310;
                        results.Y = 0.33727;
                    }
                    else
                    {
                        results.X = 0.31811;
                        results.Y = 0.33559;
                    }
                    break;
                case WhitePoint.F2:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.37208;
                        results.Y = 0.37529;
                    }
                    else
                    {
                        results.X = 0.37925;
                        results.Y = 0.36733;
                    }
                    break;
                case WhitePoint.F3:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.40910;
                        results.Y = 0.39430;
                    }
                    else
                    {
                        results.X = 0.41761;
                        results.Y = 0.38324;
                    }
                    break;
                case WhitePoint.F4:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.44018;
                        results.Y = 0.40329;
                    }
                    else
                    {
                        results.X = 0.44920;
                        results.Y = 0.39074;
                    }
                    break;
                case WhitePoint.F5:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.31379;
                        results.Y = 0.34531;
                    }
                    else
                    {
                        results.X = 0.31975;
                        results.Y = 0.34246;
                    }
                    break;
                case WhitePoint.F6:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.37790;
                        results.Y = 0.38835;
                    }
                    else
                    {
                        results.X = 0.38660;
                        results.Y = 0.37847;
                    }
                    break;
                case WhitePoint.F7:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.31292;
                        results.Y = 0.32933;
                    }
                    else
                    {
                        results.X = 0.31569;
                        results.Y = 0.32960;
                    }
                    break;
                case WhitePoint.F8:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.34588;
                        results.Y = 0.35875;
                    }
                    else
                    {
                        results.X = 0.34902;
                        results.Y = 0.35939;
                    }
                    break;
                case WhitePoint.F9:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.37417;
                        results.Y = 0.37281;
                    }
                    else
                    {
                        results.X = 0.37829;
                        results.Y = 0.37045;
                    }
                    break;
                case WhitePoint.F10:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.34609;
                        results.Y = 0.35986;
                    }
                    else
                    {
                        results.X = 0.35090;
                        results.Y = 0.35444;
                    }
                    break;
                case WhitePoint.F11:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.38052;
                        results.Y = 0.37713;
                    }
                    else
                    {
                        results.X = 0.38541;
                        results.Y = 0.37123;
                    }
                    break;
                case WhitePoint.F12:
                    if (observer == CIEStandardObserver.TwoDegree)
                    {
                        results.X = 0.43695;
                        results.Y = 0.40441;
                    }
                    else
                    {
                        results.X = 0.44256;
                        results.Y = 0.39717;
                    }
                    break;
                default:
                    break;
            }

            return results;
        }
        #endregion
    }
}
