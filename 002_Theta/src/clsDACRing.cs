/*
 * Holds one ring of a DAC surface: its x position and average z. A non-symmetric ring also holds a
 * rotation angle and per-angle z offsets. Which constructor is used sets IsRotationallySymmetric.
 */
namespace Theta
{
    public class clsDACRing
    {

        #region Fields

        private double[] zOffsets;
        private bool isRotatationallySymmetric;
        private double x;
        private double zavg;
        private double directionAngle;
        private int nAngles;
        private double rotationAngle;

      

        /// <summary>
        /// Leaves zOffsets null and the rotation angle at 0.
        /// </summary>
        public clsDACRing(double x, double z)
        {
            isRotatationallySymmetric = true;
            this.x = x;
            zavg = z;
        }

        /// <summary>
        /// Copies the offsets element by element, so later changes to the caller's array do not
        /// reach the ring. A null argument gives an empty array rather than null.
        /// </summary>
        public clsDACRing(double x, double zavg, double rotationAngle, double[] zOffsets)
        {
            isRotatationallySymmetric = false;
            this.x = x;
            this.zavg = zavg;
            this.rotationAngle = rotationAngle;
            nAngles = zOffsets == null ? 0 : zOffsets.Length;
            this.zOffsets = new double[nAngles];
            for (int i = 0; i < nAngles; i++)
            {
                this.zOffsets[i] = zOffsets[i];
            }        
        }
        #endregion

        #region Properties

        public double X
        {
            get { return this.x; }
            set { this.x = value; }
        }

        public double Zavg
        {
            get { return this.zavg; }
            set { this.zavg = value; }
        }

        /// <summary>
        /// The setter stores the given array itself, without copying, and does not update nAngles.
        /// </summary>
        public double[] ZOffsets
        {
            get { return this.zOffsets; }
            set { this.zOffsets = value; }
        }

        public bool IsRotationallySymmetric
        {
            get { return this.isRotatationallySymmetric; }
        }

        #endregion
    }
}
