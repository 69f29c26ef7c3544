/*
 * Holds the settings of one surface aperture as plain mutable values: a numeric kind code, radial
 * limits, rectangular half-widths, arm width and count, x and y decenter, and a file name and a
 * name. Every property simply reads or writes its own field with no checks and no coupling between
 * fields, so the code and the other values agree only if the caller keeps them consistent.
 */
namespace Theta
{
    public class zlinkApertureData
    {
       	private int apertureCode;
        private double minRadius;
        private double maxRadius;
        private double xHalfWidth;
        private double yHalfWidth;
        private double armWidth;
        private int armNumber;
        private double xDecenter;
        private double yDecenter;
        private string apertureFileName;
        private string apertureName;

        /// <summary>
        /// Leaves every number at 0 and both strings null; the caller fills in the values
        /// afterwards.
        /// </summary>
        public zlinkApertureData()
        {

        }

        /// <summary>
        /// Unlike the code setters in the pupil and system classes, setting this code derives no
        /// text and touches no other field.
        /// </summary>
        public int ApertureCode
        {
            get { return this.apertureCode; }
            set { this.apertureCode = value; }
        }

        public double MinRadius
        {
            get { return this.minRadius; }
            set { this.minRadius = value; }
        }

        public double MaxRadius
        {
            get { return this.maxRadius; }
            set { this.maxRadius = value; }
        }

        public double XHalfWidth
        {
            get { return this.xHalfWidth; }
            set { this.xHalfWidth = value; }
        }

        public double YHalfWidth
        {
            get { return this.yHalfWidth; }
            set { this.yHalfWidth = value; }
        }

        public double ArmWidth
        {
            get { return this.armWidth; }
            set { this.armWidth = value; }
        }

        public int ArmNumber
        {
            get { return this.armNumber; }
            set { this.armNumber = value; }
        }

        public double XDecenter
        {
            get { return this.xDecenter; }
            set { this.xDecenter = value; }
        }

        public double YDecenter
        {
            get { return this.yDecenter; }
            set { this.yDecenter = value; }
        }

        public string ApertureFileName
        {
            get { return this.apertureFileName; }
            set { this.apertureFileName = value; }
        }

        public string ApertureName
        {
            get { return this.apertureName; }
            set { this.apertureName = value; }
        }
    }
}
