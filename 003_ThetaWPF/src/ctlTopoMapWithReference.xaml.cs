/*=====================================================================

  File:      ctlTopoMapWithReference.cs

  Summary:   This file contains code for a user control that displays
  a TopoMap with adjacent controls for choosing a reference shape.

  Classes:  ctlTopoMapWithReference

  -----------------------------------------------------------------------
  
  Notes:  uses ctlTopoMapWithReference.xaml (partial class)

  ------------------------------------------------------------------*/
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Theta;

namespace ThetaWPF
{
    #region  ctlTopoMapWithReference
    /// <summary>
    /// class ctlTopoMapWithReference is a UserControl intended for displaying
    /// a TopoMap with adjacent controls for choosing a reference shape.
    /// </summary>
    public partial class ctlTopoMapWithReference : System.Windows.Controls.UserControl
    {
        #region private fields

        // children
        private ctlTopoMap topomap;

        #region page1: reference shape parameters

        private clsReadOcularExam topo;
        private clsZernike zfit;

        // zernike fit masking flags
        private bool[] useTerm;

        #endregion

        #endregion

        #region constructors

        /// <summary>
        /// UserControl constructors
        /// </summary>
        public ctlTopoMapWithReference()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserControl constructor for showing a sphere
        /// </summary>
        public ctlTopoMapWithReference(clsReadOcularExam topo,
            TopoMapType topoMapType,
            double R, double xo, double yo, double zo)
        {
            InitializeComponent();
            this.topo = topo;
            this.zfit = new clsZernike(topo.AnteriorCornea, 0);
            this.useTerm = new bool[zfit.ACoef.Length];
            // show the topomap
            topomap = new ctlTopoMap(topo, topoMapType, R, xo, yo, zo);

            // put default values in all the textboxes
            SphereBox.Text = String.Format("{0:f3}", R);
            SphereXoBox.Text = String.Format("{0:f3}", xo);
            SphereYoBox.Text = String.Format("{0:f3}", yo);
            SphereZoBox.Text = String.Format("{0:f3}", zo);

            // The conoid is fitted out to zfit.MaxR, passing the exam's NoData value.
            clsBestFitConoid conoid = new clsBestFitConoid(topo.AnteriorCornea,
                zfit.MaxR, topo.AnteriorCornea.NoData);
            ConoidRBox.Text = String.Format("{0:f3}", conoid.R);
            ConoidKBox.Text = String.Format("{0:f3}", conoid.K);
            ConoidXoBox.Text = String.Format("{0:f3}", conoid.X0);
            ConoidYoBox.Text = String.Format("{0:f3}", conoid.Y0);
            ConoidZoBox.Text = String.Format("{0:f3}", conoid.Z0);

            // Setting IsChecked raises SphRadioButton_Checked, which parses the sphere textboxes
            // and inserts the map it builds, so the boxes must be filled first.
            SphRadioButton.IsChecked = true;

            // Each Text assignment above raised TextChanged and lit the apply button, so the dull
            // button is restored here.
            SetButtonGlow(false);
        }

        /// <summary>
        /// UserControl constructor for showing a conoid or a sphere
        /// </summary>
        public ctlTopoMapWithReference(clsReadOcularExam topo,
            TopoMapType topoMapType,
            double R, double K, double xo, double yo, double zo)
        {
            InitializeComponent();
            this.topo = topo;
            
            this.zfit = new clsZernike(topo.AnteriorCornea, 0);
            // show the topomap
            topomap = new ctlTopoMap(topo, topoMapType, R, K, xo, yo, zo);
            this.useTerm = new bool[zfit.ACoef.Length];

            // put the given conoid and the exam's best-fit sphere in the textboxes
            ConoidRBox.Text = String.Format("{0:f3}", R);
            ConoidKBox.Text = String.Format("{0:f3}", K);
            ConoidXoBox.Text = String.Format("{0:f3}", xo);
            ConoidYoBox.Text = String.Format("{0:f3}", yo);
            ConoidZoBox.Text = String.Format("{0:f3}", zo);

            clsBestFitSphere sphere = new clsBestFitSphere(topo.AnteriorCornea,
                zfit.MaxR, topo.AnteriorCornea.NoData);
            SphereBox.Text = String.Format("{0:f3}", sphere.R);
            SphereXoBox.Text = String.Format("{0:f3}", sphere.X0);
            SphereYoBox.Text = String.Format("{0:f3}", sphere.Y0);
            SphereZoBox.Text = String.Format("{0:f3}", sphere.Z0);

            // ConoidRadioButton_Checked parses the conoid boxes and inserts the map it builds.
            ConoidRadioButton.IsChecked = true;

            SetButtonGlow(false);
        }


