using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Shapes;
using Theta;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;

namespace ThetaWPF
{
    /// <summary>
    /// Class to creates and draw a paraxial lens layout.
    /// 
    /// Programming note: This class is still under developement.  
    /// </summary>
    /// <ver>2</ver>
    public class clsParaxialLayout
    {
        private UserControl display;
        private clsOpticalSystem2 opticalSystem;
        private Line opticalAxis;
        private clsPoint2D[] boundingBox;
        private List<clsDrawingElement> drawElements;
        private double focalLength;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="focalLength">Focal length of the layout</param>
        public clsParaxialLayout(double focalLength)
        {
            this.focalLength = focalLength;
            drawElements = new List<clsDrawingElement>();
            CreateDisplay();
        }

        public UserControl Display
        {
            get { return display; }
        }

        /// <summary>
        /// Creates the user control display that is passed back
        /// </summary>
        private void CreateDisplay()
        {
            // Generate the rays to plot
            GetRaytrace();
            // The raytrace must exist before this call because the bounding box is built from it.
            // The box must also exist before the axis is built, since an axis for an infinite
            // object starts at boundingBox[0].X.
            GetBoundingBox();

            // Create the optical axis line
            opticalAxis = new Line();
            opticalAxis.Stroke = System.Windows.Media.Brushes.Black;
            opticalAxis.StrokeThickness = 1;

            // Find the first element
            int k = 0;
            // Counts the leading surfaces whose origin lies at infinite Z. The first surface with
            // a finite Z ends the count, so k is the index of the first surface that can be drawn.
            for (int i = 0; i < opticalSystem.Surfaces.Count; i++)
            {
                if (double.IsInfinity(opticalSystem.Surfaces[i].CoordSystem.Origin.Z))
                {
                    k++;
                }
                else
                {
                    // Setting i to Count stops the loop, so finite surfaces after the first one
                    // are never counted.
                    i = opticalSystem.Surfaces.Count;
                }
            }

            // Draw the optical axis
            // Set the axis length
            double axisLength = opticalSystem.GetThickness(k, opticalSystem.Surfaces.Count - 1);

            // If the total thickness is infinite, the end surface moves one step back at a time
            // until the length is finite. When j reaches Count - k the loop gives up, and the
            // length may still be infinite.
            int j = 2;
            while (double.IsInfinity(axisLength) && j < opticalSystem.Surfaces.Count - k)
            {
                axisLength = opticalSystem.GetThickness(k, opticalSystem.Surfaces.Count - j);
                j++;
            }

                // The axis starts at the vertex of the first finite surface and runs straight
                // along Z at that surface's Y.
                opticalAxis.X1 = opticalSystem.Surfaces[k].CoordSystem.Origin.Z;
                opticalAxis.Y1 = opticalSystem.Surfaces[k].CoordSystem.Origin.Y;
                opticalAxis.X2 = opticalAxis.X1 + axisLength;
                opticalAxis.Y2 = opticalAxis.Y1;

                Point[] axisPoints = new Point[2];
                axisPoints[0] = new Point(opticalSystem.Surfaces[k].CoordSystem.Origin.Z,
                                          opticalSystem.Surfaces[k].CoordSystem.Origin.Y);
                axisPoints[1] = new Point(opticalAxis.X1 + axisLength,
                                          opticalAxis.Y1);

                // With an infinite object distance there is no finite object point to start from.
                // The axis is then stretched back to the left edge of the bounding box.
                if (!opticalSystem.HasFiniteObjectDistance) axisPoints[0].X = boundingBox[0].X;

                // Convert into a drawing element
                clsDrawingElement opticalAxisElement = new clsDrawingElement(axisPoints);
                // Only the drawing element is added to drawElements. The Line itself just carries
                // the stroke settings.
                opticalAxisElement.Stroke = opticalAxis.Stroke;
                opticalAxisElement.StrokeThickness = opticalAxis.StrokeThickness;
                drawElements.Add(opticalAxisElement);

            // Draw the raytrace and the surfaces
            DrawRays();
            // Rays are added first, then surfaces, then edges, so surfaces and edges come later in
            // the element list than the rays.
            DrawSurfaces();
            DrawEdges();

            // Expand bounding box out a bit
            double xAdjust = 0.05;
            // Widens each axis by 5% of its span on both sides, so lines on the border are not
            // clipped.
            double xDelta = boundingBox[1].X - boundingBox[0].X;
            boundingBox[0].X -= xAdjust * xDelta;
            boundingBox[1].X += xAdjust * xDelta;

            // Here boundingBox[0].Y holds the largest Y and boundingBox[1].Y the smallest, so
            // yDelta is negative. For Y from 10 to -10, yDelta is -20, and the limits become 11
            // and -11, which still widens the box outward.
            double yDelta = boundingBox[1].Y - boundingBox[0].Y;
            boundingBox[0].Y -= xAdjust * yDelta;
            boundingBox[1].Y += xAdjust * yDelta;

            // Create the user control
            display = new ctlZoomPanCanvas(
                    drawElements, PointConvert(boundingBox));
            
            ((ctlZoomPanCanvas)display).XLabel = "Z";
        }


