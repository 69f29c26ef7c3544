using System;
using System.Numerics;
using MathNet.Numerics;

namespace Theta
{
    /// <summary>
    /// Special functions: gamma and factorials, binomials, parity, error function, regularised
    /// incomplete beta, orthogonal polynomials and Bessel functions. Where MathNet.Numerics computes
    /// the same function, the call is handed on to it.
    /// </summary>
    public static class clsSpecialFunctions
    {
        /// <summary>
        /// Gamma function. Negative non-integer arguments use the reflection formula, e.g.
        /// gamma(-0.5) = -2 sqrt(pi).
        /// </summary>
        public static double gamma(double x)
        {
            return SpecialFunctions.Gamma(x);
        }

        /// <summary>Natural logarithm of the gamma function, for x &gt; 0.</summary>
        public static double lnGamma(double x)
        {
            return SpecialFunctions.GammaLn(x);
        }

        /// <summary>Factorial x! as a double (same as Factorial).</summary>
        public static double fac(double x)
        {
            return Factorial(x);
        }

        /// <summary>
        /// Factorial x! as a double; whole numbers are exact up to 22! and finite up to 170!,
        /// other values give gamma(x + 1).
        /// </summary>
        public static double Factorial(double x)
        {
            if (x == Math.Floor(x) && x >= 0.0 && x <= int.MaxValue)
            {
                return SpecialFunctions.Factorial((int)x);
            }
            return SpecialFunctions.Gamma(x + 1.0);
        }

        /// <summary>Double factorial n!! = n (n-2) (n-4) ...; 0!! = (-1)!! = 1.</summary>
        public static double DoubleFactorial(int n)
        {
            double result = 1.0;
            for (int k = n; k > 1; k -= 2)
            {
                result *= k;
            }
            return result;
        }

        /// <summary>Pochhammer symbol (rising factorial) (x)_n = x (x+1) ... (x+n-1); (x)_0 = 1.</summary>
        public static double Pochhammer(double x, int n)
        {
            return SpecialFunctions.RisingFactorial(x, n);
        }

        /// <summary>Binomial coefficient n over k for integers, 0 when k &lt; 0 or k &gt; n.</summary>
        public static double Binomial(int n, int k)
        {
            return SpecialFunctions.Binomial(n, k);
        }

        /// <summary>
        /// Generalised binomial coefficient a(a-1)...(a-k+1)/k! for real a, 0 when k &lt; 0.
        /// For example Binomial(0.5, 2) = -1/8.
        /// </summary>
        public static double Binomial(double a, int k)
        {
            if (k < 0)
            {
                return 0.0;
            }
            double result = 1.0;
            for (int i = 0; i < k; i++)
            {
                result *= (a - i) / (i + 1);
            }
            return result;
        }

        public static bool Even(int n)
        {
            return n % 2 == 0;
        }

        public static bool Odd(int n)
        {
            return n % 2 != 0;
        }

        /// <summary>Complementary error function 1 - erf(x).</summary>
        public static double erfc(double x)
        {
            return SpecialFunctions.Erfc(x);
        }

        /// <summary>Regularised incomplete beta function I_x(a, b), with x first.</summary>
        public static double IncompleteBeta(double x, double a, double b)
        {
            return SpecialFunctions.BetaRegularized(a, b, x);
        }

        /// <summary>The x in [0, 1] for which I_x(a, b) = p.</summary>
        public static double InverseIncompleteBeta(double p, double a, double b)
        {
            return MathNet.Numerics.Distributions.Beta.InvCDF(a, b, p);
        }

        /// <summary>
        /// Gegenbauer polynomial C_n^(alpha)(x) by its three-term recurrence; 0 for n &lt; 0.
        /// </summary>
        public static double GegenbauerC(int n, int alpha, double x)
        {
            if (n < 0)
            {
                return 0.0;
            }
            double c0 = 1.0;
            double c1 = 2.0 * alpha * x;
            if (n == 0)
            {
                return c0;
            }
            for (int k = 2; k <= n; k++)
            {
                double c2 = (2.0 * x * (k + alpha - 1) * c1 - (k + 2.0 * alpha - 2) * c0) / k;
                c0 = c1;
                c1 = c2;
            }
            return c1;
        }

