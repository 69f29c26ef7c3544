/*
 * An axis-aligned rectangle stored as its upper-left corner, width and height, with y growing
 * downward as the corner properties show. It can test whether an integer point lies inside.
 */
namespace Theta
{
    public class clsRect {
        private clsPoint2D upperLeft;
        private double width;
        private double height;

        public clsRect(clsPoint2D upperLeft, double width, double height) {
            // The corner is copied into a new point, so later changes to the caller's point do not
            // move the rectangle.
            this.upperLeft = new clsPoint2D(upperLeft.X, upperLeft.Y);
            this.width = width;
            this.height = height;
        }

        public clsPoint2D UpperLeft {
            get { return this.upperLeft; }
            set { this.upperLeft = value; }
        }

        public clsPoint2D LowerLeft {
            get { return new clsPoint2D(this.upperLeft.X, this.upperLeft.Y + this.height); }
        }

        public clsPoint2D UpperRight {
            get { return new clsPoint2D(this.upperLeft.X + this.width, this.upperLeft.Y); }
        }

        public clsPoint2D LowerRight {
            get { return new clsPoint2D(this.upperLeft.X + this.width, this.upperLeft.Y + this.height); }
        }

        public double Width {
            get { return this.width; }
            set { this.width = value; }
        }

        public double Height {
            get { return this.height; }
            set { this.height = value; }
        }

        /// <summary>
        /// Edges count as inside: with upper-left (0, 0), width 10 and height 5, both (0, 0) and
        /// (10, 5) are inside and (11, 5) is not.
        /// </summary>
        public bool IsInside(int i, int j) {
            if (i >= this.upperLeft.X && i <= this.upperLeft.X + this.width && j >= this.UpperLeft.Y && j <= this.upperLeft.Y + this.height) {
                return true;
            }
            return false;
        }
    }
}
