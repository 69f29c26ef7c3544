using System.Windows;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfCIExyDiagram.xaml
    /// </summary>
    public partial class wpfCIExyDiagram : Window
    {
        /// <summary>
        /// The XAML holds only an empty grid, so this window draws nothing.
        /// </summary>
        public wpfCIExyDiagram()
        {
            InitializeComponent();
        }
    }
}