        /// <summary>
        /// Find the Extreme raytrace ray and surface points in the z and y dimensions
        /// </summary>
        private void GetBoundingBox()
        {
            // Get the size of the raytrace array
            int nSurfs = opticalSystem.Raytrace.GetLength(1);
            // Raytrace rows are rays and columns are surfaces. Rows are grouped per field, not one
            // row per field.
            int nFields = opticalSystem.Raytrace.GetLength(0);

            // Start the min/max points of the bounding box at infinite values.
            boundingBox = new clsPoint2D[2];
            // Index 0 collects the smallest Z and the largest Y, and index 1 the largest Z and the
            // smallest Y. The starting infinities make the first valid value win.
            boundingBox[0] = new clsPoint2D(double.PositiveInfinity, double.NegativeInfinity);
            boundingBox[1] = new clsPoint2D(double.NegativeInfinity, double.PositiveInfinity);

            // Loop through the raytrace, as it is probable outside the
            // extremes of the surfaces.
            for (int i = 0; i < nFields; i++)
            {
                for (int j = 0; j < nSurfs; j++)
                {
                    // Failed ray points are left out, so they cannot stretch the box.
                    if (opticalSystem.Raytrace[i, j].FailureType == rayFailureType.None)
                    {
                        // Determine the z point from the raytrace
                        if (opticalSystem.Raytrace[i, j].zo < boundingBox[0].X &&
                            !double.IsInfinity(opticalSystem.Raytrace[i, j].zo))
                        {
                            boundingBox[0].X = opticalSystem.Raytrace[i, j].zo;
                        }
                        if (opticalSystem.Raytrace[i, j].zo > boundingBox[1].X &&
                            !double.IsInfinity(opticalSystem.Raytrace[i, j].zo))
                        {
                            boundingBox[1].X = opticalSystem.Raytrace[i, j].zo;
                        }

                        // Determine the y point from the raytrace
                        if (opticalSystem.Raytrace[i, j].yo > boundingBox[0].Y &&
                            !double.IsInfinity(opticalSystem.Raytrace[i, j].zo))
                        {
                            boundingBox[0].Y = opticalSystem.Raytrace[i, j].yo;
                        }
                        if (opticalSystem.Raytrace[i, j].yo < boundingBox[1].Y &&
                            !double.IsInfinity(opticalSystem.Raytrace[i, j].zo))
                        {
                            boundingBox[1].Y = opticalSystem.Raytrace[i, j].yo;
                        }
                    }
                }
            }

            // Repeat the same procedure for the surface extremes.  The reason for
            // doing these separately is that it is possible to have surface apertures
            // extend beyond the points where the raytrace fails.
            for (int j = 0; j < nSurfs; j++)
            {
                // Check the upper extent of the surface
                double surfaceCoord = opticalSystem.Surfaces[j].SurfaceAperture.SemiDiameter;
                // The surface extreme is taken at the full semidiameter on the meridional (Y)
                // axis, once above and once below the optical axis. This covers sag that is not
                // symmetric.
                double surfaceSag = opticalSystem.Surfaces[j].Sag(new clsPoint2D(0, surfaceCoord));

                // First find the z point
                if (!double.IsInfinity(surfaceSag) && surfaceSag < boundingBox[0].X)
                    boundingBox[0].X = surfaceSag;
                if (!double.IsInfinity(surfaceSag) && surfaceSag > boundingBox[1].X)
                    boundingBox[1].X = surfaceSag;

                // Find the y point
                if (!double.IsInfinity(surfaceCoord) && surfaceCoord > boundingBox[0].Y)
                    boundingBox[0].Y = surfaceCoord;
                if (!double.IsInfinity(surfaceCoord) && surfaceCoord < boundingBox[1].Y)
                    boundingBox[1].Y = surfaceCoord;

                // Check the lower extent of the surface
                surfaceCoord = -surfaceCoord;
                surfaceSag = opticalSystem.Surfaces[j].Sag(new clsPoint2D(0, surfaceCoord));

                // Find the z point
                if (!double.IsInfinity(surfaceSag) && surfaceSag < boundingBox[0].X)
                    boundingBox[0].X = surfaceSag;
                if (!double.IsInfinity(surfaceSag) && surfaceSag > boundingBox[1].X)
                    boundingBox[1].X = surfaceSag;

                // Find the y point
                if (!double.IsInfinity(surfaceCoord) && surfaceCoord > boundingBox[0].Y)
                    boundingBox[0].Y = surfaceCoord;
                if (!double.IsInfinity(surfaceCoord) && surfaceCoord < boundingBox[1].Y)
                    boundingBox[1].Y = surfaceCoord;
            }
        }

