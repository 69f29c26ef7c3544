/*
 * Holds pupil and aperture settings: an aperture kind code with its value, entrance and exit pupil
 * diameters and positions, and an apodization kind code with its factor. The two code setters are
 * the only places that write the two read-only text labels. Each label follows the last code from
 * its fixed table and otherwise stays as it was. The other doubles are plain storage with no link
 * to the codes.
 */
using System;

namespace Theta
{
    public class zlinkPupilData
    {
        private int apertureCode;
        private double apertureValue;
        private string apertureString;
        private double entrancePupilDiameter;
        private double entrancePupilPosition;
        private double exitPupilDiameter;
        private double exitPupilPosition;
        private int apodizationCode;
        private double apodizationFactor;
        private string apodizationString;

        /// <summary>
        /// Sets nothing, so both codes are 0 and both labels are null until the code properties are
        /// assigned.
        /// </summary>
        public zlinkPupilData()
        {
        }

        /// <summary>
        /// Codes 0 to 5 each pick a label; for example, 3 gives "Float By Stop Size". A value
        /// outside that range is still stored but leaves ApertureString at its previous text, so
        /// setting 2 then 9 reads back code 9 with "Object Space NA".
        /// </summary>
        public int ApertureCode
        {
            get { return this.apertureCode; }
            set
            {
                this.apertureCode = value;
                switch (value)
                {
                    case 0:
                        this.apertureString = "Entrance Pupil Diameter";
                        break;
                    case 1:
                        this.apertureString = "Image Space F/#";
                        break;
                    case 2:
                        this.apertureString = "Object Space NA";
                        break;
                    case 3:
                        this.apertureString = "Float By Stop Size";
                        break;
                    case 4:
                        this.apertureString = "Paraxial Working F/#";
                        break;
                    case 5:
                        this.apertureString = "Object Cone Angle";
                        break;
                }
            }
        }

        /// <summary>
        /// Stored as given, without any check against ApertureCode.
        /// </summary>
        public double ApertureValue
        {
            get { return this.apertureValue; }
            set { this.apertureValue = value; }
        }

        public string ApertureString
        {
            get { return this.apertureString; }
        }

        public double EntrancePupilDiameter
        {
            get { return this.entrancePupilDiameter; }
            set { this.entrancePupilDiameter = value; }
        }

        public double EntrancePupilPosition
        {
            get { return this.entrancePupilPosition; }
            set { this.entrancePupilPosition = value; }
        }

        public double ExitPupilDiameter
        {
            get { return this.exitPupilDiameter; }
            set { this.exitPupilDiameter = value; }
        }

        public double ExitPupilPosition
        {
            get { return this.exitPupilPosition; }
            set { this.exitPupilPosition = value; }
        }

        /// <summary>
        /// Only 0, 1 and 2 have labels, so setting 1 gives "Gaussian"; any other code is stored but
        /// keeps the earlier ApodizationString.
        /// </summary>
        public int ApodizationCode
        {
            get { return this.apodizationCode; }
            set {
                this.apodizationCode = value;
                switch (value)
                {
                    case 0:
                        this.apodizationString = "None";
                        break;
                    case 1:
                        this.apodizationString = "Gaussian";
                        break;
                    case 2:
                        this.apodizationString = "Tangential";
                        break;
                }
            }
        }

        public double ApodizationFactor
        {
            get { return this.apodizationFactor; }
            set { this.apodizationFactor = value; }
        }

        public string ApodizationString
        {
            get { return this.apodizationString; }
        }
    }
}
