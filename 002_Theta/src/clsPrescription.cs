/*
 * Stores a sphero-cylindrical prescription in both plus-cylinder and minus-cylinder form, along
 * with its power-vector values (spherical equivalent, J0, J45). It can be built from
 * sphere/cylinder/axis, from M/J0/J45, from Zernike coefficients, or as plano. Every path that
 * fills the forms ends by calling UpdateFourier. Each property setter writes one form, rebuilds
 * the other through UpdateMinusCyl or UpdatePlusCyl, and then recomputes the power vector, so all
 * the stored values stay in step.
 */
using System;
using System.Linq;

namespace Theta
{
    /// <summary>
    /// Class to store prescription. Internally uses PLUS prescription.
    /// </summary>
    public class clsPrescription
    {
        private double plusSphere;
        private double plusCylinder;
        private double plusAxis;
        private double minusSphere;
        private double minusCylinder;
        private double minusAxis;
        /// <summary>
        /// Spherical equivalent; written only by UpdateFourier, from the plus form.
        /// </summary>
        private double sep;
        private double j0;
        private double j45;

        private double vertexDistance;

        /// <summary>
        /// Create a sphero-cylindrical prescription from Zernike fit to wavefront
        /// </summary>
        public clsPrescription(clsZernike Zfit)
        {
            // Coefficients 3, 4 and 5 are read, so at least six are needed. With fewer, every
            // field keeps its default of zero, which gives a plano prescription.
            if (Zfit.ACoef.Length >= 6)
            {
                double r2 = Zfit.MaxR * Zfit.MaxR;
                // ACoef[4] supplies the spherical equivalent, and ACoef[5] and ACoef[3] supply J0
                // and J45. Each is divided by the squared maximum radius.
                double sph = -4e3 * Math.Sqrt(3) * Zfit.ACoef[4] / r2;
                double j0 = -2e3 * Math.Sqrt(6) * Zfit.ACoef[5] / r2;
                double j45 = -2e3 * Math.Sqrt(6) * Zfit.ACoef[3] / r2;
                // The cylinder is twice the length of the (J0, J45) vector, so it is never
                // negative and the result is in plus-cylinder form. For example, J0 = -0.5 and J45
                // = 0 give cylinder 1.0 and sphere M - 0.5.
                this.plusCylinder = 2.0 * Math.Sqrt(j0 * j0 + j45 * j45); 
                this.plusSphere = sph - 0.5 * this.plusCylinder;
                this.plusAxis = -Math.Atan2(0.5 * this.plusCylinder + j0, j45) * 180.0 / Math.PI;
                // Keeps the axis in (0, 180]. For J0 = -0.5 and J45 = 0, Atan2(0, 0) gives 0,
                // which becomes 180. For J0 = 0.5, Atan2(1, 0) gives 90°, so the axis is -90 and
                // becomes 90.
                if (this.plusAxis <= 0)
                {
                    this.plusAxis = this.plusAxis + 180;
                }
                this.minusSphere = this.plusSphere + this.plusCylinder;
                this.minusCylinder = -this.plusCylinder;
                this.minusAxis = this.plusAxis + 90;
                if (this.minusAxis > 180)
                {
                    this.minusAxis = this.minusAxis - 180;
                }

                UpdateFourier();
            }
        }

        /// <summary>
        /// Create a sphero-cylindrical prescription.
        /// </summary>
        /// <param name="sph">Sphere (Diopters)</param>
        /// <param name="cyl">Cylinder (Diopters)</param>
        /// <param name="axis">Axis (Deg)</param>
        public clsPrescription(double sph, double cyl, double axis)
        {
            HandleConstruction(sph, cyl, axis, 0.0); 
        }

