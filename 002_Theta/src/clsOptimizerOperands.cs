/*
 * Defines one target for the optimizer: an operand type, the surface, field point, pupil point or
 * wavelength it applies to, a target or threshold, and a weight. GetValue measures the quantity on
 * a clsOpticalSystem2, tracing rays for the ray-based types, and the optimizer squares
 * weight·(value − target) into its merit. Threshold types keep their limit in thresholdValue with
 * a zero target, so GetValue returns 0 while the limit holds and a nonzero excess otherwise.
 * Helpers find an operand in a list and format its parameters as comma-separated text.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// optimizer operands are merit function targets for a given aperture or field
    /// </summary>
    public class clsOptimizerOperands {
        /// <summary>
        /// The first constructor or the properties set fieldPoint, pupilPoint and iwavelength. The
        /// other constructors leave the points null, yet the ray-trace cases in GetValue read them.
        /// </summary>
        private clsPoint2D fieldPoint;
        private clsPoint2D pupilPoint;
        private int iwavelength;
        private double targetValue;
        private double thresholdValue;
        private double currentValue;
        private double weight;
        private OptimizerOperandType type;
        private int iSurface;

        /// <summary>
        /// Used for ray-based operands; iSurface and thresholdValue stay 0.
        /// </summary>
        public clsOptimizerOperands(double hx, double hy, double rhox, double rhoy, int iWavelength, OptimizerOperandType type, double target, double weight) {
            this.fieldPoint = new clsPoint2D(hx, hy);
            this.pupilPoint = new clsPoint2D(rhox, rhoy);
            this.iwavelength = iWavelength;
            this.type = type;
            this.targetValue = target;            
            this.weight = weight;
        }

        /// <summary>
        /// For the six threshold types the given target becomes the limit and targetValue becomes
        /// 0, because GetValue already returns the excess over the limit. Other types use it as a
        /// plain target.
        /// </summary>
        public clsOptimizerOperands(int isurface, OptimizerOperandType type, double target, double weight) {
            switch (type) {
                case OptimizerOperandType.CenterThicknessGreaterThanOrEqual:
                case OptimizerOperandType.CenterThicknessLessThanOrEqual:
                case OptimizerOperandType.EdgeThicknessGreaterThanOrEqual:
                case OptimizerOperandType.EdgeThicknessLessThanOrEqual:
                case OptimizerOperandType.SemiDiameterLessThanOrEqual:
                case OptimizerOperandType.SemiDiameterGreaterThanOrEqual:
                    this.iSurface = isurface;
                    this.type = type;
                    this.thresholdValue = target;
                    this.targetValue = 0.0;                    
                    this.weight = weight;
                    break;
                default:
                    this.iSurface = isurface;
                    this.type = type;
                    this.targetValue = target;                    
                    this.weight = weight;
                    break;
            }
            
        }

        /// <summary>
        /// Suits types whose GetValue reads no surface or ray point, such as AxialChromatic and
        /// SeidelAstigmatism; iSurface is set to 0.
        /// </summary>
        public clsOptimizerOperands(OptimizerOperandType type, double target, double weight) {
            this.iSurface = 0;
            this.type = type;
            this.targetValue = target;
            this.weight = weight;
        }

        public clsPoint2D FieldPoint {
            get { return this.fieldPoint; }
            set { this.fieldPoint = value; }
        }

        public clsPoint2D PupilPoint {
            get { return this.pupilPoint; }
            set { this.pupilPoint = value; }
        }

        public OptimizerOperandType Type { get { return this.type; } }

        public double TargetValue {
            get { return this.targetValue; }
            set { this.targetValue = value; }
        }

        public double ThresholdValue {
            get { return this.thresholdValue; }
            set { this.thresholdValue = value; }
        }

            public double CurrentValue {
            get { return this.currentValue; }
            set { this.currentValue = value; }
        }

        public double Weight {
            get { return this.weight; }
            set { this.weight = value; }
        }

        /// <summary>
        /// Exposed as a double though stored as an int. The setter truncates toward zero, so 2.9
        /// selects surface 2.
        /// </summary>
        public double ISurface {
            get { return this.iSurface; }
            set { this.iSurface = (int)value;}
        }

        /// <summary>
        /// Every case reads the system's current state, so that state must already include any
        /// variable and solve updates. Types without a case return positive infinity, which makes
        /// the merit infinite.
        /// </summary>
        public double GetValue(clsOpticalSystem2 opticalsystem) {
            double val = Double.PositiveInfinity;
            strctRay2[,] rayChief = null;
            strctRay2[,] ray = null;
            double edgeShared = 0.0;
            OptimizerOperandType sending = this.type;
            switch (sending) {
                case OptimizerOperandType.AxialChromatic:
                    val = clsOpticalSystem2.GetAxialChromatic(opticalsystem);
                    break;
                case OptimizerOperandType.CenterThickness:
                    val = opticalsystem.GetThickness(iSurface, iSurface + 1);
                    break;
                // Threshold example: a limit of 2.0 with a thickness of 1.5 gives −0.5, and a
                // thickness of 2.5 gives 0. The sign of the excess differs between cases, but the
                // optimizer squares it, so only its size counts.
                case OptimizerOperandType.CenterThicknessGreaterThanOrEqual:
                    if (opticalsystem.GetThickness(iSurface, iSurface + 1) >= this.thresholdValue) {
                        val = 0.0;
                    } else {
                        val = opticalsystem.GetThickness(iSurface, iSurface + 1) - this.thresholdValue;
                    }
                    break;
                case OptimizerOperandType.CenterThicknessLessThanOrEqual:
                    if (opticalsystem.GetThickness(iSurface, iSurface + 1) <= this.thresholdValue) {
                        val = 0.0;
                    } else {
                        val = opticalsystem.GetThickness(iSurface, iSurface + 1) - this.thresholdValue;
                    }
                    break;
                case OptimizerOperandType.EdgeThickness:
                    // Measured at the surface's own semi-diameter, while the threshold variants
                    // below use the smaller of this surface's and the next one's.
                    val = opticalsystem.GetEdgeThickness(iSurface, opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter);
                    break;
                case OptimizerOperandType.EdgeThicknessGreaterThanOrEqual:
                    // The smaller semi-diameter keeps the measurement inside both apertures;
                    // surface iSurface + 1 must exist.
                    edgeShared = Math.Min(opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter, opticalsystem.Surfaces[iSurface + 1].SurfaceAperture.SemiDiameter);
                    if (opticalsystem.GetEdgeThickness(iSurface, edgeShared) >= this.thresholdValue) {
                        val = 0.0;
                    } else {
                        val = this.thresholdValue - opticalsystem.GetEdgeThickness(iSurface, edgeShared);
                    }
                    break;
                case OptimizerOperandType.EdgeThicknessLessThanOrEqual:
                    edgeShared = Math.Min(opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter, opticalsystem.Surfaces[iSurface + 1].SurfaceAperture.SemiDiameter);
                    if (opticalsystem.GetEdgeThickness(iSurface, edgeShared) <= this.thresholdValue) {
                        val = 0.0;
                    } else {
                        val = this.thresholdValue - opticalsystem.GetEdgeThickness(iSurface, edgeShared);
                    }
                    break;
                case OptimizerOperandType.OPDChief:
                    // The chief ray is traced at pupil (0, 0). Raytrace is read after each Trace,
                    // so rayChief and ray each come from their own trace before GetOPD compares
                    // them.
                    opticalsystem.Trace(this.fieldPoint.X, this.fieldPoint.Y, 0.0, 0.0, this.iwavelength);
                    rayChief = opticalsystem.Raytrace;
                    opticalsystem.Trace(this.fieldPoint.X, this.fieldPoint.Y, this.pupilPoint.X, this.pupilPoint.Y, this.iwavelength);
                    ray = opticalsystem.Raytrace;
                    val = opticalsystem.GetOPD(rayChief, ray);
                    break;
                case OptimizerOperandType.SeidelAstigmatism:
                    clsSeidelAberrations seidel = new clsSeidelAberrations(opticalsystem);
                    // Takes the last entry of SIII from a freshly computed clsSeidelAberrations.
                    val = seidel.SIII[seidel.SIII.Length - 1];
                    break;
                case OptimizerOperandType.SemiDiameter:
                    val = opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter;
                    break;
                case OptimizerOperandType.SemiDiameterGreaterThanOrEqual:
                    if (opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter >= this.thresholdValue) {
                        val = 0.0;
                    } else {
                        val = this.thresholdValue - opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter;
                    }
                    break;
                case OptimizerOperandType.SemiDiameterLessThanOrEqual:
                    if (opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter <= this.thresholdValue) {
                        val = 0.0;
                    } else {
                        val = this.thresholdValue - opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter;
                    }
                    break;
                case OptimizerOperandType.TransverseRayError_y:
                    opticalsystem.Trace(this.fieldPoint.X, this.fieldPoint.Y, 0.0, 0.0, this.iwavelength);
                    rayChief = opticalsystem.Raytrace;
                    opticalsystem.Trace(this.fieldPoint.X, this.fieldPoint.Y, this.pupilPoint.X, this.pupilPoint.Y, this.iwavelength);
                    ray = opticalsystem.Raytrace;
                    // The last surface is taken as the image surface. The result is the y offset
                    // there between the pupil ray and the chief ray, both read from row 0 of their
                    // trace arrays.
                    int imageSurface = opticalsystem.Surfaces.Count - 1;
                    val = ray[0, imageSurface].yo - rayChief[0, imageSurface].yo;
                    break;                
            }
            return val;
        }

        /// <summary>
        /// Returns the raw measured quantity for threshold types rather than the excess, or
        /// positive infinity for any other type. Edge thickness here uses the surface's own
        /// semi-diameter, not the shared minimum used in GetValue.
        /// </summary>
        public double GetValueForThresholdCases(clsOpticalSystem2 opticalsystem) {           
            double val = Double.PositiveInfinity; 
            switch (this.type) {
                case OptimizerOperandType.CenterThicknessGreaterThanOrEqual:
                case OptimizerOperandType.CenterThicknessLessThanOrEqual:
                    val = opticalsystem.GetThickness(iSurface, iSurface + 1);
                    break;
                case OptimizerOperandType.EdgeThicknessGreaterThanOrEqual:
                case OptimizerOperandType.EdgeThicknessLessThanOrEqual:
                    val = opticalsystem.GetEdgeThickness(iSurface, opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter);
                    break;                
                case OptimizerOperandType.SemiDiameterLessThanOrEqual:
                case OptimizerOperandType.SemiDiameterGreaterThanOrEqual:
                    val = opticalsystem.Surfaces[iSurface].SurfaceAperture.SemiDiameter;
                    break;                
            }
            return val;
        }

        /// <summary>
        /// Linear search that returns the index of the first element equal to operand, or −1 if
        /// none is. The class does not override Equals, so object.Equals compares references, and
        /// setting i = n ends the loop at the first match.
        /// </summary>
        public static int CompareOperands(List<clsOptimizerOperands> operands, clsOptimizerOperands operand) {
            int n = operands.Count;
            int index = -1;
            for (int i = 0; i < n;i++ ) {
                if (object.Equals(operands[i], operand)) {
                    index = i;
                    i = n;
                }
            }
            return index;
        }

        /// <summary>
        /// Builds comma-separated parameters for the types with a case. OPDChief,
        /// EdgeThicknessLessThanOrEqual and types without a case give an empty string.
        /// EdgeThicknessGreaterThanOrEqual writes thresholdValue, since its target is 0.
        /// </summary>
        public string GetOperandDataString() {
            string val = "";
            switch (this.type) {
                case OptimizerOperandType.AxialChromatic:
                    val = String.Format("{0},{1}", this.targetValue, this.weight);
                    break;                
                case OptimizerOperandType.EdgeThickness:
                    val = String.Format("{0},{1},{2}", this.iSurface, this.targetValue, this.weight);
                    break;                
                case OptimizerOperandType.EdgeThicknessGreaterThanOrEqual:
                    val = String.Format("{0},{1},{2}", this.iSurface, this.thresholdValue, this.weight);
                    break;                
                case OptimizerOperandType.OPDChief:
                    break;                
                case OptimizerOperandType.SeidelAstigmatism:
                    val = String.Format("{0},{1}", this.targetValue, this.weight);
                    break;                                
                case OptimizerOperandType.TransverseRayError_y:
                    // Field order: field x, field y, pupil x, pupil y, wavelength index, target,
                    // weight.
                    val = String.Format("{0},{1},{2},{3},{4},{5},{6}", this.fieldPoint.X, this.fieldPoint.Y, this.pupilPoint.X, this.pupilPoint.Y, this.iwavelength, this.targetValue, this.weight);
                    break;
                case OptimizerOperandType.EdgeThicknessLessThanOrEqual:                
                    break;
            }
            return val;
        }

    }
}
