/*
 * Expands a complex pupil into Zernike coefficients. From them it derives the power of each term,
 * a running total of that power, a printable table, a sampled reconstruction, and FFT-based PSF
 * and OTF objects. One constructor integrates a supplied pupil function numerically over
 * quadrature points. The other two build rotationally symmetric coefficients in closed form,
 * stored so that index k stands for n = 2k. Each constructor fills bnm, bnorm (|b|²/(n+1)) and
 * bsum (running sum of bnorm), except a fit given no pupil function. Quadrature arrays exist only
 * after a fitted construction, and the PSF is built once and then reused.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// A class for decomposing pupil data into Zernike terms
    /// </summary>
    public class clsPupilDecomposition
    {
        /// <summary>
        /// Function that returns the complex pupil value at rho and theta
        /// </summary>
        /// <param name="rho">Radial coordinate</param>
        /// <param name="theta">Angular coordinate</param>
        /// <returns></returns>
        public delegate clsComplex CalculatePupilValue(double rho, double theta);

        #region private properties
        /// <summary>
        /// Highest radial degree n in the expansion; the in-focus clear pupil sets it to 1 while
        /// storing a single n = 0 coefficient.
        /// </summary>
        int order;
        /// <summary>
        /// Radial quadrature nodes, set only by GetQuadratureValues during a fit.
        /// </summary>
        double[] rho;
        /// <summary>
        /// Azimuthal nodes for each radial ring, indexed [ring, azimuth step].
        /// </summary>
        double[,] theta;
        /// <summary>
        /// Radial quadrature weights, matching rho entry for entry.
        /// </summary>
        double[] wj;
        /// <summary>
        /// Running power total: entry j equals bnorm[0] + ... + bnorm[j].
        /// </summary>
        double[] bsum;
        /// <summary>
        /// Expansion coefficients. A fit orders them by n, then by m from −n to n in steps of 2;
        /// analytic constructors index them by k with n = 2k.
        /// </summary>
        clsComplex[] bnm;
        double[] bnorm;
        string[,] summary;
        /// <summary>
        /// Radial and azimuthal point counts of the last quadrature set-up.
        /// </summary>
        int nr;
        int nq;
        /// <summary>
        /// Pupil function given to the fitting constructor. It is null in analytic instances, which
        /// is how ReconstructionMap and GetPSF_FFT choose RotationalPupilValue instead.
        /// </summary>
        CalculatePupilValue localPupilValue;
        /// <summary>
        /// PSF cached by the first GetPSF_FFT call.
        /// </summary>
        clsPointSpreadFunction psfFFT;
        clsOpticalTransferFunction otfFFT;
        /// <summary>
        /// Stays none unless an analytic constructor sets rotational; CreateSummary chooses its
        /// column labels by it.
        /// </summary>
        PupilSymmetry symmetry = PupilSymmetry.none;
        /// <summary>
        /// Relative transmitted power of the pupil; the fitting constructor leaves it at its
        /// default of 0.
        /// </summary>
        double transmission;
        #endregion

        /// <summary>
        /// Constructor for pupil decomposition
        /// </summary>
        /// <remarks>Fits function to pupil, not pupil to function.</remarks>
        /// <param name="localPupilValue">Function that gives the pupil value at rho and theta</param>
        /// <param name="NradialPoints">Number of radial quadrature points</param>
        /// <param name="NazimuthalPoints">Number of azimuthal quadrature points</param>
        /// <param name="order">Order of Zernike polynomials</param>
        /// <param name="symmetry">Pupil symmetry</param>
        public clsPupilDecomposition(CalculatePupilValue localPupilValue, int NradialPoints, int NazimuthalPoints, int order, PupilSymmetry symmetry) 
        {
            // Only order and the pupil function are stored here. The symmetry argument steers
            // FitPupil alone and the symmetry field stays none, so Summary uses per-(n,m) labels.
            this.order = order;
            this.localPupilValue = localPupilValue;
            FitPupil(localPupilValue, NradialPoints, NazimuthalPoints, order, symmetry);
        }

        /// <summary>
        /// Expands a clear pupil with a flat wavefront error ring into the Zernike basis.
        /// </summary>
        /// <param name="order">Order of expansion.</param>
        /// <param name="W20">Defocus aberration in waves.</param>
        /// <param name="epsilon1">Normalized inner diameter of wavefront error ring.</param>
        /// <param name="epsilon2">Normalized outer diameter of wavefront error ring.</param>
        public clsPupilDecomposition(int order, double W20, double epsilon1, double epsilon2) 
        {
            // Area fraction of the annulus between the two normalized radii, e.g. ε1 = 0.5 and ε2
            // = 1 give 1 − 0.25 = 0.75; the running sums are divided by it at the end.
            transmission = epsilon2 * epsilon2 - epsilon1 * epsilon1;
            symmetry = PupilSymmetry.rotational;
            this.order = order;
            // The loop visits only even n, so order/2 + 1 slots hold n = 0, 2, …, order; order 4
            // or 5 both give 3 slots.
            bnm = new clsComplex[order / 2 + 1];
            bnorm = new double[order / 2 + 1];
            bsum = new double[order / 2 + 1];
            for (int n = 0; n <= order; n += 2) {
                // Without defocus, each edge contributes its squared radius times R(n,0) − R(n,2)
                // at that radius. The inner edge is subtracted from the outer one and the result
                // is scaled by n+1.
                if (W20 == 0) {
                    double a = epsilon2 * epsilon2 * (clsZernike.Rnm_Recurrence(n, 0, epsilon2) - clsZernike.Rnm_Recurrence(n, 2, epsilon2));
                    double b = epsilon1 * epsilon1 * (clsZernike.Rnm_Recurrence(n, 0, epsilon1) - clsZernike.Rnm_Recurrence(n, 2, epsilon1));
                    bnm[n / 2] = new clsComplex((n + 1) * (a - b), 0.0);
                }
                else {
                    // bRing evaluates the defocused term up to one radius; the outer value minus
                    // the inner one, times n+1, gives the ring coefficient.
                    bnm[n / 2] = clsComplex.Multiply(n + 1.0, clsComplex.Subtract(bRing(n, W20, epsilon2), bRing(n, W20, epsilon1)));
                }
                // Power of term n is |b|²/(n+1); for example b = 1 at n = 0 gives 1.
                bnorm[n / 2] = clsComplex.ModulusSquared(bnm[n / 2]) / (n + 1.0);
                // bsum accumulates bnorm, so bsum[k] is the total power through n = 2k.
                if (n == 0) {
                    bsum[0] = bnorm[0];
                }
                else {
                    bsum[n / 2] = bsum[n / 2 - 1] + bnorm[n / 2];
                }
            }
            // Each running sum is expressed relative to the annulus transmission computed above.
            for (int i = 0; i < bsum.Length; i++) {
                bsum[i] /= transmission;
            }
        }
        #region clsPupilDecomposition
        /// <summary>
        /// Expand clear-pupil defocus aberration into the rotationally symmetric Zernike modes.
        /// </summary>
        /// <param name="order">Order of expansion.</param>
        /// <param name="W20">Defocus aberration in waves.</param>
        /// <param name="alpha20">Transverse aperture factor.</param>
        public clsPupilDecomposition(int order, double W20, double alpha20) 
        {
            // alpha20 = 0 selects the unapodized formulas. There the apodized transmission (1 −
            // e^(−2α))/(2α) would be 0/0; its limit is 1, matching the 1.0 used below.
            if (alpha20 == 0) { // clear pupil
                // With neither defocus nor apodization the pupil is one constant term: a single
                // coefficient of 1, with order set to 1 whatever was passed in.
                if (W20 == 0) {
                    transmission = 1.0;
                    symmetry = PupilSymmetry.rotational;
                    this.order = 1;
                    bnm = new clsComplex[1];
                    bnorm = new double[1];
                    bsum = new double[1];
                    bnm[0] = new clsComplex(1.0, 0.0);
                    bnorm[0] = 1.0;
                    bsum[0] = 1.0;
                }
                else {
                    transmission = 1.0;
                    symmetry = PupilSymmetry.rotational;
                    this.order = order;
                    bnm = new clsComplex[order / 2 + 1];
                    bnorm = new double[order / 2 + 1];
                    bsum = new double[order / 2 + 1];
                    // Each even n gets (n+1)·i^(n/2)·J_{(n+1)/2}(−πW20)·e^(−iπW20), times a
                    // sign-dependent root below. The integer division n/2 is exact because n is
                    // even, and i^(n/2) cycles through 1, i, −1, −i for n = 0, 2, 4, 6.
                    for (int n = 0; n <= order; n += 2) {
                        bnm[n / 2] = clsSpecialFunctions.BesselJ(0.5 * (n + 1), (-Math.PI * W20));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], (n + 1.0));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Pow(clsComplex.I, n / 2));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Exp(new clsComplex(0.0, (-Math.PI * W20))));
                        // Both branches take the root of 0.5/|W20|, so the argument is positive
                        // for either sign; W20 = −0.5 gives a real factor of 1, and W20 = 2 gives
                        // 0.5i.
                        if (W20 < 0) {
                            bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], Math.Sqrt(-0.5 / W20));
                        }
                        else {
                            bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], new clsComplex(0, Math.Sqrt(0.5 / W20)));
                        }
                        bnorm[n / 2] = clsComplex.ModulusSquared(bnm[n / 2]) / (n + 1.0);
                        if (n == 0) {
                            bsum[0] = bnorm[0];
                        }
                        else {
                            bsum[n / 2] = bsum[n / 2 - 1] + bnorm[n / 2];
                        }
                    }
                }
            }
            else { // if clear pupil = false
                if (W20 == 0) {
                    // Transmission (1 − e^(−2α))/(2α): α = 1 gives (1 − 0.1353)/2 ≈ 0.432, while α
                    // = −1 gives (1 − 7.389)/(−2) ≈ 3.19.
                    transmission = 0.5 * (1.0 - Math.Exp(-2.0 * alpha20)) / alpha20;
                    symmetry = PupilSymmetry.rotational;
                    this.order = order;
                    bnm = new clsComplex[order / 2 + 1];
                    bnorm = new double[order / 2 + 1];
                    bsum = new double[order / 2 + 1];
                    for (int n = 0; n <= order; n += 2) {
                        // In focus but apodized, the Bessel argument is purely imaginary, iα/2,
                        // followed by the same (n+1)·i^(n/2) factors as the defocus case.
                        bnm[n / 2] = clsSpecialFunctions.BesselJ(0.5 * (n + 1), new clsComplex(0.0, 0.5 * alpha20));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], (n + 1.0));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Pow(clsComplex.I, n / 2));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], Math.Exp(-0.5 * alpha20)); //0.5 factor for clear pupil
                        // As with defocus, the root is taken of π/|α|, and the sign of α also
                        // picks the phase factor e^(±iπ/4).
                        if (alpha20 < 0) {
                            bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], Math.Sqrt(-Math.PI / (alpha20)));
                            bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Exp(new clsComplex(0, 0.25 * Math.PI)));
                        }
                        else {
                            bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], Math.Sqrt(Math.PI / (alpha20)));
                            bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Exp(new clsComplex(0, -0.25 * Math.PI)));
                        }
                        bnorm[n / 2] = clsComplex.ModulusSquared(bnm[n / 2]) / (n + 1.0);
                        if (n == 0) {
                            bsum[0] = bnorm[0];
                        }
                        else {
                            bsum[n / 2] = bsum[n / 2 - 1] + bnorm[n / 2];
                        }
                    }
                }
                else {
                    //Hankel's equation 6.51.3 and 58.
                    //http://www.efunda.com/math/bessel/im_hankel.cfm
                    transmission = 0.5 * (1.0 - Math.Exp(-2.0 * alpha20)) / alpha20;
                    symmetry = PupilSymmetry.rotational;
                    this.order = order;
                    bnm = new clsComplex[order / 2 + 1];
                    bnorm = new double[order / 2 + 1];
                    bsum = new double[order / 2 + 1];
                    // The spherical Bessel routine returns the whole set for k = 0 … order/2 at z
                    // = −πW20 + iα/2 and replaces the array just allocated. It must hold at least
                    // order/2 + 1 entries for the loop below.
                    bnm = clsSpecialFunctions.SphericalBesseljRange(order / 2, new clsComplex(-Math.PI * W20, 0.5 * alpha20));
                    for (int n = 0; n <= order; n += 2) {
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], (n + 1.0));
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Pow(clsComplex.I, n / 2));
                        // One complex exponential applies both the amplitude factor e^(−α/2) and
                        // the defocus phase e^(−iπW20).
                        bnm[n / 2] = clsComplex.Multiply(bnm[n / 2], clsComplex.Exp(new clsComplex(-0.5 * alpha20, -Math.PI * W20)));
                        bnorm[n / 2] = clsComplex.ModulusSquared(bnm[n / 2]) / (n + 1.0);
                        if (n == 0) {
                            bsum[0] = bnorm[0];
                        }
                        else {
                            bsum[n / 2] = bsum[n / 2 - 1] + bnorm[n / 2];
                        }
                    }
                }
            }
        }
 
        #endregion clsPupilDecomposition

        /// <summary>
        /// Fractional normalized power of each Zernike term
        /// </summary>
        /// <remarks>The array contains n+1 terms of the fractional normalized power bnorm^n/(n+1) 
        /// (not the cumulative sum).</remarks>
        /// <example> bnorm = a^2/2.0</example>
        /// <example> bnorm = clsComplex.ModulusSquared(bnm)/ (n + 1.0) </example>
        public double[] Bnorm {
            // Returns the stored array itself, so writes through it change this instance's values.
            get { return bnorm; }
        }

        /// <summary>
        /// Transmission of the clear aperture generalized pupil
        /// </summary>
        /// <remarks>The clear aperture generalized pupil may have reduced transmission when the abscissa is greater then 1.
        /// T = 1/2*(1-exp(-2*alpha20))/alpha20</remarks>
        public double Transmission { get { return transmission; } }

        /// <summary>
        /// Symmetry type of generalized pupil
        /// </summary>
        public PupilSymmetry Symmetry { get { return symmetry; } }

        /// <summary>
        /// Complex Zernike coefficients
        /// </summary>
        public clsComplex[] Bnm { get { return bnm; } }

        /// <summary>
        /// Order of the decomposition
        /// </summary>
        public int Order { get { return order; } }

        /// <summary>
        /// Formatted results
        /// </summary>
        public string[,] Summary {
            get { 
                // Built on the first read and kept, so the table shows the coefficients as they
                // stood at that moment.
                if(summary == null) { CreateSummary(); }
                return summary;
            }
        }
        /// <summary>
        /// Lays out a 5-row table: column 0 holds the labels n, m, bnm, bnorm and bsum, and column
        /// j+1 holds term j. Three rotational terms give columns with n = 0, 2, 4 and m = 0.
        /// </summary>
        private void CreateSummary()
        {
            int length = bsum.Length;
            summary = new string[5, length + 1];
            summary[0, 0] = "n";
            summary[1, 0] = "m";
            summary[2, 0] = "bnm";
            summary[3, 0] = "bnorm";
            summary[4, 0] = "bsum";
            if (symmetry == PupilSymmetry.rotational) {
                for (int n = 0; n < length; n++) {
                    summary[0, n + 1] = string.Format("{0}", 2 * n);
                    summary[1, n + 1] = "0";
                    summary[2, n + 1] = bnm[n].ToString();
                    summary[3, n + 1] = bnorm[n].ToString();
                    summary[4, n + 1] = bsum[n].ToString();
                }
            }
            else {
                // Here n and m for each column come from clsZernike.nm_Given_OSAj(j), not from the
                // fit loops.
                for (int j = 0; j < length; j++) {
                    int[] nm = clsZernike.nm_Given_OSAj(j);
                    summary[0, j + 1] = nm[0].ToString();
                    summary[1, j + 1] = nm[1].ToString();
                    summary[2, j + 1] = bnm[j].ToString();
                    summary[3, j + 1] = bnorm[j].ToString();
                    summary[4, j + 1] = bsum[j].ToString();
                }
            }
        }

        /// <summary>
        /// Projects the pupil onto each Zernike term by quadrature. Term (n,m) sums
        /// p(ρ,θ)·R(n,m,ρ)·e^(−imθ)·4(n+1)ρ·w/Nq over all nodes, and results are stored with n
        /// ascending and m stepping from −n to n by 2.
        /// </summary>
        private void FitPupil(CalculatePupilValue localPupilValue, int NradialPoints, int NazimuthalPoints, int order, PupilSymmetry symmetry) {
            if (localPupilValue == null) {
                // Nothing to do if no pupil function has been supplied
                return;
            }
            else {
                // Rotational symmetry needs only one azimuth per ring. The local count is changed
                // before the quadrature set-up so that theta gets a single column.
                if (symmetry == PupilSymmetry.rotational) { NazimuthalPoints = 1; }
                GetQuadratureValues(ref rho, ref theta, ref wj, NradialPoints, NazimuthalPoints);
                // The loops below produce (order+1)(order+2)/2 terms, e.g. 6 for order 2: (0,0),
                // (1,−1), (1,1), (2,−2), (2,0), (2,2). J has to be at least that count.
                int J = clsZernike.CalculateTerms(order);
                bsum = new double[J];
                bnm = new clsComplex[J];
                bnorm = new double[J];
                clsComplex Pnmsum = new clsComplex();
                int j = 0;
                for (int n = 0; n <= order; n++) {
                    for (int m = -n; m <= n; m += 2) {
                        // Reset for every term so each coefficient is its own sum.
                        Pnmsum = new clsComplex();
                        // Under rotational symmetry the radial loop is skipped for m ≠ 0. Those
                        // coefficients stay the freshly made clsComplex(), and only m = 0 terms
                        // are integrated.
                        for (int i = 0; i < NradialPoints && (symmetry != PupilSymmetry.rotational || m == 0); i++) {
                            for (int k = 0; k < NazimuthalPoints; k++) {
                                double th = theta[i,k];  
                                clsComplex p = localPupilValue(rho[i], th);
                                double R = clsZernike.Rnm(n, m, rho[i]);
                                // The angular factor e^(−imθ) here pairs with e^(+imφ) in
                                // ReconstructionMap.
                                clsComplex Z = new clsComplex(R * Math.Cos(-m * th), R * Math.Sin(-m * th));
                                clsComplex q = clsComplex.Multiply(p, Z);
                                // Together the two scalings give 4(n+1)ρ·w/Nq per node. With one
                                // radial node (ρ = 0.5, weight 0.5) and a constant pupil p, the
                                // (0,0) term is 4·1·0.5·0.5·p·R(0,0,0.5) = p·R(0,0,0.5).
                                q = clsComplex.ScalarMultiply((n + 1) * rho[i] / Math.PI, q);
                                q = clsComplex.ScalarMultiply(4 * Math.PI * wj[i] / NazimuthalPoints, q);
                                Pnmsum = clsComplex.Add(Pnmsum, q);
                            }
                        }
                        bnm[j] = Pnmsum;
                        // Power is the squared magnitude over n+1, the same rule the analytic
                        // constructors use.
                        bnorm[j] = (Pnmsum.Magnitude * Pnmsum.Magnitude) / (n + 1);
                        if (j == 0) {
                            bsum[0] = bnorm[j];
                        }
                        else {
                            bsum[j] = bsum[j - 1] + bnorm[j];
                        }
                        j++;
                    }
                }
            }
        }
        /// <summary>
        /// Samples the expansion on a dim × dim grid over the unit square. The real part goes to
        /// map[0..dim−1, j] and the imaginary part to map[dim..2dim−1, j]; the first index is the x
        /// column and j = 0 is the top row. Points outside the unit circle stay 0.
        /// </summary>
        public double[,] ReconstructionMap(int dim) {
            double[,] map = new double[2 * dim, dim];
            for (int j = 0; j < dim; j++) {
                for (int i = 0; i < dim; i++) {
                    // Integer division centers the grid: dim = 4 gives dim/2 = 2 and x = −1, −0.5,
                    // 0, 0.5 for i = 0..3, so the grid reaches −1 but not +1.
                    double x = (double)(i - dim / 2) / (dim / 2);
                    double y = (double)(dim / 2 - j) / (dim / 2);
                    double rho = Math.Sqrt(x * x + y * y);
                    double phi = Math.Atan2(y, x);
                    if (rho <= 1.0) {
                        int ij = 0;
                        double re = 0;
                        double im = 0;
                        // The loop runs for n <= order, covering every order fitted by FitPupil,
                        // and ij follows the same (n, m) order as the fit. An analytic instance
                        // holds only its rotational terms, summed below instead.
                        for (int n = 0; n <= order && localPupilValue != null; n++) {
                            for (int m = -n; m <= n; m += 2) {
                                double r = clsZernike.Rnm(n, m, rho);
                                clsComplex c = clsComplex.Multiply(bnm[ij], new clsComplex(Math.Cos(m * phi), Math.Sin(m * phi)));
                                re = re + c.RealPart * r;
                                im = im + c.ImagPart * r;
                                ij++;
                            }
                        }
                        if (localPupilValue == null) {
                            clsComplex p = RotationalPupilValue(rho);
                            re = p.RealPart;
                            im = p.ImagPart;
                        }
                        map[i, j] = re;
                        map[i + dim, j] = im;
                    }
                }
            }
            return map;
        }


        /// <summary>
        /// Gets the Radau quadrature points
        /// </summary>
        /// <param name="rho">An array of radial quadrature points on the half open interval [0, 1); excluding 1.</param>
        /// <param name="theta">A two dimensional array containing the azimuthal quadrature points.</param>
        /// <param name="wj">An array containing the radial quadrature weighting values.</param>
        /// <param name="NradialPoints">The number of radial quadrature points</param>
        /// <param name="NazimuthalPoints">The number of azimuthal quadrature points</param>
        /// <remarks>An N point Radau quadrature may be used to evaluate the required 2N-2 degree 
        /// integral.</remarks>
        /// <seealso cref="ListQuadraturePoints"/>
        void GetQuadratureValues(ref double[] rho, ref double[,] theta, ref double[] wj, int NradialPoints, int NazimuthalPoints) {
            // Stores the counts in nr and nq and fills rho, wj and theta through ref parameters,
            // which the fit passes as the fields themselves.
            nr = NradialPoints;
            nq = NazimuthalPoints;
            // Tables are keyed by twice the radial count, so 1 to 18 radial points each select a
            // fixed table. Nodes mirror about 0.5 (e.g. 0.2113 and 0.7887), and the one-, two- and
            // three-point weights each sum to 0.5.
            int N = 2 * NradialPoints;
            switch (N) {
                case 2:
                    rho = new double[] { 0.5 };
                    wj = new double[] { 0.5 };
                    break;
                case 4:
                    rho = new double[] { 0.2113248654051871, 0.7886751345948129 };
                    wj = new double[] { 0.25, 0.25 };
                    break;
                case 6:
                    rho = new double[] { 0.11270166537925831, 0.5, 0.8872983346207417 };
                    wj = new double[] { 0.1388888888888889, 0.2222222222222222, 0.1388888888888889 };
                    break;
                case 8:
                    rho = new double[] { 0.06943184420297371, 0.33000947820757187, 0.6699905217924281, 0.9305681557970263 };
                    wj = new double[] { 0.08696371128436346, 0.16303628871563652, 0.16303628871563652, 0.08696371128436346 };
                    break;
                case 10:
                    rho = new double[] { 0.046910077030668004, 0.23076534494715845, 0.5000, 0.7692346550528415, 0.953089922969332 };
                    wj = new double[] { 0.05923172126404727, 0.11965716762484162, 0.14222222222222222, 0.11965716762484162, 0.05923172126404727 };
                    break;
                case 12:
                    rho = new double[] { 0.03376524289842399, 0.16939530676686773, 0.38069040695840156, 0.6193095930415985, 0.8306046932331322, 0.966234757101576 };
                    wj = new double[] { 0.04283112309479259, 0.09019039326203465, 0.11697848364317276, 0.11697848364317276, 0.09019039326203465, 0.04283112309479259 };
                    break;
                case 14:
                    rho = new double[] { 0.025446043828620736, 0.12923440720030277, 0.2970774243113014, 0.5000, 0.7029225756886985, 0.8707655927996972, 0.9745539561713793 };
                    wj = new double[] { 0.032371241542217426, 0.06992634787231916, 0.09545751262627973, 0.10448979591836735, 0.09545751262627973, 0.06992634787231916, 0.032371241542217426 };
                    break;
                case 16:
                    rho = new double[] { 0.019855071751231884, 0.10166676129318664, 0.2372337950418355, 0.4082826787521751, 0.591717321247825, 0.7627662049581645, 0.8983332387068134, 0.9801449282487681 };
                    wj = new double[] { 0.025307134072594065, 0.05559525861334362, 0.07842666146947182, 0.0906709458445905, 0.0906709458445905, 0.07842666146947182, 0.05559525861334362, 0.025307134072594065 };
                    break;
                case 18:
                    rho = new double[] { 0.015919880246186954, 0.0819844463366821, 0.1933142836497048, 0.33787328829809554, 0.5000, 0.6621267117019045, 0.8066857163502952, 0.9180155536633179, 0.984080119753813 };
                    wj = new double[] { 0.020318597090393603, 0.04516204017371435, 0.06515267410073386, 0.07808676926000072, 0.08255983875031495, 0.07808676926000072, 0.06515267410073386, 0.04516204017371435, 0.020318597090393603 };
                    break;
                case 20:
                    rho = new double[] { 0.01304673574141414, 0.06746831665550775, 0.1602952158504878, 0.2833023029353764, 0.4255628305091844, 0.5744371694908156, 0.7166976970646236, 0.8397047841495122, 0.9325316833444922, 0.9869532642585859 };
                    wj = new double[] { 0.016667836077172034, 0.03736283728764515, 0.05477159062899551, 0.06731667982749909, 0.07388105617868822, 0.07388105617868822, 0.06731667982749909, 0.05477159062899551, 0.03736283728764515, 0.016667836077172034 };
                    break;
                case 22:
                    rho = new double[] { 0.010885670926971503, 0.05646870011595235, 0.13492399721297535, 0.2404519353965941, 0.3652284220238275, 0.5000, 0.6347715779761725, 0.759548064603406, 0.8650760027870247, 0.9435312998840476, 0.9891143290730285 };
                    wj = new double[] { 0.013917141779043416, 0.03139509236622615, 0.046572552731933566, 0.05829844114799762, 0.06570113612756166, 0.06823127169447515, 0.06570113612756166, 0.05829844114799762, 0.046572552731933566, 0.03139509236622615, 0.013917141779043416 };
                    break;
                case 24:
                    rho = new double[] { 0.009219682876640375, 0.04794137181476257, 0.11504866290284765, 0.2063410228566913, 0.3160842505009099, 0.43738329574426554, 0.5626167042557345, 0.6839157494990901, 0.7936589771433087, 0.8849513370971523, 0.9520586281852375, 0.9907803171233597 };
                    wj = new double[] { 0.011793834096627957, 0.026734831498829607, 0.040019582135836555, 0.05079185668076648, 0.0583731341345887, 0.06228676145335069, 0.06228676145335069, 0.0583731341345887, 0.05079185668076648, 0.040019582135836555, 0.026734831498829607, 0.011793834096627957 };
                    break;
                case 26:
                    rho = new double[] { 0.007908472640705926, 0.04120080038851102, 0.09921095463334505, 0.17882533027982989, 0.2757536244817766, 0.3847708420224326, 0.5000, 0.6152291579775674, 0.7242463755182235, 0.8211746697201701, 0.9007890453666549, 0.958799199611489, 0.9920915273592941 };
                    wj = new double[] { 0.01012100119132897, 0.023030374959432113, 0.03471837755494681, 0.044536495190486435, 0.05195401188422213, 0.05657079506572431, 0.058137888307718474, 0.05657079506572431, 0.05195401188422213, 0.044536495190486435, 0.03471837755494681, 0.023030374959432113, 0.01012100119132897 };
                    break;
                case 28:
                    rho = new double[] { 0.006858095651593831, 0.03578255816821324, 0.0863993424651175, 0.15635354759415726, 0.24237568182092295, 0.3404438155360551, 0.44597252564632817, 0.5540274743536718, 0.6595561844639449, 0.757624318179077, 0.8436464524058427, 0.9136006575348825, 0.9642174418317867, 0.9931419043484062 };
                    wj = new double[] { 0.008779865082937965, 0.020039521789940052, 0.030379642671975796, 0.03930079178954839, 0.046384599369484455, 0.0512996159303239, 0.05381596336578945, 0.05381596336578945, 0.0512996159303239, 0.046384599369484455, 0.03930079178954839, 0.030379642671975796, 0.020039521789940052, 0.008779865082937965 };
                    break;
                case 30:
                    rho = new double[] { 0.006003740989757286, 0.031363303799647045, 0.0758967082947864, 0.13779113431991497, 0.21451391369573058, 0.3029243264612183, 0.39940295300128276, 0.5000, 0.6005970469987173, 0.6970756735387816, 0.7854860863042694, 0.862208865680085, 0.9241032917052137, 0.968636696200353, 0.9939962590102427 };
                    wj = new double[] { 0.007688310499029317, 0.01759151187202703, 0.026789805116792985, 0.03489266948153858, 0.04156730145424848, 0.04654025000389055, 0.049607871331777895, 0.05064456048139032, 0.049607871331777895, 0.04654025000389055, 0.04156730145424848, 0.03489266948153858, 0.026789805116792985, 0.01759151187202703, 0.007688310499029317 };
                    break;
                case 32:
                    rho = new double[] { 0.005299532504175033, 0.02771248846338371, 0.06718439880608412, 0.12229779582249849, 0.19106187779867811, 0.2709916111713863, 0.35919822461037054, 0.4524937450811813, 0.5475062549188188, 0.6408017753896295, 0.7290083888286137, 0.8089381222013219, 0.8777022041775016, 0.9328156011939158, 0.9722875115366163, 0.994700467495825 };
                    wj = new double[] { 0.006788114852938524, 0.015563380984661973, 0.023789627920623196, 0.03115724281388347, 0.037398997204144184, 0.042289129848750634, 0.045650853761230896, 0.047362652613767126, 0.047362652613767126, 0.045650853761230896, 0.042289129848750634, 0.037398997204144184, 0.03115724281388347, 0.023789627920623196, 0.015563380984661973, 0.006788114852938524 };
                    break;
                case 34:
                    rho = new double[] { 0.004712262342791332, 0.02466223911561612, 0.05988042313650705, 0.1092429980515993, 0.1711644203916546, 0.2436547314567615, 0.32438411827306185, 0.41075790925207606, 0.5000, 0.5892420907479239, 0.6756158817269382, 0.7563452685432385, 0.8288355796083454, 0.8907570019484007, 0.9401195768634929, 0.9753377608843838, 0.9952877376572087 };
                    wj = new double[] { 0.006037075717136983, 0.0138648823434968, 0.021259037079294794, 0.027970961798350992, 0.03378409211713137, 0.03851144026920257, 0.04200102553911251, 0.04414067634174816, 0.04486161758905163, 0.04414067634174816, 0.04200102553911251, 0.03851144026920257, 0.03378409211713137, 0.027970961798350992, 0.021259037079294794, 0.0138648823434968, 0.006037075717136983 };
                    break;
                case 36:
                    rho = new double[] { 0.004217415789534527, 0.022088025214301123, 0.05369876675122213, 0.09814752051373844, 0.1541564784698234, 0.22011458446302623, 0.2941244192685787, 0.37405688715424723, 0.45761249347913235, 0.5423875065208676, 0.6259431128457528, 0.7058755807314213, 0.7798854155369738, 0.8458435215301766, 0.9018524794862616, 0.9463012332487779, 0.9779119747856989, 0.9957825842104655 };
                    wj = new double[] { 0.005404003381620828, 0.01242863722374245, 0.019106432563722263, 0.025235511026571792, 0.030638801677869615, 0.035160728667662663, 0.03867116878156631, 0.04106912093645818, 0.0422855957407859, 0.0422855957407859, 0.04106912093645818, 0.03867116878156631, 0.035160728667662663, 0.030638801677869615, 0.025235511026571792, 0.019106432563722263, 0.01242863722374245, 0.005404003381620828 };
                    break;
            }
            // One row per radial ring and one column per azimuth step.
            theta = new double[NradialPoints, NazimuthalPoints];
            // A single azimuth puts every ring at θ = 0; this is the layout rotational fits use.
            if (NazimuthalPoints == 1) {
                for (int i = 1; i <= NradialPoints; i++) {
                    theta[i - 1, 0] = 0.0;
                }
            }
            else {
                // The azimuth of each ring is shifted by a fraction (i-1)/(Nr-1) of a step, so
                // rings do not line up radially. With one radial point there is no shift.
                for (int i = 1; i <= NradialPoints; i++) {
                    for (int j = 1; j <= NazimuthalPoints; j++) {
                        // Example with Nr = 3 and Nq = 4: ring 1 starts at 0.5·π/2 = π/4, ring 2
                        // at 1.0·π/2 = π/2 and ring 3 at 1.5·π/2 = 3π/4, each then stepping by
                        // π/2.
                        theta[i - 1, j - 1] = (j - 0.5 + (NradialPoints > 1 ? (i - 1.0) / (NradialPoints - 1.0) : 0.0)) * 2.0 *
                            Math.PI / NazimuthalPoints;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the list of quadrature points in cartesian coordinates
        /// </summary>
        /// <returns>List of quadrature points</returns>
        public List<clsPoint2D> ListQuadraturePoints() {
            // Lists every node in Cartesian form, with all rings at the first azimuth step coming
            // first. It reads the quadrature arrays, which only a fit given a pupil function
            // creates.
            List<clsPoint2D> qpts = new List<clsPoint2D>();
            for(int iq=0; iq<theta.GetLength(1); iq++) {
                 for (int ir = 0; ir < theta.GetLength(0); ir++) {
                     qpts.Add(new clsPoint2D(rho[ir] * Math.Cos(theta[ir, iq]), rho[ir] * Math.Sin(theta[ir, iq])));
                }
            }
            return qpts;
        }

        /// <summary>
        /// Calculates the point-spread function for the pupil
        /// </summary>
        /// <param name="maxDiameter">Diameter of composite pupil (i.e. largest aberration in waves)</param>
        /// <returns>The point-spread function (PSF).</returns>
        public clsPointSpreadFunction GetPSF_FFT(double maxDiameter) {
            // Built once; later calls return the cached PSF and ignore maxDiameter, including the
            // 4.0 that GetOTF_FFT passes.
            if (psfFFT == null) {
                List<double> lambda = new List<double> { 500 };
                int n = 512;
                double[,] re = new double[n, n];
                double[,] im = new double[n, n];
                clsPupilFunction tmp = new clsPupilFunction(lambda, lambda[0], maxDiameter, n);
                for (int i = 0; i < n; i++) {
                    for (int j = 0; j < n; j++) {
                        // The 512-sample grid spans maxDiameter pupil radii. With 4.0, x = 2(j −
                        // 256)/256, so the unit pupil lies between columns 128 and 384.
                        double x = 0.5 * maxDiameter * (j - n / 2) / (n / 2);
                        double y = 0.5 * maxDiameter * (n / 2 - i) / (n / 2);
                        double rho = Math.Sqrt(x * x + y * y);
                        double phi = Math.Atan2(y, x);
                        clsComplex pupilValue = new clsComplex();
                        if (rho <= 1.0) {
                            // Samples outside the unit circle keep the default clsComplex().
                            // Inside, the fitted function or the rotational sum supplies the
                            // value.
                            pupilValue = localPupilValue != null ? localPupilValue(rho, phi) : RotationalPupilValue(rho);
                        }
                        // The arrays handed to LoadPupil hold magnitude and phase, not real and
                        // imaginary parts, indexed [column, row].
                        re[j, i] = pupilValue.Magnitude;
                        im[j, i] = pupilValue.Phase;
                    }
                }
                tmp.LoadPupil(re, im);
                psfFFT = new clsPointSpreadFunction(tmp);
            }
            return psfFFT;
        }

        /// <summary>
        /// The pupil of an analytic constructor, which has no pupil function: the sum of its
        /// rotational terms b(n) R(n,0,rho), with term k holding n = 2k.
        /// </summary>
        clsComplex RotationalPupilValue(double rho) {
            clsComplex sum = new clsComplex();
            for (int k = 0; k < bnm.Length; k++) {
                // For example, the in-focus clear pupil has bnm = {1}, so the value is 1·R(0,0,ρ).
                sum = clsComplex.Add(sum, clsComplex.Multiply(bnm[k], clsZernike.Rnm(2 * k, 0, rho)));
            }
            return sum;
        }

        /// <summary>
        /// Calculates the optical transfer function for the pupil
        /// </summary>
        /// <returns>The optical transfer function (OTF)</returns>
        public clsOpticalTransferFunction GetOTF_FFT() {
            // Ensures a PSF exists, built with diameter 4.0 if none was made yet, and wraps a new
            // OTF around it on every call.
            if (psfFFT == null) { GetPSF_FFT(4.0); }
            return new clsOpticalTransferFunction(psfFFT);
        }

        /// <summary>
        /// For even n, sums i^j·J_{j+1/2}(z)·(R(n,2j,ε) − R(n,2j+2,ε)) over j = 0 … n/2, with z =
        /// −πα ε². The sum is then scaled by a sign-dependent root, by ε and by e^(iz); for n = 0
        /// only j = 0 contributes. Odd n returns the initial clsComplex() unchanged.
        /// </summary>
        public clsComplex bRing(int n, double alpha, double epsilon) {
            clsComplex sum = new clsComplex();
            if (clsSpecialFunctions.Even(n)) {
                double z = -Math.PI * alpha * epsilon * epsilon;
                for (int j = 0; j <= n / 2;  j++) {
                    clsComplex br = clsSpecialFunctions.BesselJ(j + 0.5, z);
                    double Rnm_Delta_r = clsZernike.Rnm_Recurrence(n, 2 * j, epsilon) - clsZernike.Rnm_Recurrence(n, 2 * j + 2, epsilon);
                    br = clsComplex.Multiply(br, Rnm_Delta_r);
                    clsComplex ipow = clsComplex.Pow(clsComplex.I, j);
                    sum = clsComplex.Add(sum, clsComplex.Multiply(ipow, br));
                }
                // The ring constructor calls this only with nonzero W20, so the root of 0.5/|α|
                // below is finite for either sign.
                if (alpha < 0) {
                    sum = clsComplex.Multiply(sum, Math.Sqrt(-0.5 / alpha));
                }
                else {
                    sum = clsComplex.Multiply(sum, new clsComplex(0, Math.Sqrt(0.5 / alpha)));
                }
                sum = clsComplex.Multiply(sum, epsilon);
                sum = clsComplex.Multiply(sum, clsComplex.Exp(new clsComplex(0, z)));

            }
            return sum;
        }

    }
}
