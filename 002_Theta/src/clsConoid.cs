/*
 * Holds the parameters of a conoid surface: a radius, a conic constant and a vertex point. Each
 * can be read and replaced through a property, with no checks and no derived values.
 */
namespace Theta {
    /// <summary>
    /// Axisymmetric conoid (conic of ration about the feature's normal axis.
    /// </summary>
    public class clsConoid {
        private double radius;
        private double conicConstant;
        private clsPoint3D vertex;
        
        public clsConoid(clsPoint3D vertex, double radius, double conicConstant) {
            this.radius = radius;
            this.conicConstant = conicConstant;            
            this.vertex = vertex;
        }

        /// <summary>
        /// With no vertex given, a fresh default clsPoint3D is stored, so Vertex starts non-null on
        /// this path.
        /// </summary>
        public clsConoid(double radius, double conicConstant) {
            this.radius = radius;
            this.conicConstant = conicConstant;
            this.vertex = new clsPoint3D();
        }

        public double Radius { get { return this.radius; } set { this.radius = value; } }

        public double ConicConstant { 
            get { return this.conicConstant; }
            set { this.conicConstant = value; }
        }

        public clsPoint3D Vertex { get { return this.vertex; } set { this.vertex = value; } }

    }
}
