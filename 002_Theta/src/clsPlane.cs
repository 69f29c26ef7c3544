/*
 * Represents a plane as coefficients a, b, c, d of a·x + b·y + c·z + d = 0, together with a unit
 * normal and an origin point on it. Building from a point and a normal normalizes the normal and
 * derives the coefficients. Building from coefficients derives the normal and the point nearest
 * (0,0,0). Setting UnitNormal or Origin recomputes the coefficients, while setting Coefs replaces
 * the array without updating the normal or origin.
 */
using System;

namespace Theta
{
    public class clsPlane {
        /// <summary>
        /// When built from a point and a normal, a, b and c form a unit vector, so d is minus the
        /// signed distance of the plane from (0,0,0) along the normal.
        /// </summary>
        private double[] coefs;
        private clsPoint3D origin;
        private clsVector3D unitNormal;

        public clsPlane(clsPoint3D center,clsVector3D normal) {
            this.origin = new clsPoint3D(center.X, center.Y, center.Z);
            this.unitNormal = clsVector3D.UnitVector(normal);
            this.coefs = new double[4];
            this.CalculateCoefficients();
        }

        public clsPlane(double[] coefficients) {
            this.coefs = new double[4];
            for (int i = 0; i < 4; i++) {
                this.coefs[i] = coefficients[i];
            }
            // Origin is derived from the coefficients as the point of the plane nearest (0,0,0).
            this.CalculateNormalandOrigin();
        }

        public clsVector3D UnitNormal {
            get { return this.unitNormal; }
            set {
                // The assigned vector is used as given, without normalizing.
                this.unitNormal = value;
                this.CalculateCoefficients();
            }
        }

        public clsPoint3D Origin {
            get { return this.origin; }
            set {
                this.origin = value;                
                this.CalculateCoefficients();
            }
        }

        public double[] Coefs {
            get { return this.coefs; }
            set { this.coefs = value; }
        }

        /// <summary>
        /// Where the plane crosses the x axis, −d/a; a = 0, a plane parallel to that axis, gives
        /// positive infinity. For x − 3 = 0 the result is 3; the Y and Z versions work the same
        /// way.
        /// </summary>
        public double XIntercept() {
            if (this.coefs[0] == 0.0) {
                return Double.PositiveInfinity;
            }
            return -this.coefs[3] / this.coefs[0];                      
        }

        public double YIntercept() {
            if (this.coefs[1] == 0.0) {
                return Double.PositiveInfinity;
            }
            return -this.coefs[3] / this.coefs[1];         
        }

        public double ZIntercept() {
            if (this.coefs[2] == 0.0) {
                return Double.PositiveInfinity;
            }
            return -this.coefs[3] / this.coefs[2];      
        }

        private void CalculateCoefficients() {
            this.coefs[0] = this.unitNormal.X;
            this.coefs[1] = this.unitNormal.Y;
            this.coefs[2] = this.unitNormal.Z;
            this.coefs[3] = -this.unitNormal.X * this.origin.X - this.unitNormal.Y * this.origin.Y - this.unitNormal.Z * this.origin.Z;
        }

        private void CalculateNormalandOrigin() {
            this.unitNormal = new clsVector3D(this.coefs[0], this.coefs[1], this.coefs[2]);
            this.unitNormal = clsVector3D.UnitVector(this.unitNormal);            
            // Dividing by the squared length handles unnormalized input: coefs (0, 0, 2, −4), the
            // plane z = 2, give origin (0, 0, 2).
            double n2 = this.coefs[0] * this.coefs[0] + this.coefs[1] * this.coefs[1] + this.coefs[2] * this.coefs[2];
            this.origin = new clsPoint3D(-this.coefs[3] * this.coefs[0] / n2, -this.coefs[3] * this.coefs[1] / n2, -this.coefs[3] * this.coefs[2] / n2);
        }

    }
}