        /// <summary>
        /// Create a cross-cylinder prescription based on the cross-cylinder orientation.
        /// </summary>
        /// <param name="M">Meridional Power (Diopters)</param>
        /// <param name="J0">Horizontal/Vertical Astigmatism component (Diopters)</param>
        /// <param name="J45">Oblique Astigmatism component (Diopters)</param>
        /// <param name="isCrossCyl">Hack to differentiate from constructor with the other three variables.</param>
        public clsPrescription(double M, double J0, double J45, bool isCrossCyl)
        {
            // Same conversion as the Zernike path. The raw axis may be negative here;
            // HandleConstruction wraps it.
            double cyl = 2.0*Math.Sqrt(J0 * J0 + J45 * J45);
            double sph = M - 0.5 * cyl;
            double axis = -Math.Atan2(0.5*cyl + J0, J45) * 180.0 / Math.PI;

            HandleConstruction(sph, cyl, axis, 0.0); 
        }

        public clsPrescription(double sph, double cyl, double axis, double vertex)
        {
            HandleConstruction(sph, cyl, axis, vertex);

        }

        private void HandleConstruction(double sph, double cyl, double axis, double vertex)
        {
            // A non-negative cylinder is taken as plus form; a negative one is transposed. For
            // example, -1.00 / -2.00 x 30 becomes plus form -3.00 / +2.00 x 120.
            if (cyl >= 0)
            {
                plusSphere = sph;
                plusCylinder = cyl;
                plusAxis = axis;
                minusSphere = sph + cyl;
                minusCylinder = -cyl;
                minusAxis = axis + 90;
                // Each wrap adds or subtracts 180 only once, so the result lands in (0, 180] only
                // for inputs in (-180, 360].
                if (minusAxis > 180)
                {
                    minusAxis -= 180;
                }
                if (minusAxis <= 0)
                {
                    minusAxis += 180;
                }
                if (plusAxis > 180)
                {
                    plusAxis -= 180;
                }
                if (plusAxis <= 0)
                {
                    plusAxis += 180;
                }
            }
            else // (cy<0)
            {
                plusSphere = sph + cyl;
                plusCylinder = -cyl;
                plusAxis = axis + 90;
                minusSphere = sph;
                minusCylinder = cyl;
                minusAxis = axis;
                if (minusAxis > 180)
                {
                    minusAxis -= 180;
                }
                if (minusAxis <= 0)
                {
                    minusAxis += 180;
                }
                if (plusAxis > 180)
                {
                    plusAxis -= 180;
                }
                if (plusAxis <= 0)
                {
                    plusAxis += 180;
                }
            }
            this.vertexDistance = vertex;

            UpdateFourier();
        }

        /// <summary>
        /// Create a Plano (aphakic) prescription.
        /// </summary>
        public clsPrescription()
        {
            // Plano leaves both axes at 0 rather than wrapping them to 180.
            plusSphere = 0.0;
            plusCylinder = 0.0;
            plusAxis = 0.0;
            minusSphere = 0.0;
            minusCylinder = 0.0;
            minusAxis = 0.0;

            vertexDistance = 0.0;

            UpdateFourier();
        }

        public double PlusSphere
        {
            get { return plusSphere; }
            // Setting any plus-form value rebuilds the whole minus form and the power vector; the
            // minus setters below do the reverse.
            set { plusSphere = value; UpdateMinusCyl(); UpdateFourier(); }
        }
        public double PlusCylinder
        {
            get { return plusCylinder; }
            set { plusCylinder = value; UpdateMinusCyl(); UpdateFourier();  }
        }
        public double PlusAxis
        {
            get { return plusAxis; }
            set { plusAxis = value; UpdateMinusCyl(); UpdateFourier();  }
        }
        public double MinusSphere
        {
            get { return minusSphere; }
            set { minusSphere = value; UpdatePlusCyl(); UpdateFourier();  }
        }
        public double MinusCylinder
        {
            get { return minusCylinder; }
            set { minusCylinder = value; UpdatePlusCyl(); UpdateFourier(); }
        }
        public double MinusAxis
        {
            get { return minusAxis; }
            set { minusAxis = value; UpdatePlusCyl(); UpdateFourier();  }
        }

