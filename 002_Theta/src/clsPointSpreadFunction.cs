using System;
using System.Collections.Generic;

namespace Theta
{
    //_________________________________________________________________________________________________
    //
    /// <summary>
    /// A point spread function object
    /// </summary>
    /// <version version="1.5.0" date="2013-02-10">Handled FFT aliasing problem by handling min and max wavelengths</version>
    /// <version version="1.6.0" date="2013-07-13">Corrected errors in FFT shifting</version>
    /// <version version="1.7.0" date="2013-07-14">Corrected an error in defocus phase</version>
    /// <version version="1.8.0" date="2013-09-20">Simplified constructor to avoid redundant calculattions</version>
    /// <version version="2.0.0" date="2013-10-02">Complete overhaul of code, simplified calculation and addresses pupil phase issue</version>
    /// <version version="2.3.0" date="2014-07-17">Migrated to C#</version>
    /// <version>2.6.0 2015-01-25 Updated use of scalar multiply as an instance method.</version>
    public class clsPointSpreadFunction
    {
        private int N;
        private double maxPupil;
        private double minLambda;
        private List<double>lambda;
        private clsPupilFunction pupilFunction;
        private double scale;
        private List<clsComplex[,]> amplitudePSF;
        private List<double[,]> psf;

        /// <summary>
        /// Point spread function object constructor, generates PSFs based on pupil function and given wavelength ranges
        /// </summary>
        /// <param name="pupil">The pupil function used to generate the PSF</param>
        public clsPointSpreadFunction(clsPupilFunction pupil)
        {
            // A vergence of zero means the pupil phase is used with no added defocus.
            HandlePSF(pupil, 0.0);
        }

        public clsPointSpreadFunction(clsPupilFunction pupil, double vergenceD)
        {
            HandlePSF(pupil,vergenceD);
        }

