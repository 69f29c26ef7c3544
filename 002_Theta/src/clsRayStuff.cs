/*
 * Represents an optical ray in two forms. The struct keeps origin and direction as six raw
 * components, together with path length, wavelength, refractive index and a failure flag. The
 * class keeps origin and direction as clsVector3D values and derives optical path length as index
 * times length. It also gives points along the ray and a Copy that carries over length and failure
 * state.
 */
using System.Linq;
using System.Windows.Media.Media3D;

namespace Theta
{
    /// <summary>
    /// To hold ray with 
    /// xo, yo, zo: origin coordinate
    /// xd, yd, zd: trajectory direction
    /// length: distance between two surfaces
    /// index: refractive index of media
    /// </summary>
    public struct strctRay
    {
        public double xo;
        public double yo;
        public double zo;
        public double xd;
        public double yd;
        public double zd;
        public double length;
        public double wavelength;
        public double refractiveIndex;
        public rayFailureType FailureType;

        public strctRay(double xo, double yo, double zo, double xd, double yd, double zd,
                                double length, double wavelength, double index)
        {
            this.xo = xo; this.yo = yo; this.zo = zo;
            this.xd = xd; this.yd = yd; this.zd = zd;
            this.length = length;
            this.wavelength = wavelength;
            this.refractiveIndex = index;
            this.FailureType = rayFailureType.None;
        }
    }

    public class clsRay
    {
        #region Constructors
        /// <summary>
        /// This overload leaves wavelength_mm and refractiveIndex at 0 and failureType at its
        /// default, so OPL stays 0 until RefractiveIndex is set.
        /// </summary>
        public clsRay(clsVector3D r0, clsVector3D rd)
        {
            origin = r0;
            trajectory = rd;
            length = 0;
        }

        public clsRay(clsVector3D r0, clsVector3D rd, double lambda_mm, double index)
        {
            origin = r0;
            trajectory = rd;
            length = 0;
            wavelength_mm = lambda_mm;
            refractiveIndex = index;
            failureType = rayFailureType.None;
        }
        #endregion

        #region Properties
        public rayFailureType FailureType
        {
            get { return failureType; }
            set { failureType = value; }
        }
        public double Wavelength_mm
        {
            get { return wavelength_mm; }
            set { wavelength_mm = value; }
        }
        public double RefractiveIndex
        {
            get { return refractiveIndex; }
            set { refractiveIndex = value; }
        }
        public clsVector3D Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        public clsVector3D Trajectory
        {
            get { return trajectory; }
            set { trajectory = value; }
        }
        public double Length
        {
            get { return length; }
            set { length = value; }
        }
        public double OPL
        {
            // For example, an index of 1.376 and a length of 2 give 2.752; the value is recomputed
            // on every read.
            get { return refractiveIndex * length; }
        }
        #endregion

        #region Member functions
        /// <summary>
        /// Path along the propagation direction from origin at a given length.
        /// </summary>
        /// <param name="rayLength"></param>
        /// <returns></returns>
        public clsPoint3D Position(double rayLength)
        {
            // Computes origin + rayLength·trajectory. The result lies rayLength away from the
            // origin only when trajectory has unit length; origin (0,0,0), trajectory (0,0,1) and
            // 3 give (0,0,3).
            clsVector3D aPoint = clsVector3D.Add(origin, clsVector3D.ScalarMultiply(rayLength, trajectory));
            return new clsPoint3D(aPoint.X, aPoint.Y, aPoint.Z);
        }

        public clsRay Copy()
        {
            clsRay rayCopy = new clsRay(origin, trajectory, wavelength_mm, refractiveIndex);
            // Length and failureType are set after construction because the four-argument
            // constructor resets them to 0 and None.
            rayCopy.length = this.length;
            rayCopy.refractiveIndex = this.refractiveIndex;
            rayCopy.failureType = this.failureType;
            return rayCopy;
        }
        #endregion

        #region Data member
        private clsVector3D origin;
        private clsVector3D trajectory;
        private double length;
        private double wavelength_mm;
        private double refractiveIndex;
        private rayFailureType failureType;
        #endregion
    }
}
