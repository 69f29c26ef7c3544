/*
 * Holds the data passed in and out of a lens design link: four text lines of address data,
 * descriptors for curvature, thickness, semi-diameter, glass, conic, parameter and extra-data
 * solves, a local-to-global transform and per-ray trace results. Each solve class has a SolveCode
 * setter that stores the code and fills LetterCode and SolveString from a fixed table. Codes
 * outside the table leave both strings as they were. On a fresh object those strings are null,
 * except in zlinkExtraDataSolveData, whose constructor sets code 0. The other fields are plain
 * values that nothing in these classes checks against the code.
 */
using System;

namespace Theta
{
	//---------------------------zlinkAddressData

	public class zlinkAddressData
	{
		//''where text information resides for the various surfaces, lens, aperture, network headers
		private string line1;
		/// <summary>
		/// The four lines are independent strings with no checks on length or content; each stays
		/// null until it is assigned.
		/// </summary>
		private string line2;
		private string line3;
		private string line4;

		//'defaults
		public zlinkAddressData()
		{
		}

		//'properties
		public string Line1
		{
			get { return line1; }
			set { line1 = value; }
		}

		public string Line2
		{
			get { return line2; }
			set { line2 = value; }
		}

		public string Line3
		{
			get { return line3; }
			set { line3 = value; }
		}

		public string Line4
		{
			get { return line4; }
			set { line4 = value; }
		}
	}

	//---------------------------zlinkCurvatureSolveData

	public class zlinkCurvatureSolveData
	{
		//''private vars
		private int solveCode;
		/// <summary>
		/// solveString and letterCode are normally derived from solveCode, but this class also
		/// exposes setters for both, so they can be changed independently of the code.
		/// </summary>
		private string solveString;
		private string letterCode;
		/// <summary>
		/// None of the value fields below is read or checked by the SolveCode setter; each keeps
		/// whatever was last assigned, whatever the code.
		/// </summary>
		private double angle;
		private double surface;
		private double scaleFactor;
		private double column;
		private double power;
		private double paraxialFNum;
		private string macroName;

		//''defaults
		public zlinkCurvatureSolveData()
		{
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				// The code is stored before the lookup, so an unknown value such as 13 is kept
				// while LetterCode and SolveString keep their earlier text.
				solveCode = value;
				switch (value)
				{
					case 0:      // ZSOLVE_CURV_NONE
						letterCode = "";        // Blank for fixed
						solveString = "Fixed";
						break;
					case 1:      // ZSOLVE_CURV_VARIABLE
						letterCode = "V";
						solveString = "Variable";
						break;
					case 2:      // ZSOLVE_CURV_MARGIN_ANGLE
						letterCode = "M";
						solveString = "Marginal ray angle";
						break;
					case 3:      // ZSOLVE_CURV_CHIEF_ANGLE
						letterCode = "C";
						solveString = "Chief ray angle";
						break;
					case 4:      // ZSOLVE_CURV_PICKUP
						letterCode = "P";
						solveString = "Pickup";
						break;
					case 5:      // ZSOLVE_CURV_MARGIN_NORMAL
						letterCode = "N";
						solveString = "Marginal ray normal";
						break;
					// Both ray-normal solves use the letter "N", so only SolveString or SolveCode
					// tells marginal from chief.
					case 6:      // ZSOLVE_CURV_CHIEF_NORMAL
						letterCode = "N";
						solveString = "Chief ray normal";
						break;
					case 7:      // ZSOLVE_CURV_APLANATIC
						letterCode = "A";
						solveString = "Aplanatic";
						break;
					case 8:      // ZSOLVE_CURV_ELEMENT_POWER
						letterCode = "X";
						solveString = "Element power";
						break;
					case 9:      // ZSOLVE_CURV_CONCENTRIC
						letterCode = "S";
						solveString = "Concentric with surface";
						break;
					case 10:     // ZSOLVE_CURV_CONCENTRIC_RADIUS
						letterCode = "R";
						solveString = "Concentric with radius";
						break;
					case 11:     // ZSOLVE_CURV_FNUMBER
						letterCode = "F";
						solveString = "F/#";
						break;
					case 12:     // ZSOLVE_CURV_MACRO
						letterCode = "Z";
						solveString = "ZPL macro";
						break;
				}
			}
		}

