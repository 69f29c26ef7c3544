using System;

namespace Theta
{
    /// <summary>
    /// Generates two-beam fringe images I1 + I2 + 2*sqrt(I1*I2)*cos(phase) from a Zernike surface
    /// sag.
    /// </summary>
    public class clsInterferogram
    {       
        //constructor variables
        private double i1;
        private double i2;
        private clsZernike zfit;
        private double lambda_um;


        public clsInterferogram(double I1, double I2, clsZernike zfit_mm, double lambda_um)
        {
            i1 = I1;
            i2 = I2;
            //coefficients in mm
            zfit = zfit_mm;
            this.lambda_um = lambda_um;
        }

        //properties
        public double I1
        {
            get { return i1; }
            set { i1 = value; }
        }
        public double I2
        {
            get { return i2; }
            set { i2 = value; }
        }
        public clsZernike Zfit
        {
            get { return zfit; }
            set { zfit = value; }
        }
        public double Lambda_um
        {
            get { return lambda_um; }
            set { lambda_um = value; }
        }

        //methods
        //Method which makes the interferogram image in counts, where the actual
        // counts have amplitude I1+I2. Experimentally I1 and I2 are calculated by
        // calculating the mean intensity and modulation:
        // I+ = I1+I2+2sqrt(I1*I2)                                  & I- = I1+I2-2sqrt(I1*I2)
        // mean intensity = I+ + I- = 2(I1+I2)                      & modulation = I+ - I- = 4 sqrt(I1*I2)
        public double[,] GetInterferogram(int dim, double phaseShift_rad)
        {
            double[,] imgOut = new double[dim, dim];
            double scale = (double)(dim) / (2.0 * zfit.MaxR);

            int c;
            int d;
            double x;
            double y;
            double sag0;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    // The coordinates run to MaxR in the units of the fit, with the same integer
                    // centring as the simulator.
                    x = zfit.MaxR * (d - dim / 2) / (dim / 2);
                    y = zfit.MaxR * (dim / 2 - c) / (dim / 2);
                    //is point inside pupil
                    if (Math.Sqrt(x * x + y * y) <= zfit.MaxR)
                    {
                        //sag0 is in micrometers
                        sag0 = zfit.GetSag(x, y);
                        // The sag is compared with the wavelength in mm (lambda_um*0.001), so the
                        // sag is taken to be in mm; a full fringe corresponds to one wavelength of
                        // sag difference, and no factor of 2 is applied for reflection.
                        imgOut[d, c] = I1 + I2 + 2.0 * Math.Sqrt(I1 * I2) * Math.Cos(2*Math.PI * sag0 / (lambda_um*0.001) + (phaseShift_rad));
                    }
                }
            }
            return imgOut;
        }

        //Gets an image that has been normalized to 128
        public System.Drawing.Bitmap GetInterferogramImage(int dim, double phaseShift_rad)
        {
            double[,] imgOut = new double[dim, dim];
            double scale = (double)(dim)/(2.0 * zfit.MaxR);

            int c;
            int d;
            double x;
            double y;
            double sag0;

            for (c = 0; c < dim; c++)
            {
                for (d = 0; d < dim; d++)
                {
                    x = (d - dim / 2)/scale;
                    y = (dim / 2 - c)/scale;
                    //is point inside pupil
                    if (Math.Sqrt(x * x + y * y) <= zfit.MaxR)
                    {
                        //sag0 is in micrometers

                        sag0 = zfit.GetSag(x, y);
                        imgOut[d, c] = i1 + i2 + 2.0 * Math.Sqrt(i1 * i2) * Math.Cos(2 * Math.PI * sag0 / (lambda_um * 0.001) + (phaseShift_rad));
                        // Scales so that the mean level I1+I2 maps to 128; with I1 = I2 the counts
                        // range over 0..256 before the bitmap conversion.
                        imgOut[d, c] = 128.0 * imgOut[d, c] / (i1 + i2);
                    }
                }
            }

            
            return clsImage.Double2Bitmap(imgOut);
        }
    }
}