        /// <summary>
        /// Function to convert 
        /// </summary>
        private Point[] PointConvert(clsPoint2D[] bounds)
        {
            // Copies the two box corners into WPF points in the same order, so the Y convention
            // above carries over.
            Point[] points = new Point[2];
            points[0] = new Point(bounds[0].X, bounds[0].Y);
            points[1] = new Point(bounds[1].X, bounds[1].Y);
            return points;
        }

        /// <summary>
        /// Function to draw the rays
        /// </summary>
        private void DrawRays()
        {
            // Get the raytrace dimensions
            int nFields = opticalSystem.Fields.Fields.Count;
            // Each ray traced in GetRaytrace is one row, so this is the total ray count over all
            // fields.
            int raytraceRows = opticalSystem.Raytrace.GetLength(0);
            int nRaysPerField = raytraceRows / nFields;
            int surfaceNum = opticalSystem.Raytrace.GetLength(1);

            // Loop through twice, the first time to plot the 
            // gray backgound lines and the second time 
            // for the wavelength colored ray lines
            for (int j = 0; j < 2; j++)
            {
                // The gray pass adds every segment before the colored pass, so the colored copies
                // come later in drawElements.
                for (int i = 0; i < raytraceRows; i++)
                {
                    // true until error checking says anything different
                    bool drawRay = true;

                    // Declare a list of line elements that 
                    // will store the ray element parts
                    List<clsDrawingElement> rayTemp = new List<clsDrawingElement>();

                    // A ray with s surfaces gives s - 1 segments, each joining surface k to
                    // surface k + 1.
                    for (int k = 0; k < surfaceNum - 1; k++)
                    {
                        // Fill in the points
                        Point[] points = new Point[2];

                        // If the ray failed somewhere along the line, don't draw it
                        if (opticalSystem.Raytrace[i, k + 1].FailureType != rayFailureType.None)
                        {
                            // If the ray failed at any surface after the first, the whole ray is
                            // dropped. Setting k past the end stops the segment loop.
                            drawRay = false;
                            k = surfaceNum;
                        }
                        else // Raytrace is fine
                        {
                            // Any exception while reading the points also drops the whole ray.
                            try
                            {
                                points[0] = new Point(
                                    opticalSystem.Raytrace[i, k].zo,
                                    opticalSystem.Raytrace[i, k].yo);
                                points[1] = new Point(
                                    opticalSystem.Raytrace[i, k+1].zo,
                                    opticalSystem.Raytrace[i, k+1].yo);
                            }
                            catch
                            {
                                // Once drawRay is false it stays false for the rest of this ray,
                                // so no further segments are added.
                                drawRay = false;
                            }
                        }

                        // Draw the line segment and stroke properties
                        if (drawRay)
                        {
                            // Create a drawing element
                            clsDrawingElement rayElement = new clsDrawingElement(points);

                            // Background strokes
                            if (j == 0)
                            {
                                // The wide gray stroke drawn first acts as an outline around the
                                // thinner colored stroke.
                                rayElement.Stroke = System.Windows.Media.Brushes.DarkGray;
                                rayElement.StrokeThickness = 2.5;
                            }
                            else // Foreground strokes
                            {
                                // Wavelength colors for the non-grey rays
                                clsRGB rayColor = clsColor.Wavelength2RGB(
                                   (int)(1000 * opticalSystem.Wavelengths.Wavelengths_um[opticalSystem.Wavelengths.PrimaryIndex]));
                                // The wavelength is scaled by 1000 (µm to nm) before being turned
                                // into a color. Every ray uses the primary wavelength color.
                                rayElement.Stroke = new SolidColorBrush(
                                    System.Windows.Media.Color.FromArgb(
                                    (byte)255, rayColor.Red, rayColor.Green, rayColor.Blue));
                                rayElement.StrokeThickness = 1.5;
                            }

                            // Add the line segment to the temp array
                            rayTemp.Add(rayElement);
                        }
                    }

                    // If all the line segments were good, push them to the datum *drawElements*
                    if (drawRay)
                    {
                        // Segments are only added once the whole ray has passed. Any single
                        // segment with an infinite coordinate is still skipped on its own.
                        for (int k = 0; k < rayTemp.Count; k++)
                        {
                            // Check for infinite points in the ray.
                            if (!double.IsInfinity(rayTemp[k].Points[0].X) &&
                                !double.IsInfinity(rayTemp[k].Points[0].Y) &&
                                !double.IsInfinity(rayTemp[k].Points[1].X) &&
                                !double.IsInfinity(rayTemp[k].Points[1].Y))
                            {
                                drawElements.Add(rayTemp[k]);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Function to create the dash pattern for the rays.
        /// The dash pattern is different for every field point.
        /// </summary>
        private DoubleCollection SetDashPattern(int p)
        {
            // A p of 0 gives null, which means a solid line. For p = 2 the pattern is 25, 50, 5.
            if (p == 0) return null; // solid line
            else
            {
                DoubleCollection dashPattern = new DoubleCollection();
                for (int i = 1; i <= p; i++)
                {
                    dashPattern.Add(i * 25);
                }
                dashPattern.Add(5);

                return dashPattern;
            }
        }

        /// <summary>
        /// Gets and stores a raytrace for all the field points
        /// at the primary wavelength
        /// </summary>
        private void GetRaytrace()
        {
            // Rays per field point
            int raysPerField = 7;
            // rays has 7 slots per field, filled field by field. Ray j of field i lands at index i
            // * 7 + j.
            int nFields = opticalSystem.Fields.Fields.Count;
            strctRay2[] rays = new strctRay2[raysPerField * nFields];
            int primaryWL = opticalSystem.Wavelengths.PrimaryIndex;
            int index = 0;

            // Cycle through the fields
            for (int i = 0; i < nFields; i++)
            {
                // Field coordinates are divided by the largest field, so hx and hy are fractions
                // of the maximum field.
                double hx = opticalSystem.Fields.Fields[i].X / opticalSystem.Fields.MaxField;
                double hy = opticalSystem.Fields.Fields[i].Y / opticalSystem.Fields.MaxField;
                for (int j = 0; j < raysPerField; j++)
                {
                    // 7 rays from -1 to 1.  Top to bottom.
                    double px = 0;
                    // py runs from 1 to -1 in steps of 1/3. For j = 0, 3 and 6 it gives 1, 0 and
                    // -1. px stays 0, so every ray lies in the meridional plane that is drawn.
                    double py = 1 - j * (2.0 / (raysPerField - 1));

                    // Assign a ray for the rays coming from the field points
                    rays[index] = opticalSystem.GetRay(hx, hy, px, py, primaryWL);
                    index++;
                }
            }

            // Trace the rays
            opticalSystem.Trace(rays);
        }


        /// <summary>
        /// Function to create the surface drawing elements
        /// that will be displayed
        /// </summary>
        private void DrawSurfaces()
        {
            // Resolution of drawing elements
            int N = 51;

            // Determine where the first surface will exist in the surface array
            // This will depend on whether we have an infinite or finite distance object.
            int k = 0;
            // With an infinite object, surface 0 is the object surface and is skipped.
            if (!opticalSystem.HasFiniteObjectDistance) k = 1;

            // Loop through the surfaces
            double primaryWL = 0.001 * opticalSystem.Wavelengths.PrimaryWavelength_um;
            // This is the wavelength in mm, the unit RefractiveIndex takes.
            for (int i = k; i < opticalSystem.Surfaces.Count; i++)
            {
                // True to draw this surface
                bool drawSurface = true;

                // If this is the surface before the stop, and the stop interface
                // is virtual and the refractive index before and after the surface are the same 
                // (this should never be 1 since we do not allow air after the image surface), 
                // don't draw the surface.
                if (i == opticalSystem.ApertureStop.StopIndex &&
                    opticalSystem.Surfaces[i - 1].MaterialPost.RefractiveIndex(primaryWL)
                    == opticalSystem.Surfaces[i].MaterialPost.RefractiveIndex(primaryWL) &&
                    opticalSystem.Surfaces[i].InterfaceType != surfaceInterfaceType.reflective)
                {
                    drawSurface = false;
                }
                else // Draw the line
                {
                    // Get the Min/Max semidiameter.
                    Point[] upperSurface = new Point[N];
                    Point[] lowerSurface = new Point[N];
                    double MinSD = opticalSystem.Surfaces[i].SurfaceAperture.MinSemiDiameter;
                    double MaxSD = opticalSystem.Surfaces[i].SurfaceAperture.SemiDiameter;

                    // Check for a circular surface
                    if (MinSD == 0 && !double.IsInfinity(MaxSD))
                    {
                        // Create MaxSD if it is 0.
                        // Use the max ray height
                        if (MaxSD == 0)
                        {
                            // A zero semidiameter is replaced by the largest absolute ray height
                            // at this surface, failed rays included.
                            int raytraceRows = opticalSystem.Raytrace.GetLength(0);
                            double tempMaxSD = 0;

                            for (int j = 0; j < raytraceRows; j++)
                            {
                                if (Math.Abs(opticalSystem.Raytrace[j, i].yo) > tempMaxSD)
                                    tempMaxSD = Math.Abs(opticalSystem.Raytrace[j, i].yo);
                            }
                            MaxSD = tempMaxSD;
                        }

                        for (int j = 0; j < N; j++)
                        {
                            // N / 2 is integer division, giving 25. For j = 0, 25 and 50, y is
                            // -MaxSD, 0 and +MaxSD, so the curve passes exactly through the
                            // vertex.
                            double y = MaxSD * (j - N / 2) / (N / 2);
                            upperSurface[j] = new Point(
                                opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, y)), y);

                            if (double.IsInfinity(upperSurface[j].X) ||
                                double.IsInfinity(upperSurface[j].Y))
                                drawSurface = false;
                        }
                        // Cleanup any surfaces with infinite points
                        if (drawSurface)
                        {
                            // One infinite sag anywhere drops the whole curve rather than leaving
                            // a gap in it.
                            clsDrawingElement upperSurfaceElement = new clsDrawingElement(upperSurface);
                            drawElements.Add(upperSurfaceElement);
                        }
                    }

                    // Check for a finite and positive MinSD with a circular surface
                    if (MinSD > 0 && double.IsInfinity(MaxSD))
                    {
                        for (int j = 0; j < N; j++)
                        {
                            // If the outer semidiameter is infinite, the inner semidiameter sets
                            // the drawn span, again from -MinSD to +MinSD.
                            double y = MinSD * (j - N / 2) / (N / 2);
                            upperSurface[j] = new Point(
                                opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, y)), y);

                            if (double.IsInfinity(upperSurface[j].X) ||
                                double.IsInfinity(upperSurface[j].Y))
                                drawSurface = false;
                        }
                        // Cleanup any surfaces with infinite points
                        if (drawSurface)
                        {
                            clsDrawingElement upperSurfaceElement = new clsDrawingElement(upperSurface);
                            drawElements.Add(upperSurfaceElement);
                        }
                    }

                    // Check for a ring surface
                    if (MinSD > 0 && !double.IsInfinity(MaxSD))
                    {
                        for (int j = 0; j < N; j++)
                        {
                            // The upper half of a ring runs from MinSD out to MaxSD in N - 1 equal
                            // steps. The hole around the axis is left empty.
                            double y = MinSD + (MaxSD - MinSD) * j / (N - 1);
                            upperSurface[j] = new Point(
                                opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, y)), y);

                            if (double.IsInfinity(upperSurface[j].X) ||
                                double.IsInfinity(upperSurface[j].Y))
                                drawSurface = false;
                        }
                        // Cleanup any surfaces with infinite points
                        if (drawSurface)
                        {
                            clsDrawingElement upperSurfaceElement = new clsDrawingElement(upperSurface);
                            drawElements.Add(upperSurfaceElement);
                        }
                    }

                    // Check for a ring surface below the optical axis
                    if (MinSD > 0 && !double.IsInfinity(MaxSD))
                    {
                        // The lower half mirrors the upper half at negative heights. drawSurface
                        // already carries any failure from the upper half, so a bad upper curve
                        // also drops this one.
                        for (int j = 0; j < N; j++)
                        {
                            double y = -MinSD - (MaxSD - MinSD) * j / (N - 1);
                            lowerSurface[j] = new Point(
                                opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, y)), y);

                            if (double.IsInfinity(lowerSurface[j].X) ||
                                double.IsInfinity(lowerSurface[j].Y))
                                drawSurface = false;
                        }
                        if (drawSurface)
                        {
                            clsDrawingElement lowerSurfaceElement = new clsDrawingElement(lowerSurface);
                            drawElements.Add(lowerSurfaceElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Function to draw the edges of the lens in the image.
        /// <remarks>
        /// Only the actual lens edges are drawn.  For mirrors
        /// not lens edge is drawn.</remarks>
        /// </summary>
        private void DrawEdges()
        {
            // Loop through each surface
            for (int i = 0; i < opticalSystem.Surfaces.Count - 1; i++)
            {
                // This is a primary wavelength, but this could 
                // be changed later with function arguements.
                double primaryWL = 0.001 * opticalSystem.Wavelengths.PrimaryWavelength_um;

                // If the surface is refractive, draw the edge.
                // We will have to figure this out differently
                // when we start to draw catadioptic lenses.
                // This will probably require the MaterialPost
                // or MaterialPre property for the surface.
                if (opticalSystem.Surfaces[i].MaterialPost.RefractiveIndex(primaryWL) > 1)
                {
                    // An edge is drawn only when the space after surface i has an index above 1,
                    // which means between the two faces of an element.
                    Line surfaceEdge = new Line();
                    surfaceEdge.Stroke = System.Windows.Media.Brushes.Black;
                    double maxSD1 = opticalSystem.Surfaces[i].SurfaceAperture.SemiDiameter;
                    double maxSD2 = opticalSystem.Surfaces[i + 1].SurfaceAperture.SemiDiameter;
                    // The horizontal edges sit at the larger of the two semidiameters. A vertical
                    // step then closes the gap down to the smaller face.
                    double maxSD = Math.Max(maxSD1, maxSD2);

                    // Upper edge
                    Point[] points = new Point[2];
                    // Each end of the edge line starts at the Z of its own face's rim, so the edge
                    // joins the two surface curves.
                    points[0] = new Point(
                        opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, maxSD1)),
                        maxSD);
                    points[1] = new Point(
                        opticalSystem.Surfaces[i + 1].Sag(new clsPoint2D(0, maxSD2)),
                        maxSD);

                    // Check for any edges with infinite points
                    if (!double.IsNaN(points[0].X) && !double.IsNaN(points[0].Y) &&
                        !double.IsNaN(points[1].X) && !double.IsNaN(points[1].Y))
                    {
                        clsDrawingElement sideEdgeUpper = new clsDrawingElement(points);
                        drawElements.Add(sideEdgeUpper);
                    }

                    // Vertical edge joining the upper and lower rays
                    Point[] points2 = new Point[2];
                    // The step is placed on the face with the smaller aperture and runs from the
                    // larger semidiameter down to its own rim.
                    if (maxSD2 < maxSD1)
                    {
                        points2[0] = new Point(
                        opticalSystem.Surfaces[i + 1].Sag(new clsPoint2D(0, maxSD2)),
                        maxSD1);
                        points2[1] = new Point(
                            opticalSystem.Surfaces[i + 1].Sag(new clsPoint2D(0, maxSD2)),
                            maxSD2);
                    }
                    if (maxSD2 > maxSD1)
                    {
                        points2[0] = new Point(
                            opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, maxSD1)),
                            maxSD1);
                        points2[1] = new Point(
                            opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, maxSD1)),
                            maxSD2);
                    }
                    // Check for any edges with infinite points
                    if (!double.IsNaN(points2[0].X) && !double.IsNaN(points2[0].Y) &&
                        !double.IsNaN(points2[1].X) && !double.IsNaN(points2[1].Y))
                    {
                        // Add as draw elements.
                        clsDrawingElement sideEdgeVertical = new clsDrawingElement(points2);
                        drawElements.Add(sideEdgeVertical);
                    }

                    // Lower edge
                    Point[] points3 = new Point[2];
                    // The lower edge mirrors the upper one, using the rim points at negative
                    // heights.
                    points3[0] = new Point(
                        opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, -maxSD1)),
                        -maxSD);
                    points3[1] = new Point(
                        opticalSystem.Surfaces[i + 1].Sag(new clsPoint2D(0, -maxSD2)),
                        -maxSD);

