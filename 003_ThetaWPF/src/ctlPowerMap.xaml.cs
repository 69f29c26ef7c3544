/*
 * Shows a progressive lens as two color maps side by side in a two-column grid on a white
 * background: mean surface power on the left and surface astigmatism on the right. Both maps use
 * the same point spacing, no-data value, "D" unit label and color table. The first lens
 * constructor picks the power color range from the lens itself, and the second takes it from the
 * caller.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Xml.Serialization;
using Theta;




namespace ThetaWPF
{
    public partial class ctlPowerMap : UserControl
    {



        public ctlPowerMap()
        {
            InitializeComponent();
        }


        public ctlPowerMap(clsProgressiveLens pal)
        : this()
        {
            int edgePoints = pal.MeanSurfacePower.GetLength(0);
            // Spacing is diameter over point intervals, so 61 points across 60 gives 1.0; only
            // dimension 0 is read, so the grid is treated as square.
            double ptSpacing = pal.Diameter / (edgePoints - 1);
            double[,] x = pal.MeanSurfacePower;

            for (int i = 0; i < 2; i++)
            {          // make 2 columns
                ColumnDefinition colDef1 = new ColumnDefinition();
                grid.ColumnDefinitions.Add(colDef1);

            }

            clsExtremum extremum = new clsExtremum(x, pal.NoData);
            // Extremes are rounded to quarter-diopter steps.
            double minPower = clsMath.RoundTo(extremum.Min, 0.25);
            double maxPower = clsMath.RoundTo(extremum.Max, 0.25);
            ctlTopoMap tm = null;


            if (pal.ProgressiveSurf == PALsurface.eyeSide)
            {
                // The range is centered on the expected surface power. For example, total 2, other
                // surface 5 and add 2 give -3.25 to -0.75.
                minPower = clsMath.RoundTo(pal.TotalDistancePower - pal.OtherSurfacePower -0.25, 0.25);
                maxPower = clsMath.RoundTo(pal.TotalDistancePower - pal.OtherSurfacePower +pal.AddPower +0.25, 0.25 );
                tm = new ctlTopoMap(pal.MeanSurfacePower, ptSpacing, ptSpacing, pal.NoData, "D", 1, ColorTableName.ScaledDiffWithGY, minPower, maxPower);
            }
            else
            {
                  // Any other surface shows a fixed 3.75 D window ending at the rounded maximum.
                  tm = new ctlTopoMap(pal.MeanSurfacePower, ptSpacing, ptSpacing, pal.NoData, "D", 1, ColorTableName.ScaledDiffWithGY, maxPower -3.75, maxPower);
            }


            this.grid.Children.Add(tm);

            // Astigmatism always uses a fixed 0 to 3.75 scale here.
            ctlTopoMap tm2 = new ctlTopoMap(pal.SurfaceAstigmatism, ptSpacing, ptSpacing, pal.NoData, "D", 1, ColorTableName.ScaledDiffWithGY, 0, 3.75);
            // The power map is left in the default column 0.
            System.Windows.Controls.Grid.SetColumn(tm2, 1);
            this.grid.Children.Add(tm2);
            this.grid.Background = Brushes.White;
        }


        public ctlPowerMap(clsProgressiveLens pal, double minPower, double maxPower)
        : this()
        {
            int edgePoints = pal.MeanSurfacePower.GetLength(0);
            double ptSpacing = pal.Diameter / (edgePoints - 1);
            double[,] x = pal.MeanSurfacePower;

            for (int i = 0; i < 2; i++)
            {          // make 2 columns
                ColumnDefinition colDef1 = new ColumnDefinition();
                grid.ColumnDefinitions.Add(colDef1);
            }


            ctlTopoMap tm = new ctlTopoMap(pal.MeanSurfacePower, ptSpacing, ptSpacing, pal.NoData,
              "D", 1, ColorTableName.ScaledDiffWithGY, minPower, maxPower);
            this.grid.Children.Add(tm);

            ctlTopoMap tm2 = new ctlTopoMap(pal.SurfaceAstigmatism, ptSpacing, ptSpacing, pal.NoData,
              "D", 1, ColorTableName.ScaledDiffWithGY, 0, 7.5);
            System.Windows.Controls.Grid.SetColumn(tm2, 1);
            this.grid.Children.Add(tm2);
            this.grid.Background = Brushes.White;
        }



        public Grid MainGrid
        {
            get { return this.grid; }
            set { this.grid = value; }
        }


    }



   

}
