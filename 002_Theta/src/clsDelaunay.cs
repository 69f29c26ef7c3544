using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Theta
{
    /// <summary>
    /// A Triangle mesh superimposed on a data set for triangle-based interpolation
    /// </summary>
    public class clsDelaunay
    {
        /// <summary>
        /// Stores the original point set, sorted in ascending order by X data
        /// </summary>
        private clsPoint3D[] sortedPoints;
        /// <summary>
        /// has the initial values that vertices of squares will be set as the vertices of 2
        /// initial triangles in Triangles, which will act as Super-Triangles until Triangulation
        /// is completed. 
        /// </summary>
        private clsTriangle[] superTriangles;
        /// <summary>
        /// The sequence of triangle vertices ordered by minimum interior angle
        /// </summary>
        private System.Collections.Generic.List<clsTriangle> triangles;
        /// <summary>
        /// A sequence of line segments betwen each pair of vertices of the triangle mesh
        /// </summary>
        private System.Collections.Generic.List<clsLineSegment2D> delaunayEdges;
        /// <summary>
        /// A sequence of points being the centers of the circumcircles of the triangles in Triangles
        /// </summary>
        private System.Collections.Generic.List<clsPoint2D> delaunayCenters;
        /// <summary>
        /// A sequence of line segments between each center of each circum circle of each
        /// triangle.  
        /// </summary>
        private System.Collections.Generic.List<clsLineSegment2D> voronoiEdges;
        /// <summary>
        /// The ranges of the X and Y values of the input points.
        /// </summary>
        private clsExtremum xRange;
        private clsExtremum yRange;
        /// <summary>
        /// constructor for the Delaunay tesselation using 2D points.
        /// </summary>
        /// <param name="pts"></param>
        public clsDelaunay(clsPoint2D[] pts)
        {
            // 2D input gets Z = 0 for every point, so interpolation over this mesh returns 0
            // inside the hull.
            int length = pts.Length;
            clsPoint3D[] pts3D = new clsPoint3D[length];
            for (int i = 0; i < length; i++)
            {
                pts3D[i] = new clsPoint3D(pts[i].X, pts[i].Y, 0);
            }

            // The ranges are computed before construction because both the super triangle and the
            // outer Voronoi rays are sized from them.
            xRange = new clsExtremum(clsPoint2D.GetXValues(pts));
            yRange = new clsExtremum(clsPoint2D.GetYValues(pts));

            HandleDelaunayConstruction(pts3D, xRange, yRange);
        }
        /// <summary>
        /// Constructor for the Delaunay tesselation using 3D points
        /// </summary>
        /// <param name="points3D"></param>
        public clsDelaunay(clsPoint3D[] points3D)
        {
            xRange = new clsExtremum(clsPoint3D.GetXValues(points3D));
            yRange = new clsExtremum(clsPoint3D.GetYValues(points3D));
            HandleDelaunayConstruction(points3D, xRange, yRange);
        }
        /// <summary>
        /// Constructor for the Delaunay tesselation using 3D points
        /// </summary>
        /// <param name="points"></param>
        public clsDelaunay(System.Collections.Generic.List<clsPoint3D> points)
        {
            int length = points.Count;

            clsPoint3D[] points3D = new clsPoint3D[length];
            for (int i = 0; i < length; i++)
            {
                points3D[i] = new clsPoint3D(points[i].X, points[i].Y, points[i].Z);
            }

            xRange = new clsExtremum(clsPoint3D.GetXValues(points3D));
            yRange = new clsExtremum(clsPoint3D.GetYValues(points3D));

            HandleDelaunayConstruction(points3D, xRange, yRange);
        }
        /// <summary>
        /// Handles the Delaunay construction initialization
        /// </summary>
        /// <param name="points3D"></param>
        /// <param name="xRange"></param>
        /// <param name="yRange"></param>
        private void HandleDelaunayConstruction(clsPoint3D[] points3D, clsExtremum xRange, clsExtremum yRange)
        {
            int length = points3D.Length;

            //Sorting the inpput points as a work around for supertriangles
            sortedPoints = new clsPoint3D[length]; //x ascending
            clsSorting sorting = new clsSorting();      // A temporary sorting object for sorting the input points by X ascending.
            // SortedIndices maps each rank to an index in the input array. The copies below are
            // made in ascending X order and do not alias the caller's points.
            sorting.QuickSort(clsPoint3D.GetXValues(points3D));

            for (int i = 0; i < length; i++)
            {
                sortedPoints[i] = new clsPoint3D(points3D[sorting.SortedIndices[i]].X, points3D[sorting.SortedIndices[i]].Y, points3D[sorting.SortedIndices[i]].Z);
            }

            //Triangulation
            triangles = new List<clsTriangle>();
            superTriangles = new clsTriangle[1];
            clsPoint2D[] verts = new clsPoint2D[3];

            // The super triangle must enclose every point. For x in 0..10 and y in 0..5: dx = 1000
            // and dxy = 500, giving vertices (-1000,-100), (1010,-100) and (500,950). If every
            // point has the same X, dx is 0 and the first two vertices share X with the third's
            // base.
            double dy = 100, dx, dxy;

            dx = 100 * (xRange.Max - xRange.Min);

            dxy = 100 * (yRange.Max - yRange.Min);

            verts[0] = new clsPoint2D(xRange.Min - dx, yRange.Min - dy);
            verts[1] = new clsPoint2D(xRange.Max + dx, yRange.Min - dy);
            verts[2] = new clsPoint2D(xRange.Min + 0.5 * dx, yRange.Min + 2 * dy + 1.5 * dxy); ;

            superTriangles[0] = new clsTriangle(verts);

            triangles.Add(superTriangles[0]);

            // The argument -1 means all sorted points are inserted.
            Triangulate(-1);
        }
        /// <summary>
        /// Gets the triangle sequence for the Delaynay Tesselation.
        /// </summary>
        public System.Collections.Generic.List<clsTriangle> Triangles { get { return triangles; } }
        /// <summary>
        /// Gets the line segment sequence for the Voronoi edge.
        /// </summary>
        public System.Collections.Generic.List<clsLineSegment2D> VoronoiEdges { get { return voronoiEdges; } }

        /// <summary>
        /// Handles the linear interpolation for a given 2D point using Delaynay on an existing 3D data set.  The Delaunay must be constructed prior to the call.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public double LinearInterpolate(clsPoint2D pt)
        {
            // Triangles are scanned in list order, so a point on a shared edge uses the first
            // triangle that contains it.
            for (int t = 0; t < triangles.Count; t++)
            {
                clsTriangle tri = triangles[t];
                if (tri.Contains(pt)) //Once the triangle has been found we must find the original data points using the triangle vertices for interpolation
                {
                    clsPoint3D[] interpPoints = new clsPoint3D[3];
                    // Vertices are matched to data by exact coordinate equality. This works
                    // because the triangle vertices are built from the same sortedPoints values.
                    int point = 0; //To assist in multiple triangles on a given data, do not repeat points.
                    for (int p = 0; p < sortedPoints.Length; p++) //Find the triangle vertices in the data set
                    {
                        if (tri.Vertices[0].X == sortedPoints[p].X && tri.Vertices[0].Y == sortedPoints[p].Y)
                        {
                            interpPoints[0] = sortedPoints[p];
                            point = point + 1;
                        }
                        if (tri.Vertices[1].X == sortedPoints[p].X && tri.Vertices[1].Y == sortedPoints[p].Y)
                        {
                            interpPoints[1] = sortedPoints[p];
                            point = point + 1;
                        }
                        if (tri.Vertices[2].X == sortedPoints[p].X && tri.Vertices[2].Y == sortedPoints[p].Y)
                        {
                            interpPoints[2] = sortedPoints[p];
                            point = point + 1;
                        }


                    }
                    //With the actual data points that contribute to the interpolated estimate (in vertex order) use linear interpolation
                    double A = interpPoints[0].Y * (interpPoints[1].Z - interpPoints[2].Z) + interpPoints[1].Y * (interpPoints[2].Z - interpPoints[0].Z) + interpPoints[2].Y * (interpPoints[0].Z - interpPoints[1].Z);
                    double B = interpPoints[0].Z * (interpPoints[1].X - interpPoints[2].X) + interpPoints[1].Z * (interpPoints[2].X - interpPoints[0].X) + interpPoints[2].Z * (interpPoints[0].X - interpPoints[1].X);
                    double C = interpPoints[0].X * (interpPoints[1].Y - interpPoints[2].Y) + interpPoints[1].X * (interpPoints[2].Y - interpPoints[0].Y) + interpPoints[2].X * (interpPoints[0].Y - interpPoints[1].Y);
                    double D = -1 * interpPoints[0].X * (interpPoints[1].Y * interpPoints[2].Z - interpPoints[2].Y * interpPoints[1].Z) - interpPoints[1].X * (interpPoints[2].Y * interpPoints[0].Z - interpPoints[0].Y * interpPoints[2].Z) - interpPoints[2].X * (interpPoints[0].Y * interpPoints[1].Z - interpPoints[1].Y * interpPoints[0].Z);
                    if (C == 0)
                    {
                        throw new SystemException("Invalid Vertices for interpolation");
                    }
                    // This solves the plane for z at pt. For example, with points (0,0,0), (1,0,1)
                    // and (0,1,2): C = 1, A = -1, B = -2, D = 0, so (0.5,0.5) gives 1.5.
                    return -1 / C * (A * pt.X + B * pt.Y + D);
                }
            }
            
            // NaN means pt lies in no remaining triangle, which is outside the hull of the input
            // points.
            return double.NaN;

        }
        /// <summary>
        /// Handles all components of the Delaunay Tessellation
        /// </summary>
        /// <param name="num"></param>
        private void Triangulate(int num)
        {
            if (num < 0)
                num = sortedPoints.Length;

            for (int i = 0; i < num; i++) // First step is to insert the vertices
            {
                AddVertex(i); // The step is simple: add each point, one at a time, and  
                // divide all triangles that surround the specific point
            }

            // Any triangle that touches a super-triangle vertex is removed. The i-- after RemoveAt
            // makes sure the element that shifted into slot i is also examined.
            for (int i = 0; i < triangles.Count; i++) // Step 2.
            {
                bool deleted = false;

                for (int j = 0; j < superTriangles.Length; j++) // Check for intersect  3, (only performed ...
                {
                    // if intersect condition is met)
                    for (int k = 0; k < 3; k++)
                        if (triangles[i].HasVertex(superTriangles[j].Vertices[k]))
                        {
                            deleted = true;
                        }
                }

                if (deleted)
                {
                    triangles.RemoveAt(i);
                    i--;
                }

                // Following is incase delunay triangles are cw rather than ccw
                //If points are counterclockwise, there is a chance frequently otherwise.
                else if (!triangles[i].IsCounterClockwise()) // check for counterclockwise
                {
                    // The replacement is inserted at the same index, so triangle order is
                    // preserved.
                    clsTriangle temp = clsTriangle.MakeCounterClockwise(triangles[i]);

                    triangles.RemoveAt(i);
                    triangles.Insert(i, temp);
                }
            } // Done with Step 2.

            // The following is in an effort to begin the investigation of Voronoi and or dual
            // triangulations.
            delaunayEdges = new List<clsLineSegment2D>();
            delaunayCenters = new List<clsPoint2D>();
            voronoiEdges = new List<clsLineSegment2D>();

            // Each edge is added together with its triangle's circumcenter, so the two lists stay
            // index-aligned.
            for (int i = 0; i < triangles.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    delaunayEdges.Add(triangles[i].Edges[j]);
                    delaunayCenters.Add(triangles[i].CircumCircle.Center);
                }
            }

            // An edge appearing twice is shared by two triangles, and the Voronoi edge joins their
            // circumcenters. k is removed before i so that index i is still valid. Setting k =
            // Count ends the inner loop, and i-- re-examines the item that moved into slot i.
            for (int i = 0; i < delaunayEdges.Count - 1; i++)
            {
                for (int k = i + 1; k < delaunayEdges.Count; k++)
                {
                    if (clsGeometry.Match(delaunayEdges[i], delaunayEdges[k]))
                    {
                        clsPoint2D[] pts = new clsPoint2D[2];
                        pts[0] = new clsPoint2D(delaunayCenters[i].X, delaunayCenters[i].Y);
                        pts[1] = new clsPoint2D(delaunayCenters[k].X, delaunayCenters[k].Y);
                        voronoiEdges.Add(new clsLineSegment2D(pts));

                        delaunayEdges.RemoveAt(k);
                        delaunayCenters.RemoveAt(k);
                        delaunayEdges.RemoveAt(i);
                        delaunayCenters.RemoveAt(i);
                        i--;
                        k = delaunayEdges.Count;
                    }
                }

            }
            // The Voronoi Construction. 
            for (int i = 0; i < delaunayEdges.Count; i--, i++)
            {
                clsLine2D bisector = delaunayEdges[i].PerpendicularBisector();
                double yVal = 0, xVal = 0;
                double dX = xRange.Min + 0.5 * xRange.Range, dY = yRange.Min + 0.5 * yRange.Range;
               
                // The probe step is 1% of the smaller data span. It is used only to test which
                // direction leads away from the data center.
                double dXY = 0.01 * Math.Min(xRange.Range, yRange.Range);               

                // When the circumcenter and midpoint X differ, the bisector is not vertical and
                // YFromX can be used. A vertical bisector is handled in the else branch by
                // stepping in Y.
                if (delaunayCenters[i].X != delaunayEdges[i].MidPoint.X)
                {
                    double offsetValue = delaunayCenters[i].X + dXY;
                    double offsetYVal = bisector.YFromX(offsetValue);
                    // If a small step in +X moves away from the data center, the ray is extended a
                    // full X range that way; otherwise it goes the opposite way, so the ray points
                    // outward.
                    if (clsGeometry.Distance(new clsPoint2D(dX, dY), new clsPoint2D(offsetValue, offsetYVal)) > clsGeometry.Distance(delaunayCenters[i], new clsPoint2D(dX, dY)))
                    {
                        offsetValue = delaunayCenters[i].X + xRange.Range;
                    }
                    else
                    {
                        offsetValue = delaunayCenters[i].X - xRange.Range;
                    }


                    xVal = offsetValue;
                    yVal = bisector.YFromX(xVal);
                }
                else //Only in odd cases.  
                {
                    double offsetValue = delaunayCenters[i].Y + dXY;
                    double offsetXVal = delaunayCenters[i].X;
                    // This is the same outward test as above, but along Y for a vertical bisector.
                    if (clsGeometry.Distance(new clsPoint2D(dX, dY), new clsPoint2D(offsetXVal, offsetValue)) > clsGeometry.Distance(delaunayCenters[i], new clsPoint2D(dX, dY)))
                    {
                        offsetValue = delaunayCenters[i].Y + yRange.Range;
                    }
                    else
                    {
                        offsetValue = delaunayCenters[i].Y - yRange.Range;
                    }
                   
                    yVal = offsetValue;
                    xVal = delaunayCenters[i].X;
                }

                clsLineSegment2D vLine = new clsLineSegment2D(new clsPoint2D[] { new clsPoint2D(delaunayCenters[i].X, delaunayCenters[i].Y), new clsPoint2D(xVal, yVal) });
                voronoiEdges.Add(vLine);
                // Both lists are removed at the same index so they stay aligned.
                delaunayCenters.RemoveAt(i);
                delaunayEdges.RemoveAt(i);


            }
        }
        /// <summary>
        /// Adss a triangle at a given vertex.
        /// </summary>
        /// <param name="index"></param>
        private void AddVertex(int index)
        {
            List<clsLineSegment2D> edges = new List<clsLineSegment2D>();
            clsPoint2D pt = new clsPoint2D(sortedPoints[index].X, sortedPoints[index].Y);

            // Every triangle whose circumcircle contains the point, boundary included (d <= r), is
            // removed. Its edges are collected to form the cavity around the new point.
            for (int i = 0; i < triangles.Count; i++) //find each circum circle that the point falls into
            {  //ensures that the mesh is an average Delaunay mesh rather than optimal at a given vertex
                // which does reduce adjacent triangles
                double d = clsGeometry.Distance(pt, triangles[i].CircumCircle.Center);

                double r = triangles[i].CircumCircle.Radius;
                if (d <= r)
                {
                    for (int j = 0; j < 3; j++)//if it is then add each triangles edge to a list of edges and delete the triangle
                        edges.Add(triangles[i].Edges[j]);
                    //from the list
                    triangles.RemoveAt(i);
                    i--;
                }

            }

            // An edge shared by two removed triangles is interior to the cavity, so both copies
            // are dropped. k is removed before j to keep j valid, and j-- rechecks the shifted
            // slot.
            for (int j = 0; j < edges.Count - 1; j++) //delete all repeated edges
            {
                for (int k = j + 1; k < edges.Count; k++)
                {
                    if (clsGeometry.Match(edges[j], edges[k]))
                    {
                        edges.RemoveAt(k);
                        edges.RemoveAt(j);

                        j--;
                        k = edges.Count;

                    }
                }

            }

            for (int j = 0; j < edges.Count; j++)
            {                                       // Form each new triangle from the vertex and the edges
                // Each remaining edge is on the cavity boundary, and joining it to the new point
                // re-fills the cavity.
                clsTriangle temp = new clsTriangle(pt, edges[j]);   // remaining in the list.
                triangles.Add(temp);
            }
        }
    }
}
