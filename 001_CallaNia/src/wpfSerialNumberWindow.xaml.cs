/*
 * Shows a dialog that collects a serial number, with its labels loaded for the culture passed to
 * the constructor. Either button sets DialogResult to true and closes, so SerialNumber is read
 * afterward and holds "Unavailable" when the box was empty or Unavailable was pressed.
 */
using System.Data;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace CallaNia
{
    /// <summary>
    /// Interaction logic for wpfSerialNumber.xaml
    /// </summary>
    public partial class wpfSerialNumber : Window
    {
        CultureInfo culture;
        private string serialNumber;

        public wpfSerialNumber(CultureInfo culture)
        {
            InitializeComponent();
            this.culture = culture;
            // Runs after InitializeComponent because it writes to the named controls, which exist
            // only once the XAML has loaded.
            UpdateLanguage();
        }
		
		public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        private void UpdateLanguage()
        {
            ResourceManager rm = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());
            this.Title = rm.GetString("SerialNumberLabel", culture);
            OKButton.Content = rm.GetString("OKButtonLabel", culture);
            UnavailableButton.Content = rm.GetString("UnavailableLabel", culture);
            SerialNumberLabel.Content = rm.GetString("Message6", culture);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            SerialNumber = SerialNumberBox.Text;
            // Only an exact empty string is replaced, so whitespace-only input is kept as typed.
            if (serialNumber == "") { serialNumber = "Unavailable"; }
            this.DialogResult = true;
            Close();
        }

        private void UnavailableButton_Click(object sender, RoutedEventArgs e)
        {
            serialNumber = "Unavailable";
            this.DialogResult = true;
            Close();
        }
    }
}
