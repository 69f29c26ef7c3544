using System;
using System.Linq;

namespace Theta
{
    /// <summary>
    /// Builds 0/1 images of knife-edge, wire and Ronchi tests on a dim x dim grid, with the pupil
    /// mapped to the square and pixel [d, c] holding column d and row c.
    /// </summary>
    public class clsFoucaultSim
    {
        //constructor variables
        private double fNumber;

        /// <summary>
        /// Holds the last defocus term set by a test-image method; the constructor leaves it at
        /// zero.
        /// </summary>
        private double w20;
        private double w40;
        private double w31;
        private double w22;

        public clsFoucaultSim(double fNumber, double W40_um, double W31_um, double W22_um)
        {
            this.fNumber = fNumber;
            w40 = W40_um;
            w31 = W31_um;
            w22 = W22_um;
        }


        public double FNumber
        {
            get { return fNumber; }
            set { fNumber = value; }
        }
        public double W20
        {
            get { return w20; }
        }
        public double W40
        {
            get { return w40; }
            set { w40 = value; }
        }
        public double W31
        {
            get { return w31; }
            set { w31 = value; }
        }
        public double W22
        {
            get { return w22; }
            set { w22 = value; }
        }


        //utility methods
        private double ConvertDZ2W20(double dz)
        //converts deltaz in micrometers to w20 in micrometers
        {
            // Defocus by dz shifts the wavefront by dz/(8 N^2); at f/4 a 16 um focal shift gives
            // 0.125*16/16 = 0.125 um of W20.
            return 0.125 * dz / (fNumber * fNumber);
        }


