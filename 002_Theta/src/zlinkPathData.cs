/*
 * Holds two path strings, stored exactly as given and null until set, with no check that they
 * exist and no normalization.
 */
namespace Theta
{
    public class zlinkPathData
    {
        private string zemaxPath;
        private string defaultDirectory;

        public zlinkPathData()
        {

        }

        public string ZemaxPath
        {
            get { return this.zemaxPath; }
            set { this.zemaxPath = value; }
        }

        public string DefaultDirectory
        {
            get { return this.defaultDirectory; }
            set { this.defaultDirectory = value; }
        }
    }
}
