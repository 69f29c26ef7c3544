/*
 * Holds a progressive spectacle-lens surface as a grid of sag heights together with its optical
 * parameters, fits those heights with a Zernike expansion and turns the fitted curvature into
 * power maps. Either Load overload replaces the fit. The catalogue form copies a built-in square
 * table into sag and fits it on a radius of half the diameter, while the point form converts a
 * measured cloud to polar coordinates and fits it directly. Both then build a
 * clsDifferentialGeometry on a 101 by 101 grid. MeanSurfacePower, SurfaceAstigmatism and
 * AstigmatismOrientation read only that object plus index and progressiveSurf, so a Load must run
 * before any of them. ImportTextArray is a static helper that reads a tab-separated grid from a
 * text file and formats it in the same dim and data style the catalogue cases use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace Theta
{
	/// <summary>
	/// Both Load overloads share this state and overwrite it one field at a time, so a value set by
	/// one call can outlive it. The derived maps are recomputed on every property read rather than
	/// cached.
	/// </summary>
	public class clsProgressiveLens
	{
        /// <summary>
        /// Sag heights indexed [x, y]: x is the position within a source row and y is the row.
        /// Entries equal to noData lie outside the sampled area. Only the catalogue Load and the
        /// Sag setter write this array; the point-cloud Load leaves it as it was.
        /// </summary>
        private double[,] sag;
        /// <summary>
        /// Full aperture in the same units as the sag tables. The catalogue fit uses half of it as
        /// its radius, so 70 gives 35. The point-cloud Load sets it to twice its cutoff radius.
        /// </summary>
        private double diameter;
        /// <summary>
        /// Distance and add powers in dioptres, stored with each catalogue case and open to the
        /// setters. The Zernike fits and the derived maps in this class do not take them as inputs.
        /// </summary>
        private double totalDistancePower;
        private double addPower;
        /// <summary>
        /// Power of the opposite surface in dioptres, stored per catalogue case alongside the
        /// progressive surface.
        /// </summary>
        private double otherSurfacePower;
        /// <summary>
        /// Refractive index. Every curvature-to-power conversion here is scaled by (index - 1). The
        /// point-cloud Load takes it from its argument; each catalogue case sets its own.
        /// </summary>
        private double index;
        /// <summary>
        /// Every catalogue case assigns centerThickness. Only the US06019470, US06669337 and
        /// US06685316 cases assign the four fitting-position fields below. Any other case keeps
        /// whatever an earlier Load on the same instance left in them.
        /// </summary>
        private double centerThickness;
        private double prismThinning;
        private double interpupillaryDistance;
        private double vertexDistance;
        private double pantoscopicAngle;
        /// <summary>
        /// Which side carries the progressive surface. MeanSurfacePower negates its result for
        /// objectSide; SurfaceAstigmatism ignores it.
        /// </summary>
        private PALsurface progressiveSurf;
        /// <summary>
        /// Marker for missing samples, set to -9999 by the constructor. The catalogue tables use
        /// the same number, so their -9999 cells are treated as outside the surface by the fits and
        /// the maps.
        /// </summary>
        private double noData;
        /// <summary>
        /// Descriptive text set by each catalogue case. The point-cloud Load does not touch these,
        /// so they keep describing the last catalogue design.
        /// </summary>
        private string company;
        private string comments;
        private string title;
        /// <summary>
        /// Current Zernike fit. Each Load replaces it; the ZFit property builds one itself only
        /// while it is still null.
        /// </summary>
        private clsZernike zfit;
        private clsRBFFit rbfFit;
        /// <summary>
        /// Curvature data sampled from zfit. Every derived map dereferences it, so those members
        /// throw NullReferenceException until one of the Load overloads has run.
        /// </summary>
        private clsDifferentialGeometry diffGeom;
        /// <summary>
        /// Set only through the public properties. Neither Load assigns them, so they survive
        /// reloading a different design.
        /// </summary>
        private clsPoint2D distanceReferencePoint;
        private clsPoint2D nearReferencePoint;
        /// <summary>
        /// Copies of the points given to the point-cloud Load. The field is null until that
        /// overload runs, and the catalogue Load leaves it unchanged.
        /// </summary>
        private List<clsPoint3D> points;
        /// <summary>
        /// This is the order used when a case does not set its own. The catalogue Load resets it
        /// to 12 before choosing a case; otherwise it persists across Load calls on the same instance.
        /// </summary>
        private int defaultOrder = 12;

        /// <summary>
        /// Only noData is set here. Apart from the initializer of defaultOrder, every other field
        /// keeps its default until a Load or a setter assigns it.
        /// </summary>
        public clsProgressiveLens()
        {
            this.noData = -9999;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller who edits it changes this
        /// instance.
        /// </summary>
        public List<clsPoint3D> Points
        {
            get { return this.points; }
        }

        public clsPoint2D DistanceReferencePoint
        {
            get { return this.distanceReferencePoint; }
            set { this.distanceReferencePoint = value; }
        }
        public clsPoint2D NearReferencePoint
        {
            get { return this.nearReferencePoint; }
            set { this.nearReferencePoint = value; }
        }
        public clsRBFFit RBFFit
        {
            get { return this.rbfFit; }
        }
        public double TotalDistancePower
        {
            get { return this.totalDistancePower; }
            set { this.totalDistancePower = value; }
        }
        public double OtherSurfacePower
        {
            get { return this.otherSurfacePower;}
            set { this.otherSurfacePower = value; }
        }
        public double AddPower
        {
            get { return this.addPower; }
            set { this.addPower = value; }
        }
        public clsDifferentialGeometry DiffGeom
        {
            get { return this.diffGeom; }
        }
        /// <summary>
        /// MeanSurfacePower checks this value on every read. Changing it after a Load therefore
        /// flips the sign of the next mean-power map without refitting.
        /// </summary>
        public PALsurface ProgressiveSurf
        {
            get { return this.progressiveSurf; }
            set { this.progressiveSurf = value; }
        }
        /// <summary>
        /// Assigning a new array does not refit. zfit and diffGeom keep describing the previous
        /// surface, and ZFit rebuilds only when zfit is null.
        /// </summary>
        public double[,] Sag
        {
            get { return this.sag; }
            set { this.sag = value; }
        }
        /// <summary>
        /// Read-only here: only the catalogue Load assigns title and comments.
        /// </summary>
        public string Title
        {
            get { return this.title; }
        }
        public string Comments
        {
            get { return this.comments; }
        }
        public double Diameter
        {
            get { return this.diameter; }
        }
        /// <summary>
        /// Exposed so callers can tell missing cells apart in Sag, MeanSurfacePower and
        /// SurfaceAstigmatism, all of which use this same value.
        /// </summary>
        public double NoData
        {
            get { return this.noData; }
        }
        public double Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// After either Load has run, zfit is already set and this getter just returns it. The lazy
        /// branch is reached only on an instance that has never been loaded.
        /// </summary>
        public clsZernike ZFit
        {
            get
            {
                if (this.zfit == null)
                {
                    // The fit radius is half the diameter, and the order is whatever defaultOrder
                    // currently holds: 12 from the initializer, or the value the last catalogue
                    // case chose.
                    this.zfit = new clsZernike(this.sag, 0.5 * this.diameter, this.defaultOrder, this.noData);
                }
                return this.zfit;
            }
        }

        /// <summary>
        /// Converts mean curvature into dioptres. The factor 1000 takes curvature per millimetre,
        /// the unit the diameters are given in, to per metre. The eye side uses 1000 × (index − 1)
        /// × H and the object side uses the negated value. For example, H = 0.004 with index 1.5
        /// gives 2.0 D on the eye side and −2.0 D on the object side.
        /// </summary>
        public double[,] MeanSurfacePower
        {
            get
                {
                    // The size is fixed at 101 rather than read from MeanCurvature. It matches the
                    // 101-point grid that both Load overloads pass to clsDifferentialGeometry; if
                    // that grid changed, this loop would index past or stop short of the curvature
                    // array.
                    int n = 101;
                    double[,] msp = new double[n,n];
                    for (int i = 0; i < n; i++)
                    {
                        for (int j = 0; j < n; j++)
                        {
                            // Missing curvature cells are copied as noData instead of being
                            // scaled, so -9999 never turns into a power value.
                            if (this.diffGeom.MeanCurvature[j,i] != noData)
                            {
                                if (this.progressiveSurf == PALsurface.objectSide)
                                {
                                    // (1 − index) is the negative of (index − 1), so an
                                    // object-side surface with the same curvature reports the
                                    // opposite sign.
                                    msp[j,i] = 1000.0 * (1.0 - this.index) * this.diffGeom.MeanCurvature[j,i];
                                }
                                else
                                {
                                    msp[j,i] = 1000.0 * (this.index - 1.0) * this.diffGeom.MeanCurvature[j,i];
                                }
                            }
                            else
                            {
                                msp[j,i] = noData;
                            }
                        }
                    }
                    return msp;
                }
        }
        /// <summary>
        /// Astigmatism in dioptres, computed as 1000 × (index − 1) × the stored curvature
        /// difference. The array is sized from the curvature data itself, and unlike
        /// MeanSurfacePower the sign does not depend on progressiveSurf. With index 1.66 and a
        /// stored value of 0.002, the result is 1000 × 0.66 × 0.002 = 1.32 D.
        /// </summary>
        public double[,] SurfaceAstigmatism
        {
            get
            {
                // Only the first dimension is read and used for both loops, so the array is taken
                // to be square.
                int n = this.diffGeom.Astigmatism.GetLength(0);
                double[,] surfaceastigmatism = new double[n, n];
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        // As in MeanSurfacePower, missing cells pass through as noData rather than
                        // being multiplied.
                        if (this.diffGeom.Astigmatism[j, i] != noData)
                        {
                            surfaceastigmatism[j, i] = 1000.0 * (this.index - 1.0) * this.diffGeom.Astigmatism[j, i];
                        }
                        else
                        {
                            surfaceastigmatism[j, i] = noData;
                        }
                    }
                }
                return surfaceastigmatism;
            }
        }

        /// <summary>
        /// Replaces the surface with one built-in catalogue design. The switch fills a flat table
        /// and the lens parameters; the table then becomes sag, and both the Zernike fit and the
        /// 101-point differential geometry are rebuilt from it. The point list and the reference
        /// points are left as they were.
        /// </summary>
        public void Load(PALnumber pal)
		{
			// dim stays 0 for an enum value that has no case. sag then becomes a 0 by 0 array and
			// the copy loop runs zero times, so data is never read while it is still null.
			int dim = 0;
			double[] data = null;
			this.defaultOrder = 12;
			// Each case sets the grid size, the sag table and the lens parameters. A case that
			// does not assign defaultOrder uses 12, set just above. Other fields a case does not
			// touch carry over from an earlier Load on the same instance.
			switch (pal)
			{
				// A 23 by 23 table, so 529 values read row by row. The order of 10 assigned at the
				// end of this case replaces the 12 set before the switch.
				case PALnumber.US04055379_26:
					dim = 23;
					data = new double[] {
						-9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, 11.7723, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, -9999, -9999, -9999, 11.251, 10.5249, 10.0111, 9.7044, 9.6024, 9.7044, 10.0111, 10.5249, 11.251, -9999, -9999, -9999, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, -9999, 11.3542, 10.2162, 9.2973, 8.59, 8.0886, 7.7892, 7.6897, 7.7892, 8.0886, 8.59, 9.2973, 10.2162, 11.3542, -9999, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, 10.9385, 9.6024, 8.4895, 7.5903, 6.8978, 6.4068, 6.1136, 6.0161, 6.1136, 6.4068, 6.8978, 7.5903, 8.4895, 9.6024, 10.9385, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, 10.9385, 9.3989, 8.0886, 6.9964, 6.1136, 5.4334, 4.9511, 4.663, 4.5671, 4.663, 4.9511, 5.4334, 6.1136, 6.9964, 8.0886, 9.3989, 10.9385, -9999, -9999, -9999,
						-9999, -9999, 11.3542, 9.6024, 8.0886, 6.7994, 5.7242, 4.8549, 4.185, 3.7097, 3.4259, 3.3315, 3.4259, 3.7097, 4.185, 4.8549, 5.7242, 6.7994, 8.0886, 9.6024, 11.3542, -9999, -9999,
						-9999, -9999, 10.2162, 8.4895, 6.9964, 5.7242, 4.663, 3.8046, 3.143, 2.6735, 2.3931, 2.2998, 2.3931, 2.6735, 3.143, 3.8046, 4.663, 5.7242, 6.9964, 8.4895, 10.2162, -9999, -9999,
						-9999, 11.2501, 9.2973, 7.5903, 6.1136, 4.8549, 3.8046, 2.9549, 2.2998, 1.8349, 1.5572, 1.4648, 1.5572, 1.8349, 2.2998, 2.9549, 3.8046, 4.8549, 6.1136, 7.5903, 9.2973, 11.2501, -9999,
						-9999, 10.5249, 8.59, 6.8978, 5.4334, 4.185, 3.143, 2.2998, 1.6497, 1.1883, 0.9126, 0.8209, 0.9126, 1.1883, 1.6497, 2.2998, 3.143, 4.185, 5.4334, 6.8978, 8.59, 10.5249, -9999,
						-9999, 10.0111, 8.0886, 6.4068, 4.9511, 3.7097, 2.6735, 1.8349, 1.1883, 0.7293, 0.4551, 0.3639, 0.4551, 0.7293, 1.1883, 1.8349, 2.6735, 3.7097, 4.9511, 6.4068, 8.0886, 10.0111, -9999,
						-9999, 9.7044, 7.7892, 6.1136, 4.663, 3.4259, 2.3931, 1.5572, 0.9126, 0.4551, 0.1817, 0.0908, 0.1817, 0.4551, 0.9126, 1.5572, 2.3931, 3.4259, 4.663, 6.1136, 7.7892, 9.7044, -9999,
						11.7723, 9.6024, 7.6897, 6.0161, 4.5671, 3.3315, 2.2998, 1.4648, 0.8209, 0.3639, 0.0908, 0.0000, 0.0908, 0.3639, 0.8209, 1.4648, 2.2998, 3.3315, 4.5671, 6.0161, 7.6897, 9.6024, 11.7723,
						-9999, 10.0437, 8.0558, 6.3310, 4.8480, 3.5902, 2.5446, 1.7013, 1.0527, 0.5869, 0.2341, 0.1169, 0.2341, 0.5869, 1.0527, 1.7013, 2.5446, 3.5902, 4.8480, 6.3310, 8.0558, 10.0437, -9999,
						-9999, 10.7900, 8.7773, 7.0322, 5.5327, 4.2614, 3.2051, 2.2459, 1.5368, 0.9416, 0.5869, 0.4691, 0.5869, 0.9416, 1.5368, 2.2459, 3.2051, 4.2614, 5.5327, 7.0322, 8.7773, 10.7900, -9999,
						-9999, 11.8248, 9.7765, 8.0026, 6.4796, 5.1874, 4.0379, 2.9874, 2.1374, 1.5368, 1.1790, 1.0602, 1.1790, 1.5368, 2.1374, 2.9874, 4.0379, 5.1874, 6.4796, 8.0026, 9.7765, 11.8248, -9999,
						-9999, 13.2360, 11.1373, 9.3203, 7.7072, 6.2597, 4.9732, 3.8487, 2.9874, 2.3791, 2.0168, 1.8965, 2.0168, 2.3791, 2.9874, 3.8487, 4.9732, 6.2597, 7.7072, 9.3203, 11.1373, 13.2360, -9999,
						-9999, -9999, 12.8313, 10.8494, 9.0813, 7.5083, 6.1179, 4.9732, 4.0969, 3.4782, 3.1098, 2.9874, 3.1098, 3.4782, 4.0969, 4.9732, 6.1179, 7.5083, 9.0813, 10.8494, 12.8313, -9999, -9999,
						-9999, -9999, 14.7386, 12.5938, 10.6902, 9.0090, 7.5463, 6.3752, 5.4794, 4.8472, 4.4709, 4.3460, 4.4709, 4.8472, 5.4794, 6.3752, 7.5463, 9.0090, 10.6902, 12.5938, 14.7386, -9999, -9999,
						-9999, -9999, -9999, 14.6274, 12.5849, 10.7855, 9.2789, 8.0741, 7.1535, 6.5042, 6.1179, 5.9897, 6.1179, 6.5042, 7.1535, 8.0741, 9.2789, 10.7855, 12.5849, 14.6274, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, 14.8113, 12.9059, 11.3432, 10.0959, 9.1438, 8.4730, 8.0741, 7.9417, 8.0741, 8.4730, 9.1438, 10.0959, 11.3432, 12.9059, 14.8113, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, -9999, 15.4113, 13.7770, 12.4754, 11.4835, 10.7855, 10.3707, 10.2331, 10.3707, 10.7855, 11.4835, 12.4754, 13.7770, 15.4113, -9999, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, -9999, -9999, -9999, 15.2607, 14.2179, 13.4851, 13.0501, 12.9059, 13.0501, 13.4851, 14.2179, 15.2607, -9999, -9999, -9999, -9999, -9999, -9999, -9999,
						-9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, 16.0183, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999, -9999}; this.comments = "A multifocal ophthalmic lens is described on which one refractive surface is formed to provide a plurality of vertically juxtaposed viewing zones each of which has constant dioptric focal power. The constant dioptric focal power in the various zones increases successively from top to bottom of the multifocal ophthalmic lens. The refractive surface in the zones other than the viewing zone having the lowest focal power at the top of the lens is divided into a plurality of laterally disposed areas. In those areas near the periphery of the lens, the lens is provided with an aspheric surface formed from sections of a figure of revolution such that the principal axes of astigmatism lie in vertical and horizontal planes so that a wearer of the multifocal ophthalmic lens continues to perceive horizontal lines as being horizontal and vertical lines as being vertical and unbroken. However, the height of the ledge which exists between the various zones is restricted to a minimum height over the entire width of the lens which may then be blended during the manufacturing process into the adjacent viewing zones such that the dividing lines between the various viewing zones are rendered invisible.";
					this.title="Multifocal Lens"; this.company="American Optical"; 
					// Half of 88, which is 44, becomes the radius passed to clsZernike after the
					// switch.
					this.diameter=88;//mm
					this.totalDistancePower=2.0;//D, acc to patent, this is the total power of eyewear
					this.addPower=2.0;//D
					// This is the only objectSide case in the switch, so MeanSurfacePower reports
					// negated power for this design.
					this.progressiveSurf=PALsurface.objectSide;
					this.otherSurfacePower=6.5; this.index=1.498;
					// Any assignment to defaultOrder before the break takes effect, because the
					// fit after the switch is the first place that reads it.
					this.centerThickness=4.0; defaultOrder = 10;
					break;
				// A 13 by 13 table (169 values) fitted at order 7, the lowest order in the switch.
				// The four fitting-position fields are set to zero here so that values left by a
				// Rodenstock case do not carry over.
				case PALnumber.US06019470_6:
					dim=13; 
					this.defaultOrder = 7;
					data = new double[]{ -9999,	-9999,	-9999,	-9999,	4.63,	4.28,	4.16,	4.28,	4.63,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	3.91,	3.34,	2.99,	2.87,	2.99,	3.34,	3.92,	-9999,	-9999,	-9999,
						-9999,	-9999,	3.66,	2.86,	2.29,	1.94,	1.83,	1.94,	2.29,	2.86,	3.66,	-9999,	-9999,
						-9999,	3.86,	2.84,	2.05,	1.48,	1.14,	1.02,	1.14,	1.48,	2.05,	2.85,	3.86,	-9999,
						-9999,	3.27,	2.26,	1.48,	0.91,	0.57,	0.45,	0.57,	0.91,	1.48,	2.27,	3.28,	-9999,
						-9999,	2.90,	1.90,	1.12,	0.56,	0.23,	0.11,	0.23,	0.57,	1.13,	1.91,	2.92,	-9999,
						3.95,	2.74,	1.75,	0.98,	0.44,	0.11,	0.000,	0.11,	0.44,	0.99,	1.77,	2.77,	3.99,	
						-9999,	2.77,	1.79,	1.05,	0.52,	0.21,	0.11,	0.21,	0.52,	1.06,	1.82,	2.81,	-9999,	
						-9999,	2.99,	2.03,	1.30,	0.80,	0.52,	0.42,	0.51,	0.80,	1.32,	2.07,	3.05,	-9999,	
						-9999,	3.41,	2.46,	1.75,	1.27,	1.01,	0.91,	0.99,	1.26,	1.77,	2.51,	3.48,	-9999,	
						-9999,	-9999,	3.08,	2.38,	1.92,	1.66,	1.57,	1.63,	1.90,	2.40,	3.13,	-9999,	-9999,	
						-9999,	-9999,	-9999,	3.19,	2.73,	2.47,	2.38,	2.44,	2.70,	3.20,	-9999,	-9999,	-9999,	
						-9999,	-9999,	-9999,	-9999,	3.70,	3.44,	3.34,	3.41,	3.67,	-9999,	-9999,	-9999,	-9999};
					// The summary is built by appending fragments. Each fragment except the last
					// ends in a space so words do not run together.
					this.comments = "A progressive multifocal lens used for correction of vision includes a progressive refractive surface positioned "; 
					this.comments+= "closest to the user's eye when the lens is worn by the user, and a second surface on an object side of the lens. ";
					this.comments+= "Because the base curve of the second surface can be a constant spherical surface, it is possible to prevent ";
					this.comments+= "variations in magnification due to shape factors. In addition, differences in magnification between a distance-vision "; 
					this.comments+= "region and a near-vision region of the progressive multifocal lens are reduced, and variations in the magnification "; 
					this.comments+= "of a progressive refractive region in the progressive multifocal lens can be suppressed. Accordingly, image jumping "; 
					this.comments+= "and warping due to differences in magnification are reduced, resulting in a comfortable visual field for the user. "; 
					this.comments+= "A progressive multifocal lens for correction of astigmatism includes a progressive refractive surface and a toric "; 
					this.comments+= "surface that are combined to form a composite surface positioned closest to the user's eye when the lens is worn by the user.";
					this.title= "Progressive multifocal lens and manufacturing method of eyeglass lens and progressive multifocal lens";
					// The four US06019470 cases share diameter 70, distance power −2, add 2.0,
					// otherSurfacePower 4, index 1.662 and thickness 3; only their tables differ.
					this.company="Seiko Epson"; this.diameter=70; this.totalDistancePower=-2; this.addPower=2.0;
					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4; this.index=1.662;
					this.centerThickness=3;
					this.prismThinning=0; this.interpupillaryDistance=0; this.vertexDistance=0; this.pantoscopicAngle=0;
					break;
                // Same parameters and order as US06019470_6. The table is spread over fewer source
                // lines, but only the sequence of values matters, because the copy loop reads it
                // as one flat row-major list of 169 values.
                case PALnumber.US06019470_12:
                    dim=13; 
					this.defaultOrder = 7;
					data = new double[]{
        -9999,	-9999,	-9999,	-9999,	4.79,	4.32,	4.16,	4.32,	4.79,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.28,	3.49,	3.03,	2.87,	3.03,	3.49,	4.28,	-9999,	-9999,	-9999, 
						-9999,	-9999,	4.3,	3.22,	2.45,	1.96,	1.83,	1.96,	2.45,	3.22,	4.31,	-9999,	-9999,	-9999,	4.87,	3.48,	2.4,	1.64,	1.18,	1.02,	1.18,	1.64,	2.4,	3.48,	4.88,	-9999,	-9999,	
						4.27,	2.89,	1.82,	1.06,	0.61,	0.45,	0.61,	1.06,	1.83,	2.9,	4.28,	-9999,	-9999,	3.9,	2.53,	1.47,	0.72,	0.26,	0.11,	0.27,	0.72,	1.48,	2.54,	3.92,	-9999,	5.42,	3.73,	2.38,	1.33,	0.59,	0.15,	0,	0.15,	0.59,	1.34,	2.39,	3.76,	5.45,	-9999,	3.76,	2.42,	1.39,	
						0.67,	0.25,	0.11,	0.25,	0.68,	1.41,	2.45,	3.8,	-9999,	-9999,	3.98,	2.66,	1.65,	0.96,	0.56,	0.42,	0.55,	0.96,	1.67,	2.7,	4.05,	-9999,	-9999,	4.41,	3.09,	2.1,	1.43,	1.05,	0.91,	1.02,	1.42,	2.12,	3.14,	4.48,	-9999,	-9999,	-9999,	3.71,	2.73,	2.07,	1.7,	1.57,	1.67,	
						2.05,	2.75,	3.76,	-9999,	-9999,	-9999,	-9999,	-9999,	3.54,	2.88,	2.51,	2.38,	2.48,	2.86,	3.55,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	3.86,	3.48,	3.34,	3.45,	3.83,	-9999,	-9999,	-9999,	-9999};
					this.comments = "A progressive multifocal lens used for correction of vision includes a progressive refractive surface positioned "; 
					this.comments+= "closest to the user's eye when the lens is worn by the user, and a second surface on an object side of the lens. ";
					this.comments+= "Because the base curve of the second surface can be a constant spherical surface, it is possible to prevent ";
					this.comments+= "variations in magnification due to shape factors. In addition, differences in magnification between a distance-vision "; 
					this.comments+= "region and a near-vision region of the progressive multifocal lens are reduced, and variations in the magnification "; 
					this.comments+= "of a progressive refractive region in the progressive multifocal lens can be suppressed. Accordingly, image jumping "; 
					this.comments+= "and warping due to differences in magnification are reduced, resulting in a comfortable visual field for the user. "; 
					this.comments+= "A progressive multifocal lens for correction of astigmatism includes a progressive refractive surface and a toric "; 
					this.comments+= "surface that are combined to form a composite surface positioned closest to the user's eye when the lens is worn by the user.";
					this.title= "Progressive multifocal lens and manufacturing method of eyeglass lens and progressive multifocal lens";
					this.company="Seiko Epson"; this.diameter=70; this.totalDistancePower=-2; this.addPower=2.0;
					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4; this.index=1.662;
					this.centerThickness=3;
					this.prismThinning=0; this.interpupillaryDistance=0; this.vertexDistance=0; this.pantoscopicAngle=0;
                    break;
                // The table text in this case matches the US06019470_27 case value for value, so
                // the two load the same surface with the same parameters.
                case PALnumber.US06019470_17:
                    dim=13; 
					this.defaultOrder = 7;
					data = new double[]{
		-9999,	-9999,	-9999,	-9999,	4.78,	4.32,	4.16,	4.32,	4.78,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.25,	3.49,	3.03,	2.87,	3.03,	3.49,	4.26, 
		-9999,	-9999,	-9999,	-9999,	-9999,	4.27,	3.2,	2.44,	1.98,	1.83,	1.98,	2.44,	3.2,	4.27,	-9999,	-9999,	-9999,	4.81,	3.45,	2.39,	1.63,	1.18,	1.02,	1.18,	1.63,	2.39,	3.46,	4.81,	-9999,-9999,	
		4.22,	2.87,	1.82,	1.06,	0.61,	0.45,	0.61,	1.06,	1.82,	2.88,	4.23,	-9999,	-9999,	3.85,	2.51,	1.46,	0.71,	0.27,	0.11,	0.27,	0.72,	1.47,	2.52,	3.87,	-9999,	5.31,	3.69,	2.36,	1.32,	0.59,	0.15,	0.00,	0.15,	0.59,	1.33,	2.38,	3.72,	
		5.35,	-9999,	3.72,	2.4,	1.39,	0.67,	0.25,	0.11,	0.25,	0.67,	1.4,	2.43,	3.76,	-9999,	-9999,	3.94,	2.64,	1.64,	0.95,	0.56,	0.42,	0.55,	0.95,	1.66,	2.68,	4.00,	-9999,	-9999,	4.36,	3.07,	2.09,	1.42,	1.05,	0.91,	1.03,	1.41,	2.11,	3.12,	
		4.43,	-9999,	-9999,	-9999,	3.69,	2.72,	2.07,	1.7,	1.57,	1.67,	2.05,	2.74,	3.74,	-9999,	-9999,	-9999,	-9999,	-9999,	3.53,	2.88,	2.51,	2.38,	2.48,	2.85,	3.54,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	
		3.85,	3.48,	3.34,	3.45,	3.82,	-9999,	-9999,	-9999,	-9999};
					this.comments = "A progressive multifocal lens used for correction of vision includes a progressive refractive surface positioned "; 
					this.comments+= "closest to the user's eye when the lens is worn by the user, and a second surface on an object side of the lens. ";
					this.comments+= "Because the base curve of the second surface can be a constant spherical surface, it is possible to prevent ";
					this.comments+= "variations in magnification due to shape factors. In addition, differences in magnification between a distance-vision "; 
					this.comments+= "region and a near-vision region of the progressive multifocal lens are reduced, and variations in the magnification "; 
					this.comments+= "of a progressive refractive region in the progressive multifocal lens can be suppressed. Accordingly, image jumping "; 
					this.comments+= "and warping due to differences in magnification are reduced, resulting in a comfortable visual field for the user. "; 
					this.comments+= "A progressive multifocal lens for correction of astigmatism includes a progressive refractive surface and a toric "; 
					this.comments+= "surface that are combined to form a composite surface positioned closest to the user's eye when the lens is worn by the user.";
					this.title= "Progressive multifocal lens and manufacturing method of eyeglass lens and progressive multifocal lens";
					this.company="Seiko Epson"; this.diameter=70; this.totalDistancePower=-2; this.addPower=2.0;
					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4; this.index=1.662;
					this.centerThickness=3;
					this.prismThinning=0; this.interpupillaryDistance=0; this.vertexDistance=0; this.pantoscopicAngle=0;
                    break;
                // Same parameters and the same order of 7 as the other US06019470 cases.
                case PALnumber.US06019470_27:
                    dim=13; 
					this.defaultOrder = 7;
					data = new double[]{
		-9999,	-9999,	-9999,	-9999,	4.78,	4.32,	4.16,	4.32,	4.78,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.25,	3.49,	3.03,	2.87,	3.03,	3.49,	4.26, 
		-9999,	-9999,	-9999,	-9999,	-9999,	4.27,	3.2,	2.44,	1.98,	1.83,	1.98,	2.44,	3.2,	4.27,	-9999,	-9999,	-9999,	4.81,	3.45,	2.39,	1.63,	1.18,	1.02,	1.18,	1.63,	2.39,	3.46,	4.81,	-9999,-9999,
	4.22,	2.87,	1.82,	1.06,	0.61,	0.45,	0.61,	1.06,	1.82,	2.88,	4.23,	-9999,	-9999,	3.85,	2.51,	1.46,	0.71,	0.27,	0.11,	0.27,	0.72,	1.47,	2.52,	3.87,	-9999,	5.31,	3.69,	2.36,	1.32,	0.59,	0.15,	0.00,	0.15,	0.59,	1.33,	2.38,	3.72,	
		5.35,	-9999,	3.72,	2.4,	1.39,	0.67,	0.25,	0.11,	0.25,	0.67,	1.4,	2.43,	3.76,	-9999,	-9999,	3.94,	2.64,	1.64,	0.95,	0.56,	0.42,	0.55,	0.95,	1.66,	2.68,	4.00,	-9999,	-9999,	4.36,	3.07,	2.09,	1.42,	1.05,	0.91,	1.03,	1.41,	2.11,	3.12,	
		4.43,	-9999,	-9999,	-9999,	3.69,	2.72,	2.07,	1.7,	1.57,	1.67,	2.05,	2.74,	3.74,	-9999,	-9999,	-9999,	-9999,	-9999,	3.53,	2.88,	2.51,	2.38,	2.48,	2.85,	3.54,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	
		3.85,	3.48,	3.34,	3.45,	3.82,	-9999,	-9999,	-9999,	-9999
					};
					this.comments = "A progressive multifocal lens used for correction of vision includes a progressive refractive surface positioned "; 
					this.comments+= "closest to the user's eye when the lens is worn by the user, and a second surface on an object side of the lens. ";
					this.comments+= "Because the base curve of the second surface can be a constant spherical surface, it is possible to prevent ";
					this.comments+= "variations in magnification due to shape factors. In addition, differences in magnification between a distance-vision "; 
					this.comments+= "region and a near-vision region of the progressive multifocal lens are reduced, and variations in the magnification "; 
					this.comments+= "of a progressive refractive region in the progressive multifocal lens can be suppressed. Accordingly, image jumping "; 
					this.comments+= "and warping due to differences in magnification are reduced, resulting in a comfortable visual field for the user. "; 
					this.comments+= "A progressive multifocal lens for correction of astigmatism includes a progressive refractive surface and a toric "; 
					this.comments+= "surface that are combined to form a composite surface positioned closest to the user's eye when the lens is worn by the user.";
					this.title= "Progressive multifocal lens and manufacturing method of eyeglass lens and progressive multifocal lens";
					this.company="Seiko Epson"; this.diameter=70; this.totalDistancePower=-2; this.addPower=2.0;
					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4; this.index=1.662;
					this.centerThickness=3;
					this.prismThinning=0; this.interpupillaryDistance=0; this.vertexDistance=0; this.pantoscopicAngle=0;
                    break;
                // A 17 by 17 table (289 values) fitted at the default order of 12. This case sets
                // all four fitting-position fields; they are stored, but the fit after the switch
                // takes only sag, diameter, order and noData.
                case PALnumber.US06669337:
					dim=17; data = new double[]{
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.88114,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	1.727544,	1.572749,	1.476457,	1.43867,	1.459338,	1.538288,	1.675159,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.825893,	1.556258,	1.343761,	1.189465,	1.093506,	1.055966,	1.076827,	1.155872,	1.292618,	1.4865,	1.737064,	-9999,	-9999,	-9999,
						-9999,	-9999,	1.827844,	1.500623,	1.231244,	1.019591,	0.865786,	0.770078,	0.732707,	0.753727,	0.832805,	0.969293,	1.162491,	1.41186,	1.717203,	-9999,	-9999,
						-9999,	-9999,	1.558189,	1.232921,	0.965089,	0.754524,	0.601373,	0.505935,	0.468649,	0.489795,	0.568789,	0.704732,	0.896843,	1.144544,	1.447722,	-9999,	-9999,
						-9999,	1.726383,	1.345574,	1.022576,	0.756795,	0.547868,	0.39579,	0.300844,	0.263672,	0.28482,	0.36345,	0.498312,	0.688619,	0.933952,	1.234434,	1.590531,	-9999,
						-9999,	1.566588,	1.188478,	0.868198,	0.605063,	0.398525,	0.248337,	0.154463,	0.117588,	0.138583,	0.216248,	0.349126,	0.536661,	0.778744,	1.075794,	1.428451,	-9999,
						-9999,	1.459495,	1.084527,	0.767617,	0.508048,	0.305076,	0.15802,	0.066273,	0.030092,	0.050725,	0.126539,	0.256119,	0.439446,	0.677017,	0.969632,	1.318088,	-9999,
						1.833183,	1.402774,	1.031483,	0.718726,	0.463772,	0.26566,	0.123183,	0.035027,	0.00048,	0.020498,	0.093392,	0.218221,	0.395724,	0.62728,	0.914254,	1.257604,	1.658066,
						-9999,	1.394456,	1.027487,	0.719736,	0.470458,	0.278427,	0.141793,	0.058484,	0.026833,	0.046199,	0.115437,	0.23443,	0.404667,	0.628679,	0.908687,	1.245883,	-9999,
						-9999,	1.432945,	1.070942,	0.768862,	0.525984,	0.340808,	0.210844,	0.133162,	0.105213,	0.124484,	0.189993,	0.302891,	0.46531,	0.680802,	0.952663,	1.282563,	-9999,
						-9999,	1.51707,	1.160674,	0.864715,	0.628528,	0.450405,	0.32724,	0.255205,	0.230946,	0.250899,	0.313413,	0.420938,	0.576172,	0.783244,	1.046462,	1.368183,	-9999,
						-9999,	-9999,	1.296365,	1.00678,	0.777293,	0.605921,	0.488983,	0.42183,	0.400599,	0.421421,	0.482323,	0.585923,	0.735457,	0.935213,	1.190203,	-9999,	-9999,
						-9999,	-9999,	1.479087,	1.195879,	0.972726,	0.807223,	0.695213,	0.631598,	0.61234,	0.633866,	0.694298,	0.795689,	0.941459,	1.135746,	1.383841,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.43296,	1.214957,	1.053701,	0.944992,	0.883608,	0.86536,	0.887307,	0.947892,	1.048564,	1.192212,	1.38304,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	1.344445,	1.237531,	1.177299,	1.159499,	1.181572,	1.242623,	1.343387,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.494969,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
					};
					
					this.comments = "Described is a spectacle lens comprising a region (distance portion) designed for viewing at large distances and in particular ";
					this.comments+= "\"to infinity\", a region (near portion) designed for viewing at short distances and in particular \"reading distances\", and a progressive zone ";
					this.comments+= "disposed between the distance portion and the near portion, in which the power of the spectacle lens increases from a value at a distance reference ";
					this.comments+= "point located in the distance portion to a value at the near reference point located in the near portion along a curve (principal line) veering ";
					this.comments+= "towards the nose. The invention is distinct in that the astigmatic deviation, i.e. the difference between the prescribed and the actual ";
					this.comments+= "astigmatism along circles having a center lying 4 mm below the centration point and having a diameter of 10 to 40 mm satisfies the following ";
					this.comments+= "conditions: two local minima occur which on a \"right-hand side spectacle lens\" are located at 95.degree..+-.10.degree. (according to TABO) and at ";
					this.comments+= "280.degree..+-.10.degree., and on a \"left-hand side spectacle lens\" at 85.degree..+-.10.degree. and 260.degree..+-.10.degree.; and two local maxima ";
					this.comments+= "occur which on both a \"right-hand side spectacle lens\" and also a \"left-hand-side spectacle lens\" are located at 215.degree..+-.10.degree. and ";
					this.comments+= "335.degree..+-.10.degree.";
					this.title="Progressive spectacle lens with low swaying effects"; this.company="Rodenstock"; 
					// Radius 20 for the fit that follows the switch.
					this.diameter=40;//mm 
					this.totalDistancePower = -1; //D, acc to patent, this is the total power of eyewear
					this.addPower = 2.0;//D

					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.55; this.index=1.597;
					this.centerThickness=1.59;
					// Prism thinning 1.0, interpupillary distance 63, vertex distance 15 and
					// pantoscopic angle 0 are shared with the left-side US06685316_1 case.
					this.prismThinning=1.0; 
					this.interpupillaryDistance = 63; 
					this.vertexDistance = 15; 
					this.pantoscopicAngle = 0; 
                    break;
                // Shares every lens parameter with US06669337 and is fitted at the default order
                // of 12.
                case PALnumber.US06685316_1:
                    //Left Side Power 2.0 Add, N1.597, diameter 40mm
                    dim=17; data = new double[]{
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.88114,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	1.727544,	1.572749,	1.476457,	1.43867,	1.459338,	1.538288,	1.675159,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.826893,	1.556258,	1.343761,	1.189465,	1.093506,	1.055966,	1.076827,	1.155872,	1.292618,	1.4865,	1.737064,	-9999,	-9999,	-9999,
						-9999,	-9999,	1.827844,	1.500623,	1.231244,	1.019591,	0.865786,	0.770078,	0.732707,	0.753727,	0.832805,	0.969293,	1.162491,	1.41186,	1.717203,	-9999,	-9999,
						-9999,	-9999,	1.558189,	1.232921,	0.965089,	0.754524,	0.601373,	0.505935,	0.468649,	0.489795,	0.568789,	0.704732,	0.896843,	1.144544,	1.447722,	-9999,	-9999,
						-9999,	1.726383,	1.345574,	1.022576,	0.756795,	0.547868,	0.39579,	0.300844,	0.263672,	0.28482,	0.36345,	0.498312,	0.688619,	0.933952,	1.234434,	1.590531,	-9999,
						-9999,	1.566588,	1.188478,	0.868198,	0.605063,	0.398525,	0.248337,	0.154463,	0.117588,	0.138583,	0.216248,	0.349126,	0.536661,	0.778744,	1.075794,	1.428451,	-9999,
						-9999,	1.459495,	1.084527,	0.767617,	0.508048,	0.305076,	0.158020,	0.066273,	0.030092,	0.050725,	0.126539,	0.256119,	0.439446,	0.677017,	0.969632,	1.318088,	-9999,
						1.833183,	1.402774,	1.031483,	0.718726,	0.463772,	0.265660,	0.123183,	0.035027,	0.000480,	0.020498,	0.093392,	0.218221,	0.395724,	0.627280,	0.914254,	1.257604,	1.658066,
						-9999,	1.394456,	1.027487,	0.719736,	0.470458,	0.278427,	0.141793,	0.058484,	0.026833,	0.046199,	0.115437,	0.234430,	0.404667,	0.628679,	0.908687,	1.245883,	-9999,
						-9999,	1.432945,	1.070942,	0.768862,	0.525984,	0.340808,	0.210844,	0.133162,	0.105213,	0.124484,	0.189993,	0.302891,	0.465310,	0.680802,	0.952663,	1.282563,	-9999,
						-9999,	1.517070,	1.160674,	0.864715,	0.628528,	0.450405,	0.327240,	0.255205,	0.230946,	0.250899,	0.313413,	0.420938,	0.576172,	0.783244,	1.046462,	1.368183,	-9999,
						-9999,	-9999,	1.296365,	1.006780,	0.777293,	0.605921,	0.488983,	0.421830,	0.400599,	0.421421,	0.482323,	0.585923,	0.735457,	0.935213,	1.190203,	-9999,	-9999,
						-9999,	-9999,	1.479087,	1.195879,	0.972726,	0.807223,	0.695213,	0.631598,	0.612340,	0.633866,	0.694298,	0.795689,	0.941459,	1.135746,	1.383841,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.432960,	1.214957,	1.053701,	0.944992,	0.883608,	0.865360,	0.887307,	0.947892,	1.048564,	1.192212,	1.383040,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	1.344445,	1.237531,	1.177299,	1.159499,	1.181572,	1.242623,	1.343387,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.494969,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
                    };
                    this.comments = "... ";
                    this.title = "...";
					this.company="Rodenstock"; 
					this.diameter=40;//mm 
					this.totalDistancePower = -1; //D, acc to patent, this is the total power of eyewear
					this.addPower = 2.0;//D

					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.55; this.index=1.597;
					this.centerThickness=1.59;
					this.prismThinning=1.0; 
					this.interpupillaryDistance = 63; 
					this.vertexDistance = 15; 
					this.pantoscopicAngle = 0; 
					break;					
                // Same index, powers, thickness and diameter as US06685316_1, with its own 17 by
                // 17 table.
                case PALnumber.US06685316_2:
                    //Right Side Power 2.0 Add, N1.597, diameter 40mm
                    dim=17; data = new double[]{
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.863159,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	1.713431,	1.559597,	1.463879,	1.426279,	1.446742,	1.525089,	1.660949,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.814691,	1.545607,	1.334283,	1.180808,	1.085335,	1.047946,	1.068624,	1.14714,	1.283004,	1.475621,	1.724487,	-9999,	-9999,	-9999,
						-9999,	-9999,	1.817928,	1.492398,	1.224321,	1.013638,	0.860507,	0.765194,	0.727941,	0.748801,	0.827434,	0.96318,	1.155306,	1.403207,	1.706598,	-9999,	-9999,
						-9999,	-9999,	1.551597,	1.22773,	0.960937,	0.751121,	0.598481,	0.503342,	0.466141,	0.487156,	0.565798,	0.701157,	0.892405,	1.138875,	1.440352,	-9999,	-9999,
						-9999,	1.720774,	1.34152,	1.019638,	0.754625,	0.546206,	0.394455,	0.2997,	0.262583,	0.283629,	0.362012,	0.496472,	0.686141,	0.930483,	1.229496,	1.583527,	-9999,
						-9999,	1.563111,	1.186309,	0.866886,	0.604259,	0.397983,	0.247914,	0.154101,	0.117244,	0.138174,	0.215724,	0.348404,	0.535528,	0.776835,	1.072602,	1.423349,	-9999,
						-9999,	1.457542,	1.083694,	0.76743,	0.50814,	0.305203,	0.158065,	0.066241,	0.030034,	0.050649,	0.126498,	0.256084,	0.439204,	0.676165,	0.967619,	1.314241,	-9999,
						1.830565,	1.40174,	1.031453,	0.719197,	0.464364,	0.266129,	0.123429,	0.035094,	0.000481,	0.020553,	0.09362,	0.218612,	0.396033,	0.627053,	0.912895,	1.254395,	1.652185,
						-9999,	1.393647,	1.027636,	0.720335,	0.471125,	0.278936,	0.142058,	0.058561,	0.026865,	0.046367,	0.115871,	0.235083,	0.405233,	0.628653,	0.907447,	1.242688,	-9999,
						-9999,	1.431506,	1.070482,	0.768893,	0.526155,	0.340932,	0.210864,	0.133127,	0.105253,	0.124772,	0.190572,	0.303627,	0.465825,	0.680542,	0.950999,	1.278758,	-9999,
						-9999,	1.513988,	1.158641,	0.863288,	0.627413,	0.449478,	0.326492,	0.254673,	0.230694,	0.251041,	0.313835,	0.421376,	0.576191,	0.782252,	1.043815,	1.363169,	-9999,
						-9999,	-9999,	1.291739,	1.002913,	0.773978,	0.603099,	0.486693,	0.420087,	0.399381,	0.420719,	0.481859,	0.585365,	0.734297,	0.932838,	1.185937,	-9999,	-9999,
						-9999,	-9999,	1.470987,	1.18868,	0.96633,	0.801624,	0.690475,	0.6277,	0.609175,	0.631287,	0.691979,	0.793141,	0.938177,	1.13112,	1.377177,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.421637,	1.2204619,	1.044387,	0.936771,	0.876431,	0.859052,	0.881609,	0.942421,	1.04282,	1.185658,	1.375067,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	1.330393,	1.224673,	1.165587,	1.148724,	1.171396,	1.232634,	1.333105,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.478348,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
					   };
                    this.comments = "... ";
                    this.title = "...";
					this.company="Rodenstock"; 
					this.diameter=40;//mm 
					this.totalDistancePower = -1; //D, acc to patent, this is the total power of eyewear
					this.addPower = 2.0;//D
					this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.55; this.index=1.597;
					this.centerThickness=1.59;
					this.prismThinning=1.0; 
					// Interpupillary distance 71 and pantoscopic angle 8 are the only parameter
					// differences from the left-side case, which uses 63 and 0.
					this.interpupillaryDistance = 71; 
					this.vertexDistance = 15; 
					this.pantoscopicAngle = 8;
					break;
				// A 15 by 15 table (225 values) at order 12. This case and every case after it
				// leave prismThinning, interpupillaryDistance, vertexDistance and pantoscopicAngle
				// unchanged, so those fields keep values from any earlier catalogue Load on the
				// same instance.
				case PALnumber.US06851806_5:
					dim=15; data = new double[]{
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	6.75,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	3.98,	4.01,	4.31,	4.91,	5.8,	7,	8.53,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	3.18,	2.83,	2.74,	2.92,	3.38,	4.13,	5.17,	6.52,	8.19,	-9999,	-9999,	-9999,
						-9999,	-9999,	3.15,	2.43,	1.96,	1.76,	1.82,	2.15,	2.76,	3.66,	4.85,	6.34,	8.16,	-9999,	-9999,
						-9999,	3.88,	2.78,	1.95,	1.37,	1.05,	0.99,	1.2,	1.69,	2.45,	3.5,	4.83,	6.47,	8.42,	-9999,
						-9999,	3.89,	2.68,	1.73,	1.04,	0.61,	0.44,	0.53,	0.9,	1.53,	2.44,	3.63,	5.11,	6.89,	-9999,
						-9999,	4.16,	2.83,	1.77,	0.97,	0.43,	0.15,	0.13,	0.38,	0.89,	1.67,	2.72,	4.04,	5.66,	-9999,
						6.43,	4.68,	3.23,	2.05,	1.15,	0.51,	0.13,	0,	0.13,	0.51,	1.15,	2.06,	3.24,	4.71,	6.48,
						-9999,	5.45,	3.87,	2.58,	1.57,	0.84,	0.36,	0.13,	0.13,	0.38,	0.88,	1.65,	2.7,	4.03,	-9999,
						-9999,	6.48,	4.76,	3.35,	2.24,	1.41,	0.84,	0.49,	0.37,	0.47,	0.85,	1.49,	2.4,	3.59,	-9999,
						-9999,	7.77,	5.91,	4.37,	3.14,	2.21,	1.54,	1.07,	0.81,	0.79,	1.04,	1.55,	2.34,	3.41,	-9999,
						-9999,	-9999,	7.31,	5.63,	4.28,	3.23,	2.44,	1.85,	1.47,	1.32,	1.44,	1.83,	2.5,	-9999,	-9999,
						-9999,	-9999,	-9999,	7.15,	5.66,	4.47,	3.55,	2.83,	2.33,	2.05,	2.05,	2.33,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	7.27,	5.93,	4.87,	4.02,	3.39,	2.99,	2.87,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	5.42,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999};
					
					this.comments = "To offer a novel combining formula... "; this.title="Progressive multifocal lens and method of designing the same"; this.company="Seiko";
					// Distance power 0 with add 2.0, diameter 70 and index 1.66. The four
					// US07125118 cases that follow repeat these values.
					this.diameter=70; this.totalDistancePower = 0; this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.0; this.index=1.66;
					this.centerThickness=3;
					break;
				// Same lens parameters as US06851806_5, with its own 15 by 15 table and the
				// default order of 12.
				case PALnumber.US07125118_3:
					dim=15; data = new double[] {
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	5.73,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	5.61,	4.81,	4.34,	4.18,	4.34,	4.81,	5.61,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	5.4,	4.3,	3.51,	3.04,	2.88,	3.04,	3.51,	4.3,	5.4,	-9999,	-9999,	-9999,
						-9999,	-9999,	5.73,	4.32,	3.23,	2.46,	1.99,	1.84,	1.99,	2.46,	3.23,	4.33,	5.74,	-9999,	-9999,
						-9999,	6.63,	4.9,	3.5,	2.41,	1.64,	1.18,	1.03,	1.18,	1.64,	2.42,	3.5,	4.9,	6.64,	-9999,
						-9999,	6.01,	4.29,	2.9,	1.83,	1.07,	0.61,	0.46,	0.61,	1.07,	1.83,	2.91,	4.3,	6.03,	-9999,
						-9999,	5.61,	3.91,	2.53,	1.47,	0.72,	0.27,	0.11,	0.27,	0.72,	1.47,	2.54,	3.92,	5.64,	-9999,
						7.46,	5.42,	3.72,	2.36,	1.32,	0.59,	0.15,	0.00,	0.15,	0.59,	1.33,	2.37,	3.74,	5.45,	7.52,
						-9999,	5.42,	3.74,	2.40,	1.38,	0.67,	0.25,	0.11,	0.24,	0.66,	1.38,	2.41,	3.77,	5.47,	-9999,
						-9999,	5.62,	3.96,	2.63,	1.63,	0.95,	0.55,	0.42,	0.54,	0.93,	1.63,	2.65,	4.00,	5.69,	-9999,
						-9999,	6.03,	4.37,	3.05,	2.07,	1.41,	1.03,	0.9,	1.00,	1.38,	2.07,	3.08,	4.42,	6.12,	-9999,
						-9999,	-9999,	4.97,	3.67,	2.7,	2.05,	1.68,	1.54,	1.64,	2.01,	2.69,	3.7,	5.04,	-9999,	-9999,
						-9999,	-9999,	-9999,	4.46,	3.5,	2.85,	2.48,	2.34,	2.44,	2.81,	3.49,	4.5,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	4.46,	3.81,	3.44,	3.3,	3.4,	3.77,	4.46,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.42,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999};
					this.comments = "To provide a new progressive multifocal lens having eyesight corrective power and astigmatism "; 
					this.comments+= "corrective power in the same refracting interface by forming an eyeball-side refracting interface "; 
					this.comments+= "2 or an object-side refracting interface 3 into a curved surface denoted by a combined refracting ";
					this.comments+= "interface 14+15 composed of an original progressive refracting interface 14 set only to exhibit a "; 
					this.comments+= "desired eyesight corrective characteristic and an original toric surface 15 set only to exhibit a ";
					this.comments+= "desired astigmatism corrective characteristic with a combination expression denoted by combination ";
					this.comments+= "expression (1) or (2).";
					 this.title="Progressive multifocal lens and method of designing the same"; this.company="Seiko";
					this.diameter=70; this.totalDistancePower = 0; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.0; this.index=1.66;
					this.centerThickness=3;
					break;
				// Same parameters as US07125118_3; only the table differs.
				case PALnumber.US07125118_5:
					dim=15; data = new double[] {
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	6.75,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	3.98,	4.01,	4.32,	4.91,	5.79,	6.99,	8.52,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	3.18,	2.83,	2.74,	2.92,	3.38,	4.12,	5.16,	6.51,	8.18,	-9999,	-9999,	-9999,
						-9999,	-9999,	3.13,	2.42,	1.96,	1.76,	1.82,	2.15,	2.76,	3.65,	4.84,	6.33,	8.13,	-9999,	-9999,
						-9999,	3.85,	2.77,	1.94,	1.37,	1.05,	0.99,	1.2,	1.69,	2.45,	3.49,	4.82,	6.45,	8.38,	-9999,
						-9999,	3.87,	2.67,	1.73,	1.04,	0.61,	0.44,	0.53,	0.9,	1.53,	2.44,	3.63,	5.09,	6.84,	-9999,
						-9999,	4.14,	2.82,	1.77,	0.97,	0.43,	0.15,	0.13,	0.38,	0.89,	1.67,	2.72,	4.03,	5.62,	-9999,
						6.33,	4.62,	3.19,	2.06,	1.14,	0.5,	0.13,	0,	0.13,	0.51,	1.15,	2.05,	3.22,	4.66,	6.38,
						-9999,	5.29,	3.75,	2.49,	1.51,	0.81,	0.35,	0.12,	0.12,	0.35,	0.84,	1.6,	2.62,	3.92,	-9999,
						-9999,	6.16,	4.51,	3.15,	2.1,	1.32,	0.8,	0.47,	0.31,	0.39,	0.73,	1.34,	2.23,	3.38,	-9999,
						-9999,	7.27,	5.49,	4.03,	2.88,	2.03,	1.42,	0.96,	0.68,	0.61,	0.81,	1.28,	2.03,	3.06,	-9999,
						-9999,	-9999,	6.7,	5.12,	3.86,	2.92,	2.2,	1.63,	1.21,	1,	1.07,	1.41,	2.03,	-9999,	-9999,
						-9999,	-9999,	-9999,	6.41,	5.03,	3.96,	3.11,	2.43,	1.89,	1.55,	1.49,	1.71,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	6.36,	5.15,	4.17,	3.36,	2.7,	2.24,	2.06,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.44,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999};
					this.comments = "To provide a new progressive multifocal lens having eyesight corrective power and astigmatism "; 
					this.comments+= "corrective power in the same refracting interface by forming an eyeball-side refracting interface "; 
					this.comments+= "2 or an object-side refracting interface 3 into a curved surface denoted by a combined refracting ";
					this.comments+= "interface 14+15 composed of an original progressive refracting interface 14 set only to exhibit a "; 
					this.comments+= "desired eyesight corrective characteristic and an original toric surface 15 set only to exhibit a ";
					this.comments+= "desired astigmatism corrective characteristic with a combination expression denoted by combination ";
					this.comments+= "expression (1) or (2).";
					 this.title="Progressive multifocal lens and method of designing the same"; this.company="Seiko";
					this.diameter=70; this.totalDistancePower = 0; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.0; this.index=1.66;
					this.centerThickness=3;
					break;
				// Same parameters as US07125118_3; only the table differs.
				case PALnumber.US07125118_7:
					dim=15; data = new double[]{
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	5.73,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	5.62,	4.82,	4.34,	4.18,	4.34,	4.82,	5.62,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	5.41,	4.3,	3.51,	3.04,	2.88,	3.04,	3.51,	4.3,	5.41,	-9999,	-9999,	-9999,
						-9999,	-9999,	5.75,	4.33,	3.24,	2.46,	1.99,	1.84,	1.99,	2.46,	3.24,	4.33,	5.75,	-9999,	-9999,
						-9999,	6.64,	4.9,	3.5,	2.42,	1.65,	1.18,	1.03,	1.18,	1.65,	2.42,	3.5,	4.91,	6.65,	-9999,
						-9999,	6.02,	4.3,	2.91,	1.83,	1.07,	0.61,	0.46,	0.61,	1.07,	1.83,	2.91,	4.3,	6.03,	-9999,
						-9999,	5.61,	3.91,	2.53,	1.47,	0.72,	0.27,	0.11,	0.27,	0.72,	1.47,	2.54,	3.92,	5.64,	-9999,
						7.46,	5.42,	3.72,	2.36,	1.32,	0.59,	0.15,	0.00,	0.15,	0.59,	1.33,	2.37,	3.74,	5.45,	7.52,
						-9999,	5.42,	3.74,	2.40,	1.38,	0.67,	0.25,	0.11,	0.24,	0.66,	1.38,	2.41,	3.77,	5.47,	-9999,
						-9999,	5.63,	3.96,	2.63,	1.63,	0.95,	0.55,	0.42,	0.54,	0.93,	1.63,	2.65,	4.00,	5.70,	-9999,
						-9999,	6.04,	4.37,	3.06,	2.08,	1.41,	1.03,	0.9,	1.00,	1.39,	2.07,	3.06,	4.43,	6.13,	-9999,
						-9999,	-9999,	4.98,	3.67,	2.7,	2.05,	1.68,	1.54,	1.64,	2.01,	2.70,	3.71,	5.05,	-9999,	-9999,
						-9999,	-9999,	-9999,	4.47,	3.50,	2.85,	2.48,	2.34,	2.44,	2.81,	3.49,	4.51,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	4.47,	3.82,	3.44,	3.30,	3.40,	3.77,	4.46,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.42,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
					};
					this.comments = "To provide a new progressive multifocal lens having eyesight corrective power and astigmatism "; 
					this.comments+= "corrective power in the same refracting interface by forming an eyeball-side refracting interface "; 
					this.comments+= "2 or an object-side refracting interface 3 into a curved surface denoted by a combined refracting ";
					this.comments+= "interface 14+15 composed of an original progressive refracting interface 14 set only to exhibit a "; 
					this.comments+= "desired eyesight corrective characteristic and an original toric surface 15 set only to exhibit a ";
					this.comments+= "desired astigmatism corrective characteristic with a combination expression denoted by combination ";
					this.comments+= "expression (1) or (2).";
					 this.title="Progressive multifocal lens and method of designing the same"; this.company="Seiko";
					this.diameter=70; this.totalDistancePower = 0; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.0; this.index=1.66;
					this.centerThickness=3;
					break;
				// Same parameters as US07125118_3; only the table differs.
				case PALnumber.US07125118_9:
					dim=15; data = new double[] {
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	6.91,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	4.02,	4.07,	4.39,	4.99,	5.88,	7.07,	8.58,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	3.18,	2.84,	2.77,	2.95,	3.42,	4.16,	5.19,	6.53,	8.19,	-9999,	-9999,	-9999,
						-9999,	-9999,	3.14,	2.42,	1.96,	1.76,	1.83,	2.16,	2.77,	3.66,	4.85,	6.33,	8.14,	-9999,	-9999,
						-9999,	3.89,	2.78,	1.94,	1.37,	1.05,	0.99,	1.21,	1.69,	2.45,	3.49,	4.83,	6.47,	8.43,	-9999,
						-9999,	3.92,	2.69,	1.74,	1.04,	0.61,	0.44,	0.53,	0.9,	1.53,	2.45,	3.64,	5.12,	6.92,	-9999,
						-9999,	4.21,	2.85,	1.78,	0.98,	0.43,	0.15,	0.13,	0.38,	0.89,	1.68,	2.73,	4.07,	5.70,	-9999,
						6.48,	4.69,	3.22,	2.04,	1.14,	0.5,	0.13,	0,	0.13,	0.51,	1.15,	2.06,	3.25,	4.73,	6.53,
						-9999,	5.36,	3.78,	2.50,	1.52,	0.81,	0.35,	0.12,	0.12,	0.35,	0.84,	1.61,	2.65,	3.98,	-9999,
						-9999,	6.23,	4.53,	3.16,	2.10,	1.32,	0.8,	0.47,	0.31,	0.39,	0.73,	1.35,	2.24,	3.43,	-9999,
						-9999,	7.31,	5.50,	4.03,	2.88,	2.03,	1.43,	0.98,	0.89,	0.61,	0.81,	1.28,	2.04,	3.09,	-9999,
						-9999,	-9999,	6.7,	5.12,	3.87,	2.92,	2.21,	1.64,	1.22,	1.01,	1.07,	1.41,	2.03,	-9999,	-9999,
						-9999,	-9999,	-9999,	6.41,	5.04,	3.98,	3.14,	2.45,	1.91,	1.57,	1.50,	1.71,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	6.39,	5.19,	4.23,	3.41,	2.74,	2.28,	2.09,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	4.53,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999};
					this.comments = "To provide a new progressive multifocal lens having eyesight corrective power and astigmatism "; 
					this.comments+= "corrective power in the same refracting interface by forming an eyeball-side refracting interface "; 
					this.comments+= "2 or an object-side refracting interface 3 into a curved surface denoted by a combined refracting ";
					this.comments+= "interface 14+15 composed of an original progressive refracting interface 14 set only to exhibit a "; 
					this.comments+= "desired eyesight corrective characteristic and an original toric surface 15 set only to exhibit a ";
					this.comments+= "desired astigmatism corrective characteristic with a combination expression denoted by combination ";
					this.comments+= "expression (1) or (2).";
					 this.title="Progressive multifocal lens and method of designing the same"; this.company="Seiko";
					this.diameter=70; this.totalDistancePower = 0; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.0; this.index=1.66;
					this.centerThickness=3;
					break;
				// A 15 by 15 table at order 12 with index 1.66. Negative entries here are ordinary
				// samples: only a value exactly equal to noData marks a missing point.
				case PALnumber.US08042942_8:
					dim=15; data = new double[] {
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	0.89,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	0.78,	0.69,	0.63,	0.62,	0.63,	0.69,	0.78,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	0.66,	0.55,	0.47,	0.42,	0.4,	0.42,	0.47,	0.55,	0.66,	-9999,	-9999,	-9999,
						-9999,	-9999,	0.60,	0.48,	0.37,	0.30,	0.25,	0.24,	0.25,	0.30,	0.38,	0.48,	0.61,	-9999,	-9999,
						-9999,	0.61,	0.46,	0.34,	0.25,	0.18,	0.14,	0.12,	0.14,	0.18,	0.25,	0.35,	0.47,	0.62,	-9999,
						-9999,	0.50,	0.36,	0.25,	0.16,	0.10,	0.06,	0.05,	0.06,	0.10,	0.17,	0.26,	0.37,	0.52,	-9999,
						-9999,	0.41,	0.28,	0.18,	0.10,	0.05,	0.02,	0.01,	0.02,	0.05,	0.11,	0.18,	0.29,	0.43,	-9999,
						0.47,	0.31,	0.19,	0.11,	0.05,	0.02,	0.01,	0.00,	0.01,	0.02,	0.06,	0.12,	0.21,	0.35,	0.53,
						-9999,	0.21,	0.11,	0.04,	0.00,	0.00,	0.00,	0.01,	0.00,	-0.01,	0.01,	0.05,	0.14,	0.27,	-9999,
						-9999,	0.11,	0.01,	-0.04,	-0.05,	-0.03,	0.00,	0.01,	0.02,	-0.05,	-0.05,	-0.01,	0.06,	0.19,	-9999,
						-9999,	0.01,	-0.08,	-0.12,	-0.12,	-0.08,	-0.03,	-0.03,	-0.06,	-0.10,	-0.12,	-0.09,	-0.01,	0.12,	-9999,
						-9999,	-9999,	-0.18,	-0.22,	-0.21,	-0.15,	-0.10,	-0.10,	-0.14,	-0.19,	-0.21,	-0.17,	-0.09,	-9999,	-9999,
						-9999,	-9999,	-9999,	-0.33,	-0.31,	-0.26,	-0.22,	-0.22,	-0.26,	-0.30,	-0.30,	-0.28,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-0.45,	-0.41,	-0.37,	-0.37,	-0.41,	-0.45,	-0.45,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-0.55,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
					};

					this.comments = "An eye-side refractive surface 11 of a distance portion is concave and at least part of an eye-side "; 
					this.comments+= "refractive surface 3 of a near portion is a convex region 31 where one or both of principal meridians "; 
					this.comments+= "of the surface are convex. This provides a back surface progressive-power lens capable of solving ";
					this.comments+= "disadvantages in terms of lens thickness, external appearance and the like in a back surface "; 
					this.comments+= "progressive-power lens in which the eye-side refractive surface is formed of a progressive-power surface.";
					this.title="Progressive-power lens"; this.company="Seiko Epson";
					this.diameter=70; this.totalDistancePower = -1; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.5; this.index=1.66;
					// The three US08042942 cases differ in thickness (4.4, 4.1 and 4.4). The last
					// one also uses distance power 3.5 and otherSurfacePower 6.5.
					this.centerThickness=4.4;
					break;
				// Same lens parameters as US08042942_8 apart from centerThickness, with its own
				// table.
				case PALnumber.US08042942_12:
					dim=15; data = new double[]{
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.15,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	1.00,	0.87,	0.80,	0.78,	0.80,	0.87,	0.99,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	0.84,	0.69,	0.58,	0.51,	0.49,	0.51,	0.58,	0.69,	0.84,	-9999,	-9999,	-9999,
						-9999,	-9999,	0.79,	0.60,	0.46,	0.36,	0.30,	0.28,	0.30,	0.36,	0.46,	0.6,	0.78,	-9999,	-9999,
						-9999,	0.82,	0.60,	0.43,	0.30,	0.21,	0.16,	0.14,	0.16,	0.21,	0.30,	0.43,	0.59,	0.81,	-9999,
						-9999,	0.68,	0.47,	0.31,	0.20,	0.12,	0.07,	0.06,	0.07,	0.12,	0.19,	0.31,	0.46,	0.66,	-9999,
						-9999,	0.57,	0.37,	0.23,	0.13,	0.06,	0.02,	0.01,	0.02,	0.06,	0.12,	0.22,	0.36,	0.54,	-9999,
						0.74,	0.48,	0.29,	0.15,	0.07,	0.03,	0.01,	0.00,	0.01,	0.02,	0.07,	0.14,	0.26,	0.43,	0.67,
						-9999,	0.40,	0.21,	0.09,	0.02,	0.00,	0.00,	0.01,	0.01,	0.00,	0.02,	0.07,	0.18,	0.34,	-9999,
						-9999,	0.34,	0.15,	0.03,	-0.03,	-0.04,	-0.02,	0.01,	0.01,	-0.02,	-0.03,	0.00,	0.09,	0.25,	-9999,
						-9999,	0.30,	0.10,	-0.02,	-0.08,	-0.09,	-0.05,	-0.01,	-0.02,	-0.06,	-0.09,	-0.07,	0.02,	0.17,	-9999,
						-9999,	-9999,	0.05,	-0.08,	-0.15,	-0.15,	-0.11,	-0.07,	-0.07,	-0.11,	-0.15,	-0.13,	-0.05,	-9999,	-9999,
						-9999,	-9999,	-9999,	-0.14,	-0.22,	-0.23,	-0.20,	-0.16,	-0.15,	-0.19,	-0.22,	-0.20,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-0.30,	-0.33,	-0.31,	-0.27,	-0.26,	-0.29,	-0.31,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-0.40,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
					};
					
					this.comments = "An eye-side refractive surface 11 of a distance portion is concave and at least part of an eye-side "; 
					this.comments+= "refractive surface 3 of a near portion is a convex region 31 where one or both of principal meridians "; 
					this.comments+= "of the surface are convex. This provides a back surface progressive-power lens capable of solving ";
					this.comments+= "disadvantages in terms of lens thickness, external appearance and the like in a back surface "; 
					this.comments+= "progressive-power lens in which the eye-side refractive surface is formed of a progressive-power surface.";
					this.title="Progressive-power lens"; this.company="Seiko Epson";
					this.diameter=70; this.totalDistancePower = -1; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=4.5; this.index=1.66;
					this.centerThickness=4.1;
					break;
				// Differs from the other two US08042942 cases in distance power and
				// otherSurfacePower as well as in its table.
				case PALnumber.US08042942_16:
					dim=15; data = new double[] {
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	2.82,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	2.54,	2.26,	2.09,	2.03,	2.09,	2.26,	2.55,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	2.27,	1.88,	1.6,	1.44,	1.38,	1.44,	1.6,	1.88,	2.27,	-9999,	-9999,	-9999,
						-9999,	-9999,	2.21,	1.73,	1.35,	1.08,	0.92,	0.86,	0.92,	1.08,	1.36,	1.73,	2.22,	-9999,	-9999,
						-9999,	2.38,	1.8,	1.32,	0.96,	0.69,	0.53,	0.48,	0.53,	0.69,	0.96,	1.33,	1.81,	2.39,	-9999,
						-9999,	2.07,	1.50,	1.04,	0.67,	0.41,	0.26,	0.21,	0.26,	0.42,	0.68,	1.04,	1.51,	2.09,	-9999,
						-9999,	1.86,	1.30,	0.84,	0.49,	0.25,	0.10,	0.05,	0.10,	0.25,	0.50,	0.85,	1.31,	1.88,	-9999,
						2.39,	1.72,	1.17,	0.74,	0.41,	0.18,	0.05,	0.00,	0.05,	0.18,	0.41,	0.75,	1.19,	1.76,	2.46,
						-9999,	1.66,	1.13,	0.7,	0.4,	0.19,	0.08,	0.04,	0.08,	0.19,	0.40,	0.72,	1.16,	1.72,	-9999,
						-9999,	1.68,	1.15,	0.75,	0.46,	0.28,	0.20,	0.16,	0.18,	0.27,	0.46,	0.77,	1.20,	1.76,	-9999,
						-9999,	1.78,	1.26,	0.86,	0.59,	0.43,	0.36,	0.33,	0.33,	0.41,	0.59,	0.89,	1.32,	1.89,	-9999,
						-9999,	-9999,	1.43,	1.04,	0.78,	0.63,	0.57,	0.53,	0.53,	0.6,	0.78,	1.08,	1.52,	-9999,	-9999,
						-9999,	-9999,	-9999,	1.28,	1.02,	0.88,	0.81,	0.77,	0.77,	0.84,	1.02,	1.33,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	1.32,	1.17,	1.09,	1.05,	1.05,	1.13,	1.32,	-9999,	-9999,	-9999,	-9999,
						-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	1.37,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999,	-9999
					};
					this.comments = "An eye-side refractive surface 11 of a distance portion is concave and at least part of an eye-side "; 
					this.comments+= "refractive surface 3 of a near portion is a convex region 31 where one or both of principal meridians "; 
					this.comments+= "of the surface are convex. This provides a back surface progressive-power lens capable of solving ";
					this.comments+= "disadvantages in terms of lens thickness, external appearance and the like in a back surface "; 
					this.comments+= "progressive-power lens in which the eye-side refractive surface is formed of a progressive-power surface.";
					this.title="Progressive-power lens"; this.company="Seiko Epson";
					this.diameter=70; this.totalDistancePower = 3.5; 
					this.addPower=2.0; this.progressiveSurf=PALsurface.eyeSide;
					this.otherSurfacePower=6.5; this.index=1.66;
					this.centerThickness=4.4;
					break;
			}
			// Copies the flat table with x running fastest: data[iy * dim + ix] lands in sag[ix,
			// iy]. With dim 13, data[12] goes to sag[12, 0] and data[14] to sag[1, 1]. The table
			// must hold at least dim × dim values; any beyond that count are never read.
			this.sag = new double[dim,dim];
			// This local counter hides the index field for the rest of Load, so the refractive
			// index has to be written as this.index in this method.
			int index = 0;
			for (int iy=0; iy<dim; iy++)
			{
				for (int ix=0; ix<dim; ix++)
				{
					this.sag[ix,iy] = data[index];
					index++;
				}
			}

			// dim is reused for the curvature grid size, 101, which is the value MeanSurfacePower
			// hard-codes.
			dim=101;
			// The fit is rebuilt here rather than left to ZFit, because ZFit would return the fit
			// from a previous Load. It must come before diffGeom, which is built from it.
			this.zfit = new clsZernike(this.sag,0.5*this.diameter,this.defaultOrder,this.noData);
			this.diffGeom = new clsDifferentialGeometry(this.zfit,dim);
		}

		/// <summary>
		/// Replaces the fit with one taken from measured points. It keeps copies of the points,
		/// fits their heights in polar form inside a cutoff radius and rebuilds the 101-point
		/// differential geometry. sag, the text fields and the catalogue parameters other than
		/// index and diameter are left as they were. defaultOrder is not reset, so the order is
		/// whatever the initializer or the last catalogue Load left, for example 7 after a
		/// US06019470 case.
		/// </summary>
		public void Load(List<clsPoint3D> pts, double index, PALsurface palSurface, double rotation_deg, double maxr)
		{
			// New clsPoint3D instances are made, so later edits to the caller's objects do not
			// reach Points. The fitting below reads pts directly.
			this.points = new List<clsPoint3D>();
			for(int i=0;i<pts.Count;i++)
			{
				this.points.Add(new clsPoint3D(pts[i].X, pts[i].Y, pts[i].Z));
			}
				
			this.index = index;
			int n = 101;

			// The first pass counts the points inside maxr to size the arrays. It also finds
			// pMaxR, the largest radius over every point regardless of the cutoff.
			int total=pts.Count;
			int count=0;
			double pMaxR=0;
			for (int ipt=0;ipt<total;ipt++) {
				// Radius is the distance from the origin in the XY plane only; Z plays no part in
				// the cutoff. A point at (3, 4, z) has radius 5.
				double tempR = Math.Sqrt(pts[ipt].X*pts[ipt].X + pts[ipt].Y*pts[ipt].Y);
				if (tempR<=maxr) count+=1;
				if (tempR>pMaxR) pMaxR=tempR;
			}
			
			
			// A cutoff of zero or less means no cutoff. maxr becomes the largest radius, so every
			// point passes the <= test in the next loop and count must equal total. Example: radii
			// 5, 10 and 12 with maxr 0 give maxr 12 and count 3.
			if (maxr<=0) {
				maxr = pMaxR;
				count=total;
			}
			
			// The arrays are sized from the first pass. The second pass must apply the same test
			// so that k finishes at exactly count.
			double[] pr = new double[count];
			double[] ptheta = new double[count];
			double[] pc = new double[count];
			int k=0;
			for (int ipt=0;ipt<total;ipt++) {
				double tempR = Math.Sqrt(pts[ipt].X*pts[ipt].X + pts[ipt].Y*pts[ipt].Y);
				if (tempR<=maxr) {
					pr[k] = tempR;
					// Atan2 gives the angle in radians from the +X axis, in the range −π to π.
					// rotation_deg is converted to radians and added; for example, point (0, 1)
					// with rotation 90 gives π/2 + π/2 = π. The sum is not wrapped back into the
					// Atan2 range.
					ptheta[k] = Math.Atan2(pts[ipt].Y,pts[ipt].X) + rotation_deg*Math.PI/180.0;
					pc[k] = pts[ipt].Z;
					k+=1;
				}
			}
			
			// The diameter follows the cutoff, so a cutoff of 20 gives 40. This keeps 0.5 ×
			// diameter equal to the radius of the final fit, as in the catalogue Load.
			this.diameter = 2.0 * maxr;
			// The first fit is given pMaxR, the outermost radius of the whole cloud, rather than
			// the cutoff, and it uses the current defaultOrder.
			this.zfit = new clsZernike(pr,ptheta,pc,pMaxR,this.defaultOrder,this.noData);
			
			// ScalePupil rescales the coefficients by maxr over zfit.MaxR; a cutoff of 20 with a
			// MaxR of 25 gives a ratio of 0.8. A second fit is then built from those coefficients
			// on radius maxr, so the final expansion is stated on the cutoff radius.
			double[] aptemp = clsZernike.ScalePupil(this.zfit.ACoef,maxr/this.zfit.MaxR);
			this.zfit = new clsZernike(aptemp,maxr);
			
			// diffGeom is rebuilt from the final fit on the same 101-point grid that
			// MeanSurfacePower expects.
			this.diffGeom = new clsDifferentialGeometry(this.zfit,n);
			// progressiveSurf is read only by MeanSurfacePower, so setting it last has no effect
			// on the fit.
			this.progressiveSurf = palSurface;
		}

        /// <summary>
        /// Reads a square tab-separated grid from filename, skipping nHeader lines and the first
        /// nCol columns of every line. It parses the values and replaces exact zeros at or beyond
        /// the inscribed radius with -9999. It then formats the values as dim and data lines in the
        /// initializer style of the catalogue cases. The file must hold at least nHeader + dim
        /// lines: at the end of the file ReadLine returns null and Regex.Split throws.
        /// </summary>
        public static void ImportTextArray(String filename,int nHeader,int nCol)
        {
            FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            // dim starts at 1 so the loop body runs at least once. The first data line then resets
            // dim to its field count minus nCol, and because the loop condition rereads dim,
            // exactly dim lines are consumed. For example, 16 fields with nCol 1 give a 15 by 15
            // grid.
            int dim = 1;
            double[,] data=null;
            double noData = -9999;
            List<double> output = new List<double>();
            for (int i=0;i<nHeader;i++) sr.ReadLine();
            for (int i=0;i<dim;i++)
            {
                // Splits on single tab characters, so two adjacent tabs produce an empty field,
                // which double.Parse rejects with a FormatException.
                string[] line = System.Text.RegularExpressions.Regex.Split(sr.ReadLine(),"\t");
                if (i==0)
                {
                    dim = line.Length-nCol;
                    data = new double[dim,dim];
                }
                // Every later line must have at least dim + nCol fields, or line[j + nCol] throws
                // IndexOutOfRangeException.
                for (int j=0;j<dim;j++)
                {
                    // Numbers are parsed with the invariant culture, so dotted decimals parse everywhere.
                    double val = double.Parse(line[j+nCol], CultureInfo.InvariantCulture);
                    // Integer division puts the centre at dim / 2 and uses the same value as the
                    // radius. With dim 15 the centre is 7 and cell (0, 7) lies at distance 7, so a
                    // zero there becomes noData; zeros strictly inside the circle stay as real
                    // heights.
                    if (Math.Sqrt((j-dim/2)*(j-dim/2)+(i-dim/2)*(i-dim/2))>=(dim/2) && val==0.0) val=noData;
                    // Stored as [column, row], the same [x, y] layout the catalogue Load gives
                    // sag.
                    data[j,i] = val;
                    output.Add(val);
                }
            }
            // Closing the reader also closes the stream it wraps; the Dispose call that follows
            // releases the same file handle.
            sr.Close(); fs.Dispose();
            // The values come out in the order they were read, one grid row per text line,
            // followed by a closing brace and semicolon. String.Format uses the current culture
            // for each number.
            String str = String.Format("dim = {0};\r\n",dim);
            str+="data = new double[] {\r\n";
            int index=0;
            for(int j=0;j<dim;j++)
            {
                for (int i=0;i<dim;i++) 
                {
                    str+= String.Format("{0}",output[index]);
                    // A comma follows every value except the last value of the last row, which is
                    // directly followed by the closing brace.
                    if(j!=dim-1 || i!=dim-1) str+= ",";
                    if (i==dim-1) str+= "\r\n";
                    index++;
                }
                if (j==dim-1) str+="};\r\n";
            }
        }
        
        /// <summary>
        /// Samples the curvature orientation field on a dim grid and keeps only vectors whose
        /// length times 1000 lies in [minVal_D, maxVal_D): the lower bound is inclusive and the
        /// upper exclusive. Kept vectors are scaled by 1000 with X negated, which mirrors them left
        /// to right. For example, (0.001, 0.0005) has a scaled length of about 1.12, passes for
        /// bounds 1 and 2, and becomes (−1, 0.5).
        /// </summary>
        public clsVectorField AstigmatismOrientation(int dim, double minVal_D, double maxVal_D)
        {
            clsVectorField vf = this.diffGeom.orientationField(dim);
            List<clsPoint2D> points = new List<clsPoint2D>();
            List<clsVector2D> vectors = new List<clsVector2D>();
            for (int i = 0; i < vf.BasePoints.Count; i++)
            {
                // Equal bounds keep nothing, since no value can be both at least and below the
                // same number. Unlike SurfaceAstigmatism, the length is not multiplied by (index −
                // 1).
                if (1000 * clsVector2D.Magnitude(vf.Vectors[i]) >= minVal_D && 1000 * clsVector2D.Magnitude(vf.Vectors[i]) < maxVal_D)
                {
                    points.Add(vf.BasePoints[i]);
                    vectors.Add(new clsVector2D(-1000 * vf.Vectors[i].X, 1000 * vf.Vectors[i].Y));
                }
            }
            // The result shares its base point objects with the sampled field; only the vectors
            // are newly made.
            return new clsVectorField(points, vectors);
        }
    }
}
