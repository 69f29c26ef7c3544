using System;
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    // clsRaytrace keeps in Rayz[i] the segment that arrives at surface i: its start point, unit
    // direction, length and the index of the medium it crosses.
    public class RaytraceTests
    {
        static double EndY(strctRay r) { return r.yo + r.length * r.yd; }
        static double EndZ(strctRay r) { return r.zo + r.length * r.zd; }

        static clsRaytrace TraceParallelRay(List<clsOpticalSurface> surfaces, double h, double z0)
        {
            var ray = new clsRay(new clsVector3D(0, h, z0), new clsVector3D(0, 0, 1), 0.000587562, 1.0);
            var rt = new clsRaytrace(ray, surfaces);
            rt.Trace();
            return rt;
        }

        [Fact]
        public void NavarroEye_FocusesAParaxialRayFromInfinityOnTheRetina()
        {
            clsOpticalSystem2 eye = clsNavarroEyeModel.GetModel();
            // The chief ray of the system's own trace crosses every surface (one column each).
            eye.Trace(0, 0, 0, 0, 0);
            Assert.Equal(eye.Surfaces.Count, eye.Raytrace.GetLength(1));

            // Surface 0 is the object at infinity; trace from the cornea to the retina.
            List<clsOpticalSurface> media = eye.Surfaces.GetRange(1, eye.Surfaces.Count - 1);
            clsRaytrace near = TraceParallelRay(media, 0.01, -100);
            clsRaytrace far = TraceParallelRay(media, 0.1, -100);
            strctRay atRetina = near.Rayz[media.Count - 1];

            Assert.Equal(media[media.Count - 1].CoordSystem.Origin.Z, EndZ(atRetina), 6);
            Assert.True(Math.Abs(EndY(atRetina)) < 1e-3 * 0.01, "paraxial focus off the retina: " + EndY(atRetina));
            // Navarro cornea from the materials file: nd = 1.376.
            Assert.Equal(1.376, near.Rayz[1].refractiveIndex, 4e-4);
            // Fermat: rays from one plane wavefront to the focus have the same optical path.
            Assert.Equal(near.OPL(), far.OPL(), 1e-6);
        }

        [Fact]
        public void SingleRefractingSphere_BendsTheRayAsSnellsLawSays()
        {
            var bk7 = new clsOpticalMaterial(OpticalMaterialName.BK7);
            var air = new clsOpticalMaterial(OpticalMaterialName.Air);
            double R = 10, h = 1, zImage = 30;
            var sphere = new clsConicSurface(new clsCoordinateSystem(), R, 0);
            sphere.MaterialPre = air;
            sphere.MaterialPost = bk7;
            var image = new clsPlaneSurface(new clsPoint3D(0, 0, zImage), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            image.MaterialPre = bk7;
            image.MaterialPost = bk7;

            clsRaytrace rt = TraceParallelRay(new List<clsOpticalSurface> { sphere, image }, h, -10);

            double n = bk7.RefractiveIndex(0.000587562);
            double sag = R - Math.Sqrt(R * R - h * h);
            double u = Math.Asin(h / R) - Math.Asin(h / R / n);   // angle to the axis after refraction
            Assert.Equal(10 + sag, rt.Rayz[0].length, 9);
            Assert.Equal(h, rt.Rayz[1].yo, 12);
            Assert.Equal(sag, rt.Rayz[1].zo, 9);
            Assert.Equal(n, rt.Rayz[1].refractiveIndex, 12);
            Assert.Equal(h - (zImage - sag) * Math.Tan(u), EndY(rt.Rayz[1]), 9);
            Assert.Equal(10 + sag + n * (zImage - sag) / Math.Cos(u), rt.OPL(), 9);
            // The same ray meets clsSphereSurface there too, and a paraboloid (K = -1) at h²/2R.
            var ray = new clsRay(new clsVector3D(0, h, -10), new clsVector3D(0, 0, 1));
            Assert.Equal(10 + sag, new clsSphereSurface(new clsCoordinateSystem(), R).Intersect(ray).Length, 9);
            Assert.Equal(10 + h * h / (2 * R), new clsConicSurface(new clsCoordinateSystem(), R, -1).Intersect(ray).Length, 9);
            // As the quadric x^2 + y^2 + z^2 - 2Rz = 0.
            Assert.Equal(10 + sag, new clsQuadricSurface(new clsCoordinateSystem(), new double[] { 1, 1, 1, 0, 0, 0, 0, 0, -2 * R, 0 }).Intersect(ray).Length, 9);
        }

        [Fact]
        public void CylinderAlongY_IsTheQuadricOfItsRadius_AndSoIsItsCopy()
        {
            // x^2 + z^2 - 60z = 0: curved in x, straight along y.
            var cyl = new clsCylindricalSurface(new clsCoordinateSystem(), 30, CylinderOrientation.AxisAlongY);
            double sag = 30 - Math.Sqrt(875);
            Assert.Equal(sag, cyl.Sag(new clsPoint2D(5, 0)), 9);
            Assert.Equal(0.0, cyl.Sag(new clsPoint2D(0, 5)), 12);
            var ray = new clsRay(new clsVector3D(5, 0, -10), new clsVector3D(0, 0, 1));
            Assert.Equal(10 + sag, cyl.Intersect(ray).Length, 9);
            Assert.Equal(sag, cyl.Copy().Sag(new clsPoint2D(5, 0)), 9);
        }

        [Fact]
        public void RayMissingASurface_IsFlagged_AndTheLaterSegmentsStayEmpty()
        {
            var sphere = new clsConicSurface(new clsCoordinateSystem(), 1, 0);
            sphere.MaterialPre = new clsOpticalMaterial(OpticalMaterialName.Air);
            sphere.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.BK7);
            var image = new clsPlaneSurface(new clsPoint3D(0, 0, 5), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            image.MaterialPre = sphere.MaterialPost;
            image.MaterialPost = sphere.MaterialPost;

            clsRaytrace rt = TraceParallelRay(new List<clsOpticalSurface> { sphere, image }, 2, -10);

            Assert.Equal(rayFailureType.MissedSurface, rt.Rayz[0].FailureType);
            Assert.Equal(0.0, rt.Rayz[1].length);
        }

        [Fact]
        public void ConicSurface_SetCurvature_ChangesTheTracedShape()
        {
            var conic = new clsConicSurface(new clsCoordinateSystem(), 10, 0);
            conic.SetCurvature(0.05);
            var ray = new clsRay(new clsVector3D(0, 5, -10), new clsVector3D(0, 0, 1));
            Assert.Equal(10 + 20 - Math.Sqrt(400 - 25), conic.Intersect(ray).Length, 9);
        }

        [Fact]
        public void SphereSag_OfANegativeRadius_IsOnTheCapThroughTheVertex()
        {
            // x^2 + y^2 + z^2 - 2Rz = 0 with R = -10: at x = 6 the cap through the vertex is at z = -2.
            Assert.Equal(-2.0, new clsSphereSurface(new clsCoordinateSystem(), -10).Sag(new clsPoint2D(6, 0)), 12);
        }

        [Fact]
        public void QuadricBehindTheRay_IsMissed()
        {
            // Sphere R = 10 through the origin; a ray starting at z = 30 going +z has both roots behind it.
            var q = new clsQuadricSurface(new clsCoordinateSystem(), new double[] { 1, 1, 1, 0, 0, 0, 0, 0, -20, 0 });
            var ray = q.Intersect(new clsRay(new clsVector3D(0, 0, 30), new clsVector3D(0, 0, 1)));
            Assert.Equal(rayFailureType.MissedSurface, ray.FailureType);
        }

        [Fact]
        public void EvenAsphereNormalMatchesTheSagGradient()
        {
            // Coefficient 1 is the r^4 term of Sag, so the normal must carry 4 A r^2 (x, y).
            var surf = new clsEvenAsphereSurface(new clsCoordinateSystem(), 10.0, 0.0, new[] { 0.0, 1e-3 });
            double x = 1.0, y = 2.0, h = 1e-5;
            double dzdx = (surf.Sag(new clsPoint2D(x + h, y)) - surf.Sag(new clsPoint2D(x - h, y))) / (2 * h);
            double dzdy = (surf.Sag(new clsPoint2D(x, y + h)) - surf.Sag(new clsPoint2D(x, y - h))) / (2 * h);
            clsVector3D expected = clsVector3D.UnitVector(new clsVector3D(dzdx, dzdy, -1.0));
            clsVector3D n = surf.Normal(new clsPoint3D(x, y, surf.Sag(new clsPoint2D(x, y))));
            Assert.Equal(expected.X, n.X, 8);
            Assert.Equal(expected.Y, n.Y, 8);
            Assert.Equal(expected.Z, n.Z, 8);
        }
    }
}
