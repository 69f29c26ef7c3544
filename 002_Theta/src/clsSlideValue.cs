/*
 * Maps one slider value onto parameters of an optical system through a list of dependencies. Each
 * dependency names a surface number, a variable type and a formula. UpdateSystem walks the
 * dependencies in list order, computes each target with GetValue, applies it through the system's
 * setters, and then raises ValuesChanged. GetValue evaluates either a polynomial or c0 + c1 ln(x +
 * 1) over the dependency's coefficients.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsSlideValue
    {
        #region Private Fields

        private double defaultValue;
        private double maxValue;
        /// <summary>
        /// Minimum and maximum are only stored here; UpdateSystem uses whatever slideValue it is
        /// given without clamping it to them.
        /// </summary>
        private double minValue;
        private string valueName;
        /// <summary>
        /// Dependencies are applied in list order, so if two target the same surface and variable,
        /// the later one's value remains.
        /// </summary>
        private List<clsSlideValueDependencies> valueDependencies;

        #endregion Private Fields
        #region Public Constructors
        public clsSlideValue(double defaultValue, double minValue, double maxValue, string valueName)
        {
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.valueName = valueName;
            this.valueDependencies = new List<clsSlideValueDependencies>();
            
        }

        #endregion Public Constructors

        #region PublicEvents
        /// <summary>
        /// Invoked at the end of UpdateSystem, once every dependency has been applied.
        /// </summary>
        public EventHandler ValuesChanged;
        #endregion PublicEvents

        #region Public Properties

        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }


        public double DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public string ValueName
        {
            get { return valueName; }
            set { valueName = value; }
        }

        public List<clsSlideValueDependencies> ValueDependencies
        {
            // The getter returns the live list; if it is set to null, UpdateSystem throws when it
            // reads Count.
            get { return valueDependencies; }
            set { valueDependencies = value; }
        }

        #endregion Public Properties

        #region Public Methods

        public void UpdateSystem(clsOpticalSystem2 opticalSystem, double slideValue)
        {
            //go through all variables and calculate the value
            for (int i = 0; i < valueDependencies.Count; i++)
            {
                // Each dependency changes one parameter of surface SurfNum.
                switch (valueDependencies[i].VariableType)
                {
                    case slideValueVariableType.conic:
                        double newConicValue = valueDependencies[i].GetValue(slideValue);
                        opticalSystem.SetConicConstant(valueDependencies[i].SurfNum, newConicValue);
                    break;

                    case slideValueVariableType.index:
                        // The index case writes the raw slide value into MaterialPost.A[4] without
                        // calling GetValue, so this dependency's formula has no effect.
                        opticalSystem.Surfaces[valueDependencies[i].SurfNum].MaterialPost.A[4] = slideValue;
                        break;

                    case slideValueVariableType.radius:
                        double newRadiusValue = valueDependencies[i].GetValue(slideValue);
                        opticalSystem.SetRadius(valueDependencies[i].SurfNum, newRadiusValue);
                        break;

                    case slideValueVariableType.thickness:
                        double newThicknessValue = valueDependencies[i].GetValue(slideValue);
                        opticalSystem.SetThickness(valueDependencies[i].SurfNum, newThicknessValue);
                        break;
                    // Variable types not listed above are skipped without any change to the
                    // system.
                    default:
                        break;
                }
            }

            // When no handler is attached the field is null, so the check prevents a
            // NullReferenceException.
            if (ValuesChanged != null)
            {
                //inform that the values have changed
                ValuesChanged(this, new EventArgs());
            }
        }

        #endregion Public Methods
    }

    public class clsSlideValueDependencies
    {

        #region Private Fields

        private slideValueFormulaType formulaType;
        private double[] formulaCoefficients;
        private int surfNum;
        private slideValueVariableType variableType;

        #endregion Private Fields
        // Constructors
        #region Public Constructors

        public clsSlideValueDependencies(int surfnum, slideValueVariableType variableType, slideValueFormulaType formulaType, double[] formulaCoefficients)
        {
            this.surfNum = surfnum;
            this.variableType = variableType;
            this.formulaType= formulaType;
            // The coefficient array is kept as the same reference, so later edits by the caller
            // change what GetValue computes.
            this.formulaCoefficients = formulaCoefficients;
        }

        #endregion Public Constructors

        // Properties

        #region Public Properties

        public int SurfNum
        {
            get { return this.surfNum; }
        }

        public slideValueVariableType VariableType
        {
            get { return this.variableType; }
        }


        #endregion Public Properties

        #region Public Methods
        public double GetValue(double val)
        {
            //calculate the value based on the formula
            double value = double.NaN;
            // An unrecognised formula type leaves the result as NaN.
            switch (formulaType)
            {
                case slideValueFormulaType.polynomial:
                    // Computes c0 + c1 v + c2 v² + ...; coefficients {1, 2, 3} at v = 2 give 1 + 4
                    // + 12 = 17. An empty array throws IndexOutOfRangeException.
                    value = formulaCoefficients[0];

                    for (int i = 1; i < formulaCoefficients.Length; i++)
                    {
                        value += formulaCoefficients[i]* Math.Pow(val,i);
                    }
                    break;
                case slideValueFormulaType.lnAplus1:
                    // Needs at least two coefficients; {0, 1} at v = 0 gives ln 1 = 0, v = -1
                    // gives negative infinity, and below -1 Math.Log returns NaN.
                    value = formulaCoefficients[0] + formulaCoefficients[1] * Math.Log(val + 1);
                    break;
                default:
                    break;
            }

            return value;
        }

        #endregion Public Methods

    }
}
