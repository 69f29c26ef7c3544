using System;
using System.Collections.Generic;
using System.Linq;

namespace Theta
{
    /// <summary>
    ///  psf expansoin of in terms of zerniken modes
    /// </summary>

    public class clsPSFExpansion
    {
        /// <summary>
        /// Complex coefficients in OSA single-index order, as read by Reconstruct.
        /// </summary>
        private List<clsComplex> bnm; // measured complex coefficients

        /// <summary>
        /// Only reads the size. bnm is left null with this constructor.
        /// </summary>
        public clsPSFExpansion(clsComplex[,] aPSF)
        {
            int dim = aPSF.GetLength(0);

        }

        public clsPSFExpansion(List<clsComplex> bnm)
        {
            this.bnm = bnm;
        }
        public List<clsComplex> Bnm
        {
            get { return bnm; }
            // Stores the list itself, so later changes made by the caller are visible here.
            set { bnm = value; }
        }

        /// <summary>
        /// Cross term of the expansion for the modes (n, m) and (np, mp) at the point (r, phi)
        /// </summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <param name="np"></param>
        /// <param name="mp"></param>
        /// <param name="Phi"></param>
        /// <param name="r"></param>
        /// <param name="phi"></param>
        /// <returns></returns>
        public static double Xi(int n, int m, int np, int mp, double Phi, double r, double phi)
        {
            // At r == 0 the general formula divides by zero. Its limit, J1(2 pi r)^2 / r^2 ->
            // pi^2, is taken for the piston pair and 0 for every other pair.
            if ((r == 0) && (n == 0) && (np == 0))
                return Math.PI * Math.PI;
            if (r == 0) // n <> np
                return 0;
            // Omega is the argument to BESSJP, 2*Pi*r.
            double omega = 2 * Math.PI * r;
            // The sign is (-1)^floor((n - np)/2), rounding an odd difference down.
            double Xi = Math.Pow(-1, Math.Floor((n - np) / 2.0)) * clsSpecialFunctions.BESSJP(n + 1, omega) * clsSpecialFunctions.BESSJP(np + 1, omega) / (r * r);
            // Off the diagonal the factor is 2cos for an even m - mp (2cos(Phi) for m == mp) and
            // 2sin for an odd one, and the doubling accounts for the symmetric pair.
            if ((n != np) || (m != mp))
                if (clsSpecialFunctions.Even(m - mp))
                    Xi *= 2 * Math.Cos((m - mp) * phi + Phi);
                else
                    Xi *= 2 * Math.Sin((m - mp) * phi + Phi);
            // Diagonal terms (n == np and m == mp) stay unscaled because the doubling applies only
            // off the diagonal.
            return Xi;
        }

        /// <summary>
        /// Reconstructs the intensity at (r, phi) from the complex coefficients
        /// </summary>
        /// <param name="bnms"></param>
        /// <param name="r"></param>
        /// <param name="phi"></param>
        /// <returns></returns>
        public static double Reconstruct(List<clsComplex> bnms, double r, double phi)
        {
            int ndim = bnms.Count;
            double I = 0;
            // Diagonal pass: the modulus squared of each coefficient times its own Xi, with no
            // phase.
            for (int j = 0; j < ndim; j++)
            {
                int[] nm = clsZernike.nm_Given_OSAj(j);
                int n = nm[0];
                int m = nm[1];

                // do the terms n = np and m = mp, then loop over off-diagonals.
                I += clsComplex.ModulusSquared(bnms[j]) * Xi(n, m, n, m, 0, r, phi);
            }

            // this is the off-diagonal piece; that's why we start j2 at j1 + 1
            for (int j1 = 0; j1 < ndim; j1++)
            {
                // Each unordered pair appears once. Xi doubles it, so the j2 > j1 half is enough.
                for (int j2 = j1 + 1; j2 < ndim; j2++)
                {
                    int[] nm1 = clsZernike.nm_Given_OSAj(j1);
                    int n = nm1[0];
                    int m = nm1[1];
                    int[] nm2 = clsZernike.nm_Given_OSAj(j2);
                    int n_p = nm2[0];
                    int m_p = nm2[1];
                    double phi1 = bnms[j1].Phase;
                    double phi2 = bnms[j2].Phase;

                    // The phase difference phi1 - phi2 goes into the angular argument of Xi.
                    I += bnms[j1].Magnitude * bnms[j2].Magnitude * Xi(n, m, n_p, m_p, phi1 - phi2, r, phi);
                }
            }
            // The final scale is 1/Pi^2, so the sum is divided by about 9.87.
            I /= (Math.PI * Math.PI);
            return I;
        }

        /// <summary>
        /// Sums the products of each coefficient with the conjugate of every coefficient
        /// </summary>
        /// <param name="bnms"></param>
        /// <param name="r"></param>
        /// <param name="phi"></param>
        /// <returns></returns>
        public static double Reconstruct2(List<clsComplex> bnms, double r, double phi)
        {
            int ndim = bnms.Count;
            double I = 0;
            clsComplex jj = new clsComplex();
            for (int j1 = 0; j1 < ndim; j1++)
            {
                int[] nm1 = clsZernike.nm_Given_OSAj(j1);
                int n = nm1[0];
                int m = nm1[1];
                for (int j2 = 0; j2 < ndim; j2++)
                {
                    int[] nm2 = clsZernike.nm_Given_OSAj(j2);
                    int n_2 = nm2[0];
                    int m_2 = nm2[1];
                    jj += bnms[j1] * clsComplex.Conjugate(bnms[j2]);
                }
            }
            I = jj.RealPart;
            I /= (Math.PI * Math.PI);
            return I;
        }



    }
}
