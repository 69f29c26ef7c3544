/*
 * Shows a Zernike fit as an editable table and reads the edited values back. The constructor that
 * takes a fit writes MaxR into maxrBox and adds one grid row per coefficient. Each row holds the
 * index, the two values from nm_Given_OSAj and a text box with the coefficient. The MaxR and ACoef
 * getters parse the current text on every read, so user edits are picked up, and any entry that
 * cannot be parsed comes back as NaN.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlZernikeCoefDisplay.xaml
    /// </summary>
    public partial class ctlZernikeCoefDisplay : UserControl
    {
        public ctlZernikeCoefDisplay()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Chains to the parameterless constructor so the XAML elements exist before rows are
        /// added.
        /// </summary>
        public ctlZernikeCoefDisplay(clsZernike zfit)
            :this()
        {
            this.maxrBox.Text = String.Format("{0}", zfit.MaxR);

            int terms = zfit.ACoef.Length;
            // Coefficient i goes in row i+1, which leaves row 0 free; ACoef relies on that offset.
            for (int i = 0; i < terms; i++)
            {
                //Add rows
                coefGrid.RowDefinitions.Add(new RowDefinition());

                //Add in labels
                TextBlock t = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(1, 3, 5, 1),
                };
                t.Text = String.Format("{0}", i);
                Grid.SetColumn(t, 0);
                Grid.SetRow(t, i + 1);
                coefGrid.Children.Add(t);

                //Get n and m from the OSA index

                int[] rp;
                rp = clsZernike.nm_Given_OSAj(i);

                t = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(1, 3, 5, 1),
                };
                t.Text = String.Format("{0}", rp[0]);
                Grid.SetColumn(t, 1);
                Grid.SetRow(t, i + 1);
                coefGrid.Children.Add(t);

                t = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(1, 3, 5, 1),
                };
                t.Text = String.Format("{0}", rp[1]);
                Grid.SetColumn(t, 2);
                Grid.SetRow(t, i + 1);
                coefGrid.Children.Add(t);



                TextBox textbox = new TextBox{
                    MinWidth = 100.0,
                };


                textbox.Text = String.Format("{0}", zfit.ACoef[i]);
                Grid.SetColumn(textbox, 3);
                Grid.SetRow(textbox, i + 1);

                coefGrid.Children.Add(textbox);

            }

        }
        public double MaxR
        {
            get
            {
                // NaN stays the result when the text cannot be parsed, so callers have to check
                // with double.IsNaN rather than catch an exception.
                double outD = double.NaN;
                try
                {
                    outD = double.Parse(maxrBox.Text);
                }
                catch
                {
                }

                return outD;
            }
        }
        public double[] ACoef
        {
            get
            {
                // One row is subtracted for row 0, which the constructor leaves without a
                // coefficient box.
                int terms = coefGrid.RowDefinitions.Count - 1;

                double[] ret = new double[terms];


                for (int i = 0; i < coefGrid.Children.Count; i++)
                {
                    // Only text boxes carry coefficients, so the label TextBlocks in the same rows
                    // are skipped.
                    if (coefGrid.Children[i].GetType() == typeof(TextBox))
                    {
                        TextBox t = (TextBox)coefGrid.Children[i];
                        bool conv = true;
                        // The row, not the child order, picks the slot: a box in row 3 fills
                        // ret[2].
                        int n = Grid.GetRow(coefGrid.Children[i]) - 1;

                        try
                        {
                            ret[n] = double.Parse(t.Text);
                        }
                        catch
                        {
                            conv = false;
                        }
                        // A failed parse stores NaN instead of throwing, so one bad entry does not
                        // stop the rest from being read.
                        if (conv == false)
                        {
                            ret[n] = double.NaN;
                        }
                    }

                }
                return ret;
            }
        }
    }

}
