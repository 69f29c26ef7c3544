/*
 * A user control whose UpdatePlot empties the named canvas of child elements, and which calls it
 * each time the control's rendered size changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlCanvas.xaml
    /// </summary>
    public partial class ctlCanvas : UserControl
    {
        public ctlCanvas()
        {
            InitializeComponent();
        }

        public void UpdatePlot() 
        {
            canvas.Children.Clear();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The canvas is cleared first, then the base class handles the new size.
            UpdatePlot();
            base.OnRenderSizeChanged(sizeInfo);
        }
    }
}
