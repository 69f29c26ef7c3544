using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows;
using System.Numerics;
using System.Globalization;

namespace Theta
{
    /// <summary>
    /// Pupil function is represented by a complex field with amplitude and phase values specified.
    /// </summary>
    public class clsPupilFunction
    {
        int N;
        double maxPupil;
        double minLambda;

        List<double> lambda;
        List<double> alpha;
        List<double> scale;
        double wmin; //size of the data array ie the pupil

        List<double[,]> amplitude;
        List<double[,]> phase;

        double pupilDiameter;

        bool useLCA;
        double useSA;
        clsLongitudinalChromatic lca;

        /// <summary>
        /// Constructs a pupil function object that includes the simple "lens" or "no lens" case, with a maximum
        /// pupil of 6 mm, 512 data points and wavelength equal to 550 nm
        /// </summary>
        public clsPupilFunction()
        {
            List<double> v = new List<double>();
            v.Add(550);
            HandlePupilFunction(v, 550.0, 6, 512);
            useLCA = false;
        }

        /// <summary>
        /// Constructs a pupil function object that includes multiplication by phase factor for a spherical wavefront.
        /// </summary>
        /// <param name="wavelengths">List of wavelengths in color space, values are inputs</param>
        /// <param name="minWavelength">Shortest wavelength of the list</param>
        /// <param name="maxPupilDiam">Diameter of the maximum size of the pupil</param>
        /// <param name="dimensions">Number of data points in the x and y directions</param>
        public clsPupilFunction(List<double> wavelengths_nm, double minWavelength_nm, double maxPupilDiam, int dimensions)
        {
            useLCA = false;
            HandlePupilFunction(wavelengths_nm, minWavelength_nm, maxPupilDiam, dimensions);
        }

        /// <summary>
        /// Constructs a pupil function object that includes multiplication by phase factor for spherical wavefront.
        /// Incorporates the PSF of a diffractive optical element.
        /// </summary>
        /// <param name="wavelengths">List of wavelengths in color space, values are inputs</param>
        /// <param name="minWavelength">Shortest wavelength of the list</param>
        /// <param name="maxPupilDiam">Diameter of the maximum size of the pupil</param>
        /// <param name="dimensions">Number of data points if the x and y directions</param>
        /// <param name="LCA">Longitudinal chromatic aberration of the DOE</param>
        public clsPupilFunction(List<double> wavelengths_nm, double minWavelength_nm, double maxPupilDiam, int dimensions, clsLongitudinalChromatic LCA)
        {
            useLCA = true;
            lca = LCA;
            HandlePupilFunction(wavelengths_nm, minWavelength_nm, maxPupilDiam, dimensions);
        }

        private void HandlePupilFunction(List<double> wavelengths, double minWavelength, double maxPupilDiam, int dimensions)
        {
            N = dimensions;
            maxPupil = maxPupilDiam;
            // Grid side length in mm, twice the maximum pupil diameter, so the pupil fills at most
            // the central half of the array.
            wmin = 2 * maxPupil;
            minLambda = minWavelength;

            lambda = new List<double>();
            alpha = new List<double>();
            scale = new List<double>();
            for (int i = 0; i < wavelengths.Count; i++)
            {
                lambda.Add(wavelengths[i]);
                // Ratio to the shortest wavelength, always >= 1 when minWavelength really is the
                // minimum. A zero minWavelength gives infinity here and in every scale value.
                alpha.Add(wavelengths[i] / minWavelength);
                // Sample spacing in mm for this wavelength: alpha * wmin / N. With the defaults (6
                // mm, 512 points, 550 nm) it is 1 * 12 / 512 = 0.0234 mm. A longer wavelength gets
                // a proportionally coarser spacing, so every colour's grid spans alpha times the
                // base width.
                scale.Add(alpha[i] * wmin / (double)N);
            }

            amplitude = new List<double[,]>();
            phase = new List<double[,]>();

        }

        /// <summary>
        /// Maximum simulated pupil diameter.
        /// </summary>
        public double MaxPupil
        {
            get { return maxPupil; }
        }

        /// <summary>
        /// Shortest wavelength in color space.
        /// </summary>
        public double MinLambda
        {
            get { return minLambda; }
        }

        /// <summary>
        /// List of all wavelenghts in color space.
        /// </summary>
        public List<double> Lambda
        {
            get { return lambda; }
        }

        /// <summary>
        /// List of amplitude arrays, one for each wavelength in color space.
        /// </summary>
        public List<double[,]> Amplitude
        {
            get { return amplitude; }
        }

        /// <summary>
        /// List of phase arrays, one for each wavelength in color space.
        /// </summary>
        public List<double[,]> Phase
        {
            get { return phase; }
        }
 
        /// <summary>
        /// List of data point scaling values (distance between data points) in millimeteres, one for each 
        /// wavelength int color space.
        /// </summary>
        public List<double> Scale
        {
            get { return scale; }
        }
  
        /// <summary>
        /// The pupil diamter in mm
        /// </summary>
        public double PupilDiameter
        {
            get { return pupilDiameter; }
        }

        /// <summary>
        /// True if diffractive optical element has longitudinal chromatic aberration
        /// </summary>
        public bool UseLCA
        {
            get { return useLCA; }
            set { useLCA = value; }
        }

        /// <summary>
        /// Zernike spherical aberration coefficient of diffractive IOL.  Use positive values to for
        /// extended depth of focus.  Default value is zero.
        /// </summary>
        public double UseSA
        {
            get { return useSA; }
            set { useSA = value; }
        }

        /// <summary>
        /// Import amplitude and phase data from a comma-delimited ascii file that is a direct output from Iolmaster,
        /// a Zernike coefficient *.txt file, or a *.m file with sag data that is fitted and evaluated at the wavelengths chosen.  
        /// Pupil file must have an unequivocal square aperture size and even number of data points n x n so that the matrix 
        /// maximum is at the edge.
        /// </summary>
        /// <param name="filename">Ascii *.csv file from Iolmaster, or *.txt file of Zernike coefficients, or *.m used with OSLO</param>
        /// <param name="diameter">Diameter of the observation plane to which the pupil will be fit, should be nothing 
        /// bigger than 512 mm, which will cover a typical eye, for instance.</param>
        public void Import(string filename, double diameter)
        {
            // Both lists are rebuilt from scratch, one entry per wavelength in lambda order.
            // Callers index Amplitude[k] and Phase[k] by the same k as Lambda and Scale.
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            // The whole file is re-read once for every wavelength. Only the evaluation grid
            // (scale[k]) and the phase conversion change between passes.
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                //read in data from the txt file           
                FileInfo fi = new FileInfo(filename);
                FileStream fs = null;
                StreamReader sr = null;
                string str = "";
                string[] values = null; ;
                double parsedVal = 0;

                // Each extension is tested with its own if, not else-if. An unrecognised extension
                // leaves amp and ph all zero, yet they are still added for that wavelength.
                if (fi.Extension == ".csv")
                {
                    // Fixed polar table: 360 angular rows, one per degree, by up to 401 radial
                    // samples. A file with more columns or rows overruns it.
                    double[,] sags = new double[360, 401];

                    fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs);
                    // The first line is a header and is discarded.
                    str = sr.ReadLine();
                    int p = 0;
                    //read in data from the csv file the 0,0 x,y point is in the center of the array
                    double incrRad = 0;
                    double pupilDiamR = 0;
                    double degtorad = Math.PI/180.0;
                    while (!sr.EndOfStream)
                    {
                        str = sr.ReadLine();
                        values = Regex.Split(str, ",");
                        // Column 0 of each row holds a radius, so the sag values start at column
                        // 1. Each file line fills one radial column p.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            sags[i, p] = double.Parse(values[i + 1], CultureInfo.InvariantCulture); //metric units
                        }
                        if (p == 0)
                            pupilDiamR = double.Parse(values[0], CultureInfo.InvariantCulture); //mm
                        // The radial step is the difference between the first two radii. A file
                        // with a single data row leaves incrRad at 0, and the later divide by dr
                        // fails.
                        if (p == 1)
                            incrRad = double.Parse(values[0], CultureInfo.InvariantCulture) - pupilDiamR;
                        p++;
                    }
                    sr.Close();
                    fs.Dispose();


                    // This synthetic Zernike surface is only used by the isLasik branch, which is
                    // disabled by the constant false below.
                    clsStatisticalGenerator stat = new clsStatisticalGenerator(statisticalSurfaceType.myopiaWF_2009);
                    List<double[]> coefs = stat.CreateCoefficients(1, 0);
                    // The first three slots (piston and tilts) are left zero, and the generated
                    // coefficients are shifted up by three.
                    double[] vals = new double[coefs[0].Length + 3];
                    double r0 = 3;
                    for (int i = 3; i < vals.Length; i++)
                    {
                        vals[i] = coefs[0][i - 3];
                    }
                    vals = clsZernike.RemovePiston(vals);
                    vals = clsZernike.RemoveTilt(vals);
                    // Index 4 is zeroed, so no defocus from the generated set carries into the
                    // surface.
                    vals[4] = 0;
                   
