/*
 * Fits radial slope values at polar sample points with a series of basis terms Ynm built from
 * clsZernike, then reports the fitted values, the residuals and their RMS. Samples equal to the
 * noData value are left out of the fit and marked noData in the outputs. Coefficients sit in a
 * 1-based array with index 0 unused, ordered by n = 1..order and m = -n..n in steps of 2.
 * Reconstruct, RemoveTilt, CalculateOrder and j_Given_nm all rely on that layout. Static helpers
 * evaluate the series at one point or on a square grid over the unit disc; the grid form replaces
 * the tilt terms first.
 */
using System;
using Exocortex.DSP;
using DotNetMatrix;
using System.Collections.Generic;
using System.Linq;


namespace Theta
{
    public class clsZernikeRadialSlope
    {
        //Used to create zernike polynomal object. 
        // This is used because the zernike fit is 
        //done on polar coordinate data.  
        //This contructor allows topography object 
        //to be passed in, and the assignement of polar form
        //of axial power in dioptres to be done here. 

        //NoData values are marked with the noData value passed in.
        private clsPoint2D[] coord;
        /// <summary>
        /// Polar positions of the samples; R is divided by maxR before evaluation, so the fit works
        /// on normalized radius.
        /// </summary>
        private clsPolarPoint2D[] polarCoord;
        private double[] radialSlope;
        private double[] radialSlopeFit;
        private double[] radialSlopeError;
        /// <summary>
        /// Root mean square of the residuals over valid samples; it stays 0 when every sample is
        /// noData.
        /// </summary>
        private double rmsError;
        private double maxR;
        private int order;
        private int terms;
        /// <summary>
        /// 1-based coefficient array; index 0 is left at 0.
        /// </summary>
        private double[] aCoef;
        private double noData;

        //This one retains topoexam noData values:
        public clsZernikeRadialSlope(clsTopoExam topoExam, double maxr, int order)
        {
            int terms = topoExam.AxialPower.Length;
            double[] radSlope = new double[terms];
            clsPolarPoint2D[] polarPts = new clsPolarPoint2D[terms];
            for (int i = 0; i < terms; i++)
            {
                double thisAP = topoExam.AxialPower[i];
                polarPts[i] = topoExam.PolarCoord[i];
                if (thisAP != topoExam.NoData)
                {
                    // Radial slope here is axial power times the sample's radius R. A sample
                    // without axial power keeps the exam's noData marker, which HandleConstruction
                    // then uses as the skip value.
                    radSlope[i] = polarPts[i].R * thisAP;
                }
                else
                {
                    radSlope[i] = topoExam.NoData;
                }
            }

            HandleConstruction(polarPts, radSlope, maxr, order, topoExam.NoData);
        }



        //This contructor takes normal polar points:
        public clsZernikeRadialSlope(clsPolarPoint2D[] polarPts, double[] radial_slope, double maxr, int order, double badData)
        {
            HandleConstruction(polarPts, radial_slope, maxr, order, badData);
        }

        /// <summary>
        /// The fields must be set before FitZernikeRadialSlopes runs, because the fit reads them.
        /// Afterwards the fit and residual arrays are rebuilt here for every sample, replacing
        /// those the fit produced. The squared residuals of valid samples feed rmsError; residuals
        /// of 1 and -1 on two samples give sqrt(2/2) = 1.
        /// </summary>
        private void HandleConstruction(clsPolarPoint2D[] polarPts, double[] radial_slope, double maxr, int order, double badData)
        {
            polarCoord = polarPts;
            radialSlope = radial_slope;
            maxR = maxr;
            this.order = order;
            noData = badData;
            FitZernikeRadialSlopes();

            int num = polarPts.Length;
            radialSlopeFit = new double[num];
            radialSlopeError = new double[num];
            double error = 0;
            double numValues = 0;
            for (int i = 0; i < num; i++)
            {
                if (radialSlope[i] != noData)
                {
                    radialSlopeFit[i] = Reconstruct(aCoef, polarCoord[i].R / maxR, polarCoord[i].Theta);
                    radialSlopeError[i] = radialSlope[i] - radialSlopeFit[i];
                    error += radialSlopeError[i] * radialSlopeError[i];
                    numValues += 1;
                }
                else
                {
                    radialSlopeFit[i] = noData;
                    radialSlopeError[i] = noData;
                }
            }

            // With no valid sample the division is skipped and rmsError keeps its previous value.
            if (numValues != 0)
            {
                rmsError = Math.Sqrt(error / numValues);
            }
        }

        public double RMSError
        {
            get { return rmsError; }
            set { rmsError = value; }
        }

        public clsPoint2D[] Coord
        {
            get { return coord; }
            set { coord = value; }
        }

