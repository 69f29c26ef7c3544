/*
 * Hosts one ctlNodeEditor, created in the constructor so Editor is usable at once, and placed in
 * the grid only when the window loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfNodeEditor.xaml
    /// </summary>
    public partial class wpfNodeEditor : Window
    {
        ctlNodeEditor editor;
        public ctlNodeEditor Editor
        {
            get { return editor; }
        }

        public wpfNodeEditor()
        {
            InitializeComponent();

            editor = new ctlNodeEditor();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            grid.Children.Add(editor);
        }
    }
}
