namespace Theta {
    /// <summary>
    /// Holds the height, reduced angle and angle of a paraxial ray at one surface.
    /// </summary>
    public class clsParaxialRay {
        private double Y;
        private double NU;
        private double U;

        public clsParaxialRay() {
        }

        public double y {
            get { return Y; }
            set { Y = value; }
        }

        public double nu {
            get { return NU; }
            set { NU = value; }
        }

        public double u {
            get { return U; }
            set { U = value; }
        }
    }
}
