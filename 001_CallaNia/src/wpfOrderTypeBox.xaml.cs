/*
 * Lets the user choose between a new order, a warranty exchange or a spare lens, and then opens
 * the order form for the lens, clinic, exam and prescription passed to the constructor. The
 * constructor stores these shared objects, fills or hides the lens power box depending on whether
 * the lens is one of the three CRT back-surface types, and localizes the captions. A new order for
 * a CRT lens must first pass ParseLensPower, which writes the power back onto the lens. The two
 * replacement buttons share OrderReplacement, which asks for a serial number and a consultation
 * choice. This window closes only when the order form returns true.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Theta;

namespace CallaNia
{
    public partial class wpfOrderTypeBox : Window
    {
        private double lensPower;
        private CultureInfo cultureInfo;
        private clsClinicInfo clinicInfo;
        private clsPosteriorSurface lens;
        private clsReadOcularExam topography;
        private clsPrescription rx;
        private string appDataPath;

        public wpfOrderTypeBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every field is set from these arguments before any click handler can read it.
        /// </summary>
        public wpfOrderTypeBox(CultureInfo culture, clsClinicInfo clinic, clsPosteriorSurface lensDetails, clsReadOcularExam topoExam, clsPrescription prescription, string appDataPath)
        {
            InitializeComponent();
            cultureInfo = culture;
            clinicInfo = clinic;
            lens = lensDetails;
            topography = topoExam;
            rx = prescription;
            this.appDataPath = appDataPath;
            TintCombo.SelectedIndex = 0;

            if (IsCrtLens(lensDetails))
            {
                // Non-positive powers keep their own sign and positive ones get an explicit plus,
                // so -1.5 shows as "-1.50", 0 as "0.00" and 2 as "+2.00".
                double power = ((clsCRT)lens).LensPower;
                if (power <= 0d)
                {
                    LensPowerBox.Text = string.Format("{0:f2}", power);
                }
                else
                {
                    LensPowerBox.Text = string.Format("+{0:f2}", power);
                }
            }
            else
            {
                // Both the label and the box are hidden for non-CRT lenses, matching the click
                // handler, which skips power parsing for them.
                LensPowerLabel.Visibility = Visibility.Hidden;
                LensPowerBox.Visibility = Visibility.Hidden;
            }

            UpdateLanguage();
        }

        public double LensPower
        {
            get { return lensPower; }
            set { lensPower = value; }
        }

        private static bool IsCrtLens(clsPosteriorSurface surface)
        {
            return surface.Type == backSurfaceType.CRT
                || surface.Type == backSurfaceType.CRTDualAxis
                || surface.Type == backSurfaceType.CRTSingleAxis;
        }

        private void UpdateLanguage()
        {
            ResourceManager resources = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());
            Title = resources.GetString("OrderTypeLabel", cultureInfo);
            ((TextBlock)NewOrderButton.Content).Text = resources.GetString("NewOrderLabel", cultureInfo);
            ((TextBlock)WarrantyButton.Content).Text = resources.GetString("WarrantyExchangeLabel", cultureInfo);
            ((TextBlock)SpareLensButton.Content).Text = resources.GetString("SpareLensLabel", cultureInfo);
            LensPowerLabel.Text = resources.GetString("LensPowerLabel", cultureInfo);
        }

        private void NewOrderButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsCrtLens(lens))
            {
                // On an invalid power, an error box is shown and this window stays open without
                // creating the order form.
                if (!ParseLensPower())
                {
                    wpfMessageBox errorBox = new wpfMessageBox("ErrorLabel", "ErrorMessage2", "OKButtonLabel", cultureInfo, "", "");
                    errorBox.ShowDialog();
                    return;
                }
            }

            wpfNewOrder newOrder = new wpfNewOrder();
            newOrder.ShowDialog();
            // Both flags are read after the dialog closes, whatever its result.
            bool isWarranty = newOrder.IsWarranty;
            bool wantsConsultation = newOrder.WantsConsultation;

            wpfOrderForm orderForm = new wpfOrderForm(cultureInfo, clinicInfo, lens, LensOrderType.NewOrder, topography, rx, isWarranty, wantsConsultation, appDataPath);
            if (orderForm.ShowDialog() == true)
            {
                Close();
            }
        }

        private void WarrantyButton_Click(object sender, RoutedEventArgs e)
        {
            OrderReplacement(LensOrderType.Warranty);
        }

        private void SpareLensButton_Click(object sender, RoutedEventArgs e)
        {
            OrderReplacement(LensOrderType.SpareLens);
        }

        /// <summary>
        /// The order type alone marks warranty versus spare, so isWarranty is passed as false here.
        /// </summary>
        private void OrderReplacement(LensOrderType orderType)
        {
            wpfSerialNumber serialDialog = new wpfSerialNumber(cultureInfo);
            // If the serial dialog is not confirmed, nothing is changed and no order form opens.
            if (serialDialog.ShowDialog() == true)
            {
                lens.OriginalSerialNumber = serialDialog.SerialNumber;

                bool wantsConsultation = false;
                wpfMessageBox query = new wpfMessageBox("ConsultationLabel", "Query1", "YesLabel", "NoLabel", cultureInfo, "", "");
                query.ShowDialog();
                // Only the OK result, from the Yes button, turns consultation on; any other
                // outcome leaves it false.
                if (query.Result == wpfMessageBoxResult.OK)
                {
                    wantsConsultation = true;
                }

                wpfOrderForm orderForm = new wpfOrderForm(cultureInfo, clinicInfo, lens, orderType, topography, rx, false, wantsConsultation, appDataPath);
                if (orderForm.ShowDialog() == true)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Returns false, leaving the lens unchanged, when the text fails double.Parse (current
        /// culture) or when the rounded value lies outside -20 to 20 inclusive. "abc" throws and is
        /// caught, and "25" parses but fails the range check. The starting 0.5 is never stored.
        /// </summary>
        private bool ParseLensPower()
        {
            bool isValid = true;
            double power = 0.5;
            try
            {
                power = double.Parse(LensPowerBox.Text);
                power = clsMath.RoundTo(power, 0.25);
                // The check runs on the value returned by RoundTo, not on the raw text.
                if (power < -20d || power > 20d)
                {
                    isValid = false;
                }
            }
            catch
            {
                isValid = false;
            }

            if (isValid)
            {
                ((clsCRT)lens).LensPower = power;
            }
            return isValid;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes 0 to 3 map to the four tints in combo order; any other index, such as -1 for
            // no selection, leaves the tint as it was.
            switch ((sender as ComboBox).SelectedIndex)
            {
                case 0:
                    lens.Tint = lensTintType.Green;
                    break;
                case 1:
                    lens.Tint = lensTintType.Blue;
                    break;
                case 2:
                    lens.Tint = lensTintType.Yellow;
                    break;
                case 3:
                    lens.Tint = lensTintType.Red;
                    break;
            }
        }
    }
}
