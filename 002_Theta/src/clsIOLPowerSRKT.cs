/*
 * Computes intraocular lens power for a target refraction, or the refraction expected from a given
 * lens power, from keratometry, axial length and A-constant using the SRK/T constants. Every
 * public method forwards to a private overload taking a keratometry value K0, which calls
 * LoadConstants to refill the shared working fields and then evaluates one closed-form vergence
 * expression. In the DoubleK variants K0 may differ from averageK: K0 drives the corneal height
 * and width terms, while averageK still sets rpost.
 */
using System;

namespace Theta
{
    public class clsIOLPowerSRKT
    {
        #region Private Fields

        private double Aconstant;
        private double averageK;
        private double axialLength;
        /// <summary>
        /// The working values from rpre down are overwritten by LoadConstants at the start of each
        /// calculation, so between calls they hold the last call's results.
        /// </summary>
        private double rpre;
        private double rpost;
        private double LCOR;
        private double Cw;
        private double H;
        private double ACDconst;
        private double Offset;
        private double ACDest;
        private double V;
        private double na;
        private double nc;
        private double ncm1;
        private double RETHICK;
        private double LOPT;
        private double ACD;

        #endregion Private Fields

        #region Public Constructors

        public clsIOLPowerSRKT(double averageK, double axialLength, double Aconstant)
        {
            this.averageK = averageK;
            this.Aconstant = Aconstant;
            this.axialLength = axialLength;
        }

        public clsIOLPowerSRKT(double K1, double K2, double axialLength, double Aconstant)
        {
            // Mean of the two readings, e.g. K1 = 43 and K2 = 44 give 43.5.
            averageK = 0.5 * (K1 + K2);
            this.Aconstant = Aconstant;
            this.axialLength = axialLength;
        }

        #endregion Public Constructors

        #region Public Properties

        public double AConstant
        {
            get
            {
                return Aconstant;
            }
            set
            {
                Aconstant = value;
            }
        }

        public double AxialLength
        {
            get
            {
                return axialLength;
            }
            set
            {
                axialLength = value;
            }
        }

        public double AverageK
        {
            get
            {
                return averageK;
            }
            set
            {
                averageK = value;
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void LoadConstants(double K0)
        {
            double dIOLFocalLength = K0;
            double dAxialLength = axialLength;

            // 337.5 / K turns keratometric power into corneal radius in mm, e.g. 45 D gives 7.5
            // mm; a K of zero yields infinity.
            rpre = 337.5 / dIOLFocalLength;
            rpost = 337.5 / averageK;
            //Line-of-Sight Correction for Axial Length
            LCOR = dAxialLength;
            // Above 24.2 mm the quadratic shortens long eyes, e.g. 26 mm gives about 25.15 mm,
            // while 24.2 itself gives about 24.20, so the switch is nearly continuous.
            if (dAxialLength > 24.2)
            {
                LCOR = -3.446 + 1.716 * dAxialLength - 0.0237 * dAxialLength * dAxialLength;

            }
            Cw = -5.41 + 0.58412 * LCOR + 0.098 * dIOLFocalLength;
            // Height of the corneal cap over the chord Cw; if Cw / 2 exceeds rpre the square root
            // is NaN and every later result becomes NaN.
            H = rpre - Math.Sqrt(rpre * rpre - 0.25 * Cw * Cw);
            // With A = 118.4, ACDconst is about 5.214 and Offset about 1.878, which is then added
            // to H.
            ACDconst = 0.62467 * Aconstant - 68.747;
            Offset = ACDconst - 3.336;
            ACDest = H + Offset;

            V = 12.0;		// Vertex distance
            na = 1.336;	// index of aqueous humor, vitreous, Goldmann contact lens, and standard keratometer
            nc = 1.333;	// index of cornea
            ncm1 = 0.333; // index of cornea - 1
            // For a 23.5 mm eye RETHICK is about 0.180, giving LOPT about 23.680.
            RETHICK = 0.65696 - 0.02029 * dAxialLength; // Retinal thickness
            LOPT = dAxialLength + RETHICK;// Optical length
            ACD = ACDest;


        }

        #endregion Private Methods

        #region Public Methods

        public double ExpectedRx(double IOLPower)
        {
            return ExpectedRx(IOLPower, averageK);
        }

        public double ExpectedRxAramberriDoubleK(double IOLPower, double K0)
        {
            return ExpectedRx(IOLPower, K0);
        }

        public double IOLPower(double targetRx)
        {
            return IOLPower(targetRx, averageK);
        }

        public double IOLPowerAramberriDoubleK(double targetRx, double K0)
        {
            return IOLPower(targetRx, K0);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// LoadConstants must run first; the formula then reads rpost, LOPT, ACD and the indices
        /// from the fields and gives the refraction at the 12 mm vertex distance.
        /// </summary>
        private double ExpectedRx(double IOLPower, double K0)
        {
            LoadConstants(K0);
            double x = (1000.0 * na * (na * rpost - ncm1 * LOPT) - IOLPower * (LOPT - ACD) * (na * rpost - ncm1 * ACD)) / (na * (V * (na * rpost - ncm1 * LOPT) + LOPT * rpost) - 0.001 * IOLPower * (LOPT - ACD) * (V * (na * rpost - ncm1 * ACD) + ACD * rpost));
            return x;
        }

        /// <summary>
        /// Algebraic inverse of ExpectedRx for the same K0; with Rx = 0 it reduces to
        /// 1000·na·(na·rpost − ncm1·LOPT) / ((LOPT − ACD)·(na·rpost − ncm1·ACD)), and LOPT equal to
        /// ACD divides by zero.
        /// </summary>
        private double IOLPower(double Rx, double K0)
        {
            LoadConstants(K0);

            double x = (1000.0 * na * (na * rpost - ncm1 * LOPT - 0.001 * Rx * (V * (na * rpost - ncm1 * LOPT) + LOPT * rpost))) /
                ((LOPT - ACD) * (na * rpost - ncm1 * ACD - 0.001 * Rx * (V * (na * rpost - ncm1 * ACD) + ACD * rpost)));

            return x;
        }

        #endregion Private Methods
    }
}
