using System;
using System.Windows.Forms;

namespace Theta
{
    /// <summary>
    /// This class handles solves defined on an optical system.  The idea is the
    /// value of a solve is defined by some set of constraints and/or conditions
    /// that the optical designer wants met.  For example, a solve could be defined
    /// for a thickness or as well as a radius of curvature that cancels the 
    /// spherical aberration for that surface, etc.
    /// 
    /// Solves are dependent on other solves on the same optical system.  They
    /// have to be recalculated as parameters (radii of curvature, thickness)
    /// change.  They also have to be initiated AFTER the initial ray trace
    /// so that constraints such as focal length (field free) can be calculated.
    /// 
    /// Finally, this class needs to be smart enough to change the clsOpticalSystem
    /// Solve FLAGS, too!
    /// </summary>
    public class clsSolve
    {
        // SOLVETYPE
        // VARIABLE NUM
        // TARGET_VALUE
        private RaytraceSolveType type;
        private SolveVariableType variableType;
        private int surfNum;
        private double target;

        /// <summary>
        /// This is the class constructor
        /// </summary>
        /// <param name="type">The type of solve being performed</param>
        /// <param name="surface">Which surface is being solved</param>
        /// <param name="target">What the target for the dependent thickness or
        /// radius</param>
        /// <param name="variableType">Indicates which independent thickness or
        /// radius that must be changed to meet the target</param>
        public clsSolve(RaytraceSolveType type, int surface, double target, SolveVariableType variableType)
        {
            this.type = type;
            surfNum = surface;
            this.target = target;
            this.variableType = variableType;
            return;
        }

        /// <summary>
        /// The target value for the solve
        /// </summary>
        public double Target
        {
            get { return target; }
        }

        /// <summary>
        /// The type of solve being performed
        /// </summary>
        public RaytraceSolveType Type
        {
            get { return type; }
        }

        /// <summary>
        /// The surface for which the solve is being performed
        /// </summary>
        public int SurfNum
        {
            get { return surfNum; }
        }

        /// <summary>
        /// The type of variable, radius, thickness, termination, index
        /// of the surface being solved
        /// </summary>
        public SolveVariableType VariableType
        {
            get { return variableType; }
        }

        /// <summary>
        /// This method updates the solve, based on the current parameters of the
        /// optical system in the given opticalSystem.
        /// </summary>
        /// <param name="opticalSystem">The optical system to use to update the 
        /// solve</param>
        public void UpdateSolve(clsOpticalSystem2 opticalSystem)
        {
            // Each case reads the paraxial trace or surface data and writes back a radius or
            // thickness, so the ray data must come from a trace of the current system.
            double n1;
            double n2;
            clsParaxialRay paraxialRay_k, paraxialRay_kp1;

            switch (type)
            {
                case RaytraceSolveType.PowerSolve:
                    // The power type solve allows the user to specify the 
                    // contribution of the surface to the optical power of the
                    // entire optical system, when the IMAGE SPACE is STOP.  So,
                    // the thickness of the first surface is 0, and the index
                    // is 1.
                    double targetPower_D = target;
                    // The power solve reads surface surfNum + 1, so it requires surfNum to be
                    // below the last surface index.
                    double surfaceAfterRadius_mm = opticalSystem.Surfaces[surfNum + 1]
                        .GetRadius();
                    // Primary wavelength is in microns; RefractiveIndex takes millimetres, as in
                    // the other cases.
                    n2 = opticalSystem.Surfaces[surfNum].MaterialPost.RefractiveIndex(0.001 *
                        opticalSystem.Wavelengths.PrimaryWavelength_um);
                    // Target power is in diopters (1/m) and radii are in mm, so 0.001 converts it
                    // to 1/mm; a 5 D target gives phi_1 = 0.005.
                    double phi_1 = 0.001 * targetPower_D;
                    double thickness = opticalSystem.GetThickness(surfNum, surfNum + 1);

                    // Calculate surface first surface radius, given n2, phi_1, thickness, and surfaceAfter radius
                    double surfaceBeforeRadius_mm =
                        (n2 * surfaceAfterRadius_mm * (n2 - 1) + thickness * (n2 - 1) * (n2 - 1)) /
                        (n2 * (phi_1 * surfaceAfterRadius_mm + n2 - 1));

                    // Update surface with new radius.
                    opticalSystem.SetRadius(surfNum, surfaceBeforeRadius_mm);

                    // Set the radius as a solve so that subsequent updates will be performed
                    opticalSystem.Surfaces[surfNum].SetRadiusSolve(true);
                    break;

                case RaytraceSolveType.FNumber:
                    paraxialRay_k = opticalSystem.GaussianProperties.GaussianRaytrace.MarginalRay[surfNum];
                    // Reads surface surfNum - 1, so surfNum must be at least 1.
                    n1 = opticalSystem.Surfaces[surfNum - 1].MaterialPost.RefractiveIndex(
                        0.001 * opticalSystem.Wavelengths.PrimaryWavelength_um);
                    n2 = opticalSystem.Surfaces[surfNum].MaterialPost.RefractiveIndex(
                        0.001 * opticalSystem.Wavelengths.PrimaryWavelength_um);
                    // An F-number N gives a marginal ray angle of -1/(2N) in image space; for N =
                    // 4 the target angle is -0.125. A target of zero divides to infinity.
                    double targetMarginalRayAngle = -0.5 / target;
                    // Paraxial refraction n'u' = nu - y * c * (n' - n) solved for c. A marginal
                    // ray height of zero, or equal indices, divides by zero and gives an infinite
                    // or NaN curvature.
                    double inverseRadius = (paraxialRay_k.nu - targetMarginalRayAngle) / (paraxialRay_k.y * (n2 - n1));

                    // An inverse radius of zero indicates a flat surface
                    if (inverseRadius == 0.0)
                        opticalSystem.SetRadius(surfNum, Double.PositiveInfinity);
                    // Otherwise, calculate the radius by the inverse
                    else
                        opticalSystem.SetRadius(surfNum, 1.0 / inverseRadius);
                    opticalSystem.Surfaces[surfNum].SetRadiusSolve(true);
                    break;

                case RaytraceSolveType.MarginalRay:
                    // A finite object distance uses the separate finite marginal ray set, and both
                    // sets are read at surfNum and surfNum + 1.
                    if (opticalSystem.HasFiniteObjectDistance)
                    {
                        paraxialRay_k = opticalSystem.GaussianProperties.GaussianRaytrace.FiniteMarginalRay[surfNum];
                        paraxialRay_kp1 =
                            opticalSystem.GaussianProperties.GaussianRaytrace.FiniteMarginalRay[surfNum + 1];
                    }
                    else
                    {
                        paraxialRay_k = opticalSystem.GaussianProperties.GaussianRaytrace.MarginalRay[surfNum];
                        paraxialRay_kp1 = opticalSystem.GaussianProperties.GaussianRaytrace.MarginalRay[surfNum + 1];
                    }
                    // Moves the next surface to where the marginal ray crosses the axis: thickness
                    // = -y / u'. With y = 2 mm and u' = -0.1 the thickness is 20 mm. An infinite
                    // slope sets the thickness to infinity instead.
                    if (Double.IsInfinity(paraxialRay_kp1.u))
                        opticalSystem.SetThickness(surfNum, Double.PositiveInfinity);
                    else
                        opticalSystem.SetThickness(surfNum, -paraxialRay_k.y / paraxialRay_kp1.u);
                    opticalSystem.Surfaces[surfNum].SetThicknessSolve(true);
                    break;
            }

            return;
        }

    }
}
