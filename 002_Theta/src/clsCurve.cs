/*
 * Holds one plotted data series: its points, a name, line and symbol flags, a chart type and a
 * color that is either a named choice or a custom RGB value. Setting Type rewrites the line and
 * symbol flags, and Color and RGBColor keep each other in step, so the order in which these are
 * set decides the final state.
 */
using System;
using System.Collections.Generic;

namespace Theta  
{
    public class clsCurve {
        private String name;
        private Boolean useSymbol;
        private Boolean useLine;

        private CurveColor color;
        private clsPoint2D[] points;
        private clsRGB rgbColor;

        private CurveType type;

        /// <summary>
        /// Copies each point into a new clsPoint2D, so later changes to the points in the list do
        /// not reach the curve.
        /// </summary>
        public clsCurve(List<clsPoint2D> data) {
            clsPoint2D[] points = new clsPoint2D[data.Count];
            for (int i = 0; i < data.Count; i++)
                points[i] = new clsPoint2D(data[i].X, data[i].Y);
            HandleConstruction(points);
        }
        /// <summary>
        /// Stores the given array itself, so changes to its elements show through Points.
        /// </summary>
        public clsCurve(clsPoint2D[] data)
        {
            HandleConstruction(data); 
        }

        /// <summary>
        /// Defaults: symbols and lines on, an empty name, CurveColor.Default, and an RGB of black
        /// even though the color is not Custom.
        /// </summary>
        private void HandleConstruction(clsPoint2D[] data) {
            this.useSymbol = true;
            this.useLine = true;
            this.name = "";
            this.color = CurveColor.Default;
            this.rgbColor = new clsRGB(0, 0, 0);
            this.points = data;
        }

        public CurveType Type {
            get { return type; }
            set {
                this.type = value;
                // barVertical turns both flags off, scatter keeps only symbols, and xyLine turns
                // both on; any other type leaves the flags as they were.
                switch (this.type) {
                    case CurveType.barVertical:                       
                        this.useLine = false;
                        this.useSymbol = false;
                        break;
                    case CurveType.scatter:                        
                        this.useLine = false;
                        this.useSymbol = true;
                        break;
                    case CurveType.xyLine:                        
                        this.useLine = true;
                        this.useSymbol = true;
                        break;
                }
            }
        }

        public Boolean UseSymbol {
            get { return useSymbol; }
            set { useSymbol = value; }
        }

        public Boolean UseLine
        {
            get { return useLine; }
            set { useLine = value; }
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public CurveColor Color
        {
            get { return color; }
            set
            {
                color = value;
                // Choosing Custom resets the RGB value to black and discards any RGB set before;
                // any other choice clears it to null.
                if (color == CurveColor.Custom)
                {
                    Byte temp = new Byte();
                    temp = 0;
                    rgbColor = new clsRGB(temp, temp, temp);
                }
                else
                    rgbColor = null;
            }
        }

        public clsRGB RGBColor
        {
            get { return rgbColor; }
            set
            {
                rgbColor = value;
                // Assigning an RGB value always switches the color to Custom, even when the value
                // is null.
                color = CurveColor.Custom;
            }
        }

        public clsPoint2D[] Points {
            get { return points; }
            set { points = value; }
        }
    }
}