        /// <summary>
        /// Builds one amplitude PSF and one normalised intensity PSF for each pupil wavelength,
        /// keeping the wavelength lists index-aligned.
        /// </summary>
        void HandlePSF(clsPupilFunction pupil, double D)
        {
            lambda = new List<double>();
            amplitudePSF = new List<clsComplex[,]>();
            psf = new List<double[,]>();
            pupilFunction = pupil;

            // N is taken from the first wavelength's amplitude map, and every wavelength is
            // assumed to have the same N by N grid.
            this.N = pupil.Amplitude[0].GetLength(0);        
            this.maxPupil = pupil.MaxPupil;
            this.minLambda = pupil.MinLambda;
            // Vergence D is converted to a defocus term by a factor of 0.0005; D = 2.0 gives
            // 0.001, which is then squared against the pupil radius below.
            double defocus_micron = 0.0005 * D; // Defocus in microns
            for (int i = 0; i < pupil.Lambda.Count; i++) {
                lambda.Add(pupil.Lambda[i]);
                clsComplex[,] amp = new clsComplex[N, N];
                double[,] zeroComponentAmp = pupil.Amplitude[i];
                double[,] zeroComponentPhase = pupil.Phase[i];
                for (int x = 0; x < N; x++) {
                    for (int y = 0; y < N; y++) {
                        // Defocus phase
                        double r_micron = pupil.GetPolarCoordinate(x, y, i).R;  // in microns
                        // Defocus adds a quadratic phase, 2π·1e6·defocus·r²/λ. Because λ is
                        // divided in, the same vergence gives a smaller phase at longer
                        // wavelengths.
                        double defocus_phase = 2.0 * Math.PI * 1000000 * defocus_micron * r_micron * r_micron / pupil.Lambda[i];
                        // Pupil points with zero amplitude get no defocus phase, so points outside
                        // the pupil contribute nothing whatever their radius.
                        if (zeroComponentAmp[x,y] == 0){
                            defocus_phase = 0.0;
                        }
                        amp[x, y] = new clsComplex(zeroComponentAmp[x,y],zeroComponentPhase[x, y] + defocus_phase, ComplexType.polar);

                    }
                }

                // Perform the fast Fourier transform to produce the point spread function
                clsComplex[,] ft = clsFourier.FFTW(amp, TransformDirection.Forward,true);
                // The complex field is kept beside the intensity so the polychromatic constructor
                // can add amplitudes across wavelengths.
                amplitudePSF.Add(ft);

                // Create the point spread function from the amplitude point spread function
                double[,] psft = clsComplex.ModulusSquared(ft);
                
                //*****************************************************
                double spot = 0.0;
                // The PSF for each wavelength is scaled to unit total energy, so the ensquared and
                // encircled energy values stay in 0..1. An all-zero transform gives a zero sum
                // here, and 1/0 then turns every value into NaN or infinity.
                for (int x = 0; x < N; x++){
                    for (int y = 0; y < N; y++){
                        spot = spot + psft[y,x];
                    }
                }
                spot = 1.0 / spot;
                for (int x = 0; x < N; x++){
                    for (int y = 0; y < N; y++){
                        psft[y, x] *= spot;
                    }
                }
                //*****************************************************
                psf.Add(psft);
            }
            // Angular sampling of the FFT output in arcmin per pixel, fixed by the shortest
            // wavelength and the maximum pupil. The 5.0E-7 factor takes the wavelength in
            // nanometres and the pupil size in microns into radians, and (60 * 180) / PI turns
            // radians into arcmin. Every wavelength in the list shares this one scale.
            this.scale = 5.0E-7 * pupil.MinLambda * (60 * 180) / (pupil.MaxPupil * Math.PI);
        }

        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Constructor for the pointSpreadFunction class, will
        /// create a PSF from a given intensity distribution,
        /// lambda and scale.
        /// </summary>
        /// <param name="intensity">The intensity distribution for the PSF</param>
        /// <param name="lambda">Wavelength at which the PSF was measured</param>
        /// <param name="scale_arcmin">Scale of the PSF in arcmin/pixel</param>
        public clsPointSpreadFunction(double[,] intensity, double lambda, double scale_arcmin)
        {
            this.lambda = new List<double>();
            amplitudePSF = new List<clsComplex[,]>();
            this.psf = new List<double[,]>();

            this.N = intensity.GetLength(0);
            this.minLambda = lambda;
            this.lambda.Add(lambda);

            double sum = 0.0;
            for (int y = 0; y < N; y++){
                for (int x = 0; x < N; x++){
                    sum += intensity[x, y];
                }
            }
            // A map whose values sum to zero would make this an infinite factor.
            sum = 1.0 / sum;

            for (int y = 0; y < N; y++){
                for (int x = 0; x < N; x++){
                    intensity[x, y] *= sum;
                }
            }

            this.psf.Add(intensity);
            this.scale = scale_arcmin;
        }

