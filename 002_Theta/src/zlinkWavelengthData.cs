/*
 * Holds the wavelengths of a system with their weights and a 1-based primary wavelength number.
 */
namespace Theta
{
    public class zlinkWavelengthData
    {
        private double[] wavelengths;
        private double[] wavelengthWeights;
        private int numberOfWavelengths;
        private int primaryWavelengthNumber;
      
        public zlinkWavelengthData()
        {
            
        }

        public double[] Wavelengths
        {
            get { return this.wavelengths; }
            set { this.wavelengths = value; }
        }

        public double[] WavelengthWeights
        {
            get { return wavelengthWeights; }
            set { this.wavelengthWeights = value; }
        }

        /// <summary>
        /// Setting the count reallocates both arrays as zeros and discards earlier entries, so the
        /// count must be set before the wavelengths and weights are filled.
        /// </summary>
        public int NumberOfWavelengths
        {
            get { return this.numberOfWavelengths; }
            set { 
                this.numberOfWavelengths = value;
                this.wavelengths = new double[value];
                this.wavelengthWeights = new double[value];
            }
        }

        /// <summary>
        /// Uses the 1-based number, so number 2 reads wavelengths[1]. With the default number 0, or
        /// before the count has been set, the read throws.
        /// </summary>
        public double PrimaryWavelength
        {
            get { return wavelengths[this.primaryWavelengthNumber - 1]; }
        }

        public int PrimaryWavelengthNumber
        {
            get { return primaryWavelengthNumber; }
            set { this.primaryWavelengthNumber = value; }
        }
    }
    
}
