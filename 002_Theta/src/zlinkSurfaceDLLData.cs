/*
 * Pairs a DLL name with a surface name as two plain strings, both null until set and never checked
 * against each other.
 */
namespace Theta
{
    public class zlinkSurfaceDLLData
    {
        private string dllName;
        private string surfaceName;
       
        public zlinkSurfaceDLLData()
        {

        }

        public string DLLName
        {
            get { return this.dllName; }
            set { this.dllName = value; }
        }

        public string SurfaceName
        {
            get { return this.surfaceName; }
            set { this.surfaceName = value; }
        }
    }
}
