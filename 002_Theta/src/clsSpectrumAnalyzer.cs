/*
 * Finds the dominant peaks in the magnitude spectrum of a sampled profile and derives a value from
 * the tallest one. The constructor runs CalculateSpectrum, which pads the profile to a power of
 * two, transforms it and keeps the magnitudes of the first half of the bins. It then runs
 * FindPeaks, which repeatedly takes the largest remaining bin, records the centre of mass of a
 * window around it and zeroes that window. FindPeaks reads the fields CalculateSpectrum fills, so
 * it must run second.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows.Forms;
using DotNetMatrix;


namespace Theta
{
    public class clsSpectrumAnalyzer
    {
        private clsPoint2D[] spectrumMagnitude;
        private clsComplex[] spectrum;
        private List<clsPoint2D> peaks;
        private double fundamentalFrequency;

        public clsSpectrumAnalyzer(double[] profile)
        {
            this.CalculateSpectrum(profile);
            this.FindPeaks();
        }

        public double FundamentalFrequency
        {
            get { return (this.fundamentalFrequency); }
        }

        public clsPoint2D[] SpectrumMagnitude
        {
            get { return (this.spectrumMagnitude); }
        }

        public List<clsPoint2D> Peaks
        {
            get { return (this.peaks); }
        }

        private void CalculateSpectrum(double[] profile)
        {
            // Rounds the length up to a power of two: 1000 samples give log2 ≈ 9.97 and so 1024
            // points, while an exact power of two is kept.
            double prof = Math.Log((double)profile.Length, 2);
            if (prof - Math.Floor(prof) != 0.0)
            {
                prof = Math.Floor(prof) + 1.0;
            }
            double[] embeddedProfile = clsArray.Embed(profile, (int)Math.Pow(2, prof));
            // The padding repeats the last sample rather than adding zeros.
            for (int i = profile.Length; i < embeddedProfile.Length; i++)
            {
                embeddedProfile[i] = profile[profile.Length - 1];
            }
            this.spectrum = clsFourier.FFT(embeddedProfile, TransformDirection.Forward, false);
            double[] val = clsComplex.Modulus(this.spectrum);
            // Keeps only the first half of the bins, each point's X being its bin index.
            int npoints = val.Length / 2;
            this.spectrumMagnitude = new clsPoint2D[npoints];
            for (int i = 0; i < npoints; i++)
            {

                this.spectrumMagnitude[i] = new clsPoint2D((double)i, val[i]);
            }
        }

        private void FindPeaks()
        {
            this.peaks = new List<clsPoint2D>();
            List<clsPoint2D> peakPositions = new List<clsPoint2D>();
            double[] val = clsPoint2D.GetYValues(this.spectrumMagnitude);
            // Skips the falling slope from bin 0. nskip counts the bins that keep decreasing, and
            // bins 0 to nskip, through the first local minimum, are zeroed. nskip then also serves
            // as the half-width of each peak window.
            int nskip = 0;
            while (nskip < val.Length-1 && val[nskip] > val[nskip+1])
            {
                nskip++;
            }
            for (int i = 0; i <= nskip; i++)
            {
                val[i] = 0.0;
            }
            clsExtremum extr = new clsExtremum(val);
            double z = extr.Max;
            double zMax = z;
            List<clsPoint2D> points = new List<clsPoint2D>();
            int npeaks;
            // Stops when the largest remaining bin falls to 10% of the original maximum, or once
            // 20 peaks have been taken.
            for (npeaks = 0; zMax > 0.1 * z && npeaks < 20; npeaks++)
            {
                points.Clear();
                extr = new clsExtremum(val);
                for (int i = -nskip; i <= nskip; i++)
                {
                    if (extr.iMax[0] + i >= 0 && extr.iMax[0] + i < val.Length)
                    {
                        points.Add(new clsPoint2D((double)(extr.iMax[0] + i), val[extr.iMax[0] + i]));
                    }
                }
                // The peak position is the centre of mass of up to 2·nskip + 1 bins around the
                // maximum, clipped at the array ends.
                peakPositions.Add(clsPoint2D.CenterOfMass(points));
                for (int i = -nskip; i <= nskip; i++)
                {
                    if (extr.iMax[0] + i >= 0 && extr.iMax[0] + i < val.Length)
                    {
                        val[extr.iMax[0] + i] = 0.0;
                    }
                }
                zMax = new clsExtremum(val).Max;
            }
            double[] p = new double[peakPositions.Count];
            for (int i = 0; i < peakPositions.Count; i++)
            {
                p[i] = peakPositions[i].X;
            }
            clsSorting sort = new clsSorting();
            // Reorders the peaks by the index order that clsSorting gives for their X positions.
            sort.QuickSort(p);
            for (int i = 0; i < peakPositions.Count; i++)
            {
                this.peaks.Add(peakPositions[sort.SortedIndices[i]]);
            }
            extr = new clsExtremum(clsPoint2D.GetYValues(this.peaks));
            // Divides the spectrum length by the X of the tallest peak. A 1024-point transform
            // with that peak at bin 32 gives 32, the samples per cycle of that bin.
            this.fundamentalFrequency = (double)this.spectrum.Length / this.peaks[extr.iMax[0]].X;
        }


    }
}
