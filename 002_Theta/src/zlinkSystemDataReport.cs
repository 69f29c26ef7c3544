/*
 * Holds one double, exposed under the ExitPupilDiamter spelling, that starts at 0 and is returned
 * as set.
 */
namespace Theta
{
    public class zlinkSystemDataReport
    {
        private double exitPupilDiameter;

        public zlinkSystemDataReport()
        {
        }

        public double ExitPupilDiamter
        {
            get { return this.exitPupilDiameter; }
            set { this.exitPupilDiameter = value; }
        }
    }
}
