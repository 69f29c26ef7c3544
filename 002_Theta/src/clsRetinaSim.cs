/*
 * Simulates a patch of cone photoreceptors: a fixed mosaic of cone centres in microns, each tagged
 * L, M or S, is laid over square images by putting micron (0,0) on pixel dim/2. Around each centre
 * the code takes a disc about one cone diameter wide. The GetImage overloads paint those discs
 * into three channel arrays that clsImage.Merge turns into a Bitmap, showing cone types, per-cone
 * image averages or greys scaled from a weight vector. Training1 and Training2 average ten
 * training images under every disc, stack the results as columns of a cones-by-samples matrix and
 * store an SVD-based pseudo-inverse of it. Test1 reads a new image the same way and multiplies by
 * the stored matrix, so the matching training method must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Holds the mosaic as two parallel lists that are filled once, in the constructor. Index i in
    /// positions and in conetype describes the same cone, and every method walks the cones in that
    /// order. As a result, a cone's row in the training matrices, its entry in a Test1 result
    /// vector and its slot in a weight array passed to GetImage all share that index.
    /// </summary>
    public class clsRetinaSim
    {
        /// <summary>
        /// coneDiameter is in microns and sets the size of every disc that is drawn or averaged, as
        /// round(coneDiameter / micronsPerPixel) pixels.
        /// </summary>
        double pixpermm, coneDiameter;
        /// <summary>
        /// Cone centres as x, y in microns from the mosaic centre; in the loaded data both
        /// coordinates lie within about ±76 microns.
        /// </summary>
        List<clsPoint2D> positions;
        /// <summary>
        /// Type of each cone, parallel to positions: entry i belongs to positions[i], so both lists
        /// must always grow together.
        /// </summary>
        List<coneType> conetype;
        /// <summary>
        /// Per-cone mean luminances that GetImage appends in AverageLuminancePerCone mode, in cone
        /// order. The list grows by one value per cone on each such call.
        /// </summary>
        List<double> averageLuminance;
        /// <summary>
        /// Decomposition from whichever of Training1 or Training2 ran last; null until one of them
        /// runs.
        /// </summary>
        SingularValueDecomposition svd;
        /// <summary>
        /// a1Matrix is written by Training1 and a2Matrix by Training2. Each stays null until its
        /// training method runs, and Test1 multiplies a cone vector by one of them.
        /// </summary>
        GeneralMatrix a1Matrix, a2Matrix;

        /// <summary>
        /// The lists are created before LoadConeElements adds to them, otherwise the first Add
        /// would fail; after this call the mosaic is complete and does not change.
        /// </summary>
        public clsRetinaSim()
        {
            positions = new List<clsPoint2D>();
            conetype = new List<coneType>();
            averageLuminance = new List<double>();
            LoadConeElements();
        }

        public double Pixpermm
        {
            get { return pixpermm; }
            set { pixpermm = value; }
        }

        /// <summary>
        /// Null until Training1 or Training2 has run.
        /// </summary>
        public SingularValueDecomposition SVD
        {
            get { return svd; }
        }

        /// <summary>
        /// Null until Training1 runs; once set it has one row per training image and one column per
        /// cone, 10 × 733.
        /// </summary>
        public GeneralMatrix A1Matrix
        {
            get { return a1Matrix; }
        }

        /// <summary>
        /// Null until Training2 runs; like A1Matrix it is 10 × 733, one row per training image.
        /// </summary>
        public GeneralMatrix A2Matrix
        {
            get { return a2Matrix; }
        }

        /// <summary>
        /// Fills the mosaic with 733 cones in three runs: 558 L cones, then 145 M cones, then 30 S
        /// cones. The cone index therefore orders all L cones before any M cone and all M cones
        /// before any S cone. Each line adds to positions and conetype together, which keeps the
        /// two lists the same length; adding to only one would shift the type of every later cone.
        /// </summary>
        private void LoadConeElements()
        {
            // Disc width in microns; at one micron per pixel it becomes round(3.965) = 4 pixels,
            // and at 0.5 microns per pixel round(7.93) = 8 pixels.
            coneDiameter = 3.965; // microns
            // Index 0. In a 160-pixel image at one micron per pixel this cone lands on pixel
            // column round(-75.64 + 80) = 4 and row round(-9.76 + 80) = 70.
            positions.Add(new clsPoint2D(-75.64, -9.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-66.49, -29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(37.82, -74.42)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(26.535, -70.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.725, -70.455)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(34.77, -66.795)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(30.5, -75.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.875, -65.88)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-71.675, -70.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(58.56, -70.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(23.485, -75.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(32.94, -70.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(52.155, -68.93)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-71.98, -40.565)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.065, -70.455)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-68.93, -75.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.305, -75.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-46.97, -61.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(33.855, -62.525)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-56.73, 18.605)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.065, -59.78)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(40.87, -60.39)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-2.745, -75.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(72.895, -31.415)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.305, -67.405)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(63.44, -70.455)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(35.685, -57.645)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(2.745, -72.59)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.965, -70.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.945, -62.22)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.71, -68.93)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-44.53, -66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.115, -51.85)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-32.635, -71.065)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-66.795, -65.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.875, -56.73)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.105, -73.81)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-33.55, -46.055)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-44.53, -19.52)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(14.64, -75.64)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-29.28, -75.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.735, -67.71)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-66.185, -59.17)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-73.505, -46.055)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(16.47, -61.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-35.685, -57.34)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-21.35, -60.39)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(28.365, -60.085)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(11.285, -45.14)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-63.745, -47.885)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-32.33, -60.695)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-22.265, -50.02)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.08, -66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(40.87, -65.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.335, -57.645)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(29.89, -54.29)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-31.72, -36.295)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(75.03, -46.36)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.945, -35.99)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(46.055, -19.52)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-50.325, -21.35)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-20.74, -66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(16.165, -56.73)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-21.35, -55.51)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(46.665, -64.05)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-16.47, -52.155)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(72.285, 24.705)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.355, -65.27)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-46.97, -45.445)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.455, -54.29)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-24.4, -22.875)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(57.95, -47.58)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(71.37, -43.615)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(9.15, -74.42)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.355, -44.835)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.98, -66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.03, -47.58)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-24.705, -72.59)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-64.05, -38.735)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.03, -21.045)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.61, -33.245)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.305, -51.85)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-39.65, -62.525)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(36.905, -52.765)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-69.235, -35.075)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-70.15, -50.325)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-8.845, -44.53)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(54.595, -57.035)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(53.985, -51.85)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-16.47, -70.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.915, -61.305)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(53.07, -44.835)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.71, -49.41)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-73.505, -29.585)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-40.26, -43.005)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.105, -29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-56.425, -38.125)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(46.665, -69.54)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-40.87, -52.765)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.355, -75.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-52.46, -41.175)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(28.975, -65.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(47.58, -24.4)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(75.64, -7.625)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(73.2, -66.49)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-69.235, -15.555)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.335, -34.77)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61, -61.915)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-16.47, -29.585)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(43.31, -50.935)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.23, -63.135)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(5.185, -59.17)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(2.44, -10.065)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.625, -54.9)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(21.045, -40.26)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(21.96, -29.89)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-42.09, -38.125)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-67.1, -44.225)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-53.985, -33.245)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(72.895, -50.935)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(46.36, -59.17)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.23, -67.71)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.15, -61.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-34.465, -51.85)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.03, 21.96)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-53.68, -46.97)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-37.21, -33.855)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-18.3, 2.44)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-59.78, -51.545)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.625, -49.715)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-63.745, -24.705)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(21.655, -45.14)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(71.675, -55.205)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.065, -33.245)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-65.88, -53.68)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-41.48, -29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-21.655, -44.53)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-28.67, -10.065)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(5.795, -64.05)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(27.755, -31.72)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(48.495, -54.29)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-34.16, -41.175)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.915, -56.73)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-69.235, -20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-4.575, -58.255)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.405, -58.865)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.105, -48.495)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(69.235, -20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-48.495, -36.6)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-19.52, -39.04)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-55.205, -9.455)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(24.095, -51.545)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-47.58, -29.585)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-39.65, -48.19)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(26.535, -47.58)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(37.21, -43.005)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-7.93, -16.47)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(41.785, -55.815)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.66, -63.745)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.84, -58.255)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.98, -25.315)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-42.09, -57.645)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(57.035, -18.3)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-44.53, -33.55)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-69.54, 20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-17.385, -24.705)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-6.1, -21.35)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-25.315, -37.515)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(69.235, -63.135)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(72.285, 19.52)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.15, -49.41)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-27.145, -52.765)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(32.94, -39.65)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(66.185, 2.745)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-22.265, -28.365)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-30.805, -22.265)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(40.565, -16.47)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(70.455, -38.125)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-27.755, -18.3)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(32.025, -44.53)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(27.45, -37.21)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-72.59, -5.49)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(54.595, -25.62)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.115, -9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-54.29, 1.22)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-28.67, 6.71)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(41.785, -46.055)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(16.165, -46.97)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-42.09, -8.54)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(15.555, -30.805)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.61, -19.825)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(38.735, -32.025)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(24.095, -14.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(16.165, -42.09)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.98, -38.125)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(29.89, -17.385)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.875, -24.095)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(74.725, -16.47)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-27.755, -47.58)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(5.795, -36.6)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(46.665, -7.625)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.125, -18.3)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-58.865, 5.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-51.85, -3.965)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(35.99, -47.275)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(6.1, -42.09)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(66.795, -54.29)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-43.615, -24.705)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.05, -48.495)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-35.685, -26.23)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.915, -55.51)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.625, -12.505)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(11.59, -23.18)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(38.125, -37.21)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-45.445, -14.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(28.975, -22.265)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61, -38.125)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-27.755, -31.72)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-47.885, -9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.98, -10.675)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(44.225, -30.805)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-28.67, -26.84)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-22.875, -6.405)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(59.475, -42.395)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(48.495, -34.16)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-13.42, -14.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(33.55, -29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-63.135, 16.775)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-63.135, 9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.305, 0.915)); conetype.Add(coneType.LCone);
            // A coordinate of exactly 0.0 sits on the centre line, which maps to pixel dim/2 on
            // that axis.
            positions.Add(new clsPoint2D(-68.625, 0.0)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(24.095, -18.91)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-37.21, -4.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.965, -26.84)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(12.505, -18.91)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-39.04, -12.81)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(5.185, -25.315)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(35.38, -14.335)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.405, -33.855)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(43.615, -35.99)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.675, -27.755)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-48.495, 6.405)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.915, -41.48)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-1.525, -36.295)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(33.55, -34.77)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(70.15, -6.1)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-33.55, 9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.355, -20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(70.15, -1.22)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(48.19, -38.735)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.71, 12.2)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-23.79, -13.42)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-44.835, -3.965)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-57.645, -3.05)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(41.175, -26.23)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(52.46, -21.35)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(38.735, 5.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-32.635, 21.045)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-35.685, -9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(12.2, -3.66)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(2.745, -14.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(18.605, -21.96)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(39.65, -0.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(52.46, -15.86)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(40.87, -21.96)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(42.7, -40.565)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(66.795, -29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.015, 3.355)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-0.61, -17.995)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-5.49, -39.955)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.23, 12.505)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.675, 0.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-17.995, -10.98)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(60.39, 5.795)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-15.86, -6.1)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-0.61, 5.49)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-7.015, -34.77)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.69, -16.775)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-39.955, 8.54)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-72.285, -25.62)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.115, -14.335)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-19.52, 20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-67.71, 30.195)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.915, -22.265)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(28.975, 3.355)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(5.185, -19.825)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(43.615, 7.32)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-62.83, 22.57)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(4.88, 7.625)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-8.54, 0.915)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-50.63, 20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.69, -0.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(57.95, -8.845)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(57.95, -13.42)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-39.65, 0.305)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-50.935, 25.925)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(65.88, -24.705)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.15, -75.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(74.115, -22.875)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.735, 54.595)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-21.35, 8.845)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.725, 5.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.05, -13.42)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-45.445, 17.08)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(35.38, -24.4)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(66.185, -40.565)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(52.46, -5.49)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(68.32, -15.86)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(65.88, 32.025)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-23.79, 4.27)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.57, -4.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-6.1, 4.88)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(70.76, -10.98)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-47.885, 60.39)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-42.395, 4.27)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.23, 19.215)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(54.9, 4.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(71.37, 61.915)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.965, -7.625)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(19.52, 3.66)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-7.93, 19.52)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(58.56, -3.965)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.995, -11.895)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.03, -1.22)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-53.375, 10.065)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-5.185, 25.01)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(73.81, 39.345)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-47.58, 30.805)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.125, 14.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(11.285, 9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.15, -4.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(50.02, 8.845)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.15, 14.03)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-15.555, 11.59)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.945, 8.235)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(38.125, 10.675)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.03, 22.57)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.335, 17.08)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(25.01, 6.71)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.305, 1.22)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-20.435, -2.135)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-68.015, 25.01)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.115, 43.31)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-20.74, 16.165)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(8.235, 28.975)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(65.27, 25.62)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-46.36, 42.7)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(23.485, 0.915)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-44.53, -75.945)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(70.76, 28.975)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.965, -11.895)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-45.445, 11.59)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-67.71, 61.0)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-43.615, 22.875)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(55.815, 9.15)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(65.27, -2.44)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.32, 12.505)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-31.11, 27.755)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.71, 57.34)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-20.435, 34.77)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-35.685, 41.785)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(27.45, 16.47)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(41.785, 21.655)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-36.6, 35.685)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(3.66, 36.905)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.98, 27.45)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(5.795, 57.34)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(62.83, 49.105)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(62.22, -15.86)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(24.4, 46.055)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(54.595, 21.96)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(12.505, 70.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(24.4, 21.045)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-41.175, 38.735)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-58.865, 13.115)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(74.115, 43.615)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.305, 11.285)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.410, -1.525)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-20.435, 53.985)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.305, 75.64)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(74.725, 48.19)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-47.885, 52.155)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-31.72, 70.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-31.72, 45.14)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.915, 21.045)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(43.31, 46.970)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(57.035, 61.61)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.945, 74.42)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(34.16, 19.52)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.965, 44.225)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(2.44, 31.415)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(41.175, 42.09)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-32.33, 56.12)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-72.285, 40.87)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-24.4, 24.4)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-22.875, 29.89)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(62.525, 15.555)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-51.545, 15.555)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(37.82, 33.245)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-15.555, 32.025)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(1.22, 12.2)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(47.58, 24.4)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.115, 21.35)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(1.83, 61.915)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.84, 49.41)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-17.385, 25.925)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(60.39, 28.975)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-19.215, 60.39)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.305, 34.465)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(69.235, 47.58)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.065, 47.58)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-3.05, 35.685)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-46.97, 36.295)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(18.605, 44.53)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(56.425, 75.335)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.03, 57.95)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(70.76, 71.37)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-41.48, 32.94)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.735, 20.13)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(47.58, 20.13)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-20.74, 40.26)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(9.15, 33.245)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-34.77, 65.27)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(48.495, 28.975)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(13.115, 57.95)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(25.62, 29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.69, 74.725)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.065, 68.625)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-19.52, 45.75)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.715, 34.465)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(35.685, 24.095)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(42.09, 26.84)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.08, 49.105)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-55.205, 61.0)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(42.09, 68.32)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(18.91, 20.435)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.03, 43.31)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.305, 31.72)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(65.27, 53.07)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(62.525, 43.615)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(71.37, 53.07)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(23.485, 57.035)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(1.83, 26.535)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.23, 44.225)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-68.625, 66.49)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(39.65, 73.81)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.57, 51.240)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(67.71, 42.7)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.57, 64.965)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(57.035, 70.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-7.015, 52.155)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(4.27, 52.155)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(55.51, 36.905)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(32.33, 57.95)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-1.22, 55.51)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-9.15, 56.425)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(33.855, 63.440)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(30.805, 45.75)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-10.065, 62.83)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(64.355, 71.675)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-14.03, 37.82)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(23.485, 75.64)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-12.505, 53.07)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.32, 69.540)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-2.135, 50.02)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(28.975, 41.785)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.305, 41.175)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(22.875, 40.565)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.125, 69.845)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(8.235, 64.965)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(38.735, 59.17)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.995, 68.93)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.065, 38.43)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(12.200, 16.165)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(50.935, 60.695)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-26.840, 71.065)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.735, -73.505)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.32, 19.52)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(29.280, 23.18)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(0.305, 68.32)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(58.56, 52.46)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.305, 56.425)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(46.665, 42.7)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(32.025, 27.145)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(40.87, 63.44)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-21.96, 73.81)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-42.700, 28.365)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(2.135, 46.055)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(74.115, 66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(37.210, 46.665)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(58.865, 24.4)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(43.310, 32.33)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(35.685, 68.320)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(37.210, 28.975)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(21.045, 16.470)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(15.555, 34.465)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.305, 66.795)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(75.64, -3.05)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(17.08, 39.345)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(28.060, 53.68)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(61.0, 39.345)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(26.840, 60.390)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(53.07, 17.69)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-53.985, 50.63)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(34.770, 42.090)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-21.960, 66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(74.115, 75.64)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(25.315, 70.76)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(7.32, 23.485)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(75.64, -36.6)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-28.670, 66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(6.71, 42.7)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(34.465, 53.985)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(29.28, 66.795)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-17.385, 69.845)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.715, 48.190)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(51.545, 39.345)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(39.345, 37.8200)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(49.105, 56.120)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-17.385, 50.02)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(14.03, 29.89)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(50.02, 14.030)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(14.03, 65.27)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(54.595, 57.035)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(12.200, 53.07)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(19.52, 29.28)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(53.985, 65.880)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(52.155, 52.1550)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(10.37, 75.335)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(52.155, 72.285)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-53.68, 45.75)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.61, 58.560)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(47.885, 64.355)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(20.435, 25.010)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(12.2, 25.62)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(48.495, 68.93)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(32.94, 49.715)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-64.965, 38.7350)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-63.745, 70.455)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.03, 36.600)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-58.2550, 66.185)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-57.035, 71.980)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-70.15, 71.065)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-5.185, 72.285)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(75.64, -75.335)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-38.125, 74.115)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-44.53, 72.895)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-50.935, 65.575)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.945, -64.6600)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-75.640, 57.340)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-61.305, 53.9850)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(2.135, 73.2)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-73.505, 47.275)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-32.330, 75.64)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-53.070, 56.730)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-74.42, 51.545)); conetype.Add(coneType.LCone);
            positions.Add(new clsPoint2D(-59.475, 42.700)); conetype.Add(coneType.LCone);
            // Last L cone, index 557.
            positions.Add(new clsPoint2D(-67.71, 54.9)); conetype.Add(coneType.LCone);
            // M cones start here, at index 558.
            positions.Add(new clsPoint2D(29.890, -7.015)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(53.070, -62.220)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(61.0, 0.305)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-27.755, 33.855)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-51.240, -68.6250)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-68.625, -10.065)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(44.225, 1.83)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(20.130, -71.065)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(43.615, 17.080)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-47.885, -51.240)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(49.715, 3.355)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(28.365, -2.135)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-57.645, 37.210)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(54.595, -40.565)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-57.340, -72.590)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(30.805, 31.415)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-53.375, 33.245)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(33.855, 8.235)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-3.05, -44.225)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-60.695, -62.220)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(15.555, 12.2)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-62.220, -14.640)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-26.840, -2.135)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(22.875, -61.305)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-7.015, 39.345)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(53.68, 26.840)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(40.26, -71.065)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(35.685, -19.825)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-26.23, 38.735)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(64.355, 61.915)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-58.255, -67.71)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(57.035, 47.275)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-37.21, 4.27)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-60.390, -57.035)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-32.025, 61.0)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-3.965, -3.05)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-40.565, 64.355)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-32.635, -66.185)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(22.570, 12.200)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(3.66, 16.165)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-15.860, 64.9650)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(31.415, 72.285)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(64.965, 21.045)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(72.285, -27.145)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(54.595, -0.305)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(69.235, -73.505)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(46.055, -13.420)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-31.720, -5.795)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(29.280, -10.980)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-4.575, 10.065)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-56.425, -17.080)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(6.710, -69.235)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-51.850, -14.030)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-50.325, -74.4200)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(52.460, -10.9800)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-4.575, -8.540)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(61.305, -33.550)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(44.225, 58.865)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-74.725, 66.490)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(46.055, 74.115)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-12.505, -20.130)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-3.66, 16.165)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(26.840, -42.395)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(28.365, -27.1450)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(18.605, 54.900)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(1.83, -51.240)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-20.13, -17.995)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-26.535, 54.5950)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(61.0, -28.365)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-61.305, -10.0650)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(44.835, 37.82)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(67.71, 66.795)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-51.240, 70.760)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-43.920, 56.4250)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-27.7550, -42.700)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(44.225, -3.6600)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(26.840, 35.685)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(54.595, 31.415)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-46.970, 46.665)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(59.475, 19.52)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-33.245, 49.715)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-54.595, -59.17)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-55.51, 28.67)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(39.955, -6.71)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-73.2, 4.27)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-64.050, -71.0650)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(34.160, 1.22)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-52.765, -64.0500)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-2.135, -31.72)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(1.22, -3.9650)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(35.380, -9.1500)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(31.415, -49.715)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(38.43, 15.555)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-3.965, -53.070)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-32.33, 14.64)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-74.42, 61.915)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-32.025, 0.0)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(55.205, -35.3800)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(3.355, -32.635)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(73.81, -71.0650)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-49.410, -56.730)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(19.520, 8.235)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-10.065, -30.8050)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(43.005, -75.9450)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-70.455, 14.335)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(75.64, -58.5600)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-59.780, -43.920)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(11.285, -65.5750)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(54.595, -74.4200)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-65.575, -4.8800)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(18.605, 61.0)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(46.360, 51.240)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(32.635, 13.725)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(38.735, 50.630)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(9.455, 47.580)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(34.770, -3.6600)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-48.19, 0.0)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(71.98, 34.160)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(17.69, -6.1000)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-36.600, 24.400)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-13.725, 5.1850)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-73.81, 29.280)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-11.895, -39.0400)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-20.740, -33.550)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-52.765, -26.8400)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(66.795, 37.8200)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(17.385, -26.535)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(41.785, 53.9850)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(28.06, 10.6750)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(56.425, 41.7850)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-57.340, -23.4850)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-58.255, -28.365)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-9.15, 34.160)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(3.965, -46.6650)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-4.27, 59.780)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-39.65, 60.0850)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(16.165, -36.6)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-53.68, -53.680)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-69.845, 9.455)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-73.810, -56.1200)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(23.18, -9.1500)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(21.655, 34.770)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-62.220, 26.2300)); conetype.Add(coneType.MCone);
            positions.Add(new clsPoint2D(-67.1, 49.105)); conetype.Add(coneType.MCone);
            // Last M cone, index 702.
            positions.Add(new clsPoint2D(-65.575, 44.225)); conetype.Add(coneType.MCone);
            // S cones, the final 30 entries, start here at index 703.
            positions.Add(new clsPoint2D(47.58, -43.615)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-68.625, 35.685)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-15.25, -74.725)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-25.315, 61.915)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(6.710, -6.1)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-72.285, -62.2200)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-56.730, 24.095)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-52.460, 39.6500)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-62.220, 63.4400)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(21.96, -35.075)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-33.245, -30.8050)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(74.725, 57.340)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-40.26, 47.275)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(40.870, -11.895)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(56.120, -30.195)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-75.9450, -0.61)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(18.910, -52.155)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-32.635, -14.640)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-66.185, 4.27)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(44.2250, 12.200)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(52.155, 44.225)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-45.140, 68.320)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(33.245, 36.905)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-5.185, 30.5)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-31.415, 37.515)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-10.370, 9.15)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-15.25, -42.700)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(-35.990, 30.500)); conetype.Add(coneType.SCone);
            positions.Add(new clsPoint2D(56.730, 14.3350)); conetype.Add(coneType.SCone);
            // Last cone, index 732; positions.Count is 733 once this line has run.
            positions.Add(new clsPoint2D(-4.575, 65.575)); conetype.Add(coneType.SCone);
        }

        /// <summary>
        /// Draws a dim × dim type map on a black background. Every pixel inside a cone's disc is
        /// set to 255 in the channel array for that cone's type: L in the first array, M in the
        /// second, S in the third. All other pixels stay 0. Each type writes only its own array, so
        /// where discs of different types overlap the channels add up instead of replacing each
        /// other.
        /// </summary>
        public Bitmap GetImage(int dim, double micronsPerPixel)
        {
            double[,] img1, img2, img3;
            img1 = new double[dim, dim];
            img2 = new double[dim, dim];
            img3 = new double[dim, dim];
            // Factor that turns micron coordinates into pixel indices; micronsPerPixel must be
            // nonzero.
            double pixelsPerMicron = 1.0 / micronsPerPixel;
            // Disc size in pixels; for micronsPerPixel = 0.5 this is round(2 × 3.965) =
            // round(7.93) = 8.
            int coneDiameterInPixels = (int)Math.Round(pixelsPerMicron * coneDiameter);
            for (int i = 0, len = positions.Count; i < len; i++)
            {
                double x = positions[i].X;
                double y = positions[i].Y;
                // Moves the origin from the mosaic centre to the image centre by adding (dim / 2)
                // pixels expressed in microns. dim / 2 is integer division, so dim = 161 also
                // centres on pixel 80. At 1 micron per pixel a 160-pixel image covers about ±80
                // microns and holds the whole mosaic. At 0.5 microns per pixel it covers only ±40
                // microns, and the outer cones fall off the image.
                x += (dim / 2) * micronsPerPixel;
                y += (dim / 2) * micronsPerPixel;
                // Nearest pixel to the cone centre. For dim = 160, micronsPerPixel = 1 and x =
                // -75.64 this is round(4.36) = 4. A cone whose centre is outside the image still
                // reaches the loops below, where the bounds test clips it.
                int x1 = (int)Math.Round(pixelsPerMicron * x);
                int y1 = (int)Math.Round(pixelsPerMicron * y);
                // The square of offsets runs from -d/2 to d/2 with integer halving. For d = 4 that
                // is -2..2, a 5 × 5 square. For an odd d such as 5 the range is still -2..2.
                for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                {
                    for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                    {
                        // Twice the offset radius, rounded, is compared with the diameter to keep
                        // a rough disc. For d = 4, offset (2,1) gives round(2 × 2.236) = 4 and is
                        // kept, while the corner (2,2) gives round(5.66) = 6 and is dropped. That
                        // leaves 21 of the 25 pixels.
                        int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                        // A disc that lies partly outside the image keeps its visible part; the
                        // rest is skipped rather than indexed.
                        if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                        {
                            // Casting both sides to int compares the same values as the plain enum
                            // tests below.
                            if ((int)conetype[i] == (int)coneType.LCone)
                                img1[k1 + x1, j1 + y1] = 255;
                            if (conetype[i] == coneType.MCone)
                                img2[k1 + x1, j1 + y1] = 255;
                            if (conetype[i] == coneType.SCone)
                                img3[k1 + x1, j1 + y1] = 255;
                        }
                    }
                }
            }
            // The first array carries the L discs, the second the M discs and the third the S
            // discs into the merged bitmap.
            return clsImage.Merge(img1, img2, img3);
        }

        /// <summary>
        /// This version takes a vector of weights (from projecting an input image onto the cone eigenvectors, and displays those (rather than LMS indicators)
        /// </summary>
        public Bitmap GetImage(int dim, double micronsPerPixel, double[] coneWeights)
        {
            // Paints each cone's disc in a grey set by its weight, over a pale background.
            // coneWeights is read by cone index, so it needs at least one entry per cone, 733 in
            // all.
            double[,] img1, img2, img3;
            img1 = new double[dim, dim];
            img2 = new double[dim, dim];
            img3 = new double[dim, dim];
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    // Uniform (255, 240, 245) background that the discs overwrite. The
                    // AverageLuminancePerCone mode of the next overload uses the same values.
                    img1[i, j] = 255;
                    img2[i, j] = 240;
                    img3[i, j] = 245;
                }
            }
            double pixelsPerMicron = 1.0 / micronsPerPixel;
            int coneDiameterInPixels = (int)Math.Round(pixelsPerMicron * coneDiameter);
            int numCones = positions.Count;
            // ex is built from the whole weight array, and its Min and Max set the grey scale used
            // for every cone below.
            clsExtremum ex = new clsExtremum(coneWeights);
            // Placement and disc shape follow the same steps as the first overload: centre offset,
            // rounding to a pixel and clipping at the edges.
            for (int i = 0; i < numCones; i++)
            {
                double x = positions[i].X;
                double y = positions[i].Y;
                x += (dim / 2) * micronsPerPixel;
                y += (dim / 2) * micronsPerPixel;
                int x1 = (int)Math.Round(pixelsPerMicron * x);
                int y1 = (int)Math.Round(pixelsPerMicron * y);
                for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                {
                    for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                    {
                        int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                        if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                        {
                            // Linear rescale of the weight. If Min and Max are the smallest and
                            // largest weights, the smallest maps to 0 and the largest to 255.
                            // Example: Min -2, Max 6 and weight 2 give 255 × 4 / 8 = 127.5. Min
                            // and Max must differ for the result to be finite.
                            double u = 255 * (coneWeights[i] - ex.Min) / (ex.Max - ex.Min);
                            // Equal values in all three arrays make the disc grey. Where discs
                            // overlap, the later cone's grey wins.
                            img1[k1 + x1, j1 + y1] = u;
                            img2[k1 + x1, j1 + y1] = u;
                            img3[k1 + x1, j1 + y1] = u;
                        }
                    }
                }
            }
            return clsImage.Merge(img1, img2, img3);
        }
        /// <summary>
        /// Overlays the mosaic on a supplied image. dim is taken from the first dimension only, yet
        /// both indices of img are read up to dim - 1, so img must be at least dim long in its
        /// second dimension too. Cones are placed with the same centring and scale as in the other
        /// overloads.
        /// </summary>
        public Bitmap GetImage(double[,] img, double micronsPerPixel, RetinalSimImageType type)
        {
            int dim = img.GetLength(0);
            double[,] img1 = new double[dim, dim];
            double[,] img2 = new double[dim, dim];
            double[,] img3 = new double[dim, dim];
            // copy input image into red, green, blue channels
            for (int i = 0; i < dim; i++)
            {
                for (int j = 0; j < dim; j++)
                {
                    // The type chooses the background. ConesOverImage copies the input into all
                    // three arrays, which gives a grey copy. AverageLuminancePerCone ignores the
                    // input here and fills the pale (255, 240, 245) background. Any other type
                    // value leaves all three arrays at 0.
                    switch (type)
                    {
                        case RetinalSimImageType.ConesOverImage:
                            img1[j, i] = img[j, i];
                            img2[j, i] = img[j, i];
                            img3[j, i] = img[j, i];
                            break;
                        case RetinalSimImageType.AverageLuminancePerCone:
                            img1[j, i] = 255;
                            img2[j, i] = 240;
                            img3[j, i] = 245;
                            break;
                    }
                }
            }
            double pixelsPerMicron = 1.0 / micronsPerPixel;
            int coneDiameterInPixels = (int)Math.Round(pixelsPerMicron * coneDiameter);
            // Each cone is handled independently. With ConesOverImage the disc is painted over
            // whatever is already there; with AverageLuminancePerCone the input is read under the
            // disc and the result is painted back.
            int numCones = positions.Count;
            for (int i = 0; i < numCones; i++)
            {
                double x = positions[i].X;
                double y = positions[i].Y;
                x += (dim / 2) * micronsPerPixel;
                y += (dim / 2) * micronsPerPixel;
                int x1 = (int)Math.Round(pixelsPerMicron * x);
                int y1 = (int)Math.Round(pixelsPerMicron * y);
                // ConesOverImage stamps pure colour discs over the grey copy.
                // AverageLuminancePerCone replaces each disc with the mean of the input beneath
                // it.
                switch (type)
                {
                    case RetinalSimImageType.ConesOverImage:
                        for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                        {
                            for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                            {
                                int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                                if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                                {
                                    // Each type writes all three arrays, so a disc fully covers
                                    // the image beneath it. Where discs overlap, a later cone
                                    // overwrites an earlier one. An L disc becomes (255, 0, 0), an
                                    // M disc (0, 255, 0) and an S disc (0, 0, 255).
                                    if ((int)conetype[i] == (int)coneType.LCone)
                                    {
                                        {
                                            img1[k1 + x1, j1 + y1] = 255;
                                            img2[k1 + x1, j1 + y1] = 0;
                                            img3[k1 + x1, j1 + y1] = 0;
                                        }
                                    }
                                    if (conetype[i] == coneType.MCone)
                                    {
                                        img1[k1 + x1, j1 + y1] = 0;
                                        img2[k1 + x1, j1 + y1] = 255;
                                        img3[k1 + x1, j1 + y1] = 0;
                                    }
                                    if (conetype[i] == coneType.SCone)
                                    {
                                        img1[k1 + x1, j1 + y1] = 0;
                                        img2[k1 + x1, j1 + y1] = 0;
                                        img3[k1 + x1, j1 + y1] = 255;
                                    }
                                }
                            }
                        }
                        break;
                    case RetinalSimImageType.AverageLuminancePerCone:
                        // First pass: sum the input over the disc pixels that lie inside the
                        // image.
                        double total = 0;
                        int pixels = 0;
                        for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                        {
                            for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                            {
                                int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                                if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                                {
                                    // Reads the original img, not img1, so discs painted for
                                    // earlier cones never leak into a later cone's mean.
                                    total += img[k1 + x1, j1 + y1];
                                    pixels++;
                                }
                            }
                        }
                        // The mean covers in-bounds pixels only. A 4-pixel disc fully inside the
                        // image averages its 21 values. If the whole disc is outside, total and
                        // pixels are both 0, the double division gives NaN and that NaN goes into
                        // the list. Nothing is painted in that case, because the same bounds test
                        // rejects every pixel.
                        double averageLuminance = total / pixels;
                        // Appends in cone order, so after one call on a new object entry i belongs
                        // to cone i. A second call appends another full set after the first.
                        this.averageLuminance.Add(averageLuminance);
                        // Second pass: paint the mean into all three arrays over exactly the
                        // pixels that produced it, giving a flat grey disc.
                        for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                        {
                            for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                            {
                                int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                                if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                                {
                                    {
                                        img1[k1 + x1, j1 + y1] = averageLuminance;
                                        img2[k1 + x1, j1 + y1] = averageLuminance;
                                        img3[k1 + x1, j1 + y1] = averageLuminance;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            // In this mode the merged result shows each cone as a uniform patch of its own mean
            // luminance.
            return clsImage.Merge(img1, img2, img3);
        }

        /// <summary>
        /// Computes cone eigen images
        /// </summary>
        public void Training1(string path, double micronsPerPixel)
        {
            // Ten fixed names are appended directly to path, so path must end with a directory
            // separator. Column l of X becomes the response of every cone to image l, and the
            // order of these names fixes the order of the entries in every Test1 result.
            string[] filenames =
            {
                "C160.jpg", "D160.jpg", "H160.jpg", "K160.jpg", "N160.jpg", "O160.jpg", "R160.jpg", "S160.jpg", "V160.jpg", "Z160.jpg"
            };
            int numCones = positions.Count;
            int numImages = filenames.Length;
            // X has one row per cone and one column per training image: 733 × 10.
            GeneralMatrix X = new GeneralMatrix(numCones, numImages);
            for (int l = 0; l < numImages; l++)
            {
                // Only the green channel is read. dim is the first dimension, and the image is
                // treated as dim × dim, so training images should be square.
                double[,] img = clsImage.Bitmap2Double(new Bitmap(path + filenames[l]), ChannelType.Green);
                int dim = img.GetLength(0); ;
                double pixelsPerMicron = 1.0 / micronsPerPixel;
                int coneDiameterInPixels = (int)Math.Round(pixelsPerMicron * coneDiameter);
                for (int i = 0, len = positions.Count; i < len; i++)
                {
                    double x = positions[i].X;
                    double y = positions[i].Y;
                    // Same centring as GetImage: micron (0,0) lands on pixel dim/2. Training
                    // images must share the mosaic's centre and micronsPerPixel for a row of X to
                    // measure the same retinal spot in every column.
                    x += (dim / 2) * micronsPerPixel;
                    y += (dim / 2) * micronsPerPixel;
                    int x1 = (int)Math.Round(pixelsPerMicron * x);
                    int y1 = (int)Math.Round(pixelsPerMicron * y);
                    // total and pixels restart for each cone, so each entry is a separate mean.
                    double total = 0;
                    int pixels = 0;
                    for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                    {
                        for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                        {
                            int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                            if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                            {
                                // Adds the raw green value under each in-bounds disc pixel.
                                total += img[k1 + x1, j1 + y1];
                                pixels++;
                            }
                        }
                    }
                    // The mean is over in-bounds disc pixels only. If a whole disc falls outside
                    // the image, pixels is 0 and the cone reads as 255, as in Training2.
                    double averageLuminance = total / pixels;
                    if (pixels == 0)
                        averageLuminance = 255;
                    // Row i, column l holds the mean that cone i sees in image l.
                    X.SetElement(i, l, averageLuminance);
                }
            }
            // Decomposes X as U S Vᵀ; with more cones than images U is 733 × 10 and S and V are 10
            // × 10.
            svd = X.SVD();
            GeneralMatrix V = svd.GetV();
            GeneralMatrix UT = svd.GetU().Transpose();
            GeneralMatrix S = svd.S;
            // Replaces each nonzero singular value with its reciprocal and leaves exact zeros at
            // 0. This is the standard step that turns the decomposition into a pseudo-inverse
            // without dividing by zero.
            for (int i = 0; i < S.RowDimension; i++)
            {
                double u = S.GetElement(i, i);
                if (u != 0)
                    S.SetElement(i, i, 1 / u);
            }
            // V S⁺ Uᵀ is the Moore–Penrose pseudo-inverse of X, 10 × 733. Multiplied by a cone
            // vector x, it gives the ten coefficients c for which X c comes closest to x in the
            // least-squares sense.
            a1Matrix = V * S * UT;
        }

        /// <summary>
        /// Computes cone eigen images, with cone position displacements
        /// </summary>
        public void Training2(string path, double micronsPerPixel, int numDisplacements)
        {
            // Same ten training names as Training1, also appended directly to path.
            string[] filenames =
            {
                "C160.jpg", "D160.jpg", "H160.jpg", "K160.jpg", "N160.jpg", "O160.jpg", "R160.jpg", "S160.jpg", "V160.jpg", "Z160.jpg"
            };
            int numCones = positions.Count;
            int numImages = filenames.Length;
            // Each image contributes numDisplacements columns, one per random shift, so X is 733 ×
            // (10 × numDisplacements). Column l × numDisplacements + j holds shift j of image l.
            GeneralMatrix X = new GeneralMatrix(numCones, numImages * numDisplacements);
            // One-hot label matrix: column c holds a single 1, in the row of the image that
            // produced column c of X.
            GeneralMatrix yMatrix = new GeneralMatrix(numImages, numImages * numDisplacements);
            // Unseeded, so the shifts, and hence a2Matrix, change from run to run.
            Random rx = new Random();
            // Half-width of the shift range in microns: 61.
            double displaceMag = 122.0 / 2;
            for (int l = 0; l < numImages; l++)
            {
                double[,] img = clsImage.Bitmap2Double(new Bitmap(path + filenames[l]), ChannelType.Green);
                int dim = img.GetLength(0); ;
                double pixelsPerMicron = 1.0 / micronsPerPixel;
                // Scale and disc size depend only on micronsPerPixel and stay the same for every
                // image and shift.
                int coneDiameterInPixels = (int)Math.Round(pixelsPerMicron * coneDiameter);
                int numCones2 = positions.Count;
                for (int j = 0; j < numDisplacements; j++)
                {
                    // Example: numDisplacements = 5, image l = 2 and shift j = 3 set row 2, column
                    // 13.
                    yMatrix.SetElement(l, l * numDisplacements + j, 1);
                    // dx and dy are each uniform in [-61, 61) microns and are shared by every cone
                    // in this column, so the whole mosaic moves as one rigid block.
                    double dx = displaceMag * 2 * (rx.NextDouble() - 0.5);
                    double dy = displaceMag * 2 * (rx.NextDouble() - 0.5);
                    for (int i = 0; i < numCones2; i++)
                    {
                        double x = positions[i].X;
                        double y = positions[i].Y;
                        // The shift is added in microns before the pixel conversion, so at 0.5
                        // microns per pixel a 61-micron shift moves the discs by 122 pixels.
                        x += (dim / 2) * micronsPerPixel + dx;
                        y += (dim / 2) * micronsPerPixel + dy;
                        // After the shift the remaining steps match Training1: round to a pixel,
                        // then average the clipped disc.
                        int x1 = (int)Math.Round(pixelsPerMicron * x);
                        int y1 = (int)Math.Round(pixelsPerMicron * y);
                        double total = 0;
                        int pixels = 0;
                        for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                        {
                            for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                            {
                                int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                                if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                                {
                                    total += img[k1 + x1, j1 + y1];
                                    pixels++;
                                }
                            }
                        }
                        // A shifted mosaic can push whole discs off the image. The 0/0 NaN for
                        // such a cone is replaced by 255 just below.
                        double averageLuminance = total / pixels;
                        if (pixels == 0)
                        {
                            averageLuminance = 255;
                        }
                        // Writes the cone's mean into the column for image l, shift j, matching
                        // the label set in yMatrix.
                        X.SetElement(i, l * numDisplacements + j, averageLuminance);
                    }
                }
            }
            // Decomposition of the displaced matrix; its size grows with numDisplacements through
            // the number of columns N = 10 × numDisplacements.
            svd = X.SVD();
            GeneralMatrix V = svd.GetV();
            GeneralMatrix UT = svd.GetU().Transpose();
            GeneralMatrix S = svd.S;
            // Same reciprocal step as in Training1; exact zero singular values stay 0.
            for (int i = 0; i < S.RowDimension; i++)
            {
                double u = S.GetElement(i, i);
                if (u != 0)
                    S.SetElement(i, i, 1 / u);
            }
            // yMatrix times the pseudo-inverse of X is the least-squares solution A of A X =
            // yMatrix, 10 × 733. Row l of A applied to a cone vector sums the pseudo-inverse
            // coefficients over image l's numDisplacements columns, giving one score per training
            // image.
            a2Matrix = yMatrix * V * S * UT;
        }

        /// <summary>
        /// Generates weight vector for the A1 or A2 matrix using cone image
        /// </summary>
        public double[] Test1(string filename, double micronsPerPixel, RetinalSimTestType type)
        {
            // Reads the green channel of one image as the cone input. It must use the same scale
            // and centring as the training images for row i to mean cone i.
            double[,] img = clsImage.Bitmap2Double(new Bitmap(filename), ChannelType.Green);
            int dim = img.GetLength(0); ;
            double pixelsPerMicron = 1.0 / micronsPerPixel;
            // The disc size has to equal the one used in training, so micronsPerPixel must also
            // match.
            int coneDiameterInPixels = (int)Math.Round(pixelsPerMicron * coneDiameter);
            int numCones = positions.Count;
            // A single column with one entry per cone, laid out like one column of the training
            // matrices.
            GeneralMatrix X = new GeneralMatrix(numCones, 1);
            for (int i = 0; i < numCones; i++)
            {
                double x = positions[i].X;
                double y = positions[i].Y;
                x += (dim / 2) * micronsPerPixel;
                y += (dim / 2) * micronsPerPixel;
                int x1 = (int)Math.Round(pixelsPerMicron * x);
                int y1 = (int)Math.Round(pixelsPerMicron * y);
                double total = 0;
                int pixels = 0;
                for (int j1 = -coneDiameterInPixels / 2; j1 <= coneDiameterInPixels / 2; j1++)
                {
                    for (int k1 = -coneDiameterInPixels / 2; k1 <= coneDiameterInPixels / 2; k1++)
                    {
                        int dist = (int)Math.Round(2 * Math.Sqrt(k1 * k1 + j1 * j1));
                        if (dist <= coneDiameterInPixels && k1 + x1 >= 0 && k1 + x1 < dim && j1 + y1 >= 0 && j1 + y1 < dim)
                        {
                            total += img[k1 + x1, j1 + y1];
                            pixels++;
                        }
                    }
                }
                double averageLuminance = total / pixels;
                // Same fallback as in training, so a cone whose disc lies fully outside the image
                // reads 255 here too.
                if (pixels == 0)
                    averageLuminance = 255;
                X.SetElement(i, 0, averageLuminance);
            }
            // Test1 multiplies by a1Matrix, which Training1 must have filled; Test2 multiplies by
            // a2Matrix from Training2. Either way Y is 10 × 1, one value per training image. Any
            // other type value leaves Y null.
            GeneralMatrix Y = null;
            switch (type)
            {
                case RetinalSimTestType.Test1:
                    // Least-squares coefficients: how much of each training image's cone pattern
                    // is needed to rebuild this one.
                    Y = a1Matrix * X;
                    break;
                case RetinalSimTestType.Test2:
                    // Scores from the Training2 label map, one per training image, each summed
                    // over that image's shifted samples.
                    Y = this.a2Matrix * X;
                    break;
            }
            // Copies the single column into a plain array in training-name order, C160.jpg first
            // and Z160.jpg last.
            double[] x1a = new double[Y.RowDimension];
            for (int i = 0; i < Y.RowDimension; i++)
            {
                x1a[i] = Y.GetElement(i, 0);
            }
            return x1a;
        }

    }
}