        /// <summary>
        /// UserControl constructor for showing a zernike
        /// </summary>
        public ctlTopoMapWithReference(clsReadOcularExam topo,
            TopoMapType topoMapType, clsZernike zfit)
        {
            InitializeComponent();
            this.topo = topo;
            // put default values in all the textboxes

            clsBestFitSphere sphere = new clsBestFitSphere(topo.AnteriorCornea,
                zfit.MaxR, topo.AnteriorCornea.NoData);
            // this.zfit is not assigned yet, so the sphere and conoid fits use MaxR from the zfit
            // parameter.
            SphereBox.Text = String.Format("{0:f3}", sphere.R);
            SphereXoBox.Text = String.Format("{0:f3}", sphere.X0);
            SphereYoBox.Text = String.Format("{0:f3}", sphere.Y0);
            SphereZoBox.Text = String.Format("{0:f3}", sphere.Z0);

            clsBestFitConoid conoid = new clsBestFitConoid(topo.AnteriorCornea,
                zfit.MaxR, topo.AnteriorCornea.NoData);
            ConoidRBox.Text = String.Format("{0:f3}", conoid.R);
            ConoidKBox.Text = String.Format("{0:f3}", conoid.K);
            ConoidXoBox.Text = String.Format("{0:f3}", conoid.X0);
            ConoidYoBox.Text = String.Format("{0:f3}", conoid.Y0);
            ConoidZoBox.Text = String.Format("{0:f3}", conoid.Z0);

            // zfit and useTerm must both be set before ZernikeRadioButton is checked, because its
            // Checked handler builds the map from MaskedZernikes.
            this.zfit = zfit;

            // initialize the size of the boolean zernike flag array
            this.useTerm = new bool[zfit.ACoef.Length];
            // initialize these flags...spherocylinder fit.
            useTerm[0] = true;
            // In OSA single-index order these are piston (j=0), the two tilts (j=1, 2) and defocus
            // (j=4); ACoef needs at least 5 terms for these indices.
            useTerm[1] = true;
            useTerm[2] = true;
            useTerm[4] = true;

            // show the Zernike Fitting parameters
            ZernikeRadioButton.IsChecked = true;
            // Each pre-set checkbox raises checkBox_CheckChanged while loading and lights the
            // button, so the glow is reset after this.
            LoadChildren();

            SetButtonGlow(false);
        }

        #endregion

        #region methods

        /// <summary>
        /// MaskedZernikes returns zernike polynomial with certain terms masked
        /// by 0. According to the current check box settings.
        /// </summary>
        private clsZernike MaskedZernikes()
        {
            // The masked fit keeps the source MaxR; only the coefficients change.
            double maxR = zfit.MaxR;

            int nTerms = zfit.ACoef.Length;
            double[] newArray = new double[nTerms];

            for (int ii = 0; ii < nTerms; ii++)
            {
                // Unselected terms keep the array default of 0. For example, coefficients [a0..a4]
                // with flags [T,T,T,F,T] give [a0,a1,a2,0,a4]. Requires useTerm to be at least as
                // long as ACoef.
                if (useTerm[ii]) newArray[ii] = zfit.ACoef[ii];
            }
            clsZernike fit = new clsZernike(newArray, maxR);
            return fit;
        }


        /// <summary>
        /// SphRadioButton_Checked. This event handler should be called 
        /// by either:
        /// 1 - check the radio button, itself,
        /// 2 - the apply button is clicked and it is checked.
        /// </summary>
        private void SphRadioButton_Checked(
            object sender, RoutedEventArgs e)
        {
            // Wait beginning waiting
            // The code to kickoff the wait begins here
            this.Cursor = Cursors.Wait;

