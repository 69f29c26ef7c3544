/*
 * Derives plot axes from data. It scans curves, boxes, line segments or a vector field for their x
 * and y extremes and widens any zero-width range by one on each side. Most overloads then stretch
 * each range outward to whole multiples of a rounded tick step, and that step's decimal places
 * become the label precision. DetermineAxesType picks a quadrant layout from whether each range
 * crosses zero, UpdateAxes builds the two axis segments, and UpdateXTicks and UpdateYTicks space
 * ticks along them and format labels. The tick methods read the axis start points, so UpdateAxes
 * must run first, and the bound and tick-count setters rerun that chain in this order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Theta;

namespace ThetaWPF
{
    /**********************************************************************************************/

    public class clsAxes
    {
        /// <summary>
        /// Quadrant layout read by UpdateAxes. DetermineAxesType chooses it unless a constructor or
        /// the Type setter supplies it, and any later bound change overwrites it.
        /// </summary>
        AxesType type;

        /// <summary>
        /// Plot bounds in data units. After the rounding overloads they lie on multiples of the
        /// tick step, and both axis segments and all ticks are derived from them.
        /// </summary>
        double xmin;
        double xmax;
        double ymin;
        double ymax;

        /// <summary>
        /// Tick counts include both ends, so 7 ticks give 6 intervals. Field initializers run
        /// before any constructor body, so the range rounding in SetGlobalExtremum already sees
        /// these defaults.
        /// </summary>
        int xTickNum = 7;
        int yTickNum = 7;

        /// <summary>
        /// Rebuilt by UpdateAxes; the first end point of each segment is where tick generation
        /// starts.
        /// </summary>
        clsLineSegment2D xAxis;
        clsLineSegment2D yAxis;

        /// <summary>
        /// Tick positions in data coordinates, one per tick, replaced by new arrays on each update.
        /// </summary>
        clsPoint2D[] xTicks;
        clsPoint2D[] yTicks;

        /// <summary>
        /// Label strings that parallel the tick arrays, with the same length and order.
        /// </summary>
        string[] xLabels;
        string[] yLabels;

        string xAxisTitle;
        string yAxisTitle;

        int xLabelFrequency;
        int yLabelFrequency;

        /// <summary>
        /// Decimal places used in numeric labels. The rounding overloads overwrite them only when
        /// the chosen step has a fractional part, so a whole step leaves the previous value, which
        /// is 0 by default.
        /// </summary>
        int xSigFigs = 0;
        int ySigFigs = 0;

        double tickLabelHeight;
        double axisTitleHeight;

        bool axisLabelAtEnd;

        /// <summary>
        /// When true, UpdateYTicks writes multiples of π/4 instead of numbers, and YTickNum ignores
        /// new values.
        /// </summary>
        bool usePILabels;
        bool isReversedYAxis;
        /// <summary>
        /// DetermineAxesType can choose a layout other than OneQuadrant only for Linear.
        /// </summary>
        XYPlotType xyPlotType = XYPlotType.Linear;

        /**********************************************************************************************/

        public clsAxes(List<clsCurve> curves)
        {
            // Constructors share one order: fill the bounds, pick the layout from them, then let
            // HandleConstruction build axes and ticks. The layout cannot be chosen before the
            // bounds exist.
            SetGlobalExtremum(curves);
            AxesType tempType = DetermineAxesType();
            HandleConstruction(tempType);
        }

        /// <summary>
        /// Uses the caller's layout as given, without checking it against the signs of the data.
        /// </summary>
        public clsAxes(List<clsCurve> curves, AxesType axesType)
        {
            SetGlobalExtremum(curves);
            HandleConstruction(axesType);
        }

        public clsAxes(List<clsCurveWPF> curves)
        {
            // get extremum values
            SetGlobalExtremum(curves);
            // determine how many quadrants to display
            AxesType tempType = DetermineAxesType();
            HandleConstruction(tempType);
        }

        /// <summary>
        /// Segment bounds stay unrounded and the sig figs stay at 0, so labels show whole numbers
        /// unless XSigFigs or YSigFigs is set later.
        /// </summary>
        public clsAxes(List<clsLineSegment2D> rays)
        {
            SetGlobalExtremum(rays);

            AxesType tempType = DetermineAxesType();
            HandleConstruction(tempType);
        }

        /// <summary>
        /// Bounds come from the field's base points only, unrounded, and label precision comes from
        /// SuggestSigFigs.
        /// </summary>
        public clsAxes(clsVectorField vfield)
        {
            SetGlobalExtremum(vfield);

            AxesType tempType = DetermineAxesType();
            HandleConstruction(tempType);
        }

        /// <summary>
        /// The x range is 0 to the box count, so each box gets a one-unit slot; only y is fitted to
        /// data.
        /// </summary>
        public clsAxes ( List<clsBoxWPF> boxes )
        {
            SetGlobalExtremum(boxes);
            AxesType tempType = DetermineAxesType();
            HandleConstruction(tempType);
        }

        /// <summary>
        /// Resets label frequency and titles and stores the layout. It then rebuilds the axes
        /// before the ticks, because the tick methods read the new axis end points.
        /// </summary>
        void HandleConstruction(AxesType axestype)
        {            
            xLabelFrequency = 1;
            yLabelFrequency = 1;

            xAxisTitle = "";
            yAxisTitle = "";

            type = axestype;
            UpdateAxes();
            UpdateXTicks();
            UpdateYTicks();            
        }

        public XYPlotType XYplotType
        {
            get
            {
                return xyPlotType;
            }
            set
            {
                xyPlotType = value;
            }
        }

        public bool IsReversedYAxis
        {
            get
            {
                return isReversedYAxis;
            }
            set
            {
                isReversedYAxis = value;
            }
        }

        #region used for Y axis labelling only

        /// <summary>
        /// Setting true rounds the y bounds outward to multiples of π/2 and sets the y tick count
        /// so ticks fall every π/4. Setting false only clears the flag and leaves the bounds, count
        /// and existing labels as they were until the next UpdateYTicks.
        /// </summary>
        public bool UsePILabels
        {
            get
            {
                return usePILabels;
            }
            set
            {
                usePILabels = value;
                if (usePILabels)
                {
                    // The magnitude of ymin is truncated down to a multiple of π/2, raised one
                    // step if there is any remainder, and then given its sign back. For ymin = -1
                    // this goes 0, then π/2, then -π/2.
                    double tempMin = (int)(2 * Math.Abs(ymin) / Math.PI) * 0.5 * Math.PI;
                    if (Math.Abs(ymin) % (0.5 * Math.PI) != 0)
                        tempMin += 0.5 * Math.PI;
                    if (ymin < 0)
                        tempMin *= -1;

                    // Same treatment for ymax: 4 truncates to π (two halves of π), leaves a
                    // remainder of about 0.86, and so becomes 3π/2.
                    double tempMax = (int)(2 * Math.Abs(ymax) / Math.PI) * 0.5 * Math.PI;
                    if (Math.Abs(ymax) % (0.5 * Math.PI) != 0)
                        tempMax += 0.5 * Math.PI;
                    if (ymax < 0)
                        tempMax *= -1;

                    // Unless the rounded minimum is exactly 0, the range becomes symmetric about
                    // zero using the larger magnitude, so -1..4 turns into -3π/2..3π/2. A range
                    // starting at 0 keeps 0..tempMax.
                    double tempExtremum = Math.Max(Math.Abs(tempMin), Math.Abs(tempMax));

                    if (tempMin == 0)
                    {
                        ymin = tempMin;
                        ymax = tempMax;
                    }
                    else
                    {
                        ymin = -tempExtremum;
                        ymax = tempExtremum;
                    }

                    // Tick count for π/4 spacing: the span 3π divided by π/4 gives 12 intervals,
                    // so 13 ticks. Math.Round absorbs floating error in the division.
                    int steps = (int)Math.Round((ymax - ymin) / (0.25 * Math.PI)) + 1;
                    yTickNum = steps;

                    // The new bounds may now straddle zero, so the layout is recomputed before
                    // rebuilding.
                    type = DetermineAxesType();

                    UpdateAxes();
                    UpdateXTicks();
                    UpdateYTicks();
                }
            }
        }

        #endregion

        #region text display

        public bool AxisLabelAtEnd
        {
            get
            {
                return axisLabelAtEnd;
            }
            set
            {
                axisLabelAtEnd = value;
            }
        }

        public double AxisTitleHeight
        {
            get
            {
                return axisTitleHeight;
            }
            set
            {
                axisTitleHeight = value;
            }
        }

        public double TickLabelHeight
        {
            get
            {
                return tickLabelHeight;
            }
            set
            {
                tickLabelHeight = value;
            }
        }

        public int XLabelFrequency
        {
            get
            {
                return xLabelFrequency;
            }
            set
            {
                xLabelFrequency = value;
            }
        }

        public int YLabelFrequency
        {
            get
            {
                return yLabelFrequency;
            }
            set
            {
                yLabelFrequency = value;
            }
        }

        public int XSigFigs
        {
            get
            {
                return xSigFigs;
            }
            set
            {
                // Only labels depend on precision, but UpdateXTicks also rebuilds the tick
                // positions, with unchanged values.
                xSigFigs = value;
                UpdateXTicks();
            }
        }

        public int YSigFigs
        {
            get
            {
                return ySigFigs;
            }
            set
            {
                ySigFigs = value;
                UpdateYTicks();
            }
        }

        #endregion

        #region axes properties

        /// <summary>
        /// The setter stores the layout without rebuilding axes or ticks. It takes effect at the
        /// next UpdateAxes call, and any bound setter replaces it with DetermineAxesType's result.
        /// </summary>
        public AxesType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public string XAxisTitle
        {
            get
            {
                return xAxisTitle;
            }
            set
            {
                xAxisTitle = value;
            }
        }

        public string YAxisTitle
        {
            get
            {
                return yAxisTitle;
            }
            set
            {
                yAxisTitle = value;
            }
        }

        /// <summary>
        /// Labels and ticks set directly through these properties are overwritten the next time a
        /// setter reruns the update chain.
        /// </summary>
        public string[] XLabels
        {
            get
            {
                return xLabels;
            }
            set
            {
                xLabels = value;                
            }
        }

        public string[] YLabels
        {
            get
            {
                return yLabels;
            }
            set
            {
                yLabels = value;                
            }
        }

        public clsPoint2D[] XTicks
        {
            get
            {
                return xTicks;
            }
            set
            {
                xTicks = value;                
            }
        }

        /// <summary>
        /// A new count reruns axes and ticks but does not re-round the bounds, so ticks may no
        /// longer fall on round values.
        /// </summary>
        public int XTickNum
        {
            get
            {
                return xTickNum;
            }
            set
            {
                xTickNum = value;

                UpdateAxes();
                UpdateXTicks();
                UpdateYTicks();
            }
        }

        public int YTickNum
        {
            get
            {
                return yTickNum;
            }
            set
            {
                // if PI labelling, then steps will be calculated in axes construction. 
                if (!usePILabels)
                {
                    yTickNum = value;

                    UpdateAxes();
                    UpdateXTicks();
                    UpdateYTicks();
                }
            }
        }

        public clsPoint2D[] YTicks
        {
            get
            {
                return yTicks;
            }
            set
            {
                yTicks = value;                
            }
        }

        public clsLineSegment2D XAxis
        {
            get
            {
                return xAxis;
            }
            set
            {
                xAxis = value;
            }
        }

        public clsLineSegment2D YAxis
        {
            get
            {
                return yAxis;
            }
            set
            {
                yAxis = value;
            }
        }

        /// <summary>
        /// Bound setters also skip re-rounding. In Linear mode they recompute the layout, so moving
        /// XMin below zero can switch to a two- or four-quadrant layout.
        /// </summary>
        public double XMin
        {
            get
            {
                return xmin;
            }
            set
            {
                xmin = value;

                type = DetermineAxesType();

                UpdateAxes();
                UpdateXTicks();
                UpdateYTicks();
            }
        }

        public double XMax
        {
            get
            {
                return xmax;
            }
            set
            {
                xmax = value;

                type = DetermineAxesType();

                UpdateAxes();
                UpdateXTicks();
                UpdateYTicks();
            }
        }

        public double YMin
        {
            get
            {
                return ymin;
            }
            set
            {
                ymin = value;

                type = DetermineAxesType();

                UpdateAxes();
                UpdateXTicks();
                UpdateYTicks();
            }
        }

        public double YMax
        {
            get
            {
                return ymax;
            }
            set
            {
                ymax = value;

                type = DetermineAxesType();

                UpdateAxes();
                UpdateXTicks();
                UpdateYTicks();
            }
        }
        #endregion

        #region update methods

        /// <summary>
        /// Per-curve extremes of the x and y values are folded into global ones through
        /// clsExtremum, then widened and rounded. The axes and ticks built at the end use the
        /// field's default layout, because the constructor sets the layout afterwards;
        /// HandleConstruction then replaces them.
        /// </summary>
        void SetGlobalExtremum(List<clsCurve> curves)
        {
            int curvecount = curves.Count;

            clsExtremum[] arrayXextremum = new clsExtremum[curvecount];
            for (int i = 0; i < curvecount; i++)
            {
                arrayXextremum[i] = new clsExtremum(clsPoint2D.GetXValues(curves[i].Points));
            }

            clsExtremum xextremum = new clsExtremum(arrayXextremum);

            clsExtremum[] arrayYextremum = new clsExtremum[curvecount];
            for (int i = 0; i < curvecount; i++)
            {
                arrayYextremum[i] = new clsExtremum(clsPoint2D.GetYValues(curves[i].Points));
            }
            clsExtremum yextremum = new clsExtremum(arrayYextremum);

            xmin = xextremum.Min;
            xmax = xextremum.Max;

            ymin = yextremum.Min;
            ymax = yextremum.Max;

            // A zero-width range would feed Log10(0) below, so it is opened to ±1 around the
            // single value: all y at 3 gives 2..4.
            if (ymax == ymin)
            {
                ymax += 1;
                ymin -= 1;
            }

            if (xmax == xmin)
            {
                xmax += 1;
                xmin -= 1;
            }

            // round the range to whole tick steps
            double diff = xmax - xmin;
            // Raw step per interval: 0..10 with 7 ticks gives 10/6 ≈ 1.667.
            double rough = diff / (xTickNum - 1);
            // spot is the power of ten that scales rough into (1, 10]. Here ceil(log10 1.667) - 1
            // = 0, so relative stays 1.667, while a rough of 0.05 gives spot -2 and relative 5.
            double spot = Math.Ceiling(Math.Log10(rough)) - 1;
            double relative = rough / Math.Pow(10, spot);
            // RoundTo with 0.25 and the check after it keep the step a multiple of 0.25 in
            // relative units, raised when it came out below relative, e.g. 1.5 becomes 1.75.
            double dial = clsMath.RoundTo(relative, 0.25);
            if (dial < relative)
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            // Floor and Ceiling move the bounds outward to step multiples so the data stays
            // inside. With step 1.75, 0..10 becomes 0..10.5, which is 6 steps for 7 ticks.
            xmin = dial * Math.Floor(xmin / dial);
            xmax = dial * Math.Ceiling(xmax / dial);
            // Decimal places come from the step's invariant-culture text with trailing zeros
            // removed. "1.75" has two digits after the point, so xSigFigs becomes 2; a whole step
            // such as 2 has no point and leaves xSigFigs unchanged.
            string roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            int index = roundedStr.IndexOf(".");
            if (index >= 0)
                xSigFigs = (roundedStr.Length - 1) - index;
            
            diff = ymax - ymin;
            rough = diff / (yTickNum - 1);
            spot = Math.Ceiling(Math.Log10(rough)) - 1;
            relative = rough / Math.Pow(10, spot);
            dial = clsMath.RoundTo(relative, 0.25);
            if (dial < relative)
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            ymin = dial * Math.Floor(ymin / dial);
            ymax = dial * Math.Ceiling(ymax / dial);
            roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            index = roundedStr.IndexOf(".");
            if (index >= 0)
                ySigFigs = (roundedStr.Length - 1) - index;

            if (ymax == ymin)
            {
                ymax += 1;
                ymin -= 1;
            }

            if (xmax == xmin)
            {
                xmax += 1;
                xmin -= 1;
            }
            UpdateAxes();
            UpdateXTicks();
            UpdateYTicks();
        }

        /// <summary>
        /// Skips any point whose x or y is infinite or NaN, and widens y by each point's error when
        /// error bars are on. Unlike the private curve overload, it leaves rebuilding axes and
        /// ticks to the caller, such as the constructor through HandleConstruction.
        /// </summary>
        public void SetGlobalExtremum(List<clsCurveWPF> curves)
        {
            // Starting at the opposite infinities lets the first finite point set both bounds.
            xmin = Double.PositiveInfinity;
            xmax = Double.NegativeInfinity;
            ymin = Double.PositiveInfinity;
            ymax = Double.NegativeInfinity;

            for (int i = 0; i < curves.Count; i++)
            {
                for (int j = 0; j < curves[i].Points.Length; j++)
                {
                    if( !Double.IsInfinity(curves[i].Points[j].X) && !Double.IsNaN(curves[i].Points[j].X)
                        && !Double.IsInfinity(curves[i].Points[j].Y) && !Double.IsNaN(curves[i].Points[j].Y) )
                    {
                        if( curves[i].Points[j].X < xmin )
                            xmin = curves[i].Points[j].X;
                        if (curves[i].Points[j].X > xmax)
                            xmax = curves[i].Points[j].X;

                        // YErrors is indexed by point index, so it must be at least as long as
                        // Points. The bounds then become y − error and y + error.
                        if ( curves[i].UseErrorBars && curves[i].YErrors != null )
                        {
                            if (curves[i].Points[j].Y - curves[i].YErrors[j] < ymin)
                                ymin = curves[i].Points[j].Y - curves[i].YErrors[j];
                            if (curves[i].Points[j].Y + curves[i].YErrors[j] > ymax)
                                ymax = curves[i].Points[j].Y + curves[i].YErrors[j];
                        }
                        else
                        {
                            if( curves[i].Points[j].Y < ymin )
                                ymin = curves[i].Points[j].Y;
                            if (curves[i].Points[j].Y > ymax)
                                ymax = curves[i].Points[j].Y;
                        }
                    }
                }
            }

            // A tolerance rather than exact equality treats near-identical values as a flat range
            // too.
            if (ymax - ymin < 1E-15)
            {
                ymax += 1;
                ymin -= 1;
            }

            if (xmax - xmin < 1E-15)
            {
                xmax += 1;
                xmin -= 1;
            }

            // round the range to whole tick steps
            double diff = xmax - xmin;
            double rough = diff / (xTickNum - 1);
            double spot = Math.Ceiling(Math.Log10(rough)) - 1;
            double relative = rough / Math.Pow(10, spot);
            double dial = clsMath.RoundTo(relative, 0.25);
            if (dial < relative)
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            xmin = dial * Math.Floor(xmin / dial);
            xmax = dial * Math.Ceiling(xmax / dial);
            string roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            int index = roundedStr.IndexOf(".");
            if (index >= 0)
                xSigFigs = (roundedStr.Length - 1) - index;
            
            diff = ymax - ymin;
            rough = diff / (yTickNum - 1);
            spot = Math.Ceiling(Math.Log10(rough)) - 1;
            relative = rough / Math.Pow(10, spot);
            dial = clsMath.RoundTo(relative, 0.25);
            if (dial < relative)
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            ymin = dial * Math.Floor(ymin / dial);
            ymax = dial * Math.Ceiling(ymax / dial);
            roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            index = roundedStr.IndexOf(".");
            if (index >= 0)
                ySigFigs = (roundedStr.Length - 1) - index;            
        }

        /// <summary>
        /// x spans 0 to the box count and y covers each box's min and max points. Like the
        /// WPF-curve overload, it leaves rebuilding to the caller.
        /// </summary>
        public void SetGlobalExtremum ( List<clsBoxWPF> boxes )
        {
            xmin = 0;
            xmax = boxes.Count; // number of boxes to display
            ymin = Double.PositiveInfinity;
            ymax = Double.NegativeInfinity;

            for( int i = 0; i < boxes.Count; i++ )
            {
                for( int j = 0; j < boxes[i].MaxPoints.Length; j++ )
                {
                    // With error bars on a box that is not box-and-whiskers, the lower bound takes
                    // the smaller of max − error and the min point, and the upper bound takes max
                    // + error. MinPoints and Errors are indexed by the MaxPoints index, so they
                    // need at least its length.
                    if( boxes[i].UseErrorBars && boxes[i].Errors != null && !boxes[i].IsBoxAndWhiskers )
                    {
                        if( boxes[i].MaxPoints[j].Y - boxes[i].Errors[j] < ymin )   // error is equal for min, max
                            ymin = boxes[i].MaxPoints[j].Y - boxes[i].Errors[j];
                        if( boxes[i].MinPoints[j].Y < ymin )
                            ymin = boxes[i].MinPoints[j].Y;
                        if( boxes[i].MaxPoints[j].Y + boxes[i].Errors[j] > ymax )   // error is equal for min, max
                            ymax = boxes[i].MaxPoints[j].Y + boxes[i].Errors[j];
                    }

                    else
                    {
                        if( boxes[i].MinPoints[j].Y < ymin )
                            ymin = boxes[i].MinPoints[j].Y;
                        if( boxes[i].MaxPoints[j].Y > ymax )
                            ymax = boxes[i].MaxPoints[j].Y;
                    }
                }
            }

            if( ymax == ymin )
            {
                ymax += 1;
                ymin -= 1;
            }

            // With no boxes, x is 0..0, and this opens it to -1..1.
            if( xmax == xmin )
            {
                xmax += 1;
                xmin -= 1;
            }

            #region round the range to whole tick steps
            
            // Same step rounding as the other overloads. With 3 boxes and 7 ticks, rough is 0.5,
            // spot -1 and relative 5, giving a step of 0.5, so x stays 0..3 with one decimal
            // place.
            double diff = xmax - xmin;
            double rough = diff / (xTickNum - 1);
            double spot = Math.Ceiling(Math.Log10(rough)) - 1;
            double relative = rough / Math.Pow(10, spot);
            double dial = clsMath.RoundTo(relative, 0.25);
            if( dial < relative )
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            xmin = dial * Math.Floor(xmin / dial);
            xmax = dial * Math.Ceiling(xmax / dial);
            string roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            int index = roundedStr.IndexOf(".");
            if( index >= 0 )
                xSigFigs = (roundedStr.Length - 1) - index;
            
            diff = ymax - ymin;
            rough = diff / (yTickNum - 1);
            spot = Math.Ceiling(Math.Log10(rough)) - 1;
            relative = rough / Math.Pow(10, spot);
            dial = clsMath.RoundTo(relative, 0.25);
            if( dial < relative )
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            ymin = dial * Math.Floor(ymin / dial);
            ymax = dial * Math.Ceiling(ymax / dial);
            roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            index = roundedStr.IndexOf(".");
            if( index >= 0 )
                ySigFigs = (roundedStr.Length - 1) - index;            
            #endregion
        }

        /// <summary>
        /// Reads both end points of each segment, with no rounding. It starts from the first
        /// segment, so the list must not be empty.
        /// </summary>
        void SetGlobalExtremum(List<clsLineSegment2D> rays)
        {
            int raycount = rays.Count;

            xmin = rays[0].EndPoints[0].X;
            xmax = rays[0].EndPoints[0].X;
            ymin = rays[0].EndPoints[0].Y;
            ymax = rays[0].EndPoints[0].Y;

            for (int i = 0; i < raycount; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if( rays[i].EndPoints[j].X < xmin )
                        xmin = rays[i].EndPoints[j].X;
                    if( rays[i].EndPoints[j].X > xmax )
                        xmax = rays[i].EndPoints[j].X;
                    if( rays[i].EndPoints[j].Y < ymin )
                        ymin = rays[i].EndPoints[j].Y;
                    if( rays[i].EndPoints[j].Y > ymax )
                        ymax = rays[i].EndPoints[j].Y;
                }
            }

            if( ymax == ymin )
            {
                ymax += 1;
                ymin -= 1;
            }

            if( xmax == xmin )
            {
                xmax += 1;
                xmin -= 1;
            }
        }

        /// <summary>
        /// Uses base points only, so arrow lengths do not widen the bounds. With no base points,
        /// the bounds keep whatever they held (0 for a new instance) and only the precision is
        /// computed.
        /// </summary>
        void SetGlobalExtremum(clsVectorField vfield)
        {
            int pointcount = vfield.BasePoints.Count;
            if( pointcount > 0 )
            {
                xmin = vfield.BasePoints[0].X;
                xmax = vfield.BasePoints[0].X;
                ymin = vfield.BasePoints[0].Y;
                ymax = vfield.BasePoints[0].Y;

                for (int i = 0; i < pointcount; i++)
                {
                    if( vfield.BasePoints[i].X < xmin )
                        xmin = vfield.BasePoints[i].X;
                    if( vfield.BasePoints[i].X > xmax )
                        xmax = vfield.BasePoints[i].X;
                    if( vfield.BasePoints[i].Y < ymin )
                        ymin = vfield.BasePoints[i].Y;
                    if( vfield.BasePoints[i].Y > ymax )
                        ymax = vfield.BasePoints[i].Y;
                }

                if (ymax == ymin)
                {
                    ymax += 1;
                    ymin -= 1;
                }

                if (xmax == xmin)
                {
                    xmax += 1;
                    xmin -= 1;
                }
            }
            // SuggestSigFigs rounds the step the same way the range rounding does, but the bounds
            // themselves stay unrounded.
            xSigFigs = SuggestSigFigs(xmin, xmax, xTickNum);
            ySigFigs = SuggestSigFigs(ymin, ymax, yTickNum);
        }

        /// <summary>
        /// Ticks are spaced evenly from the x axis's first end point, whose X is xmin in every
        /// layout, at the axis height (ymin or 0). Each label is the tick's x value.
        /// </summary>
        void UpdateXTicks()
        {
            // With 0..10.5 and 7 ticks, delta is 1.75.
            double delta = (xmax - xmin) / (xTickNum - 1);
            xTicks = new clsPoint2D[xTickNum];

            for (int i = 0; i < xTickNum; i++)
            {
                xTicks[i] = new clsPoint2D(xAxis.EndPoints[0].X + i * delta, xAxis.EndPoints[0].Y);
            }
            
            xLabels = new string[xTickNum];

            // Labels are fixed-point with xSigFigs decimals, switching to exponential when the x
            // range is under 0.1, so "F2" gives "1.75". No format provider is passed, so the
            // current culture applies.
            string valueFormat = "F";
            if (xmax - xmin < 0.1)
                valueFormat = "E";
            valueFormat += xSigFigs.ToString();

            for (int i = 0; i < xTickNum; i++)
            {
                xLabels[i] = xTicks[i].X.ToString(valueFormat);
            }
        }

        /// <summary>
        /// Mirrors UpdateXTicks along the y axis's first end point, whose X is xmin or 0, and adds
        /// a branch for π labels.
        /// </summary>
        void UpdateYTicks()
        {
            double delta = (ymax - ymin) / (yTickNum - 1);
            yTicks = new clsPoint2D[yTickNum];

            for (int i = 0; i < yTickNum; i++)
            {
                yTicks[i] = new clsPoint2D(yAxis.EndPoints[0].X, yAxis.EndPoints[0].Y + i * delta);
            }
            
            yLabels = new string[yTickNum];

            if (usePILabels)
            {
                // In π mode the step is π/4, so dividing the bounds by it gives integer multiples.
                // For -3π/2..3π/2 that is -6..6, which fills indices 0..12 and matches the 13
                // ticks set by UsePILabels.
                double steps = (ymax - ymin) / (yTickNum - 1);
                int minNum = (int)Math.Round(ymin / steps);
                int maxNum = (int)Math.Round(ymax / steps);
                // change to k*PI/4 labels
                for (int i = minNum; i <= maxNum; i++)
                {
                    // Label k shows k/4 of π using the fraction's reduced parts, with the pi
                    // symbol from clsSpecialCharacters. A numerator of ±1 drops the digit and a
                    // denominator of 1 drops the "/", so if 2/4 reduces to 1/2, the label reads as
                    // the symbol followed by " / 2".
                    clsFraction fraction = new clsFraction(i, 4);
                    string numer = fraction.ReduceNumerator.ToString();
                    string denom = fraction.ReduceDenominator.ToString();
                    if (fraction.ReduceNumerator == 1)
                    {
                        if (fraction.ReduceDenominator == 1)
                            yLabels[i - minNum] = string.Format("{0}", clsSpecialCharacters.Get(GreekLetter.pi));
                        else
                            yLabels[i - minNum] = string.Format("{0} / {1}", clsSpecialCharacters.Get(GreekLetter.pi), denom);

                    }
                    else if (fraction.ReduceNumerator == -1)
                    {
                        if (fraction.ReduceDenominator == 1)
                            yLabels[i - minNum] = string.Format("-{0}", clsSpecialCharacters.Get(GreekLetter.pi));
                        else
                            yLabels[i - minNum] = string.Format("-{0} / {1}", clsSpecialCharacters.Get(GreekLetter.pi), denom);
                    }
                    else if (fraction.ReduceNumerator == 0)
                    {
                        yLabels[i - minNum] = "0";
                    }
                    else
                    {
                        if (fraction.ReduceDenominator == 1)
                            yLabels[i - minNum] = string.Format("{0}{1}", numer, clsSpecialCharacters.Get(GreekLetter.pi));
                        else
                            yLabels[i - minNum] = string.Format("{0}{1} / {2}", numer, clsSpecialCharacters.Get(GreekLetter.pi), denom);
                    }
                }
            }
            else
            {
                // The threshold here is 0.01, against 0.1 for x, so y switches to exponential
                // notation only on narrower ranges.
                string valueFormat = "F";
                if (ymax - ymin < 0.01)
                    valueFormat = "E";
                valueFormat += ySigFigs.ToString();

                for (int i = 0; i < yTickNum; i++)
                {
                    yLabels[i] = yTicks[i].Y.ToString(valueFormat);
                }
            }
        }

        /// <summary>
        /// Builds both axes from the current bounds. Layouts that place an axis at 0 run it through
        /// the origin; otherwise the x axis runs along ymin and the y axis along xmin. The
        /// two-point array is refilled for the second segment.
        /// </summary>
        void UpdateAxes()
        {
            clsPoint2D[] arrayPoints = new clsPoint2D[2];

            switch (type)
            {
                case AxesType.OneQuadrant:
                    {
                        arrayPoints[0] = new clsPoint2D(xmin, ymin);
                        arrayPoints[1] = new clsPoint2D(xmax, ymin);
                        xAxis = new clsLineSegment2D(arrayPoints);

                        arrayPoints[0] = new clsPoint2D(xmin, ymin);
                        arrayPoints[1] = new clsPoint2D(xmin, ymax);
                        yAxis = new clsLineSegment2D(arrayPoints);
                        break;
                    }
                case AxesType.TwoQuadrantHorizontal:
                    {
                        arrayPoints[0] = new clsPoint2D(xmin, ymin);
                        arrayPoints[1] = new clsPoint2D(xmax, ymin);
                        xAxis = new clsLineSegment2D(arrayPoints);

                        // Only x crosses zero here, so the y axis stands at x = 0 while the x axis
                        // stays along the bottom.
                        arrayPoints[0] = new clsPoint2D(0, ymin);
                        arrayPoints[1] = new clsPoint2D(0, ymax);
                        yAxis = new clsLineSegment2D(arrayPoints);
                        break;
                    }
                case AxesType.TwoQuadrantVertical:
                    {
                        arrayPoints[0] = new clsPoint2D(xmin, 0);
                        arrayPoints[1] = new clsPoint2D(xmax, 0);
                        xAxis = new clsLineSegment2D(arrayPoints);

                        arrayPoints[0] = new clsPoint2D(xmin, ymin);
                        arrayPoints[1] = new clsPoint2D(xmin, ymax);
                        yAxis = new clsLineSegment2D(arrayPoints);
                        break;
                    }
                case AxesType.FourQuandrant:
                    {
                        arrayPoints[0] = new clsPoint2D(xmin, 0);
                        arrayPoints[1] = new clsPoint2D(xmax, 0);
                        xAxis = new clsLineSegment2D(arrayPoints);

                        arrayPoints[0] = new clsPoint2D(0, ymin);
                        arrayPoints[1] = new clsPoint2D(0, ymax);
                        yAxis = new clsLineSegment2D(arrayPoints);
                        break;
                    }
            }
        }

        /// <summary>
        /// A range counts as crossing zero when min &lt; 0 and max &gt;= 0, so -2..0 crosses and
        /// 0..5 does not. For example, x -1..3 with y 2..8 gives TwoQuadrantHorizontal. The local
        /// variable hides the field, so the field changes only where callers assign the result.
        /// </summary>
        AxesType DetermineAxesType()
        {
            AxesType type = AxesType.OneQuadrant;
            if (XYplotType == XYPlotType.Linear)
            {
                if (xmin < 0 && xmax >= 0)
                {
                    if (ymin < 0 && ymax >= 0)
                    {
                        type = AxesType.FourQuandrant;
                    }
                    else
                    {
                        type = AxesType.TwoQuadrantHorizontal;
                    }
                }
                else
                {
                    if (ymin < 0 && ymax >= 0)
                    {
                        type = AxesType.TwoQuadrantVertical;
                    }
                    else
                    {
                        type = AxesType.OneQuadrant;
                    }
                }                
            }            

            return type;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Shorter form that always rounds the step.
        /// </summary>
        public static int SuggestSigFigs(double minVal, double maxVal, int nTicks) 
        {
            return SuggestSigFigs(minVal, maxVal, nTicks, true);
        }

        /// <summary>
        /// Suggest significant figures.
        /// </summary>
        /// <param name="minVal">Minimum value.</param>
        /// <param name="maxVal">Maximum value.</param>
        /// <param name="nTicks">Number of ticks to be displayed.</param>
        /// <param name="roundRange">Round range or not.</param>
        public static int SuggestSigFigs(double minVal, double maxVal, int nTicks, bool roundRange)
        {
            // A local variable unrelated to the field of the same name; it stays 0 when the step
            // text has no decimal point.
            int xSigFigs = 0;
            
            double diff = maxVal - minVal;
            double rough = diff / (nTicks - 1);
            double spot = Math.Ceiling(Math.Log10(rough))-1;    
            double relative = rough / Math.Pow(10, spot);
            // Without roundRange the raw step is kept. For 0..1 with 7 ticks that is 0.1666…,
            // whose full text yields a long decimal count, while rounding gives 0.175 and 3.
            double dial = relative;
            if( roundRange )
            {
                dial = clsMath.RoundTo(relative, 0.25);
                if( dial < relative )
                    dial += 0.25;
            }

            dial = dial * Math.Pow(10, spot);            
            string roundedStr = clsStringMethods.RemoveTrailingZerosAndDecimal(dial.ToString(CultureInfo.InvariantCulture));
            int index = roundedStr.IndexOf(".");
            if( index >= 0 )
                xSigFigs = (roundedStr.Length - 1) - index;

            return xSigFigs;
        }

        /// <summary>
        /// Returns the outward-rounded bounds [low, high] using the same step as the range
        /// rounding, without storing anything. For 0..10 with 7 ticks it returns [0, 10.5].
        /// </summary>
        public static double[] SuggestEndPoints(double minVal, double maxVal, int nTicks)
        {
            double[] endpoints = new double[2];

            double diff = maxVal - minVal;
            double rough = diff / (nTicks - 1);
            double spot = Math.Ceiling(Math.Log10(rough))-1;
            double relative = rough / Math.Pow(10, spot);
            double dial = clsMath.RoundTo(relative, 0.25);
            if( dial < relative )
                dial += 0.25;
            dial = dial * Math.Pow(10, spot);
            endpoints[0] = dial * Math.Floor(minVal / dial);
            endpoints[1] = dial * Math.Ceiling(maxVal / dial);
            
            return endpoints;
        }
        #endregion
    }
    /**********************************************************************************************/
}