        //foucault image simulation methods for parabolic mirrors without aberrations
        public double[,] KnifeImage(int dim, double knifePosition, double knifeAngle, double maxr)
        {
            double[,] imgOut = new double[dim, dim];
            //dim is the dimension of the square array.

            //convert angle from degrees to radians
            double b = knifePosition;
            double alpha = (knifeAngle * Math.PI / 180);

            int c;
            int d;
            double x;
            double y;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    // Integer division centres the grid on dim/2, so for odd dim the pupil is
                    // offset by half a pixel, and for dim below 2 the divisor is zero.
                    x = maxr * (d - dim / 2) / (dim / 2);
                    y = maxr * (dim / 2 - c) / (dim / 2);
                    //is point inside radius
                    if (Math.Sqrt(x * x + y * y) <= maxr)
                    {
                        // The projection of (x, y) onto the knife normal at angle alpha is
                        // compared with the knife position, and points before the edge stay lit.
                        if (x * Math.Cos(alpha) - y * Math.Sin(alpha) < b)
                        {
                            //light zone 
                            imgOut[d, c] = 1.0;
                        }
                        else //everything else
                        { //do nothing, darkzone
                        }
                    }
                    else //everything else
                    { //do nothing, black zone
                    }
                }
            }
            return imgOut;
        }
        public double[,] WireImage(int dim, double wirePosition, double wireAngle, double wireThickness, double maxr)
        {
            double[,] imgOut = new double[dim, dim];
            //dim is the dimension of the square array.

            //convert angle from degrees to radians
            double b = wirePosition;
            double alpha = (wireAngle * Math.PI / 180);

            int c;
            int d;
            double x;
            double y;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    x = maxr * (d - dim / 2) / (dim / 2);
                    y = maxr * (dim / 2 - c) / (dim / 2);
                    //is point inside radius
                    if (Math.Sqrt(x * x + y * y) <= maxr)
                    {
                        // A point is lit only outside a band of width wireThickness centred on the
                        // wire position.
                        if (x * Math.Cos(alpha) - y * Math.Sin(alpha) > b + 0.5 * wireThickness || x * Math.Cos(alpha) - y * Math.Sin(alpha) < b - 0.5 * wireThickness)
                        {
                            //light zone
                            imgOut[d, c] = 1.0;
                        }
                        else //everything else
                        { //do nothing, darkzone
                        }
                    }
                    else //everything else
                    { //do nothing, black zone
                    }
                }
            }
            return imgOut;
        }
        public double[,] RonchiImage(int dim, double ronchiAngle, double ronchiThickness, double maxr)
        {
            double[,] imgOut = new double[dim, dim];
            //dim is the dimension of the square array.

            //convert angle from degrees to radians
            double alpha = (ronchiAngle * Math.PI / 180);

            int c;
            int d;
            double x;
            double y;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    x = maxr * (d - dim / 2) / (dim / 2);
                    y = maxr * (dim / 2 - c) / (dim / 2);
                    //is point inside radius
                    if (Math.Sqrt(x * x + y * y) <= maxr)
                    {
                        // The grating extends over enough periods (period 2*ronchiThickness) to
                        // cover the pupil radius maxr; a zero ronchiThickness makes n undefined.
                        int n = (int)(Math.Round(maxr / ronchiThickness));
                        for (int p = -n; p <= n; p++)
                        {
                            double b = 2 * p * ronchiThickness;
                            if (x * Math.Cos(alpha) - y * Math.Sin(alpha) < b + 0.5 * ronchiThickness && x * Math.Cos(alpha) - y * Math.Sin(alpha) > b - 0.5 * ronchiThickness)
                            {
                                //light zone
                                imgOut[d, c] = 1.0;
                            }
                            else //everything else
                            { //do nothing, darkzone
                            }
                        }
                    }
                    else
                    {
                        //black zone
                        imgOut[d, c] = 1.0;
                    }
                }
            }
            //smooth the ronchi knife edge (which is very nonuniform at the beginning)
            for (int n = 1; n < dim - 1; n++)
            {
                // The smoothing runs in place, so each pixel averages neighbours that were already
                // smoothed above and to the left; a uniform blur would need a separate output
                // array.
                for (int p = 1; p < dim - 1; p++)
                {
                    // The pixel's own value is left out of the average, and the border row and
                    // column keep their hard edges.
                    imgOut[p, n] = 0.25 * (imgOut[p - 1, n] + imgOut[p + 1, n] + imgOut[p, n - 1] + imgOut[p, n + 1]);
                }
            }

            return imgOut;
        }



        //foucault image simulation methods for mirrors with aberrations
        public double[,] FoucaultImage(int dim, double knifePosition, double knifeAngle, double deltaz_um)
        {
            double[,] imgOut = new double[dim, dim];
            //dim is the dimension of the square array.

            w20 = ConvertDZ2W20(deltaz_um);
            // Scales the pupil-normalised wavefront slope to a position in the knife plane, so
            // knifePosition is in that ray-offset unit rather than in pupil radii.
            double factor = -2.0 * fNumber;
            
            double b = knifePosition;
            double alpha = (knifeAngle * Math.PI / 180);

            int c;
            int d;
            double x;
            double y;
            double r2;
            double r;
            double g;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    //x and y are normalized point in the pupil.
                    x = (double)(d - dim / 2) / (double)(dim / 2);
                    y = (double)(dim / 2 - c) / (double)(dim / 2);
                    r2 = x * x + y * y;
                    r = Math.Sqrt(x * x + y * y);
                    //is point inside pupil
                    if (r2 <= 1.0)
                    {
                        // The arguments are (x, y), not (y, x), so g is measured from the +y axis;
                        // the coma terms below depend on this convention.
                        g = Math.Atan2(x, y);

                        //derivative to W with respect to y in normalized units
                        double dWdy = factor * (2.0 * w20 * y + 4.0 * w40 * r2 * y + w31 * r2 * (2.0 + Math.Cos(2 * g)) + 2.0 * w22 * y);
                        //derivative to W with respect to x in normalized units
                        double dWdx = factor * (2.0 * w20 * x + 4.0 * w40 * r2 * x + w31 * r2 * Math.Sin(2 * g));

                        // Projects the slope onto the knife normal exactly as KnifeImage projects
                        // the position, so a knife at b cuts the rays whose transverse offset is
                        // below b.
                        double dWdAlpha = dWdx * Math.Cos(alpha) - dWdy * Math.Sin(alpha);

                        // Pixels outside the pupil are set to 1.0 as well, so the frame around the
                        // mirror shows bright here, unlike in KnifeImage.
                        if (dWdAlpha < b)
                        {
                            //light zone
                            imgOut[d, c] = 1.0;
                        }
                        else //everything else
                        { //do nothing, darkzone
                        }
                    }
                    else
                    {
                        //black zone
                        imgOut[d, c] = 1.0;
                    }
                }
            }
            return imgOut;
        }
        public double[,] WireTestImage(int dim, double wirePosition, double wireAngle, double wireThickness, double deltaz_um)
        {
            double[,] imgOut = new double[dim, dim];
            //dim is the dimension of the square array.

            w20 = ConvertDZ2W20(deltaz_um);
            double factor = -2.0 * fNumber;

            double b = wirePosition;
            double alpha = (wireAngle * Math.PI / 180);

            int c;
            int d;
            double x;
            double y;
            double r2;
            double r;
            double g;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    //x and y are normalized point in the pupil.
                    x = (double)(d - dim / 2) / (double)(dim / 2);
                    y = (double)(dim / 2 - c) / (double)(dim / 2);
                    r2 = x * x + y * y;
                    r = Math.Sqrt(x * x + y * y);
                    //is point inside pupil
                    if (r2 <= 1.0)
                    {
                        g = Math.Atan2(x, y);

                        //derivative to W with respect to y in normalized units
                        double dWdy = factor * (2.0 * w20 * y + 4.0 * w40 * r2 * y + w31 * r2 * (2.0 + Math.Cos(2 * g)) + 2.0 * w22 * y);
                        //derivative to W with respect to x in normalized units
                        double dWdx = factor * (2.0 * w20 * x + 4.0 * w40 * r2 * x + w31 * r2 * Math.Sin(2 * g));

                        double dWdAlpha = dWdx * Math.Cos(alpha) - dWdy * Math.Sin(alpha);

                        // Outside the pupil nothing is written, so the surround stays 0.
                        if (dWdAlpha < b - 0.5 * wireThickness || dWdAlpha > b + 0.5 * wireThickness)
                        {
                            //light zone
                            imgOut[d, c] = 1.0;
                        }
                        else //everything else
                        { //do nothing, darkzone
                        }
                    }
                }
            }
            return imgOut;
        }
        public double[,] RonchiTestImage(int dim, double ronchiAngle, double ronchiThickness, double deltaz_um)
        {
            double[,] imgOut = new double[dim, dim];
            //dim is the dimension of the square array.

            w20 = ConvertDZ2W20(deltaz_um);
            double factor = -2.0 * fNumber;

            double alpha = (ronchiAngle * Math.PI / 180);

            int c;
            int d;
            double x;
            double y;
            double r2;
            double r;
            double g;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    //x and y are normalized point in the pupil.
                    x = (double)(d - dim / 2) / (double)(dim / 2);
                    y = (double)(dim / 2 - c) / (double)(dim / 2);
                    r2 = x * x + y * y;
                    r = Math.Sqrt(x * x + y * y);
                    //is point inside pupil
                    if (r2 <= 1.0)
                    {
                        g = Math.Atan2(x, y);

                        //derivative to W with respect to y in normalized units
                        double dWdy = factor * (2.0 * w20 * y + 4.0 * w40 * r2 * y + w31 * r2 * (2.0 + Math.Cos(2 * g)) + 2.0 * w22 * y);
                        //derivative to W with respect to x in normalized units
                        double dWdx = factor * (2.0 * w20 * x + 4.0 * w40 * r2 * x + w31 * r2 * Math.Sin(2 * g));

                        double dWdAlpha = dWdx * Math.Cos(alpha) - dWdy * Math.Sin(alpha);

                        //NOTE: this model breaks down with aberrated mirrors becuase the ronchi slits rotate in a radial
                        //manner about the optical axis.  The ronchi bands are not equally spaced when they are
                        //rotated about the center.

                        int numberOfBands = 25;
                        // 51 fixed bands are used; slopes beyond 50*ronchiThickness +
                        // 0.5*ronchiThickness fall dark.
                        for (int n = -numberOfBands; n <= numberOfBands; n++)
                        {
                            double b = 2 * n * ronchiThickness;
                            if (dWdAlpha < b + 0.5 * ronchiThickness && dWdAlpha > b - 0.5 * ronchiThickness)
                            {
                                //light zone
                                imgOut[d, c] = 1.0;
                            }
                            else //everything else
                            { //do nothing, darkzone                                
                            }
                        }
                    }
                    else
                    {
                        //black zone
                        imgOut[d, c] = 1.0;
                    }
                }
            }
            return imgOut;
        }

        /// <summary>
        /// Returns the focal shift in micrometres, relative to paraxial focus, for the selected
        /// spherical-aberration focus position; each case is -8 N^2 * k * W40, with k = 2, 1.5,
        /// 1.33 or 1.
        /// </summary>
        public double focalShifts(SAFocalPositions focalPosition)
        {
            switch (focalPosition)
            {
                
                case SAFocalPositions.paraxial:                                        
                    return 0.0;
                    
                case SAFocalPositions.marginalFocus:
                    return -8.0 * fNumber * fNumber * 2.0 * W40;
                   
                case SAFocalPositions.minCircle:
                    return -8.0 * fNumber * fNumber * 1.5 * W40;
                    
                case SAFocalPositions.minRMSSpotSize:
                    return -8.0 * fNumber * fNumber * 1.33 * W40;
                case SAFocalPositions.minWavefrontVariance:
                return -8.0 * fNumber * fNumber * 1.0 * W40;
                     
                default:
                    return 0.0;
            }
        }


    }
}
