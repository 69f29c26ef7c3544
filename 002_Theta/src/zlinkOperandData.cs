/*
 * Holds one operand row: a type string, two further inputs, four data values, a target, a weight,
 * the computed value and its percent contribution. Every property just stores and returns its
 * field with no checks and no link between fields. The value and its contribution therefore stay
 * as last set even if the target or weight changes afterwards.
 */
namespace Theta
{
    public class zlinkOperandData
    {
        private string operandType;
        /// <summary>
        /// Int1 and Int2 are held as double, so a fractional value is kept as given rather than
        /// truncated.
        /// </summary>
        private double int1;
        private double int2;
        private double data1;
        private double data2;
        private double data3;
        private double data4;
        private double operandTarget;
        private double operandWeight;
        private double operandValue;
        private double percentContribution;
        
        /// <summary>
        /// Leaves the type string null and every number at 0.
        /// </summary>
        public zlinkOperandData()
        {
        }

        public string OperandType
        {
            get { return this.operandType; }
            set { this.operandType = value; }
        }

        public double Int1
        {
            get { return this.int1; }
            set { this.int1 = value; }
        }

        public double Int2
        {
            get { return int2; }
            set { this.int2 = value; }
        }

        public double Data1
        {
            get { return this.data1; }
            set { this.data1 = value;}
        }

        public double Data2
        {
            get { return this.data2; }
            set { this.data2 = value;}
        }

        public double Data3
        {
            get { return this.data3; }
            set { this.data3 = value;}
        }

        public double Data4
        {
            get { return this.data4; }
            set { this.data4 = value;}
        }

        public double OperandTarget
        {
            get { return this.operandTarget; }
            set { this.operandTarget = value; }
        }

        public double OperandWeight
        {
            get { return this.operandWeight; }
            set { this.operandWeight = value; }
        }

        public double OperandValue
        {
            get { return this.operandValue; }
            set { this.operandValue = value; }
        }

        public double PercentContribution
        {
            get { return this.percentContribution; }
            set { this.percentContribution = value; }
        }
    }
}
