/*
 * Plain data holder for one parsed DAC surface: its x start and end, direction flag, blend radius,
 * ring array and three option flags. Both clsDACReader parsing paths create it through the
 * constructor. clsDACReader's summaries then read the rings back.
 */
using System.Windows;
using System.Windows.Media.Animation;


namespace Theta
{
    public class clsDACSurface
    {
        #region Fields

        private double xStart;
        private double xEnd;
        private bool directionFlag;
        private double blendRadius;
        private clsDACRing[] rings;
        private bool isRotationallySymmetric;
        private bool hasFrontBevel;
        private bool hasDirectionAngles;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the rings array reference as given, so the surface and its creator share the same
        /// array and ring objects.
        /// </summary>
        public clsDACSurface(double xStart, double xEnd, bool directionFlag, double blendRadius, clsDACRing[] rings,
            bool isRotationallySymmetric, bool hasFrontBevel, bool hasDirectionAngles)
        {
            this.xStart = xStart;
            this.xEnd = xEnd;
            this.directionFlag = directionFlag;
            this.blendRadius = blendRadius;
            this.rings = rings;
            this.isRotationallySymmetric = isRotationallySymmetric;
            this.hasFrontBevel = hasFrontBevel;
            this.hasDirectionAngles = hasDirectionAngles;
        }
        #endregion

        #region Properties

        public double XStart
        {
            get { return this.xStart; }
            set { this.xStart = value; }
        }

        public double XEnd
        {
            get { return this.xEnd; }
            set { this.xEnd = value; }
        }

        public bool DirectionFlag
        {
            get { return this.directionFlag; }
            set { this.directionFlag = value; }
        }

        public double BlendRadius
        {
            get { return this.blendRadius; }
            set { this.blendRadius = value; }
        }

        /// <summary>
        /// Summary code indexes this array directly, so it is expected to be non-null with one
        /// entry per ring of the surface.
        /// </summary>
        public clsDACRing[] Rings
        {
            get { return this.rings; }
            set { this.rings = value; }
        }

        /// <summary>
        /// When true, the rings are expected to be the symmetric kind that has no offset array.
        /// </summary>
        public bool IsRotationallySymmetric
        {
            get { return this.isRotationallySymmetric; }
            set { isRotationallySymmetric = value; }
        }

        public bool HasFrontBevel
        {
            get { return this.hasFrontBevel; }
            set { this.hasFrontBevel = value; }
        }

        public bool HasDirectionAngles
        {
            get { return this.hasDirectionAngles; }
            set { this.hasDirectionAngles = value; }
        }

        #endregion
    }
}