        /// <summary>
        /// Builds a single polychromatic PSF from a multi-wavelength one. The intensity is the
        /// weighted sum of the intensities, and the amplitude is the sum of the amplitudes each
        /// scaled by the square root of its weight. It is labelled 550 nm, and that value must be
        /// passed to Profile to read it back. The result is not renormalised, so its total energy
        /// equals the sum of the merged weights.
        /// </summary>
        public clsPointSpreadFunction(clsPointSpreadFunction inPSF, List<clsSpectrumData> weights)
        {
            lambda = new List<double>();
            lambda.Add(550.0);
            amplitudePSF = new List<clsComplex[,]>();
            psf = new List<double[,]>();

            pupilFunction = inPSF.PupilFunction;

            this.N = inPSF.PSF[0].GetLength(0);
            this.maxPupil = inPSF.MaxPupil;
            this.minLambda = inPSF.MinLambda;

            double[] inPSFlambda = new double[inPSF.Lambda.Count];

            for (int l = 0; l < inPSF.Lambda.Count; l++)
            {
                inPSFlambda[l] = inPSF.Lambda[l];
            }

            // Weights are resampled onto the input wavelengths, and Data[l] is read by the same
            // index l as inPSF.Lambda. The weights are therefore expected to come back in that
            // same order.
            clsSpectrumData weightsSpectrum = clsSpectrumData.MergeSpectrums(inPSFlambda, weights);

            clsComplex[,] amp = new clsComplex[N, N];

            for (int y = 0; y < N; y++)
            {
                for (int x = 0; x < N; x++)
                {
                    // Each element is set to a zero complex value so that Add below has a value to
                    // accumulate into.
                    amp[x, y] = new clsComplex();
                }
            }

            double[,] psft = new double[N, N];

            for (int l = 0; l < inPSF.Lambda.Count; l++)
            {
                for (int y = 0; y < N; y++)
                {
                    for (int x = 0; x < N; x++)
                    {
                        // A copy is taken so the scaling below leaves the source amplitude PSF
                        // untouched.
                        clsComplex psfaC = new clsComplex(inPSF.AmplitudePSF[l][x, y].RealPart, inPSF.AmplitudePSF[l][x, y].ImagPart);

                        psfaC = clsComplex.ScalarMultiply(Math.Sqrt(weightsSpectrum.Data[l].Y),psfaC);

                        amp[x, y] = clsComplex.Add(amp[x, y], psfaC);

                        psft[x, y] +=  weightsSpectrum.Data[l].Y* inPSF.PSF[l][x, y] ;

                    }
                }
            }

            this.amplitudePSF.Add(amp);
            this.psf.Add(psft);

            // Uses the same scale formula as the pupil-based constructor, so the result keeps the
            // sampling of inPSF.
            this.scale = 5.0E-7 * minLambda * (60 * 180) / (maxPupil * Math.PI);
        }
        //_________________________________________________________________________________________________
        //
        public clsPupilFunction PupilFunction
        {
            get { return this.pupilFunction; }
        }
        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Returns a vector of the PSF wavelengths
        /// </summary>
        /// <value>A vector of PSF wavelengths in nm</value>
        public List<double> Lambda
        {
            get { return lambda; }
        }
        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Returns a vector of the amplitude PSFs
        /// </summary>
        /// <value>A vector of complex matrices</value>
        public List<clsComplex[,]> AmplitudePSF
        {
            get { return amplitudePSF; }
        }
        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Returns a vector of the PSFs
        /// </summary>
        /// <value>A vector of Point Spread Functions as real matrices</value>
        public List<double[,]> PSF
        {
            get { return psf; }
        }
        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Returns the maximum pupil fraction simulated in microns
        /// </summary>
        public double MaxPupil
        {
            get { return maxPupil; }
        }
        // _________________________________________________________________________________________________
        //
        /// <summary>
        /// Returns the minimum lambda simulated in nanometres
        /// </summary>
        public double MinLambda
        {
            get { return minLambda; }
        }
        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Returns the scale of the PSFs
        /// </summary>
        public double Scale
        {
            get { return scale; }
            // Setting this changes only the axis units of the profiles and energy curves, not the
            // PSF data.
            set { scale = value; }
        }

        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Ensquared energy measures how much of the point spread
        /// function falls within a square of a given size. The
        /// EnsquaredEnergy function generates the profiles.
        /// </summary>
        /// <param name="psfee">The point spread function to measure</param>
        /// <param name="maxPix">The maximum radius in pixels</param>
        /// <returns>A list over points where x = size, y = ensquared energy</returns>
        public static List<clsPoint2D> EnsquaredEnergy(clsPointSpreadFunction psfee, int maxPix) {
            List<clsPoint2D> profile = new List<clsPoint2D>();
            int N = psfee.PSF[0].GetLength(0);
            double EE = psfee.PSF[0][N / 2, N / 2];
            profile.Add(new clsPoint2D(0, EE));
            for (int r = 1; r < Math.Min(maxPix, N / 2); r++) {
                EE = 0;
                for (int dx = -r; dx <= r; dx++) {
                    for (int dy = -r; dy <= r; dy++) {
                        EE += psfee.PSF[0][N / 2 + dx, N / 2 + dy];
                    }
                }
                profile.Add(new clsPoint2D((2 * r + 1) * psfee.scale, EE));
            }
            return (profile);
        }

