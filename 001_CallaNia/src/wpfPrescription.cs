/*
 * Shows a dialog that collects a sphere, cylinder and axis prescription, plus an optional HVID
 * choice, with labels in a given culture. One constructor only fills in the date of birth, while
 * the other also pre-fills the boxes from the exam's device prescription. On OK, the entries are
 * parsed into rx and the HVID value is set. Then DialogResult is set to true, so the caller can
 * read Rx, UseHVID and HVID after the dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Resources;
using System.Reflection;
using Theta;

namespace CallaNia
{
	public partial class wpfPrescription : Window
	{
		/// <summary>
		/// Stays null until OK parses all three entries or a caller assigns Rx.
		/// </summary>
		clsPrescription rx;
		/// <summary>
		/// Starts at 11.5, which is also the value used when the HVID box is unchecked.
		/// </summary>
		private double hvid = 11.5;
		private bool useHVID;
        private CultureInfo culture;

		public wpfPrescription()
		{
			this.InitializeComponent();
		}

		public wpfPrescription(clsReadOcularExam exam, CultureInfo culture) : this()
		{
			InitializeComponent();
            this.culture = culture;
			// A default DateTime has year 1, so that year is treated as no date of birth.
			if(exam.PatientInfo.DOB.Year != 1)
                DOBLabel.Content = string.Format("DOB: {0}", exam.PatientInfo.DOB.ToShortDateString());
			else if(exam.PatientInfo.DOBWeak != "")
                DOBLabel.Content = string.Format("DOB: {0}", exam.PatientInfo.DOBWeak);
			else
                DOBLabel.Content = "DOB: Not Available";
            UpdateLanguage();
			// Index 1 maps to 11.5 in OKButton_Click, matching the default hvid.
			HVIDCombo.SelectedIndex = 1;
            SphereBox.Focus();
		}

		public wpfPrescription(clsReadOcularExam exam, string cylForm, CultureInfo culture) : this()
		{
            this.culture = culture;
			if(exam.PatientInfo.DOB.Year != 1)
                DOBLabel.Content = string.Format("DOB: {0}", exam.PatientInfo.DOB.ToShortDateString());
			else
				DOBLabel.Content = "DOB: Not Available";

			clsPrescription devicePrescription = exam.ExamInfo.DevicePrescription;
			// The comparison ignores case, and any value other than "plus" gives the
			// minus-cylinder form.
			if(cylForm.ToLower() == "plus")
			{
                SphereBox.Text = string.Format("{0:f2}", devicePrescription.PlusSphere);
				CylBox.Text = string.Format("{0:f2}", devicePrescription.PlusCylinder);
				AxisBox.Text = string.Format("{0:f1}", devicePrescription.PlusAxis);
			}
			else
			{
                SphereBox.Text = string.Format("{0:f2}", devicePrescription.MinusSphere);
				CylBox.Text = string.Format("{0:f2}", devicePrescription.MinusCylinder);
                AxisBox.Text = string.Format("{0:f1}", devicePrescription.MinusAxis);
			}

            SphereBox.Focus();

            UpdateLanguage();
		}

		public clsPrescription Rx
		{
            get
            {
                return rx;
            }
            set
            {
                rx = value;
            }
		}

		public bool UseHVID
		{
            get
            {
                return useHVID;
            }
		}

        public double HVID
        {
            get
            {
                return hvid;
            }
        }

        private void UpdateLanguage()
        {
            ResourceManager rm = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());
            OKButton.Content = rm.GetString("OKButtonLabel", culture);
            EnterRxLabel.Content = rm.GetString("Message7", culture);
            Title = rm.GetString("PrescriptionLabel", culture);
            SphereLabel.Content = rm.GetString("SphereLabel", culture);
            CylLabel.Content = rm.GetString("CylinderLabel", culture);
            AxisLabel.Content = rm.GetString("AxisLabel", culture);
        }

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			string sphere = SphereBox.Text;
			// An empty box counts as zero, so only non-empty text that doesn't parse can fail.
			if(sphere == "")
				sphere = "0.0";

			string cyl = CylBox.Text;
			if(cyl == "")
				cyl = "0.0";

			string axis = AxisBox.Text;
			if(axis == "")
				axis = "0.0";

			bool wasOk = true;
			try
			{
				rx = new clsPrescription(double.Parse(sphere), double.Parse(cyl), double.Parse(axis));
			}
			catch
			{
				wasOk = false;
			}

			if(wasOk)
			{
				if(UseHVID)
				{
					// Each index maps to 11 plus half a step per index, so index 3 gives 12.5. An
					// index outside 0 to 4, such as -1 with nothing selected, leaves hvid
					// unchanged.
					switch(HVIDCombo.SelectedIndex)
					{
						case 0:
							hvid = 11;
							break;
						case 1:
							hvid = 11.5;
							break;
						case 2:
							hvid = 12;
							break;
						case 3:
							hvid = 12.5;
							break;
						case 4:
							hvid = 13;
							break;
					}
				}
				else
					hvid = 11.5;

				this.DialogResult = true;
				this.Close();
			}
			else
				System.Windows.MessageBox.Show("Invalid Entry", "Error");
		}

		private void HVIDCheck_Checked(object sender, RoutedEventArgs e)
		{
			HVIDCombo.Visibility = Visibility.Visible;
			useHVID = true;
		}

		private void HVIDCheck_Unchecked(object sender, RoutedEventArgs e)
		{
			// Hidden keeps the combo's layout space, so the dialog layout doesn't shift.
			HVIDCombo.Visibility = Visibility.Hidden;
			useHVID = false;
		}
	}
}
