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
    }
}
