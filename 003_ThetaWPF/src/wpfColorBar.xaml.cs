using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfColorBar.xaml
    /// </summary>
    public partial class wpfColorBar : Window
    {
        ColorTableName tableName;
        bool useAbsolute;
        double minValue;
        double maxValue;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public wpfColorBar()
        {
            // Fields keep their defaults, no radio button is checked and the combo box stays
            // empty.
            InitializeComponent();
        }

        /// <summary>
        /// Create an Instance of the Color Bar
        /// </summary>
        /// <param name="colorTableName">Name of the Color Scheme</param>
        /// <param name="useAbsoluteScale">Whether the absolute scale is used</param>
        /// <param name="minVal">Minimum value of the normalized scale</param>
        /// <param name="maxVal">Maximum value of the normalized scale</param>
        public wpfColorBar(Theta.ColorTableName colorTableName, bool useAbsoluteScale, double minVal, double maxVal)
        {
            InitializeComponent();

            //save parameters
            tableName = colorTableName;
            useAbsolute = useAbsoluteScale;
            // Min and max are kept even in absolute mode so that switching to Normalized later can
            // show them.
            minValue = minVal;
            maxValue = maxVal;

            //Initialize the Window
            if (useAbsolute)
            {
                // Checking this raises AbsoluteRadio_Checked, which sets the same state again.
                AbsoluteRadio.IsChecked = true;
                minBox.IsEnabled = false;
                maxBox.IsEnabled = false;
            }
            else
            {
                NormalizedRadio.IsChecked = true;
                minBox.IsEnabled = true;
                maxBox.IsEnabled = true;
                // Formatting uses the current culture, as double.Parse does in OKButton_Click, so
                // the displayed values parse back.
                minBox.Text = string.Format("{0}", minVal);
                maxBox.Text = string.Format("{0}", maxVal);
            }

            //Popoulate the ColorTable Combo Box
            string[] items = Enum.GetNames(typeof(Theta.ColorTableName));
            // Enum.GetNames orders names by value, so (int)tableName is the right index only while
            // the enum values run 0, 1, 2… with no gaps. The final pass, with every name added, is
            // the selection that remains.
            for (int i = 0; i < items.Length; i++)
            {
                //Add Each Name to the ComboBox
                this.ColorTableCombo.Items.Add(items[i]);
                //Select the Desired Name
                this.ColorTableCombo.SelectedIndex = (int)tableName;
            }
        }

        /// <summary>
        /// Returns a boolian representing weather absolute or normalized scale should be used
        /// </summary>
        public bool UseAbsolute { get { return useAbsolute; } }
        /// <summary>
        /// Returns the ColorTableName of the chosen color table
        /// </summary>
        public Theta.ColorTableName TableName { get { return tableName; } }
        /// <summary>
        /// Returns the Minimum value of the scale
        /// </summary>
        public double MinValue { get { return minValue; } }
        /// <summary>
        /// Returns the Maximum Value of the scale
        /// </summary>
        public double MaxValue { get { return maxValue; } }

        /// <summary>
        /// Handles OK Button Clicks
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //If using normalized scale, validate min and max values
            bool succsess = true;

            // In absolute mode the box text is ignored and min and max keep their earlier values.
            if (!useAbsolute)
            {
                try
                {
                    // Empty, non-numeric or out-of-range text lands in the catch. If only maxBox
                    // fails, minValue keeps its newly parsed number.
                    minValue = double.Parse(minBox.Text);
                    maxValue = double.Parse(maxBox.Text);
                }
                catch
                {
                    //Problem parsing the double
                    succsess = false;
                }
            }

            //If there weren't any other problems
            if (succsess)
            {
                //Save the chosen tablename
                tableName = (Theta.ColorTableName)this.ColorTableCombo.SelectedIndex;

                //Close with dialog result true
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // The dialog stays open so the entry can be corrected.
                MessageBox.Show("Invalid Entry", "Error");
            }
        }

        /// <summary>
        /// Handles Cancel Button Clicks
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            //Close with no Dialog result (Cancel)
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Handles Radio Button being Checked -> Absolute
        /// </summary>
        private void AbsoluteRadio_Checked(object sender, RoutedEventArgs e)
        {
            useAbsolute = true;
            //Disable textboxes for min and max
            minBox.IsEnabled = false;
            maxBox.IsEnabled = false;
        }

        /// <summary>
        /// Handles Radio Button being Unchecked -> Relative
        /// </summary>
        private void AbsoluteRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            // This also runs when NormalizedRadio is checked, since both buttons share one group.
            useAbsolute = false;
            //Enable textboxes for min and max
            minBox.IsEnabled = true;
            maxBox.IsEnabled = true;
            //Fill in the textboxes with the previously entered values
            minBox.Text = string.Format("{0}", minValue);
            maxBox.Text = string.Format("{0}", maxValue);
        }
    }
}
