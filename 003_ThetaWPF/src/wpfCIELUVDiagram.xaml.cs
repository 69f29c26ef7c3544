using System.Windows;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfCIELUVDiagram.xaml
    /// </summary>
    public partial class wpfCIELUVDiagram : Window
    {
        /// <summary>
        /// The XAML holds only an empty grid, so this window draws nothing.
        /// </summary>
        public wpfCIELUVDiagram()
        {
            InitializeComponent();
        }
    }
}
