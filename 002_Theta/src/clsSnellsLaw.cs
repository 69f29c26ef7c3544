/*
 * Applies the vector form of Snell's law, where * between two vectors is a dot product. The
 * refracted direction is returned as a unit vector, alongside the mirror reflection. When 1 −
 * (n/n')²(1 − cos²) is not positive, transmitted keeps its default value.
 */
using System;

namespace Theta
{
    public class clsSnellsLaw
    {
        private clsVector3D transmitted;
        private clsVector3D reflected;

        public clsSnellsLaw(clsVector3D incident, clsVector3D normal, double n, double np)
        {
            double nn = n / np;
            double temp1 = -incident * normal;
            double temp2 = 1.0 - nn * nn * (1.0 - temp1 * temp1);
            if (temp2 > 0)
            {
                transmitted = nn * incident + (nn * temp1 - Math.Sqrt(temp2)) * normal;
                transmitted = clsVector3D.UnitVector(transmitted);
            }
                
            reflected = incident + 2.0 * (-normal * incident) * normal;
           

        }

        public clsVector3D Transmitted { get => transmitted; set => transmitted = value; }
        public clsVector3D Reflected { get => reflected; set => reflected = value; }
    }
}
