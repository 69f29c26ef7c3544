/*
 * Provides decimal versions of log, exp, square root, power and inverse trig functions built from
 * truncated series, plus double helpers for polynomial roots, rounding, sinc-type functions and
 * Kronecker deltas. The decimal routines build on each other: Sqrt and Pow go through Exp(y *
 * Log(x)), Asin calls Atan and Sqrt, Acos calls Asin, and Exp draws on the Factorial table. Each
 * series stops once a term's magnitude drops below 1e-26 or an iteration cap is reached.
 * CubicRoots and QuarticRoots rescale the coefficient arrays passed to them in place, and
 * QuarticRoots feeds a resolvent cubic to CubicRoots. Several double helpers call into
 * clsSpecialFunctions.
 */
using System;

namespace Theta
{
    public class clsMath
    {
        public clsMath() { }
        /// <summary>
        /// Pi written with more digits than decimal can hold; the literal is rounded to decimal's
        /// 28 to 29 significant digits, and Atan uses it for its pi/4 shift.
        /// </summary>
        public static readonly decimal PI = 3.14159265358979323846264338327950288419716939937510582097494459230781640628620899862803482534211706798214808651328M;
        /// <summary>
        /// Natural log from the series ln(1+u) = u - u^2/2 + u^3/3 - ... with u = x - 1, adding
        /// terms until the last one's magnitude is below 1e-26 or 200000 terms are used. For x = 1,
        /// u is 0, the first term is 0 and the loop ends at once with 0; for x = 2 the terms are
        /// ±1/n, which never fall that low, so the cap ends the loop.
        /// </summary>
        public static decimal Log(decimal x)
        {
            
                int iterationLimit = 200000;
                int counter = 1;
                decimal sumtotal = 0.0M;            //summation
                decimal basepower = 1.0M;           //alternating sign
                // This is u; each pass multiplies powerofResult by it, so powerofResult holds
                // u^counter when the term is formed.
                decimal result = x - 1.0M;          //x - 1.0
                decimal powerofResult = result;     //result^power
                // Magnitude of the latest term; starting it at 1 makes the loop run at least once.
                decimal modul = 1.0M;               //last item of convergenzsum

                //if the result isn't smaller than the modul or counter is bigger than the limit
                while (modul > 0.00000000000000000000000001M && counter < iterationLimit)
                {
                    //result^power*basepower/counter
                    decimal item = basepower * powerofResult / (counter);
                    //part of convergenzsum
                    sumtotal = sumtotal + item;
                    //flip the sign
                    basepower = basepower * -1.0M;
                    //result^(power+1)
                    powerofResult = powerofResult * result;
                    //increment
                    counter = counter + 1;
                    // The stopping test needs the absolute value because the terms alternate in
                    // sign.
                    if (item > 0.0M)
                        modul = item;
                    else
                        modul = item * -1;//mystery 

                }
                return sumtotal;
            
        }
        /// <summary>
        /// the e-function Exp
        /// </summary>
        /// <param name="x">a decimal</param>
        /// <returns>e^^x</returns>
        public static decimal Exp(decimal x)
        {
            // Taylor series 1 + x + x^2/2! + ...; the main loop stops after counter 26 because
            // Factorial only holds values up to 27! and throws beyond that.
            int maxIterations = 27;//for exp(10.0)
            // sumtotal starts with the x^0 term 1, so Exp(0) returns 1 without entering the loop.
            decimal sumtotal = 1.0M; decimal modul = 1.0M;
            int counter = 1;
            if (x != 0.0M)
            {
                // pow holds x^counter throughout the main loop.
                decimal pow = x;
                while (modul > 0.00000000000000000000000001M && counter < maxIterations)
                {
                    decimal item = pow / Factorial(counter);
                    sumtotal = sumtotal + item;
                    pow = pow * x;
                    counter = counter + 1;
                    if (item > 0.0M)
                        modul = item;
                    else
                        modul = item * -1.0M;//never bad mystery

                }//of while
                // Reaching the cap means the last term was still at least 1e-26, so up to five
                // more terms are added, with the factorial applied by repeated division instead of
                // the table. For x = 10 the term x^26/26! is about 0.25, so this branch runs.
                if (counter == maxIterations)
                {//for very small dividors 
                    int counterMAX = 5;
                    for (int counterSpeedUP = 0; counterSpeedUP < counterMAX; counterSpeedUP++)
                    {
                        //calculation of pow/factorial(maxIterations)
                        int fac = maxIterations;
                        // pow already holds x^counter divided by the factors above 27, so dividing
                        // it by maxIterations and then by 2..maxIterations-1 gives x^counter/counter!
                        // without forming a factorial above 27!, which would overflow decimal.
                        decimal item = pow / fac;
                        fac = 2;
                        while (fac < maxIterations)
                        {
                            item = item / fac;
                            fac = fac + 1;
                        }//of 2
                        // counter advances before pow is updated, so pow becomes x^counter divided
                        // by the factors 28 through counter, and the next pass divides that by
                        // 27!. For example, after the first pass pow = x^28/28, and the next item
                        // is x^28/28!.
                        counter = counter + 1;
                        sumtotal = sumtotal + item;
                        pow = pow * x / counter;
                        if (item > 0.0M)
                            modul = item;
                        else
                            modul = item * -1.0M;
                        // Setting the loop variable to counterMAX ends the for loop early once a
                        // term is negligible.
                        if (modul < 0.00000000000000000000000001M)
                        {//the end of loop
                            counterSpeedUP = counterMAX;
                        }
                    }//of for 
                }//of senior-if;
            }
            return sumtotal;

        }// of mehtod Exp
        /// <summary>
        /// the Sqrt method
        /// </summary>
        /// <param name="x">x>=0</param>
        /// <returns>sqrt(x)</returns>
        public static decimal Sqrt(decimal x)
        {
            decimal res = 0;
            // Log(0) would be undefined, so zero returns 0 directly; since Log only converges on
            // (0, 2], larger x is first scaled down by powers of 4 into that range.
            if (x != 0.0M)
            {
                decimal scale = 1.0M;
                // Uses sqrt(x) = 2^k * sqrt(x / 4^k); for x = 16 two passes give x = 1 and scale =
                // 4, then Log(1) = 0 and Exp(0) = 1, so the result is 4.
                while (x > 1.5M) { x = x / 4.0M; scale = scale * 2.0M; }
                // For positive input the reduced x lies in (0, 1.5]; its root is formed as
                // e^(ln(x)/2) and then multiplied back by scale.
                res = scale * Exp(0.5M * Log(x));
            }
            return res;
        }
        /// <summary>
        /// a decimal with decimal power
        /// </summary>
        /// <param name="x">any number>0</param>
        /// <param name="y">any number</param>
        /// <returns>x^^(y)</returns>
        public static decimal Pow(decimal x, decimal y)
        {

            decimal res = 0.0M;
            // A zero base returns 0 for every y, including y = 0; any other base with y = 0 gives
            // exactly 1 without going through the series.
            if (x != 0)
            {
                if (y == 0)
                    res = 1.0M;//res =1
                else
                    res = Exp(y * Log(x));
            }
            return res;
        }
        /// <summary>
        /// translation of static double System.Math.Atan
        /// per iteration 2.5 digits correct value
        /// </summary>
        /// <param name="x"></param>
        /// <returns>Atan(x)</returns>
        public static decimal Atan(decimal x)
        {
            decimal res = 0;
            // Atan(0) returns the initial res of 0.
            if (x != 0)
            {
                // Odd symmetry lets the rest of the method assume x > 0.
                if (x < 0.0M)
                    return -Atan(-x);
                // Near 1 both series converge slowly, so atan(x) = pi/4 + atan((x-1)/(x+1)) is used.
                if (x > 0.5M && x < 2.0M)
                    return PI / 4.0M + Atan((x - 1.0M) / (x + 1.0M));
                // After the reductions above, only x <= 0.5 or x >= 2 reaches the series, so the
                // ratio between terms (x^2, or 1/x^2) is at most 0.25. For example, x = 1 maps to
                // PI/4 + Atan(0) = PI/4, and x = 1.5 maps to PI/4 + Atan(0.2).
                int maxIterations = 10000;
                int counter = 0;
                // For x <= 1 the Taylor series x - x^3/3 + x^5/5 - ... is used; it converges only
                // for |x| <= 1, so negative inputs are mapped to positive ones above.
                if (x <= 1.0M)
                {
                    // basepower alternates the sign and powerofResult holds x^(2*counter+1); the
                    // denominator 2*counter+1 runs 1, 3, 5, ... because counter starts at 0.
                    decimal basepower = 1.0M;
                    decimal xPowerOfSquare = x * x;
                    decimal powerofResult = x;
                    decimal modul = 1.0M;
                    while (modul > 0.00000000000000000000000001M && counter < maxIterations)
                    {
                        decimal item = basepower * powerofResult / (2 * counter + 1);
                        res = res + item;
                        basepower = basepower * -1.0M;
                        powerofResult = powerofResult * xPowerOfSquare;
                        counter = counter + 1;
                        if (item > 0.0M)
                            modul = item;
                        else
                            modul = item * -1;//mystery 
                    }
                }
                else
                {
                    // For x >= 2 the series atan(x) = pi/2 - 1/x + 1/(3x^3) - 1/(5x^5) + ... is
                    // summed, starting from pi/2 with a negative first term.
                    res = 1.570796326794896619231321692M;//PI/2,berechneter Wert:=3.1415926535897932384626433832795/2;
                    decimal Vorzeichen = -1.0M;
                    decimal modul = 1.0M;
                    // Factor between successive odd powers of 1/x in that series.
                    decimal XCalcInvers = 1.0M / (x * x);
                    decimal powerofResult = 1.0M / x;
                    while (modul > 0.00000000000000000000000001M && counter < maxIterations)
                    {
                        decimal item = Vorzeichen * powerofResult / (2 * counter + 1);
                        res = res + item;
                        Vorzeichen = Vorzeichen * -1.0M;
                        powerofResult = powerofResult * XCalcInvers;
                        counter = counter + 1;
                        if (item > 0.0M)
                            modul = item;
                        else
                            modul = item * -1;//mystery 
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// translation of static double System.Math.Asin
        /// per iteration 2.5 digits correct value
        /// </summary>
        /// <param name="x"></param>
        /// <returns>Asin(x)</returns>
        public static decimal Asin(decimal x)
        {

            //gleichheitsprüfung
            decimal res = 1.570796326794896619231321692M;// PI / 2.0 = &pi/2
            // At ±1, 1 - x*x is 0 and x / Sqrt(0) would divide by zero, so those endpoints return
            // ±pi/2 directly; zero also returns early.
            if (x != 1.0M)
            {
                if (x == -1.0M)
                {
                    res = -res;
                }
                else if (x == 0.0M)
                {
                    res = 0.0M;
                }
                else
                {
                    // Uses asin(x) = atan(x / sqrt(1 - x^2)); for x = 0.5 the argument is about
                    // 0.577 and the result is pi/6.
                    res = Atan(x / Sqrt(1 - x * x));//arctan((x/(wurzel(1-x*x)))
                }
            }
            return res;
        }
        /// <summary>
        /// the static double System.Math.Acos method
        /// </summary>
        /// <param name="x"></param>
        /// <returns>Acos(x)</returns>
        public static decimal Acos(decimal x)
        {
            // Uses acos(x) = pi/2 - asin(x); x = 1 gives 0 and x = 0 gives pi/2.
            return 1.570796326794896619231321692M - Asin(x);//PI / 2.0= 1.57
        }
        /// <summary>
        /// faculty-method
        /// </summary>
        /// <param name="n">natural numbers</param>
        /// <returns>n!:=((1*2)*3....)*n</returns>
        public static decimal Factorial(int n)
        {
            decimal Summe = 1;
            // Factorials are looked up rather than multiplied out. 27! is the largest that fits in
            // decimal, whose maximum is about 7.9e28, while 28! is about 3.0e29. Negative n and n
            // above 27 reach the default case and throw.
            switch (n)
            {
                case (0): Summe = 1; break;
                case (1): Summe = 1; break;
                case (2): Summe = 2; break;
                case (3): Summe = 6; break;
                case (4): Summe = 24; break;
                case (5): Summe = 120; break;
                case (6): Summe = 720; break;
                case (7): Summe = 5040; break;
                case (8): Summe = 40320; break;
                case (9): Summe = 362880; break;
                case (10): Summe = 3628800; break;
                case (11): Summe = 39916800; break;
                case (12): Summe = 479001600; break;
                case (13): Summe = 6227020800; break;
                case (14): Summe = 87178291200; break;
                case (15): Summe = 1307674368000; break;
                case (16): Summe = 20922789888000; break;
                case (17): Summe = 355687428096000; break;
                case (18): Summe = 6402373705728000; break;
                case (19): Summe = 121645100408832000; break;
                case (20): Summe = 2432902008176640000; break;
                case (21): Summe = 51090942171709440000M; break;
                case (22): Summe = 1124000727777607680000M; break;
                case (23): Summe = 25852016738884976640000M; break;
                case (24): Summe = 620448401733239439360000M; break;
                case (25): Summe = 15511210043330985984000000M; break;
                case (26): Summe = 403291461126605635584000000M; break;
                case (27): Summe = 10888869450418352160768000000M; break;
                default:
                    throw new System.SystemException("Exceeded the decimnal range for factorial");
            }
            return Summe;
        }
        /// <summary>
        /// Returns (k0 + k1 + ...)! / (k0! * k1! * ...) using clsSpecialFunctions.Factorial; for k
        /// = {2, 1} that is 3! / (2! * 1!) = 3.
        /// </summary>
        public static double multinomial(int[] k)
        {
            int tot = 0;
            for (int i = 0; i < k.Length; i++)
            {
                tot += k[i];
            }
            double m = clsSpecialFunctions.Factorial(tot);
            for (int i = 0; i < k.Length; i++)
            {
                m /= clsSpecialFunctions.Factorial(k[i]);
            }
            return m;
        }
        public static double sgn(double val)
        {
            // Zero returns 0; NaN fails both comparisons, so it also returns 0.
            if (val < 0) return -1;
            if (val > 0) return 1;
            return 0;
        }
        public static double sinc(double val)
        {
            // Normalized sinc, sin(pi x)/(pi x); at 0 the quotient would be 0/0, so its limit 1 is
            // returned.
            if (val == 0) return 1;
            return Math.Sin(Math.PI * val) / (Math.PI * val);
        }
        public static double sinj(int J, double x)
        {
            // sinc(J x)/sinc(x) reduces to sin(pi J x)/(J sin(pi x)), whose denominator is 0 at
            // integer x, so a fixed value replaces the quotient there: -1 when J is even and x is
            // odd, otherwise 1.
            if (IsInteger(x))
            {
                if (clsSpecialFunctions.Even(J) && clsSpecialFunctions.Odd((int)Math.Round(x)))
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return sinc(J * x) / sinc(x);
            }
        }
        public static double somb(double r)
        {
            // At r = 0 the quotient would be 0/0, so vout keeps the value 1; otherwise it is 2 *
            // BESSJP(1, pi r) / (pi r).
            double vout = 1;
            double z = Math.PI * r;
            if (r != 0)
                vout = 2 * clsSpecialFunctions.BESSJP(1, z) / z;
            return vout;
        }
        public static bool IsInteger(double d)
        {
            bool vout = false;
            // The cast truncates toward zero, and double.Epsilon is the smallest positive double,
            // so the test holds only when d equals its truncation exactly: 3.0 passes, 3.0000001
            // does not.
            if (Math.Abs(d - (int)d) < double.Epsilon)
            {
                vout = true;
            }
            return vout;
        }
        public static double KroneckerDelta(int i, int j)
        {
            if (i == j)
                return 1;
            else
                return 0;
        }
        public static double KroneckerOddDelta(int j)
        {
            if (clsSpecialFunctions.Odd(j))
                return 1;
            else
                return 0;
        }
        public static double KroneckerEvenDelta(int j)
        {
            if (clsSpecialFunctions.Even(j))
                return 1;
            else
                return 0;
        }
        /// <summary>
        /// Roots of a x^2 + b x + c as a two-element array, with NaN marking a root that is not
        /// real or cannot be formed.
        /// </summary>
        public static double[] QuadraticRoots(double a, double b, double c)
        {
            double[] vout = new double[2];
            double discriminant = 0;
            if (b != 0)
            {
                discriminant = b * b - 4 * a * c;
                if (discriminant < 0)
                {
                    vout[0] = double.NaN;
                    vout[1] = double.NaN;
                }
                else
                {
                    // -1.0 / 2 * (...) parses as -0.5 * (...). Adding b and sgn(b)*sqrt(D)
                    // combines two values of the same sign, so nothing cancels, and the roots are
                    // q/a and c/q. Example: a = 1, b = -3, c = 2 gives D = 1, q = 2, roots 2 and
                    // 1. With a = 0, c/q = -c/b is the linear solution.
                    double firstQ = -1.0 / 2 * (b + sgn(b) * Math.Sqrt(discriminant));
                    if (a == 0)
                    {
                        vout[0] = double.NaN;
                    }
                    else
                    {
                        vout[0] = firstQ / a;
                    }
                    if (firstQ == 0)
                    {
                        vout[1] = double.NaN;
                    }
                    else
                    {
                        vout[1] = c / firstQ;
                    }
                }
            }
            else
            {
                if (a == 0)
                {
                    vout[0] = double.NaN;
                    vout[1] = double.NaN;
                }
                else
                {
                    // With b = 0 the roots are ±sqrt(-c/a); for a = 1, c = -4 that gives 2 and -2.
                    discriminant = -1.0 * c / a;
                    if (discriminant < 0)
                    {
                        vout[0] = double.NaN;
                        vout[1] = double.NaN;
                    }
                    else
                    {
                        vout[0] = Math.Sqrt(discriminant);
                        vout[1] = -vout[0];
                    }
                }
            }
            return vout;
        }
        /// <summary>
        /// Roots of a[3] x^3 + a[2] x^2 + a[1] x + a[0]; when a[3] is neither 0 nor 1, the caller's
        /// array is rescaled in place so the cubic becomes monic.
        /// </summary>
        public static double[] CubicRoots(double[] a)
        {
            double[] vout;
            double q, r, rsq, q3;
            if (a[3] != 1 && a[3] != 0)
            {
                double inv = 1 / a[3];
                a[3] = 1;
                a[2] *= inv;
                a[1] *= inv;
                a[0] *= inv;
            }
            vout = new double[3];
            q = 1.0 / 9 * (a[2] * a[2] - 3 * a[1]);
            r = 1.0 / 54 * (2 * a[2] * a[2] * a[2] - 9 * a[2] * a[1] + 27 * a[0]);
            q3 = q * q * q;
            rsq = r * r;
            // R^2 < Q^3 means three real roots, found with the trigonometric form. Example: x^3 -
            // 6x^2 + 11x - 6, a = {-6, 11, -6, 1}, gives Q = 1/3, R = 0, theta = pi/2, c2 = -2 and
            // roots 1, 3 and 2 in that order.
            if (rsq < q3)
            {
                double theta = Math.Acos(r / Math.Sqrt(q3));
                double c1 = -2 * Math.Sqrt(q);
                double c2 = a[2] / 3;
                vout[0] = c1 * Math.Cos(theta / 3) - c2;
                vout[1] = c1 * Math.Cos((theta + 2 * Math.PI) / 3) - c2;
                vout[2] = c1 * Math.Cos((theta - 2 * Math.PI) / 3) - c2;
            }
            else
            {
                //signum(r) = -1;signum(r)*-sqrt(rrq-q3)=+sqrt(rrq-q3), if negative rrq-q3
                double A = -1 * sgn(r) * Math.Pow(Math.Abs(r) + Math.Sqrt(rsq - q3), 1.0 / 3);
                // Otherwise a single real root A + B - a[2]/3 is returned, with A a signed cube
                // root and B = Q/A; B stays 0 when A is 0, which avoids a division by zero, and
                // the other two entries are NaN.
                double B = 0;
                //signum(r)*-sqrt(rrq-q3)=+sqrt(rrq-q3), if positive rrq-q3=-sqrt(rrq-q3)
                if (A != 0)
                {
                    B = q / A;
                }
                vout[0] = A + B - a[2] / 3;
                vout[1] = double.NaN;
                vout[2] = double.NaN;
            }
            return vout;
        }
        /// <summary>
        /// Roots of a[4] x^4 + ... + a[0], rescaled in place to a monic quartic as in CubicRoots;
        /// the first root R[0] of a resolvent cubic splits the quartic into two quadratics whose
        /// roots fill vout.
        /// </summary>
        public static double[] QuarticRoots(double[] a)
        {
            //alpha is in a[0], beta is in a[1], gamma is in a[2], delta is in a[3], eta is in a[4]
            if (a[4] != 1 && a[4] != 0)
            {
                double inv = 1 / a[4];
                a[4] = 1.0;
                a[3] *= inv;
                a[2] *= inv;
                a[1] *= inv;
                a[0] *= inv;
            }
            double[] vout = new double[4];
            double[] R;
            double an, Dn, En;
            // Resolvent cubic coefficients in the order CubicRoots expects, constant first and
            // leading 1 last, so CubicRoots does not rescale tmp.
            double[] tmp = { 4.0 * a[2] * a[0] - a[1] * a[1] - a[3] * a[3] * a[0], a[1] * a[3] - 4.0 * a[0], -a[2], 1.0 };
            R = CubicRoots(tmp);
            //U^2=V^2-4*W, V-^2=3*U^2-2*V
            an = Math.Sqrt(0.25 * a[3] * a[3] - a[2] + R[0]);
            // Dn and En are the square-root terms of the two quadratic factors; when an is 0 the
            // formulas that divide by an cannot be used, so forms with sqrt(R0^2 - 4 a[0]) are
            // taken instead. Math.Sqrt of a negative value gives NaN, which then shows up in the
            // affected roots.
            Dn = 0;
            if (an != 0)
            {
                //these equations assume a cubic only has a single positive real root 
                Dn = Math.Sqrt(0.75 * a[3] * a[3] - an * an - 2.0 * a[2] + 0.25 * (4.0 * a[3] * a[2] - 8.0 * a[1] - a[3] * a[3] * a[3]) / an);
                En = Math.Sqrt(0.75 * a[3] * a[3] - an * an - 2.0 * a[2] - 0.25 * (4.0 * a[3] * a[2] - 8.0 * a[1] - a[3] * a[3] * a[3]) / an);
            }
            else
            {
                Dn = Math.Sqrt(0.75 * a[3] * a[3] - 2.0 * a[2] + 2.0 * Math.Sqrt(R[0] * R[0] - 4.0 * a[0]));
                En = Math.Sqrt(0.75 * a[3] * a[3] - 2.0 * a[2] - 2.0 * Math.Sqrt(R[0] * R[0] - 4.0 * a[0]));
            }
            //solution of the quardatic formula: x^2+VF*x+UF: x1=VF/2+sqrt(VF^2-4UF)/2
            vout[0] = -0.25 * a[3] + 0.5 * an + 0.5 * Dn;
            vout[1] = -0.25 * a[3] + 0.5 * an - 0.5 * Dn;
            vout[2] = -0.25 * a[3] - 0.5 * an + 0.5 * En;
            vout[3] = -0.25 * a[3] - 0.5 * an - 0.5 * En;
            return vout;
        }
        public static double RoundTo(double val, double nearestFraction)
        {
            double vout = 0;
            // Rounds to the nearest multiple of nearestFraction by scaling with its reciprocal:
            // val = 2.37 and 0.25 give d = 4, Round(9.48) = 9, result 2.25. Math.Round without a
            // mode rounds halves to even, so 2.5 becomes 2; a fraction of 0 rounds to whole
            // numbers.
            if (nearestFraction == 0)
            {
                vout = Math.Round(val);
            }
            else
            {
                double d = 1 / nearestFraction;
                vout = Math.Round(d * val) / d;
            }
            return vout;
        }
        /// <summary>
        /// Determine whether y is odd or even and raise -1 to the power
        /// </summary>
        /// <param name="n">Integer to determine odd or even</param>
        /// <returns>+1 or -1</returns>
        public static double MinusOne2theN(int n)
        {
            if (clsSpecialFunctions.Odd(n))
            {
                return -1.0;
            }
            else
            {
                return 1.0;
            }
        }
        /// <summary>
        /// Evaluates a[0] + a[1] x + a[2] x^2 + ...; a[1] is always read, so at least two
        /// coefficients are needed. Example: a = {1, 2, 3} at x = 2 gives 1 + 4 + 12 = 17.
        /// </summary>
        public static double Polynomial(double x, double[] a)
        {
            double vout = a[0] + a[1] * x;
            for (int i = 2; i < a.Length; i++)
            {
                vout += a[i] * Math.Pow(x, i);
            }
            return vout;
        }
        public static double SuperGaussian(double x, double xbar, double variance, double exponent)
        {
            // exp(-((x - xbar)^2 / (2 variance))^exponent); exponent 1 gives an ordinary Gaussian
            // shape and larger exponents flatten the top, and for a positive exponent x = xbar
            // gives 1.
            return Math.Exp(-1.0 * Math.Pow((0.5 * (x - xbar) * (x - xbar) / variance), exponent));
        }
    }
}//class
