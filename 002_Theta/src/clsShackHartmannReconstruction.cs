/*
 * Reconstructs an optical wavefront from a Shack-Hartmann spot image. It finds spot centroids,
 * pairs each one with a reference (calibration) spot by walking the lenslet grid outward from the
 * pupil center, and turns each pair's offset into a local slope. It then fits Zernike polynomials
 * to those slopes. The three-argument constructor takes a measurement image and a saved
 * calibration file, and Process must run on it before the fit, prescription, gradients, grid or
 * pupil drawing are read. The one-argument constructor detects reference spots in a calibration
 * image for SaveCalibrationSpots. Process shifts calibrationPoints in place, so the reference
 * positions carry those shifts into later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Theta
{
    public class clsShackHartmannReconstruction
    {
        #region Private Fields
        /// <summary>
        /// System parameters used to convert pixels into pupil millimetres and slopes: afocal
        /// magnifications, camera pixels per mm and lenslet focal length. Only the measurement
        /// constructor sets it.
        /// </summary>
        private clsShackHartmannInfo shInfo;
        /// <summary>
        /// Source bitmap. FindSpots2 and CreateSpotImage read its pixels directly, and its width
        /// and height bound the grid walks in ConnectTheDots.
        /// </summary>
        private Bitmap originalImage;
        /// <summary>
        /// Green channel as doubles. The first index runs over the dimension that FindSpots2 uses
        /// as the bitmap width, so it must match originalImage.Width.
        /// </summary>
        private double[,] spotImage;
        /// <summary>
        /// Contrast-stretched copy built by HistgramImage on the calibration path. It stays null if
        /// the histogram fit fails, and FindSpots then centroids on spotImage instead.
        /// </summary>
        private double[,] histogramImage;
        /// <summary>
        /// Filtered image that FindSpots searches for peaks. Found spots are zeroed out of it, so
        /// it is consumed by a single search.
        /// </summary>
        private double[,] templateImage;
        /// <summary>
        /// Reference spot centres in pixels, loaded from file or detected. ConnectTheDots and
        /// RecenterSpots add offsets to these objects in place.
        /// </summary>
        private List<clsPoint2D> calibrationPoints;
        /// <summary>
        /// Parallel to linkedImagePoints: entry i of each list is one matched reference/measured
        /// pair. CalculateGradients and DrawMeasuredSpots depend on the shared index.
        /// </summary>
        private List<clsPoint2D> linkedCalPoints;
        private List<clsPoint2D> linkedImagePoints;
        /// <summary>
        /// Pupil positions relative to the pupil centre, with y flipped so that up is positive.
        /// Parallel to gradient.
        /// </summary>
        private List<clsPoint2D> coord; // [mm]
        private List<clsVector2D> gradient;
        /// <summary>
        /// Centroids found by FindSpots2, in pixels, before any matching.
        /// </summary>
        private clsPoint2D[] rawPoints;
        /// <summary>
        /// Built from image row sums. Its FundamentalFrequency is used as the spot spacing in
        /// pixels, both for the spot count estimate and as the first step of the image grid walk.
        /// </summary>
        private clsSpectrumAnalyzer rowSpectrum;
        private clsSpectrumAnalyzer columnSpectrum;
        /// <summary>
        /// Image histogram indexed by gray level 0–255, with counts in Y.
        /// </summary>
        private clsPoint2D [] grays;
        /// <summary>
        /// Minimum enclosing circle in pixels. After Process it encloses the linked reference
        /// spots, and its centre is the origin for coord.
        /// </summary>
        private clsCircle pupil;
        private clsZernike zernikeFit;
        private clsPrescription prescription;
        /// <summary>
        /// Allocated only when verbose is true. Otherwise SingleSpotImages returns null.
        /// </summary>
        private List<double[,]> singleSpotImages;
        private bool verbose;
        /// <summary>
        /// Ratio of the fitted slope of dW/dx against x to that of dW/dy against y. Equal curvature
        /// in both axes gives 1.
        /// </summary>
        private double anamorphicRatio;
        /// <summary>
        /// Zernike fit radius in mm. A value of zero or less makes ReconstructWavefront derive the
        /// radius from the pupil circle.
        /// </summary>
        private double maxRadius;
        #endregion

        public clsShackHartmannReconstruction(Bitmap image, clsShackHartmannInfo systemInfo, string calibrationFile)
        {

            // The stopwatch marks only record timings. Nothing in the processing depends on them.
            clsStopWatch stopWatch = new clsStopWatch();
            stopWatch.Mark();

            this.originalImage = image;

            stopWatch.Mark();
            // Only the green channel feeds the spot detection on this path.
            this.spotImage = clsImage.Bitmap2Double(image, ChannelType.Green);

            stopWatch.Mark();
            // Throws when the file is missing, so construction fails without a calibration file.
            this.LoadCalibrationSpots(calibrationFile);

            stopWatch.Mark();
            this.shInfo = systemInfo;

            stopWatch.Mark();

            verbose = false;
            // verbose was just set to false, so this branch does not run and singleSpotImages
            // stays null.
            if (verbose)
            {
                singleSpotImages = new List<double[,]>();
            }
            stopWatch.Mark();
  
        }
        /// <summary>
        /// Calibration-image constructor. It leaves shInfo null, so this instance can detect and
        /// save reference spots but cannot run CalculateGradients.
        /// </summary>
        public clsShackHartmannReconstruction(Bitmap calibrationImage)
        {
            originalImage = calibrationImage;
            spotImage = clsImage.Bitmap2Double(calibrationImage, ChannelType.Green);
            // calibrationPoints is still null here, so FindSpots estimates the spot count from the
            // image spectra.
            FindCalibrationSpots();
        }
        /// <summary>
        /// Null unless verbose was true at construction.
        /// </summary>
        public List<double[,]> SingleSpotImages
        {
            get { return singleSpotImages; }
        }
        #region Public Properties
        public clsPrescription Prescription
        {
            get { return prescription; }
        }
        public clsZernike ZernikeFit
        {
            get { return zernikeFit; }
        }
        public clsCircle Pupil
        {
            get { return pupil; }
        }
        /// <summary>
        /// Pupil coordinates in mm, filled by Process.
        /// </summary>
        public List<clsPoint2D> Coord
        {
            get { return coord; }
        }
        public List<clsVector2D> Gradient
        {
            get { return gradient; }
        }
        public clsPoint2D[] RawPoints
        {
            get { return rawPoints; }
        }
        /// <summary>
        /// Copies of reference positions taken during matching, then shifted by RecenterSpots.
        /// Index-aligned with LinkedImagePoints.
        /// </summary>
        public List<clsPoint2D> LinkedCalPoints
        {
            get { return linkedCalPoints; }
        }
        public List<clsPoint2D> LinkedImagePoints
        {
            get { return linkedImagePoints; }
        }
        public clsShackHartmannInfo SHInfo
        {
            get { return shInfo; }
        }
        public clsPoint2D[] Grays
        {
            get {return grays;} 
        }

        /// <summary>
        /// After Process these positions include the offsets applied by ConnectTheDots and
        /// RecenterSpots.
        /// </summary>
        public List<clsPoint2D> CalibrationPoints
        {
            get { return calibrationPoints; }
        }
        public double[,] TemplateImage
        {
            get { return templateImage; }
        }
        public clsSpectrumAnalyzer RowSpectrum
        {
            get { return rowSpectrum; }
        }
        public Bitmap OriginalImage
        {
            get { return originalImage; }
        }
        public double[,] HistogramImage
        {
            get { return histogramImage; }
        }
        public clsSpectrumAnalyzer ColumnSpectrum
        {
            get { return columnSpectrum; }
        }
        #endregion
        #region Calibration
        /// <summary>
        /// HistgramImage must run first because FindSpots centroids on histogramImage whenever it
        /// exists.
        /// </summary>
        private void FindCalibrationSpots()
        {
            HistgramImage();
            calibrationPoints = FindSpots();
        }

        /// <summary>
        /// The layout is an Int32 count followed by one X,Y pair per point, which is the order
        /// LoadCalibrationSpots reads back as doubles. calibrationPoints must be set.
        /// </summary>
        public void SaveCalibrationSpots(string filename)
        {
            int n = calibrationPoints.Count;

            // FileMode.Create truncates an existing file of the same name.
            FileStream filestream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(filestream);
            writer.Write(n);
            for (int k = 0; k < n; k++)
            {
                writer.Write(calibrationPoints[k].X);
                writer.Write(calibrationPoints[k].Y);
            }
            writer.Close();
            filestream.Dispose();
        }
        /// <summary>
        /// Replaces calibrationPoints with the file contents. A file shorter than its count makes
        /// BinaryReader throw an end-of-stream exception.
        /// </summary>
        public void LoadCalibrationSpots(string filename)
        {
            FileInfo finfo = new FileInfo(filename);

            if (finfo.Exists)
            {
                using (var filestream = new FileStream(finfo.FullName, FileMode.Open))
                {
                    using (var reader = new BinaryReader(filestream))
                    {
                        int numCalibrationPoints = reader.ReadInt32();
                        calibrationPoints = new List<clsPoint2D>();
                        for (int k = 0; k < numCalibrationPoints; k++)
                        {
                            double X = reader.ReadDouble();
                            double Y = reader.ReadDouble();
                            calibrationPoints.Add(new clsPoint2D(X, Y));

                        }
                        reader.Close();

                    } // using (BinaryReader

                    filestream.Close();
                } // using (FileStream 
            }
            else
                throw new Exception("Cannot find Calibration File");
        }
        #endregion
        /// <summary>
        /// Builds histogramImage by clipping the green image between a black level and a white
        /// level, normalising to 0–1, applying a 1.9 power and rescaling to 0–255. Example: black
        /// 20, white 220, pixel 120 gives 100/200 = 0.5, then 0.5^1.9 ≈ 0.268, then about 68.3. If
        /// the fit is invalid, histogramImage is left unchanged.
        /// </summary>
        private void HistgramImage()
        {
            grays = clsImage.Histogram(originalImage);
            // Fits a two-Gaussian model to the 256 histogram points.
            clsNonlinearFit histogramFit = new clsNonlinearFit(grays, 5, NonlinearFitFunctions.TwoGaussians);
            if (histogramFit.Valid && histogramFit.Coefs != null)
            {
                double blackLevel = 0;
                // The black level is the larger of Coefs[1] and Coefs[4], plus the magnitude of
                // the coefficient that follows it.
                if (histogramFit.Coefs[4] > histogramFit.Coefs[1])
                    blackLevel = histogramFit.Coefs[4] + Math.Abs(histogramFit.Coefs[5]);
                else
                    blackLevel = histogramFit.Coefs[1] + Math.Abs(histogramFit.Coefs[2]);

                // The white level is the gray value at which the brightest 0.1% of pixels begins.
                double minPercentile = 0.001;
                double totCounts = clsArray.Total(clsPoint2D.GetYValues(grays));
                double sum = 0;
                double whiteLevel = 0;
                if (totCounts != 0)
                {
                    // Counts are summed from 255 downward until they reach the percentile.
                    // Example: with 1,000,000 pixels the target is 1000. If levels 255..251 hold
                    // 900 and 255..250 hold 1200, whiteLevel becomes 250.
                    for (int k = 255; k >= 0; k--)
                    {
                        sum = sum + grays[k].Y;
                        if (sum / totCounts >= minPercentile)
                        {
                            whiteLevel = k;
                            // Setting k to 0 lets the loop's own decrement end the scan.
                            k = 0;
                        }
                    }
                } 
                double gamma = 1.9;

                int nx = spotImage.GetLength(0);
                int ny = spotImage.GetLength(1);
                histogramImage = new double[nx, ny];
                for (int j = 0; j < ny; j++)
                {
                    for (int k = 0; k < nx; k++)
                    {
                        // The three clamps keep each value within 0..(white − black) before
                        // normalising, so the power never sees a negative base.
                        histogramImage[k, j] = Math.Max(spotImage[k, j] - blackLevel, 0);
                        histogramImage[k, j] = Math.Min(histogramImage[k, j], whiteLevel - blackLevel);
                        histogramImage[k, j] = histogramImage[k, j] / (whiteLevel - blackLevel);
                        histogramImage[k, j] = Math.Pow(histogramImage[k, j], gamma);
                        histogramImage[k, j] = histogramImage[k, j] * 255;
                    }
                }
            }
        }
        #region public procedures

        public void Process()
        {
            // A radius of 0 tells ReconstructWavefront to size the fit from the pupil circle.
            Process(0);
        }

        /// <summary>
        /// The order of steps matters. FindSpots2 sets the spectra that ConnectTheDots uses as step
        /// estimates. The first circle supplies the centre where matching starts. The second
        /// circle, drawn around matched references only, is the pupil that RecenterSpots,
        /// CalculateGradients and the default fit radius use.
        /// </summary>
        public void Process(double maxr)
        {
            maxRadius = maxr;
            clsStopWatch stopWatch = new clsStopWatch();
            stopWatch.Mark();

            rawPoints = FindSpots2();
            stopWatch.Mark();

            // Fresh lists on every call, so repeated Process calls do not append to old matches.
            linkedCalPoints = new List<clsPoint2D>();
            linkedImagePoints = new List<clsPoint2D>();
            clsConvexHull convHull = new clsConvexHull(rawPoints);
            stopWatch.Mark();

            // Gives the centre from which ConnectTheDots picks its starting spot.
            pupil = convHull.MinimumEnclosingCircle();
            stopWatch.Mark();

            ConnectTheDots(rawPoints, pupil);
            stopWatch.Mark();
            // Rebuilt from linked references only, so unmatched stray spots do not widen the
            // pupil.
            convHull = new clsConvexHull(linkedCalPoints);
            stopWatch.Mark();
            pupil = convHull.MinimumEnclosingCircle();
            stopWatch.Mark();

            RecenterSpots(pupil);
            stopWatch.Mark();

            CalculateGradients();
            stopWatch.Mark();

            ReconstructWavefront();
            stopWatch.Mark();
        }
        #endregion
        #region FindSpots
        /// <summary>
        /// Calibration-path detector. It filters the image, then repeatedly takes the strongest
        /// filtered pixel, centroids a 21×21 window around it and blanks a 41×41 window. It stops
        /// when the expected count is reached or the peak falls below minSpotVal.
        /// </summary>
        private List<clsPoint2D> FindSpots()
        {
            clsStopWatch stopWatch = new clsStopWatch();
            stopWatch.Mark();

            double[] rowSum = clsArray.RowSum(spotImage);
            rowSpectrum = new clsSpectrumAnalyzer(rowSum);
            double[] colSum = clsArray.ColumnSum(spotImage);
            columnSpectrum = new clsSpectrumAnalyzer(colSum);
            // The spot count estimate is pixel area divided by the product of the two spacings.
            // Example: a 1000×1000 image with 25-pixel spacing gives 1,000,000 / 625 = 1600.
            int numLenslets = (int)(spotImage.GetLength(0) * spotImage.GetLength(1) / (rowSpectrum.FundamentalFrequency * columnSpectrum.FundamentalFrequency));
            if ((calibrationPoints != null) && (calibrationPoints.Count != 0))
                numLenslets = calibrationPoints.Count;
            stopWatch.Mark();

            #region Positive filtering of spot images
            // Each pixel adds its 3×3 neighbourhood on top of its own copy, so the centre counts
            // twice. It then subtracts eight samples 20 pixels away along the axes and 13 along
            // each diagonal. Compact bright spots score high while flat background cancels, and
            // samples outside the image are skipped.
            int spotFilterDiameter = 20;
            int NX = spotImage.GetLength(0);
            int NY = spotImage.GetLength(1);

            // Starts as a second copy of the green channel. The loop reads only spotImage, so the
            // update order of templateImage cells does not matter.
            templateImage = clsImage.Bitmap2Double(originalImage, ChannelType.Green);

            int padDist = 20;
            int padDiag = 13;
            for (int i = 0; i < NY; i++)
            {
                for (int k = 0; k < NX; k++)
                {
                    if (i - padDist >= 0)
                        templateImage[k, i] -= spotImage[k, i - padDist];
                    if ((i - padDiag >= 0) && (k - padDiag >= 0))
                        templateImage[k, i] -= spotImage[k - padDiag, i - padDiag];
                    if ((i - padDiag >= 0) && (k + padDiag < NX))
                        templateImage[k, i] -= spotImage[k + padDiag, i - padDiag];
                    if ((i - 1 >= 0) && (k - 1 >= 0))
                        templateImage[k, i] += spotImage[k - 1, i - 1];
                    if ((i - 1 >= 0))
                        templateImage[k, i] += spotImage[k, i - 1];
                    if ((i - 1 >= 0) && (k + 1 < NX))
                        templateImage[k, i] += spotImage[k + 1, i - 1];
                    if (k - padDist >= 0)
                        templateImage[k, i] -= spotImage[k - padDist, i];
                    if (k - 1 >= 0)
                        templateImage[k, i] += spotImage[k - 1, i];
                    templateImage[k, i] += spotImage[k, i];
                    if (k + 1 < NX)
                        templateImage[k, i] += spotImage[k + 1, i];
                    if (k + padDist < NX)
                        templateImage[k, i] -= spotImage[k + padDist, i];
                    if ((i + 1 < NY) && (k - 1 >= 0))
                        templateImage[k, i] += spotImage[k - 1, i + 1];
                    if ((i + 1 < NY))
                        templateImage[k, i] += spotImage[k, i + 1];
                    if ((i + 1 < NY) && (k + 1 < NX))
                        templateImage[k, i] += spotImage[k + 1, i + 1];
                    if ((i + padDiag < NY) && (k - padDiag >= 0))
                        templateImage[k, i] -= spotImage[k - padDiag, i + padDiag];
                    if ((i + padDiag < NY) && (k + padDiag < NX))
                        templateImage[k, i] -= spotImage[k + padDiag, i + padDiag];
                    if (i + padDist < NY)
                        templateImage[k, i] -= spotImage[k, i + padDist];
                }
            }
            stopWatch.Mark();

            clsPoint2D[] tempPoints = new clsPoint2D[numLenslets];
            int j = 0;
            int nx = spotImage.GetLength(0);
            int ny = spotImage.GetLength(1);
            double minSpotVal = 20.0;

            double[,] imp;
            if (histogramImage != null)
                imp = histogramImage;
            else imp = spotImage;

            stopWatch.Mark();
            // Each pass scans every second pixel in both directions, with the grid offset
            // alternating by the parity of j.
            while (j < numLenslets)
            {
                int ky = 0;
                int kx = 0;
                // The search starts from the corner value, so if no pixel exceeds it the peak
                // stays at [0,0].
                double maxVal = templateImage[0, 0];
                for (int i = j % 2; i < ny; i += 2)
                {
                    for (int k = j % 2; k < nx; k += 2)
                    {
                        if (templateImage[k, i] > maxVal)
                        {
                            maxVal = templateImage[k, i];
                            // ky holds the first array index and kx the second. The window bounds
                            // below therefore pair x0/x1 with the second dimension.
                            ky = k;
                            kx = i;
                        }
                    }
                }
                stopWatch.Mark();

                clsExtremum spotExt = new clsExtremum(imp);
                // The threshold is tested on imp, not on the filtered score. A weak peak ends the
                // search, so fewer than numLenslets spots can come back.
                if (imp[ky, kx] >= minSpotVal)
                {
                    int x0 = Math.Max(0, kx - spotFilterDiameter / 2);
                    int x1 = Math.Min(ny - 1, kx + spotFilterDiameter / 2);
                    int y0 = Math.Max(0, ky - spotFilterDiameter / 2);
                    int y1 = Math.Min(nx - 1, ky + spotFilterDiameter / 2);

                    clsPoint3D[,] tempP = new clsPoint3D[y1 - y0 + 1, x1 - x0 + 1];
                    for (int i = x0; i <= x1; i++)
                    {
                        for (int k = y0; k <= y1; k++)
                        {
                            tempP[k - y0, i - x0] = new clsPoint3D(k, i, imp[k, i]);
                        }
                    }

                    stopWatch.Mark();
                    tempPoints[j] = clsPoint3D.CenterOfMass(tempP);

                    stopWatch.Mark();

                    // The blanked half-width is 20/2 + 10 = 20 pixels, wider than the centroid
                    // window, so a spot's filtered skirt cannot produce a second hit.
                    int paddist1 = spotFilterDiameter / 2 + 10;

                    x0 = Math.Max(0, kx - paddist1);
                    x1 = Math.Min(ny - 1, kx + paddist1);
                    y0 = Math.Max(0, ky - paddist1);
                    y1 = Math.Min(nx - 1, ky + paddist1);
                    for (int i = x0; i <= x1; i++)
                    {
                        for (int k = y0; k <= y1; k++)
                        {
                            templateImage[k, i] = 0;
                        }
                    }
                    j++;
                    stopWatch.Mark();
                }
                else
                    j = numLenslets;
            }
            stopWatch.Mark();
            #endregion

            #region Find actual number of points

            // Entries after an early stop remain null and are dropped here.
            List<clsPoint2D> foundPoints = new List<clsPoint2D>();
            j = 0;
            for (int k = 0; k < numLenslets; k++)
            {
                if (tempPoints[k] != null)
                {
                    foundPoints.Add(tempPoints[k]);
                    j++;
                }
            }
            stopWatch.Mark();
            #endregion

            return foundPoints;
        }

        /// <summary>
        /// Works on the raw first byte of each 24-bpp pixel from LockBits. It keeps searching until
        /// numLenslets spots are taken or no pixel scores above zero, so it can return fewer than
        /// numLenslets points. Throws if calibrationPoints is null.
        /// </summary>
        private unsafe clsPoint2D[] FindSpots2()
        {
            // Measurement-path detector: the same idea as FindSpots, but on a byte copy of the
            // bitmap, with a smaller filter and score-based stopping.
            clsStopWatch stopWatch = new clsStopWatch();
            stopWatch.Mark();

            double[] rowSum = clsArray.RowSum(spotImage);
            rowSpectrum = new clsSpectrumAnalyzer(rowSum);
            double[] colSum = clsArray.ColumnSum(spotImage);
            columnSpectrum = new clsSpectrumAnalyzer(colSum);
            int numLenslets = (int)(spotImage.GetLength(0) * spotImage.GetLength(1) / (rowSpectrum.FundamentalFrequency * columnSpectrum.FundamentalFrequency));
            if (calibrationPoints.Count != 0)
                numLenslets = calibrationPoints.Count;
            stopWatch.Mark();

            #region Positive filtering of spot images
            // The centroid window is ±6, so 13×13 pixels. The blanked window is ±(6 + 10) = ±16.
            int spotFilterDiameter = 13;
            byte minSpotVal = 20;
            int NX = spotImage.GetLength(0);
            int NY = spotImage.GetLength(1);



            // Row-major buffer indexed as y * NX + x.
            byte[] template = new byte[NX * NY];


            BitmapData bitmapdata;
            Rectangle rect = new Rectangle(0, 0, NX, NY);

            bitmapdata = originalImage.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int W = bitmapdata.Width; //NX
            int H = bitmapdata.Height; //NY
            byte* pt = ((byte*)bitmapdata.Scan0);
            // Stride can exceed three bytes per pixel, so each row's padding is skipped to keep
            // rows aligned.
            int padding = bitmapdata.Stride - W * 3;
            for (int y = 0; y < H; y++)
            {
                for (int x = 0; x < W; x++)
                {
                    template[y * NX + x] = *pt;
                    pt += 3;
                }
                pt += padding;
            }
            originalImage.UnlockBits(bitmapdata);


            clsPoint2D[] tempPoints = new clsPoint2D[numLenslets];

            int j = 0;

            // The search stays padDist pixels inside every edge, so all ring samples (±6 on axes,
            // ±3 diagonally) stay within the buffer.
            int padDist = 6;
            int padDiag = 3;
            int xmin = padDist;
            int xmax = NX - padDist;
            int ymin = padDist;
            int ymax = NY - padDist;
            stopWatch.Mark();
            fixed (byte* tempPtr = &template[0])
            {
                long[] tempVal = new long[numLenslets];
                while (j < numLenslets)
                {
                    // freq starts at 0, so only a strictly positive score can become a peak.
                    // Pixels under minSpotVal score −1 and can never win.
                    long freq = 0;
                    long foundValue = 0;
                    int ky = -1;
                    int kx = -1;
                    for (int k = xmin; k < xmax; k++)
                    {
                        for (int i = ymin; i < ymax; i++)
                        {
                            // check that pixel is not noise
                            if (tempPtr[i * NX + k] < minSpotVal)
                                foundValue = -1;
                            else
                                foundValue = tempPtr[i * NX + k] +
                                    tempPtr[(i + 1) * NX + k] +
                                    tempPtr[(i - 1) * NX + k] +
                                    tempPtr[i * NX + k + 1] +
                                    tempPtr[i * NX + k - 1] +
                                    tempPtr[(i + 1) * NX + k + 1] +
                                    tempPtr[(i + 1) * NX + k - 1] +
                                    tempPtr[(i - 1) * NX + k + 1] +
                                    tempPtr[(i - 1) * NX + k - 1] -
                                                   tempPtr[(i - padDist) * NX + k] -
                                                   tempPtr[(i - padDiag) * NX + (k + padDiag)] -
                                                   tempPtr[i * NX + (k + padDist)] -
                                                   tempPtr[(i + padDiag) * NX + (k + padDiag)] -
                                                   tempPtr[(i + padDist) * NX + k] -
                                                   tempPtr[(i + padDiag) * NX + (k - padDiag)] -
                                                   tempPtr[i * NX + (k - padDist)] -
                                                   tempPtr[(i - padDiag) * NX + (k - padDiag)];
                            // we dont do much here, we look for brightest pixel

                            if (foundValue > freq)
                            {
                                // Example score: centre 200 with eight neighbours of 150 gives
                                // 1400; minus eight ring samples of 30 leaves 1160.
                                freq = foundValue;
                                kx = k;
                                ky = i;
                            }

                        }
                    }
                    tempVal[j] = freq;
                    // No positive score remained, so the search stops and j holds the number of
                    // spots found.
                    if (kx < 0)
                        break;

                    // Get weighted average of geometric center
                    int x0 = Math.Max(0, ky - spotFilterDiameter / 2);
                    int x1 = Math.Min(NY - 1, ky + spotFilterDiameter / 2);
                    int y0 = Math.Max(0, kx - spotFilterDiameter / 2);
                    int y1 = Math.Min(NX - 1, kx + spotFilterDiameter / 2);

                    clsPoint3D[,] tempP = new clsPoint3D[y1 - y0 + 1, x1 - x0 + 1];
                    for (int i = x0; i <= x1; i++)
                    {
                        for (int k = y0; k <= y1; k++)
                        {
                            tempP[k - y0, i - x0] = new clsPoint3D(k, i, tempPtr[i * NX + k]);
                        }
                    }

                    tempPoints[j] = clsPoint3D.CenterOfMass(tempP);

                    int paddist1 = spotFilterDiameter / 2 + 10;
                    x0 = Math.Max(0, ky - paddist1);
                    x1 = Math.Min(NY - 1, ky + paddist1);
                    y0 = Math.Max(0, kx - paddist1);
                    y1 = Math.Min(NX - 1, kx + paddist1);
                    for (int i = x0; i <= x1; i++)
                    {
                        for (int k = y0; k <= y1; k++)
                        {
                            // Blanking happens in the private buffer only; the bitmap is
                            // unchanged.
                            tempPtr[i * NX + k] = 0;
                        }
                    }
                    j++;

                }
            } // fixed (byte* tempPtr

            stopWatch.Mark();

            // Trims to the spots actually found.
            clsPoint2D[] foundPoints = new clsPoint2D[j];
            for (int k = 0; k < j; k++)
            {
                foundPoints[k] = tempPoints[k];
            }
            stopWatch.Mark();
            #endregion

            return foundPoints;
        }

        #endregion



        /// <summary>
        /// Pairs measured spots with reference spots. It first shifts all references so that the
        /// one nearest the central measured spot coincides with it. It then walks four quadrants,
        /// each row by row from a start point. Each step predicts the next reference and measured
        /// position and accepts them only if both nearest neighbours fall in a box one step wide
        /// around the prediction and the reference is unused. Accepted pairs are appended to both
        /// linked lists at the same index.
        /// </summary>
        private void ConnectTheDots(clsPoint2D[] points, clsCircle pupil)
        {
            int kc = clsPoint2D.ClosestPoint(pupil.Center, points);

            // The offset is applied to calibrationPoints in place and persists after this call.
            int ke = clsPoint2D.ClosestPoint(points[kc], calibrationPoints);
            double delx0 = calibrationPoints[ke].X - points[kc].X;
            double dely0 = calibrationPoints[ke].Y - points[kc].Y;
            for (int j = 0; j < calibrationPoints.Count; j++)
            {
                calibrationPoints[j].X = calibrationPoints[j].X - delx0;
                calibrationPoints[j].Y = calibrationPoints[j].Y - dely0;
            }
            linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
            linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));

            // Marks references already paired so that later quadrants cannot pair them again.
            bool[] usedPoint = new bool[calibrationPoints.Count];
            usedPoint[ke] = true;
            // Distance between lenslets in pixel
            double searchWidth = 120;
            // The reference walk starts with this pixel step and the measured walk with the
            // spectrum spacing. After each match both steps become the measured displacements, so
            // the walk follows grid rotation and distortion.
            double sx = searchWidth;
            double sy = searchWidth;

            double estDelx = columnSpectrum.FundamentalFrequency;
            double estDely = rowSpectrum.FundamentalFrequency;

            double delx = sx;
            double dely = 0;

            double delxp = estDelx;
            double delyp = 0;

            clsPoint2D firstCalPoint = linkedCalPoints[0];
            clsPoint2D firstImagePoint = linkedImagePoints[0];


            clsPoint2D currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            clsPoint2D currImagePoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);

            clsPoint2D nextPoint = new clsPoint2D();
            clsPoint2D nextImagePoint = new clsPoint2D();

            // Caps the steps per row and the rows per quadrant. Example: width 1280, start X 640
            // and step 120 give round(640/120) + 1 = 6 steps.
            int num_in_line = (int)Math.Round(((double)originalImage.Width - firstCalPoint.X) / delx) + 1;
            int num_lines = (int)Math.Round(((double)originalImage.Height - firstCalPoint.Y) / sy) + 1;

            for (int r = 0; r < num_lines; r++)
            {
                for (int j = 0; j < num_in_line; j++)
                {
                    nextPoint = new clsPoint2D(firstCalPoint.X + delx, firstCalPoint.Y + dely);
                    nextImagePoint = new clsPoint2D(
                        firstImagePoint.X + delxp,
                        firstImagePoint.Y + delyp);

                    ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                    kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                    // check, if found point is not too far away
                    if (IsInBox(calibrationPoints[ke], nextPoint, delx, delx) && IsInBox(points[kc], nextImagePoint, delxp, delxp) && (!usedPoint[ke]))
                    {
                        usedPoint[ke] = true;
                        delx = calibrationPoints[ke].X - firstCalPoint.X;
                        dely = calibrationPoints[ke].Y - firstCalPoint.Y;
                        // On the first step of a row, the measured step and the row's start point
                        // are recorded so that the next row can begin below it.
                        if (j == 0)
                        {
                            sx = delx;
                            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        }
                        firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
                        linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));

                        delxp = points[kc].X - firstImagePoint.X;
                        delyp = points[kc].Y - firstImagePoint.Y;
                        if (j == 0)
                        {
                            estDelx = delxp;
                            currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                        }
                        firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                        linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
                    }
                    else
                        j = num_in_line;
                }

                // Returns to the start of the current row before stepping one row in y.
                firstCalPoint = new clsPoint2D(currPoint.X, currPoint.Y);
                firstImagePoint = new clsPoint2D(currImagePoint.X, currImagePoint.Y);

                nextPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y + sy);
                nextImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y + estDely);

                ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                // When the next row's start is found, the steps reset to the stored horizontal
                // spacing with no y drift.
                if (IsInBox(calibrationPoints[ke], nextPoint, delx, delx) && IsInBox(points[kc], nextImagePoint, delxp, delxp) && (!usedPoint[ke]))
                {
                    linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
                    delx = sx;
                    dely = 0;
                    firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
                    usedPoint[ke] = true;
                    linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
                    delxp = estDelx;
                    delyp = 0;
                    firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                    if (r == 0)
                    {
                        currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                    }
                }
            }

            // Second quadrant: rows walk rightward and move upward (negative y), starting one row
            // above the central pair.
            sx = searchWidth;
            sy = -searchWidth;

            estDelx = columnSpectrum.FundamentalFrequency;
            estDely = -rowSpectrum.FundamentalFrequency;

            delx = sx;
            dely = 0;

            delxp = estDelx;
            delyp = 0;

            // This start pair is linked without the box test.
            ke = clsPoint2D.ClosestPoint(new clsPoint2D(linkedCalPoints[0].X, linkedCalPoints[0].Y + sy),
                        calibrationPoints);
            kc = clsPoint2D.ClosestPoint(new clsPoint2D(linkedImagePoints[0].X, linkedImagePoints[0].Y + estDely),
                        points);

            firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
            firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
            linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
            linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
            usedPoint[ke] = true;

            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            currImagePoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            nextPoint = new clsPoint2D();
            nextImagePoint = new clsPoint2D();


            num_in_line = (int)Math.Round(((double)originalImage.Width - firstCalPoint.X) / delx) + 1;
            // Rows are counted up to the top edge: Y/120 rounded, plus 1.
            num_lines = (int)Math.Round(-firstCalPoint.Y / sy) + 1;

            for (int r = 0; r < num_lines; r++)
            {
                for (int j = 0; j < num_in_line; j++)
                {
                    nextPoint = new clsPoint2D(firstCalPoint.X + delx, firstCalPoint.Y + dely);
                    nextImagePoint = new clsPoint2D(firstImagePoint.X + delxp, firstImagePoint.Y + delyp);

                    ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                    kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                    // check, if found point is not too far away
                    if (IsInBox(calibrationPoints[ke], nextPoint, delx, delx) && IsInBox(points[kc], nextImagePoint, delxp, delxp) && (!usedPoint[ke]))
                    {
                        usedPoint[ke] = true;
                        delx = calibrationPoints[ke].X - firstCalPoint.X;
                        dely = calibrationPoints[ke].Y - firstCalPoint.Y;
                        if (j == 0)
                        {
                            sx = delx;
                            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        }
                        firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
                        linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));

                        delxp = points[kc].X - firstImagePoint.X;
                        delyp = points[kc].Y - firstImagePoint.Y;
                        if (j == 0)
                        {
                            estDelx = delxp;
                            currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                        }
                        firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                        linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));

                    }
                    else
                        j = num_in_line;
                }

                firstCalPoint = new clsPoint2D(currPoint.X, currPoint.Y);
                firstImagePoint = new clsPoint2D(currImagePoint.X, currImagePoint.Y);

                nextPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y + sy);
                nextImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y + estDely);

                ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                if (IsInBox(calibrationPoints[ke], nextPoint, delx, delx) && IsInBox(points[kc], nextImagePoint, delxp, delxp) && (!usedPoint[ke]))
                {
                    linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
                    delx = sx;
                    dely = 0;
                    firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
                    usedPoint[ke] = true;
                    linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
                    delxp = estDelx;
                    delyp = 0;
                    firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                    if (r == 0)
                    {
                        currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                    }
                }
            }

            // Third quadrant: rows walk leftward and move downward, starting one step left of the
            // central pair.
            sx = -searchWidth;
            sy = searchWidth;

            estDelx = -columnSpectrum.FundamentalFrequency;
            estDely = rowSpectrum.FundamentalFrequency;

            delx = sx;
            dely = 0;

            delxp = estDelx;
            delyp = 0;


            ke = clsPoint2D.ClosestPoint(
                new clsPoint2D(linkedCalPoints[0].X + delx, linkedCalPoints[0].Y),
                calibrationPoints);
            kc = clsPoint2D.ClosestPoint(
                new clsPoint2D(linkedImagePoints[0].X + delxp, linkedImagePoints[0].Y),
                points);

            firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
            firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
            linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
            linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
            usedPoint[ke] = true;

            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            currImagePoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            nextPoint = new clsPoint2D();
            nextImagePoint = new clsPoint2D();

            // Steps are counted to the left edge: X/120 rounded, plus 1.
            num_in_line = (int)Math.Round(-firstCalPoint.X / delx) + 1;
            num_lines = (int)Math.Round((originalImage.Height - firstCalPoint.Y) / sy) + 1;
            for (int r = 0; r < num_lines; r++)
            {
                for (int j = 0; j < num_in_line; j++)
                {
                    nextPoint = new clsPoint2D(firstCalPoint.X + delx, firstCalPoint.Y + dely);
                    nextImagePoint = new clsPoint2D(
                        firstImagePoint.X + delxp,
                        firstImagePoint.Y + delyp);

                    ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                    kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                    // check, if found point is not too far away
                    if (IsInBox(calibrationPoints[ke], nextPoint, -delx, -delx) && IsInBox(points[kc], nextImagePoint, -delxp, -delxp) && (!usedPoint[ke]))
                    {
                        usedPoint[ke] = true;
                        delx = calibrationPoints[ke].X - firstCalPoint.X;
                        dely = calibrationPoints[ke].Y - firstCalPoint.Y;
                        if (j == 0)
                        {
                            sx = delx;
                            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        }
                        firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);

                        linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));

                        delxp = points[kc].X - firstImagePoint.X;
                        delyp = points[kc].Y - firstImagePoint.Y;
                        if (j == 0)
                        {
                            estDelx = delxp;
                            currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                        }
                        firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                        linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
                    }
                    else
                        j = num_in_line;
                }

                firstCalPoint = new clsPoint2D(currPoint.X, currPoint.Y);
                firstImagePoint = new clsPoint2D(currImagePoint.X, currImagePoint.Y);

                nextPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y + sy);
                nextImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y + estDely);

                ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                if (IsInBox(calibrationPoints[ke], nextPoint, -delx, -delx) && IsInBox(points[kc], nextImagePoint, -delxp, -delxp) && (!usedPoint[ke]))
                {
                    linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
                    delx = sx;
                    dely = 0;
                    firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
                    usedPoint[ke] = true;
                    linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
                    delxp = estDelx;
                    delyp = 0;
                    firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                    if (r == 0)
                    {
                        currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                    }
                }
            }

            // Fourth quadrant: leftward and upward, starting diagonally up-left of the central
            // pair.
            sx = -searchWidth;
            sy = -searchWidth;

            estDelx = -columnSpectrum.FundamentalFrequency;
            estDely = -rowSpectrum.FundamentalFrequency;

            delx = sx;
            dely = 0;

            delxp = estDelx;
            delyp = 0;


            ke = clsPoint2D.ClosestPoint(
                new clsPoint2D(linkedCalPoints[0].X + delx, linkedCalPoints[0].Y + sy),
                calibrationPoints);
            kc = clsPoint2D.ClosestPoint(
                new clsPoint2D(linkedImagePoints[0].X + delxp, linkedImagePoints[0].Y + estDely),
                points);

            firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
            firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
            linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
            linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
            usedPoint[ke] = true;

            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            currImagePoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
            num_in_line = (int)Math.Round(-firstCalPoint.X / delx) + 1;
            num_lines = (int)Math.Round(-firstCalPoint.Y / sy) + 1;


            for (int r = 0; r < num_lines; r++)
            {
                for (int j = 0; j < num_in_line; j++)
                {
                    nextPoint = new clsPoint2D(firstCalPoint.X + delx, firstCalPoint.Y + dely);
                    nextImagePoint = new clsPoint2D(
                        firstImagePoint.X + delxp,
                        firstImagePoint.Y + delyp);

                    ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                    kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                    // check, if found point is not too far away
                    if (IsInBox(calibrationPoints[ke], nextPoint, -delx, -delx) && IsInBox(points[kc], nextImagePoint, -delxp, -delxp) && (!usedPoint[ke]))
                    {
                        usedPoint[ke] = true;
                        delx = calibrationPoints[ke].X - firstCalPoint.X;
                        dely = calibrationPoints[ke].Y - firstCalPoint.Y;
                        if (j == 0)
                        {
                            sx = delx;
                            currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        }
                        firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);

                        linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));

                        delxp = points[kc].X - firstImagePoint.X;
                        delyp = points[kc].Y - firstImagePoint.Y;
                        if (j == 0)
                        {
                            estDelx = delxp;
                            currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                        }
                        firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                        linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));

                    }
                    else
                        j = num_in_line;
                }

                firstCalPoint = currPoint;
                firstImagePoint = currImagePoint;

                nextPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y + sy);
                nextImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y + estDely);

                ke = clsPoint2D.ClosestPoint(nextPoint, calibrationPoints);
                kc = clsPoint2D.ClosestPoint(nextImagePoint, points);

                if (IsInBox(calibrationPoints[ke], nextPoint, -delx, -delx) && IsInBox(points[kc], nextImagePoint, -delxp, -delxp) && (!usedPoint[ke]))
                {
                    linkedCalPoints.Add(new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y));
                    delx = sx;
                    dely = 0;
                    firstCalPoint = new clsPoint2D(calibrationPoints[ke].X, calibrationPoints[ke].Y);
                    usedPoint[ke] = true;
                    linkedImagePoints.Add(new clsPoint2D(points[kc].X, points[kc].Y));
                    delxp = estDelx;
                    delyp = 0;
                    firstImagePoint = new clsPoint2D(points[kc].X, points[kc].Y);
                    if (r == 0)
                    {
                        currPoint = new clsPoint2D(firstCalPoint.X, firstCalPoint.Y);
                        currImagePoint = new clsPoint2D(firstImagePoint.X, firstImagePoint.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the common offset between measured and reference spots at the pupil centre. The
        /// three linked pairs nearest the centre define two planes over image x,y: one for the x
        /// offset (image − reference) and one for the y offset. The code evaluates each plane at
        /// the centre and adds the results to every reference, so the offset interpolated at the
        /// centre becomes zero.
        /// </summary>
        private void RecenterSpots(clsCircle pupil)
        {
            // Use three points to determine roll and pitch
            int lp = LinkedImagePoints.Count;
            // At least three pairs are needed to span a plane. With fewer, nothing moves.
            if (lp > 2)
            {
                List<clsPoint3D> list3D = new List<clsPoint3D>();
                List<clsPoint3D> listxD = new List<clsPoint3D>();
                List<clsPoint2D> imgPoints = new List<clsPoint2D>();
                List<clsPoint2D> calPoints = new List<clsPoint2D>();
                // Works on copies so that removing the nearest points does not touch the linked
                // lists.
                for (int p = 0; p < lp; p++)
                {
                    imgPoints.Add(new clsPoint2D(LinkedImagePoints[p].X, LinkedImagePoints[p].Y));
                    calPoints.Add(new clsPoint2D(LinkedCalPoints[p].X, LinkedCalPoints[p].Y));
                }


                for (int k = 0; k < 3; k++)
                {
                    double[] distToPupil = new double[imgPoints.Count];
                    for (int p = 0; p < imgPoints.Count; p++)
                    {
                        distToPupil[p] = clsPoint2D.Distance(pupil.Center, imgPoints[p]);
                    }
                    clsExtremum distances = new clsExtremum(distToPupil);
                    // list3D carries x offsets and listxD carries y offsets. The plane built from
                    // list3D gives delx, and the one from listxD gives dely.
                    list3D.Add(new clsPoint3D(imgPoints[distances.iMin[0]].X,
                            imgPoints[distances.iMin[0]].Y,
                            imgPoints[distances.iMin[0]].X - calPoints[distances.iMin[0]].X));
                    listxD.Add(new clsPoint3D(imgPoints[distances.iMin[0]].X,
                            imgPoints[distances.iMin[0]].Y,
                            imgPoints[distances.iMin[0]].Y - calPoints[distances.iMin[0]].Y));
                    imgPoints.RemoveAt(distances.iMin[0]);
                    calPoints.RemoveAt(distances.iMin[0]);
                }
                clsVector3D v = new clsVector3D(list3D[1].X - list3D[0].X, list3D[1].Y - list3D[0].Y, list3D[1].Z - list3D[0].Z);
                clsVector3D w = new clsVector3D(list3D[2].X - list3D[0].X, list3D[2].Y - list3D[0].Y, list3D[2].Z - list3D[0].Z);



                clsPlane yd = new clsPlane(list3D[0], clsVector3D.Cross(v, w));
                v = new clsVector3D(listxD[1].X - listxD[0].X, listxD[1].Y - listxD[0].Y, listxD[1].Z - listxD[0].Z);
                w = new clsVector3D(listxD[2].X - listxD[0].X, listxD[2].Y - listxD[0].Y, listxD[2].Z - listxD[0].Z);
                clsPlane xd = new clsPlane(listxD[0], clsVector3D.Cross(v, w));

                // The formula below solves Coefs[0]x + Coefs[1]y + Coefs[2]z + Coefs[3] = 0 for z
                // at the pupil centre. A zero Coefs[2] leaves the spots unshifted.
                if (yd.Coefs[2] != 0 && xd.Coefs[2] != 0)
                {
                    double delx = -((yd.Coefs[3] + yd.Coefs[0] * pupil.Center.X + yd.Coefs[1] * pupil.Center.Y)) / yd.Coefs[2];
                    double dely = -((xd.Coefs[3] + xd.Coefs[0] * pupil.Center.X + xd.Coefs[1] * pupil.Center.Y)) / xd.Coefs[2];
                    for (int p = 0; p < calibrationPoints.Count; p++)
                    {
                        calibrationPoints[p].X += delx;
                        calibrationPoints[p].Y += dely;
                    }


                    // The linked references are separate copies, so they need the same shift
                    // applied explicitly.
                    for (int p = 0; p < lp; p++)
                    {
                        LinkedCalPoints[p].X += delx;
                        LinkedCalPoints[p].Y += dely;
                    }
                }
            }
        }
        /// <summary>
        /// Half-open box: excluded on the low edge, included on the high edge. A negative width or
        /// height makes it empty.
        /// </summary>
        private bool IsInBox(clsPoint2D testPoint, clsPoint2D boxCenter, double boxWidth, double boxHeight)
        {
            if (testPoint.X > boxCenter.X - 0.5 * boxWidth &&
                testPoint.X <= boxCenter.X + 0.5 * boxWidth &&
                testPoint.Y > boxCenter.Y - 0.5 * boxHeight &&
                testPoint.Y <= boxCenter.Y + 0.5 * boxHeight)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// For each linked pair, computes the position and slope. Position is the reference's pixel
        /// offset from the pupil centre divided by (afocal magnification × pixels per mm). Slope is
        /// the reference-to-measured displacement in camera mm times the magnification, over the
        /// lenslet focal length. Example: a 5-pixel shift at 100 px/mm is 0.05 mm; with
        /// magnification 1 and f = 5 mm the slope is 0.01. The x and y signs differ because image y
        /// grows downward.
        /// </summary>
        private void CalculateGradients()
        {
            int lc = linkedCalPoints.Count; // center points

            coord = new List<clsPoint2D>(); // [mm] 
            gradient = new List<clsVector2D>(); // [rad]

            for (int i = 0; i < lc; i++)
            {
                double tx = (linkedCalPoints[i].X - pupil.Center.X) / (shInfo.XAfocalMag * shInfo.Camera.Xpixpermm);
                double ty = (pupil.Center.Y - linkedCalPoints[i].Y) / (shInfo.YAfocalMag * shInfo.Camera.Ypixpermm);


                coord.Add(new clsPoint2D(tx, ty));

                double xx = (linkedCalPoints[i].X - linkedImagePoints[i].X) / shInfo.Camera.Xpixpermm;
                double yy = (linkedImagePoints[i].Y - linkedCalPoints[i].Y) / shInfo.Camera.Ypixpermm;


                double sx = shInfo.XAfocalMag * xx / shInfo.Lenslet.LensletF;
                double sy = shInfo.YAfocalMag * yy / shInfo.Lenslet.LensletF;
                gradient.Add(new clsVector2D(sx, sy));
            }
        }

        /// <summary>
        /// Fits Zernike slopes twice with the same samples and radius. The fit whose first argument
        /// is 6 becomes zernikeFit, and the fit whose first argument is 2 feeds the prescription.
        /// It then fits straight lines to dW/dx against x and dW/dy against y for the anamorphic
        /// ratio.
        /// </summary>
        private void ReconstructWavefront()
        {
            int n = gradient.Count;
            double[] x = new double[n];
            double[] y = new double[n];
            double[] dwx = new double[n];
            double[] dwy = new double[n];
            clsPoint2D[] gradientX = new clsPoint2D[n];
            clsPoint2D[] gradientY = new clsPoint2D[n];


            for (int i = 0; i < n; i++)
            {
                x[i] = coord[i].X;
                y[i] = coord[i].Y;
                dwx[i] = gradient[i].X;
                dwy[i] = gradient[i].Y;
                gradientX[i] = new clsPoint2D(x[i], dwx[i]);
                gradientY[i] = new clsPoint2D(y[i], dwy[i]);
            }

            double maxr = maxRadius;
            // The default radius converts the pupil radius from pixels to mm using the x scaling
            // only. Example: 300 px at 100 px/mm and magnification 1 gives 3 mm.
            if (maxr <= 0)
                maxr = pupil.Radius / (shInfo.Camera.Xpixpermm * shInfo.XAfocalMag);

            // fit phase, starting withf actual 6th Zernike
            double[] zernikeCoef = clsZernike.FitZernikeSlopes(6, maxr, x, y, dwx, dwy);
            zernikeFit = new clsZernike(zernikeCoef, maxr);

            // fit phase, starting withf focus Zernike
            zernikeCoef = clsZernike.FitZernikeSlopes(2, maxr, x, y, dwx, dwy);
            prescription = new clsPrescription(new clsZernike(zernikeCoef, maxr));

            clsLine2D lineX = new clsLine2D(gradientX);
            clsLine2D lineY = new clsLine2D(gradientY);

            // A zero y slope gives an infinite or NaN ratio in double arithmetic rather than an
            // exception.
            anamorphicRatio = lineX.Slope / lineY.Slope;
        }

        /// <summary>
        /// Table indexed [column, row], with headers in row 0 and one row per linked pair. The
        /// Zernike column holds one coefficient per row, and the anamorphic ratio appears only in
        /// row 1. Process must have run first.
        /// </summary>
        public string[,] SummaryGrid()
        {
            int lp = linkedCalPoints.Count;
            string[,] grid = new string[8, lp + 1];

            grid[0, 0] = "Cal Point";
            grid[1, 0] = "True Point";
            grid[2, 0] = "x-coord";
            grid[3, 0] = "y-coord";
            grid[4, 0] = "dWdx";
            grid[5, 0] = "dWdy";
            grid[6, 0] = String.Format("Zernikes {0:f2}", zernikeFit.MaxR);
            grid[7, 0] = "Anamorphic";


            for (int k = 0; k < lp; k++)
            {
                grid[0, k + 1] = linkedCalPoints[k].ToString();
                grid[1, k + 1] = linkedImagePoints[k].ToString();
                grid[2, k + 1] = coord[k].X.ToString();
                grid[3, k + 1] = coord[k].Y.ToString();
                grid[4, k + 1] = gradient[k].X.ToString();
                grid[5, k + 1] = gradient[k].Y.ToString();

            }
            for (int k = 0; k < zernikeFit.ACoef.Length; k++)
                grid[6, k + 1] = zernikeFit.ACoef[k].ToString();

            grid[7, 1] = anamorphicRatio.ToString();
            return grid;
        }

        /// <summary>
        /// Copies the image into 24 bpp and marks it. For 8-bit indexed input, each palette index
        /// byte is written to all three channels, so the palette is treated as gray levels. Other
        /// formats are cloned. Calibration draws only the reference spots. All and Measured both
        /// draw linked pairs and the pupil, and any other value returns the unmarked copy.
        /// </summary>
        public unsafe Bitmap CreateSpotImage(SpotImageType type)
        {
            // need to convert to 24 bpp images to mark measured spots
            int NX = originalImage.Width;
            int NY = originalImage.Height;
            Bitmap tempImg = new Bitmap(NX, NY, PixelFormat.Format24bppRgb);

            if (originalImage.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                BitmapData srcData = originalImage.LockBits(
                    new Rectangle(0, 0, NX, NY),
                    ImageLockMode.ReadOnly,
                    PixelFormat.Format8bppIndexed);

                BitmapData dstData = tempImg.LockBits(
                    new Rectangle(0, 0, NX, NY),
                    ImageLockMode.WriteOnly,
                    PixelFormat.Format24bppRgb);

                int bpp = 3;


                for (int row = 0; row < NY; row++)
                {
                    byte* sourcePixel = (byte*)srcData.Scan0 + (row * srcData.Stride);
                    byte* targetPixel = (byte*)dstData.Scan0 + (row * dstData.Stride);
                    for (int px = 0; px < NX; px++)
                    {
                        byte val = sourcePixel[px];
                        targetPixel[px * bpp + 0] = val;
                        targetPixel[px * bpp + 1] = val;
                        targetPixel[px * bpp + 2] = val;

                    }
                }
                tempImg.UnlockBits(dstData);
                originalImage.UnlockBits(srcData);
            
            
            
            }
            else
                tempImg = (Bitmap)originalImage.Clone();


            switch (type)
            {
                case SpotImageType.All:
                    tempImg = DrawMeasuredSpots(tempImg);
                    tempImg = DrawPupil(tempImg);
                    break;
                case SpotImageType.Calibration:
                    tempImg = DrawCalibrationSpots(tempImg);
                    break;
                case SpotImageType.Measured:
                    tempImg = DrawMeasuredSpots(tempImg);
                    tempImg = DrawPupil(tempImg);
                    break;


            }





            return tempImg;
        }

        #region Utility Functions
        /// <summary>
        /// Marks each reference with a 3×3 blue square, using X as the column. Points within one
        /// pixel of an edge are skipped so the square stays inside the image.
        /// </summary>
        private Bitmap DrawCalibrationSpots(Bitmap tempImg)
        {
            for (int j = 0; j < calibrationPoints.Count; j++)
            {
                int tempR = (int)Math.Round((Double)calibrationPoints[j].X);
                int tempC = (int)Math.Round((Double)calibrationPoints[j].Y);
                if (tempR >= 1 && tempR < tempImg.Width - 1 && tempC >= 1 && tempC < tempImg.Height - 1)
                {
                    for (int r = -1; r <= 1; r++)
                    {
                        for (int c = -1; c <= 1; c++)
                        {
                            tempImg.SetPixel(tempR + r, tempC + c, Color.Blue);
                        }
                    }
                }
            }
            return tempImg;
        }
        /// <summary>
        /// Draws each linked pair: the measured spot in red, then its reference in blue, so an
        /// overlapping reference covers the measured mark.
        /// </summary>
        private Bitmap DrawMeasuredSpots(Bitmap tempImg)
        {
            int lc = linkedCalPoints.Count;

            for (int j = 0; j < lc; j++)
            {
                int tempxc = (int)Math.Round((Double)linkedCalPoints[j].X);
                int tempyc = (int)Math.Round((Double)linkedCalPoints[j].Y);
                int tempxi = (int)Math.Round((Double)linkedImagePoints[j].X);
                int tempyi = (int)Math.Round((Double)linkedImagePoints[j].Y);
                if (tempxi >= 1 && tempxi < tempImg.Width - 1 && tempyi >= 1 && tempyi < tempImg.Height - 1)
                {
                    for (int r = -1; r <= 1; r++)
                    {
                        for (int c = -1; c <= 1; c++)
                        {
                            tempImg.SetPixel(tempxi + r, tempyi + c, Color.Red);
                        }
                    }
                }
                if (tempxc >= 1 && tempxc < tempImg.Width - 1 && tempyc >= 1 && tempyc < tempImg.Height - 1)
                {
                    for (int r = -1; r <= 1; r++)
                    {
                        for (int c = -1; c <= 1; c++)
                        {
                            tempImg.SetPixel(tempxc + r, tempyc + c, Color.Blue);
                        }
                    }
                }
            }
            return tempImg;
        }
        private Bitmap DrawPupil(Bitmap tempImg)
        {
            // Converts the fit radius from mm back to pixels. Example: 3 mm × 100 px/mm × 1 = 300
            // px.
            int pr = (int)Math.Round(zernikeFit.MaxR * shInfo.Camera.Xpixpermm * shInfo.XAfocalMag);
            // Each column gets its top and bottom circle rows, and the next loop gives each row
            // its left and right columns. Together they leave no gaps where the circle runs
            // steeply.
            for (int j = 0; j < tempImg.Width; j++)
            {
                double sqrtarg = pr * pr - Math.Pow(j - pupil.Center.X, 2);
                if (sqrtarg >= 0)
                {
                    int row1 = (int)Math.Round(pupil.Center.Y - Math.Sqrt(sqrtarg));
                    int row2 = (int)Math.Round(pupil.Center.Y + Math.Sqrt(sqrtarg));
                    if (row1 < tempImg.Height && row1 >= 0)
                        tempImg.SetPixel(j, row1, Color.Green);
                    if (row2 < tempImg.Height && row2 >= 0)
                        tempImg.SetPixel(j, row2, Color.Green);
                }
            }
            for (int j = 0; j < tempImg.Height; j++)
            {
                double sqrtarg = pr * pr - Math.Pow(j - pupil.Center.Y, 2);
                if (sqrtarg >= 0)
                {
                    int col1 = (int)Math.Round(pupil.Center.X - Math.Sqrt(sqrtarg));
                    int col2 = (int)Math.Round(pupil.Center.X + Math.Sqrt(sqrtarg));

                    if (col1 < tempImg.Width && col1 >= 0)
                        tempImg.SetPixel(col1, j, Color.Green);
                    if (col2 < tempImg.Width && col2 >= 0)
                        tempImg.SetPixel(col2, j, Color.Green);

                }
            }
            // Draws a cross with arms of ±3 pixels at the pupil centre, each arm only when it fits
            // inside the image.
            int cross_pix = 3;
            int cen0 = (int)Math.Round(pupil.Center.X);
            int cen1 = (int)Math.Round(pupil.Center.Y);
            for (int j = -cross_pix; j <= cross_pix; j++)
            {
                if (cen0 >= cross_pix && cen0 < tempImg.Width - cross_pix && cen1 >= 0 && cen1 < tempImg.Height)
                    tempImg.SetPixel(cen0 + j, cen1, Color.Green);

                if (cen0 >= 0 && cen0 < tempImg.Width && cen1 >= cross_pix && cen1 < tempImg.Height - cross_pix)
                    tempImg.SetPixel(cen0, cen1 + j, Color.Green);
            }
            return tempImg;
        }
        #endregion
    }
}
