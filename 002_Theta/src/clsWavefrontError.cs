using System;
using System.Windows.Forms;

namespace Theta
{
    public class clsWavefrontError
    {
        // A matrix of Zernike polynomial fits
        private clsZernike[,] zFit;

        private clsPoint2D[,] imageCentroids;

        /// <summary>
        /// Direction cosines for the chief ray corresponding to the field
        /// and wavelength.  This list is used for distortion calculations.
        /// This index is Fields by Wavelengths by direction cosines.
        /// </summary>
        private double[,,] chiefDirectionCosines;

        /// <summary>
        /// Fills Zernike fits, image centroids and chief ray direction cosines indexed [field,
        /// wavelength]. Fields.MaxField must be non-zero or the scaled field coordinates become
        /// infinite or NaN.
        /// </summary>
        public clsWavefrontError(clsOpticalSystem2 opticalSystem)
        {
            // Get the number of fields and wavelength than can be sampled
            int fieldNum = opticalSystem.Fields.Fields.Count;
            int wavelengthNum = opticalSystem.Wavelengths.Wavelengths_um.Count;

            // Rays will be launced to the semi-diameter of the exit pupil 
            double semiDiameter = opticalSystem.GaussianProperties.ExitPupil
                .SemiDiameter;

            // Instantiate the Zernike list
            zFit = new clsZernike[fieldNum, wavelengthNum];

            // Instantiate the image centroids list
            imageCentroids = new clsPoint2D[fieldNum, wavelengthNum];

            // Instantiate the chief ray direction cosines list
            chiefDirectionCosines = new double[fieldNum, wavelengthNum, 3];

            // Trace each field and wavelength and generate a Zernike polynomial
            // fit.
            for (int f = 0; f < fieldNum; f++)
                for (int w = 0; w < wavelengthNum; w++)
                {
                    // Field coordinates are normalised by the maximum field, so the edge field has
                    // a value of 1.
                    double scaledPupilX = opticalSystem.Fields.Fields[f].X
                        / opticalSystem.Fields.MaxField;
                    double scaledPupilY = opticalSystem.Fields.Fields[f].Y
                        / opticalSystem.Fields.MaxField;

                    // Perform the initial ray trace
                    opticalSystem.Trace(scaledPupilX, scaledPupilY, 0, 0, w);

                    // The most recent raytrace
                    var raytrace = opticalSystem.Raytrace;

                    // Calculate and assign the image centroid
                    imageCentroids[f, w] = new clsPoint2D(raytrace[0, raytrace.GetLength(1) - 1].xo,
                        raytrace[0, raytrace.GetLength(1) - 1].yo);

                    // Record the chief ray direction cosines
                    chiefDirectionCosines[f, w, 0] =
                        raytrace[0, raytrace.GetLength(1) - 1].xd;

                    chiefDirectionCosines[f, w, 1] =
                        raytrace[0, raytrace.GetLength(1) - 1].yd;

                    chiefDirectionCosines[f, w, 2] =
                        raytrace[0, raytrace.GetLength(1) - 1].zd;

                    // The number of sample rays on one diameter of the sample
                    // pupil
                    int sampleRayNum = 30;

                    // The normalized coordinates of the rays in the sample pupil
                    double[] normX = null;
                    double[] normY = null;

                    // For rotationally symmetric systems, only a profile is 
                    // needed
                    double[] r = null;

                    // For non-rotationally symmetric systems, both the azimuthal
                    // variables and radial polar variables are needed
                    double[] rho = null;
                    double[] theta = null;

                    // The OPD of the ray in the sample pupil
                    // opd is a function of position within the sample pupil
                    // and the wavelength
                    double[] opd = null;

                    // Only the on-axis field of a rotationally symmetric system uses a 1D radial
                    // fan, because its wavefront depends on radius alone.
                    if (scaledPupilX == 0.0 && scaledPupilY == 0.0 && 
                        opticalSystem.IsRotationallySymmetric)
                    {
                        // Calculate the point spacing
                        double dR = 1.0 / (sampleRayNum - 1);

                        // Instantiate the coordinate vector
                        normX = new double[sampleRayNum];
                        normY = new double[sampleRayNum];

                        // Instantiate the OPD vector
                        r = new double[sampleRayNum];
                        opd = new double[sampleRayNum];

                        // Calculate the normalized X and Y coordinates along the
                        // pupil
                        for (int k = 0; k < sampleRayNum; k++)
                            normY[k] = (k) * dR;

                        // Sample the pupil with a sample fan of rays
                        opticalSystem.Trace(scaledPupilX, scaledPupilY,
                            normX, normY, w);

                        // Calculate the r and OPD vectors
                        for (int k = 0; k < sampleRayNum; k++)
                        {
                            // The fit radius is scaled to the exit pupil semi-diameter, while the
                            // trace uses normalised coordinates.
                            r[k] = semiDiameter * normY[k];

                            opd[k] = opticalSystem.GetOPD(raytrace,
                                opticalSystem.Raytrace, 
                                k);
                        }

                        // Calculate the Zernike coefficients for this particular
                        // field/wavelength/state 
                        zFit[f, w] = new clsZernike(r, opd, semiDiameter, 7, -9999);
                    }
                    else
                    {
                        // Instantiate a random number generator
                        Random rand = new Random(0);

                        int rayCount = 0;

                        // Instantiate the coordinate vector, so the specified
                        // number of rays is between the sample rays and is
                        // within the unit pupil
                        normX = new double[sampleRayNum * sampleRayNum];
                        normY = new double[sampleRayNum * sampleRayNum];

                        // Instantiate the OPD vector of unit pupil with the
                        // specified number of rays
                        rho = new double[sampleRayNum * sampleRayNum];
                        theta = new double[sampleRayNum * sampleRayNum];
                        opd = new double[sampleRayNum * sampleRayNum];

                        // The randon number (between -1.0 and 1.0)
                        double normRand;

                        // The radial term of the polar coordinates for random
                        // points inside the unit circle of the pupil
                        double radiusTemp;

                        // Rejection sampling: points from the square [-1,1]^2 that fall outside
                        // the unit circle are overwritten by the next draw, so exactly 900 points
                        // end up inside. About 21% of draws are rejected.
                        while (rayCount < sampleRayNum * sampleRayNum)
                        {
                            // Select a floating point number between 0 and 1.0
                            normRand = rand.NextDouble();

                            // Convert it to range -1.0 to 1.0
                            normRand = 2.0 * normRand - 1.0;

                            // Assign the randoms number as normalized X
                            // coordinate
                            normX[rayCount] = normRand;

                            // Select another floating point number between 0 and
                            // 1.0 and convert to range -1.00 to 1.0
                            normRand = rand.NextDouble();
                            normRand = 2.0 * normRand - 1.0;

                            // Convert it to an Y coordinate
                            normY[rayCount] = normRand;

                            // Calculate the radial term of the polar
                            // coordinates to determine if the coordinate is
                            // within the pupil
                            radiusTemp = Math.Sqrt(normX[rayCount] * normX[rayCount] + normY[rayCount] * normY[rayCount]);

                            // If the point lies within the unit circle of the
                            // pupil, then increment the rayCount by 1.
                            if (radiusTemp <= 1.0)
                                rayCount += 1;
                        }

                        // Perform the ray trace across the pupil
                        opticalSystem.Trace(scaledPupilX, scaledPupilY,
                            normX, normY, w);

                        // Calculate the polar coordinates of the pupil rays and
                        // OPD's of the pupil rays
                        rayCount = 0;

                        // Index k in the trace must match index k in normX/normY, because GetOPD
                        // is read by that ray index.
                        while (rayCount < sampleRayNum * sampleRayNum)
                        {
                            // The radial term of the polar coordinate
                            rho[rayCount] = semiDiameter * Math.Sqrt(normX[rayCount] * normX[rayCount] + normY[rayCount] * normY[rayCount]);

                            // The angular term of the polar coordinate
                            theta[rayCount] = Math.Atan2(normY[rayCount], normX[rayCount]);

                            opd[rayCount] = opticalSystem.GetOPD(raytrace,
                                opticalSystem.Raytrace, rayCount);

                            rayCount += 1;
                        }

                        // Calculate the Zernike coefficients for this particular
                        // field/wavelength/state 
                        zFit[f, w] = new clsZernike(rho, theta, opd, -9999);
                    }
                }
            return;
        }

        /// <summary>
        /// A matrix of Zernike polynomial fits at each field and wavelengths
        /// </summary>
        public clsZernike[,] ZFit
        {
            get { return zFit; }
            set { zFit = value; }
        }

        /// <summary>
        /// Field and wavelength image positions
        /// </summary>
        public clsPoint2D[,] ImageCentroids
        {
            get { return imageCentroids; }
            set { imageCentroids = value; }
        }

        /// <summary>
        /// The direction cosines for the chief ray corresponding to the
        /// field and wavelength.  This is used for distortion calcuations
        /// </summary>
        public double[,,] ChiefDirectionCosines
        {
            get { return chiefDirectionCosines; }
            set { chiefDirectionCosines = value; }
        }
    }
}