        public clsPolarPoint2D[] PolarCoord
        {
            get { return polarCoord; }
            set { polarCoord = value; }
        }

        public double[] RadialSlope
        {
            get { return radialSlope; }
            set { radialSlope = value; }
        }

        public double[] RadialSlopeFit
        {
            get { return radialSlopeFit; }
            set { radialSlopeFit = value; }
        }

        public double[] RadialSlopeError
        {
            get { return radialSlopeError; }
            set { radialSlopeError = value; }
        }

        public double[] ACoef
        {
            get { return aCoef; }
            set { aCoef = value; }
        }

        public double MaxR
        {
            get { return maxR; }
            set { maxR = value; }
        }

        public double NoData
        {
            get { return noData; }
        }

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// Multiplies clsZernike.Nnm(n-1, m) by clsZernike.Rnm(n-1, |m|-1, R), then by cos(mθ) for
        /// m &gt; 0 or sin(|m|θ) for m &lt; 0; m = 0 uses the product alone. Callers pass R already
        /// divided by maxR.
        /// </summary>
        public static double Ynm(int n, int m, clsPolarPoint2D pt)
        {
            double nr = clsZernike.Nnm(n - 1, m) * clsZernike.Rnm(n - 1, Math.Abs(m) - 1, pt.R);
            if (m == 0)
            {
                return nr;
            }
            if (m > 0)
            {
                return nr * Math.Cos(m * pt.Theta);
            }
            return nr * Math.Sin(-m * pt.Theta);
        }

        /// <summary>
        /// Collects the indices of valid samples and builds one row per valid sample, with one
        /// column per basis term evaluated at normalized radius, then solves for the coefficients.
        /// The column loops write N(N+3)/2 columns for order N (9 for order 3), so numCoef from
        /// clsZernike.OSAj_Given_nm must cover them.
        /// </summary>
        private void FitZernikeRadialSlopes()
        {
            List<int> rings = new List<int>();
            for (int i = 0; i < radialSlope.Length; i++)
            {
                if (radialSlope[i] != noData)
                {
                    rings.Add(i);
                }
            }
            int numCoef = clsZernike.OSAj_Given_nm(this.order, this.order);

            //Setup matB:
            DotNetMatrix.GeneralMatrix matB = new GeneralMatrix(rings.Count, 1);
            for (int i = 0; i < rings.Count; i++)
            {
                // The right-hand side holds only valid samples, in the same order as the rows of
                // matA.
                matB.SetElement(i, 0, radialSlope[rings[i]]); 
            }    

            //Setup cols:
            DotNetMatrix.GeneralMatrix matA = new GeneralMatrix(rings.Count, numCoef);
            for (int i = 0; i < rings.Count; i++)
            {
                 //add this to the matrix
                int ncoef = 0;
                 for (int j = 1; j <= order; j++)
                    {
                        for (int k = -j; k <= j; k = k + 2)
                        {
                            var Rho = polarCoord[rings[i]].R / maxR;
                            var Theta = polarCoord[rings[i]].Theta;
                            var val = Ynm(j, k, new clsPolarPoint2D(Rho, Theta));
                            matA.SetElement(i, ncoef, val);
                            ncoef++;
                        }
                    }
            }

            //Solve the least squares system:
            DotNetMatrix.GeneralMatrix matX = matA.Solve(matB);

            //Turn Dot Net Matrix solution into C# double array:
            double[] coefs = new double[matX.RowDimension + 1];
            for (int i = 0; i < matX.RowDimension; i++)
            {
                // Solution row i goes to index i + 1, leaving coefs[0] at 0 so the array matches
                // the 1-based layout used by Reconstruct and j_Given_nm.
                coefs[i + 1] = matX.GetElement(i, 0);
            }
            aCoef = coefs;            

            //Then we will construct our predicted radial slope array, radialSlopeFit:
            //First, we have to initialize our length of our radialSlope fit:
            radialSlopeFit = new double[radialSlope.Length];
            radialSlopeError = new double[radialSlope.Length];

            //Initialize radial slope fit and error to noData:
            for (int i = 0; i < rings.Count; i++)
            {
                radialSlopeFit[i] = noData;
                radialSlopeError[i] = noData;
            }

            //Fill in radialSlope fit at the ring location
            for (int i = 0; i < rings.Count; i++)
            {
                double Rho = polarCoord[rings[i]].R / maxR;
                double Theta = polarCoord[rings[i]].Theta;
                // Each valid sample gets its fitted value and residual at its own index.
                radialSlopeFit[rings[i]] = Reconstruct(aCoef, Rho, Theta);

                radialSlopeError[rings[i]] = radialSlope[rings[i]] - radialSlopeFit[rings[i]];
            }
        }

