using System.Globalization;

namespace Theta
{
    /// <summary>
    /// Primary class containing the synthetic eye model.
    /// </summary>
    public class clsSyntEyeModel
    {
        private double white2white;
        private double retinaRx, retinaRy, retinaKx, retinaKy;
        
        // Define field variables:
        private clsZernike anteriorCorneaFit, posteriorCorneaFit;
        private double cornealThickness, aqueousThickness, lensThickness, vitreousThickness, axialLength, retinalThickness,
                    anteriorLensRadii, posteriorLensRadii;
        private clsZernike lensAberrations;
        private double cornealIndex, aqueousIndex, lensIndex, vitreousIndex, lensYTilt_deg, lensXTilt_deg, lensYDecenter, lensXDecenter,
               globeSemiAxisX, globeSemiAxisY, globeSemiAxisZ, deltaCorneaApex2GlobeEllipse;
        private double lensEquatorDiameter, lensEquatorPosition, anteriorCorneaMeanRadius;
        private clsKeratometry keratometry;

        /// <summary>
        /// Parameterless constructor. Does nothing.
        /// </summary>
        public clsSyntEyeModel()
        {
        }

        /// <summary>
        /// Read-only Kk (keratotry) object suitable for listing.
        /// </summary>
        public clsKeratometry Keratometry
        {
            get { return keratometry; }
        }

        /// <summary>
        /// Read-only Ky of the retina in a slice plane. 
        /// </summary>
        public double RetinaKy
        {
            get { return retinaKy; }
        }

        /// <summary>
        /// Calculate retina equivalent to Kx (but not Kk).
        /// </summary>
        public double RetinaKx
        {
            get { return retinaKx; }
        }

        /// <summary>
        /// Calculate retinal equivalent of Ry (but not Rk).
        /// </summary>
        public double RetinaRy
        {
            get { return retinaRy; }
        }

        /// <summary>
        /// Retinal equivalent of Rx (but not Rk).
        /// </summary>
        public double RetinaRx
        {
            get { return retinaRx; }
        }

        /// <summary>
        /// Read-only mean (spherical equivalent) radius of the anterior cornea. Valuable
        /// for scaling the Zernike representation. 
        /// </summary>
        public double AnteriorCorneaMeanRadius
        {
            get { return anteriorCorneaMeanRadius; }
        }

        /// <summary>
        /// Read-only z-position of the lens equator.
        /// </summary>
        public double LensEquatorPosition
        {
            get { return lensEquatorPosition; }
        }

        /// <summary>
        /// Read-only diameter of the lens equator.
        /// </summary>
        public double LensEquatorDiameter
        {
            get { return lensEquatorDiameter; }
        }

        /// <summary>
        /// Read-only estimated white to white measurement in synthetic eye angles.
        /// </summary>
        public double White2white
        {
            get { return white2white; }
        }

        /// <summary>
        /// Read-only z-delta of anterior cornea to an ellipsoidal globe model.
        /// </summary>
        public double DeltaCorneaApex2GlobeEllipse
        {
            get { return deltaCorneaApex2GlobeEllipse; }
        }

        /// <summary>
        /// Read-only z-autofit of ellipsoidal globel model.
        /// </summary>
        public double GlobeSemiAxisZ
        {
            get { return globeSemiAxisZ; }
        }

        /// <summary>
        /// Read-only y-autofit of ellipsoidal globe model.
        /// </summary>
        public double GlobeSemiAxisY
        {
            get { return globeSemiAxisY; }
        }

        /// <summary>
        /// Read-only x-autofit of ellipsoidal globe model.
        /// </summary>
        public double GlobeSemiAxisX
        {
            get { return globeSemiAxisX; }
        }

        /// <summary>
        /// Read-only x-decenter of the lens. Reports zero unless modified.
        /// </summary>
        public double LensXDecenter
        {
            get { return lensXDecenter; }
        }

        /// <summary>
        /// Read-only y-decenter of the lens. Reports zero unless modified.
        /// </summary>
        public double LensYDecenter
        {
            get { return lensYDecenter; }
        }

        /// <summary>
        /// Read-only x-tilt of the lens. Reports zero unless modified.
        /// </summary>
        public double LensXTilt_deg
        {
            get { return lensXTilt_deg; }
        }

        /// <summary>
        /// Read-only y-tilt of the lens. Reports zero unless modified.
        /// </summary>
        public double LensYTilt_deg
        {
            get { return lensYTilt_deg; }
        }

        /// <summary>
        /// Read-only refractive index of the vitreous GRIN layer.
        /// </summary>
        public double VitreousIndex
        {
            get { return vitreousIndex; }
        }

        /// <summary>
        /// Read-only refractive index of the lens GRIN layer.
        /// </summary>
        public double LensIndex
        {
            get { return lensIndex; }
        }

        /// <summary>
        /// Read-only refractive index of the aqueous GRIN layer.
        /// </summary>
        public double AqueousIndex
        {
            get { return aqueousIndex; }
        }

        /// <summary>
        /// Read-only refractive index of the corneal GRIN layer.
        /// </summary>
        public double CornealIndex
        {
            get { return cornealIndex; }
        }

        /// <summary>
        /// Read-only radius of posterior lens.
        /// </summary>
        public double PosteriorLensRadii
        {
            get { return posteriorLensRadii; }
        }

        /// <summary>
        /// Read-only radius of anterior lens.
        /// </summary>
        public double AnteriorLensRadii
        {
            get { return anteriorLensRadii; }
        }

        /// <summary>
        /// Read-only thickness of the spherical retina.
        /// </summary>
        public double RetinalThickness
        {
            get { return retinalThickness; }
        }

