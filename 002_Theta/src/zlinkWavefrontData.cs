/*
 * Holds wavefront samples as five parallel arrays of equal length set by the constructor, with
 * entry i of each array describing sample i. It also holds a normalized flag, a maximum radius and
 * a no-data value. The array setters accept an array of any length, so keeping the arrays aligned
 * is up to the caller.
 */
namespace Theta
{
    public class zlinkWavefrontData
    {
        private double[] rhoX, rhoY, rho, theta, wfValue;
        private bool normalized;
        private double maxR;
        private double noData;

        /// <summary>
        /// Starts normalized with MaxR 1.0; NoData and every sample value are left at 0.
        /// </summary>
        public zlinkWavefrontData(int length)
        {
            this.normalized = true;
            this.maxR = 1.00;
            this.rhoX = new double[length];
            this.rhoY = new double[length];
            this.rho = new double[length];
            this.theta = new double[length];
            this.wfValue = new double[length];
        }

        public double[] RhoX
        {
            get { return this.rhoX; }
            set { this.rhoX = value; }
        }

        public double[] RhoY
        {
            get { return this.rhoY; }
            set { this.rhoY = value; }
        }

        public double[] Rho
        {
            get { return this.rho; }
            set { this.rho = value; }
        }

        public double[] Theta
        {
            get { return this.theta; }
            set { this.theta = value; }
        }

        public double[] WFValue
        {
            get { return this.wfValue; }
            set { this.wfValue = value; }
        }

        public bool Normalized
        {
            get { return this.normalized; }
            set { this.normalized = value; }
        }

        public double NoData
        {
            get { return this.noData; }
            set { this.noData = value; }
        }

        public double MaxR{
            get { return this.maxR; }
            set { this.maxR = value; }
        }

    }
}
