using System;
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class OptimizationTests
    {
        // Sag of a conic of radius R and conic constant k at height h: c h^2 / (1 + sqrt(1 - (1+k) c^2 h^2)),
        // and its inverse for a sphere, R = (h^2 + s^2) / (2 s).
        static double ConicSag(double R, double k, double h)
        {
            double c = 1 / R;
            return c * h * h / (1 + Math.Sqrt(1 - (1 + k) * c * c * h * h));
        }

        [Fact]
        public void DampedLeastSquaresFindsTheBackCorneaRadiusForAnEdgeThickness()
        {
            // Navarro eye: cornea 1 (R 7.72, k -0.26) and 2 (R 6.50), 0.55 mm apart. Vary R2 so
            // that the cornea is 0.65 mm thick at the front surface's semi-diameter h:
            // 0.55 + sag2(h) - sag1(h) = 0.65.
            clsOpticalSystem2 eye = clsNavarroEyeModel.GetModel();
            double h = eye.Surfaces[1].SurfaceAperture.SemiDiameter;
            double t = eye.GetThickness(1, 2);
            Assert.Equal(0.55, t, 9);
            double s2 = 0.65 - t + ConicSag(7.72, -0.26, h);
            double k2 = eye.Surfaces[2].GetConicConstant();
            double expectedR2 = (h * h + (1 + k2) * s2 * s2) / (2 * s2);

            var opt = new clsOptimizer(new List<clsOptimizerVariables> { new clsOptimizerVariables(2, OptimizerVariableType.Radius) },
                                       new List<clsOptimizerOperands> { new clsOptimizerOperands(1, OptimizerOperandType.EdgeThickness, 0.65, 1.0) });
            opt.Opitimize(eye, 50);
            Assert.Equal(expectedR2, eye.Surfaces[2].GetRadius(), 6);
            Assert.Equal(0.0, opt.MeritValue, 9);
            Assert.Equal(0.65, eye.GetEdgeThickness(1, h), 9);
        }

        [Fact]
        public void ThresholdOperandsAreZeroInsideTheirBound()
        {
            clsOpticalSystem2 eye = clsNavarroEyeModel.GetModel();
            // Cornea thickness 0.55: >= 0.5 holds (0), >= 0.6 misses by -0.05, <= 0.5 exceeds by 0.05.
            Assert.Equal(0.0, new clsOptimizerOperands(1, OptimizerOperandType.CenterThicknessGreaterThanOrEqual, 0.5, 1).GetValue(eye));
            Assert.Equal(-0.05, new clsOptimizerOperands(1, OptimizerOperandType.CenterThicknessGreaterThanOrEqual, 0.6, 1).GetValue(eye), 9);
            Assert.Equal(0.05, new clsOptimizerOperands(1, OptimizerOperandType.CenterThicknessLessThanOrEqual, 0.5, 1).GetValue(eye), 9);
            // A thickness variable moves every later surface by the same amount.
            double zRetina = eye.Surfaces[eye.Surfaces.Count - 1].CoordSystem.Origin.Z;
            new clsOptimizerVariables(1, OptimizerVariableType.Thickness).SetValue(eye, 0.75);
            Assert.Equal(zRetina + 0.2, eye.Surfaces[eye.Surfaces.Count - 1].CoordSystem.Origin.Z, 9);
            // A curvature of 0 makes the surface flat.
            new clsOptimizerVariables(2, OptimizerVariableType.Curvature).SetValue(eye, 0.0);
            Assert.True(double.IsPositiveInfinity(eye.Surfaces[2].GetRadius()));
        }

        [Fact]
        public void SlideValueDrivesRadiusAndThicknessThroughItsFormulas()
        {
            clsOpticalSystem2 eye = clsNavarroEyeModel.GetModel();
            var slide = new clsSlideValue(0, 0, 10, "accommodation");
            // Radius 7 + 0.1 v + 0.02 v^2 and thickness 0.5 + 0.1 ln(v + 1).
            slide.ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.radius, slideValueFormulaType.polynomial, new[] { 7.0, 0.1, 0.02 }));
            slide.ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.thickness, slideValueFormulaType.lnAplus1, new[] { 0.5, 0.1 }));
            int raised = 0;
            slide.ValuesChanged += (s, e) => raised++;
            slide.UpdateSystem(eye, 5);
            Assert.Equal(7.0 + 0.5 + 0.5, eye.Surfaces[1].GetRadius(), 12);
            Assert.Equal(0.5 + 0.1 * Math.Log(6), eye.GetThickness(1, 2), 12);
            Assert.Equal(1, raised);
        }

        // A BK7 singlet in air: object at infinity, front surface R1 at z = 0 (the stop, 5 mm
        // semi-diameter), back surface R2 at z = 5, image plane at z = 100.
        static clsOpticalSystem2 Singlet(double R1, double R2)
        {
            var bk7 = new clsOpticalMaterial(OpticalMaterialName.BK7);
            var air = new clsOpticalMaterial(OpticalMaterialName.Air);
            var obj = new clsPlaneSurface(new clsPoint3D(0, 0, double.NegativeInfinity), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            obj.MaterialPost = air;
            var s1 = new clsConicSurface(new clsCoordinateSystem(new clsPoint3D(0, 0, 0)), R1, 0) { MaterialPost = bk7 };
            var s2 = new clsConicSurface(new clsCoordinateSystem(new clsPoint3D(0, 0, 5)), R2, 0) { MaterialPost = air };
            var img = new clsPlaneSurface(new clsPoint3D(0, 0, 100), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            img.MaterialPost = air;
            foreach (clsOpticalSurface s in new clsOpticalSurface[] { obj, s2, img }) s.SurfaceAperture = new clsAperture(0.0);
            s1.SurfaceAperture = new clsAperture(5.0);
            var stop = new clsApertureStop(new clsAperture(5), 1, ApertureStopType.EntrancePupil) { TargetValue = 10 };
            return new clsOpticalSystem2(new List<clsOpticalSurface> { obj, s1, s2, img }, new clsFieldGroup(FieldType.ObjectAngle),
                                         new clsWavelengthGroup(standardWavelengths.nd), stop);
        }

        // Thick lens power phi = (n-1)(1/R1 - 1/R2) + t (n-1)^2 / (n R1 R2).
        static double Power(double n, double R1, double R2, double t)
        {
            return (n - 1) * (1 / R1 - 1 / R2) + t * (n - 1) * (n - 1) / (n * R1 * R2);
        }

        [Fact]
        public void SolvesSetRadiusForPowerOrFNumber_AndThicknessToTheParaxialFocus()
        {
            double n = new clsOpticalMaterial(OpticalMaterialName.BK7).RefractiveIndex(0.001 * 0.5875618);
            clsOpticalSystem2 lens = Singlet(80, -50);
            new clsSolve(RaytraceSolveType.PowerSolve, 1, 25.0, SolveVariableType.Radius).UpdateSolve(lens);
            double R1 = lens.Surfaces[1].GetRadius();
            Assert.Equal(0.025, Power(n, R1, -50, 5), 9);                 // 25 D

            // Back focal distance of the 40 mm lens: f (1 - t (n-1) / (n R1)).
            new clsSolve(RaytraceSolveType.MarginalRay, 2, 0, SolveVariableType.Thickness).UpdateSolve(lens);
            Assert.Equal(40 * (1 - 5 * (n - 1) / (n * R1)), lens.GetThickness(2, 3), 6);

            // F/5 with a 10 mm entrance pupil: u' = -0.1, so the power must be 0.1 / 5 = 0.02 / mm.
            clsOpticalSystem2 fast = Singlet(80, -50);
            new clsSolve(RaytraceSolveType.FNumber, 2, 5.0, SolveVariableType.Radius).UpdateSolve(fast);
            Assert.Equal(0.02, Power(n, 80, fast.Surfaces[2].GetRadius(), 5), 9);
        }
    }
}
