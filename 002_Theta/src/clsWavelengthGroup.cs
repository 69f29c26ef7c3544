using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Theta
{
    /// <summary>
    /// This class handles the wavelengths in the stop.
    /// 
    /// It is important that a wavelength be stored rather than an index.
    /// The reason is that in the process of solving for the stop size or
    /// f-number, there are numerous calls to Fields, and Wavelgnth indices
    /// are used to calculate CoM.  Since the stop size can be a function
    /// of which field you are currently at, the number of fields, whether they
    /// are evenly spaced etc may cause indexes in the wavelength list to
    /// change.  So, you want a value, not a list index.  However, the class
    /// does have an accessor to get at the wavelength through the primary
    /// index, which ensures coding integrity.
    /// </summary>
    public class clsWavelengthGroup
    {
        /// <summary>
        /// A list of wavelengths in the system
        /// </summary>
        private List<double> wavelengths_um;

        /// <summary>
        /// The weighting that each wavelength has.  Used to apply more 
        /// conscientious affects to aberrations of certain wavelengths
        /// over others
        /// </summary>
        private List<double> weights;

        /// <summary>
        /// The index of the primary wavelength
        /// </summary>
        public Int32 primaryIndex;

        /// <summary>
        /// This is the default constructor
        /// </summary>
        public clsWavelengthGroup()
        {
			// -1 marks no primary wavelength, and PrimaryWavelength_um throws until an index is
			// set.
			primaryIndex = -1;
            wavelengths_um = new List<double>();
            weights = new List<double>();
        }

        /// <summary>
        /// This constructor takes a single wavelength in microns
        /// </summary>
        /// <param name="lambda_um">The wavelength in microns</param>
        public clsWavelengthGroup(double lambda_um)
        {
            primaryIndex = 0;
            wavelengths_um = new List<double>();
            wavelengths_um.Add(lambda_um);
            weights = new List<double>();
            weights.Add(1.0);
        }

        /// <summary>
        /// This constructor takes a single wavelength standard
        /// </summary>
        /// <param name="n">The standard wavelength type</param>
        public clsWavelengthGroup(standardWavelengths n)
        {
            // A single standard wavelength becomes the primary wavelength at index 0.
            var ns = new standardWavelengths[] { n };
            HandleStandardWavelengths(ns, 0);
        }

        /// <summary>
        /// This constructor takes an array of standard wavelengths and
        /// an index to the primary wavelength
        /// </summary>
        /// <param name="ns">An array of standard wavelengths</param>
        /// <param name="iPrimary">An index to the primary wavelength</param>
        public clsWavelengthGroup(standardWavelengths[] ns, Int32 iPrimary)
        {
            HandleStandardWavelengths(ns, iPrimary);
        }

        /// <summary>
        /// Converts the array of standard wavelengths into more another format
        /// and sets the primary index.
        /// </summary>
        /// <param name="ns">An array containing standard wavelengths</param>
        /// <param name="iPrimary">An index to the primary wavelength</param>
        private void HandleStandardWavelengths(standardWavelengths[] ns, Int32 iPrimary)
        {
            // iPrimary is not checked against ns.Length; an out-of-range value only fails when
            // PrimaryWavelength_um is read.
            primaryIndex = iPrimary;
            wavelengths_um = new List<double>();
            weights = new List<double>();

            // Every listed wavelength gets weight 1.0, so the two lists stay the same length.
            double lambda_um = 0.55;
            for (var i = 0; i < ns.Length; i++)
            {
                lambda_um = GetWavelength_um(ns[i]);
                wavelengths_um.Add(lambda_um);
                weights.Add(1.0);
            }
        }

        /// <summary>
        /// The wavelengths in microns the system expects to deal with
        /// </summary>
        public List<double> Wavelengths_um
        {
            get { return wavelengths_um; }
            // The setters replace the lists independently, so callers must keep Wavelengths_um and
            // Weights the same length and primaryIndex in range.
            set { wavelengths_um = value; }
        }

        /// <summary>
        /// The weighting the wavelength should receive in expressions of
        /// "healthfulness".  That is, what wavelength matter more than other
        /// wavelengths based on some set of criteria.
        /// </summary>
        public List<double> Weights
        {
            get { return weights; }
            set { weights = value; }
        }

        /// <summary>
        /// The primary wavelength in the system, given by index
        /// </summary>
        public Int32 PrimaryIndex
        {
            get { return primaryIndex; }
            set { primaryIndex = value; }
        }
     
        /// <summary>
        /// The wavelength that other wavelengths are compared to in the
        /// optical system.
        /// 
        /// Key point: The wavelength value is returned, so that if the
        /// wavelegths in the Wavelengths class are changed, the primary
        /// wavelengths accessor can still be valid
        /// </summary>
        public double PrimaryWavelength_um
        {
            // Reads by index, so removing or reordering wavelengths changes the primary wavelength
            // that is returned.
            get { return wavelengths_um[primaryIndex]; }
        }

        /// <summary>
        /// The standard "C-line" wavelength
        /// </summary>
        /// <returns>The standard "C-line" wavelength</returns>
        public static double nC_um()
        {
            // These C and F values differ slightly from the nC and nF entries in GetWavelength_um,
            // while d matches, so the two sources are not interchangeable.
            double wavelength_um = 0.656281; 
            return wavelength_um;
        }

        /// <summary>
        /// The standard "d-line" wavelength
        /// </summary>
        /// <returns>The standard "d-line" wavelength</returns>
        public static double nd_um()
        {
            double wavelength_um = 0.5875618;
            return wavelength_um;
        }

        /// <summary>
        /// The standard "F-line" wavelength
        /// </summary>
        /// <returns>The standard "F-line" wavelength</returns>
        public static double nF_um()
        {
            double wavelength_um = 0.486134;
            return wavelength_um;
        }

        /// <summary>
        /// Gets the wavelength for a given standard wavelength
        /// </summary>
        /// <param name="n">The enumerated standard wavelength</param>
        public static double GetWavelength_um(standardWavelengths n)
        {
            // Any enum value not listed falls through to 0.55 um.
            double wavelength_um = 0.55;
            switch(n)
            {
                case standardWavelengths.Ar4579:
                    wavelength_um = 0.4579;
                    break;
                case standardWavelengths.Ar488:
                    wavelength_um = 0.488;
                    break;
                case standardWavelengths.Ar5145:
                    wavelength_um = 0.5145;
                    break;
                case standardWavelengths.ArF:
                    wavelength_um = 0.193;
                    break;
                case standardWavelengths.CO2:
                    wavelength_um = 10.6;
                    break;
                case standardWavelengths.HeCd325:
                    wavelength_um = 0.325;
                    break;
                case standardWavelengths.HeCd4416:
                    wavelength_um = 0.441563;
                    break;
                case standardWavelengths.HeNe5435:
                    wavelength_um = 0.5435;
                    break;
                case standardWavelengths.HeNe6328:
                    wavelength_um = 0.6328;
                    break;
                case standardWavelengths.nAprime:
                    wavelength_um = 0.768194;
                    break;
                case standardWavelengths.nC:
                    wavelength_um = 0.6562725;
                    break;
                case standardWavelengths.nCprime:
                    wavelength_um = 0.6438469;
                    break;
                case standardWavelengths.nd:
                    wavelength_um = 0.5875618;
                    break;
                case standardWavelengths.nD:
                    wavelength_um = 0.589295;
                    break;
                case standardWavelengths.NdYAG:
                    wavelength_um = 1.0641;
                    break;
                case standardWavelengths.ne:
                    wavelength_um = 0.546074;
                    break;
                case standardWavelengths.nF:
                    wavelength_um = 0.4861327;
                    break;
                case standardWavelengths.nFprime:
                    wavelength_um = 0.4799914;
                    break;
                case standardWavelengths.ng:
                    wavelength_um = 0.4358343;
                    break;
                case standardWavelengths.ni:
                    wavelength_um = 0.3650146;
                    break;
                case standardWavelengths.nr:
                    wavelength_um = 0.70652;
                    break;
                case standardWavelengths.nt:
                    wavelength_um = 1.01398;
                    break;
                case standardWavelengths.photopicPeak:
                    wavelength_um = 0.55;
                    break;
                case standardWavelengths.scotopicPeak:
                    wavelength_um = 0.507;
                    break;
            }
            return wavelength_um; 
        }
    }
}
