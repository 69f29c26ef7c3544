/*
 * Shows a modal dialog that asks for a laboratory name, with its title, label and buttons
 * localized for the culture handed to the constructor. The entered name is exposed through LabName
 * once the dialog closes. OK and Cancel both set DialogResult to true, so callers must read
 * LabName to tell them apart, and it is "Unavailable" after a cancel or blank entry.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace CallaNia
{
    public partial class wpfLabName : Window
    {
        private CultureInfo culture;
        private String labName;

        public wpfLabName(CultureInfo culture)
        {
            InitializeComponent();

            this.culture = culture;
            // UpdateLanguage writes to controls created by InitializeComponent and reads the
            // culture field, so it must run after both.
            UpdateLanguage();
        }

        public string LabName
        {
            get { return labName; }
            set { labName = value; }
        }

        private void UpdateLanguage()
        {
            // Strings come from the CallaNia.strRes resources; the title and the label share the
            // LabNameLabel key.
            ResourceManager rm = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());

            Title = rm.GetString("LabNameLabel", culture);
            OKButton.Content = rm.GetString("OKButtonLabel", culture);
            CancelButton.Content = rm.GetString("CancelButtonLabel", culture);
            LaboratoryLabel.Content = rm.GetString("LabNameLabel", culture);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            labName = LaboratoryBox.Text;
            // Blank text (including when nothing was typed) is replaced so callers never get an
            // empty name.
            if (labName == "")
                labName = "Unavailable";

            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel discards any typed text.
            labName = "Unavailable";

            this.DialogResult = true;
            this.Close();
        }
    }
}
