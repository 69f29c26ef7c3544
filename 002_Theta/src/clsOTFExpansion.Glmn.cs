using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Theta
{
    public partial class clsOTFExpansion
    {
        #region Summation code
        /// <summary>
        /// Calculate odd summand in Debye expansion. T2 eq. 11; asymmetric as it needs l and m. I made a mistake in T2 Eq 13b - gamma functions for 2, 3, 4, 5 get missed out. This is fixed in the Mathematica file.
        /// </summary>
        /// <param name="k1"></param>
        /// <param name="l1"></param>
        /// <param name="m1"></param>
        /// <param name="n1"></param>
        /// <returns></returns>
        private static double f0odd(int k1, int l1, int m1, int n1)
        {
            clsSpecialFunctions.gamma(0.5 * l1 + 0.5 * m1 + 1.0);
            clsSpecialFunctions.gamma(0.5 * n1 - 1.0);
            clsSpecialFunctions.gamma(-0.5);
            clsSpecialFunctions.gamma(0.5 * n1 + 2.0);
            clsSpecialFunctions.gamma(0.5 * l1 + 0.5 * m1);
            clsSpecialFunctions.gamma(-0.5 * Math.Abs(l1 - m1));
            clsSpecialFunctions.gamma(0.5 * Math.Abs(l1 - m1));
            clsSpecialFunctions.gamma(k1 + 1.0);
            return 1.0 / Math.Sqrt(Math.PI) * clsSpecialFunctions.gamma(0.5 * l1 + 0.5 * m1 + 1.0) * clsSpecialFunctions.gamma(0.5 * n1 - 1.0) * clsSpecialFunctions.gamma(-0.5) * clsSpecialFunctions.Pochhammer(1.0 + 0.5 * l1 + 0.5 * m1, k1) * clsSpecialFunctions.Pochhammer(1.0 - 0.5 * l1 - 0.5 * m1, k1) * clsSpecialFunctions.Pochhammer(1.0 + 0.5 * Math.Abs(l1 - m1), k1) * clsSpecialFunctions.Pochhammer(1.0 - 0.5 * Math.Abs(l1 - m1), k1) / (clsSpecialFunctions.gamma(0.5 * n1 + 2.0) * clsSpecialFunctions.gamma(0.5 * l1 + 0.5 * m1) * clsSpecialFunctions.gamma(-0.5 * Math.Abs(l1 - m1)) * clsSpecialFunctions.gamma(0.5 * Math.Abs(l1 - m1)) * clsSpecialFunctions.Pochhammer(2.0 + 0.5 * n1, k1) * clsSpecialFunctions.Pochhammer(2.0 - 0.5 * n1, k1) * clsSpecialFunctions.Pochhammer(1.5, k1) * clsSpecialFunctions.gamma(k1 + 1.0));
        }

        /// <summary>
        /// Calculates odd summand in secondary (G_lmn) expansion. T2 eq. 13b.
        /// </summary>
        /// <param name="k1"></param>
        /// <param name="l1"></param>
        /// <param name="m1"></param>
        /// <param name="n1"></param>
        /// <returns></returns>
        private static double g0odd(int k1, int l1, int m1, int n1)
        {
            return Math.Pow(-1.0, (k1 - 1.0)) * clsSpecialFunctions.gamma(1.5 - k1) * clsSpecialFunctions.gamma(k1 + 0.5 * l1 + 0.5 * m1 - 0.5) * clsSpecialFunctions.Pochhammer(1.5 - 0.5 * Math.Abs(l1 - m1) - k1, (n1 + Math.Abs(l1 - m1)) / 2 - 1) / (Math.Sqrt(Math.PI) * clsSpecialFunctions.gamma(k1 + 0.5 * n1 + 0.5) * clsSpecialFunctions.gamma(1.5 + 0.5 * l1 + 0.5 * m1 - k1) * clsSpecialFunctions.gamma(1.5 + 0.5 * Math.Abs(l1 - m1) - k1) * clsSpecialFunctions.gamma(k1));
        }

        /// <summary>
        /// Mathematically, this calculates the value of equation T2 13a, for a single value of B. This function is primarily for legacy support.
        /// </summary>
        /// <param name="l0"></param>
        /// <param name="m0"></param>
        /// <param name="n0"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        public static double Glmn(int l0, int m0, int n0, double B)
        {
            // Wraps the scalar in a one-element array so both overloads share one code path.
            double[] BArray = { B };
            return Glmn(l0, m0, n0, BArray)[0];
        }

        /// <summary>
        /// Mathematically, this calculates the value of equation T2 13a, for a list of values of B. 
        /// </summary>
        /// <param name="l0"></param>
        /// <param name="m0"></param>
        /// <param name="n0"></param>
        /// <param name="B">Normalized spatial frequency. For incoherent imaging, B=dim/dimNA.</param>
        /// <returns></returns>
        public static double[] Glmn(int l0, int m0, int n0, double[] B)
        {
            int n_B = B.Length;
            double[] sumf = new double[n_B];
            double[] sumg = new double[n_B];

            List<double> f0sum = new List<double>();
            List<double> g0sum = new List<double>();
            double f = 0.0;

            // n is even
            if (clsSpecialFunctions.Even(n0))
            {
                //Calculate g0 summands
                // g0sum(1) added to zero summand f0, not needed in g
                if ((l0 == m0) && (n0 == 0))
                {
                    // For l0 == m0 and n0 == 0 this first g summand is also folded into f0sum[0]
                    // below, which the g loop then skips over by starting at k = 1.
                    g0sum.Add(2.0 / (Math.PI * l0));
                }
                else
                {
                    g0sum.Add(0.0);
                }
                // Integer division: for |l0-m0| = 5 this gives k = 1..2, so g0sum ends with 3
                // entries.
                for (int k = 1; k <= Math.Abs(l0 - m0)/2; k++)
                {
                    g0sum.Add(1.0 / (Math.PI / 2) * g0even(k, l0, m0, n0));
                }
                //Calculate zero f summand.
                f0sum.Add(f0even(0, l0, m0, n0));

                // for l==m n==0 we need to correct the added g0even summand with g0sum1
                // see documentation for this "off-by-one"-problem
                if ((l0 == m0) && (n0 == 0))
                    f0sum[f0sum.Count - 1] += g0sum[0];

                f = 0.0;
                //Calculate sum in T2 Eq. 13a
                for (int k = 1; k <= (l0 + m0) / 2; k++)
                {
                    f = f0even(k, l0, m0, n0);

                    double sum_l = 0;
                    // g0sum holds |l0-m0|/2+1 entries, so capping m at that bound keeps g0sum[m]
                    // in range when k is larger.
                    for (int m = 0; m <= Math.Min(k, Math.Abs(l0 - m0) / 2); m++)
                    {
                        sum_l += g0sum[m] * clsSpecialFunctions.gamma(2 * k - 2 * m + 1) / (Math.Pow(4, k - m) * clsSpecialFunctions.gamma(k - m + 1) * clsSpecialFunctions.gamma(k - m + 1) * (2 * k - 2 * m + 1));
                    }     
                    f += sum_l;

                    sum_l = 0;
                    // This uses every f0sum entry from 0 to k-1, so each new f must be appended
                    // before the next k is computed; the recursion depends on that order.
                    for (int n = 0; n <= k - 1; n++)
                    {
                        sum_l += Math.Pow(-1.0, k - n) * clsSpecialFunctions.Binomial(0.5, k - n) * f0sum[n];
                    }
                    f -= sum_l;

                    f0sum.Add(f);
                }

                //Evaluate the sum
                for (int i = 0; i < n_B; i++)
                {
                    double Bprime_sq = 0.25 * B[i] * B[i];
                    // powers[0] is never used; powers[n] = (B^2/4)^(n-1), so the array is one
                    // longer than the longer coefficient list.
                    int n_sums = Math.Max(f0sum.Count, g0sum.Count) + 1;

                    double[] powers = new double[n_sums];
                    for (int n = 1; n < n_sums; n++)
                    {
                        powers[n] = Math.Pow(Bprime_sq, n - 1);
                    }

                    for (int n = 1; n <= f0sum.Count; n++)
                    {
                        sumf[i] += f0sum[n - 1] * powers[n];
                    }
                    // The even-n f part is scaled by (B/2)*Sqrt(1-B^2/4), which needs B <= 2.
                    sumf[i] *= 0.5 * B[i] * Math.Sqrt(1 - Bprime_sq);

                    for (int n = 1; n <= g0sum.Count; n++)
                    {
                        sumg[i] += g0sum[n - 1] * powers[n];
                    }
                    sumg[i] *= Math.Acos(0.5 * B[i]);
                }
            }
            // n is odd
            else
            {
                //Calculate g0 summands
                for (int k = 0; k <= Math.Round(0.5 * Math.Abs(l0 - m0) - 0.5); k++)
                {
                    g0sum.Add(1.0 / (Math.PI / 2) * g0odd(k + 1, l0, m0, n0));
                }

                //Calculate zero f summand
                f0sum.Add(f0odd(0, l0, m0, n0) + g0sum[0]);

                f = 0.0;
                //Calculate sum in T2 Eq. 13a
                for (int k = 1; k <= Math.Round(0.5 * l0 + 0.5 * m0 - 1.5); k++)
                {
                    f = f0odd(k, l0, m0, n0);

                    double sum_l = 0;
                    for (int m = 0; m <= Math.Min(k, Math.Round(0.5 * Math.Abs(l0 - m0) - 0.5)); m++)
                    {
                        sum_l += g0sum[m] * clsSpecialFunctions.gamma(2 * k - 2 * m + 1) / (Math.Pow(4, k - m) * clsSpecialFunctions.gamma(k - m + 1) * clsSpecialFunctions.gamma(k - m + 1) * (2 * k - 2 * m + 1));
                    }

                    f += sum_l;

                    sum_l = 0;
                    for (int n = 0; n <= k - 1; n++)
                    {
                        sum_l += Math.Pow(-1.0, k - n) * clsSpecialFunctions.Binomial(0.5, k - n) * f0sum[n];
                    }
                    f -= sum_l;                    

                    f0sum.Add(f);
                }

                //Evaluate the sum
                for (int i = 0; i < n_B; i++)
                {
                    double Bprime_sq = 0.25 * B[i] * B[i];
                    int n_sums = Math.Max(f0sum.Count, g0sum.Count) + 1;

                    double[] powers = new double[n_sums];
                    for (int n = 1; n < n_sums; n++)
                    {
                        powers[n] = Math.Pow(Bprime_sq, n - 1);
                    }

                    for (int n = 1; n <= f0sum.Count; n++)
                    {
                        sumf[i] += f0sum[n - 1] * powers[n];
                    }
                    // Odd n carries one more power of B than the even case: B^2/4 instead of B/2.
                    sumf[i] *= Bprime_sq * Math.Sqrt(1 - Bprime_sq);

                    for (int n = 1; n <= g0sum.Count; n++)
                    {
                        sumg[i] += g0sum[n - 1] * powers[n];
                    }
                    // The odd-n g part is scaled by (B/2)*Acos(B/2), against plain Acos(B/2) for
                    // even n.
                    sumg[i] *= 0.5 * B[i] * Math.Acos(0.5 * B[i]);
                }
            }

            // The result holds one value per input B, in the same order.
            double[] summation = new double[n_B];
            for (int i = 0; i < n_B; i++)
            {
                summation[i] = sumf[i] + sumg[i];
            }

            return summation;
        }

        public static double[,] MapGlmn(int dim, int l0, int m0, int n0, bool isRealPart, double noData)
        {
            double[,] array = new double[dim, dim];
            // Every pixel starts at noData; only those with r <= 2 are overwritten.
            array = clsArray.DCOffset(array, noData);
            List<double> rAngleDoubles = new List<double>();
            
            for (int y = 0; y < dim; y++)
            {
                for (int x = 0; x < dim; x++)
                {
                    // dim/2 is integer division, so the grid runs from -2 at x=0 to just under 2;
                    // for dim=8, x=0 gives 2*(0-4)/4 = -2 and x=7 gives 1.5. The radius then
                    // covers the B range 0..2 where Acos(0.5*B) and Sqrt(1-B*B/4) are defined.
                    double xUnit = 2.0 * (x - dim / 2) / (dim / 2);
                    double yUnit = 2.0 * (dim / 2 - y) / (dim / 2);

                    double r = Math.Sqrt(xUnit * xUnit + yUnit * yUnit);
                    double angle = Math.Atan2(yUnit, xUnit);

                    // This test must match the one in the second loop, in the same y-then-x order,
                    // so that counter lines up with the values returned by Glmn.
                    if (r <= 2.0)
                    {
                        rAngleDoubles.Add(r);
                    }
                }
            }
            //Now do the array in bulk versions of each
            int n_BAngle = rAngleDoubles.Count;
            double[] rDoubles = new double[n_BAngle];

            for (int bloop = 0; bloop < n_BAngle; bloop++)
            {
                rDoubles[bloop] = rAngleDoubles[bloop];
            }

            // Glmn gets |n0| and the sign of n0 only enters through the cos or sin of n0*angle
            // below, so a negative n0 flips the sine map and leaves the cosine map unchanged.
            double[] zernikeValuesR = Glmn(l0, m0, Math.Abs(n0), rDoubles);

            int counter = 0;
            for (int y = 0; y < dim; y++)
            {
                for (int x = 0; x < dim; x++)
                {
                    double xUnit = 2.0 * (x - dim / 2) / (dim / 2);
                    double yUnit = 2.0 * (dim / 2 - y) / (dim / 2);

                    double r = Math.Sqrt(xUnit * xUnit + yUnit * yUnit);
                    double angle = Math.Atan2(yUnit, xUnit);

                    // Only pixels collected in the first loop are filled, taking their values in
                    // the same order; the rest keep noData.
                    if (r <= 2.0)
                    {
                        array[x, y] = zernikeValuesR[counter];

                        if (isRealPart)
                        {
                            array[x, y] *= Math.Cos(n0 * angle);
                        }
                        else
                        {
                            array[x, y] *= Math.Sin(n0 * angle);
                        }
                        counter++;
                    }
                }
            }

            return array;
        }
        #endregion Summation code

        #region Rational logic

        /// <summary>
        /// Calculates the numerical value of the Debye expansion term G_lmn(B) with exact rational arithmetic. Best used with clsRational fractions. Warning: not very fast.
        /// </summary>
        /// <param name="l0"></param>
        /// <param name="m0"></param>
        /// <param name="n0"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        public static double GlmnRational(int l0, int m0, int n0, clsRational B)
        {
            // Only n0 == 0 is handled; any other value throws.
            if (n0 != 0)
            {
                throw new SystemException("n != 0 not supported yet");
            }

            //find maximum total order - cannot overflow
            int m = Math.Min(l0, m0);
            int n = Math.Max(l0, m0);
            int numCoefs = 0;

            // The number of series coefficients depends only on the smaller and larger of l0 and
            // m0. For l0 == m0 = 7 it is (7-1)/2 = 3.
            if (m == n)
            {
                numCoefs = (m - 1) / 2;
            }
            else
            {
                // Only odd smaller indices up to 29 have an entry; any other value leaves numCoefs
                // at 0. For m = 3, n = 9 it gives 31 + (9-5)/2 = 34.
                switch (m)
                {
                    case 1:
                        numCoefs = 16 + (n - 3) / 2;
                        break;
                    case 3:
                        numCoefs = 31 + (n - 5) / 2;
                        break;
                    case 5:
                        numCoefs = 45 + (n - 7) / 2;
                        break;
                    case 7:
                        numCoefs = 58 + (n - 9) / 2;
                        break;
                    case 9:
                        numCoefs = 70 + (n - 11) / 2;
                        break;
                    case 11:
                        numCoefs = 81 + (n - 13) / 2;
                        break;
                    case 13:
                        numCoefs = 91 + (n - 15) / 2;
                        break;
                    case 15:
                        numCoefs = 100 + (n - 17) / 2;
                        break;
                    case 17:
                        numCoefs = 108 + (n - 19) / 2;
                        break;
                    case 19:
                        numCoefs = 115 + (n - 21) / 2;
                        break;
                    case 21:
                        numCoefs = 121 + (n - 23) / 2;
                        break;
                    case 23:
                        numCoefs = 126 + (n - 25) / 2;
                        break;
                    case 25:
                        numCoefs = 130 + (n - 27) / 2;
                        break;
                    case 27:
                        numCoefs = 133 + (n - 29) / 2;
                        break;
                    case 29:
                        // With m = 29 the larger index can only be 31 here, so the offset term is
                        // always 0.
                        numCoefs = 135; //n - 31 / 2 = 0
                        break;
                }
            }

            clsRational prefactor = new clsRational(10000000000000000000000000000m, 31415926535897932384626433830m);
            clsRational halfB = clsRational.Multiply(B, new clsRational(1, 2));
            clsRational halfBsq = clsRational.Multiply(B, B);

            BigInteger[] p0, q0, p1, q1;

            // p0/q0 and p1/q1 hold the numerators and denominators of the two series; the power
            // table below is sized from p0 and also used with series1.
            GetGlm0PQCoefs_30(numCoefs, out  p0, out  q0, out  p1, out  q1);

            clsRational[] series0 = new clsRational[p0.Length];
            for (int i = 0; i < p0.Length; i++)
            {
                series0[i] = new clsRational(p0[i], q0[i]);
            }

            clsRational[] series1 = new clsRational[p1.Length];
            for (int i = 0; i < p1.Length; i++)
            {
                series1[i] = new clsRational(p1[i], q1[i]);
            }

            clsRational[] seriesPowers = new clsRational[p0.Length];//sindPowerSeries * B^(2k)
            seriesPowers[0] = new clsRational(1); //B^0
            for (int i = 1; i < seriesPowers.Length; i++)
            {
                // seriesPowers[i] is halfBsq raised to the power i, built by repeated
                // multiplication so every term stays exact.
                seriesPowers[i] = clsRational.Multiply(halfBsq, seriesPowers[i - 1]);
            }

            clsRational cosintegral = clsRational.Multiply(clsRational.Multiply(clsRational.Sum(clsRational.MultiplyTermwise(series0, seriesPowers)), prefactor), halfB);
            // The square root and, below, the arccosine are taken in decimal after a double
            // conversion, so these two factors are not exact rationals.
            decimal sind = clsMath.Sqrt(1.0m - 0.25m * (decimal)halfBsq.DoubleValue); //evaluate double instead for wider range of use

            clsRational Gterm1 = clsRational.Multiply(cosintegral, new clsRational(sind));

            clsRational Gterm2 = clsRational.Sum(clsRational.MultiplyTermwise(series1, seriesPowers));
            Gterm2 = clsRational.Multiply(Gterm2, prefactor);
            decimal acosd = clsMath.Acos((decimal)halfB.DoubleValue);
            Gterm2 = clsRational.Multiply(Gterm2, new clsRational(acosd));

            // The sum is rounded to 28 significant figures, the precision of decimal, before
            // conversion to double.
            return clsRational.ToSignificantFigures(clsRational.Add(Gterm1, Gterm2), 28).DoubleValue;
        }
        /// <summary>
        /// Exact coefficients of the two series of GlmnRational for n = 0 and odd l, m up to 31:
        /// G_lm0(B) = (1/pi)[(B/2) sqrt(1 - B^2/4) sum p0[i]/q0[i] B^(2i) + acos(B/2) sum p1[i]/q1[i] B^(2i)].
        /// They are the f and g summands of Glmn (T2 Eq. 13a, f0even/g0even with n = 0) times pi,
        /// divided by 4^i because GlmnRational takes powers of B^2 rather than (B/2)^2; with
        /// S = (l+m)/2 and d = |l-m|/2 both are rational. pairIndex numbers the pairs as
        /// GlmnRational does: l = m = 2 pairIndex + 1 for 0..15, then (1,3)..(1,31), (3,5)..(3,31),
        /// and so on up to (29,31) = 135. For l = m = 1 this gives p0/q0 = {-2}, p1/q1 = {2}, the
        /// diffraction-limited MTF (2/pi)(acos(B/2) - (B/2) sqrt(1 - B^2/4)).
        /// </summary>
        public static void GetGlm0PQCoefs_30(int pairIndex, out BigInteger[] p0, out BigInteger[] q0, out BigInteger[] p1, out BigInteger[] q1)
        {
            int l = 0, m = 0;
            if (pairIndex < 16)
            {
                l = m = 2 * pairIndex + 1;
            }
            else
            {
                // Rows of pairs (l, l+2..31) for l = 1, 3, ..., 29 follow the 16 diagonal pairs.
                int start = 16;
                for (int lo = 1; lo <= 29; lo += 2)
                {
                    int count = (31 - lo) / 2;
                    if (pairIndex < start + count)
                    {
                        l = lo;
                        m = lo + 2 + 2 * (pairIndex - start);
                        break;
                    }
                    start += count;
                }
            }
            int S = (l + m) / 2;
            int d = Math.Abs(l - m) / 2;
            clsRational half = Rat(1, 2);

            // g series: G_0 = 2/l for l = m, else 0; G_k = 2 g0even(k) for k = 1..d.
            clsRational[] G = new clsRational[d + 1];
            G[0] = (l == m) ? Rat(2, l) : new clsRational();
            for (int k = 1; k <= d; k++)
            {
                // Gamma(1/2-k)/sqrt(pi) = (-4)^k k!/(2k)!
                BigInteger num = BigInteger.Pow(-4, k) * Fact(k) * Fact(k + S - 1);
                BigInteger den = Fact(2 * k) * Fact(k) * Fact(S - k) * Fact(d - k) * Fact(k - 1);
                BigInteger poch = 1;
                for (int j = 0; j < d - 1; j++)
                    poch *= 1 - d - k + j;
                num *= poch * ((k - 1) % 2 == 0 ? 1 : -1) * 2;
                G[k] = Rat(num, den);
            }

            // f series: F_k = pi f0even(k) + sum_j G_j (2k-2j)!/(4^(k-j) ((k-j)!)^2 (2k-2j+1))
            //                 - sum_n (-1)^(k-n) C(1/2, k-n) F_n,  F_0 gets G_0 added.
            clsRational[] F = new clsRational[S + 1];
            for (int k = 0; k <= S; k++)
            {
                // pi f0even(k) = -4 (-1)^d (1/2+S)_k (1/2-S)_k (1/2+d)_k (1/2-d)_k / ((3/2)_k^2 (1/2)_k k!)
                clsRational f = Rat(d % 2 == 0 ? -4 : 4, 1);
                f = clsRational.Multiply(f, RatPoch(Rat(2 * S + 1, 2), k));
                f = clsRational.Multiply(f, RatPoch(Rat(1 - 2 * S, 2), k));
                f = clsRational.Multiply(f, RatPoch(Rat(2 * d + 1, 2), k));
                f = clsRational.Multiply(f, RatPoch(Rat(1 - 2 * d, 2), k));
                clsRational den = clsRational.Multiply(clsRational.Multiply(RatPoch(Rat(3, 2), k), RatPoch(Rat(3, 2), k)), RatPoch(half, k));
                den = clsRational.Multiply(den, Rat(Fact(k), 1));
                f = clsRational.Divide(f, den);
                if (k == 0)
                {
                    if (l == m)
                        f = clsRational.Add(f, G[0]);
                }
                else
                {
                    for (int j = 0; j <= Math.Min(k, d); j++)
                    {
                        int r = k - j;
                        f = clsRational.Add(f, clsRational.Multiply(G[j], Rat(Fact(2 * r), BigInteger.Pow(4, r) * Fact(r) * Fact(r) * (2 * r + 1))));
                    }
                    for (int n = 0; n <= k - 1; n++)
                    {
                        clsRational c = clsRational.Multiply(RatBinomialHalf(k - n), F[n]);
                        if ((k - n) % 2 == 0)
                            f = clsRational.Subtract(f, c);
                        else
                            f = clsRational.Add(f, c);
                    }
                }
                F[k] = f;
            }

            p0 = new BigInteger[S + 1];
            q0 = new BigInteger[S + 1];
            for (int i = 0; i <= S; i++)
            {
                clsRational c = clsRational.Multiply(F[i], Rat(1, BigInteger.Pow(4, i)));
                p0[i] = c.Numerator;
                q0[i] = c.Denominator;
            }
            p1 = new BigInteger[d + 1];
            q1 = new BigInteger[d + 1];
            for (int i = 0; i <= d; i++)
            {
                clsRational c = clsRational.Multiply(G[i], Rat(1, BigInteger.Pow(4, i)));
                p1[i] = c.Numerator;
                q1[i] = c.Denominator;
            }
        }

        // A reduced exact fraction.
        private static clsRational Rat(BigInteger num, BigInteger den)
        {
            return clsRational.Reduce(new clsRational(num, den));
        }

        // Rising factorial (x)_k.
        private static clsRational RatPoch(clsRational x, int k)
        {
            clsRational p = Rat(1, 1);
            for (int j = 0; j < k; j++)
                p = clsRational.Multiply(p, clsRational.Add(x, Rat(j, 1)));
            return p;
        }

        // Binomial(1/2, r) = (1/2)(1/2 - 1)...(1/2 - r + 1)/r!.
        private static clsRational RatBinomialHalf(int r)
        {
            clsRational p = Rat(1, 1);
            for (int j = 0; j < r; j++)
                p = clsRational.Multiply(p, Rat(1 - 2 * j, 2));
            return clsRational.Divide(p, Rat(Fact(r), 1));
        }

        private static BigInteger Fact(int n)
        {
            BigInteger f = 1;
            for (int i = 2; i <= n; i++)
                f *= i;
            return f;
        }

        #endregion Rational logic
    }
}
