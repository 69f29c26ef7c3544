/*
 * Turns a comma-separated solve reply for one surface into a typed solve object. The first
 * constructor uses the code argument to choose one of six solve kinds. It creates only that kind's
 * object and fills the fields that the reply's leading solve number calls for. The second
 * constructor always builds the extra-data kind. The surface number is kept alongside, and every
 * other solve property stays null unless a caller assigns it, so callers find the result by
 * checking which property is non-null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Theta
{
    public class zlinkSolveData
    {
       	/// <summary>
       	/// Surface the solve belongs to, taken unchanged from the constructor argument.
       	/// </summary>
       	private int solveSurface;
        /// <summary>
        /// A constructor sets at most one of these seven references; the rest remain null.
        /// </summary>
        private zlinkCurvatureSolveData curvatureSolve;
        private zlinkThicknessSolveData thicknessSolve;
        private zlinkSemiDiameterSolveData semidiameterSolve;
        private zlinkGlassSolveData glassSolve;
        private zlinkConicSolveData conicSolve;
        private zlinkParameterSolveData parameterSolve;
        private zlinkExtraDataSolveData extradataSolve;

        /// <summary>
        /// General constructor for Zemax Solves
        /// </summary>
        /// <param name="code"></param>
        /// <param name="reply"></param>
        public zlinkSolveData(int surface, ZemaxSolveCodes code, string reply)
        {
            solveSurface = surface;
            // Regex.Split on a plain comma keeps empty pieces and trims nothing, so "4, 3, 0.5"
            // yields "4", " 3" and " 0.5". double.Parse accepts the surrounding spaces, but
            // MacroName strings copied from a piece keep them. A null reply throws
            // ArgumentNullException.
            string[] strArr = Regex.Split(reply, ",");
            // Parses the leading piece as a double and rounds it to int, so "4.0" gives 4.
            // Math.Round uses banker's rounding, so "2.5" gives 2. The invariant culture keeps the
            // dot as the decimal point whatever the machine's locale, and a non-numeric piece
            // throws FormatException.
            int numVal = (int)Math.Round(Double.Parse(strArr[0], CultureInfo.InvariantCulture));
            // Only the branch matching code runs; a code with no case here creates no solve object
            // and leaves every solve property null.
            switch (code)
            {
                case ZemaxSolveCodes.Curvature:
                    this.curvatureSolve = new zlinkCurvatureSolveData();
                    this.curvatureSolve.SolveCode = numVal;
                    // Each number selects which further pieces are read; for example, reply
                    // "4,3,0.5" gives Surface 3 and ScaleFactor 0.5. Numbers 5, 6 and 7, and any
                    // number without a case, record only SolveCode. A reply shorter than its case
                    // needs throws IndexOutOfRangeException.
                    switch (numVal)
                    {
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                            break;
                        // Numbers 2 and 3 fill the same Angle field, so only SolveCode tells them
                        // apart afterwards.
                        case 2:
                            this.curvatureSolve.Angle = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 3:
                            this.curvatureSolve.Angle = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 4:
                            this.curvatureSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            this.curvatureSolve.ScaleFactor = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 8:
                            this.curvatureSolve.Power = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        // Numbers 9 and 10 both store one surface reference, read as a double
                        // without rounding, unlike the glass, conic and parameter cases that round
                        // it to int.
                        case 9:
                            this.curvatureSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 10:
                            this.curvatureSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 11:
                            this.curvatureSolve.ParaxialFNum = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 12:
                            this.curvatureSolve.MacroName = strArr[1];
                            break;
                    }
                    break;
                case ZemaxSolveCodes.Thickness:
                    // The local alias and the field point to the same object, so filling
                    // thickSolve fills ThicknessSolve.
                    zlinkThicknessSolveData thickSolve = new zlinkThicknessSolveData();
                    this.thicknessSolve = thickSolve;
                    thickSolve.SolveCode = numVal;
                    switch (numVal)
                    {
                        case 10:
                            break;
                        case 2:
                            thickSolve.Height = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            thickSolve.PupilZone = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 3:
                            thickSolve.Height = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 4:
                            thickSolve.Thickness = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            thickSolve.RadialHeight = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        // Reads three pieces after the code, so reply "5,2,1.5,0.1" gives Surface
                        // 2, ScaleFactor 1.5 and Offset 0.1.
                        case 5:
                            thickSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            thickSolve.ScaleFactor = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            thickSolve.Offset = double.Parse(strArr[3], CultureInfo.InvariantCulture);
                            break;
                        case 6:
                            thickSolve.OPD = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            thickSolve.PupilZone = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 7:
                            thickSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            thickSolve.LengthFromSurface = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 8:
                            thickSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            thickSolve.SumOfSurfaceThicknesses = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 9:
                            thickSolve.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            break;
                        case 11:
                            thickSolve.MacroName = strArr[1];
                            break;
                    }
                    break;
                case ZemaxSolveCodes.SemiDiameter:
                    zlinkSemiDiameterSolveData sd = new zlinkSemiDiameterSolveData();
                    this.semidiameterSolve = sd;
                    // Parses the leading piece again rather than reusing numVal; the same string
                    // gives the same rounded value, so SolveCode and the switch agree.
                    sd.SolveCode = (int)Math.Round(Double.Parse(strArr[0], CultureInfo.InvariantCulture));
                    // Only 2 and 4 read further pieces; any other number stores SolveCode alone.
                    switch (numVal)
                    {
                        case 2:
                            sd.Surface = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            sd.ScaleFactor = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 4:
                            sd.MacroName = strArr[1];
                            break;
                    }
                    break;
                case ZemaxSolveCodes.Glass:
                    zlinkGlassSolveData gs = new zlinkGlassSolveData();
                    this.glassSolve = gs;
                    gs.SolveCode = (int)Math.Round(Double.Parse(strArr[0], CultureInfo.InvariantCulture));
                    // Case 1 needs four pieces, so "1,1.5,60,0.01" gives Nd 1.5, Vd 60 and Dpgf
                    // 0.01. Case 2 rounds its surface to int, so "2,3.0" gives Surface 3. The
                    // default stores nothing more.
                    switch (numVal)
                    {
                        case 1:
                            gs.Nd = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            gs.Vd = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            gs.Dpgf = double.Parse(strArr[3], CultureInfo.InvariantCulture);
                            break;
                        case 2:
                            gs.Surface = (int)Math.Round(Double.Parse(strArr[1], CultureInfo.InvariantCulture));
                            break;
                        case 3:
                            gs.MacroName = strArr[1];
                            break;
                        // The offsets are stored as given and not combined with any base Nd or Vd
                        // here.
                        case 4:
                            gs.NdOffset = double.Parse(strArr[1], CultureInfo.InvariantCulture);
                            gs.VdOffset = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        default:
                            break;
                    }
                    break;
                case ZemaxSolveCodes.Conic:
                    zlinkConicSolveData cs = new zlinkConicSolveData();
                    this.conicSolve = cs;
                    cs.SolveCode = (int)Math.Round(Double.Parse(strArr[0], CultureInfo.InvariantCulture));
                    // Case 2 reads a rounded surface and a scale factor, case 3 a raw macro name;
                    // other numbers keep only SolveCode.
                    switch (numVal)
                    {
                        case 2:
                            cs.Surface = (int)Math.Round(Double.Parse(strArr[1], CultureInfo.InvariantCulture));
                            cs.ScaleFactor = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            break;
                        case 3:
                            cs.MacroName = strArr[1];
                            break;
                    }
                    break;
                // All twelve parameter codes share one branch and one ParameterSolve object, and
                // this constructor does not store the code argument itself.
                case ZemaxSolveCodes.Parameter1:
                case ZemaxSolveCodes.Parameter2:
                case ZemaxSolveCodes.Parameter3:
                case ZemaxSolveCodes.Parameter4:
                case ZemaxSolveCodes.Parameter5:
                case ZemaxSolveCodes.Parameter6:
                case ZemaxSolveCodes.Parameter7:
                case ZemaxSolveCodes.Parameter8:
                case ZemaxSolveCodes.Parameter9:
                case ZemaxSolveCodes.Parameter10:
                case ZemaxSolveCodes.Parameter11:
                case ZemaxSolveCodes.Parameter12:
                    zlinkParameterSolveData ps = new zlinkParameterSolveData();
                    this.parameterSolve = ps;
                    ps.SolveCode = (int)Math.Round(Double.Parse(strArr[0], CultureInfo.InvariantCulture));
                    switch (numVal)
                    {
                        // Case 2 needs five pieces, so "2,4,1.0,0.0,3" gives Surface 4,
                        // ScaleFactor 1, Offset 0 and Column 3; Column is kept as a double while
                        // Surface is rounded to int.
                        case 2:
                            ps.Surface = (int)Math.Round(Double.Parse(strArr[1], CultureInfo.InvariantCulture));
                            ps.ScaleFactor = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                            ps.Offset = double.Parse(strArr[3], CultureInfo.InvariantCulture);
                            ps.Column = double.Parse(strArr[4], CultureInfo.InvariantCulture);
                            break;
                        // Field and wavelength numbers are both rounded, so "3,2,1" gives FieldNum
                        // 2 and WavelengthNum 1.
                        case 3:
                            ps.FieldNum = (int)Math.Round(Double.Parse(strArr[1], CultureInfo.InvariantCulture));
                            ps.WavelengthNum = (int)Math.Round(Double.Parse(strArr[2], CultureInfo.InvariantCulture));
                            break;
                        case 4:
                            ps.MacroName = strArr[1];
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds only the extra-data solve from the same reply format. The rounded leading number
        /// picks the fields: "2,5,0.5,1" gives Surface 5, ScaleFactor 0.5 and Offset 1; "3,name"
        /// stores the raw macro name; any other number stores only SolveCode. Short replies and
        /// non-numeric pieces throw as in the other constructor.
        /// </summary>
        public zlinkSolveData(int surface, int extraDataColumn, string reply)
        {
            solveSurface = surface;
            string[] strArr = Regex.Split(reply, ",");
            int numVal = (int)Math.Round(Double.Parse(strArr[0], CultureInfo.InvariantCulture));
            zlinkExtraDataSolveData es = new zlinkExtraDataSolveData();
            this.extradataSolve = es;
            es.SolveCode = numVal;
            switch (numVal)
            {
                case 2:
                    es.Surface = (int)Math.Round(Double.Parse(strArr[1], CultureInfo.InvariantCulture));
                    es.ScaleFactor = double.Parse(strArr[2], CultureInfo.InvariantCulture);
                    es.Offset = double.Parse(strArr[3], CultureInfo.InvariantCulture);
                    break;
                case 3:
                    es.MacroName = strArr[1];
                    break;
            }
        }

        /// <summary>
        /// The setter moves the solve to another surface without reparsing; nothing else here is
        /// updated with it.
        /// </summary>
        public int SolveSurface
        {
            get { return this.solveSurface; }
            set { this.solveSurface = value; }
        }

         /// <summary>
        /// Curvature Solve Type
        /// </summary>
        public zlinkCurvatureSolveData CurvatureSolve
        {
            get { return this.curvatureSolve; }
            set { this.curvatureSolve = value; }
        }

        /// <summary>
        /// Thickness Solve Type
        /// </summary>
        public zlinkThicknessSolveData ThicknessSolve
        {
            get { return this.thicknessSolve; }
            set { this.thicknessSolve = value; }
        }

        /// <summary>
        /// Semi-Diameter Solve Type
        /// </summary>
        public zlinkSemiDiameterSolveData SemiDiameterSolve
        {
            get { return this.semidiameterSolve; }
            set { this.semidiameterSolve = value; }
        }

        /// <summary>
        /// Glass Solve Type
        /// </summary>
        public zlinkGlassSolveData GlassSolve
        {
            get { return this.glassSolve; }
            set { this.glassSolve = value; }
        }

        /// <summary>
        /// Conic Solve Type
        /// </summary>
        public zlinkConicSolveData ConicSolve
        {
            get { return this.conicSolve; }
            set { this.conicSolve = value; }
        }

        /// <summary>
        /// Parameter Solve Type
        /// </summary>
        public zlinkParameterSolveData ParameterSolve
        {
            get { return this.parameterSolve; }
            set { this.parameterSolve = value; }
        }

        /// <summary>
        /// Extra Data Value Solve Type
        /// </summary>
        public zlinkExtraDataSolveData ExtraDataSolve
        {
            get { return this.extradataSolve; }
            set { this.extradataSolve = value; }
        }

    }
}
