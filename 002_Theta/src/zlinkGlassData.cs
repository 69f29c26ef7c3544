/*
 * Holds a glass name and three doubles, Nd, Vd and Dpgf, as independent settable values; nothing
 * ties the numbers to the name, so they change only when a caller sets them.
 */
namespace Theta
{
    public class zlinkGlassData
    {
        private string glassName;
        private double nd;
        private double vd;
        private double dpgf; 

        public zlinkGlassData()
        {

        }

        public string GlassName
        {
            get { return this.glassName; }
            set { this.glassName = value; }
        }

        public double Nd
        {
            get { return this.nd; }
            set { this.nd = value; }
        }

        public double Vd
        {
            get { return this.vd; }
            set { this.vd = value; }
        }

        public double Dpgf
        {
            get { return this.dpgf; }
            set { this.dpgf = value; }
        }
    }
}