                    // Check for any edges with infinite points
                    if (!double.IsNaN(points3[0].X) && !double.IsNaN(points3[0].Y) &&
                        !double.IsNaN(points3[1].X) && !double.IsNaN(points3[1].Y))
                    {
                        // Add as draw elements.
                        clsDrawingElement sideEdgeLower = new clsDrawingElement(points3);
                        drawElements.Add(sideEdgeLower);
                    }

                    // Lower vertical edge
                    Point[] points4 = new Point[2];
                    // This mirrors the upper step at negative heights, on the same face as the
                    // upper step.
                    if (maxSD2 < maxSD1)
                    {
                        points4[0] = new Point(
                        opticalSystem.Surfaces[i + 1].Sag(new clsPoint2D(0, maxSD2)),
                        -maxSD1);
                        points4[1] = new Point(
                            opticalSystem.Surfaces[i + 1].Sag(new clsPoint2D(0, maxSD2)),
                            -maxSD2);
                    }
                    if (maxSD2 > maxSD1)
                    {
                        points4[0] = new Point(
                            opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, maxSD1)),
                            -maxSD1);
                        points4[1] = new Point(
                            opticalSystem.Surfaces[i].Sag(new clsPoint2D(0, maxSD1)),
                            -maxSD2);
                    }

                    // Check for any edges with infinite points
                    if (!double.IsNaN(points4[0].X) && !double.IsNaN(points4[0].Y) &&
                        !double.IsNaN(points4[1].X) && !double.IsNaN(points4[1].Y))
                    {
                        clsDrawingElement sideEdgeLower2 = new clsDrawingElement(points4);
                        drawElements.Add(sideEdgeLower2);
                    }
                }
            }
        }
    }
}