        /// <summary>
        /// Read-only axial length of the eye from corneal apex to retinal T-IRS peak.
        /// </summary>
        public double AxialLength
        {
            get { return axialLength; }
        }

        /// <summary>
        /// Read-only vitreous thickness at axial vertex (excluding inner reflectance layer).
        /// </summary>
        public double VitreousThickness
        {
            get { return vitreousThickness; }
        }

        /// <summary>
        /// Read-only lens thickness at axial vertex (excluding inner reflectance layers).
        /// </summary>
        public double LensThickness
        {
            get { return lensThickness; }
        }

        /// <summary>
        /// Read-only aqueous thickness at the axial vertex (excluding inner reflectance layer).
        /// </summary>
        public double AqueousThickness
        {
            get { return aqueousThickness; }
        }

        /// <summary>
        /// Read-only cornea thickness at the apex (excluding the inner reflectance layer).
        /// </summary>
        public double CornealThickness
        {
            get { return cornealThickness; }
        }

        /// <summary>
        /// Anterior corneal Zernike fit. Read-write property.
        /// </summary>
        public clsZernike AnteriorCorneaFit
        {
            get { return anteriorCorneaFit; }
            set { anteriorCorneaFit = value; }
        }

        /// <summary>
        /// Posterior corneal Zernike fit. Read-write property.
        /// </summary>
        public clsZernike PosteriorCorneaFit
        {
            get { return posteriorCorneaFit; }
            set { posteriorCorneaFit = value; }
        }

        /// <summary>
        /// Lens Zernike description for surfaces and GRIN. Read-write property.
        /// </summary>
        public clsZernike LensAberrations
        {
            get { return lensAberrations; }
            set { lensAberrations = value; }
        }

        /// <summary>
        /// Public member function to load text string arrays loaded from text files.
        /// </summary>
        /// <param name="data">String array of synthetic eye (or others likely to be added).</param>
        /// <param name="version">Allows support for other models.</param>
        public void LoadSyntEyeData(string [] data, int version)
        {
            double [] data1 = null;
            double [] data2 = null;
            double [] data3 = null;
            double eyeRadialMeasure = 0;
            if (version == 1)
            {
                // The version 1 layout is fixed and positional: 21 anterior corneal Zernike terms,
                // 21 posterior terms, 8 thicknesses and radii, 21 lens terms, then scalars.
                // Reading past the end throws an index exception, and every value goes through
                // double.Parse in the invariant culture.
                eyeRadialMeasure = 3.25; // mm - normalization radius for Zernike.
                data1 = new double[21];
                int counter = 0;
                for (int i = 0; i < data1.Length; i++){ data1[i] = double.Parse(data[counter++], CultureInfo.InvariantCulture); }
                this.anteriorCorneaFit = new clsZernike(data1, eyeRadialMeasure);

                data2 = new double[21];
                for (int i = 0; i < data2.Length; i++){ data2[i] = double.Parse(data[counter++], CultureInfo.InvariantCulture); }
                this.posteriorCorneaFit = new clsZernike(data2, eyeRadialMeasure);

                this.cornealThickness   = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.aqueousThickness   = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensThickness      = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.vitreousThickness  = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.axialLength        = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.retinalThickness   = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.anteriorLensRadii  = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.posteriorLensRadii = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                // The lens Zernike terms are normalised to a 2.75 mm radius, while the cornea
                // terms use 3.25 mm.
                eyeRadialMeasure = 2.75; // mm - normalization radius for Zernike.
                data3 = new double[21];
                for (int i = 0; i < data3.Length; i++){ data3[i] = double.Parse(data[counter++], CultureInfo.InvariantCulture); }
                this.lensAberrations   = new clsZernike(data3, eyeRadialMeasure);
                this.cornealIndex      = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.aqueousIndex      = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensIndex         = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.vitreousIndex     = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensYTilt_deg     = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensXTilt_deg     = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensYDecenter     = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensXDecenter     = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.globeSemiAxisZ    = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.globeSemiAxisX    = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.globeSemiAxisY    = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                // Measured from real eye apex to eye model apex. real minus eye should be near zero.
                this.deltaCorneaApex2GlobeEllipse = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                
                // White-to-white distance for real eyes.
                this.white2white = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensEquatorDiameter = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                this.lensEquatorPosition = double.Parse(data[counter++], CultureInfo.InvariantCulture);
                // IN SMALL APERTURE REGION, SPHERICAL RADIUS, RANMOS = RXY^2/4SQRT(3)AC4 (AC4 IS Z6 COEF FROM ZERNKE SVD)
                this.anteriorCorneaMeanRadius = this.anteriorCorneaFit.MaxR *
                        this.anteriorCorneaFit.MaxR / (4.0 * System.Math.Sqrt(3.0) * anteriorCorneaFit.ACoef[4]);
                this.keratometry = new clsKeratometry(this.anteriorCorneaFit);

                double x = this.globeSemiAxisX;
                     x *= x;
                double y = this.globeSemiAxisY;
                     y *= y;
                double z = this.globeSemiAxisZ;
                     z *= z;

                // This is the conic constant of an ellipse with semi-axes a (lateral) and c
                // (axial): K = a^2/c^2 - 1. For example, with a = 12 and c = 11, K = 144/121 - 1,
                // which is about 0.19.
                this.retinaKx = (x / z) - 1;
                this.retinaKy = (y / z) - 1;

                // x and y are already squared here, so this is -a^2/c, the vertex radius of the
                // ellipse. For example, with a = 12 and c = 11 it is -144/11, about -13.1. The
                // minus sign makes the radius concave toward incoming light.
                this.retinaRx = -System.Math.Sqrt(x * x / z);
                this.retinaRy = -System.Math.Sqrt(y * y / z);
            }
        }
    }
}
