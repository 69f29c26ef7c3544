/*
 * Holds the data and drawing settings for one series of bars, so that each bar runs from zero to
 * its value. The constructor takes one point per bar and splits it into a bottom (MinPoints) and a
 * top (MaxPoints), whichever side of zero the value falls on. The remaining properties are plain
 * get/set pairs for style, category labels, error values and display flags.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Theta;

namespace ThetaWPF
{
    public class clsBoxWPF
    {
        string name;
        double thickness = 1.0;
        bool useLines = true;
        /// <summary>
        /// Top end of each bar, index-matched with minPoints.
        /// </summary>
        Theta.clsPoint2D[] maxPoints;
        Theta.clsPoint2D[] minPoints;
        Brush boxColor = Brushes.White;
        Brush foregroundColor = Brushes.Black;
        List<string> categories;
        double[] medians;
        double[] errors;
        bool useErrorBars;
        bool isBoxAndWhiskers;

        /// <summary>
        /// The array passed in is kept, not copied, and its negative entries are overwritten, so
        /// the caller's array changes too. Neither argument may be null.
        /// </summary>
        public clsBoxWPF(Theta.clsPoint2D[] maxPoints, List<string> categories)
        {
            this.maxPoints = maxPoints;
            this.minPoints = new Theta.clsPoint2D[this.maxPoints.Length];
            for (int i = 0; i < minPoints.Length; i++)
            {
                // A negative value becomes the bottom of its bar, and the top is clamped to zero.
                // For example, Y = -3 gives min (X, -3) and max (X, 0), while Y = 5 gives min (X,
                // 0) and max (X, 5).
                if(this.maxPoints[i].Y < 0)
                {
                    this.minPoints[i] = new Theta.clsPoint2D(this.maxPoints[i].X, this.maxPoints[i].Y);
                    this.maxPoints[i] = new Theta.clsPoint2D(this.maxPoints[i].X, 0);
                }
                else
                {
                    this.minPoints[i] = new Theta.clsPoint2D(this.maxPoints[i].X, 0);
                }
            }
            // The category list is kept as given, by reference.
            this.categories = categories;
        }


        #region properties
        public List<string> Categories
        {
            get { return categories; }
            set { categories = value; }
        }

        public bool UseErrorBars
        {
            get { return useErrorBars; }
            set { useErrorBars = value; }
        }

        public bool IsBoxAndWhiskers
        {
            get { return isBoxAndWhiskers; }
            set { isBoxAndWhiskers = value; }
        }

        public double[] Errors
        {
            get { return errors; }
            set { errors = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Theta.clsPoint2D[] MaxPoints
        {
            get { return maxPoints; }
            set { maxPoints = value; }
        }

        public Theta.clsPoint2D[] MinPoints
        {
            get { return minPoints; }
            set { minPoints = value; }
        }

        public Brush BoxColor
        {
            get { return boxColor; }
            set { boxColor = value; }
        }

        public Brush ForegroundColor
        {
            get { return foregroundColor; }
            set { foregroundColor = value; }
        }

        public double Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }

        public bool UseLines
        {
            get { return useLines; }
            set { useLines = value; }
        }
        #endregion 
    }
}
