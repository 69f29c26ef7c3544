namespace Theta
{
    /// <summary>This class represents a rectangle in X,Y space. It tracks the boundaries of the rectangle
    /// in addition to its area.</summary>
    public class clsRectangle
    {
        /// <summary>Width of the rectangle</summary>
        private double width;

        /// <summary>Height of the rectangle</summary>
        private double height;

        /// <summary>The rectangle defined by X,Y points</summary>
        private clsPoint2D[] points;

        #region Constructors

        /// <summary>Constructor that accepts an array of points</summary>
        /// <param name="corners">A 2D array of X,Y points that defines the corners of the rectangle.</param>
        public clsRectangle(clsPoint2D[] corners)
        {
            double[] xValues = new double[4];
            double[] yValues = new double[4];

            // Exactly four corners are read, and any order works, since only the min and max are
            // kept.
            for (int i = 0; i < 4; i++)
            {
                xValues[i] = corners[i].X;
                yValues[i] = corners[i].Y;
            }

            var xEx = new clsExtremum(xValues);
            var yEx = new clsExtremum(yValues);

            width = xEx.Max - xEx.Min;
            height = yEx.Max - yEx.Min;

            points = new clsPoint2D[4];
            // The corners are rebuilt along the axes, so a tilted input becomes its bounding box.
            points[0] = new clsPoint2D(xEx.Min, yEx.Min);
            points[1] = new clsPoint2D(xEx.Min + width, yEx.Min);
            points[2] = new clsPoint2D(xEx.Min + width, yEx.Min + height);
            points[3] = new clsPoint2D(xEx.Min, yEx.Min + height);
        }

        /// <summary>Constructor that accepts the lower left boundary of the rectangle and its X and Y size.</summary>
        /// <param name="lowerLeft">The X,Y coordinates of the lower left boundary of the rectangle</param>
        /// <param name="xSize">The X size of the rectangle</param>
        /// <param name="ySize">The Y size of the rectangle</param>
        public clsRectangle(clsPoint2D lowerLeft, double xSize, double ySize)
        {
            // Negative sizes are not checked, so the corners would then not begin at the lower
            // left.
            width = xSize;
            height = ySize;

            points = new clsPoint2D[4];
            points[0] = new clsPoint2D(lowerLeft.X, lowerLeft.Y);
            points[1] = new clsPoint2D(lowerLeft.X + xSize, lowerLeft.Y);
            points[2] = new clsPoint2D(lowerLeft.X + xSize, lowerLeft.Y + ySize);
            points[3] = new clsPoint2D(lowerLeft.X, lowerLeft.Y + ySize);
        }

        #endregion

        #region Properties

        /// <summary>The rectangle's width</summary>
        public double Width
        {
            get { return width; }
        }

        /// <summary>The rectangle;s height</summary>
        public double Height
        {
            get { return height; }
        }

        /// <summary>Stores this rectangle's corner points (lower left, lower right, upper right, upper left)</summary>
        public clsPoint2D[] Points
        {
            get { return points; }
        }

        /// <summary>
        /// This is worked out from width and height on each call, not from the corner points.
        /// </summary>
        public double Area
        {
            get { return width * height; }
        }

        #endregion
    }
}