        /// This measures how much of the point spread function falls within a circle of a given size.
        public static List<clsPoint2D> EncircledEnergy(clsPointSpreadFunction psfee, int maxPix) {
            List<clsPoint2D> profile = new List<clsPoint2D>();
            int N = psfee.PSF[0].GetLength(0);
            double EE = psfee.PSF[0][N / 2, N / 2];
            profile.Add(new clsPoint2D(0, EE));
            for (int r = 1; r < Math.Min(maxPix, N / 2); r++) {
                EE = 0;
                for (int dx = -r; dx <= r; dx++) {
                    for (int dy = -r; dy <= r; dy++) {
                        if (dx * dx + dy * dy <= r * r) {
                            EE += psfee.PSF[0][N / 2 + dx, N / 2 + dy];
                        }
                    }
                }
                profile.Add(new clsPoint2D((2 * r + 1) * psfee.scale, EE));
            }
            return (profile);
        }

        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Calculates the profile of the PSF at a given wavelength
        /// </summary>
        /// <param name="wavelength_nm">The wavelength of the PSF profile</param>
        /// <param name="type">The type of profile to be returned, valid options are:
        /// 0 Horizontal Cross Section (Intensity)
        /// 1 Vertical Cross Section (Intensity)
        /// 2 Horizontal Radial Section (Intensity)
        /// 3 Vertical Radial Section (Intensity)
        /// 4 Horizontal Cross Section (Amplitude)
        /// 5 Vertical Cross Section (Amplitude)
        /// 6 Horizontal Radial Section (Amplitude)
        /// 7 Vertical Radial Section (Amplitude)
        /// </param>
        /// <returns>A vector of the psf profile values</returns>
        /// <remarks>
        /// <para><b>Current Version</b></para>
        /// <para>&#160;</para>
        /// <para><b>Revision History</b></para>
        /// <version version="2.3.2" date="2014-08-08">AUTO-TRANSLATED TO C#</version>
        /// </remarks>
        public List<clsPoint2D> Profile(double wavelength_nm, psfProfileType type)
        {
            //Calculate the maximum radius
            int lambdaIndx = -1;
            double maxRadius_arcMin;

            for (int i = 0; i < lambda.Count; i++)
            {
                // The wavelength is matched by exact floating-point equality, so the caller must
                // pass a value taken from Lambda. Setting i to Count stops the loop at the first
                // match.
                if (wavelength_nm == lambda[i])
                {
                    lambdaIndx = i;
                    i = lambda.Count;
                }
            }

            if (lambdaIndx == -1){
                throw new System.SystemException("Invalid wavelength");
            }

            // N / 2 is integer division, so with N = 256 and a scale of 0.1 the default maximum
            // radius is 12.8 arcmin.
            maxRadius_arcMin = N / 2 * scale;
            return Profile(wavelength_nm, type, maxRadius_arcMin);
        }

