/*
 * Holds a cylindrical coordinate: a radius, an angle in radians and a height z. ThetaDeg converts
 * the stored radians on each access. The default constructor leaves all three values at zero, and
 * there is no Cartesian conversion here.
 */
using System;

namespace Theta
{
    public class clsPolarPoint3D
    {
        #region Constructors
        public clsPolarPoint3D() { }

        public clsPolarPoint3D(double r0, double theta0, double z0)
        {
            r = r0;
            theta = theta0;
            z = z0;
        }
        #endregion

        #region Properties
        public double R
        {
            get { return r; }
            set { r = value; }
        }
        public double Theta
        {
            get { return theta; }
            set { theta = value; }
        }
        public double ThetaDeg
        {
            // Theta = π reads as 180, and setting 45 stores π/4.
            get { return 180 * theta / Math.PI; }
            set { theta = Math.PI * value / 180; }
        }
        public double Z
        {
            get { return z; }
            set { z = value; }
        }
        #endregion

        #region Member functions
        #endregion

        #region Data member
        private double r;
        private double theta;
        private double z;
        #endregion
    }
}
