/*
 * Holds a sampled spectrum as wavelength–value points together with its start, end and step.
 * Values at arbitrary wavelengths come from a natural cubic spline fitted through all stored
 * points on every query. MergeSpectrums combines several spectra into their pointwise product on a
 * common grid.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Theta
{
    public class clsSpectrumData
    {
        private string remarks;
        private clsPoint2D[] data;
        private double startLambda;
        private double endLambda;
        private double deltaLambda;
        private SpectrumType type;
        private string name;

        public clsSpectrumData()
        {

        }

        /// <summary>
        /// Copies each point into a new clsPoint2D, so later changes to the input array do not
        /// reach this spectrum. The step comes from the first two points only: a single point
        /// leaves DeltaLambda at 0, and an empty array throws at points[0].
        /// </summary>
        public clsSpectrumData(clsPoint2D[] points)
        {
            startLambda = points[0].X;
            endLambda = points[points.Length - 1].X;
            if (points.Length > 1)
            {
                deltaLambda = points[1].X - points[0].X;
            }

            int num = points.Length;
            data = new clsPoint2D[num];
            for (int i = 0; i < num; i++)
            {
                data[i] = new clsPoint2D(points[i].X, points[i].Y);
            }
        }

        public string Remarks
        {
            get { return remarks; }
            set { remarks = value; }
        }

        /// <summary>
        /// The array is held by reference in both directions, so editing its elements changes this
        /// spectrum.
        /// </summary>
        public clsPoint2D[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public double StartLambda
        {
            get { return startLambda; }
            set { startLambda = value; }
        }

        public double EndLambda
        {
            get { return endLambda; }
            set { endLambda = value; }
        }

        public double DeltaLambda
        {
            get { return deltaLambda; }
            set { deltaLambda = value; }
        }

        public SpectrumType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Each call builds a fresh array of the points' X values.
        /// </summary>
        public double[] Wavelengths
        {
            get 
            {
                int num = data.Length;
                double[] lambdas = new double[num];
                for (int i = 0; i < num; i++)
                {
                    lambdas[i] = data[i].X;
                }
                return lambdas; 
            }
        }

        /// <summary>
        /// Wraps the single wavelength in an array and returns the one interpolated value.
        /// </summary>
        public double GetSpectralData(double wavelength)
        {
            double[] wavelengths = new double[1];
            wavelengths[0] = wavelength;
            return GetValue(wavelengths)[0];
        }

        public double[] GetSpectralData(double[] wavelengths)
        {
            return GetValue(wavelengths);
        }

        public double[] GetSpectralData()
        {
            double[] lambdas = clsPoint2D.GetXValues(data);
            return GetValue(lambdas);
        }

        /// <summary>
        /// Splits the points into X and Y copies and fits a new spline on each call. The copies
        /// matter because the spline sorts its inputs in place when the first two X values are
        /// descending. The data needs at least three points, and wavelengths outside the
        /// first-to-last stored X match no spline segment and are left at 0.
        /// </summary>
        private double[] GetValue(double[] wavelengths)
        {
            double[] spectrum = new double[wavelengths.Length];
            double[] xs = new double[data.Length];
            double[] ys = new double[data.Length];
            for (int i = 0; i < xs.Length; i++)
            {
                xs[i] = data[i].X;
                ys[i] = data[i].Y;
            }
            clsSpline spline = new clsSpline(xs, ys, SplineTypes.NaturalCubicSpline);
            for (int i = 0; i < wavelengths.Length; i++)
            {
                spectrum[i] = spline.Interpolate(wavelengths[i]);
            }
            return spectrum;
        }

        /// <summary>
        /// Multiplies the spectra point by point on the given grid: the first is copied and each
        /// later one multiplies in, so 0.5 and 0.8 give 0.4. An empty list gives all zeros. The
        /// grid needs at least two entries, and its step is taken from the first two.
        /// </summary>
        public static clsSpectrumData MergeSpectrums(double[] wavelengths, List<clsSpectrumData> spectrums)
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
