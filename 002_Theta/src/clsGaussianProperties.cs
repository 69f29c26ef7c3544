/*
 * Computes the first-order properties of an optical system once, in the constructor, from a
 * completed paraxial raytrace: focal lengths and distances, cardinal points, pupil positions and
 * sizes, magnifications, f-number and Petzval radius. Index 0 is the object, 1 the first surface,
 * n-2 the last surface before the image and n-1 the image, where n is the length of the marginal
 * ray array. The constructor reads the marginal, chief and alternate rays, and the finite rays for
 * finite objects, so these must be filled in beforehand. Read-only properties expose the results,
 * and the list methods format them as six-decimal strings in rows.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// Describes a group of first-order properites for a <c>clsOpticalSystem</c> or <c>clsOpticalSystem2</c> object.
    /// </summary>
    public class clsGaussianProperties
    {
        #region Private Variables
        /// <summary>
        /// Contains <c>clsRayHeights</c> that describe the first-order raytrace.
        /// </summary>
        private clsParaxialRaytrace gaussianRaytrace;
        /// <summary>
        /// The vertex origin of each surface, indexed like the ray arrays. The list methods report
        /// positions relative to entries n-2 and n-1.
        /// </summary>
        private clsPoint3D[] surfaceVertices;
        // Gaussian cardinal points
        private clsPoint3D frontPrincipalPoint;
        private clsPoint3D rearPrincipalPoint;
        private clsPoint3D frontNodalPoint;
        private clsPoint3D rearNodalPoint;
        private clsPoint3D frontFocalPoint;
        private clsPoint3D rearFocalPoint;

        // Gaussian Pupil points, magnification
        private clsPoint3D entrancePupilPosition;
        private clsPoint3D exitPupilPosition;
        private clsAperture entrancePupil;
        private clsAperture exitPupil;
        private double entrancePupilMagnification;
        private double exitPupilMagnification;

        // Gaussian system properties
        private double effectiveFocalLength;
        private double frontFocalLength;
        private double frontFocalDistance;
        private double rearFocalLength;
        private double backFocalDistance;
        private double paraxialImageDistance;
        private double power;
        private double numericalAperture;
        private double fNumber;
        private double fNumberWorking;
        private double lagrangeInvariant; // (Helmholz/Smith)
        private double fieldOfView;

        // Gaussian magnification
        private double transverseMagnification;
        private double longitudinalMagnification;
        private double angularMagnification;

        // Petzval curvature of first order system
        private double petzvalRadius;
        /// <summary>
        /// False when the object vertex z is infinite. It selects the finite-ray data for the image
        /// distance, the magnifications and the raytrace list.
        /// </summary>
        private bool finiteObjectDistance;
        /// <summary>
        /// The GetThickness result between the first and last surfaces that have non-air material
        /// after them.
        /// </summary>
        private double overallLength;

        #endregion
        #region Constructors
        /// <summary>
        /// Initialized a new <c>clsGaussianProperites</c> object with a <c>clsOpticalSystem</c> or <c>clsOpticalSystem2</c> and the associated <c>clsParaxialRaytrace</c> object.
        /// </summary>
        /// <param name="opticalSystem"><c>clsOpticalSystem</c> or <c>clsOpticalSystem2</c> object with which the <c>clsGaussianProperites</c> object is associated.</param>
        /// <param name="raytrace"><c>clsParaxialRaytrace</c> object containing the paraxial raytrace that defines the first-order parameters of the optical system.</param>
        public clsGaussianProperties(IOpticalSystem opticalSystem, clsParaxialRaytrace raytrace)
        {
            gaussianRaytrace = raytrace;
            int i;
            // The length of the marginal ray array sets how many surfaces are read, so
            // opticalSystem.Surfaces and every ray array read below need at least n entries.
            int numberOfSurfaces = raytrace.MarginalRay.Length;
            surfaceVertices = new clsPoint3D[numberOfSurfaces];

            for (i = 0; i < numberOfSurfaces; i++)
            {
                surfaceVertices[i] = opticalSystem.Surfaces[i].CoordSystem.Origin;
            }

            // Positive or negative infinity both mark an infinite object.
            if (double.IsInfinity(surfaceVertices[0].Z))
            {
                finiteObjectDistance = false;
            }
            else
            {
                finiteObjectDistance = true;
            }

            // Scans from both ends at once. The first index is the first surface whose
            // MaterialPost is not Air. The last index is one more than the last such surface,
            // because it stores n - i while the surface checked is n - 1 - i. Example with 6
            // surfaces and non-air material after surfaces 1 to 3: first is 1, last is 6 - 2 = 4.
            // If every material is Air, both keep their defaults, 0 and n - 1.
            int firstSurfaceWithMediaPost = 0;
            int lastSurfaceWithMediaPost = numberOfSurfaces - 1;
            bool firstSurfaceFound = false;
            bool lastSurfaceFound = false;
            for (i = 0; i < numberOfSurfaces; i++)
            {
                if (opticalSystem.Surfaces[i].MaterialPost.MaterialName != OpticalMaterialName.Air &&
                    !firstSurfaceFound)
                {
                    firstSurfaceFound = true;
                    firstSurfaceWithMediaPost = i;
                }
                if (opticalSystem.Surfaces[numberOfSurfaces - 1 - i].MaterialPost.MaterialName != OpticalMaterialName.Air &&
                    !lastSurfaceFound)
                {
                    lastSurfaceFound = true;
                    lastSurfaceWithMediaPost = numberOfSurfaces - i;
                }
            }

            overallLength = opticalSystem.GetThickness(firstSurfaceWithMediaPost, lastSurfaceWithMediaPost);

            // Gaussian cardinal points
            rearFocalLength = -raytrace.MarginalRay[1].y / raytrace.MarginalRay[numberOfSurfaces - 1].u;
            backFocalDistance = -raytrace.MarginalRay[numberOfSurfaces - 2].y / raytrace.MarginalRay[numberOfSurfaces - 1].u;
            if (finiteObjectDistance)
            {
                // Finite objects take the image distance from the finite marginal ray's axis
                // crossing after the last surface.
                paraxialImageDistance = -raytrace.FiniteMarginalRay[numberOfSurfaces - 2].y / raytrace.FiniteMarginalRay[numberOfSurfaces - 1].u;
            }
            else
            {
                paraxialImageDistance = backFocalDistance; //  Final raytrace not done
            }
            // These are absolute z values: with the last vertex at 10, a back focal distance of 40
            // and f' of 50, the rear focal point is at 50 and the rear principal point at 0.
            rearFocalPoint = new clsPoint3D(0, 0, opticalSystem.Surfaces[numberOfSurfaces - 2].CoordSystem.Origin.Z + backFocalDistance);   //Move Z-coordinate
            rearPrincipalPoint = new clsPoint3D(0, 0, rearFocalPoint.Z - rearFocalLength);   //Move Z-coordinate

            // The front side uses the alternate marginal ray. Its height at the last surface over
            // its slope at surface 1 gives the front focal length, and its height at surface 1
            // over that same slope gives the offset of the front focal point from surface 1. The
            // front principal point is the front focal point minus the front focal length.
            frontFocalLength = -raytrace.AltMarginalRay[numberOfSurfaces - 2].y / raytrace.AltMarginalRay[1].u;
            frontFocalDistance = -raytrace.AltMarginalRay[1].y / raytrace.AltMarginalRay[1].u;
            frontFocalPoint = new clsPoint3D(0, 0, opticalSystem.Surfaces[1].CoordSystem.Origin.Z + frontFocalDistance);    //Move Z-coordinate
            frontPrincipalPoint = new clsPoint3D(0, 0, frontFocalPoint.Z - frontFocalLength);   //Move Z-coordinate

            // The wavelength is scaled by 0.001 before every index lookup, here and in the Petzval
            // loop. frontN is the index after the object surface, and rearN the index after the
            // last surface before the image.
            double primaryWavelength = opticalSystem.Wavelengths.PrimaryWavelength_um;
            double frontN = opticalSystem.Surfaces[0].MaterialPost.RefractiveIndex(0.001 * primaryWavelength);
            double rearN = opticalSystem.Surfaces[numberOfSurfaces - 2].MaterialPost.RefractiveIndex(0.001 * primaryWavelength);

            // Power is the image-space index over the rear focal length, and EFL is its inverse,
            // so EFL = f'/n'. Example: f' = 22.27 with n' = 1.336 gives a power of about 0.0600
            // and an EFL of about 16.67.
            power = rearN / rearFocalLength;
            effectiveFocalLength = 1 / power;

            // The nodal points sit (n' - n)·EFL from the principal points: with n = 1, n' = 1.336
            // and EFL 16.67, both move about 5.60 along z. Equal indices leave them on the
            // principal points.
            double principalNodalDistance = (rearN - frontN) * effectiveFocalLength;
            rearNodalPoint = new clsPoint3D(0, 0, rearPrincipalPoint.Z + principalNodalDistance);        // Principal nodal distance is the same for air on both sides
            frontNodalPoint = new clsPoint3D(0, 0, frontPrincipalPoint.Z + principalNodalDistance);      // Principal nodal distance is the same for air on both sides

            // Gaussian Pupil points, magnification
            double frontPupilDistance = -raytrace.AltChiefRay[1].y / raytrace.AltChiefRay[1].u;
            // Like the exit pupil, this position is offset by the first surface's vertex z.
            entrancePupilPosition = new clsPoint3D(0, 0, surfaceVertices[1].Z + frontPupilDistance);

            // The exit pupil uses the alternate chief ray's height at the last surface and its
            // image-space slope, measured from the last surface vertex.
            double rearPupilDistance = -raytrace.AltChiefRay[numberOfSurfaces - 2].y / raytrace.AltChiefRay[numberOfSurfaces - 1].u;
            exitPupilPosition = new clsPoint3D(0, 0, surfaceVertices[numberOfSurfaces - 2].Z + rearPupilDistance);

            // Each semi-diameter carries the marginal ray from its surface to the pupil plane with
            // y + d·u. Example: y = 1.5, u = -0.02 and d = 5 give 1.4. Math.Abs keeps the size
            // positive whatever the ray's sign.
            entrancePupil = new clsAperture(Math.Abs(raytrace.MarginalRay[1].y + frontPupilDistance * raytrace.MarginalRay[1].u));
            exitPupil = new clsAperture(Math.Abs(raytrace.MarginalRay[numberOfSurfaces - 2].y + rearPupilDistance * raytrace.MarginalRay[numberOfSurfaces - 1].u));
            int stopSurface = opticalSystem.ApertureStop.StopIndex;

            // Pupil size over the marginal ray height at the stop surface; a zero height there
            // makes these infinite or NaN.
            entrancePupilMagnification = Math.Abs(entrancePupil.SemiDiameter / raytrace.MarginalRay[stopSurface].y);
            exitPupilMagnification = Math.Abs(exitPupil.SemiDiameter / raytrace.MarginalRay[stopSurface].y);

            // Half the EFL over the semi-diameter equals the EFL over the full pupil diameter: an
            // EFL of 16.67 with a semi-diameter of 1.5 gives about 5.56.
            fNumber = 0.5 * effectiveFocalLength / entrancePupil.SemiDiameter;
            // Full field in degrees, since 360/π is twice 180/π: an object-space chief slope of
            // tan 5° (0.0875) gives 10.
            fieldOfView = (360 / Math.PI) * Math.Atan(raytrace.ChiefRay[0].u);
            lagrangeInvariant = raytrace.LagrangeInvariant;

            // Gaussian magnification
            if (finiteObjectDistance)
            {
                // The object distance is measured from the front principal point, and m = n/(n +
                // z·P). Example: n = 1, power 0.02 and an object 100 before the principal point (z
                // = -100) give 1/(1 - 2) = -1. Transverse magnification is set only here, so for
                // infinite objects it keeps its default of 0.
                double objectPosition = opticalSystem.Surfaces[0].CoordSystem.Origin.Z - frontPrincipalPoint.Z;
                transverseMagnification = frontN / (frontN + objectPosition * power);
                // Angular magnification is the chief ray's slope at the image index over its slope
                // at index 1, taken from the finite trace here and from the infinite-object trace
                // in the other branch.
                angularMagnification = raytrace.FiniteChiefRay[numberOfSurfaces - 1].u / raytrace.FiniteChiefRay[1].u;
            }
            else
            {
                // The numerical aperture is computed only for infinite objects, from the
                // image-space marginal slope, so for finite objects it stays 0.
                numericalAperture = rearN * Math.Abs(raytrace.MarginalRay[numberOfSurfaces - 1].u);
                angularMagnification = raytrace.ChiefRay[numberOfSurfaces - 1].u / raytrace.ChiefRay[1].u;
            }

            // Petzval Curvature
            double sumOfConstants = 0;
            // The Petzval sum covers surfaces 1 to n-2. Each surface adds (n' - n)·c/(n·n'), where
            // n is the index after the previous surface. The sum is then scaled by -rearN and
            // inverted. Example: a single surface with c = 0.1 from air into index 1.5, with rearN
            // = 1.5, gives 0.05/1.5 = 0.0333, times -1.5 = -0.05, for a radius of -20.
            for (i = 1; i < numberOfSurfaces - 1; i++)
            {
                double surfaceN = opticalSystem.Surfaces[i - 1].MaterialPost.RefractiveIndex(0.001 * opticalSystem.Wavelengths.PrimaryWavelength_um);
                double surfaceNPrime = opticalSystem.Surfaces[i].MaterialPost.RefractiveIndex(0.001 * opticalSystem.Wavelengths.PrimaryWavelength_um);
                double curvature = (surfaceNPrime - surfaceN) * opticalSystem.Surfaces[i].GetCurvature();
                sumOfConstants = sumOfConstants + curvature / (surfaceNPrime * surfaceN);
            }
            sumOfConstants = sumOfConstants * -rearN;
            if (sumOfConstants == 0)
            {
                petzvalRadius = Double.PositiveInfinity;
            }
            else
            {
                petzvalRadius = 1 / sumOfConstants;
            }
            // The working f-number scales fNumber by (1 - m), and the longitudinal magnification
            // is m². For infinite objects m is 0, so these become fNumber and 0.
            fNumberWorking = (1 - transverseMagnification) * fNumber;
            longitudinalMagnification = transverseMagnification * transverseMagnification;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the angular magnification of the optical system.
        /// </summary>
        public double AngularMagnification
        {
            get { return angularMagnification; }
        }

        public bool FiniteObjectDistance
        {
            get { return finiteObjectDistance; }
        }

        public double ParaxialImageDistance
        {
            // Equals BackFocalDistance when the object is infinite.
            get { return paraxialImageDistance; }
        }

        public clsPoint3D FrontPrincipalPoint
        {
            get { return frontPrincipalPoint; }
        }

        public clsPoint3D RearPrincipalPoint
        {
            get { return rearPrincipalPoint; }
        }

        public clsPoint3D FrontNodalPoint
        {
            get { return frontNodalPoint; }
        }

        public clsPoint3D RearNodalPoint
        {
            get { return rearNodalPoint; }
        }

        public clsPoint3D FrontFocalPoint
        {
            get { return frontFocalPoint; }
        }

        public clsPoint3D RearFocalPoint
        {
            get { return rearFocalPoint; }
        }

        public clsPoint3D EntrancePupilPosition
        {
            get { return entrancePupilPosition; }
        }

        public clsPoint3D ExitPupilPosition
        {
            get { return exitPupilPosition; }
        }

        public clsAperture EntrancePupil
        {
            get { return entrancePupil; }
        }

        public clsAperture ExitPupil
        {
            get { return exitPupil; }
        }

        public double EntrancePupilMagnification
        {
            get { return entrancePupilMagnification; }
        }

        public double ExitPupilMagnification
        {
            get { return exitPupilMagnification; }
        }

        public double TransverseMagnification
        {
            get { return transverseMagnification; }
        }

        public clsParaxialRaytrace GaussianRaytrace
        {
            // The raytrace passed to the constructor; the list methods read its ray arrays.
            get { return gaussianRaytrace; }
        }

        public double OverallLength
        {
            get { return overallLength; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Six absolute z values with six decimals each, one per CRLF-terminated line; the tab
        /// counts differ per label so that the values line up.
        /// </summary>
        public string GetCardinalPointSummary()
        {
            string cardinalPointSummary = String.Format("Front Principal Point:\t\t{0:f6}\r\n", frontPrincipalPoint.Z) +
                String.Format("Rear Principal Point:\t\t{0:f6}\r\n", rearPrincipalPoint.Z) +
                String.Format("Front Nodal Point:\t\t{0:f6}\r\n", frontNodalPoint.Z) +
                String.Format("Rear Nodal Point:\t\t\t{0:f6}\r\n", rearNodalPoint.Z) +
                String.Format("Front Focal Point:\t\t\t{0:f6}\r\n", frontFocalPoint.Z) +
                String.Format("Rear Focal Point:\t\t\t{0:f6}\r\n", rearFocalPoint.Z);
            return cardinalPointSummary;
        }

        /// <summary>
        /// Rows of four strings: the label, the absolute z, z relative to the last surface vertex
        /// (n-2) and z relative to the image vertex (n-1). The row order is principal, focal, then
        /// nodal, which differs from the order in GetCardinalPointSummary.
        /// </summary>
        public List<string[]> GetCardinalPointList()
        {
            int numberOfsurfaces = surfaceVertices.Length;
            List<string[]> surfaceList = new List<string[]>();
            string[] entering = new string[] { "Front Principal Plane:", String.Format("{0:f6}", frontPrincipalPoint.Z),
                String.Format("{0:f6}", frontPrincipalPoint.Z - surfaceVertices[numberOfsurfaces - 2].Z),
                String.Format("{0:f6}", frontPrincipalPoint.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(entering);
            entering = new string[] { "Rear Principal Plane:", String.Format("{0:f6}", rearPrincipalPoint.Z),
                String.Format("{0:f6}", rearPrincipalPoint.Z - surfaceVertices[numberOfsurfaces - 2].Z),
                String.Format("{0:f6}", rearPrincipalPoint.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(entering);
            entering = new string[] { "Front Focal Plane:", String.Format("{0:f6}", frontFocalPoint.Z),
                String.Format("{0:f6}", frontFocalPoint.Z - surfaceVertices[numberOfsurfaces - 2].Z),
                String.Format("{0:f6}", frontFocalPoint.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(entering);
            entering = new string[] { "Rear Focal Plane:", String.Format("{0:f6}", rearFocalPoint.Z),
                String.Format("{0:f6}", rearFocalPoint.Z - surfaceVertices[numberOfsurfaces - 2].Z),
                String.Format("{0:f6}", rearFocalPoint.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(entering);
            entering = new string[] { "Front Nodal Plane:", String.Format("{0:f6}", frontNodalPoint.Z),
                String.Format("{0:f6}", frontNodalPoint.Z - surfaceVertices[numberOfsurfaces - 2].Z),
                String.Format("{0:f6}", frontNodalPoint.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(entering);
            entering = new string[] { "Rear Nodal Plane:", String.Format("{0:f6}", rearNodalPoint.Z),
                String.Format("{0:f6}", rearNodalPoint.Z - surfaceVertices[numberOfsurfaces - 2].Z),
                String.Format("{0:f6}", rearNodalPoint.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(entering);

            return surfaceList;
        }

        /// <summary>
        /// One row per surface with seven strings: the label, then the marginal y, nu and u and the
        /// chief y, nu and u. Finite objects read the finite rays, and infinite objects read the
        /// infinite-object rays.
        /// </summary>
        public List<string[]> GetGaussianRaytraceList()
        {
            int numberOfsurfaces = surfaceVertices.Length;
            List<string[]> surfaceList = new List<string[]>();
            for (int i = 0; i < numberOfsurfaces; i++)
            {
                string[] entering = null;
                if (finiteObjectDistance)
                {
                    entering = new string[] { String.Format("Surface {0}", i),
                    String.Format("{0:f6}", gaussianRaytrace.FiniteMarginalRay[i].y),
                    String.Format("{0:f6}", gaussianRaytrace.FiniteMarginalRay[i].nu),
                    String.Format("{0:f6}", gaussianRaytrace.FiniteMarginalRay[i].u),
                    String.Format("{0:f6}", gaussianRaytrace.FiniteChiefRay[i].y),
                    String.Format("{0:f6}", gaussianRaytrace.FiniteChiefRay[i].nu),
                    String.Format("{0:f6}", gaussianRaytrace.FiniteChiefRay[i].u)};
                }
                else
                {
                    entering = new string[] { String.Format("Surface {0}", i),
                    String.Format("{0:f6}", gaussianRaytrace.MarginalRay[i].y),
                    String.Format("{0:f6}", gaussianRaytrace.MarginalRay[i].nu),
                    String.Format("{0:f6}", gaussianRaytrace.MarginalRay[i].u),
                    String.Format("{0:f6}", gaussianRaytrace.ChiefRay[i].y),
                    String.Format("{0:f6}", gaussianRaytrace.ChiefRay[i].nu),
                    String.Format("{0:f6}", gaussianRaytrace.ChiefRay[i].u)};
                }
                // Index 0 becomes "Object" and the last index "Image"; with a single surface,
                // "Image" wins because it is applied second.
                if (i == 0)
                {
                    entering[0] = "Object";
                }
                if (i == numberOfsurfaces - 1)
                {
                    entering[0] = "Image";
                }
                surfaceList.Add(entering);
            }

            return surfaceList;
        }

        /// <summary>
        /// Two rows, entrance pupil then exit pupil: the label, the full diameter (twice the
        /// semi-diameter), the absolute z, and z relative to the n-2 and n-1 vertices.
        /// </summary>
        public List<string[]> GetPupilList()
        {
            int numberOfsurfaces = surfaceVertices.Length;
            List<string[]> surfaceList = new List<string[]>();
            string[] surfaceEntries = new string[] { "Entrance Pupil:",
            String.Format("{0:f6}", 2 * entrancePupil.SemiDiameter),
            String.Format("{0:f6}", entrancePupilPosition.Z),
            String.Format("{0:f6}", entrancePupilPosition.Z- surfaceVertices[numberOfsurfaces - 2].Z),
            String.Format("{0:f6}", entrancePupilPosition.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(surfaceEntries);
            surfaceEntries = new string[] { "Exit Pupil:",
            String.Format("{0:f6}", 2 * exitPupil.SemiDiameter),
            String.Format("{0:f6}", exitPupilPosition.Z),
            String.Format("{0:f6}", exitPupilPosition.Z- surfaceVertices[numberOfsurfaces - 2].Z),
            String.Format("{0:f6}", exitPupilPosition.Z - surfaceVertices[numberOfsurfaces - 1].Z)};
            surfaceList.Add(surfaceEntries);

            return surfaceList;
        }

        /// <summary>
        /// Label and value pairs in a fixed order. The transverse magnification row appears only
        /// for finite objects, so the list has 12 or 13 rows. Only the power value carries a unit
        /// suffix.
        /// </summary>
        public List<string[]> GetGaussianPropList()
        {
            int numberOfsurfaces = surfaceVertices.Length;
            List<string[]> stringList = new List<string[]>();
            string[] stringEntries = new string[] { "Effective Focal Length:",
            String.Format("{0:f6}",effectiveFocalLength)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Front Focal Length:",
            String.Format("{0:f6}",frontFocalLength)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Rear Focal Length:",
            String.Format("{0:f6}",rearFocalLength)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Front Focal Distance:",
            String.Format("{0:f6}",frontFocalDistance)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Back Focal Distance:",
            String.Format("{0:f6}",backFocalDistance)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Overall Length:",
            String.Format("{0:f6}",overallLength)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Full Field of View:",
            String.Format("{0:f6}",fieldOfView)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Lagrange Invariant:",
            String.Format("{0:f6}",lagrangeInvariant)};
            stringList.Add(stringEntries);
            if (finiteObjectDistance)
            {
                stringEntries = new string[] { "Transverse Magnification:",
                String.Format("{0:f6}",transverseMagnification)};
                stringList.Add(stringEntries);
            }
            stringEntries = new string[] { "Angular Magnification:",
            String.Format("{0:f6}",angularMagnification)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Power:",
            String.Format("{0:f6} mm-1",power)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "Petzval Radius:",
            String.Format("{0:f6}",petzvalRadius)};
            stringList.Add(stringEntries);
            stringEntries = new string[] { "F-Number:",
            String.Format("{0:f6}",fNumber)};
            stringList.Add(stringEntries);

            return stringList;
        }
        #endregion
    }
}
