using System;

namespace Theta
{
    /// <summary>This class computes the longitudinal chromatic aberration (LCA) for reported lambda values.
    /// It will compute the refractive error and reference wavelength for the eye.</summary>
    public class clsLongitudinalChromatic
    {
        /// <summary>The desired LCA type</summary>
        private LCAtype type;

        /// <summary>The model type returned by UpdateModel</summary>
        private LCAmodel model;

        /// <summary>The returned coefficients used by this class</summary>
        private double[] coefs;

        #region Constructors

        /// <summary>Constructor</summary>
        /// <param name="lcaType">The type of longitudinal chromatic aberration being modelled.</param>
        public clsLongitudinalChromatic(LCAtype lcaType)
        {
            type = lcaType;
            // A type not listed in UpdateModel leaves coefs null and model at its default.
            UpdateModel();
        }

        #endregion

        #region Properties

        /// <summary>The LCA type this object represnets.</summary>
        public LCAtype Type
        {
            get { return type; }
        }

        #endregion

        #region Methods

        /// <summary>Computes the reference wavelength</summary>
        /// <remarks>
        /// double reference = this.GetReferenceWavelength();
        /// </remarks>
        public double GetReferenceWavelength()
        {
            double reference = 0.0;

            if (model == LCAmodel.Hyperbolic)
            {
                // This is the wavelength where RxFromLambda gives zero: c0 − c1/(λ − c2) = 0 gives
                // λ = c2 + c1/c0, about 559.8 for DeHoogHalogen.
                reference = (coefs[1] + coefs[0] * coefs[2]) / coefs[0];
            }

            // Any model other than Hyperbolic gives 0.
            return reference;
        }

        /// <summary>Computes the refractive error given a wavelength.</summary>
        /// <remarks>
        /// double rx = GetRefractiveError(lambda);
        /// </remarks>
        /// <param name="lambda">The lambda used to compute the LCA's Refractive error.</param>
        public double GetRefractiveError(double lambda)
        {
            double rx = RxFromLambda(lambda);
            return rx;
        }

        /// <summary>Computes the Z20 wavefront term given the lambda.</summary>
        /// <remarks>
        /// double z20 = GetW20(lambda);
        /// </remarks>
        /// <param name="lambda">Wavelength used to compute the LCA's refractive error term.</param>
        public double GetW20(double lambda)
        {
            // The refractive error is negated, halved and divided by 1000 to give the Z20 term.
            double w20 = -RxFromLambda(lambda) / (2.0 * 1000.0);
            return w20;
        }

        /// <summary>Computes the refractive error term and returns the value.</summary>
        /// <param name="lambda">Wavelength used to compute the LCA's refractive error term.</param>
        private double RxFromLambda(double lambda)
        {
            double rx = 0.0;

            if (model == LCAmodel.Hyperbolic)
            {
                // This divides by zero when lambda equals coefs[2], and the sign of the result
                // changes across that point.
                rx = (coefs[0] - (coefs[1] / (lambda - coefs[2])));
            }

            return rx;
        }

        /// <summary>Updates the model type used to compute this object's LCA value.</summary>
        private void UpdateModel()
        {
            switch (type)
            {
                case LCAtype.DeHoogHalogen:
                    // Each set holds c0, c1 and c2 of rx = c0 − c1/(λ − c2), in the units of
                    // lambda the caller uses.
                    model = LCAmodel.Hyperbolic;
                    coefs = new double[] {1.68072, 500.599, 261.972};
                    break;

                case LCAtype.DeHoogFluorescent:
                    model = LCAmodel.Hyperbolic;
                    coefs = new double[] {1.62100, 536.207, 248.495};
                    break;

                case LCAtype.ThibosChromaticEye:
                    model = LCAmodel.Hyperbolic;
                    coefs = new double[] {1.68524, 633.46, 214.1};
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
