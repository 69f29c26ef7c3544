/*
 * Lets the user pick a region from LocaleBox and exposes it as a Locale value through
 * CurrentLocale. OKButton_Click turns the selected index into a Locale and closes the window
 * without setting DialogResult. The mapping depends on the entries in LocaleBox appearing in the
 * same order as the switch cases. If the window is closed without pressing OK, CurrentLocale keeps
 * whatever it held before.
 */
using System.Windows;

namespace CallaNia
{
    public partial class wpfLocale : Window
    {
        Locale currentLocale;

        public wpfLocale()
        {
            InitializeComponent();

            // Preselecting the first entry means OK yields NorthAmerica unless the user changes
            // it.
            LocaleBox.SelectedIndex = 0;
        }

        public Locale CurrentLocale
        {
            get { return currentLocale; }
            set { currentLocale = value; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            switch (LocaleBox.SelectedIndex)
            {
                case 0:
                    currentLocale = Locale.NorthAmerica;
                    break;

                case 1:
                    currentLocale = Locale.WesternEurope;
                    break;

                case 2:
                    currentLocale = Locale.EasternEurope;
                    break;

                case 3:
                    currentLocale = Locale.Asia;
                    break;

                case 4:
                    currentLocale = Locale.MiddleEast;
                    break;

                case 5:
                    currentLocale = Locale.SouthPacific;
                    break;

                case 6:
                    currentLocale = Locale.SouthAmerica;
                    break;

                case 7:
                    currentLocale = Locale.Africa;
                    break;

                case 8:
                    currentLocale = Locale.Other;
                    break;

                // Covers index -1 (no selection) and any entries beyond the ninth, mapping them to
                // Other, like index 8.
                default:
                    currentLocale = Locale.Other;
                    break;
            }

            Close();
        }
    }
}