        //_________________________________________________________________________________________________
        //
        /// <summary>
        /// Calculates the profile of the PSF at a given wavelength up to a 
        /// given maximum radius
        /// </summary>
        /// <param name="wavelength_nm">The wavelength of the PSF profile</param>
        /// <param name="type">The type of profile to be returned, valid options are:
        /// 0 Horizontal Cross Section (Intensity)
        /// 1 Vertical Cross Section (Intensity)
        /// 2 Horizontal Radial Section (Intensity)
        /// 3 Vertical Radial Section (Intensity)
        /// 4 Horizontal Cross Section (Amplitude)
        /// 5 Vertical Cross Section (Amplitude)
        /// 6 Horizontal Radial Section (Amplitude)
        /// 7 Vertical Radial Section (Amplitude)
        /// </param>
        /// <param name="maxRadius_arcMin">The maximum radius of the PSF profile</param>
        /// <returns>A vector of the psf profile values</returns>
        /// <remarks>
        /// <para><b>Current Version</b></para>
        /// <para>&#160;</para>
        /// <para><b>Revision History</b></para>
        /// <items><item>Version 2.0.0 Complete overhaul of function Profile, now handles maxRadius_arcMin</item>
        /// <item>Version 2.3.2 AUTO-TRANSLATED TO C#</item></items>
        /// </remarks>
        public List<clsPoint2D> Profile(double wavelength_nm, psfProfileType type, double maxRadius_arcMin)
        {
            List<clsPoint2D> profile = new List<clsPoint2D>();
            //Calculate the maximum radius
            int lambdaIndx = -1;

            for (int i = 0; i < lambda.Count; i++)
            {
                if (wavelength_nm == lambda[i])
                {
                    lambdaIndx = i;
                    i = lambda.Count;
                }
            }

            if (lambdaIndx == -1)
            {
                throw new System.SystemException("Invalid wavelength");
            }

            double r = 0;
            double[,] psft = this.psf[lambdaIndx];

            //Determine the type of PSF required
            for (int i = 0; i < N; i++)
            {
                switch (type)
                {
                    //The horizontal section of the intensity on the x axis (y = 0)
                    case psfProfileType.horizontalCrossSection_Intensity:
                        // The centre pixel N/2 maps to r = 0, and cross sections run from
                        // -N/2·scale up to (N/2 - 1)·scale.
                        r = (-N / 2 + i) * scale;
                        if (Math.Abs(r) <= maxRadius_arcMin)
                        {
                            profile.Add(new clsPoint2D(r, psft[i, N / 2]));
                        }
                        break;
                    //The vertical section of the intensity on the y axis (x = 0) 
                    case psfProfileType.verticalCrossSection_Intensity:
                        r = (-N / 2 + i) * scale;
                        if (Math.Abs(r) <= maxRadius_arcMin)
                        {
                            // The vertical index is mirrored about the centre row N/2, so rows run
                            // opposite to the horizontal section and r = 0 reads the centre row.
                            // For even N the far edge sample wraps to row 0.
                            profile.Add(new clsPoint2D(r, psft[N / 2, (2 * (N / 2) + N - i) % N]));
                        }
                        break;
                    //Radial horizontal section (y=0-x plane) of the intensity of the point spread
                    case psfProfileType.horizontalRadialSection_Intensity:
                        // Radial sections walk outward from the centre, and i is kept below N/2
                        // so that i + N/2 stays inside the grid.
                        r = i * scale;
                        if (i < N / 2 && Math.Abs(r) >= 0 && Math.Abs(r) < maxRadius_arcMin)
                        {
                            profile.Add(new clsPoint2D(r, psft[i + N / 2, N / 2]));
                        }
                        break;
                    //Radial vertical section (x=0-y plane) of the intensity of the point spread
                    case psfProfileType.verticalRadialSection_Intensity:
                        r = i * scale;
                        if (i < N / 2 && Math.Abs(r) >= 0 && Math.Abs(r) < maxRadius_arcMin)
                        {
                            // Vertical radial samples step from N/2 downwards, so r = 0 reads
                            // the centre row itself.
                            profile.Add(new clsPoint2D(r, psft[N / 2, N / 2 - i]));
                        }
                        break;

                    //The horizontal section of the amplitude on the x axis (y = 0)
                    case psfProfileType.horizontalCrossSection_Amplitude:
                        r = (-N / 2 + i) * scale;
                        if (Math.Abs(r) <= maxRadius_arcMin)
                        {
                            // Amplitude profiles are the square root of the normalised intensity,
                            // not the stored complex amplitude PSF, so they also work for measured
                            // PSFs.
                            profile.Add(new clsPoint2D(r, Math.Sqrt(psft[i, N / 2])));
                        }
                        break;
                    //The vertical section of the amplitude on the y axis (x = 0)
                    case psfProfileType.verticalCrossSection_Amplitude:
                        r = (-N / 2 + i) * scale;
                        if (Math.Abs(r) <= maxRadius_arcMin)
                        {
                            profile.Add(new clsPoint2D(r, Math.Sqrt(psft[N / 2, (2 * (N / 2) + N - i) % N])));
                        }
                        break;
                    //Radial horizontal section (y=0-x plane) of the amplitude of the point spread
                    case psfProfileType.horizontalRadialSection_Amplitude:
                        r = i * scale;
                        if (i < N / 2 && Math.Abs(r) >= 0 && Math.Abs(r) < maxRadius_arcMin)
                        {
                            profile.Add(new clsPoint2D(r, Math.Sqrt(psft[i + N / 2, N / 2])));
                        }
                        break;
                    //Radial vertical section (x=0-y plane) of the amplitude of the point spread
                    case psfProfileType.verticalRadialSection_Amplitude:
                        r = i * scale;
                        if (i < N / 2 && Math.Abs(r) >= 0 && Math.Abs(r) < maxRadius_arcMin)
                        {
                            profile.Add(new clsPoint2D(r, Math.Sqrt(psft[N / 2, N / 2 - i])));
                        }
                        break;
                }
            }

            return profile;
        }
    }
}
