/*
 * Holds a set of field points as parallel arrays sized once by the constructor, plus a field kind
 * code with its text label and maximum x and y field values. Entry i of each array belongs to
 * field point i, so the arrays are read and written by the same index. The field count is fixed at
 * construction and read-only, but the array setters accept arrays of any length, so after a swap
 * NumberOfFields and the array lengths may differ.
 */
using System;

namespace Theta
{
    public class zlinkFieldData
    {
       	private int fieldCode;
        private string fieldString;
        private double maxXField;
        private double maxYField;
        private int numberOfFields=0;

        private double[] xField;
        private double[] yField;
        private double[] weight;
        private double[] vdx;
        private double[] vdy;
        private double[] vcx;
        private double[] vcy;
        private double[] van;
      
        /// <summary>
        /// Allocates all eight arrays with numFields zeroed entries; a count of 0 gives empty
        /// arrays, and a negative count makes array creation throw OverflowException.
        /// </summary>
        public zlinkFieldData(int numFields)
        {
            numberOfFields = numFields;
            xField = new double[numFields];
            yField = new double[numFields];
            weight = new double[numFields];
            vdx = new double[numFields];
            vdy = new double[numFields];
            vcx = new double[numFields];
            vcy = new double[numFields];
            van = new double[numFields];
        }

        /// <summary>
        /// Setting the code also sets the label: 0, 1 and 2 map to fixed texts, and any other value
        /// keeps the previous label, so setting 1 then 7 leaves FieldString as "Object height".
        /// Until the first set, FieldString is null even though the code reads 0.
        /// </summary>
        public int FieldCode
        {
            get { return this.fieldCode; }
            set { 
                this.fieldCode = value;
                switch (value)
                {
                    case 0:
                        this.fieldString="Angle in degrees";
                        break;
                    case 1:
                        this.fieldString = "Object height";
                        break;
                    case 2:
                        this.fieldString = "Paraxial image height";
                        break;
                }
            }
        }

        public string FieldString
        {
            get { return this.fieldString; }
        }
        
        public double MaxXField
        {
            get { return this.maxXField; }
            set { this.maxXField = value; }
        }

        public double MaxYField
        {
            get { return this.maxYField; }
            set { this.maxYField = value; }
        }

        public int NumberOfFields
        {
            get { return this.numberOfFields; }
        }

        public double[] XField
        {
            get { return this.xField; }
            set { this.xField = value; }
        }

        public double[] YField
        {
            get { return this.yField; }
            set { this.yField = value; }
        }

        public double[] Weight
        {
            get { return this.weight; }
            set { this.weight = value; }
        }

        public double[] Vdx
        {
            get { return this.vdx; }
            set { this.vdx = value; }
        }

        public double[] Vdy
        {
            get { return this.vdy; }
            set { this.vdy = value; }
        }

        public double[] Vcx
        {
            get { return this.vcx; }
            set { this.vcx = value; }
        }

        public double[] Vcy
        {
            get { return this.vcy; }
            set { this.vcy = value; }
        }

        public double[] Van
        {
            get { return this.van; }
            set { this.van = value; }
        }
    }
}
