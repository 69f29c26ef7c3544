/*
 * Holds the system aperture setting: a kind code with its read-only text label, a value and a stop
 * surface number. The constructor starts code and label in agreement (0 and "Entrance Pupil
 * Diameter") with stop surface 1. The code setter then keeps the label in step for codes 0 to 5.
 */
using System;

namespace Theta
{
    public class zlinkSystemApertureData
    {
       	private int systemApertureCode;
        private string systemApertureString;
        private int stopSurface;
        private double systemApertureValue;

        public zlinkSystemApertureData()
        {
            this.systemApertureCode = 0;
            this.systemApertureString = "Entrance Pupil Diameter";
            this.systemApertureValue = 0.0;
            this.stopSurface = 1;
        }

        /// <summary>
        /// Codes outside 0 to 5 are stored but leave the label unchanged, so setting 4 then 8 reads
        /// back code 8 with "Paraxial Working F/#".
        /// </summary>
        public int SystemApertureCode
        {
            get { return this.systemApertureCode; }
            set
            {
                systemApertureCode = value;
                switch (systemApertureCode)
                {
                    case 0:
                        this.systemApertureString = "Entrance Pupil Diameter";
                        break;
                    case 1:
                        this.systemApertureString = "Image Space F/#";
                        break;
                    case 2:
                        this.systemApertureString = "Object Space NA";
                        break;
                    case 3:
                        this.systemApertureString = "Float By Stop Size";
                        break;
                    case 4:
                        this.systemApertureString = "Paraxial Working F/#";
                        break;
                    case 5:
                        this.systemApertureString = "Object Cone Angle";
                        break;
                }
            }
        }

        public string SystemApertureString
        {
            get { return this.systemApertureString; }
        }

       
        public int StopSurface
        {
            get { return this.stopSurface; }
            set { this.stopSurface = value; }
        }

        /// <summary>
        /// Stored as given and not checked against the code.
        /// </summary>
        public double SystemApertureValue
        {
            get { return this.systemApertureValue; }
            set { this.systemApertureValue = value; }
        }
    }
}
