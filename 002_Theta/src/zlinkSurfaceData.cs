/*
 * Holds the editable values of one surface, starting at curvature 0 with no glass and a
 * semi-diameter of 10. Curvature and radius are two fields that each setter updates together, so
 * either can be written and the other read back. The remaining properties are plain storage.
 */
using System;

namespace Theta
{
    public class zlinkSurfaceData
    {
        private string surfaceTypeName;
        private string comment;
        private double curvature;
        private double radius;
        private double thickness;
        private string glass;
        private double semiDiameter; 
        private double conic;
        private string userDefinedDLLName;

        public zlinkSurfaceData()
        {
            // Thickness is not set here and starts at 0; the default type name stays mixed case
            // until the setter uppercases a new one.
            this.surfaceTypeName = "Standard";
            this.comment = "";
            this.curvature = 0.0;
            this.radius = 1.0E+040;
            this.glass = "";
            this.semiDiameter = 10;
            this.conic =0.0;
            this.userDefinedDLLName = "";
        }

        public string SurfaceTypeName
        {
            get { return this.surfaceTypeName; }
            // Stores the value uppercased with the current culture, so "toroidal" reads back as
            // "TOROIDAL"; a null value throws NullReferenceException.
            set { this.surfaceTypeName = value.ToUpper(); }
        }

        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        /// <summary>
        /// A curvature of 0 sets the radius to 1.0E+040 instead of taking 1/0; otherwise the radius
        /// is the reciprocal, so 0.02 gives 50 and -0.04 gives -25.
        /// </summary>
        public double Curvature
        {
            get { return this.curvature; }
            set { 
                this.curvature = value;
                if (value == 0.0)
                {
                    this.radius = 1.0E+040;
                    return;
                }
                this.radius =  1.0 / value;
            }
        }

        /// <summary>
        /// A radius of 0 is kept as 0 and gives curvature 0. Any other radius gives its reciprocal,
        /// so 1.0E+040 gives 1.0E-040 rather than exactly 0.
        /// </summary>
        public double Radius
        {
            get { return this.radius; }
            set {
                this.radius = value;
                if (this.radius == 0.0)
                {
                    this.curvature = 0.0;
                    return;
                }
                this.curvature = 1.0 / this.radius;
            }
        }

        public double Thickness
        {
            get { return this.thickness; }
            set { this.thickness = value; }
        }

        public string Glass
        {
            get { return this.glass; }
            set { this.glass = value; }
        }

        public double SemiDiameter
        {
            get { return this.semiDiameter; }
            set { this.semiDiameter = value; }
        }

        public double Conic
        {
            get { return this.conic; }
            set { this.conic = value; }
        }

        public string UserDefinedDLLName
        {
            get { return this.userDefinedDLLName; }
            set { this.userDefinedDLLName = value; }
        }
    }
}
