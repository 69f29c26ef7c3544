/*
 * Holds five double results (EFL, paraxial and real working F-number, paraxial image height and
 * paraxial magnification), each stored and returned unchanged, with no values derived from one
 * another and no checks.
 */
namespace Theta
{
    public class zlinkFirstData
    {
        private double efl;
        private double paraxialWorkingFNum;
        private double realWorkingFNum;
        private double paraxialImageHeight;
        private double paraxialMagnification;

        /// <summary>
        /// All five values start at 0 until the caller assigns them.
        /// </summary>
        public zlinkFirstData()
        {

        }

        public double EFL
        {
            get { return this.efl; }
            set { this.efl = value; }
        }

        public double ParaxialWorkingFNum
        {
            get { return this.paraxialWorkingFNum; }
            set { this.paraxialWorkingFNum = value; }
        }

        public double RealWorkingFNum
        {
            get { return this.realWorkingFNum; }
            set { this.realWorkingFNum = value; }
        }

        public double ParaxialImageHeight
        {
            get { return this.paraxialImageHeight; }
            set { this.paraxialImageHeight = value; }
        }

        public double ParaxialMagnification
        {
            get { return this.paraxialMagnification; }
            set { this.paraxialMagnification = value; }
        }


    }
}