		/// <summary>
		/// Unlike in the other solve classes, this setter can overwrite the text that SolveCode
		/// produced.
		/// </summary>
		public string SolveString
		{
			get { return solveString; }
			set { solveString = value; }
		}

		public string LetterCode
		{
			get { return letterCode; }
			set { letterCode = value; }
		}

		public double Angle
		{
			get { return angle; }
			set { angle = value; }
		}

		public double Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set { scaleFactor = value; }
		}

		public double Column
		{
			get { return column; }
			set { column = value; }
		}

		public double Power
		{
			get { return power; }
			set { power = value; }
		}

		public double ParaxialFNum
		{
			get { return paraxialFNum; }
			set { paraxialFNum = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}

	//---------------------------zlinkThicknessSolveData

	public class zlinkThicknessSolveData
	{
		//''private vars
		private int solveCode;
		/// <summary>
		/// Here SolveString and LetterCode are read-only, so setting SolveCode is the only way to
		/// change them.
		/// </summary>
		private string solveString;
		private string letterCode;
		/// <summary>
		/// None of these numeric fields is reset when SolveCode changes, so values from an earlier
		/// solve stay in place.
		/// </summary>
		private double height;
		private double pupilZone;
		private double thickness;
		private double radialHeight;
		private double surface;
		private double scaleFactor;
		private double offset;
		private double column;
		private double opd;
		private double lengthFromSurface;
		private double sumOfSurfaceThicknesses;
		private string macroName;

		//''defaults
		public zlinkThicknessSolveData()
		{
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				// Code 11 is the last entry. Any other value is stored but leaves the earlier
				// strings in place, which are null until a known code has been set.
				solveCode = value;
				switch (value)
				{
					case 0:      // ZSOLVE_THICK_NONE
						letterCode = "";        // Blank for fixed
						solveString = "Fixed";	// Fixed
						break;
					case 1:      // ZSOLVE_THICK_VARIABLE
						letterCode = "V";       // V for variable
						solveString = "Variable"; // Variable
						break;
					case 2:      // ZSOLVE_THICK_MARGIN_HEIGHT
						letterCode = "M";       // M for marginal
						solveString = "Marginal ray height"; // Marginal ray height
						break;
					case 3:      // ZSOLVE_THICK_CHIEF_HEIGHT
						letterCode = "C";       // C for chief ray
						solveString = "Chief ray height"; // Chief ray height
						break;
					case 4:      // ZSOLVE_THICK_EDGE
						letterCode = "E";       // E for edge thickness
						solveString = "Edge thickness"; // Edge thickness
						break;
					case 5:      // ZSOLVE_THICK_PICKUP
						letterCode = "P";       // P for pickup
						solveString = "Pickup"; // Pickup
						break;
					case 6:      // ZSOLVE_THICK_OPD
						letterCode = "O";       // O for optical path difference
						solveString = "Optical path difference"; // optical path difference
						break;
					case 7:      // ZSOLVE_THICK_POSITION
						letterCode = "T";       // T for thickness position
						solveString = "Position"; // Position
						break;
					case 8:      // ZSOLVE_THICK_COMPENSATOR
						// Compensator uses "S", since "C" is already given to code 3, the
						// chief-ray height solve.
						letterCode = "S";
						solveString = "Compensator"; // Compensator
						break;
					case 9:      // ZSOLVE_THICK_CENTER_OF_CURVATURE
						letterCode = "X";       // X for center of curvature
						solveString = "Center of curvature"; // center of curvature
						break;
					case 10:     // ZSOLVE_THICK_PUPIL
						letterCode = "U";       // U for pupil position
						solveString = "Pupil position"; // Pupil position
						break;
					case 11:     // ZSOLVE_THICK_MACRO
						letterCode = "Z";       //Z for macro
						solveString = "ZPL macro"; // ZPL macro
						break;
				}
			}
		}

		public string SolveString
		{
			get { return solveString; }
		}

		public string LetterCode
		{
			get { return letterCode; }
		}

		public double Height
		{
			get { return height; }
			set { height = value; }
		}

		public double PupilZone
		{
			get { return pupilZone; }
			set { pupilZone = value; }
		}

		public double Thickness
		{
			get { return thickness; }
			set { thickness = value; }
		}

		public double RadialHeight
		{
			get { return radialHeight; }
			set { radialHeight = value; }
		}

		public double Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set { scaleFactor = value; }
		}

		public double Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public double Column
		{
			get { return column; }
			set { column = value; }
		}

		public double OPD
		{
			get { return opd; }
			set { opd = value; }
		}

		public double LengthFromSurface
		{
			get { return lengthFromSurface; }
			set { lengthFromSurface = value; }
		}

		public double SumOfSurfaceThicknesses
		{
			get { return sumOfSurfaceThicknesses; }
			set { sumOfSurfaceThicknesses = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}

	//---------------------------zlinkSemiDiameterSolveData

	public class zlinkSemiDiameterSolveData
	{
		//''private vars
		private int solveCode;
		private string solveString;
		private string letterCode;
		/// <summary>
		/// Surface is a double here, as in the curvature and thickness classes, while the glass,
		/// conic, parameter and extra-data classes use an integer.
		/// </summary>
		private double surface;
		private double scaleFactor;
		private double column;
		private string macroName;

		//''defaults
		public zlinkSemiDiameterSolveData()
		{
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				// Here code 0 means automatic and code 1 fixed, while in the other solve classes
				// code 0 is the fixed case.
				solveCode = value;

				switch (value)
				{
					case 0:      //  ''ZSOLVE_SD_NONE
						letterCode = "";        // Blank for automatic semi-diameter
						solveString = "Automatic"; // Automatic
						break;
					case 1:      //  'ZSOLVE_SD_USER
						letterCode = "U";                       // U for User
						solveString = "Fixed"; // Fixed
						break;
					case 2:      //  'ZSOLVE_SD_PICKUP
						letterCode = "P";                       // P for pickup
						solveString = "Pickup"; // Pickup
						break;
					case 3:      //  'ZSOLVE_SD_MAXIMUM
						letterCode = "M";                       // M for maximum
						solveString = "Maximum"; // Maximum
						break;
					case 4:      //  'ZSOLVE_SD_MACRO
						letterCode = "Z";                       // Z for macro
						solveString = "ZPL Macro"; // ZPL macro
						break;
				}
			}
		}

		public string SolveString
		{
			get { return solveString; }
		}

		public string LetterCode
		{
			get { return letterCode; }
		}

		public double Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set { scaleFactor = value; }
		}

		public double Column
		{
			get { return column; }
			set { column = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}

	//---------------------------zlinkGlassSolveData

	public class zlinkGlassSolveData
	{
		//''private vars
		private int solveCode;
		private string solveString;
		private string letterCode;
		private double nd;
		private double vd;
		private double dpgf;
		/// <summary>
		/// Surface is an integer here, while the curvature, thickness and semi-diameter classes
		/// store it as a double.
		/// </summary>
		private Int32 surface;
		private string catalogName;
		private double ndOffset;
		private double vdOffset;
		private string macroName;

		//''defaults
		public zlinkGlassSolveData()
		{
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				solveCode = value;
				switch (value)
				{
					case 0:      // ZSOLVE_GLASS_FIXED
						letterCode = "";  //'' blank for FIXED
						solveString = "Fixed"; // Fixed
						break;
					// Codes 0 and 1 both give a blank letter, so LetterCode alone cannot tell
					// fixed from model; only SolveString differs.
					case 1:      // ZSOLVE_GLASS_MODEL
						letterCode = "";  // '' blank for model
						solveString = "Model"; // Model
						break;
					case 2:      //  'ZSOLVE_GLASS_PICKUP
						letterCode = "P";  // P for pickup
						solveString = "Pickup"; // Pickup
						break;
					case 3:      //  ZSOLVE_GLASS_SUBSTITUTE
						letterCode = "S";  // S for substitute
						solveString = "Substitute"; // Substitute
						break;
					case 4:      //  ZSOLVE_GLASS_OFFSET
						letterCode = "O";  // O for offset
						solveString = "Offset"; // Offset
						break;
				}
			}
		}

		public string SolveString
		{
			get { return solveString; }
		}

		public string LetterCode
		{
			get { return letterCode; }
		}

		public double Nd
		{
			get { return nd; }
			set { nd = value; }
		}

		public double Vd
		{
			get { return vd; }
			set { vd = value; }
		}

		public double Dpgf
		{
			get { return dpgf; }
			set { dpgf = value; }
		}

		public Int32 Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public string CatalogName
		{
			get { return catalogName; }
			set { catalogName = value; }
		}

		public double NdOffset
		{
			get { return ndOffset; }
			set { ndOffset = value; }
		}

		public double VdOffset
		{
			get { return vdOffset; }
			set { vdOffset = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}

	//---------------------------zlinkGlobalMatrixData

	public class zlinkGlobalMatrixData
	{
		//''private vars
		private double[,] rotationMatrix;
		private double[] offsetVector;

		//''defaults
		public zlinkGlobalMatrixData()
		{
			// Starts as the identity rotation with a zero offset, so Local2Global returns a copy
			// of its input until either one is replaced.
			offsetVector = new double[3];
			rotationMatrix = new double[,]
				{
					{1.0, 0.0, 0.0},
					{0.0, 1.0, 0.0},
					{0.0, 0.0, 1.0}
				};
		}

		//'properties
		public double[,] RotationMatrix
		{
			// The setter keeps the caller's array, so later edits to it change the transform.
			// Local2Global reads indices 0 to 2 in both dimensions, so a smaller matrix makes it
			// throw.
			get { return rotationMatrix; }
			set { rotationMatrix = value; }
		}

		public double[] OffsetVector
		{
			get { return offsetVector; }
			set { offsetVector = value; }
		}

		//'methods
		public double[] Local2Global(double[] localCoordinates)
		{
			// Computes the rotation times the local vector plus the offset; with identity rotation
			// and offset (1, 2, 3), local (1, 0, 0) maps to (2, 2, 3). The input needs at least
			// three elements, extra ones are ignored, and the result is a new array.
			double[] globalCoordinates = { 0, 0, 0 };
			globalCoordinates[0] = (rotationMatrix[0, 0] * localCoordinates[0]) + (rotationMatrix[0, 1] * localCoordinates[1]) + (rotationMatrix[0, 2] * localCoordinates[2]) + offsetVector[0];
			globalCoordinates[1] = (rotationMatrix[1, 0] * localCoordinates[0]) + (rotationMatrix[1, 1] * localCoordinates[1]) + (rotationMatrix[1, 2] * localCoordinates[2]) + offsetVector[1];
			globalCoordinates[2] = (rotationMatrix[2, 0] * localCoordinates[0]) + (rotationMatrix[2, 1] * localCoordinates[1]) + (rotationMatrix[2, 2] * localCoordinates[2]) + offsetVector[2];
			return globalCoordinates;
		}
	}

	//---------------------------zlinkTraceData

	public class zlinkTraceData
	{
		/// <summary>
		/// All arrays are parallel and indexed by ray from 0 to numberOfRays - 1; the constructor
		/// gives each one the same length.
		/// </summary>
		private Int32[] errorCode;
		private string[] errorString;
		private Int32[] vignettingCode;
		private string[] vignettingString;
		private double[] xRay;
		private double[] yRay;
		private double[] zRay;
		private double[] lRay;
		private double[] mRay;
		private double[] nRay;
		private double[] lSurface;
		private double[] mSurface;
		private double[] nSurface;
		private double[] intensity;
		private Int32[] surface;
		private Int32[] waveNumber;
		private Int32 rayNumber;

		/// <summary>
		/// A count of zero gives empty arrays; a negative count throws when the first array is
		/// allocated.
		/// </summary>
		public zlinkTraceData(Int32 numberOfRays)
		{
			errorCode = new Int32[numberOfRays];
			errorString = new string[numberOfRays];
			vignettingCode = new Int32[numberOfRays];
			vignettingString = new string[numberOfRays];
			xRay = new double[numberOfRays];
			yRay = new double[numberOfRays];
			zRay = new double[numberOfRays];
			lRay = new double[numberOfRays];
			mRay = new double[numberOfRays];
			nRay = new double[numberOfRays];
			lSurface = new double[numberOfRays];
			mSurface = new double[numberOfRays];
			nSurface = new double[numberOfRays];
			intensity = new double[numberOfRays];
			surface = new Int32[numberOfRays];
			waveNumber = new Int32[numberOfRays];
			// RayNumber starts as the count given here. Its setter and the array setters below
			// replace values without resizing or checking the other arrays.
			rayNumber = numberOfRays;
		}

		/// <summary>
		/// The error and vignetting arrays have no setters; SetErrorCode and SetVignettingCode fill
		/// them one entry at a time and keep the matching message arrays in step.
		/// </summary>
		public Int32[] ErrorCode
		{
			get { return errorCode; }
		}

		public string[] ErrorString
		{
			get { return errorString; }
		}

		public Int32[] VignettingCode
		{
			get { return vignettingCode; }
		}

		public string[] VignettingString
		{
			get { return vignettingString; }
		}

		public double[] XRay
		{
			get { return xRay; }
			set { xRay = value; }
		}

		public double[] YRay
		{
			get { return yRay; }
			set { yRay = value; }
		}

		public double[] ZRay
		{
			get { return zRay; }
			set { zRay = value; }
		}

		public double[] LRay
		{
			get { return lRay; }
			set { lRay = value; }
		}

		public double[] MRay
		{
			get { return mRay; }
			set { mRay = value; }
		}

		public double[] NRay
		{
			get { return nRay; }
			set { nRay = value; }
		}

		public double[] LSurface
		{
			get { return lSurface; }
			set { lSurface = value; }
		}

		public double[] MSurface
		{
			get { return mSurface; }
			set { mSurface = value; }
		}

		public double[] NSurface
		{
			get { return nSurface; }
			set { nSurface = value; }
		}

		public double[] Intensity
		{
			get { return intensity; }
			set { intensity = value; }
		}

		public Int32[] Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public Int32[] WaveNumber
		{
			get { return waveNumber; }
			set { waveNumber = value; }
		}

		public Int32 RayNumber
		{
			get { return rayNumber; }
			set { rayNumber = value; }
		}

		/// <summary>
		/// The sign of the code selects the message: -4 gives "TIR at surface 4", 3 gives "Ray
		/// missed surface 3" and 0 gives "No Error". A rayNum outside the array length throws.
		/// </summary>
		public void SetErrorCode(Int32 rayNum, Int32 code)
		{
			errorCode[rayNum] = code;
			if (code == 0)
				errorString[rayNum] = "No Error";
			if (code < 0)
				errorString[rayNum] = String.Format("TIR at surface {0}", Math.Abs(code));
			if (code > 0)
				errorString[rayNum] = String.Format("Ray missed surface {0}", code);
		}

		/// <summary>
		/// Any nonzero code is read as the surface where the ray is vignetted, so 5 gives "Ray is
		/// vignetted at surface 5"; a negative code is printed as it is.
		/// </summary>
		public void SetVignettingCode(Int32 rayNum, Int32 code)
		{
			vignettingCode[rayNum] = code;
			if (code == 0)
				vignettingString[rayNum] = "Ray is unvignetted";
			else
				vignettingString[rayNum] = String.Format("Ray is vignetted at surface {0}", code);
		}
	}

	//---------------------------zlinkConicSolveData

	public class zlinkConicSolveData
	{
		//''private vars
		private int solveCode;
		private string solveString;
		private string letterCode;
		/// <summary>
		/// Surface, ScaleFactor, Column and MacroName are stored as given and are never checked
		/// against the solve code.
		/// </summary>
		private Int32 surface;
		private double scaleFactor;
		private double column;
		private string macroName;

		//''defaults
		public zlinkConicSolveData()
		{
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				// The table has four codes, 0 to 3; the read-only LetterCode and SolveString
				// change only when one of these codes is set.
				solveCode = value;
				switch (value)
				{
					case 0:     //  ZSOLVE_COND_FIXED
						letterCode = "";  // '' blank when FIXED
						solveString = "Fixed"; // Fixed
						break;
					case 1:      //  ZSOLVE_COND_VARIABLE
						letterCode = "V"; // V for variable
						solveString = "Variable"; // Variable
						break;
					case 2:      //   ZSOLVE_COND_PICKUP
						letterCode = "P"; // P for pickup
						solveString = "Pickup"; // Pickup
						break;
					case 3:      //  ZSOLVE_COND_MACRO
						letterCode = "Z"; // Z for macro
						solveString = "ZPL Macro"; // ZPL Macro
						break;
				}
			}
		}

		public string SolveString
		{
			get { return solveString; }
		}

		public string LetterCode
		{
			get { return letterCode; }
		}

		public Int32 Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set { scaleFactor = value; }
		}

		public double Column
		{
			get { return column; }
			set { column = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}

	//---------------------------zlinkParameterSolveData

	public class zlinkParameterSolveData
	{
		//''private vars
		private int solveCode;
		private string solveString;
		private string letterCode;
		private Int32 surface;
		private double scaleFactor;
		private double offset;
		private double column;
		/// <summary>
		/// FieldNum and WavelengthNum are integers stored as given and take no part in the
		/// SolveCode lookup.
		/// </summary>
		private Int32 fieldNum;
		private Int32 wavelengthNum;
		private string macroName;

		//''defaults
		public zlinkParameterSolveData()
		{
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				// Here code 3 is the chief-ray solve and code 4 the macro. In the conic and
				// extra-data classes code 3 is the macro, so the same number means different
				// solves across classes.
				solveCode = value;
				switch (value)
				{
					case 0:      //  ZSOLVE_PARM_FIXED
						letterCode = "";  // '' blank for fixed
						solveString = "Fixed"; // Fixed
						break;
					case 1:      //  ZSOLVE_PARM_VARIABLE
						letterCode = "V"; // V for variable
						solveString = "Variable"; // Variable
						break;
					case 2:      //  ZSOLVE_PARM_PICKUP
						letterCode = "P"; // P for Pickup
						solveString = "Pickup";  // Pickup
						break;
					case 3:      //  ZSOLVE_PARM_CHIEF_THICK
						letterCode = "C"; // C for chief ray
						solveString = "Chief ray"; // Chief Ray 
						break;
					case 4:      //  ZSOLVE_PARM_MACRO
						letterCode = "Z"; // Z for macro
						solveString = "ZPL Macro"; // ZPL Macro
						break;
				}
			}
		}

		public string SolveString
		{
			get { return solveString; }
		}

		public string LetterCode
		{
			get { return letterCode; }
		}

		public Int32 Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set { scaleFactor = value; }
		}

		public double Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public double Column
		{
			get { return column; }
			set { column = value; }
		}

		public Int32 FieldNum
		{
			get { return fieldNum; }
			set { fieldNum = value; }
		}

		public Int32 WavelengthNum
		{
			get { return wavelengthNum; }
			set { wavelengthNum = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}

	//---------------------------zlinkExtraDataSolveData

	public class zlinkExtraDataSolveData
	{
		//''private vars
		private int solveCode;
		private string solveString;
		private string letterCode;
		private Int32 surface;
		private double scaleFactor;
		private double offset;
		/// <summary>
		/// Column is an integer here, while the other solve classes store it as a double.
		/// </summary>
		private Int32 column;
		private string macroName;

		//''defaults
		public zlinkExtraDataSolveData()
		{
			// Setting the code through the property sets LetterCode to "" and SolveString to
			// "Fixed", so a fresh object has non-null strings, unlike the other solve classes.
			// Surface, scale factor and column start at 1 and the offset at 0.
			this.SolveCode = 0;
			surface = 1;
			scaleFactor = 1.0;
			offset = 0.0;
			column = 1;
			macroName = "";
		}

		//'properties
		public int SolveCode
		{
			get { return solveCode; }
			set
			{
				// Uses the same four-entry table as the conic class; codes other than 0 to 3 keep
				// the earlier strings, which after construction are those of code 0.
				solveCode = value;
				switch (value)
				{
					case 0:      //  ZSOLVE_PARM_FIXED
						letterCode = "";  // '' blank for fixed
						solveString = "Fixed"; // Fixed
						break;
					case 1:      //  ZSOLVE_PARM_VARIABLE
						letterCode = "V"; // V for variable
						solveString = "Variable"; // Variable
						break;
					case 2:      //  ZSOLVE_PARM_PICKUP
						letterCode = "P"; // P for Pickup
						solveString = "Pickup";  // Pickup
						break;
					case 3:      //  ZSOLVE_PARM_MACRO
						letterCode = "Z"; // Z for macro
						solveString = "ZPL Macro"; // ZPL Macro
						break;
				}
			}
		}

		public string SolveString
		{
			get { return solveString; }
		}

		public string LetterCode
		{
			get { return letterCode; }
		}

		public Int32 Surface
		{
			get { return surface; }
			set { surface = value; }
		}

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set { scaleFactor = value; }
		}

		public double Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public Int32 Column
		{
			get { return column; }
			set { column = value; }
		}

		public string MacroName
		{
			get { return macroName; }
			set { macroName = value; }
		}
	}
}
