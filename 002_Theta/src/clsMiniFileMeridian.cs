using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// One machining meridian, held as an ordered list of arc or line zones.
    /// </summary>
    public class clsMiniFileMeridian
    {
        // A meridian may have multiple arcs, which will be stored in zones
        private List<clsMiniFileZone> zones;

        #region Public Properties
        public List<clsMiniFileZone> Zones
        {
            get { return zones; }
            set { zones = value; }
        }

        #endregion // Public Properties

        #region Public Functions
        public clsMiniFileMeridian()
        {
            zones = new List<clsMiniFileZone>();
        }

        /// <summary>
        /// Builds one zone per consecutive pair of points, so n points give n-1 zones; each zone
        /// starts at the previous zone's end z, so its slope carries over.
        /// </summary>
        public static List<clsMiniFileZone> GetZones(double[] x, double[] z)
        {
            int numberOfCoords = x.Length - 1;
            List<clsMiniFileZone> zones = new List<clsMiniFileZone>();

            // M1Bar = 0 for the first spherical arc
            double M1Bar = 0.0;
            double z1 = z[0];
            for(int i = 0; i < numberOfCoords; i++)
            {
                zones.Add(CalculateArc(x[i], z1, M1Bar, x[i+1], z[i+1]));

                switch(zones[i].Type)
                {
                    case MiniFileZoneType.spherical:
                        // The end slope of this arc becomes the start slope of the next one,
                        // keeping the profile tangent-continuous.
                        M1Bar = ArcSlope(zones[i].Ex2, zones[i]);
                        break;
                    case MiniFileZoneType.line:
                        M1Bar = 0.0;
                        break;
                    default:
                        // A very large slope stands in for a vertical tangent.
                        M1Bar = 1e10;
                        break;
                }

                // The next zone starts at the computed end sag, not the raw z value, so small
                // input noise does not break continuity.
                z1 = zones[i].Ez2;
            }

            return zones;
        }

        private static double ArcSag(double x, clsMiniFileZone zone)
        {
            double Ez = 0.0;

            // Positive R takes the lower half of the circle, negative R the upper half; |x - Cx|
            // must not exceed |R| or Sqrt gives NaN.
            if (zone.R > 0.0)//the sign of R determines wheter the function should be added or subtracted
                Ez = zone.Cz - Math.Sqrt(zone.R * zone.R - (x - zone.Cx) * (x - zone.Cx));
            else
                Ez = zone.Cz + Math.Sqrt(zone.R * zone.R - (x - zone.Cx) * (x - zone.Cx));
            
            return Ez;
        }

        private static double ArcSlope(double x, clsMiniFileZone zone)
        {
            double M = 0.0;

            if (zone.R > 0.0)////the sign of R determines wheter the function should be added or subtracted
                M = (x - zone.Cx) / Math.Sqrt(zone.R * zone.R - (x - zone.Cx) * (x - zone.Cx));
            else
                M = -(x - zone.Cx) / Math.Sqrt(zone.R * zone.R - (x - zone.Cx) * (x - zone.Cx));

            return M;
        }

        /// <summary>
        /// Fits the circle through (x1,z1) and (x2,z2) whose tangent at x1 has slope m1bar; m1bar =
        /// 0 puts the centre on the z axis (Cx = 0).
        /// </summary>
        public static clsMiniFileZone CalculateArc(double x1, double z1, double m1bar, double x2, double z2)
        {
            double Cx = 0.0, Cz = 0.0, R = 0.0;

            clsMiniFileZone zone = null;

            double epsilon = 1e-6;

            //case 10: THIS IS A STRAIGHT LINE
            if (Math.Abs(z1 - z2) < epsilon)
            {
                zone = new clsMiniFileZone(0, 0, z1, x1);

                zone.Ex = x1;
                zone.Ez = z1;
                zone.Ex2 = x2;
                zone.Ez2 = z1;
            }
            // case 15: THIS IS A VERTICAL LINE
            else if (Math.Abs(x1 - x2) < epsilon)
            {
                zone = new clsMiniFileZone(0, 2e10, z1, x1);

                zone.Ex = x1;
                zone.Ez = z1;
                zone.Ex2 = x2;
                zone.Ez2 = z2;
            }
            // case 20: MUST BE A CIRCLE
            else
            {
                double midX = 0.5 * (x1 + x2);
                double midZ = 0.5 * (z1 + z2);
                // x1 != x2 here, since the vertical case is handled above, but m2 = 0 is excluded
                // only by the z tolerance.
                double m2 = (z2 - z1) / (x2 - x1);
                // Intercept at x = 0 of the perpendicular bisector of the chord.
                double m2bar = midZ + midX / m2;

                Cx = 0.0;
                Cz = m2bar;

                if (m1bar != 0.0)
                {
                    // Intercept at x = 0 of the normal through (x1,z1); the centre is where it
                    // meets the chord bisector.
                    double z0 = z1 + x1 / m1bar;
                    Cx = m1bar * m2 * (m2bar - z0) / (m1bar - m2);
                    Cz = z0 - Cx / m1bar;
                }

                R = Math.Sqrt((x1 - Cx) * (x1 - Cx) + (z1 - Cz) * (z1 - Cz));

                //the numbers of R in the mini file are signed
                //according to the manual ZEMAX is assued to handle spherical and aspherical coefficients in the same way
                //i.e. with the same sign convention for R and the aspehic coeffs
                if (Cz < z2) 
                    R *= (-1.0);

                zone = new clsMiniFileZone(R, Cx, Cz, x1);

                zone.Ex = x1;
                zone.Ez = ArcSag(x1, zone);
                zone.Ex2 = x2;
                zone.Ez2 = ArcSag(x2, zone);
            }

            return zone;
        }
        #endregion // Public Functions
    }
}