            // Expand arguments
            SphRadiusStack.Visibility = Visibility.Visible;
            SphXoStack.Visibility = Visibility.Visible;
            SphYoStack.Visibility = Visibility.Visible;
            SphZoStack.Visibility = Visibility.Visible;

            bool allOk = true;

            // the data
            double sphR = 0;// <-note: sphK is not used, except
            double sphK = 0;//                as dummy parameter.
            double sphxo = 0;
            double sphyo = 0;
            double sphzo = 0;

            // get and verify data
            try
            {
                // All four boxes are parsed before anything is drawn, so one bad box leaves the
                // current map untouched.
                sphR = double.Parse(SphereBox.Text);
                sphxo = double.Parse(SphereXoBox.Text);
                sphyo = double.Parse(SphereYoBox.Text);
                sphzo = double.Parse(SphereZoBox.Text);
            }
            catch
            {
                // Any parse exception ends up here, for example from an empty or non-numeric box.
                // The old map stays and the apply button keeps glowing, so the user can correct
                // the entry and apply again.
                allOk = false;
            }

            // do
            if (allOk)
            {
                // The sphere goes through the same five-parameter constructor as the conoid, with
                // K held at 0.
                topomap = new ctlTopoMap(topo, TopoMapType.AnteriorElevation,
                    sphR, sphK, sphxo, sphyo, sphzo);

                // insert the topo map control
                InsertTopoMap(topomap);
                // turn off the button....need to look at it again after applying
                // new parameters.
                SetButtonGlow(false);
            }
            // warn
            else
            {
                MessageBox.Show("Invalid Entry", "Error");
            }

            // Wait others can use the cursor now
            this.Cursor = Cursors.Arrow;

            // code to restore mouse cursor should appear somewhere before
            // all exits from this method.
        }

        /// <summary>
        /// Collapses the control interface
        /// </summary>
        private void SphRadioButton_Unchecked(
            object sender, RoutedEventArgs e)
        {
            // Collapse the control interface for Sphere
            SphRadiusStack.Visibility = Visibility.Collapsed;
            SphXoStack.Visibility = Visibility.Collapsed;
            SphYoStack.Visibility = Visibility.Collapsed;
            SphZoStack.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// ConoidRadioButton_Checked. This event handler should be called 
        /// by either:
        /// 1 - check the radio button, itself,
        /// 2 - the apply button is clicked and it is checked.
        /// </summary>
        private void ConoidRadioButton_Checked(
            object sender, RoutedEventArgs e)
        {
            // Wait beginning waiting
            // The code to kickoff the wait begins here
            this.Cursor = Cursors.Wait;

            // Expand arguments
            ConRadiusStack.Visibility = Visibility.Visible;
            ConConicStack.Visibility = Visibility.Visible;
            ConXoStack.Visibility = Visibility.Visible;
            ConYoStack.Visibility = Visibility.Visible;
            ConZoStack.Visibility = Visibility.Visible;

            bool allOk = true;

            // the data
            double conR = 0;
            double conK = 0;
            double conxo = 0;
            double conyo = 0;
            double conzo = 0;

            // get and verify data
            try
            {
                // The conoid is parsed the same way: all five boxes must parse or nothing is
                // redrawn.
                conR = double.Parse(ConoidRBox.Text);
                conK = double.Parse(ConoidKBox.Text);
                conxo = double.Parse(ConoidXoBox.Text);
                conyo = double.Parse(ConoidYoBox.Text);
                conzo = double.Parse(ConoidZoBox.Text);
            }
            catch
            {
                allOk = false;
            }

            // do
            if (allOk)
            {
                topomap = new ctlTopoMap(topo, TopoMapType.AnteriorElevation,
                    conR, conK, conxo, conyo, conzo);

                // insert the topo map control
                InsertTopoMap(topomap);
                // turn off the button....need to look at it again after applying
                // new parameters.
                SetButtonGlow(false);
            }
            // warn
            else
            {
                MessageBox.Show("Invalid Entry", "Error");
            }

