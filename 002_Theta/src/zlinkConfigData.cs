/*
 * Holds three integer counters: the current configuration, how many configurations exist and how
 * many operands they have, each stored and returned as set with no validation.
 */
namespace Theta
{
    public class zlinkConfigData
    {
       	private int currentConfig;
        private int numberOfConfigs;
        private int numberOfConfigOperands;
      
        /// <summary>
        /// All three counters start at 0.
        /// </summary>
        public zlinkConfigData()
        {

        }

        public int CurrentConfig
        {
            get { return this.currentConfig; }
            set { this.currentConfig = value; }
        }

        public int NumberOfConfigs
        {
            get { return this.numberOfConfigs; }
            set { this.numberOfConfigs = value; }
        }

        public int NumberOfConfigOperands
        {
            get { return this.numberOfConfigOperands; }
            set { this.numberOfConfigOperands = value; }
        }
        
    }
}