        /// <summary>
        /// Maps one basis term on a dim by dim grid. Columns run x from -1 to 1 and rows run y from
        /// 1 down to -1. Points outside the unit disc get noData, and the array is indexed [column,
        /// row]. For dim = 3 the x values are -1, 0 and 1, and the four corners fall outside the
        /// disc.
        /// </summary>
        public static double[,] Map(int n, int m, int dim, double coef, double noData)
        {
            double interval = 1.0 / ((double)dim - 1.0);
            double[,] map = new double[dim, dim];

            for (int r = 0; r < dim; r++)
            {
                for (int c = 0; c < dim; c++)
                {
                    // interval is 1/(dim-1), so doubling it makes x and y run from -1 to 1
                    // across the grid, the same span Reconstruct uses.
                    double x = -1.0 + 2.0 * c * interval;
                    double y = 1.0 - 2.0 * r * interval;
                    double rho = Math.Sqrt(x * x + y * y);
                    double theta = Math.Atan2(y, x);
                    if (rho > 1)
                    {
                        map[c, r] = noData;
                    }
                    else
                    {
                        map[c, r] = Ynm(n, m, new clsPolarPoint2D(rho, theta));
                    }
                }
            }
            return map;
        }
    

        /// <summary>
        /// Sums coefs[ind]·Ynm over the 1-based layout, up to the order CalculateOrder derives from
        /// the array length; rho must be a normalized radius.
        /// </summary>
        public static double Reconstruct(double[] coefs, double rho, double theta)
        {
            int ord = CalculateOrder(coefs.Length);
            double res = 0;
            int ind = 1;
            for (int i = 1; i <= ord; i++)
            {
                for (int j = -i; j <= i; j = j + 2)
                {
                    res += coefs[ind] * Ynm(i, j, new clsPolarPoint2D(rho, theta));
                    ind++;
                }
            }
            return res;
        }

        /// <summary>
        /// Computes the same sum with the stored coefficients. Vergence divides by maxR·rho, the
        /// unnormalized radius, and returns 0 at the centre. Slope returns the sum as it is,
        /// without the division by maxR that the grid overload applies.
        /// </summary>
        public double Reconstruct(double rho, double theta, ZernikeSlopeReconType type)
        {
            int ord = CalculateOrder(aCoef.Length);
            double res = 0;
            int ind = 1;
            for (int i = 1; i <= ord; i++)
            {
                for (int j = -i; j <= i; j = j + 2)
                {
                    res += aCoef[ind] * Ynm(i, j, new clsPolarPoint2D(rho, theta));
                    ind++;
                }
            }

            if (type == ZernikeSlopeReconType.Vergence)
            {
                if (rho == 0)
                {
                    res = 0;
                }
                else
                {
                    res = res / (maxR * rho);
                }
            }

            return res;
        }


        /// <summary>
        /// Derives the order from the coefficient array length and delegates to the grid overload.
        /// </summary>
        public static double[,] Reconstruct(double[] coefs, int dim, double maxr, double noData, ZernikeSlopeReconType type)
        {
            int ord = CalculateOrder(coefs.Length);
            return Reconstruct(coefs, ord, dim, maxr, noData, type);
        }
            
