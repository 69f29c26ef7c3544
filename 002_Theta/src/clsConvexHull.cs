using System;
using System.Collections.Generic;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Class clsConvexHull encapsolates the methods necessary to create the convex hull 
    /// of an arbitrary collection of points in two dimensions.  The convex hull is the 
    /// minimum-length convex polygon which contains all points.  An intuitive method for 
    /// visualizing the convex hull is to imagine an elastic band stretched around the 
    /// collection of points such that all points are within the band, but with the band 
    /// still in contact with the outermost points (see Wikipedia for more detailed information
    /// on the convex hull).
    /// 
    /// The algorithm implemented in this class is the convex hull algorithm by Andrew in 
    /// which the algorithm constructs both the upper and lower bounds of the convex hull 
    /// independently.
    /// </summary>
    public class clsConvexHull
    {
        private clsPoint2D[] points;
        private clsPoint2D[] hullPoints;

        public clsConvexHull(clsPoint2D[] pointCloud)
        {
            HandleConstruction(pointCloud);
        }

        public clsConvexHull(List<clsPoint2D> pointCloud)
        {
            int n = pointCloud.Count;
            clsPoint2D[] pts = new clsPoint2D[n];
            for (int i = 0; i < n; i++)
                pts[i] = new clsPoint2D(pointCloud[i].X, pointCloud[i].Y);

            HandleConstruction(pts);
        }

        // Handle the construction
        private void HandleConstruction(clsPoint2D[] pointCloud)
        {
            int n = pointCloud.Length;
            int count = 0;
            for (int i = 0; i < n; i++)
            {
                // Null entries and points with a NaN coordinate are dropped, and the first pass
                // sizes the array exactly. Excluding NaN also keeps Compare a consistent ordering
                // for the sort.
                if (pointCloud[i] != null && !Double.IsNaN(pointCloud[i].X) && !Double.IsNaN(pointCloud[i].Y))
                    count++;
            }
            this.points = new clsPoint2D[count];
            int ct = 0;
            for (int i = 0; i < n; i++)
            {
                if (pointCloud[i] != null && !Double.IsNaN(pointCloud[i].X) && !Double.IsNaN(pointCloud[i].Y))
                {
                    this.points[ct] = new clsPoint2D(pointCloud[i].X, pointCloud[i].Y);
                    ct++;
                }
            }
            // Create the convex hull using these calculations
            this.hullPoints = ConvexHull(this.points);
        }

        /// <summary>
        /// The points from which to find the convex hull
        /// </summary>
        public clsPoint2D[] Points
        {
            get { return this.points; }
        }

        /// <summary>
        /// The points on the convex hull itself
        /// </summary>
        public clsPoint2D[] HullPoints
        {
            get { return this.hullPoints; }
        }

        /// <summary>
        /// This function computes the minimum enclosing circle of the convex hull
        /// 
        /// To calculate the minimum enclosing circle, this algorithm accepts the orderd
        /// points of a convex hull and iteratively finds the point whose circle through its
        /// neighbours has the largest radius (and, on ties, the largest subtended angle).  If the
        /// subtended angle at that point is at most 90 degrees, the search stops; otherwise the
        /// point is discarded and the search is repeated.
        /// </summary>
        public clsCircle MinimumEnclosingCircle()
        {
            // A working list of the same point objects; removing entries here leaves HullPoints
            // intact. The scan relies on the hull being ordered around the outline.
            List<clsPoint2D> cpts = new List<clsPoint2D>();
            for (int i = 0; i < this.hullPoints.Length; i++) cpts.Add(this.hullPoints[i]);

            // This algorithm requires the ordered points of the convex hull, which this class has already calculated
            clsCircle min_EncloseCircle = null;
            // With fewer than two hull points the result is null.
            if (cpts.Count > 1)
            {
                bool bMinFound = false;
                do
                {
                    int p0 = 0;
                    // The first candidate is the triple that wraps round the end (last, 0, 1). The
                    // loop then takes each i with its neighbours, wrapping i+1 to 0.
                    double dMax = MECRadius(cpts, cpts.Count - 1, p0, p0 + 1);
                    double angMax = MECAngle(cpts, cpts.Count - 1, p0, p0 + 1);
                    for (int i = 1; i < cpts.Count; i++)
                    {
                        int j0 = i - 1;
                        int j1 = i;
                        int j2 = i + 1;
                        if (j2 >= cpts.Count) j2 = 0;
                        double del = MECRadius(cpts, j0, j1, j2);
                        double ang = MECAngle(cpts, j0, j1, j2);
                        // Equal radii are decided by the larger angle at the middle point.
                        if (del > dMax || del == dMax && ang > angMax)
                        {
                            p0 = i;
                            dMax = del;
                            angMax = ang;
                        }
                    }
                    int q0 = p0 - 1;
                    int q1 = p0;
                    int q2 = p0 + 1;
                    if (q0 < 0) q0 += cpts.Count;
                    if (q2 >= cpts.Count) q2 = 0;
                    // The search stops when the angle at the chosen point is at most 90°.
                    // Otherwise that point is dropped and the shorter list rescanned.
                    if (MECAngle(cpts, q0, q1, q2) <= Math.PI / 2.0)
                    {
                        bMinFound = true;
                        min_EncloseCircle = new clsCircle(cpts[q0].X, cpts[q0].Y, cpts[q1].X, cpts[q1].Y, cpts[q2].X, cpts[q2].Y);
                    }
                    else
                    {
                        cpts.RemoveAt(p0);
                    }
                }
                while (bMinFound == false);
                // Two or three remaining points give the circle through them; with more, the
                // circle found when the search stopped is kept.
                if (cpts.Count == 2) min_EncloseCircle = new clsCircle(cpts[0].X, cpts[0].Y, cpts[1].X, cpts[1].Y);
                if(cpts.Count == 3) min_EncloseCircle = new clsCircle(cpts[0].X, cpts[0].Y, cpts[1].X, cpts[1].Y, cpts[2].X, cpts[2].Y);
            }
            return min_EncloseCircle;
        }

        // This function computes the radius of a circle defined by the specified points
        private double MECRadius(List<clsPoint2D> cpts, int p0, int p1, int p2)
        {
            double x0 = cpts[p0].X;
            double y0 = cpts[p0].Y;
            double x1 = cpts[p1].X;
            double y1 = cpts[p1].Y;
            double x2 = cpts[p2].X;
            double y2 = cpts[p2].Y;
            clsCircle circle = new clsCircle(x0, y0, x1, y1, x2, y2);
            return circle.Radius;
        }

        // This function computes the angle between the lines joining the specified points
        private double MECAngle(List<clsPoint2D> cpts, int p0, int p1, int p2)
        {
            double x0 = cpts[p0].X;
            double y0 = cpts[p0].Y;
            double x1 = cpts[p1].X;
            double y1 = cpts[p1].Y;
            double x2 = cpts[p2].X;
            double y2 = cpts[p2].Y;
            clsLine2D line1 = new clsLine2D(x0, y0, x1, y1);
            clsLine2D line2 = new clsLine2D(x1, y1, x2, y2);
            // side_a lies opposite the middle point p1. By the law of cosines, a² ≤ b²+c² exactly
            // when the angle at p1 is at most 90°, and that decides whether the acute or the
            // obtuse angle is returned. For (0,1), (0,0), (1,0), a equals sqrt(b²+c²) = √2, so the
            // acute branch is taken.
            double side_a = Math.Sqrt((x0 - x2) * (x0 - x2) + (y0 - y2) * (y0 - y2));
            double side_b = Math.Sqrt((x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1));
            double side_c = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
            double side_bc = Math.Sqrt(side_b * side_b + side_c * side_c);
            double ang = 0;
            if (side_a <= side_bc)
            {
                ang = clsGeometry.AngleBetween(line1, line2, AngleType.acute);
            }
            else
            {
                ang = clsGeometry.AngleBetween(line1, line2, AngleType.obtuse);
            }
            return ang;
        }
        
        // This function returns the points on the convex hull of the specified points.
        private clsPoint2D[] ConvexHull(clsPoint2D[] pts)
        {
            // halves[0] is the chain that keeps only counter-clockwise turns, which is the lower
            // chain from left to right; halves[1] is the upper chain. The upper chain's interior
            // points are written backwards after the lower chain, so the hull runs
            // counter-clockwise from the leftmost point. The two end points are shared, hence n1 +
            // n2 - 2 entries.
            clsPoint2D[][] halves = ConvexHull_LU(pts);
            clsPoint2D[] lowerHalf = halves[0];
            clsPoint2D[] upperHalf = halves[1];
            int n1 = lowerHalf.Length;
            int n2 = upperHalf.Length;
            // No point, or a single one, is its own hull.
            if (n1 < 2) return lowerHalf;
            clsPoint2D[] hull = new clsPoint2D[n1 + n2 - 2];
            for (int i = 0; i < n1; i++)
            {
                hull[i] = new clsPoint2D(lowerHalf[i].X, lowerHalf[i].Y);
            }
            for (int i = 1; i < n2 - 1; i++)
            {
                hull[n1 + n2 - 2 - i] = new clsPoint2D(upperHalf[i].X, upperHalf[i].Y);
            }
            return hull;
        }

        // This function does the actual calc for the convex hull using the above algorithm
        private static clsPoint2D[][] ConvexHull_LU(clsPoint2D[] arr_pts)
        {
            List<clsPoint2D> lower_list = new List<clsPoint2D>();
            List<clsPoint2D> upper_list = new List<clsPoint2D>();
            List<clsPoint2D> points = new List<clsPoint2D>(arr_pts.Length);
            points.AddRange(arr_pts);
            points.Sort(Compare);
            // Points arrive in ascending x, then y. A zero Orientation also pops, so collinear and
            // duplicate points never stay on either chain.
            foreach (clsPoint2D p in points)
            {
                while (lower_list.Count > 1 && Orientation(At(lower_list, -2), At(lower_list, -1), p) <= 0) Pop(lower_list);
                lower_list.Add(p);
                while (upper_list.Count > 1 && Orientation(At(upper_list, -2), At(upper_list, -1), p) >= 0) Pop(upper_list);
                upper_list.Add(p);
            }
            return new clsPoint2D[][] { upper_list.ToArray(), lower_list.ToArray() };
        }

        /// <summary>
        /// The negated cross product of q-p and r-p: negative for a counter-clockwise turn,
        /// positive for clockwise, zero for collinear. For (0,0), (1,0), (1,1) it gives -1.
        /// </summary>
        private static double Orientation(clsPoint2D p, clsPoint2D q, clsPoint2D r)
        {
            return (q.Y - p.Y) * (r.X - p.X) - (q.X - p.X) * (r.Y - p.Y);
        }

        private static void Pop<T>(List<T> l)
        {
            int count = l.Count;
            l.RemoveAt(count - 1);
        }

        /// <summary>
        /// A negative index counts from the end: -1 is the last element, -2 the one before.
        /// </summary>
        private static T At<T>(List<T> l, int index)
        {
            int count = l.Count;
            if (index < 0)
                return l[count + index];
            else
                return l[index];
        }

        /// <summary>
        /// Orders by x, then by y; identical points compare equal.
        /// </summary>
        private static int Compare(clsPoint2D a, clsPoint2D b)
        {
            if (a.X < b.X)
                return -1;
            else if (a.X == b.X)
            {
                if (a.Y < b.Y)
                    return -1;
                else if (a.Y == b.Y)
                    return 0;
            }
            return 1;
        }
    }
}