        public double SEP
        {
            get { return sep; }
        }
        public double J0
        {
            get { return j0; }
        }
        public double J45
        {
            get { return j45; }
        }

        public string PlusCylPrescription()
        {
            string s;
            if (plusCylinder != 0)
            {
                if (plusSphere >= 0.0)
                {
                    // A plus sign is written before a non-negative sphere. Values are left-aligned
                    // in 5 characters with two decimals, and the axis is rounded to whole degrees.
                    // For example, +1.25 / +0.50 x 90 prints as "+1.25  / +0.50  x 90°".
                    s = string.Format("+{0,-5:F2} / +{1,-5:F2} x {2:F0}", plusSphere, plusCylinder, System.Math.Round(plusAxis));
                }
                else
                {
                    s = string.Format("{0,-5:F2} / +{1,-5:F2} x {2:F0}", plusSphere, plusCylinder, System.Math.Round(plusAxis));
                }
                s = s + "°";
            }
            else
            {
                // With zero cylinder only the sphere is shown, with no forced plus sign, for
                // example "1.50 Sph".
                s = string.Format("{0:F2} Sph", plusSphere);
            }

            return s;

        }
        public override string ToString()
        {
            return PlusCylPrescription();
        }

        public string MinusCylPrescription()
        {
            string s;
            if (minusCylinder != 0)
            {
                if (plusSphere >= 0.0)
                {
                    s = string.Format("+{0,-5:F2} / {1,-5:F2} x {2:F0}", minusSphere, minusCylinder, System.Math.Round(minusAxis));

                }
                else
                {
                    s = string.Format("{0,-5:F2} / {1,-5:F2} x {2:F0}", minusSphere, minusCylinder, System.Math.Round(minusAxis));
                }
                s = s + "°";
            }
            else
            {
                s = string.Format("{0:F2} Sph", minusSphere);
            }

            return s;

        }

        /// <summary>
        /// Create a prescription from cross-cylinder parameters and spherical equivalent power.
        /// </summary>
        public static clsPrescription CrossedCyl2SCA(double J0, double J45, double SEP)
        {
            // Uses the same power-vector conversion as the M/J0/J45 constructor, then passes the
            // result through the sphere/cylinder/axis constructor, which wraps the axis.
            double cyl = 2.0 * Math.Sqrt(J0 * J0 + J45 * J45);
            double sph = SEP - 0.5 * cyl;
            double axis = -Math.Atan2(0.5 * cyl + J0, J45) * 180.0 / Math.PI;

            return new clsPrescription(sph, cyl, axis);
        }

        private void UpdateFourier()
        {
            // Derives the power vector from the plus form. For example, +1.00 / +1.00 x 90 gives
            // SEP 1.5, J0 = -0.5·cos 180° = 0.5, and J45 ≈ 0.
            sep = plusSphere + 0.5 * plusCylinder;
            j0 = -0.5 * plusCylinder * System.Math.Cos(2.0 * plusAxis * Math.PI / 180.0);
            j45 = -0.5 * plusCylinder * System.Math.Sin(2.0 * plusAxis * Math.PI / 180.0);
        }
        private void UpdateMinusCyl()
        {
            // Standard transposition: the sphere gains the cylinder, the cylinder flips sign, and
            // the axis turns 90°. Only values above 180 are wrapped here.
            minusSphere = plusSphere + plusCylinder;
            minusCylinder = -plusCylinder;
            minusAxis = plusAxis + 90;
            if (minusAxis > 180)
            {
                minusAxis -= 180;
            }
        }
        private void UpdatePlusCyl()
        {
            plusSphere = minusSphere + minusCylinder;
            plusCylinder = -minusCylinder;
            plusAxis = minusAxis + 90;
            if (plusAxis > 180)
            {
                plusAxis -= 180;
            }

        }
    }
}