        /// <summary>
        /// Evaluates the series on the same grid as Map, after RemoveTilt has replaced the two tilt
        /// coefficients. RemoveTilt returns a new array, so the caller's coefficients are not
        /// changed. Slope divides each value by maxr; Vergence divides by maxr·rho, with 0 at the
        /// centre.
        /// </summary>
        public static double[,] Reconstruct(double[] coefs, int order, int dim, double maxr, double noData, ZernikeSlopeReconType type)
        {
            coefs = RemoveTilt(coefs);
            double[,] recon = new double[dim, dim];
            double interval = 2.0 / ((double)dim - 1.0);
            int ord = order;
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    double x = -1.0 + j * interval;
                    double y = 1.0 - i * interval;
                    double rho = Math.Sqrt((x * x) + (y * y));

                    double theta = Math.Atan2(y, x);

                    if (rho > 1)
                    {
                        recon[j, i] = noData;
                    }
                    else
                    {
                        int ind = 1;
                        double res = 0;
                        for (int n = 1; n <= ord; n++)
                        {
                            for (int m = -n; m <= n; m = m + 2)
                            {
                                res += coefs[ind] * Ynm(n, m, new clsPolarPoint2D(rho, theta));
                                ind++;
                            }
                        }
                        //uses maxr the input and not the member variable
                        switch (type)
                        {
                            case ZernikeSlopeReconType.Slope:
                                recon[j, i] = res / maxr;
                                break;
                            case ZernikeSlopeReconType.Vergence:
                                if (rho == 0)
                                {
                                    recon[j, i] = 0;
                                }
                                else
                                {
                                    recon[j, i] = res / (maxr * rho);
                                }
                                break;
                        }
                    }
                }
            }
            return recon;
        }

        /// <summary>
        /// Copies every coefficient from index 3 on, then rebuilds indices 1 and 2 from the
        /// odd-order m = -1 and m = +1 terms. For n = 3, 5, 7 and so on up to the derived order,
        /// each term adds sign·Nnm(n-1, 1)·a[j], with sign +1 for n = 3, -1 for n = 5, alternating
        /// onward, and both sums are divided by √2. The incoming a[1] and a[2] do not enter the
        /// result.
        /// </summary>
        public static double[] RemoveTilt(double[] a)
        {
            //The argument a is a vector of coefficients, starting at index 1.
            double[] aTilt = new double[a.Length];
            int reducedOrder;

            double Pv, Ph;
            int jIndexForY10, jIndexForY11;

            int n;
            int m;
            for (n = 3; n < a.Length; n++)
            {
                aTilt[n] = a[n];  //Set aTilt = a minus the tilt terms
            }

            reducedOrder = CalculateOrder(a.Length);

            //Pv is the Vertical Prism
            //Ph is the Horizontal Prism
            Pv = 0;
            Ph = 0;
            // For n = 3, j_Given_nm gives 6 + 1 = 7 for m = -1 and 8 for m = +1, matching those
            // terms' places in the 1-based layout.
            for (n = 3; n <= reducedOrder; n += 2) //Get all necessary n's (step of 2);
            {
                //using the recurrence formula
                //that removed need for Pnm
                double recurrenceThingy = clsZernike.Nnm(n -1, 1);
                m = -1;
                jIndexForY10 = j_Given_nm(n, m);
                Pv += Math.Pow(-1, ((n + 1.0) / 2.0)) * recurrenceThingy * a[jIndexForY10];

                m = 1;
                jIndexForY11 = j_Given_nm(n, m);
                Ph += Math.Pow(-1, ((n + 1.0) / 2.0)) * recurrenceThingy * a[jIndexForY11];
            }
            aTilt[1] = Pv / Math.Sqrt(2);
            aTilt[2] = Ph / Math.Sqrt(2);

            return aTilt;
        }

        //This assumes that there are no padding zeros in the
        //padded matices to act as indicies for an array.
        public static int CalculateOrder(int numberOfTerms)
        {
            // Inverts the term count: order N holds N(N+3)/2 terms, which makes 9 + 8·terms equal
            // to (2N + 3)². An array of length 10 holds 9 terms and gives (-3 + 9)/2 = 3. Ceiling
            // rounds a partly filled last order up.
            int n = numberOfTerms - 1;
            return (int)(Math.Ceiling(0.5 * (-3 + Math.Sqrt(9 + (8 * n)))));
        }

        //This is the same as OSA but one indexing. Complicated because of interleavng
        public static int j_Given_nm(int n, int m)
        {
            // n(n+1)/2 is the index of m = -n, and (n + m)/2 counts steps of 2 from there. n + m
            // is always even in the loops here, so the integer division is exact; n = 2, m = 0
            // gives 3 + 1 = 4.
            return (int)((n * (n + 1) / 2) + ((n + m) / 2));
        }

        // RMS Vergence error between true radial slope vergence and 
        // reconstructed radial slope vergence.
        public static double RMSVergenceError(clsZernikeRadialSlope zrs)
        {
            int numValues = zrs.radialSlope.Length;
            int numAdded = 0;
            double error = 0;

            for (int i = 0; i < numValues; i++)
            {
                // Samples at R = 0 are skipped because the vergence divides by R.
                if (zrs.radialSlope[i] != zrs.NoData && zrs.polarCoord[i].R != 0)
                {
                    double trueRS = zrs.radialSlope[i];
                    double fitRS = zrs.RadialSlopeFit[i];
                    double rho = zrs.polarCoord[i].R;
                    // Each slope s becomes (337.5 / MaxR)·s / (R·√(1 + s²)) using the raw radius
                    // R; the fitted slope is taken from RadialSlopeFit at the same index.
                    double trueV = (337.5 / zrs.MaxR) * trueRS / (rho * Math.Sqrt(1 + trueRS * trueRS));
                    double fitV = (337.5 / zrs.MaxR) * fitRS / (rho * Math.Sqrt(1 + fitRS * fitRS));
                    error += ((trueV - fitV) * (trueV - fitV));
                    numAdded += 1;
                }
            }
            // Returns 0 when no sample qualifies.
            if (numAdded != 0)
            {
                return Math.Sqrt(error / numAdded);
            }
            else 
            {
                return 0;
            }

        }
    }
}
