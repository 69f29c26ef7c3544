/*
 * Loads its XAML layout, optionally hosting a supplied canvas in its grid.
 */
using System.Windows.Controls;

namespace ThetaWPF
{
  public partial class wpfQuickCanvas
  {
    public wpfQuickCanvas()
    {
      InitializeComponent();
    }

    public wpfQuickCanvas(Canvas canvas)
      : this()
    {
      this.grid.Children.Add(canvas);
    }
  }
}