                    clsZernike z = new clsZernike(vals, r0);
                    bool isLasik = false;
                    for (int i = 0; i < N; i++)
                    {
                        for (int j = 0; j < N; j++)
                        {
                            clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                            // Sags are interpolated in the polar table. Radius is divided by
                            // incrRad, and angle by one degree in radians.
                            clsComplex f = InterpMoorePolar(point,diameter,lambda[k],sags,incrRad,degtorad);
                            if (useLCA) f = AddLCA(f, point, lambda[k]);
                            if (useSA != 0) f = AddSA(f, point, lambda[k]);

                            if (isLasik)
                            {                                
                                double mr = point.R;
                                double mt = point.Theta;
                                double im = f.Magnitude;
                                double mg = f.Phase;

                                double lamb = lambda[k];
                                
                                if (mr <= (0.5 * pupilDiameter)) 
                                {
                                    double rr = mr / z.MaxR;
                                    // 2E6*pi/lambda turns a sag in mm into phase for a wavelength
                                    // in nm. For example, 0.001 mm at 550 nm gives
                                    // 2E6*pi/550*0.001 = 11.4 rad.
                                    mg += 2E6 * Math.PI / lamb * z.GetSag(new clsPolarPoint2D(mr, mt)); //in microns
                                }
                               f= new clsComplex(im, mg, ComplexType.polar);
                            }

                            amp[j, i] = f.Magnitude;
                            ph[j, i] = f.Phase;
                        }
                    }
                }
                // Zernike text file. The header line carries the normalisation radius after the
                // "@" token, and r0 defaults to 3 mm if no "@" is found.
                if (fi.Extension == ".txt")
                {
                    fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs);
                    str = sr.ReadLine();
                    values = null;
                    double r0 = 3;
                    if (str.StartsWith("Normalized Zernike coefficients in microns @"))
                    {
                        values = Regex.Split(str, " ");

                        for (int i = 0; i < values.Length; i++)
                        {
                            if (values[i] == "@")
                            {
                                r0 = double.Parse(values[i + 1], CultureInfo.InvariantCulture);
                                // Setting i past the end stops the scan at the first "@".
                                i = values.Length;
                            }
                        }

                        // Skips the column-heading line that follows the header.
                        sr.ReadLine();

                        List<double> zVals = new List<double>();
                        while (!sr.EndOfStream)
                        {
                            str = sr.ReadLine();
                            values = Regex.Split(str, "\t");
                            // The coefficient is the second tab-separated field. A blank line at
                            // the end throws here.
                            zVals.Add(double.Parse(values[1], CultureInfo.InvariantCulture));
                        }

                        //because it's the pupil function not the wavefront that is coming in.
                        double[] vals = new double[zVals.Count];
                        for (int i = 0; i < vals.Length; i++)
                        {
                            // Coefficients arrive in microns and are stored in mm, so that the
                            // 2E6*pi/lambda[nm] factor below yields radians.
                            vals[i] = 1E-3 * zVals[i];
                        }


                        clsZernike z = new clsZernike(vals, r0);
                        for (int i = 0; i < N; i++)
                        {
                            for (int j = 0; j < N; j++)
                            {
                                clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                                double r = point.R;
                                double t = point.Theta;

                                double magn = 0.0;
                                double grad = 0.0;
                                double lamb = lambda[k];

                                if (r <= (0.5 * pupilDiameter))
                                {
                                    double rr = r / z.MaxR;
                                    magn = 1.0;
                                    grad += 2E6 * Math.PI / lamb * z.GetSag(point); //in microns
                                }
                                clsComplex f = new clsComplex(magn, grad, ComplexType.polar);

                                if (useLCA) f = AddLCA(f, point, lambda[k]);
                                if (useSA != 0) f = AddSA(f, point, lambda[k]);
                                amp[j, i] = f.Magnitude;
                                ph[j, i] = f.Phase;


                            }
                        }
                    }
                    sr.Close();
                    fs.Dispose();
                }
                // OSLO-style .m file. It is read as lines 3 and 4 holding "rows=" and "cols=",
                // lines 5 and 6 holding x and y vectors, then a "phase = [" matrix.
                if (fi.Extension == ".m")
                {
                    fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs);
                    sr.ReadLine();
                    sr.ReadLine();
                    str = sr.ReadLine();
                    values = Regex.Split(str, "=");
                    values[1] = values[1].Replace(";", "");
                    int rows = int.Parse(values[1]);

                    str = sr.ReadLine();
                    values = Regex.Split(str, "=");
                    values[1] = values[1].Replace(";", "");
                    int cols = int.Parse(values[1]);

                    str = sr.ReadLine();
                    // The first 7 characters (the variable name and "= [") are dropped.
                    str = str.Substring(7);
                    str = str.Replace("  ", " ");
                    str = str.Replace("];", "");
                    values = Regex.Split(str, " ");
                    List<double> xVals = new List<double>();
                    // The last token is skipped because the trailing space left after removing
                    // "];" yields an empty string.
                    for (int i = 0; i < (values.Length - 1); i++)
                    {
                        xVals.Add(double.Parse(values[i], CultureInfo.InvariantCulture));  //microns
                    }

                    str = sr.ReadLine();
                    str = str.Substring(7);
                    str = str.Replace("  ", " ");
                    str = str.Replace("];", "");
                    values = Regex.Split(str, " ");
                    List<double> yVals = new List<double>();
                    for (int i = 0; i < (values.Length - 1); i++)
                    {
                        yVals.Add(double.Parse(values[i], CultureInfo.InvariantCulture));  //microns
                    }

                    // The loop tests str as already read, so it begins on the y line. If no line
                    // starts with "phase", the reader hits end of stream and str becomes null,
                    // which throws.
                    while (!str.StartsWith("phase"))
                    {
                        str = sr.ReadLine();
                    }
                    str = str.Replace("phase = [", "");

                    double[,] waveFront = new double[rows, cols];
                    // Sentinel for missing data. An entry written exactly as "0" is treated as
                    // having no data, not as zero sag.
                    double noData = -9999;
                    for (int j = 0; j < cols; j++)
                    {
                        // Each phase line is one column j of the matrix, holding one value per row
                        // i.
                        str = str.Replace(";", "");
                        str = str.Replace("  ", " ");
                        if (str.Substring(0, 1) == " ") str = str.Substring(1);
                        values = Regex.Split(str, " ");
                        for (int i = 0; i < rows; i++)
                        {
                            if (values[i] == "0")
                                waveFront[i, j] = noData;
                            else
                                waveFront[i, j] = -1000 * double.Parse(values[i], CultureInfo.InvariantCulture); //microns so that is has same units as the xy values
                        }
                        str = sr.ReadLine();
                    }

                    //first fit locates the center of the data
                    double[] rad = new double[rows * cols];
                    double[] theta = new double[rows * cols];
                    double[] sag = new double[rows * cols];
                    double xc = 0;
                    double yc = 0;
                    double fitRadius = 3.5;
                    int count = 0;
                    for (int j = 0; j < cols; j++)
                    {
                        for (int i = 0; i < rows; i++)
                        {
                            rad[count] = Math.Sqrt(xVals[i] * xVals[i] + yVals[j] * yVals[j]);
                            if (rad[count] <= fitRadius)
                            {
                                if (waveFront[i, j] != noData)
                                {
                                    theta[count] = Math.Atan2(yVals[j], xVals[i]);
                                    sag[count] = waveFront[i, j];
                                }
                                else
                                    sag[count] = noData;
                            }
                            count++;
                        }
                    }

                    // Sixth-order fit over the 3.5 radius with the sentinel marking skipped
                    // points. Its coma and spherical terms then give the decentration estimate.
                    clsZernike z = new clsZernike(rad, theta, sag, fitRadius, 6, noData);
                    // Defocus, piston and tilt are removed before the centre estimate, so only
                    // higher orders drive xc and yc.
                    z.ACoef[4] = 0;
                    z.ACoef = clsZernike.RemovePiston(z.ACoef);
                    z.ACoef = clsZernike.RemoveTilt(z.ACoef);
                    // Centre offset from the ratio of coma (index 8, or 7 for y) to spherical
                    // (index 12). For example, ACoef[8] = 0.01 and ACoef[12] = 0.05 give xc =
                    // -0.01/(2*sqrt(10)*0.05) = -0.0316 in normalised units. A zero spherical term
                    // divides by zero.
                    xc = -z.ACoef[8] / (2 * Math.Sqrt(10) * z.ACoef[12]);
                    yc = -z.ACoef[7] / (2 * Math.Sqrt(10) * z.ACoef[12]);

                    //second fit about the recentered data
                    rad = new double[count];
                    theta = new double[count];
                    sag = new double[count];
                    count = 0;
                    for (int j = 0; j < cols; j++)
                    {
                        for (int i = 0; i < rows; i++)
                        {
                            // xc and yc are normalised, so they are scaled back by fitRadius
                            // before shifting the radius. The angle still uses the unshifted
                            // coordinates.
                            rad[count] = Math.Sqrt((xVals[i] - xc * fitRadius) * (xVals[i] - xc * fitRadius) +
                                                   (yVals[j] - yc * fitRadius) * (yVals[j] - yc * fitRadius));
                            if (waveFront[i, j] != noData)
                            {
                                theta[count] = Math.Atan2(yVals[j], xVals[i]);
                                sag[count] = waveFront[i, j];
                            }
                            else
                                sag[count] = noData;
                            count++;
                        }
                    }

                    // A zero radius lets clsZernike pick its own normalisation, here at twelfth
                    // order.
                    z = new clsZernike(rad, theta, sag, 0, 12, noData);
                    // Defocus is forced to a fixed value, not the fitted one, before only the
                    // rotationally symmetric terms are kept.
                    z.ACoef[4] = 0.002;
                    z.ACoef = clsZernike.RemovePiston(z.ACoef);
                    z.ACoef = clsZernike.RemoveTilt(z.ACoef);
                    z.ACoef = clsZernike.RemoveNonRotational(z.ACoef);

                    for (int i = 0; i < N; i++)
                    {
                        for (int j = 0; j < N; j++)
                        {
                            clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                            double r = point.R;
                            double t = point.Theta;

                            double magn = 0.0;
                            double grad = 0.0;
                            // The phase here uses a fixed 540 nm rather than lambda[k]. The sign
                            // is negated, unlike the .txt branch.
                            double lamb = 540;

                            if (r <= (0.5 * pupilDiameter))
                            {
                                double rr = r / z.MaxR;
                                magn = 1.0;
                                grad += -(2E6 * Math.PI / lamb) * z.GetSag(new clsPolarPoint2D(r, t)); //in microns
                            }
                            clsComplex c = new clsComplex(magn, grad, ComplexType.polar);

                            if (useLCA) c = AddLCA(c, point, lambda[k]);
                            if (useSA != 0) c = AddSA(c, point, lambda[k]);
                            amp[j, i] = c.Magnitude;
                            ph[j, i] = c.Phase;
                        }
                    }
                    sr.Close();
                    fs.Dispose();
                }

                //Set the values of the matrices
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Loads an .m sag file and resamples it onto the N-by-N grid. Unlike Import, it uses a
        /// bicubic spline and no Zernike fit. baseSphere, if non-zero, removes a parabolic base
        /// curve.
        /// </summary>
        public void ImportMFile(string filename, double diameter, double baseSphere)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];
                clsComplex c = null;

                //read in data from the m file           
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                sr.ReadLine();
                sr.ReadLine();
                string str = sr.ReadLine();
                string[] values = Regex.Split(str, "=");
                values[1] = values[1].Replace(";", "");
                int rows = int.Parse(values[1]);

                str = sr.ReadLine();
                values = Regex.Split(str, "=");
                values[1] = values[1].Replace(";", "");
                int cols = int.Parse(values[1]);

                str = sr.ReadLine();
                str = str.Substring(7);
                str = str.Replace("  ", " ");
                str = str.Replace("];", "");
                values = Regex.Split(str, " ");
                List<double> xVals = new List<double>();
                for (int i = 0; i < (values.Length - 1); i++)
                {
                    xVals.Add(double.Parse(values[i], CultureInfo.InvariantCulture));  //microns
                }

                str = sr.ReadLine();
                str = str.Substring(7);
                str = str.Replace("  ", " ");
                str = str.Replace("];", "");
                values = Regex.Split(str, " ");
                List<double> yVals = new List<double>();
                for (int i = 0; i < (values.Length - 1); i++)
                {
                    yVals.Add(double.Parse(values[i], CultureInfo.InvariantCulture));  //microns
                }

                while (!str.StartsWith("phase"))
                {
                    str = sr.ReadLine();
                }
                str = str.Replace("phase = [", "");

                double[,] waveFront = new double[rows, cols];
                for (int j = 0; j < cols; j++)
                {
                    str = str.Replace(";", "");
                    str = str.Replace("  ", " ");
                    if (str.Substring(0, 1) == " ") str = str.Substring(1);
                    values = Regex.Split(str, " ");
                    for (int i = 0; i < rows; i++)
                    {
                        if (values[i] == "0")
                            waveFront[i, j] = 0;
                        else
                            waveFront[i, j] = -1000 * double.Parse(values[i], CultureInfo.InvariantCulture); //microns so that is has same units as the xy values
                    }
                    str = sr.ReadLine();
                }

                //remove the center value from the sag data
                double val = waveFront[rows / 2, cols / 2];
                for (int j = 0; j < cols; j++)
                {
                    for (int i = 0; i < rows; i++)
                    {
                        if (waveFront[i, j] != 0)
                        {
                            waveFront[i, j] -= val;
                        }
                    }
                }

                if (baseSphere != 0)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        for (int i = 0; i < rows; i++)
                        {
                            if (waveFront[i, j] != 0)
                            {
                                double rtemp = Math.Sqrt(xVals[i] * xVals[i] + yVals[j] * yVals[j]);
                                // Removes the paraxial sag r^2 * P / 2000 of a base power in
                                // diopters, with r in the file units. For example, P = 20 at r = 3
                                // gives 20*9/2000 = 0.09.
                                waveFront[i, j] -= baseSphere * rtemp * rtemp / (2 * 1000); 
                            }
                        }
                    }
                }

                sr.Close();
                fs.Dispose();

                clsExtremum x = new clsExtremum(xVals);
                double range = x.Range;
                // Output pitch spans 2*maxPupil over N-1 intervals. This differs from scale[k],
                // which divides by N and includes alpha.
                double pitch = (2 * maxPupil) / (N - 1);
                // Number of output samples needed to cover the file's x range at that pitch. For
                // example, a range of 12 at pitch 0.0235 gives about 511.
                int newWidth = (int)(Math.Round(range / pitch));
                clsBicubicSpline interp = new clsBicubicSpline(waveFront, newWidth, newWidth);
                double[,] sags = null;
                // A larger resample is cropped symmetrically to N by N. A smaller one is embedded,
                // with the embedding fill given as 0.
                if (newWidth > N)
                {
                    int extra = (newWidth - N) / 2;
                    sags = clsImage.Crop(interp.NewArray, extra, extra + N - 1, extra, extra + N - 1);
                }
                else
                {
                    sags = clsImage.Embed(interp.NewArray, N, N, 0);
                }

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        double r = point.R;

                        double magn = 0.0;
                        double grad = 0.0;
                        // The phase uses a fixed 540 nm for all wavelengths. Only LCA and SA see
                        // lambda[k].
                        double lamb = 540;

                        if (r <= (0.5 * pupilDiameter))
                        {
                            magn = 1.0;
                            // sags is indexed [j, i] like the output, so the spline's first axis
                            // must be x.
                            grad += 2E6 * Math.PI / lamb * sags[j,i]; //in microns
                        }
                        c = new clsComplex(magn, grad, ComplexType.polar);

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                //Set the values of the matrices
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Reads a radial power profile of radius (mm) and power (D), fits an even polynomial to r
        /// * 1e-3 * power, and evaluates it as a sag in microns.
        /// </summary>
        public void PowerProfile(string filename, double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];
                clsComplex c = null;

                //read in data from the m file           
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);

                //x coordinate is millimeters, y values are in diopters
                List<double> xVals = new List<double>();
                List<double> yVals = new List<double>();

                while (!sr.EndOfStream)
                {
                    // The first three characters of every line are skipped before splitting the
                    // radius and the power.
                    string[] values = Regex.Split(clsStringMethods.RemoveExtraSpaces(sr.ReadLine().Substring(3)), " ");
                    xVals.Add(double.Parse(values[0], CultureInfo.InvariantCulture));
                    yVals.Add(double.Parse(values[1], CultureInfo.InvariantCulture));
                }
                clsPoint2D[] array = new clsPoint2D[xVals.Count];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = new clsPoint2D(xVals[i], xVals[i] * 1.0E-3 * yVals[i]);
                }

                // Eighth-order even fit, so A[z] multiplies r^(2z) when evaluated below.
                clsPolynomialFit fit = new clsPolynomialFit(array, 8, polynomialFitType.even);
                //z2 base radial defocus is automatically removed, because it goes straight to defocus not power
                fit.A[1] = +0.0015; //power in the extended eye
                //the sign of the defocus indicates the difference in power between the outer zones and the inner zones.
                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        double r = point.R;
                        double t = point.Theta;

                        double magn = 0.0;
                        double grad = 0.0;
                        double lamb = lambda[k];

                        if (r <= (0.5 * pupilDiameter))
                        {
                            magn = 1.0;
                            double ctot = 0.0;
                            // The loop variable z shadows nothing here, but it holds the power
                            // index, not a Zernike term.
                            for (int z = 0; z < fit.A.Length; z++)
                            {
                                ctot += fit.A[z] * Math.Pow(r, 2.0 * z); //in microns
                            }
                            grad += 2E6 * Math.PI / lamb * ctot;
                        }
                        c = new clsComplex(magn, grad, ComplexType.polar);

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }

                sr.Close();
                fs.Dispose();

                //Set the values of the matrices
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates pupil function data arrays based on a full aperture diffractive IOL, the specific prescription
        /// used in the AcriLISA 532 implant.
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        public void LoadAcriLISA(double diameter)
        {
            LoadFullApertureDiffractive(diameter, 550, 250, 0.414);
        }

        /// <summary>
        /// Generates pupil function data arrays based on a diffractive IOL, the specific prescription
        /// used in the Tecnis MF.
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        public void LoadTecnisMF(double diameter)
        {
            LoadFullApertureDiffractive(diameter, 550, 250, 0.5);
        }

        /// <summary>
        /// Generates a circular pupil with a diameter specified, based on *.m code
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <returns>Complex number including amplitude and phase data.</returns>
        public void LoadCircularPupil(double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = CircularPupil(point, diameter);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates pupil function arrays using a small user supplied set of amplitude and phase data, and using
        /// bicubic spline interpolation to generate a pupil function
        /// </summary>
        /// <param name="amplitude">Array of amplitude values</param>
        /// <param name="phase">Array of phase values</param>
        public void LoadPupil(double[,] amplitude, double[,] phase)
        {
           this.amplitude.Clear();
           this.phase.Clear();

           this.amplitude.Add(amplitude);
           this.phase.Add(phase);
        }

        /// <summary>
        /// Generates a uniform array of squares, based on *.m code
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="width">Width (mm) of the squares in the array</param>
        /// <param name="spacing">Center to center distance (mm) between squares in the array</param>
        /// <returns>Complex number including amplitude and phase data.</returns>
        public void LoadUniformSquares(double diameter, int width, int spacing)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                // Squares start on a grid of step `spacing` and are width samples wide. Both
                // values are array indices, not mm. Stopping at N - width keeps each square inside
                // the array.
                for (int i = 0; i < N - width; i += spacing)
                {
                    for (int j = 0; j < N - width; j += spacing)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        // Only the top-left corner is tested against the aperture, so a square can
                        // extend past the edge of the circle.
                        if (point.R <= (0.5 * diameter))  //only fill in inside the circular aperture
                        {
                            for (int x = 0; x < width; x++)
                            {
                                for (int y = 0; y < width; y++)
                                {
                                    amp[j + x, i + y] = 1;
                                }
                            }
                            ph[j, i] = 0;
                        }
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates a quasi-random array of squares, based on *.m code
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="width">Width (mm) of the squares in the array</param>
        /// <param name="spacing">Center to center distance (mm) between squares in the array</param>
        /// <returns>Complex number including amplitude and phase data.</returns>
        public void LoadRandomSquares(double diameter, int width, int spacing)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            // A fixed seed makes the pattern repeat on every call, and the same Random serves all
            // wavelengths in sequence.
            Random r = new Random(10); //set the seed one time- create a randomint
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N - width; i += spacing)
                {
                    for (int j = 0; j < N - width; j += spacing)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        if (point.R <= (0.5 * diameter))  //only fill in inside the circular aperture
                        {
                            int randx = r.Next(spacing);
                            // Jitter lies in [-spacing/2, spacing/2). Near index 0 or N - width
                            // this can push an index out of range.
                            randx -= spacing / 2;
                            int randy = r.Next(spacing);
                            randy -= spacing / 2;
                            for (int x = 0; x < width; x++)
                            {
                                for (int y = 0; y < width; y++)
                                {
                                    amp[j + x + randx, i + y + randy] = 1;
                                }
                            }
                            ph[j, i] = 0;                  
                        }
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates a quasi-random array of squares that are not square and of varying sizes, based on *.m code
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="width">Maximum width (mm) of the squares in the array</param>
        /// <param name="spacing">Center to center distance (mm) between squares in the array</param>
        /// <returns>Complex number including amplitude and phase data.</returns>
        public void LoadRandomSizedSquares(double diameter, int width, int spacing)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            Random r = new Random(10); //set the seed one time- create a random
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N - width; i += spacing)
                {
                    for (int j = 0; j < N - width; j += spacing)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        if (point.R <= (0.5 * diameter))  //only fill in inside the circular aperture
                        {
                            // Size change lies in [-width, width). Negative values shrink the
                            // square, down to nothing at -width.
                            int randx = r.Next(2*width);
                            randx -= width;
                            int randy = r.Next(2*width);
                            randy -= width;

                            for (int x = 0; x < width+randx; x++)
                            {
                                for (int y = 0; y < width+randy; y++)
                                {
                                    amp[j + x, i + y] = 1;
                                }
                            }
                            ph[j, i] = 0;
                        }
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates a pupil with the array result of the AMO trifocal IOL with seven rings and two diameters for the
        /// small (diffractive) add.
        /// </summary>
        /// <param name="diameter">Diameter of the pupil</param>
        public void LoadAMOArray(double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = AMOArray(point, diameter, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function of a simple bifocal using a phase only zone plate. 
        /// </summary>
        /// <param name="diameter">Maximum diameter of the pupil</param>
        /// <param name="addPower_D">Add power of the inner smaller circle</param>
        /// <param name="addDiameter">Diameter of the add circle</param>
        public void LoadBifocal(double diameter, double addPower_D, double addDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i,k);
                        clsComplex c = Bifocal(point, diameter, lambda[k], addPower_D, addDiameter);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function of a two zone diffractive lens.
        /// </summary>
        /// <param name="diameter">Maximum diameter of the pupil</param>
        /// <param name="addPower_D">Add power between the inner circle and ring</param>
        /// <param name="addDiameter">Diameter of the add circle</param>
        public void LoadRingBifocal(double diameter, double addPower_D, double addDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            double ringWidth = 1.0; //mm
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = RingBifocal(point, diameter, lambda[k], addPower_D, addDiameter, ringWidth);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data of a pure odd polynomial aspheric lens.
        /// </summary>
        /// <param name="diameter">Diameter of the entire pupil function data array.</param>
        /// <param name="acoef">Array of polynomial odd coeffiecients</param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        public void LoadOddAsphere(double diameter, double[] acoef)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = OddAsphere(point, diameter, lambda[k], acoef);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Load a simple step
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="acoef"></param>
        public void LoadStep(double diameter, double[] acoef)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Step(point, diameter, lambda[k], acoef);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates a blended multifocal lens pupil function.
        /// </summary>
        /// <param name="diameter">Pupil diameter</param>
        /// <param name="addPower_D">Add power seen out at the center of the add  a add radius</param>
        /// <param name="addDiameter">Add diameter</param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        public void LoadBlendedMultifocal(double diameter, double addPower_D, double addDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = BlendedMultifocal(point, diameter, lambda[k], addPower_D, addDiameter);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates medel of the Re-Zoom pupil function data and complex number.
        /// </summary>
        /// <param name="diameter">Diameter of the entire pupil function data array.</param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        public void LoadReZoom(double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = ReZoom( point,diameter,lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function for the AMO Panf 240 and 270 models.
        /// </summary>
        /// <param name="diameter">Maximum pupil diameter considered</param>
        /// <param name="addPower">Maximum add power</param>
        /// <param name="Transitions">Angles in degrees, center to center disttance between add and distance, multiple with same center</param>
        /// <param name="xDecenter">X decenter of the far distanace sector in mm</param>
        /// <param name="yDecenter">Y decenter of the far distantace sector in mm</param>
        public void LoadSector(double diameter, double addPower, double[] Transitions, double xDecenter, double yDecenter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;

            // Sample counts per region type (0 outside the add sectors, 1 transition, 2 full add).
            // They accumulate over all wavelengths and are not exposed.
            int dcount = 0, ncount = 0, tcount = 0; //for debugging

            
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                int type = -1; //for testing the sector output

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Sector(point, diameter, lambda[k], addPower, Transitions, xDecenter, yDecenter, ref type);

                        //count how many points fall in each category
                        if (type == 0) dcount++;
                        if (type == 1) tcount++;
                        if (type == 2) ncount++;

                        // Sector writes type only inside the aperture, so it is reset so an outer
                        // point does not inherit the last value.
                        type = -1;

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }

                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function for the Fiala 1 model based on Fiala Equation 13, using wavelengths, not frequencies.
        /// </summary>
        /// <param name="D1"></param>
        /// <param name="D2"></param>
        /// <param name="p"></param>
        /// <param name="diameter"></param>
        public void LoadFiala1(double D1, double D2, double p, double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Fiala1(point, diameter, lambda[k], D1, D2, p);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data for the Cathey 1 design.
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the entire pupil array, 512 is a reasonable diameter to chooses as it
        /// contains very very little power in the sidelobes beyond 512.</param>
        /// <param name="defocusOffset">Diopter difference of center to the distance spectacle correction</param>
        public void LoadCathey(double pupilDiameter, double defocusOffset)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];
                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Cathey1(point, pupilDiameter, lambda[k], defocusOffset);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data for the Ixsabex Light Sword design.
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the entire pupil array, 512 is a reasonable diameter to chooses as it
        /// contains very very little power in the sidelobes beyond 512.</param>
        /// <param name="addPower">Add power in diopters</param>
        public void LoadLightSword(double pupilDiameter, double addPower)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = LightSword(point, pupilDiameter, lambda[k], addPower);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
               amplitude.Add(amp);
               phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data for the Peacock progressive addition lens from the HAL Demo Study Case.
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the entire pupil array, 512 is a reasonable diameter to chooses as it
        /// contains very very little power in the sidelobes beyond 512.</param>
        /// <param name="A">Length of one side of the square progressive region.</param>
        /// <param name="d">Far region of progressive contribution</param>
        /// <param name="L">Central region of propgressive contribution</param>
        public void LoadPeacock(double pupilDiameter, double A, double d, double L)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Peacock(point, pupilDiameter, lambda[k], A, d, L);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the phase profile pupil funciton data for the PhysIOL Hourglass device based on the technical paper title "An Optical Analysis
        /// of the Hourglass Multifocal IOL".
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the entire pupil array, 512 is a reasonable diameter to chooses as it
        /// contains very very little power in the sidelobes beyond 512.</param>
        /// <param name="addPower">Add power in diopters</param>
        public void LoadHourGlass(double pupilDiameter, double addPower)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = HourGlass(point, pupilDiameter, lambda[k], addPower);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function for the Aaren XCeed trifocal IOL with a 100% of phase in all diffractive zones.
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the entire pupil array, 512 is a reasonable diameter to chooses as it
        /// contains very very little power in the sidelobes beyond 512.</param>
        /// <param name="relativePhase">Probably 100%</param>
        public void LoadXCeed(double pupilDiameter, double relativePhase)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = XCeed(point, pupilDiameter, lambda[k], relativePhase);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        public void LoadVivity(double pupilDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Vivity(point, pupilDiameter, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        public void LoadTrinova(double pupilDiameter, double alpha, double T, double Sfactor)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        // S is passed as Sfactor times T, so Sfactor is a fraction of the period.
                        clsComplex c = Trinova(point, pupilDiameter, alpha, T, Sfactor*T, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        public void LoadPanOptix(double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = IxsabexTri(point, diameter, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates a pupil function for an optical vortex
        /// </summary>
        /// <param name="diameter">Diameter of the pupil function array</param>
        /// <param name="helicalCharge">Phase modulation per wavelengths in radians.</param>
        public void LoadVortex(double diameter, double helicalCharge)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Vortex(point, diameter, lambda[k], helicalCharge);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        public void LoadVortexBifocal(double diameter, double helicalCharge)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex v = Vortex(point, diameter, lambda[k], helicalCharge);
                        double[] stepHeight = new double[] { 0.5 };
                        // Fixed half-wave step and focal length. Only the phase of this
                        // diffractive term is used; its amplitude is ignored.
                        clsComplex b = FullApertureDiffractive(point, diameter, lambda[k], 62.5 / 0.1875, stepHeight, stepHeight, lambda[k]);
                        
                        clsComplex c = v;
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        // The phases add while the amplitude comes from the vortex alone, so LCA
                        // and SA act only on the vortex part.
                        ph[j, i] = c.Phase+b.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        public void LoadBesselBeam(double diameter, double alpha, double gamma)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = BesselBeam(point, diameter, lambda[k], alpha, gamma);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates pupil function of a zoned phase profile
        /// </summary>
        /// <param name="p1">Phase in radianss in the zone</param>
        /// <param name="p2">Phase in radians in the zone</param>
        /// <param name="q">Phase shift factor of the shifted zone</param>
        /// <param name="w">Relative width of the transition</param>
        /// <param name="diameter">Maximum diameter of the pupil</param>
        public void LoadLawu1(double p1, double p2, double q, double w, double diameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Lawu1(point, diameter, lambda[k],p1, p2, q, w);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates pupil function in an array with the BinaryMask statement
        /// </summary>
        /// <param name="diameters"></param>
        /// <param name="opls_nm"></param>
        public void LoadBinaryMask(double[] diameters, double[] opls)
        {
            amplitude.Clear();
            phase.Clear();

            // The last diameter sets the aperture, so diameters must be ascending. This method and
            // the mask variants below never apply SA.
            pupilDiameter = diameters[diameters.Length-1];
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = BinaryMask(point, diameters, opls, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates pupil function of an arbitary surface based upon a polynomial with even powers
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="b"></param>
        public void LoadPolynomialMask(double diameter, double[] b) 
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = PolynomialMask(point, diameter, b, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates a pupil function using a specific surface profile for an induced aperture
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="P"></param>
        /// <param name="R"></param>
        public void LoadInducedAperture(double diameter, double P, double R)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = InducedAperture(point,diameter, P, R, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data for a full aperture diffractive lens (such as Acri.Lisa)
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength">Add power in 1/add power meters</param>
        /// <param name="stepHeight">Zone step height height in microns</param>
        public void LoadFullApertureDiffractive(double diameter, double designWavelength_nm, double focalLength, double stepHeight)
        {
            double[] steps = new double[] { stepHeight };
            LoadFullApertureDiffractive(diameter, designWavelength_nm, focalLength, steps, steps);
        }

        /// <summary>
        /// Generates the pupil function data for a full aperture diffractive lens (such as Acri.Lisa)
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength">Add power in 1/add power meters</param>
        /// <param name="stepHeight">Zone step height height in microns</param>
        public void LoadFullApertureDiffractive(double diameter, double designWavelength_nm, double focalLength, double[] stepHeight)
        {
            LoadFullApertureDiffractive(diameter, designWavelength_nm, focalLength, stepHeight, stepHeight);
        }

        /// <summary>
        /// Generates the pupil function data for a full aperture diffractive lens (such as Acri.Lisa)
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength">Add power in 1/add power meters</param>
        /// <param name="stepHeight">Zone step height height in microns</param>
        /// <param name="stepHeight2">Second step in the step height after reducing by approxiately 1/4</param>
        public void LoadFullApertureDiffractive(double diameter, double designWavelength_nm, double focalLength, double[] stepHeight, double[] stepHeight2)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i,k);
                        clsComplex c = FullApertureDiffractive(point, diameter, designWavelength_nm, focalLength, stepHeight, stepHeight2, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data for a partial aperture diffractive lens (such as TecnisMF)
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength">Add power in 1/add power meters</param>
        /// <param name="stepHeight">Zone step height height in microns</param>
        /// <param name="nrings">Number of rings in the partial aperture design (7 for TecnisMF)</param>
        public void LoadPartialApertureDiffractive(double diameter, double designWavelength_nm, double focalLength, double stepHeight, int nrings)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = PartialApertureDiffractive(point, diameter, designWavelength_nm, focalLength, stepHeight, lambda[k], nrings);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function data for a full aperture diffractive lens with an aperture stop at a smaller 
        /// diameter (such as in 1/3 bridge collar lenses)
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength">Add power in 1/add power meters</param>
        /// <param name="stepHeight">Zone step height height in microns</param>
        /// <param name="stepHeight2">Second step in the step height after reducing by approxiately 1/4</param>
        /// <param name="stopDiameter">Aperture stop used in the 1/3 lens, or for extra depth of focus, typically diameter is 
        /// smaller than the optical zone due to the bridge collar.</param>
        public void LoadFullApertureDiffractive(double diameter, double designWavelength_nm, double focalLength, double[] stepHeight, double[] stepHeight2, double stopDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = FullApertureDiffractive(point, diameter, designWavelength_nm, focalLength, stepHeight, stepHeight2, lambda[k],stopDiameter);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generate the full aperture pupil function data for a ReStor25 IOL
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the evaluation window in mm</param>
        public void LoadReStor25Diffractive(double pupilDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = ReStor25Diffractive(point, pupilDiameter, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generate the full aperture pupil function data for a Symfony IOL based on the September 6, 2011 patent
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the evaluation window in mm</param>
        public void LoadSymfony(double pupilDiameter)
        {
            amplitude.Clear();
            phase.Clear();

            this.pupilDiameter = pupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        clsComplex c = Symfony(point, pupilDiameter, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        //Convenience functions
        public void LoadReStor3Diffractive(double pupilDiameter)
        {
            LoadReStorDiffractive(pupilDiameter, 550, 333.333, 3);
        }
        public void LoadReStor3Diffractive(double diameter, double designWavelength_nm, double focalLength)
        {
            LoadReStorDiffractive(diameter, designWavelength_nm, focalLength, 3);
        }
        public void LoadReStor4Diffractive(double diameter, double designWavelength_nm, double focalLength)
        {
            LoadReStorDiffractive(diameter, designWavelength_nm, focalLength, 4);
        }

        private void LoadReStorDiffractive(double diameter, double designWavelength_nm, double focalLength, double addPower)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = diameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i,k);
                        // Radius is scaled by 0.9 before the ReStor surface is evaluated. The
                        // aperture test inside it and AddLCA/AddSA also see the reduced radius.
                        point.R *= 0.9;
                        clsComplex c = ReStorDiffractive(point, diameter, designWavelength_nm, focalLength, addPower, lambda[k]);
                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        if (useSA != 0) c = AddSA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function of an annular ring pupil with a region of
        /// altered transmission and phase shift
        /// </summary>
        /// <param name="currentPupilDiameter">Diameter of the pupil function array</param>
        /// <param name="zfit">Zernike fit to the change in phase across the radius</param>
        /// <param name="innerRadius">Inner radius of the changed transmission zone</param>
        /// <param name="outerRadius">Outer radius of the changed transmission zone</param>
        /// <param name="transmission">Transmission of the changed zone</param>
        /// <returns>An array of complex number containing amplitude and phase data for the annulus</returns>
        public void LoadAnnulus(double currentPupilDiameter, clsZernike zfit, double innerRadius, double outerRadius,
                         double transmission)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = currentPupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        double r = point.R;
                        double magn = 0.0;
                        double grad = 0.0;

                        if (r <= (0.5 * pupilDiameter))
                        {
                            // Transmission changes only in the annulus innerRadius < r <=
                            // outerRadius, and is clamped to [0, 1].
                            if ((r <= innerRadius) || (r > outerRadius)) magn = 1.0;
                            else
                            {
                                magn = transmission;
                                magn = Math.Min(1.0, magn);
                                magn = Math.Max(0.0, magn);
                            }
                            grad = 2E6 * Math.PI / lambda[k] * zfit.GetSag(point); //in microns
                        }
                        clsComplex c = new clsComplex(magn, grad, ComplexType.polar);

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;

                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function of a pupil function of a variety of rings with a region of
        /// altered transmission and phase shift
        /// </summary>
        /// <param name="currentPupilDiameter">Diameter of the pupil function array</param>
        /// <param name="ODs">Array of diameters (mm) of the rings</param>
        /// <param name="transmissions">Array of transmission values for the rings when complemented to the original</param>
        /// <returns>An array of complex number containing amplitude and phase data for the annulus</returns>
        public void LoadTransmissionRings(double currentPupilDiameter, clsZernike zfit, double[] ODs, 
                                            double[] transmissions)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = currentPupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        double r = point.R;
                        double magn = 0.0;
                        double grad = 0.0;

                        if (r <= (0.5 * pupilDiameter))
                        {
                            magn = 1;

                            // Rings are checked in order. Ring d covers [ODs[d-1]/2, ODs[d]/2),
                            // and outside all rings the transmission stays 1.
                            for (int d = 0; d < ODs.Length; d++)
                            {
                                double rstart = 0.0;
                                if (d>0) rstart = 0.5*ODs[d-1];
                                if ((r >= rstart) && (r < 0.5 * ODs[d]))
                                {
                                    magn = transmissions[d];
                                    magn = Math.Min(1.0, magn);
                                    magn = Math.Max(0.0, magn);
                                }
                            }
                            grad = 2E6 * Math.PI / lambda[k] * zfit.GetSag(point); //in microns
                        }
                        clsComplex c = new clsComplex(magn, grad, ComplexType.polar);

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;

                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function of a circular pupil with a phase error given by a Zernike fit
        /// </summary>
        /// <param name="currentPupilDiameter">Diameter of the pupil function array</param>
        /// <param name="zfit">Zernike fit to the phase error across the pupil</param>
        public void LoadZernikeError(double currentPupilDiameter, clsZernike zfit)
        {

            amplitude.Clear();
            phase.Clear();

            pupilDiameter = currentPupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        double r = point.R;
                        double magn = 0.0;
                        double grad = 0.0;

                        if (r <= (0.5 * pupilDiameter))
                        {
                            magn = 1.0;
                            grad = 2E6 * Math.PI / lambda[k] * zfit.GetSag(point); //in microns
                        }
                        clsComplex c = new clsComplex(magn, grad, ComplexType.polar);

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                // This extremum is computed but not used.
                clsExtremum ext = new clsExtremum(ph);
                amplitude.Add(amp);  
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Generates the pupil function of a spot of added correction due to a technology lens surface based on 
        /// the phase values of a radial Zernike fit.
        /// </summary>
        /// <param name="currentPupilDiameter">Diameter of the pupil function array in mm</param>
        /// <param name="an0">Zernike coefficients of the radial function</param>
        /// <param name="maxr">Maximum radial extent of the surface labeled as a technology lens</param>
        /// <returns>An array of complex number containing amplitude and phase data the surface</returns>
        public void LoadZernikeRadialError(double currentPupilDiameter, double[] an0, double maxr)
        {
            amplitude.Clear();
            phase.Clear();

            pupilDiameter = currentPupilDiameter;
            for (int k = 0; k < lambda.Count; k++)
            {
                double[,] amp = new double[N, N];
                double[,] ph = new double[N, N];

                for (int i = 0; i < N; i++)
                {
                    for (int j = 0; j < N; j++)
                    {
                        clsPolarPoint2D point = GetPolarCoordinate(j, i, k);
                        double r = point.R;
                        double magn = 0.0;
                        double grad = 0.0;

                        if (r <= (0.5 * pupilDiameter))
                        {
                            magn = 1.0;
                            // The radius is normalised to maxr, which must be non-zero.
                            grad = 2E6 * Math.PI / lambda[k] * clsZernike.GetSagRadial(r / maxr, an0); //in microns
                        }
                        clsComplex c = new clsComplex(magn, grad, ComplexType.polar);

                        if (useLCA) c = AddLCA(c, point, lambda[k]);
                        amp[j, i] = c.Magnitude;
                        ph[j, i] = c.Phase;
                    }
                }
                amplitude.Add(amp);
                phase.Add(ph);
            }
        }

        /// <summary>
        /// Adds the LCA defocus, W20 from lca times r^2, as phase inside the pupil. This needs the
        /// LCA constructor, because lca is null otherwise.
        /// </summary>
        private clsComplex AddLCA(clsComplex field, clsPolarPoint2D point, double wavelength_nm)
        {
            double r = point.R;
            double magn = field.Magnitude;
            double grad = field.Phase;

            if (r <= (0.5 * pupilDiameter))
            {
                double lca = this.lca.GetW20(wavelength_nm);
                // Example: W20 = 0.001 at r = 2 mm and 550 nm gives 2E6*pi/550*0.004 = 45.7 rad.
                grad += 2E6 * Math.PI / wavelength_nm * lca * r * r; //in microns
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex AddSA(clsComplex field, clsPolarPoint2D point, double wavelength_nm)
        {
            double r = point.R;
            double magn = field.Magnitude;
            double grad = field.Phase;

            if (r <= (0.5 * pupilDiameter))
            {
                // Zernike Z(4,0) leading term 6*sqrt(5)*rho^4, normalised to a 3 mm radius
                // whatever the pupil size. The lower-order parts of Z(4,0) are omitted.
                double z40 = 6 * Math.Sqrt(5) * useSA;
                double rrel = r / 3.0;
                grad += 2E6 * Math.PI / wavelength_nm * z40 * Math.Pow(rrel, 4); //in microns
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

         /// <summary>
        /// Generates a circular pupil with a diameter specified, based on *.m code
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <returns>Complex number including amplitude and phase data.</returns>
        public clsComplex CircularPupil(clsPolarPoint2D point, double diameter)
        {
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            if (r <= (0.5 * diameter))
            {
                magn = 1;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a uniform array of squares, based on *.m code
        /// </summary>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="width">Width (mm) of the squares in the array</param>
        /// <param name="spacing">Center to center distance (mm) between squares in the array</param>
        /// <returns>Complex number including amplitude and phase data.</returns>
        public clsComplex UniformSquares(clsPolarPoint2D point, double diameter, int width, int spacing)
        {
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            if (r <= (0.5 * diameter))
            {
                magn = 1;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a complex matrix of the BinaryMask features.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameters"></param>
        /// <param name="opls_nm"></param>
        /// <param name="currentWavlength"></param>
        /// <returns></returns>
        private clsComplex BinaryMask(clsPolarPoint2D point, double[] diameters, double[] opls_nm, double currentWavlength)
        {
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;
            int num = diameters.Length;
            // Fully transmitting out to the last diameter. The phase is constant within each ring.
            if (r <= (0.5 * diameters[num-1]))
            {
                magn = 1;
            }
            for (int i=0; i<num; i++)
            {
                double rmin = 0;
                if (i > 0) rmin = 0.5*diameters[i - 1];
                double rmax = 0.5 * diameters[i];
                if (r >= rmin && r < rmax)
                {
                    // Phase per ring from an optical path in nm over a wavelength in nm. For
                    // example, 275 nm at 550 nm gives pi.
                    grad = 2 * Math.PI * opls_nm[i] / currentWavlength; //in microns
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a surface with arbitrary radial dependence
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="b"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private clsComplex PolynomialMask(clsPolarPoint2D point, double diameter, double[] b, double p)
        {
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;
            if (r <= (0.5 * diameter))
            {
                magn = 1;

                //input in mm, output in mm
                for (int i = 0; i < b.Length; i++)
                {
                    // Powers start at rho^2 over the normalised radius. The coefficients are used
                    // as phase directly, since wavelength p is not applied.
                    grad += b[i] * Math.Pow(r/(0.5*diameter), i+2);
                }                
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a pupil function data array and phase from a generalized sag of any axial lens element surface
        /// using a method of interpolating between grid values in the polar grid
        /// </summary>
        /// <param name="point">Current point in the polar pupil function array</param>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="lambda">Current wavelength in mm</param>
        /// <param name="sag">2d matrix of sag (surface height) data in  the pupil plane</param>
        /// <param name="dr">Radial distance between points in the polar array in mm</param>
        /// <param name="dq">Angluar distance between grid poionts in the polar array</param>
        /// <returns>Complex number containing the amplitude and phase data</returns>
        private clsComplex InterpMoorePolar(clsPolarPoint2D point, double diameter, double lambda, double[,] sag, double dr, double dq)
        {
            double r = point.R;
            double t = point.Theta;

            double magn = 0.0;
            double grad = 0.0;

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                // The radial index into sag is taken from the point radius. r / dr must stay below
                // 400 so jupper fits in the 401 columns.
                int jlower = (int)Math.Floor(r / dr);
                int jupper = jlower + 1;

                // Atan2 gives -pi..pi, so negative angles produce negative indices, which are
                // wrapped by adding 360. dq is one degree in radians. A value of 359 makes iupper
                // 360, past the table.
                int ilower = (int)Math.Floor(t / dq);
                int iupper = ilower + 1;
                if (ilower < 0) ilower += 360;
                if (iupper < 0) iupper += 360;

                double n_acryl = 1.4906;

               double t1 = (r / dr - jlower) / (jupper - jlower);
               double t2 = (t / dq - ilower) / (iupper - ilower);
               // The fraction for negative angles is recomputed after the shift into the 0..2pi
               // range.
               if (t < 0) t2 = ((t + 2 * Math.PI) / dq - ilower) / (iupper - ilower);

               double d = sag[ilower, jlower];

               // Triangle interpolation within a cell: the diagonal splits it, and t2 > t1 picks
               // which corner pair supplies the slope.
               if (t2 > t1)
                   d += t2 * (sag[iupper, jlower] - sag[ilower, jlower]) +
                       t1 * (sag[iupper, jupper] - sag[iupper, jlower]);
               else
                   d += t1 * (sag[ilower, jupper] - sag[ilower, jlower]) +
                       t2 * (sag[iupper, jupper] - sag[ilower, jupper]);

                // Sag in mm is scaled by the index step of 1.4906 minus 1 to give optical path,
                // with negative sign.
                grad = -2E6 * Math.PI / lambda * (n_acryl - 1) * d;
                
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex InducedAperture(clsPolarPoint2D point, double diameter, double P, double R, double currentWavlength)
        {
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double c = 1 / R;
            // Chosen so the curve S = b*(P^(cr) + P^(-cr)) - 2b starts at 0 on axis with curvature
            // c. P must be positive and not 1, or log(P) is zero.
            double b = 0.5 / (c * Math.Pow(Math.Log(P), 2)); //coefficient for each of the exponential functions
            double a = -2 * b;

            if (r <= (0.5 * diameter))
            {
                magn = 1;
                double S = b * Math.Pow(P, (c*r)) + b * Math.Pow(P, (-c*r)) + a; //ranges from 0 to 2*a mm

                //SPH_DF in mm relative to the design wavelength
                double DFSPH_DF = R - Math.Sqrt(R * R - r * r); //mm

                grad = 2.0 * Math.PI / (currentWavlength) * (S-DFSPH_DF)*1E6; //points in microns
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex AMOArray(clsPolarPoint2D point, double diameter, double currentWavelength)
        {
            //Inputs in mm
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double design_wavelength = 550; // in nanometers
            double add_power = 3.5; //in diopters
            // The values are diameters despite the name. Each is halved before it is compared with
            // r.
            double[] zoneRadii = new double[5];
            zoneRadii[0] = 2.10; //diameter in mm
            zoneRadii[1] = 3.40; //diameter in mm
            zoneRadii[2] = 3.90; //diameter in mm
            zoneRadii[3] = 4.60; //diameter in mm
            zoneRadii[4] = 6.0; //diameter in mm

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                double R = 1000.0 / add_power; //mm

                if ((r <= 0.5 * zoneRadii[0]) || (r > 0.5 * diameter)) //outside extremes
                {
                    grad = 0;
                }
                else
                {
                    double B = 0;
                    // Zones are taken in pairs: (a0, a1] follows a sphere of radius Q, and (a1,
                    // a2] holds the accumulated step B flat. B carries the sag offset so adjacent
                    // zones join.
                    for (int i = 0; i < (zoneRadii.Length - 2); i += 2)
                    {
                        double a0 = 0.5 * zoneRadii[i];
                        double a1 = 0.5 * zoneRadii[i + 1];
                        double a2 = 0.5 * zoneRadii[i + 2];
                        // Q is chosen so the sphere passes through the current offset at a0. The
                        // phase divides mm by the wavelength converted from nm, 1e-6 * lambda.
                        double Q = Math.Sqrt((R - B) * (R - B) + a0 * a0);

                        if ((r > a0) && (r <= a1))
                        {
                            grad = 2 * Math.PI * (-Math.Sqrt(Q * Q - r * r) + Math.Sqrt(Q * Q - a0 * a0) + B) / (0.000001 * currentWavelength);
                        }
                        B = -Math.Sqrt(Q * Q - a1 * a1) + Math.Sqrt(Q * Q - a0 * a0) + B;
                        if ((r > a1) && (r <= a2))
                        {
                            grad = 2 * Math.PI * B / (0.000001 * currentWavelength);
                        }                        
                    }
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex ReZoom(clsPolarPoint2D point, double diameter, double currentWavelength)
        {
            //Inputs in mm
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double design_wavelength = 550; // in nanometers
            double add_power = 3.5; //in diopters
            double[] zoneRadii = new double[7];
            zoneRadii[0] = 2.25; //diameter in mm
            zoneRadii[1] = 3.50; //diameter in mm
            zoneRadii[2] = 4.40; //diameter in mm
            zoneRadii[3] = 4.70; //diameter in mm
            zoneRadii[4] = 4.90; //diameter in mm
            zoneRadii[5] = 5.10; //diameter in mm
            zoneRadii[6] = 6.0; //diameter in mm

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                double R = 1000.0 / add_power; //mm

                if ((r <= 0.5 * zoneRadii[0]) || (r > 0.5 * diameter)) //outside extremes
                {
                    grad = 0;
                }
                else
                {
                    double B = 0;
                    for (int i = 0; i < (zoneRadii.Length - 2); i += 2)
                    {
                        double a0 = 0.5 * zoneRadii[i];
                        double a1 = 0.5 * zoneRadii[i + 1];
                        double a2 = 0.5 * zoneRadii[i + 2];
                        double Q = Math.Sqrt((R - B) * (R - B) + a0 * a0);

                        if ((r > a0) && (r <= a1))
                        {
                            grad = 2 * Math.PI * (-Math.Sqrt(Q * Q - r * r) + Math.Sqrt(Q * Q - a0 * a0) + B) / (0.000001 * currentWavelength);
                        }
                        B = -Math.Sqrt(Q * Q - a1 * a1) + Math.Sqrt(Q * Q - a0 * a0) + B;
                        if ((r > a1) && (r <= a2))
                        {
                            grad = 2 * Math.PI * B / (0.000001 * currentWavelength);
                        }
                    }
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex Bifocal(clsPolarPoint2D point, double diameter, double currentWavelength, double addPower_D, double addDiameter)
        {
            double n_acryl = 1.449;
            double DFSPH_DF = 8.0; //mm
            
            double r = point.R; //in mm
            double R = 0.5 * addDiameter;
            
            double magn = 0.0;
            double grad = 0.0;
            if (r <= (0.5 * diameter))
            {
                magn = 1;

                // Total power of the front surface plus the add. Q is the radius that gives it at
                // this refractive index, 1000*(n-1)/D in mm.
                double DF = 1000 * (n_acryl - 1.0) / DFSPH_DF + addPower_D;
                double Q = 1000 * (n_acryl - 1.0) / DF; //radius of blend curve for add power

                // Offset that makes the add sag meet the base sphere at radius R, so the phase is
                // continuous at the add edge.
                double B = Q - Math.Sqrt(Q * Q - R * R) - DFSPH_DF + Math.Sqrt(DFSPH_DF * DFSPH_DF - R * R); //saggital height of add power at radial distance R

                if (r < R)
                {
                    //actual add power
                    double DFSPH = DFSPH_DF - Math.Sqrt(DFSPH_DF * DFSPH_DF - r * r);
                    double DFADD = Q - Math.Sqrt(Q * Q - r * r) - B;
                    double DFSUBADD = (n_acryl - 1.0) * (DFSPH - DFADD); //diopters
                    grad = -2 * Math.PI * DFSUBADD / (0.000001 * currentWavelength);
                }

            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex RingBifocal(clsPolarPoint2D point, double diameter, double currentWavelength, 
                        double addPower_D, double addDiameter, double ringWidth)
        {
            double n_acryl = 1.449;
            double DFSPH_DF = 8.0; //mm

            double r = point.R; //in mm
            double R = 0.5 * addDiameter;
            double R1 = R + ringWidth;

            double magn = 0.0;
            double grad = 0.0;
            if (r <= (0.5 * diameter))
            {
                magn = 1;

                double DF = 1000 * (n_acryl - 1.0) / DFSPH_DF + addPower_D;
                double Q = 1000 * (n_acryl - 1.0) / DF; //radius of blend curve for add power

                double B = Q - Math.Sqrt(Q * Q - R * R) - DFSPH_DF + Math.Sqrt(DFSPH_DF * DFSPH_DF - R * R); //saggital height of add power at radial distance R

                if ((r >= R) && (r < R1))
                {
                    //actual add power
                    double DFSPH = DFSPH_DF - Math.Sqrt(DFSPH_DF * DFSPH_DF - r * r);
                    double DFADD = Q - Math.Sqrt(Q * Q - r * r) - B;
                    double DFSUBADD = (n_acryl - 1.0) * (DFSPH - DFADD); //diopters
                    grad = -2 * Math.PI * DFSUBADD / (0.000001 * currentWavelength);
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a blended multifocal surface with uniformly varying add power radially
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength"></param>
        /// <param name="addPower_D"></param>
        /// <param name="addDiameter"></param>
        /// <returns></returns>
        private clsComplex BlendedMultifocal(clsPolarPoint2D point, double diameter, double currentWavelength, double addPower_D, double addDiameter)
        {
            double n_acryl = 1.449;
            double DFSPH_DF = 8.0; //mm

            double r = point.R; //in mm
            double R = 0.5 * addDiameter;

            double magn = 0.0;
            double grad = 0.0;
            if (r <= (0.5 * diameter))
            {
                magn = 1;

                double DF = 1000 * (n_acryl - 1.0) / DFSPH_DF + addPower_D;
                double Q = 1000 * (n_acryl - 1.0) / DF; //radius of blend curve for add power
                // Conic-like factor that blends the add curve into the base at R. R = 0 divides by
                // zero.
                double A = (Q*Q-DFSPH_DF*DFSPH_DF)/(R*R); //relative focal length coefficient
                double B = ((Q + A * Math.Sqrt(DFSPH_DF * DFSPH_DF - R * R)) / (A + 1)) - DFSPH_DF; //saggital height of add power at radial distance R

                if (r < R)
                {
                    //actual add power
                    double DFSPH = DFSPH_DF - Math.Sqrt(DFSPH_DF * DFSPH_DF - r * r);
                    double DFADD = (Q - Math.Sqrt(Q * Q - (A + 1) * r * r)) / (A + 1) - B;
                    double DFSUBADD = (n_acryl - 1.0) * (DFSPH - DFADD); //diopters
                    grad = -2 * Math.PI * DFSUBADD / (0.000001 * currentWavelength);
                }

            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates pupil function data of an odd polynomial asphere.  This surface has symmetry about 
        /// the center point.
        /// </summary>
        /// <param name="point">Current point in the polar pupil function array</param>
        /// <param name="wavelength">Current wavelength in millimeters</param>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="acoef">Radial only coefficients of the odd polynomial surface</param>
        /// <returns>Complex number containing the amplitude and phase data</returns>
        private clsComplex OddAsphere(clsPolarPoint2D point, double diameter, double currentWavelength, double[] acoef)
        {
            double r = point.R;
          
            double magn = 0.0;
            double grad = 0.0;

            //pupil function is defined in mm
            if (r <= (0.5 * diameter))
            {
                magn = 1;
                double rtotal = 0.0;
                double rvar = 1.0;
                for (int j = 0; j < acoef.Length; j++)
                {
                    // Powers start at r^1, so acoef[0] is the linear term.
                    rvar = rvar * r; 
                    rtotal += acoef[j] * rvar;
                }
                grad = 2 * Math.PI * rtotal / (0.000001 * currentWavelength);
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates the pupil function array for the AMO Panf PhysIOL sector design.
        /// </summary>
        /// <param name="point">Current polar coordinate being mapped</param>
        /// <param name="diameter">Diameter of the entire pupil function data array.</param>
        /// <param name="currentWavelength">Current wavelength in millimeters</param>
        /// / <param name="addPower">Maximum center add power</param>
        /// <param name="Transitions">Angles in degrees, center to center disttance between add and distance, multiple with same center</param>
        /// <param name="xDecenter">X decenter of the far distanace sector in mm</param>
        /// <param name="yDecenter">Y decenter of the far distantace sector in mm</param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        private clsComplex Sector(clsPolarPoint2D point, double diameter, double currentWavelength, 
            double addPower, double[] transitions, double xdecenter, double ydecenter, ref int type)
        {
            double r = point.R; //mm
            double theta = point.Theta; //radians
            if (theta < 0)
                theta += 2 * Math.PI;

            //allow for the possibilility that the transition angle may exceed 360 in order to make it
            //easier to represent the sector design based on the Euclidean intersection of two intersecting
            //circles, separated by dxintra
            bool exceedsFullAngle = false;
            for (int i = 0; i < transitions.Length; i++)
            {
                if (transitions[i] > 360)
                {
                    exceedsFullAngle = true;
                }
            }

            double magn = 0.0;
            double grad = 0.0;

            // Exactly four transition angles are expected. More than four overflows this array,
            // and fewer leaves the rest at 0 rad.
            double[] trans = new double[4];
            for (int i = 0; i < transitions.Length; i++)
            {
                trans[i] = transitions[i] * Math.PI / 180;
            }

            if (r <= (0.5 * diameter))
            {
                type = 0;
                magn = 1;
                double R = 1000.0 / addPower; //mm

                //recenter around new origin 
                double X = r*Math.Cos(theta) - xdecenter;
                double Y = r*Math.Sin(theta) - ydecenter; 
                double r1 = Math.Sqrt(X*X + Y*Y);
                double theta1 = Math.Atan2(Y,X);
                if (theta1 < 0)
                    theta1 += 2 * Math.PI;
                // When any transition exceeds 360, angles in the first half turn are lifted by 2pi
                // so a sector can wrap past zero.
                if (exceedsFullAngle && ((theta1 >= 0) && (theta1 < Math.PI)))
                    theta1 += 2 * Math.PI;

                // Paraxial add-power phase r1^2/(2R) in mm, taken about the decentred origin.
                double addPhase = 2 * Math.PI * (0.5 * r1 * r1 / R) / (0.000001 * currentWavelength);

                double dx = 0;

                if (theta1 >= trans[0] && theta1 < trans[1])
                {
                    // Sin^2 ramp from 0 to 1 across trans[0]..trans[1], then a cos^2 fall across
                    // trans[2]..trans[3]. Type records which region the point fell in.
                    dx = Math.Sin(Math.PI / 2.0 * (theta1 - trans[0]) / (trans[1] - trans[0]));
                    dx *= dx;
                    grad = addPhase * dx;
                    type = 1;
                }
                if (theta1 >= trans[1] && theta1 < trans[2])
                {
                    dx = 1.0;
                    grad = addPhase;
                    type = 2;
                }
                if (theta1 >= trans[2] && theta1 < trans[3])
                {
                    dx = System.Math.Cos(Math.PI / 2.0 * (theta1 - trans[2]) / (trans[3] - trans[2]));
                    dx *= dx;
                    grad = addPhase * dx;
                    type = 1;
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex Cathey1(clsPolarPoint2D point, double diameter, double currentWavelength, double defocusOffset)
        {
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;

            //define the list of data 
            List<clsPoint2D> frg = new List<clsPoint2D>();

            //automatically accounts for the radial power of the base surface, e.r., using x values in mm
            //units so that multiplying by the microns to the Diopter conversion gives meters

            frg.Add(new clsPoint2D(0.128947368, -1.157480315)); 
            frg.Add(new clsPoint2D(0.257236842, -0.340551181)); //multiply by iPupil diameter so these curves are dimensionless
            frg.Add(new clsPoint2D(0.376315789, 1.346456693));
            frg.Add(new clsPoint2D(0.503947368, 2.927165354));
            frg.Add(new clsPoint2D(0.633552632, 4.013779528));
            frg.Add(new clsPoint2D(0.748026316, 3.606299213));
            frg.Add(new clsPoint2D(0.875, 2.429133858));
            frg.Add(new clsPoint2D(1.010526316, 0.816929134));
            frg.Add(new clsPoint2D(1.125657895, -0.643700787));
            frg.Add(new clsPoint2D(1.257236842, -1.722440945));
            frg.Add(new clsPoint2D(1.388157895, -2.407480315));
            frg.Add(new clsPoint2D(1.513157895, -2.531496063));

            if (r <= (0.5 * diameter))
            {
                magn = 1;
                double rold = 0.0;
                // Piecewise-constant phase: the Y of the first breakpoint X above r. Radii beyond
                // the last X get no step, only the focus term.
                for (int i = 0; i < frg.Count; i++)
                {
                    double rnew = frg[i].X;
                    if ((r >= rold) && (r < rnew))
                    {
                        // Y is divided by 0.001 * lambda, so Y is taken in microns of path.
                        grad = 2 * Math.PI * frg[i].Y / (0.001 * currentWavelength);
                        i = frg.Count;
                    }
                    else
                        rold = rnew;
                }
                //add an over-all focus
                double sph_eq = -1.0 * defocusOffset;
                // Half the power in diopters as a sag coefficient: 0.5E-3 * D * r^2 in mm. For
                // example, 1 D at r = 1 mm gives 0.0005 mm.
                sph_eq = sph_eq * 0.5E-3; //microns diopters to meters diopters 
                grad += 2E6 * Math.PI / currentWavelength * sph_eq * r * r;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates pupil function data for a series of radial phase steps
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength"></param>
        /// <param name="acoefs">Step heights of the zones</param>
        /// <returns></returns>
        private clsComplex Step(clsPolarPoint2D point, double diameter, double currentWavelength, double[] acoefs)
        {
            double W = 3; //maximum diameter of the series of steps
            int m = acoefs.Length;
            int numActive = 0;
            // Finds the last non-zero coefficient. Steps beyond it are dropped. All zeros leave
            // numActive at 0, and Wn becomes infinite.
            for (int i = m - 1; i >= 0; i--)
            {
                if (acoefs[i] != 0)
                {
                    numActive = i + 1;
                    i = -1;
                }
            }

            double r = point.R; //in mm
            double magn = 0.0;
            double grad = 0.0;
            // Equal-width zones over radius W/2 = 1.5. For example, 3 active steps give edges at
            // 0.5, 1.0 and 1.5.
            double Wn = 0.5 * W/numActive;

            List<clsPoint2D> ls = new List<clsPoint2D>();
            for (int i = 0; i < numActive; i++)
            {
                ls.Add(new clsPoint2D((i+1)*Wn,acoefs[i]));
            }

            if (r <= (0.5 * diameter))
            {
                magn = 1;
                double rold = 0.0;
                for (int i = 0; i < ls.Count; i++)
                {
                    double rnew = ls[i].X;
                    if ((r >= rold) && (r < rnew))
                    {
                        grad = 2 * Math.PI * ls[i].Y / (0.001 * currentWavelength);
                        i = ls.Count;
                    }
                    else
                        rold = rnew;
                }
            }

               return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex XCeed(clsPolarPoint2D point, double diameter, double currentWavelength, double relativePhase)
        {
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;
            
            if (r <= (0.5 * diameter))
            {
                magn = 1;

                //diffractive steps
                double rmin = 0.43, rmax=0.732;
                // Three fixed rings carry a constant phase step of relativePhase * 2pi. Outside
                // them the phase is zero.
                if ((r >= rmin) && (r < rmax))
                {
                    grad = relativePhase *2*Math.PI;
                }
                rmin = 0.967;
                rmax = 1.104;
                if ((r >= rmin) && (r < rmax))
                {
                    grad = relativePhase * 2 * Math.PI;
                }
                rmin = 1.327;
                rmax = 1.5;
                if ((r >= rmin) && (r < rmax))
                {
                    grad = relativePhase * 2 * Math.PI;
                }
                double sph_eq = 0; //microns diopters to meters diopters 
                grad += 2E6 * Math.PI / currentWavelength * sph_eq * r * r;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex LightSword(clsPolarPoint2D point, double diameter, double currentWavelength, double addPower)
        {
            double r = point.R; //in mm
            double t = point.Theta;
            // Shifts the angle to 0..2pi, so the power rises linearly with angle from 0 to
            // addPower over one turn.
            t += Math.PI;
            double magn = 0.0;
            double grad = 0.0;

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                double power_div_d = 0.0005 * addPower * t / (2 * Math.PI);
                grad += 2E6 * Math.PI / currentWavelength * power_div_d * r * r;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates pupil function data for a simulated Hal Demo IOL.  Base surface has not been removed
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength"></param>
        /// <param name="A">Length of one side of the square progressive region.</param>
        /// <param name="d">Far region of progressive contribution</param>
        /// <param name="L">Central region of propgressive contribution</param>
        /// <returns></returns>
        private clsComplex Peacock(clsPolarPoint2D point, double diameter, double currentWavelength, double A, double d, double L)
        {
            //The pupil function data is in mm, surface is in micrometers
            double x = point.X; //mm
            double y = point.Y; //mm
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;

            // The aperture is the square of side A, not the circle. diameter and r are not used.
            if ((x >= (-0.5 * A)) && (x <= 0.5 * A))
            {
                if ((y >= (-0.5 * A)) && (y < 0.5 * A))
                {
                    magn = 1;
                    grad = -0.5 * y * y / (L * x / A + d) - A * x / L + d * A * A / (L * L) *
                        (Math.Log(Math.Abs(L * x / A + d)) - Math.Log(d));
                    //points in microns
                    grad *= -2E6 * Math.PI / currentWavelength;
                    // The C# remainder keeps the sign of the dividend, so negative phases stay in
                    // (-2pi, 0].
                    grad = grad % (2 * Math.PI);
                }
            }

            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates single step surface from the HourGlass paper
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength"></param>
        /// <param name="addPower"></param>
        /// <returns></returns>
        private clsComplex HourGlass(clsPolarPoint2D point, double diameter, double currentWavelength, double addPower)
        {
            double d0 = currentWavelength;
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                //Layer 3 surface steps
                int m = 13;
                double Ls = 0.1;
                double[] r3 = new double[m];
                double d0mm = 0.001 * d0; //immm
                for (int i = 1; i < m; i++)
                    r3[i] = Math.Sqrt((2 * i - 1) * d0mm / (addPower - Math.Sqrt((double)i) * Ls));                

                for (int i=0; i<(m-1);i++)
                {
                    if ((r >= r3[i]) && (r < r3[i+1]))
                    {
                        double a = 0.3;
                        // Even zones get a height of 0.3 and odd zones 0.7, in waves, rising
                        // quadratically across each zone.
                        if (clsSpecialFunctions.Odd(i))
                        {
                            a = 0.7;
                        }

                        double[] coef3 = new double[2];
                        coef3[0] = a / (r3[i + 1] * r3[i + 1] - r3[i] * r3[i]);
                        coef3[1] = -r3[i] * r3[i] * coef3[0];

                        grad = (2 * Math.PI * (d0 / currentWavelength) * (coef3[0] * r * r + coef3[1]));          
                    }
                }

            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a pupil surface for the Fiala diffractive surface based on technical paper (1 of 2012)
        /// </summary>
        /// <param name="D1"></param>
        /// <param name="D2"></param>
        /// <param name="p"></param>
        private clsComplex Fiala1(clsPolarPoint2D point, double diameter, double currentWavelengthnm, 
            double D1, double D2, double p)
        {
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;
            
            double d0 = currentWavelengthnm;
            double deln = D2 - D1;
            double dz = 0.5 * (D1 + D2);
            double f = dz - 0.5 * deln / p; //equation 13

            // The number of zone edges grows with the power difference over the wavelength. For
            // example, deln = 1 at 550 nm gives ceil(8.18) = 9.
            int m2 = (int)Math.Ceiling(4500.0*deln/d0); //number of discontinuities to emulate any spectra shape
            double[] r3 = new double[m2+1];
            for (int i = 1; i <= m2; i++)
            {
                r3[i] = 0.5 * Math.Sqrt(8.0 * d0 * i / (1000.0 * deln));
            }
                
         //get phase radiuses
            double[] r4 = new double[m2];
            for (int i = 0; i < m2; i++)
            {
                // Splits each zone at an r^2-weighted fraction p between its two edges, so
                // sub-zones follow the two powers.
                r4[i] = Math.Sqrt((1-p) * r3[i + 1] * r3[i + 1] + p * r3[i] * r3[i]);
            }

            if (r <= (0.5 * diameter))
            {
                magn = 1;
                double L1 = 1000.0/dz;
                double L2 = 1000.0/f;
                double[] dl = new double[4];
                double heights = 0.0;
                // The last matching zone wins, because heights is not reset per zone and grad is
                // set on every pass.
                for (int i = 0; i < (r3.Length-1); i++)
                {
                    double r0 = r3[i];
                    double r1 = r3[i + 1];
                    double r2 = r4[i];

                    // L/|L| keeps the sphere sign for negative focal lengths.
                    dl[0] = L1 - L1 / Math.Abs(L1) * Math.Sqrt(L1 * L1 - r0 * r0);
                    dl[1] = L1 - L1 / Math.Abs(L1) * Math.Sqrt(L1 * L1 - r2 * r2);
                    dl[2] = L2 - L2 / Math.Abs(L2) * Math.Sqrt(L2 * L2 - r2 * r2);
                    dl[3] = i * 500.0E-9 * d0;

                    if ((r > r0) && (r <= r2))
                        heights = L1 - L1 / Math.Abs(L1) * Math.Sqrt(L1 * L1 - r * r) - dl[0] + dl[3];
                    if ((r > r2) && (r <= r1))
                        heights = L2 - L2 / Math.Abs(L2) * Math.Sqrt(L2 * L2 - r * r) - dl[0] + dl[1] - dl[2] + dl[3];

                    grad = 2.0 * Math.PI * heights / (0.000001 * d0);
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar); 
        }

        private clsComplex Lawu1(clsPolarPoint2D point, double diameter, double currentWavelength, 
            double p1, double p2, double q, double w)
        {
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;

            //get the default radii for 500 nm lasers

            double deln = 1.5; //in units of millimeters, not frequencies
            // Zone count over a fixed 1.5 mm span, counted from 1.
            int m2 = (int)Math.Ceiling(4500.0 * deln / currentWavelength); //countin from 1, blazed zone
            double[] r3 = new double[m2 + 1];
            for (int i = 1; i <= m2; i++)
            {
                r3[i] = 0.5 * Math.Sqrt(8.0 * currentWavelength * i / (1000.0 * deln));
            }

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                //(0<=x<=q/3), zone 1 is the phi1 linear zone
                //(x > q/3 & x <= w * q/3 + q/3), the zone 2 is the phi1 shifted zone
                //(x > w * q/3 + q/3 & x <= -q/3+1), the zone 3 is the phi2 linear zone
                //(x > -q / 3 + 1 & x <= -w * q / 3 + 2 * q / 3), the zone 4 is the phi 2
                //shifted zone
                //(x>-w*q/3 +2*q/3 & x <=1, ), the zone 5 is the phi 1 linear zone
                //the transition gap size is controlled by the w factor

                for (int i = 0; i < (r3.Length-1); i++)
                {
                    double ra = r3[i];
                    double rb = r3[i + 1];
                    double rc = ra + w*(rb - ra);
                    // Uses (rb - rc), not (rb - ra). Together with rc this splits the zone into
                    // three ranges ordered by w.
                    double rd = ra + (1 - w) * (rb - rc);
                    double x = (r-ra) / (rb - ra);

                    //corrected z1 only to remove the -pi for negative slopes
                    if ((r >= ra) && (r < rc))
                    {
                        grad = p1 * x;//definition of piecewise function inverted
                    }
                    if ((r >= rc) && (r < rd))
                    {
                        grad = p2 * (x - 0.5) - q * Math.PI;
                    }
                    if ((r >= rd) && (r < rb))
                    {
                        grad = p1 * (x - 1);
                    }
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Pupil function for full aperture diffractive lenses based on Acri.LISA code
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength"></param>
        /// <param name="stepHeight">0.414 Microns at 4.5 mm diameter yields one wavelength of Sphere R-1</param>
        /// <param name="currentWavelength"></param>
        public clsComplex FullApertureDiffractive(clsPolarPoint2D point, double diameter, double designWavelength_nm,
            double focalLength, double[] stepHeight, double[] stepHeight2, double currentWavelength)
        {
            //micrometer, and pupil function input in mm
            double design_wavelength = 0.000001 * designWavelength_nm;
            double wavelength = 0.000001 * currentWavelength;
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double[] coef = new double[stepHeight.Length];
            for (int i = 0; i < stepHeight.Length; i++)
            {
                // Linear change of step height with radius. A zero step falls back to a reference
                // of 1 so there is no divide.
                if (stepHeight[i] != 0) coef[i] = (stepHeight2[i] - stepHeight[i]) / (3 * stepHeight[i]);
                else coef[i] = (stepHeight2[i] - 1) / 3;
            }

            if (r <= (0.5 * diameter))
            {
                magn = 1;
                // Zone index from the paraxial Fresnel condition r^2/(2 lambda f). lk cycles
                // through the list of step heights zone by zone.
                int mjk = (int)Math.Floor(0.5 * r * r / (design_wavelength * focalLength));
                int lk = mjk % (stepHeight.Length);
                // Sawtooth running from 0 at the zone start to -step over the zone, scaled by the
                // design over current wavelength ratio.
                grad = -2 * Math.PI * stepHeight[lk] * (coef[lk] * r + 1) * (design_wavelength / wavelength) *
                    (mjk - 0.5 * r * r / (design_wavelength * focalLength));
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Pupil function for full aperture diffractive lenses based on Acri.LISA code
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength"></param>
        /// <param name="stepHeight">0.414 Microns at 4.5 mm diameter yields one wavelength of Sphere R-1</param>
        /// <param name="stopDiamter">Used to emulate the pupil located at a different location.</param>
        /// <param name="currentWavelength"></param>
        public clsComplex FullApertureDiffractive(clsPolarPoint2D point, double diameter, double designWavelength_nm,
            double focalLength, double[] stepHeight, double[] stepHeight2, double currentWavelength, double stopDiameter)
        {
            double design_wavelength = 0.000001 * designWavelength_nm;
            double wavelength = 0.000001 * currentWavelength;
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double[] coef = new double[stepHeight.Length];
            for (int i = 0; i < stepHeight.Length; i++)
            {
                if (stepHeight[i] != 0) coef[i] = (stepHeight2[i] - stepHeight[i]) / (3 * stepHeight[i]);
                else coef[i] = (stepHeight2[i] - 1) / 3;
            }

            if (r <= (0.5 * diameter))
            {
                magn = 1;
            }
            // The diffractive profile applies only inside the stop. Between the stop and the
            // pupil, the phase stays zero with amplitude 1.
            if (r <= (0.5 * stopDiameter))
            {
                double addPower_per_mm = 1.0 / (0.001 * designWavelength_nm * focalLength); //in diopters/mm
                int mjk = (int)Math.Floor(0.5 * r * r / (design_wavelength * focalLength));
                int lk = mjk % (stepHeight.Length);
                grad = -2 * Math.PI * stepHeight[lk] * (coef[lk] * r + 1) * (design_wavelength / wavelength) *
                    (mjk - 0.5 * r * r / (design_wavelength * focalLength));
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a partial aperture diffractive pupil function in polar coordinates.
        /// </summary>
        /// <param name="point">Current point in the polar pupil function array</param>
        /// <param name="diameter">Current diameter of the observation plane (pupil diameter) mm</param>
        /// <param name="designWavelength_nm">Central design wavelength of the lens in nano meters</param>
        /// <param name="focalLength">Focal length of the add power</param>
        /// <param name="stepHeight">Difference in the phase step between zones in microns</param>
        /// <param name="nrings">Number of diffractive partial aperture rings before the lens reverts to a standard array</param>
        /// <param name="currentWavelength"></param>
        /// <returns>Complex number containing the amplitude and phase data</returns>
        public clsComplex PartialApertureDiffractive(clsPolarPoint2D point, double diameter, double designWavelength_nm, 
            double focalLength, double stepHeight, double currentWavelength, int nrings)
        {
            //micrometer, and pupil function input in mm
            double design_wavelength = 0.000001 * designWavelength_nm;
            double wavelength = 0.000001 * currentWavelength;
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            // Outer radius of nrings Fresnel zones, sqrt(2 n lambda f).
            double r7 = Math.Sqrt(2.0 * nrings * design_wavelength * focalLength);

            if (r <= (0.5 * diameter))
            {
                magn = 1;                

                if (r <= r7)
                {
                double rj2 = r*r/(2*design_wavelength*focalLength);
                double ra = Math.Sqrt(2*Math.Floor(rj2)*design_wavelength*focalLength);
                double rb = Math.Sqrt(2 * Math.Ceiling(rj2) * design_wavelength * focalLength);

                grad = 2* Math.PI*stepHeight*(design_wavelength/wavelength)*(r*r-ra*ra)/(rb*rb-ra*ra);
                // On axis, ra and rb are both 0 and the division gives NaN, so the phase is forced
                // to 0.
                if (rb == 0) grad = 0;
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a complex matrix of IxsabexTri features.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavlength"></param>
        /// <returns></returns>
        private clsComplex IxsabexTri(clsPolarPoint2D point, double diameter, double currentWavelength)
        {
            double x = point.R * Math.Cos(point.Theta);
            double y = point.R * Math.Sin(point.Theta);
            double r = point.R;
            double x0=0.0, y0=0.0;
            double r0 = Math.Sqrt((x - x0) * (x - x0) + (y - y0) * (y - y0));


            double magn = 0.0;
            double grad = 0.0;
            if (r0<=(0.5 * diameter)) //or r
            {
                magn = 1;

                double addPower = 3.25;
                double Dfocal = 0.55;
                double[] rad = new double[16];

                // Zone radii sqrt(2 i 0.55/3.25) in mm. For example, i = 1 gives 0.582.
                for (int i=0; i<16; i++)
                    rad[i] = Math.Sqrt(2.0*i*Dfocal/addPower);



                double a1, a2, b1, b2, d1, d2;
                a1 = 0.560; //main power of the hi add
                a2 = 0.560; //main power of the med add
                b1 = -0.0267; //main power of the min add
                b2 = 0.000;
                d1 = -0.1146;
                d2 = 0.2077;                

                // Zones come in triples with three phase ramps. Beyond the fifteenth edge the
                // phase stays at the last ramp's end value.
                for (int i = 0; i < 5; i++)
                {
                    if (r >= rad[i * 3] && r < rad[i * 3 + 1])
                    {
                        grad = a1 * (r * r - rad[i * 3] * rad[i * 3]) / 
                                 (rad[i * 3 + 1] * rad[i * 3 + 1] - rad[i * 3] * rad[i * 3]) + b2;
                    }
                    if (r >= rad[i * 3 + 1] && r < rad[i * 3 + 2])
                    {
                        grad = a2 * (r * r - rad[i * 3 + 1] * rad[i * 3 + 1]) / 
                                (rad[i * 3 + 2] * rad[i * 3 + 2] - rad[i * 3 + 1] * rad[i * 3 + 1]) + d1;
                    }
                    if (r >= rad[i * 3 + 2] && r < rad[i * 3 + 3])
                    {
                        grad = b1 * (r * r - rad[i * 3 + 2] * rad[i * 3 + 2]) / 
                            (rad[i * 3 + 3] * rad[i * 3 + 3] - rad[i * 3 + 2] * rad[i * 3 + 2]) + d2;
                    }
                }
                if (r >= rad[15])
                {
                    grad = b1 + d2;
                }
                grad *= 2*Math.PI;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }


        /// <summary>
        /// Generates a helical mode Laguerre-Gaussian beam. This is  representation of one of a few different optical vortex solutions.  Note tha the 
        /// polar variation due to the exp(i l theta) component is added to the file at the end so that lth order Bessel function solutions generated using
        /// the outer ring also exhibit no polar variation.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="lambda"></param>
        /// <param name="helicalCharge"></param>
        /// <returns></returns>
        private clsComplex Vortex(clsPolarPoint2D point, double diameter, double lambda, double helicalCharge)
        {

            double r = point.R;
            double t = point.Theta;
            double magn = 0.0;
            double grad = 0.0;
            double maxr = 0.5 * diameter;
            if (r <= maxr)
            {
                //exp(il phi) component of the solution
                magn = 1;
                grad = helicalCharge * t;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        private clsComplex BesselBeam(clsPolarPoint2D point, double diameter, double lambda, double alpha, double gamma)
        {

            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;
            double maxr = 0.5 * diameter;
            if (r <= maxr)
            {
                magn = Math.Exp(-alpha * r * r);
                grad = gamma * r;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates the pupil function data an array for the ReStor25 diffractive IOL.
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength"></param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        private clsComplex ReStor25Diffractive(clsPolarPoint2D point, double diameter, double currentWavelength)
        {
            //Inputs in mm
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double add_power = 2.5; //in diopters
            double exponent = 3.0; //square root of this term is the exponent on the polynomial phase curves
            double design_wavelength = 550.0; //in nanometers
            double dp = 0.513965255; //in diopters

            //Zone plate boundaries
            int p = 7;
            double[] rp = new double[p];
            for (int i = 0; i < p; i++)
            {
                // Odd zone edges sqrt((2i+1) lambda/add). For example, i = 0 gives sqrt(0.55/2.5)
                // = 0.469 mm.
                rp[i] = Math.Sqrt((2 * i + 1) * 0.001 * design_wavelength / add_power); // eqns 2 and 9
            }
      
            if (r <= (0.5 * diameter))
            {
                magn = 1;
                if (r < rp[0]) grad = 0;
                else
                {
                    for (int i = 0; i < p - 1; i++)
                    {
                        if ((r >= rp[i]) && (r < rp[i + 1]))
                        {
                            // Step heights taper as (r/r_max)^3 toward the outer zone. The sign
                            // alternates across the zone.
                            double g1 = dp * (1 - Math.Pow((rp[i] / rp[p - 1]), exponent)); //exponent 3/2 for ReStor25 13 zone design
                            double g2 = -dp * (1 - Math.Pow((rp[i + 1] / rp[p - 1]), exponent));
                            grad = g1 + ((r - rp[i]) * (r - rp[i])) * (g2 - g1) / ((rp[i + 1] - rp[i]) * (rp[i + 1] - rp[i]));
                            grad *= -Math.PI * (design_wavelength / currentWavelength);
                        }
                    }
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates the pupil function data an array for the ReStor and Symfony diffractive IOL.
        /// Assymetry in the phase profile data points of -0.1 for the symfony lacks sufficient precision
        /// to demonstrate it as these values are retrieved out to an ensemble averaged image intensity accuracy
        /// of around difference of 0.2% in the pa_mtf.
        /// </summary>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength"></param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        private clsComplex Symfony(clsPolarPoint2D point, double pupilDiameter, double currentWavelength)
        {
            //Inputs in mm
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            double addPower = 1.86; //in diopters
            double design_wavelength = 550; //in nanometers
            double[] rp = new double[10]; 
            // rp[0] stays 0, and zones sit at sqrt(2 i lambda/add).
            for (int i = 1; i < rp.Length ; i++)
            {
                rp[i] = Math.Sqrt(2 * i * 0.001 * design_wavelength / addPower);
            }

            int rlength = rp.Length;
            double g1 = -1.7;
            double g2 = -1.43;
            double g3 = -0.27;
            double g4 = -1.2;
            double g5 = -0.4;

            if (r <= (0.5 * pupilDiameter))
            {
                magn = 1;
                if ((r >= 0) && (r < rp[1]))
                {
                    grad = g1*(r*r)/(rp[1]*rp[1]);
                }

                if ((r >= rp[1]) && (r < rp[2]))
                {
                    grad = g2*(r*r-rp[1]*rp[1])/(rp[2]*rp[2] - rp[1]*rp[1]) + g3;
                }

                for (int i=2; i < (rlength-1); i++)
                {
                    if ((r >= rp[i]) && (r < rp[i + 1]))
                    {
                        grad = g4 * (r * r - rp[i] * rp[i]) / (rp[i + 1] * rp[i + 1] - rp[i] * rp[i]) + g5;
                    }
                }
                
                if (r >= rp[rlength-1])
                {
                    grad = g5;
                }
                // Phases are in waves at 550 nm, scaled to the current wavelength.
                grad *= -2 * Math.PI * (550.0/currentWavelength);

           
                //add additional base radial power which is not removed from the full aperture diffractive pupil functions

                double dx = -addPower/2000.0; //in meters
                grad += 2E6 * Math.PI / currentWavelength * dx * r * r; //points in microns, within c/N grid error

            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Returns the phase profile of a ReStor diffractive surface for a given add power, mirrored about the center.
        /// </summary>
        /// <param name="addPower">Add power of the ReStor design in diopters (3 or 4).</param>
        /// <param name="pupilDiameter">Diameter of the pupil in mm, phase outside it is zero</param>
        /// <param name="type">Horizontal or vertical cross-section</param>
        /// <returns>List of radial position and phase values</returns>
        public List<clsPoint2D> ProfileReStor34(double addPower, double pupilDiameter, pupilProfileType type)
        {
            List<clsPoint2D> half = new List<clsPoint2D>();
            List<clsPoint2D> output = new List<clsPoint2D>();
            int numPoints = 501;
            int p = 13;
            double[] rp = new double[p];
            for (int i = 1; i < p; i++)
            {
                rp[i] = Math.Sqrt((2 * i - 1) * 0.55 / addPower);
            }
            // 501 samples over a fixed 6 mm, and only the first 250 are radii from 0 to 2.988.
            double step = 6.0 / (numPoints - 1);

            if ((type == pupilProfileType.horizontalCrossSection) || (type == pupilProfileType.verticalCrossSection))
            {
                for (int i = 0; i < numPoints / 2; i++)
                {
                    double r = 0.0 + i * step;
                    double rnext = r + step;
                    if (Math.Abs(r) > rp[p - 1])
                    {
                        half.Add(new clsPoint2D(r, 0));
                    }
                    else
                    {
                        for (int z = 0; z < p - 1; z++)
                        {
                            if ((r >= rp[z]) && (r < rp[z + 1]))
                            {
                                // Zone indices up to 11 are valid only for add power 4. Other
                                // powers return zeros through GetReStorConstants.
                                double[] coef = GetReStorConstants(z, addPower);
                                double grad = -2 * Math.PI * (coef[0] * r * r + coef[1]);
                                if (r < 0.5 * pupilDiameter)
                                    half.Add(new clsPoint2D(r, grad));
                                else
                                    half.Add(new clsPoint2D(r, 0));
                            }
                            //add both sides of the step at the zone boundary
                            if ((r < rp[z + 1]) && (rnext > rp[z + 1]))
                            {
                                double[] coef = GetReStorConstants(z, addPower);
                                double grad = -2 * Math.PI * (coef[0] * rp[z + 1] * rp[z + 1] + coef[1]);
                                if (rp[z + 1] < 0.5 * pupilDiameter)
                                    half.Add(new clsPoint2D(rp[z + 1], grad));
                                else
                                    half.Add(new clsPoint2D(rp[z + 1], 0));

                                coef = GetReStorConstants(z + 1, addPower);
                                grad = -2 * Math.PI * (coef[0] * rp[z + 1] * rp[z + 1] + coef[1]);
                                if (rp[z + 1] < 0.5 * pupilDiameter)
                                    half.Add(new clsPoint2D(rp[z + 1], grad));
                                else
                                    half.Add(new clsPoint2D(rp[z + 1], 0));
                            }
                        }
                    }
                }

                //mirror the radial half about the center
                int count = half.Count;
                // The mirrored left side is written first. Index 0 is not repeated, so r = 0
                // appears once.
                for (int i = 0; i < count; i++)
                {
                    output.Add(new clsPoint2D(-half[count - 1 - i].X, half[count - 1 - i].Y));
                }
                for (int i = 1; i < count; i++)
                {
                    output.Add(new clsPoint2D(half[i].X, half[i].Y));
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the phase profile of the ReStor25 diffractive surface, mirrored about the center.
        /// </summary>
        /// <param name="pupilDiameter">Diameter of the pupil in mm, phase outside it is zero</param>
        /// <param name="currentWavelength">Wavelength in nm</param>
        /// <param name="type">Horizontal or vertical cross-section</param>
        /// <returns>List of radial position and phase values</returns>
        public List<clsPoint2D> ProfileReStor25(double pupilDiameter, double currentWavelength, pupilProfileType type)
        {
            List<clsPoint2D> half = new List<clsPoint2D>();
            List<clsPoint2D> output = new List<clsPoint2D>();
            int numPoints = 501;

            double add_power = 2.5; //in diopters
            double exponent = 3.0;
            double design_wavelength = 550.0; //in nanometers
            double dp = 0.513965255; //in diopters

            //Zone plate boundaries
            int p = 7;
            double[] rp = new double[p];
            for (int i = 0; i < p; i++)
            {
                rp[i] = Math.Sqrt((2 * i + 1) * 0.001 * design_wavelength / add_power);
            }
            double step = 6.0 / (numPoints - 1);

            if ((type == pupilProfileType.horizontalCrossSection) || (type == pupilProfileType.verticalCrossSection))
            {
                for (int i = 0; i < numPoints / 2; i++)
                {
                    double r = 0.0 + i * step;
                    double rnext = r + step;
                    // Inside the first zone edge the phase is zero, matching ReStor25Diffractive.
                    if ((Math.Abs(r) > rp[p - 1]) || (r < rp[0]))
                    {
                        half.Add(new clsPoint2D(r, 0));
                    }
                    else
                    {
                        for (int z = 0; z < p - 1; z++)
                        {
                            if ((r >= rp[z]) && (r < rp[z + 1]))
                            {
                                double g1 = dp * (1 - Math.Pow((rp[z] / rp[p - 1]), exponent));
                                double g2 = -dp * (1 - Math.Pow((rp[z + 1] / rp[p - 1]), exponent));
                                double grad = g1 + ((r - rp[z]) * (r - rp[z])) * (g2 - g1) / ((rp[z + 1] - rp[z]) * (rp[z + 1] - rp[z]));
                                grad *= -Math.PI * (design_wavelength / currentWavelength);
                                if (r < 0.5 * pupilDiameter)
                                    half.Add(new clsPoint2D(r, grad));
                                else
                                    half.Add(new clsPoint2D(r, 0));
                            }
                            //add both sides of the step at the zone boundary
                            if ((r < rp[z + 1]) && (rnext > rp[z + 1]))
                            {
                                double grad = -dp * (1 - Math.Pow((rp[z + 1] / rp[p - 1]), exponent));
                                grad *= -Math.PI * (design_wavelength / currentWavelength);
                                if (Math.Abs(rp[z + 1]) < 0.5 * pupilDiameter)
                                    half.Add(new clsPoint2D(rp[z + 1], grad));
                                else
                                    half.Add(new clsPoint2D(rp[z + 1], 0));

                                grad = dp * (1 - Math.Pow((rp[z + 1] / rp[p - 1]), exponent));
                                grad *= -Math.PI * (design_wavelength / currentWavelength);
                                if (Math.Abs(rp[z + 1]) < 0.5 * pupilDiameter)
                                    half.Add(new clsPoint2D(rp[z + 1], grad));
                                else
                                    half.Add(new clsPoint2D(rp[z + 1], 0));
                            }
                        }
                    }
                }

                //mirror the radial half about the center
                int count = half.Count;
                for (int i = 0; i < count; i++)
                {
                    output.Add(new clsPoint2D(-half[count - 1 - i].X, half[count - 1 - i].Y));
                }
                for (int i = 1; i < count; i++)
                {
                    output.Add(new clsPoint2D(half[i].X, half[i].Y));
                }
            }
            return output;
        }

        /// <summary>
        /// Generate the full aperture pupil function data for a ReStor IOL optimized for a given add power
        /// </summary>
        /// <param name="diameter">Diameter of the evaluation window in mm</param>
        /// <param name="currentWavelength"></param>
        /// <returns>Complex number including the amplitude and phase data.</returns>
        /// <param name="addPower">Add power of the ReStor design in diopters.</param>
        public clsComplex ReStorDiffractive(clsPolarPoint2D point, double diameter, 
            double designWavelength_nm, double focalLength, double addPower, double currentWavelength)
        {
            //Inputs in mm
            double r = point.R;
            double magn = 0.0;
            double grad = 0.0;

            if (r <= (0.5 * diameter))
            {
                magn = 1;
                int p = 13;
                double[] rp = new double[p];
                double designWavelength_mm = 0.001*designWavelength_nm;
                for (int i = 1; i < p; i++)
                {
                    // rp[0] stays 0. Edges are sqrt((2i-1) lambda/add) in mm.
                    rp[i] = Math.Sqrt((2 * i - 1) * designWavelength_mm / addPower); // eqns 2 and 9
                }

                for (int i = 0; i < (p - 1); i++)
                {
                    if ((r >= rp[i]) && (r < rp[i + 1]))
                    {
                        double[] coef = GetReStorConstants(i, addPower);
                        grad = -2 * Math.PI * (designWavelength_nm/currentWavelength) * (coef[0] * r * r + coef[1]);
                    }
                }
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }   


        /// <summary>
        /// Generates a pupil function of the Vivity IOL
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength_nm"></param>
        /// <returns></returns>
        public clsComplex Vivity(clsPolarPoint2D point, double diameter, double currentWavelength_nm)
        {
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;
            bool smooth = true;
            bool discreteZones = true;

            if (r <= (0.5 * diameter))
            {
                magn = 1;

                //following come from the paper on using spectacle lenses
                double r1 = 0.547;
                double r2 = 0.652;
                double r3 = 0.874;
                double r4 = 1.045;
                double r5 = 1.110;
                double del_n = 0.21399999999999997; //refractive index difference
                double w = 0.550; //reference wavelength for phase delay
                // Phase levels from OPD values in microns at a 0.55 micron reference.
                double A0 = 2 * Math.PI * (-0.592) * del_n / w;
                double A1 = 2 * Math.PI * 0.426 * del_n / w;

                if (smooth)
                {
                    if ((r >= 0) && (r < r1))
                    {
                        grad += A1;
                    }
                    if ((r >= r1) && (r < r2))
                    {
                        grad += A0 + (A1 - A0) * (r2 - r) / (r2 - r1);
                    }
                    if ((r >= r2) && (r < r3))
                    {
                        grad += A0;
                    }
                    if ((r >= r3) && (r <= r4))
                    {
                        grad += A0 * (r4 - r) / (r4 - r3);
                    }
                }

                //pupil function represented by meters on the x axis, and waves on the y axis.
                if (discreteZones)
                {
                    double q1 = 20.737;
                    double q2 = -43.564;
                    double c1 = 0.000194;
                    double c2 = -0.0000199;

                    double q3 = 19.0476;
                    double q4 = 5.9874;

                    double delOPD0 = 0;
                    double delOPD1 = 0;

                    //automatically accounts for the radial power of the base surface, e.r., using x values in mm
                    //units so that multiplying by the microns to the Diopter conversion gives meters

                     if (r <= r5)
                    {
                        // Conic sag differences. Past r5 they stay at their r5 value, so the outer
                        // phase is flat.
                        delOPD0 = (q1 - Math.Sqrt(q1 * q1 - (q2 + 1) * r * r)) / (q2 + 1) + c1 * Math.Pow(r, 4) + c2 * Math.Pow(r, 6);
                        delOPD1 = (q3 - Math.Sqrt(q3 * q3 - (q4 + 1) * r * r)) / (q4 + 1);
                    }
                    else
                    {
                        delOPD0 = (q1 - Math.Sqrt(q1 * q1 - (q2 + 1) * r5 * r5)) / (q2 + 1) + c1 * Math.Pow(r5, 4) + c2 * Math.Pow(r5, 6);
                        delOPD1 = (q3 - Math.Sqrt(q3 * q3 - (q4 + 1) * r5 * r5)) / (q4 + 1);
                    }
                    
                    grad += -2 * Math.PI * (delOPD0 - delOPD1) * del_n / (0.001 * w);
                }            

                // Phases are defined at 550 nm and scaled to the current wavelength.
                grad *= 550.0 / currentWavelength_nm;

            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }

        /// <summary>
        /// Generates a pupil function of the Trinova IOL
        /// </summary>
        /// <param name="point"></param>
        /// <param name="diameter"></param>
        /// <param name="currentWavelength_nm"></param>
        /// <returns></returns>
        public clsComplex Trinova(clsPolarPoint2D point, double diameter, double alpha, double T,
                                    double S, double currentWavelength_nm)
        {
            double r = point.R; //mm
            double magn = 0.0;
            double grad = 0.0;
 
            if (r <= (0.5 * diameter))
            {
                magn = 1;
                // atan of a sinusoid in r^2 keeps the phase within (-pi/2, pi/2) times alpha's
                // saturation. T must be non-zero.
                grad = Math.Atan(alpha * Math.Sin(2.0*Math.PI * (r * r - S) / T));
                grad *= 550.0 / currentWavelength_nm;
            }
            return new clsComplex(magn, grad, ComplexType.polar);
        }
 
        /// <summary>
        /// Return the appropraite phase constants for a ReStor diffractive surface
        /// </summary>
        /// <param name="zoneNum">The current zone number, can be 11, 5, or 3</param>
        /// <param name="addPower">Add power of the diffractive surface</param>
        /// <returns></returns>
        private double[] GetReStorConstants(int zoneNum, double addPower)
        {
            double[] coefs = new double[2];
            // Exact comparisons: only add powers 3 and 4 have tables, and zone 11 exists only at
            // 4. Anything else returns {0, 0}, a flat phase.
            if (addPower == 4)
            {
                switch (zoneNum)
                {
                    case 0:
                        {
                            coefs[0] = -1.8774;
                            coefs[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            coefs[0] = -1.84133;
                            coefs[1] = 0.511322;
                            break;
                        }
                    case 2:
                        {
                            coefs[0] = -1.75391;
                            coefs[1] = 0.971715;
                            break;
                        }
                    case 3:
                        {
                            coefs[0] = -1.63948;
                            coefs[1] = 1.36124;
                            break;
                        }
                    case 4:
                        {
                            coefs[0] = -1.50363;
                            coefs[1] = 1.664001;
                            break;
                        }
                    case 5:
                        {
                            coefs[0] = -1.34937;
                            coefs[1] = 1.866575;
                            break;
                        }
                    case 6:
                        {
                            coefs[0] = -1.17871;
                            coefs[1] = 1.957134;
                            break;
                        }
                    case 7:
                        {
                            coefs[0] = -0.99311;
                            coefs[1] = 1.924985;
                            break;
                        }
                    case 8:
                        {
                            coefs[0] = -0.79369;
                            coefs[1] = 1.760293;
                            break;
                        }
                    case 9:
                        {
                            coefs[0] = -0.58136;
                            coefs[1] = 1.453906;
                            break;
                        }
                    case 10:
                        {
                            coefs[0] = -0.35687;
                            coefs[1] = 0.997228;
                            break;
                        }
                    case 11:
                        {
                            coefs[0] = -0.12083;
                            coefs[1] = 0.382129;
                            break;
                        }
                }
            }
            if (addPower == 3)
            {
                switch (zoneNum)
                {
                    case 0:
                        {
                            coefs[0] = -1.400637263;
                            coefs[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            coefs[0] = -1.358105423;
                            coefs[1] = 0.505769492;
                            break;
                        }
                    case 2:
                        {
                            coefs[0] = -1.254918374;
                            coefs[1] = 0.931393596;
                            break;
                        }
                    case 3:
                        {
                            coefs[0] = -1.119866374;
                            coefs[1] = 1.245492423;
                            break;
                        }
                    case 4:
                        {
                            coefs[0] = -0.959519661;
                            coefs[1] = 1.423052988;
                            break;
                        }
                    case 5:
                        {
                            coefs[0] = -0.777452156;
                            coefs[1] = 1.442950509;
                            break;
                        }
                    case 6:
                        {
                            coefs[0] = -0.576029585;
                            coefs[1] = 1.286571002;
                            break;
                        }
                    case 7:
                        {
                            coefs[0] = -0.356973454;
                            coefs[1] = 0.937086242;
                            break;
                        }
                    case 8:
                        {
                            coefs[0] = -0.121611156;
                            coefs[1] = 0.379021437;
                            break;
                        }
                }
            }
            return coefs;
        }


        /// <summary>
        /// Returns the polar coordinate of the array indicies passed into the function.  This decouples the use
        /// of the Descartes coordinate from the final observation planee.  
        /// </summary>
        /// <param name="i">x array index (horizontal dimension)</param>
        /// <param name="j">y array index (vertical dimensions)</param>
        /// <param name="wavelengthIndex">Index into the valid color array</param>
        /// <returns></returns>
        public clsPolarPoint2D GetPolarCoordinate(int i, int j, int wavelengthIndex)
        {
            // Index N/2 maps to x = 0, so for even N the centre sits one sample right of the
            // geometric middle. Row index grows downward, so y is flipped to point upward.
            double x = scale[wavelengthIndex] * (i - N / 2);
            // Every Load method calls this as (j, i, k) and stores at [j, i], so the first array
            // index is the x column and the second is the y row.
            double y = scale[wavelengthIndex] * (N / 2 - j);
            double r = Math.Sqrt(x*x + y*y);
            double t = Math.Atan2(y, x);
            return new clsPolarPoint2D(r, t);
        }

        /// <summary>
        /// Returns the rectagular coordinate of the array indices passed into the function.  Together with
        /// GetPolarCoordinate, this allows handling original data in rectangular coordinates and evaluation in
        /// polar, or not, as desired
        /// </summary>
        /// <param name="i">x array index (horizontal dimension)</param>
        /// <param name="j">y array index (vertical dimensions)</param>
        /// <param name="wavelengthIndex">Index into the valid color array</param>
        /// <returns></returns>
        public clsPoint2D GetXYCoordinate(int i, int j, int wavelengthIndex)
        {
            double x = scale[wavelengthIndex] * (i - N / 2);
            double y = scale[wavelengthIndex] * (N / 2 - j);
            return new clsPoint2D(x, y);
        }
        
        /// <summary>
        /// Return the cross-section or profile of the pupil function at a given wavelength
        /// </summary>
        /// <param name="wavelength">Wavelength in nm</param>
        /// <param name="type">Horizontal or vertical, cross-section or radial</param>
        /// <param name="units">Microns, mm radians, or waves</param>
        /// <returns></returns>
        public List<clsPoint2D> Profile(double wavelength, pupilProfileType type, pupilPhaseUnits units)
        {
            int wave = -1;
            for (int i = 0; i < lambda.Count; i++)
            {
                // The wavelength must match a stored value exactly. An unmatched one throws.
                if (wavelength == lambda[i])
                {
                    wave = i;
                    i = lambda.Count;
                }
            }
            if (wave == -1)
                throw new SystemException("Invalid wavelength");

            // The half-width of the grid is the default limit of the profile.
            double maxRadius_mm = (N/2) * scale[wave];  //mm 
            return Profile(wavelength, type, units, maxRadius_mm);
       }


        /// <summary>
        /// Return the cross-section or profile of the pupil function at a given wavelength
        /// </summary>
        /// <param name="wavelength">Wavelength in nm</param>
        /// <param name="type">Horizontal or vertical, cross-section or radial</param>
        /// <param name="units">Microns, mm radians, or waves</param>
        /// <param name="maxRadius_mm">Maximum radial length for the calculation</param>
        /// <returns></returns>
        public List<clsPoint2D> Profile(double wavelength, pupilProfileType type, pupilPhaseUnits units, double maxRadius_mm)
        {
            List<clsPoint2D> output = new List<clsPoint2D>();
            int wave = -1;
            for (int i =0; i<lambda.Count; i++)
            {
                if (wavelength == lambda[i])
                {
                    wave = i;
                    i = lambda.Count;
                }
            }
            if (wave == -1)
                throw new SystemException("Invalid wavelength");

            double r = 0.0;
            double[,] grad = phase[wave];
            double magn = 1;
          
            //scale matrix values
            switch (units)
            {
                case pupilPhaseUnits.microns:
                    // Converts radians to microns: lambda_nm * 1e-3 / (2pi).
                    magn = lambda[wave]*0.0005/Math.PI;
                    break;
                case pupilPhaseUnits.mm:
                    // This factor is 0.001 times the micron value.
                    magn = 0.001*lambda[wave]*0.0005/Math.PI;
                    break;
                case pupilPhaseUnits.waves:
                    magn = (0.5)/Math.PI;
                    break;
                case pupilPhaseUnits.radians:
                    magn = 1; 
                    break;
            }

            for (int i = 0; i < N; i++)
            {
                switch (type)
                {
                    case pupilProfileType.horizontalCrossSection:
                        r = (-N/2 +i) * scale[wave];
                        if (Math.Abs(r) > maxRadius_mm) continue;
                        output.Add(new clsPoint2D(r, magn * grad[i, N / 2]));
                        break;
                    case pupilProfileType.verticalCrossSection:
                        // Offset by one relative to the horizontal case, to match the flipped row
                        // index read from N-1-i.
                        r = (-N/2 + 1 + i) * scale[wave];
                        if (Math.Abs(r) > maxRadius_mm) continue;
                        output.Add(new clsPoint2D(r, magn * grad[N / 2, N-1-i]));
                        break;
                    case pupilProfileType.horizontalRadialSection:
                        // Radial sections take i from 0 to N-1, but only r below maxRadius and i
                        // below N/2 are read.
                        r = (i) * scale[wave];
                        if (i < N / 2 && Math.Abs(r) >= 0  && Math.Abs(r) < maxRadius_mm)
                            output.Add(new clsPoint2D(r, magn * grad[i + N / 2, N / 2]));
                        break;
                    case pupilProfileType.verticalRadialSection:
                        r = (i) * scale[wave];
                        if (i < N / 2 && Math.Abs(r) >= 0  && Math.Abs(r) < maxRadius_mm)
                            output.Add(new clsPoint2D(r, magn * grad[N / 2, N / 2 - i]));
                        break;
                }
            }
            return output;
        }
    }
}