        /// <summary>Chebyshev polynomial of the first kind T_n(x).</summary>
        public static double Chebyshev(int n, double x)
        {
            double t0 = 1.0;
            double t1 = x;
            if (n == 0)
            {
                return t0;
            }
            for (int k = 2; k <= n; k++)
            {
                double t2 = 2.0 * x * t1 - t0;
                t0 = t1;
                t1 = t2;
            }
            return t1;
        }

        /// <summary>Bessel function of the first kind J_n(x) of integer order.</summary>
        public static double jn(int n, double x)
        {
            return SpecialFunctions.BesselJ(n, x);
        }

        /// <summary>Bessel function of the first kind J_n(x) of integer order (same as jn).</summary>
        public static double BESSJP(int n, double x)
        {
            return jn(n, x);
        }

        /// <summary>
        /// Bessel function J_nu(x) on the principal branch; for a negative x and a non-integer
        /// order the result is complex, J_nu(x) = exp(i pi nu) J_nu(-x).
        /// </summary>
        public static clsComplex BesselJ(double nu, double x)
        {
            return BesselJ(nu, new clsComplex(x, 0.0));
        }

        /// <summary>Bessel function J_nu(z) of a complex argument, principal branch.</summary>
        public static clsComplex BesselJ(double nu, clsComplex z)
        {
            Complex j = SpecialFunctions.BesselJ(nu, new Complex(z.RealPart, z.ImagPart));
            return new clsComplex(j.Real, j.Imaginary);
        }

        /// <summary>
        /// Spherical Bessel functions j_0(z) .. j_nmax(z), j_n(z) = sqrt(pi/(2z)) J_(n+1/2)(z),
        /// taken so that the result is the entire function also on the negative real axis.
        /// </summary>
        public static clsComplex[] SphericalBesseljRange(int nmax, clsComplex z)
        {
            clsComplex[] result = new clsComplex[nmax + 1];
            Complex zc = new Complex(z.RealPart, z.ImagPart);
            for (int n = 0; n <= nmax; n++)
            {
                Complex j = (zc == Complex.Zero) ? (n == 0 ? Complex.One : Complex.Zero)
                    : Math.Sqrt(0.5 * Math.PI) / Complex.Sqrt(zc) * SpecialFunctions.BesselJ(n + 0.5, zc);
                result[n] = new clsComplex(j.Real, j.Imaginary);
            }
            return result;
        }

        /// <summary>
        /// The k-th zero (k = 1, 2, ...) of the derivative J'_n; for n = 0 the first is x = 0,
        /// e.g. (0, 1) gives 0, (0, 2) gives 3.8317 and (1, 1) gives 1.8412.
        /// </summary>
        public static double KthZeroOfBesselDerivative(int n, int k)
        {
            if (k < 1)
            {
                throw new ArgumentOutOfRangeException("k", "k counts the zeros from 1.");
            }
            if ((n == 0) && (k == 1))
            {
                return 0;
            }
            Func<double, double> dJ = x => n / x * SpecialFunctions.BesselJ(n, x) - SpecialFunctions.BesselJ(n + 1, x);
            // J'_n keeps one sign up to its first positive zero, which lies above sqrt(n(n+2));
            // consecutive zeros are about pi apart, so steps of 0.25 bracket each one.
            double a = 0.5 * Math.Sqrt(n * (n + 2.0)) + 0.25;
            // For n = 0, x = 0 is already counted as the first zero.
            int found = (n == 0) ? 1 : 0;
            while (true)
            {
                double b = a + 0.25;
                if (Math.Sign(dJ(a)) != Math.Sign(dJ(b)))
                {
                    found++;
                    if (found == k)
                    {
                        return MathNet.Numerics.RootFinding.Brent.FindRoot(dJ, a, b, 1e-13);
                    }
                }
                a = b;
            }
        }
    }
}
