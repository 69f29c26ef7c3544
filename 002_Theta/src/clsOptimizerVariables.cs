/*
 * Binds one optimizer variable to a surface parameter of a clsOpticalSystem2, chosen by type and
 * surface number. GetValue reads the parameter and SetValue writes it, so the optimizer can
 * perturb and restore values through one interface. Types without a case read as positive infinity
 * and are ignored on write.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsOptimizerVariables {
        private int surfNum;
        private OptimizerVariableType type;
        private List<clsPoint2D> points;

        public clsOptimizerVariables(int surfNum, OptimizerVariableType type) {
            this.type = type;
            this.surfNum = surfNum;
        }

        /// <summary>
        /// Needed for AxialThickness, whose value is measured at the radius of the single stored
        /// point; the other constructor leaves points null.
        /// </summary>
        public clsOptimizerVariables(int surfNum, OptimizerVariableType type, clsPoint2D point) {
            this.type = type;
            this.surfNum = surfNum;
            this.points = new List<clsPoint2D>();
            this.points.Add(point);
        }

        public double GetValue(clsOpticalSystem2 opticalsystem) {
            double val = Double.PositiveInfinity;
            double edgeShared = 0.0;
            switch (type) {
                // AxialThickness reports edge thickness at points[0].R, not the center thickness
                // that SetValue changes.
                case OptimizerVariableType.AxialThickness:
                    edgeShared = this.points[0].R;
                    val = opticalsystem.GetEdgeThickness(this.surfNum, edgeShared);                    
                    break;
                case OptimizerVariableType.Conic:
                    val = opticalsystem.Surfaces[surfNum].GetConicConstant();
                    break;
                case OptimizerVariableType.Curvature:
                    val = opticalsystem.Surfaces[surfNum].GetCurvature();
                    break;
                case OptimizerVariableType.Radius:
                    val = opticalsystem.Surfaces[surfNum].GetRadius();
                    break;
                case OptimizerVariableType.SemiDiameter:
                    val = opticalsystem.Surfaces[surfNum].SurfaceAperture.SemiDiameter;
                    break;
                case OptimizerVariableType.Thickness:
                    val = opticalsystem.GetThickness(surfNum, surfNum + 1);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Returns val as passed, not a value read back from the system.
        /// </summary>
        public double SetValue(clsOpticalSystem2 opticalsystem, double val) {
            switch (type) {
                // Shifts the center thickness by the gap between the wanted and current edge
                // thickness: edge 1.2, center 3.0 and val 1.5 give a center of 3.3.
                case OptimizerVariableType.AxialThickness:
                    double edgeShared = this.points[0].R;
                    double inval = opticalsystem.GetEdgeThickness(this.surfNum, edgeShared);
                    double thickness = opticalsystem.GetThickness(this.surfNum, this.surfNum + 1);
                    opticalsystem.SetThickness(this.surfNum, thickness + val - inval);                    
                    break;
                case OptimizerVariableType.Conic:
                    opticalsystem.SetConicConstant(surfNum, val);
                    break;
                case OptimizerVariableType.Curvature:
                    // A zero curvature maps to an infinite radius, a flat surface, instead of
                    // dividing by zero. Otherwise curvature 0.02 gives radius 50.
                    if (val != 0.0) {
                        opticalsystem.SetRadius(surfNum, 1.0 / val);
                    } else {
                        opticalsystem.SetRadius(surfNum, Double.PositiveInfinity);
                    }
                    break;
                case OptimizerVariableType.Radius:
                    opticalsystem.SetRadius(surfNum, val);
                    break;
                case OptimizerVariableType.SemiDiameter:
                    opticalsystem.SetSemiDiameter(surfNum, val);
                    break;
                case OptimizerVariableType.Thickness:
                    opticalsystem.SetThickness(surfNum, val);
                    break;
            }
            return val;
        }
    }
}
