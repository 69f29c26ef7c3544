using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// clsSphere: centre and radius of a sphere that clsMeshPrimitives.Sphere turns into a mesh.
    /// Without a centre it sits at the origin.
    /// </summary>
    public class clsSphere
    {
        private clsPoint3D center;
        private double radius;

        public clsSphere(double radius)
            : this(new clsPoint3D(0, 0, 0), radius)
        {
        }

        public clsSphere(clsPoint3D center, double radius)
        {
            this.center = center;
            this.radius = radius;
        }

        public clsPoint3D Center
        {
            get { return center; }
        }

        public double Radius
        {
            get { return radius; }
        }
    }
}
