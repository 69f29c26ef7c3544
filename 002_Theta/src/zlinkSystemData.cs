/*
 * Holds system-wide settings: surface count, unit and ray-aiming codes with their read-only text
 * labels, stop and global reference surfaces, flags for non-axial symmetry and index adjustment,
 * temperature, pressure and a save-needed flag. Only the two code setters have logic, each writing
 * its label from a fixed table; every other property is plain storage.
 */
namespace Theta
{
    public class zlinkSystemData
    {
        private int numberOfSurfaces;
        private int unitCode;
        private string unitString;
        private int stopSurface;
        private bool nonAxialSymmetric;
        private int rayAimingCode;
        private string rayAimingString;
        private bool adjustIndexToEnvironment;
        private double temperature;
        private double pressure;
        private int globalReferenceSurface;

        private bool needSave;

        /// <summary>
        /// Sets nothing, so both codes read 0 while UnitString and RayAimingString stay null until
        /// their code is first assigned.
        /// </summary>
        public zlinkSystemData()
        {

        }

        public int NumberOfSurfaces
        {
            get { return this.numberOfSurfaces; }
            set { this.numberOfSurfaces = value; }
        }

        /// <summary>
        /// Codes 0 to 3 map to "mm", "cm", "in" and "m", so 2 gives "in". Any other code is stored
        /// but leaves the previous UnitString, and no other value here is converted when the unit
        /// changes.
        /// </summary>
        public int UnitCode
        {
            get { return this.unitCode; }
            set
            {
                this.unitCode = value;
                switch (this.unitCode)
                {
                    case 0:
                        this.unitString = "mm";
                        break;
                    case 1:
                        this.unitString = "cm";
                        break;
                    case 2:
                        this.unitString = "in";
                        break;
                    case 3:
                        this.unitString = "m";
                        break;
                }
            }
        }

        public string UnitString
        {
            get { return this.unitString; }
        }

        public int StopSurface
        {
            get { return this.stopSurface; }
            set { this.stopSurface = value; }
        }

        public bool NonAxialSymmetric
        {
            get { return this.nonAxialSymmetric; }
            set { this.nonAxialSymmetric = value; }
        }

        /// <summary>
        /// Codes 0, 1 and 2 give "Off", "Paraxial" and "Real"; other codes keep the earlier text.
        /// </summary>
        public int RayAimingCode
        {
            get { return this.rayAimingCode; }
            set {
                this.rayAimingCode = value;
                switch (value)
                {
                    case 0:
                        this.rayAimingString = "Off";
                        break;
                    case 1:
                        this.rayAimingString = "Paraxial";
                        break;
                    case 2:
                        this.rayAimingString = "Real";
                        break;
                }
            }
        }

        public string RayAimingString
        {
            get { return this.rayAimingString; }
        }

        public bool AdjustIndexToEnvironment
        {
            get { return this.adjustIndexToEnvironment; }
            set { this.adjustIndexToEnvironment = value; }
        }

        public double Temperature
        {
            get { return this.temperature; }
            set { this.temperature = value; }
        }

        public double Pressure
        {
            get { return this.pressure; }
            set { this.pressure = value; }
        }

        public int GlobalReferenceSurface
        {
            get { return this.globalReferenceSurface; }
            set { this.globalReferenceSurface = value; }
        }

        /// <summary>
        /// Only stored and returned; no setter in this class raises it when another setting
        /// changes.
        /// </summary>
        public bool NeedSave
        {
            get { return this.needSave; }
            set { this.needSave = value; }
        }

    }
}
