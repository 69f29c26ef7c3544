using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Theta
{
    public class clsOpticalSystem : IOpticalSystem
    {
        #region Private data members
        private List<clsOpticalSurface> surfaces;
        private List<clsElementGroup> elementGroups;
        private clsWavelengthGroup wavelengths;
        private clsFieldGroup fields;
        private clsApertureStop apertureStop;
        private clsParaxialRaytrace paraxialRaytrace;
        private clsGaussianProperties gaussianProperties;
        #endregion
        #region Constructor
        public clsOpticalSystem(List<clsOpticalSurface> opticalSurfaces, clsFieldGroup fieldPositions, clsWavelengthGroup lambdas, clsApertureStop stop)
        {
            surfaces = opticalSurfaces;
            wavelengths = lambdas;
            fields = fieldPositions;
            apertureStop = stop;
            elementGroups = new List<clsElementGroup>();
        }
        #endregion

        #region Public properties
        public bool HasFiniteObjectDistance
        {
            get
            {
                // An infinite Z origin on surface 0 marks an object at infinity, which switches
                // GetRay to its angular-field branch.
                if (Double.IsInfinity(surfaces[0].CoordSystem.Origin.Z))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public List<clsElementGroup> ElementGroups 
        { 
            get { return elementGroups; }
            set { elementGroups = value; }
        }

        public List<clsOpticalSurface> Surfaces
        {
            get { return surfaces; }
            set { surfaces = value; }
        }

        public clsWavelengthGroup Wavelengths
        {
            get { return wavelengths; }
            set { wavelengths = value; }
        }

        public clsFieldGroup Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        public clsApertureStop ApertureStop
        {
            get { return apertureStop; }
            set { apertureStop = value; }
        }

        public clsParaxialRaytrace ParaxialRaytrace
        {
            get { return paraxialRaytrace; }
        }

        public clsGaussianProperties GaussianProperties
        {
            get { return gaussianProperties; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// GetThickness
        /// Calculates the algebraic sum of the thicknesses between the two desiginated surface
        /// indices.
        /// </summary>
        /// <param name="firstSurface">
        /// Index of first surface.  Thickness returned is the distance between 
        /// the origins of the indicated surface and the immediately subsequent surface.
        /// </param>
        /// <param name="lastSurface">
        /// Index of last surface to be included.
        /// </param>
        /// <returns>
        /// The algebraic sum of the thicknesses of all the surfaces between the 
        /// firstSurface and lastSurface.
        /// </returns>
        public double GetThickness(int firstSurface, int lastSurface)
        {
            double thickness = 0;
            // When lastSurface <= firstSurface the loop does not run and 0 is returned. The sum
            // telescopes to Z[last] - Z[first], and indices past the final surface are skipped.
            for (int i = firstSurface; i<lastSurface; i++)
            {
                if (i+1 < surfaces.Count)
                { 
                    thickness = thickness + surfaces[i + 1].CoordSystem.Origin.Z - surfaces[i].CoordSystem.Origin.Z;
                }
            }
            return thickness;
        }

        /// <summary>
        /// UpdateOpticalSystem
        /// </summary>
        public void UpdateOpticalSystem()
        {
            // This rebuilds the paraxial trace and the Gaussian properties from the current
            // surfaces, so call it again after editing Surfaces, Fields or ApertureStop.
            paraxialRaytrace = new clsParaxialRaytrace(this);
            gaussianProperties = new clsGaussianProperties(this, paraxialRaytrace);
        }

        /// <summary>
        /// GetRay
        /// Determines a ray (start position & direction) at the object plane based on the
        /// designated normalized field and normalized pupil coordinates.
        /// </summary>
        /// <param name="hx"> Normalized x field position.</param>
        /// <param name="hy"> Normalized y field position.</param>
        /// <param name="rhox"> Normalized x pupil coordinate.</param>
        /// <param name="rhoy"> Normalized y pupil coordinate.</param>
        /// <param name="wavelength_mm"> Wavelength (mm) for the ray. </param>
        public clsRay GetRay(double hx, double hy, double rhox, double rhoy, double wavelength_mm)
        {
            clsRay startRay = null;

            if (HasFiniteObjectDistance)
            {

                // Compute x & y position of point on the first surface
                double x = hx*fields.MaxField;
                double y = hy*fields.MaxField;
                
                // Determine where the ray is supposed to pass through the center of the aperture stop,
                // assuming that the ray was traced  backward from the aperture stop.
                double z_firstSurface = surfaces[0].CoordSystem.Origin.Z;

                double x_ApertureStop = rhox*apertureStop.StopAperture.SemiDiameter;
                double y_ApertureStop = rhoy*apertureStop.StopAperture.SemiDiameter;
                double z_ApertureStop;

                z_ApertureStop = gaussianProperties.EntrancePupilPosition.Z;

                // The direction runs from the object point to the requested point at the entrance
                // pupil's z and is normalized before use. Both the GetRay branches read
                // gaussianProperties, which UpdateOpticalSystem sets.
                clsVector3D r = new clsVector3D((x_ApertureStop - x), (y_ApertureStop - y),(z_ApertureStop - z_firstSurface));
                r = clsVector3D.UnitVector(r);

                startRay = new clsRay(new clsVector3D(x, y, z_firstSurface), r, wavelength_mm, 1);

            }
            else
            {
                // For an object at infinity MaxField is read as an angle in degrees, and the
                // tangents give the slope of the field direction in x and y.
                double x_angle = Math.Tan(hx*(Math.PI/180)*fields.MaxField);
                double y_angle = Math.Tan(hy*(Math.PI/180)*fields.MaxField);
                // Normalizes (x_angle, y_angle, 1) to unit length and gives it a negative z, so
                // that (xd, yd, z_angle) points from the pupil back toward the object.
                double z_angle = -1/Math.Sqrt(x_angle*x_angle + y_angle*y_angle + 1);
                double xd = z_angle*x_angle;
                double yd = z_angle*y_angle;

                double l = 100;
                double x_ApertureStop = rhox*apertureStop.StopAperture.SemiDiameter;
                double y_ApertureStop = rhoy*apertureStop.StopAperture.SemiDiameter;
                double z_ApertureStop;

                z_ApertureStop = gaussianProperties.EntrancePupilPosition.Z;

                //Determine the x & y position of the ray on the xy-plane containing the entrance pupil.
                double n1 = xd;
                double n2 = yd;
                double n3 = z_angle;
                double n4 = -z_angle*z_ApertureStop;
                // l2 is the signed distance along the field direction from the stop point
                // (x_ApertureStop, y_ApertureStop, z_ApertureStop) to the plane through
                // z_ApertureStop normal to that direction. The numerator reduces to
                // -z_angle*(z_ApertureStop - z_ApertureStop) terms plus the x/y dot product, and
                // the denominator is 1 for a unit direction.
                double l2 = -(n1*x_ApertureStop + n2*y_ApertureStop + n3*z_ApertureStop + n4)/(n1*xd + n2*yd + n3*z_angle);

                // The start point is moved l + l2 along (xd, yd, z_angle), which points back
                // toward the object because z_angle is negative, so the ray begins about 100 units
                // ahead of the entrance pupil plane and still aims at the requested pupil point.
                double x_2 = x_ApertureStop + (l + l2)*xd;
                double y_2 = y_ApertureStop + (l + l2)*yd;
                double z_2 = z_ApertureStop + (l + l2)*z_angle;
               
                // The direction is negated so the ray travels toward +z. For hx = 1, hy = 0 and
                // MaxField = 10, x_angle = tan(10°) ≈ 0.176, z_angle ≈ -0.985, and the direction
                // is about (0.174, 0, 0.985).
                startRay = new clsRay(new clsVector3D(x_2, y_2, z_2), new clsVector3D(-xd,-yd,-z_angle), wavelength_mm, 1);

            }

            return startRay;

        }

        /// <summary>
        /// GetOPD
        /// Determines optical path difference of the current ray compared to the reference ray, taking into
        /// account the pupil curvature.
        /// </summary>
        /// <param name="chiefRaytrace"></param>
        /// <param name="currentRaytrace"></param>
        public double GetOPD(clsRaytrace chiefRaytrace, clsRaytrace currentRaytrace)
        {

            int imageSurface = surfaces.Count - 1;

            double chiefPathLength = 0;
            double currentPathLength = 0;

            int i;
            // Sums optical path (length times index) over every segment before the image surface,
            // so both raytraces need at least surfaces.Count entries in Rayz.
            for (i = 0; i<imageSurface; i++)
            {
                chiefPathLength = chiefPathLength + chiefRaytrace.Rayz[i].length*chiefRaytrace.Rayz[i].refractiveIndex;
                currentPathLength = currentPathLength + currentRaytrace.Rayz[i].length*currentRaytrace.Rayz[i].refractiveIndex;
            }

            // Compute location of the point of intersection with the image surface.
            double x, y, z;
            x = chiefRaytrace.Rayz[imageSurface].xo;
            y = chiefRaytrace.Rayz[imageSurface].yo;
            z = chiefRaytrace.Rayz[imageSurface].zo;
            clsPoint3D refCenter = new clsPoint3D(x, y, z);

            // Determine distance from this the ray to the center of curvature of the pupil
            double R;
            R = clsPoint3D.Distance(gaussianProperties.ExitPupilPosition, refCenter);

            // Determine the distance to the point where the ray crossed the reference ray sphere
            // centered at the center of curvature of the pupil.
            double x1, y1, z1, x2, y2, z2, A, B, C, length2;
            x1 = currentRaytrace.Rayz[imageSurface].xo;
            y1 = currentRaytrace.Rayz[imageSurface].yo;
            z1 = currentRaytrace.Rayz[imageSurface].zo;
            x2 = -currentRaytrace.Rayz[imageSurface].xd;
            y2 = -currentRaytrace.Rayz[imageSurface].yd;
            z2 = -currentRaytrace.Rayz[imageSurface].zd;
            A = 1;
            // With a unit direction A is 1. B and C give the distance along the reversed
            // image-space ray from the image-surface hit to the reference sphere of radius R
            // centred on the chief ray's image point.
            B = 2*(x2*(x1 - x) + y2*(y1 - y) + z2*(z1 - z));
            C = (x1 - x)*(x1 - x) + (y1 - y)*(y1 - y) + (z1 - z)*(z1 - z) - R*R;
            Double sqrtArg = B * B - 4 * A * C;
            clsMath.QuadraticRoots(A, B, C);
            // When the discriminant is negative the ray misses the reference sphere, and infinity
            // is returned as the OPD instead of NaN.
            if (sqrtArg < 0)
            {
                return double.PositiveInfinity;
            }
            // Only the larger root is used, which is the crossing backward along the ray toward
            // the exit pupil.
            length2 = 0.5 * (-B + Math.Sqrt(B * B - 4 * A * C));
            // The chief ray's path to the sphere is its image path less R. The current ray's path
            // is its image path plus length2 backed out. The difference between them is the OPD.
            return chiefPathLength - R - currentPathLength + length2;
        }

        #endregion
    }

    #region Unamanaged structures


    /// <summary>
    /// Size = 80 is smaller than the field offsets, which reach 104 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 80)]
    public struct strctRay2
    {
        [FieldOffset(0)]
        public Double xo;
        [FieldOffset(8)]
        public Double yo;
        [FieldOffset(16)]
        public Double zo;
        [FieldOffset(24)]
        public Double xd;
        [FieldOffset(32)]
        public Double yd;
        [FieldOffset(40)]
        public Double zd;
        [FieldOffset(48)]
        public Double nx;
        [FieldOffset(56)]
        public Double ny;
        [FieldOffset(64)]
        public Double nz;
        [FieldOffset(72)]
        public Double length;
        [FieldOffset(80)]
        public Double wavelength;
        [FieldOffset(88)]
        public Double refractiveIndex;
        [FieldOffset(96)]
        public Int32 iWavelength;
        [FieldOffset(100)]
        public rayFailureType FailureType;

        public strctRay2(Double xo, Double yo, Double zo, Double xd, Double yd, Double zd,
            Double nx, Double ny, Double nz, Double length, Int32 iWavelength, Double wavelength,
            Double index)
        {
            this.xo = xo;
            this.yo = yo;
            this.zo = zo;
            this.xd = xd;
            this.yd = yd;
            this.zd = zd;
            this.nx = nx;
            this.ny = ny;
            this.nz = nz;
            this.length = length;
            this.iWavelength = iWavelength;
            this.wavelength = wavelength;
            this.refractiveIndex = index;
            this.FailureType = rayFailureType.None;
        }

    }

    #endregion
}
