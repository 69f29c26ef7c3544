/*
 * Simulates a camera image of a target pattern reflected off a test surface and laid over a
 * background photograph. The constructor stores the optics and images, then runs two steps in a
 * fixed order. UpdateBackgroundImage cuts out the part of the background that the sensor sees and
 * resamples it to the sensor's pixel grid. GenerateSimulatedImage then traces one ray per pixel
 * corner off the reflective test surface onto the target surface. It maps each landing point to a
 * target pixel and adds the averaged target brightness of the four corners to that background
 * pixel. The background must already match the sensor size, because the simulation indexes it by
 * sensor pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Theta
{
    /// <summary>
    /// <para> Class to simulate image reflected from a Placido disk off the cornea. </para>
    /// </summary>
    public class clsPlacidoSim
    {
        /// <summary>
        /// Supplies the physical size in mm, the pixel pitch and the pixel counts, which are used
        /// both to size the background crop and to place the ray origins.
        /// </summary>
        private clsCameraSensor sensor;
        private double workingDistance; // distance from the sensor to the tested surface in mm
        /// <summary>
        /// Scales the sensor size up when cropping the background, and divides the working distance
        /// to set the ray origin plane.
        /// </summary>
        private double magnification; // magnificaiton of the lens relative to NO ocular surface
        private double vertexDistance; // ocular surface distance from the test lens
        private clsOpticalSurface testSurface; // test surface model
        private clsOpticalSurface targetSurface;
        private System.Drawing.Bitmap target; // target image
        private System.Drawing.Bitmap background;// background image 
        /// <summary>
        /// Pixels per mm of the background image; converts the sensor's field in mm into a crop
        /// size in background pixels.
        /// </summary>
        private double backgroundScale; // scale factor of original background pattern in pixels/mm
        /// <summary>
        /// Centre of the background crop, in background pixel coordinates.
        /// </summary>
        private clsPoint2D backgroundCenter; // pixel coordinates of the center of the target image
        private System.Drawing.Bitmap simulatedImage;
        /// <summary>
        /// When true, only the green channel of the background and target is read and written;
        /// otherwise blue, green and red are handled separately.
        /// </summary>
        private bool monochrome;

        public clsPlacidoSim(clsCameraSensor cameraSensor, double workingDist, double mag, double vertexDist,
                            clsOpticalSurface surf, clsOpticalSurface targetSurf, 
                            System.Drawing.Bitmap targetPattern, System.Drawing.Bitmap backgroundImage,
                            double background_Pixpermm, int background_x0, int background_y0,
                            bool isMonochrome)
        {
            sensor = cameraSensor;
            workingDistance = workingDist;
            magnification = mag;
            vertexDistance = vertexDist;
            testSurface = surf;
            targetSurface = targetSurf;
            target = targetPattern;
            background = backgroundImage;
            monochrome = isMonochrome;

            backgroundScale = background_Pixpermm;
            backgroundCenter = new clsPoint2D(background_x0, background_y0);

            // Must run before GenerateSimulatedImage, which reads the background at sensor
            // resolution.
            UpdateBackgroundImage();
            GenerateSimulatedImage();

        }

        public double WorkingDistance
        {
            get { return workingDistance; }
        }

        // Simulated image
        public System.Drawing.Bitmap SimulatedImage
        {
            get { return simulatedImage; }
        }

        private void UpdateBackgroundImage()
        {
            // 1) Crop a sensor size from the background image
            int cropped_W = (int)(Math.Round(sensor.Width_mm * magnification * backgroundScale));
            // The crop covers the sensor area times the magnification, in background pixels. For
            // example, a 6 mm wide sensor at magnification 2 and 10 px/mm gives a crop 120 px
            // wide.
            int cropped_H = (int)(Math.Round(sensor.Height_mm * magnification * backgroundScale));
            // Integer halving centres the crop on backgroundCenter; with an odd width the extra
            // column falls to the right.
            int i1 = (int)backgroundCenter.X - cropped_W/2;
            int j1 = (int)backgroundCenter.Y - cropped_H/2;
            int i2 = i1 + cropped_W - 1;
            // The end indices are inclusive, so i2 - i1 + 1 equals cropped_W.
            int j2 = j1 + cropped_H - 1;

            background = clsImage.Crop(background, i1, i2, j1, j2);

            // Resize the to the pixel size of the sensor
            background = clsImage.Resample(background, sensor.XPixels, sensor.YPixels, ResamplingType.CubicBSpline);

        }
        
        //PLACIDO SIMULATION
        private void GenerateSimulatedImage()
        {
            clsTimer timer = new clsTimer();

            double[,] b = null;
            double[,] g = null; 
            double[,] r = null;
            double[,] Cg = null;
            double[,] Cb = null; 
            double[,] Cr = null;

            // Monochrome mode reads only the green channel of both images; colour mode fills all
            // three channels of each through the ref arrays.
            if (monochrome)
            {
                g = clsImage.Bitmap2Double(background, ChannelType.Green);
                Cg = clsImage.Bitmap2Double(target, ChannelType.Green);
            }
            else
            {
                b = new double[background.Width, background.Height];
                g = new double[background.Width, background.Height];
                r = new double[background.Width, background.Height];
                Cb = new double[target.Width, target.Height];
                Cg = new double[target.Width, target.Height];
                Cr = new double[target.Width, target.Height];

                clsImage.Bitmap2Double(background, ref b, ref g, ref r);
                clsImage.Bitmap2Double(target, ref Cb, ref Cg, ref Cr);
            }

            // trace rays from sensor pixels back through the lens

            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface> { testSurface };
            // The test surface is made reflective so that the traced rays bounce back toward the
            // target surface, which comes second in the surface list.
            testSurface.InterfaceType = surfaceInterfaceType.reflective;
            surfaces.Add(targetSurface);

            // One more sample than pixels in each direction, so the grid holds pixel corners. For
            // example, 640 pixels give 641 corners, and each pixel (i, j) can use corners i..i+1
            // and j..j+1.
            int nX = sensor.XPixels + 1;
            int nY = sensor.YPixels + 1;
            clsPoint3D[,] points = new clsPoint3D[nX, nY];

            clsRaytrace raytrace = new clsRaytrace(surfaces);

            timer.Mark();
            for (int j = 0; j < nY; j++)
            {
                for (int i = 0; i < nX; i++)
                {
                    // Corner positions start at minus half the sensor size and advance by one
                    // pixel pitch per index.
                    double x = -0.5 * sensor.Width_mm + i * sensor.PixelWidth_mm;
                    double y = -0.5 * sensor.Height_mm + j * sensor.PixelHeight_mm;

                    // Each ray starts at z = -workingDistance / magnification and is aimed at the
                    // axis point (0, 0, 0), so it crosses the axis like a pinhole ray. A corner at
                    // (+x, +y) therefore heads toward (-x, -y).
                    clsVector3D o = new clsVector3D(x, y, -workingDistance / magnification);
                    clsVector3D p = new clsVector3D(-x, -y, -o.Z);

                    p = clsVector3D.UnitVector(p);

                    clsRay ray = new clsRay(o, p, 0.550, 1.0);

                    raytrace.Trace(ray);

                    // Only rays whose second segment has positive length and whose third ray
                    // exists record a landing point, taken from that ray's origin. Corners that
                    // fail this test stay null.
                    if (raytrace.Rays[2] != null && raytrace.Rays[1].Length > 0)
                    {
                        points[i, j] = new clsPoint3D(raytrace.Rays[2].Origin.X, raytrace.Rays[2].Origin.Y, raytrace.Rays[2].Origin.Z);
                    }
                }
            }
            timer.Mark();

            // Simulate the image
            double backscatter = 40.0;
            double target_w = targetSurface.SurfaceAperture.Width;
            double target_h = targetSurface.SurfaceAperture.Height;
            // The target's pixel dimensions are taken from the green array, which exists in both
            // modes and has the same size as the other channels.
            int target_X = Cg.GetLength(0);
            int target_Y = Cg.GetLength(1);
            // The loops stop one short of the corner count because each pixel also reads its right
            // and lower neighbour corners.
            for (int j = 0; j < nY-1; j++)
            {
                for (int i = 0; i < nX-1; i++)
                {
                    // A pixel is brightened only when all four of its corners land inside the
                    // target aperture; otherwise it keeps its background value.
                    if (points[i, j] != null
                        && targetSurface.SurfaceAperture != null
                        && targetSurface.SurfaceAperture.IsInside(points[i, j])
                        && targetSurface.SurfaceAperture.IsInside(points[i + 1, j])
                        && targetSurface.SurfaceAperture.IsInside(points[i, j + 1])
                        && targetSurface.SurfaceAperture.IsInside(points[i + 1, j + 1])
                        )
                    {
                        // point a
                        int ii = (int)Math.Round(((points[i, j].X + 0.5 * target_w) / target_w) * target_X);
                        // Maps a landing point to target pixel indices. X runs from -w/2..w/2 to
                        // 0..target_X, and Y is flipped so that +Y lands on the top row. For
                        // example, with w = 100 mm and target_X = 1000, X = 0 gives 500 and X =
                        // +50 gives 1000.
                        int jj = (int)Math.Round(((0.5 * target_h - points[i, j].Y) / target_h) * target_Y);

                        // point b
                        int ii1 = (int)Math.Round(((points[i+1, j].X + 0.5 * target_w) / target_w) * target_X);
                        int jj1 = (int)Math.Round(((0.5 * target_h - points[i+1, j].Y) / target_h) * target_Y);

                        // point c
                        int ii2 = (int)Math.Round(((points[i, j+1].X + 0.5 * target_w) / target_w) * target_X);
                        int jj2 = (int)Math.Round(((0.5 * target_h - points[i, j+1].Y) / target_h) * target_Y);

                        // point d
                        int ii3 = (int)Math.Round(((points[i+1, j+1].X + 0.5 * target_w) / target_w) * target_X);
                        int jj3 = (int)Math.Round(((0.5 * target_h - points[i+1, j+1].Y) / target_h) * target_Y);

                        // Clamping is needed because a point on the right or bottom edge rounds to
                        // target_X or target_Y, one past the last index. The X = +50 example above
                        // becomes 999.
                        ii = Math.Min(ii, target_X - 1);
                        ii = Math.Max(ii, 0);
                        ii1 = Math.Min(ii1, target_X - 1);
                        ii1 = Math.Max(ii1, 0);
                        ii2 = Math.Min(ii2, target_X - 1);
                        ii2 = Math.Max(ii2, 0);
                        ii3 = Math.Min(ii3, target_X - 1);
                        ii3 = Math.Max(ii3, 0);
                        jj = Math.Min(jj, target_Y - 1);
                        jj = Math.Max(jj, 0);
                        jj1 = Math.Min(jj1, target_Y - 1);
                        jj1 = Math.Max(jj1, 0);
                        jj2 = Math.Min(jj2, target_Y - 1);
                        jj2 = Math.Max(jj2, 0);
                        jj3 = Math.Min(jj3, target_Y - 1);
                        jj3 = Math.Max(jj3, 0);
                        
                        // Adds the mean of the four corner samples scaled by backscatter/255. For
                        // example, four white samples (255) add 0.25 × 40 × 1020 / 255 = 40 to the
                        // background level.
                        g[i, j] += 0.25 * backscatter * (Cg[ii,jj] + Cg[ii1,jj1] + Cg[ii2,jj2] + Cg[ii3,jj3]) / 255.0;
                        // Caps the sum at 255 so the value stays in 8-bit range before conversion
                        // back to a bitmap.
                        g[i, j] = Math.Min(g[i, j], 255);

                        if (!monochrome)
                        {
                            b[i, j] += 0.25 * backscatter * (Cb[ii, jj] + Cb[ii1, jj1] + Cb[ii2, jj2] + Cb[ii3, jj3]) / 255.0;
                            b[i, j] = Math.Min(b[i, j], 255);

                            r[i, j] += 0.25 * backscatter * (Cr[ii, jj] + Cr[ii1, jj1] + Cr[ii2, jj2] + Cr[ii3, jj3]) / 255.0;
                            r[i, j] = Math.Min(r[i, j], 255);
                           
                        }
                    }
                }
            }
            timer.Mark();

            if (monochrome)
            {
                simulatedImage = clsImage.Double2Bitmap(g);
            }
            else
            {
                // The channels are passed in blue, green, red order, matching the order in which
                // they were extracted.
                simulatedImage = clsImage.Merge(b, g, r);
            }
            timer.Mark();

        }
    }
}