            // Wait others can use the cursor now
            this.Cursor = Cursors.Arrow;

            // code to restore mouse cursor should appear somewhere before
            // all exits from this method.
        }

        /// <summary>
        /// Collapses the control interface
        /// </summary>
        private void ConoidRadioButton_Unchecked(
            object sender, RoutedEventArgs e)
        {
            // Collapse the control interface for conoid
            ConRadiusStack.Visibility = Visibility.Collapsed;
            ConConicStack.Visibility = Visibility.Collapsed;
            ConXoStack.Visibility = Visibility.Collapsed;
            ConYoStack.Visibility = Visibility.Collapsed;
            ConZoStack.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// ZernikeRadioButton_Checked. This event handler should be called 
        /// by either:
        /// 1 - check the reference button, itself,
        /// 2 - the apply button is clicked and it is checked.
        /// </summary>
        private void ZernikeRadioButton_Checked(
            object sender, RoutedEventArgs e)
        {
            // Wait beginning waiting
            // The code to kickoff the wait begins here
            this.Cursor = Cursors.Wait;

            // Expand arguments
            if (ZernikeBorder != null)
            { ZernikeBorder.Visibility = Visibility.Visible; }
            // The ScrollViewer is collapsed inside the Border in the XAML, so both must be made
            // visible.
            if (ZernikeScrollViewer != null)
            { ZernikeScrollViewer.Visibility = Visibility.Visible; }

            // No textboxes are parsed here; the map is rebuilt from the current useTerm flags.
            topomap = new ctlTopoMap(topo, TopoMapType.AnteriorElevation,
                MaskedZernikes());

            // insert the topo map control
            InsertTopoMap(topomap);
            // turn off the button....need to look at it again after applying
            // new parameters.
            SetButtonGlow(false);

            // Wait others can use the cursor now
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Collapses the control interface
        /// </summary>
        private void ZernikeRadioButton_Unchecked(
            object sender, RoutedEventArgs e)
        {
            // Collapse the control interface
            ZernikeBorder.Visibility = Visibility.Collapsed;
            ZernikeScrollViewer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// InsertTopoMap replaces an old topo map with a new version.
        /// There can only be one topo map in a container control here.
        /// </summary>
        /// <param name="topoMap">The new topomap control</param>
        private void InsertTopoMap(ctlTopoMap topoMap)
        {
            // Only the first child whose exact type is ctlTopoMap is removed, not subclasses. The
            // new map is added without Grid.Column, so it lands in column 0, the star-sized column
            // to the left of the control panel.
            int nChildren = this.grid.Children.Count;

            for (int ii = 0; ii < nChildren; ii++)
            {
                Type thisType = this.grid.Children[ii].GetType();
                if (thisType == typeof(ctlTopoMap))
                {
                    // remove the old topomap and exit
                    this.grid.Children.RemoveAt(ii);
                    // Setting ii to nChildren ends the loop right after RemoveAt, before any
                    // shifted index is read.
                    ii = nChildren; // <--breaks the loop
                }
            }

            // at this point the topomap has been removed.
            // add the new topomap
            this.grid.Children.Add(topoMap);
        }

        /// <summary>
        /// Rereads every checkbox rather than just the sender. Each checkbox sits at Grid.Row j+1,
        /// because row 0 holds the header, so its row minus 1 is the term index.
        /// </summary>
        private void checkBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            // update array of zernike term masking flags
            int nChildren = this.zernikeGrid.Children.Count;

            for (int ii = 0; ii < nChildren; ii++)
            {
                Type thisType = this.zernikeGrid.Children[ii].GetType();
                // The header TextBlocks and the other columns are skipped; only CheckBoxes carry
                // flags.
                if (thisType == typeof(CheckBox))
                {
                    // set the flag
                    CheckBox checkTemp = this.zernikeGrid.Children[ii]
                        as CheckBox;
                    int termValue = (int)checkTemp.GetValue(Grid.RowProperty)
                        - 1;
                    // IsChecked is bool?, so an indeterminate (null) state counts as unchecked.
                    useTerm[termValue] = checkTemp.IsChecked == true;
                }
            }

            // glow the remove button
            SetButtonGlow(true);
        }

        #region page3: zernike fit components

        private void LoadChildren()
        {
            int nTerms = zfit.ACoef.Length;
            for (int ii = 0; ii < nTerms; ii++)
            {
                // One row per term is added under the header row defined in the XAML.
                RowDefinition row = new RowDefinition();
                zernikeGrid.RowDefinitions.Add(row);

                // build a checkbox
                CheckBox check = new CheckBox();
                // The handlers are attached before IsChecked is set, so pre-set terms fire the
                // event during loading.
                check.Checked += new RoutedEventHandler(checkBox_CheckChanged);
                check.Unchecked +=
                    new RoutedEventHandler(checkBox_CheckChanged);
                check.Margin = new Thickness(3, 3, 10, 3);
                check.SetValue(Grid.RowProperty, ii + 1);
                check.SetValue(Grid.ColumnProperty, 0);
                if (useTerm[ii]) check.IsChecked = true;
                zernikeGrid.Children.Add(check);

                TextBlock text = new TextBlock();
                text.Text = String.Format("{0}", ii);
                text.HorizontalAlignment = HorizontalAlignment.Left;
                text.SetValue(Grid.RowProperty, ii + 1);
                text.SetValue(Grid.ColumnProperty, 1);
                zernikeGrid.Children.Add(text);

                // Index 0 is shown in the n column and index 1 in the m column.
                int[] nm = clsZernike.nm_Given_OSAj(ii);

                text = new TextBlock();
                text.Text = String.Format("{0}", nm[0]);
                text.SetValue(Grid.RowProperty, ii + 1);
                text.SetValue(Grid.ColumnProperty, 2);
                zernikeGrid.Children.Add(text);

                text = new TextBlock();
                text.Text = String.Format("{0}", nm[1]);
                text.HorizontalAlignment = HorizontalAlignment.Right;
                text.Margin = new Thickness(0, 0, 10, 0);
                text.SetValue(Grid.RowProperty, ii + 1);
                text.SetValue(Grid.ColumnProperty, 3);
                zernikeGrid.Children.Add(text);

                text = new TextBlock();
                text.Text = String.Format("{0:f9}", zfit.ACoef[ii]);
                text.HorizontalAlignment = HorizontalAlignment.Right;
                text.Margin = new Thickness(0, 0, 5, 0);
                text.SetValue(Grid.RowProperty, ii + 1);
                text.SetValue(Grid.ColumnProperty, 4);
                zernikeGrid.Children.Add(text);
            }
        }

        #endregion

        #region methods: all pages

        /// <summary>
        /// TextBox_TextChanged
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits only light the apply button; nothing is redrawn until it is clicked.
            // Programmatic Text changes in the constructors also land here.
            SetButtonGlow(true);
        }

        #endregion

        #region methods: remove button

        /// <summary>
        /// removeButtonGlow_Click
        /// </summary>
        private void removeButtonGlow_Click(object sender,
            RoutedEventArgs e)
        {
            // A RadioButton does not raise Checked again when it is already checked, so apply
            // calls the active handler directly. The sender and args are not used, so null is
            // passed.
            if (SphRadioButton.IsChecked == true)
                this.SphRadioButton_Checked(null, null);
            if (ConoidRadioButton.IsChecked == true)
                this.ConoidRadioButton_Checked(null, null);
            if (ZernikeRadioButton.IsChecked == true)
                this.ZernikeRadioButton_Checked(null, null);
        }

        /// <summary>
        /// SetButtonGlow()
        /// </summary>
        private void SetButtonGlow(bool isGlowing)
        {
            // The dull button is disabled in the XAML, so apply can only be clicked while the
            // glowing one is visible.
            if (isGlowing)
            {
                removeButtonDull.Visibility = Visibility.Collapsed;
                removeButtonGlow.Visibility = Visibility.Visible;
            }
            else
            {
                removeButtonDull.Visibility = Visibility.Visible;
                removeButtonGlow.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #endregion
    }
    #endregion
}
