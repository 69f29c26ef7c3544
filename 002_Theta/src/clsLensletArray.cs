using System.Text.RegularExpressions;


namespace Theta
{
	/// <summary>
	/// Lenslet array for a Shack-Hartmann wavefront sensor.
	/// </summary>
	public class clsLensletArray
	{
		double lensletF; // focal length
		double lensletD; // pitch
		int nxLenslets;
		int nyLenslets;
		double thickness;
		clsOpticalMaterial material;

		/// <summary>
		/// Initializes a new instance of clsLensletArray
		/// </summary>
		public clsLensletArray(StandardLensletArray lensletArray) // initializes lenslet parameters to third-party products
		{
			switch (lensletArray)
			{
				case StandardLensletArray.AOA_0300_7o6_S:
					nxLenslets = 100;
					nyLenslets = 100;
					lensletD = 0.3; // lenslet pitch
					lensletF = 7.6; // focal length, millimeters
					break;
				case StandardLensletArray.AOA_0325_18_S:
					nxLenslets = 100;
					nyLenslets = 100;
					lensletD = 0.325;
					lensletF = 18;
					break;
				case StandardLensletArray.AOA_0400_24_S:
					nxLenslets = 65;
					nyLenslets = 65;
					lensletD = 0.4;
					lensletF = 24;
					break;
				case StandardLensletArray.Thor_MLA300_14AR: // Thorlabs
					nxLenslets = 33;
					nyLenslets = 33;
					lensletD = 0.3;
					lensletF = 18.6;
					// Thickness is set only for this array; the others keep 0.
					thickness = 1.2;
					break;
			}
		}

		/// <summary>
		/// Initializes a new instance of clsLensletArray
		/// </summary>
		/// <param name="lensletFocalLength">Focal length in millimeters.</param>
		/// <param name="lensletPitch">Lenslet pitch in millimeters.</param>
		public clsLensletArray(double lensletFocalLength,double lensletPitch) // initializes lenslet array as user defined
		{
			lensletD = lensletPitch;
			lensletF = lensletFocalLength;
			// A user-defined array is always taken as 100 by 100 lenslets.
			nxLenslets = 100;
			nyLenslets = 100;
		}

		/// <summary>
		/// Pitch in mm.
		/// </summary>
		public double LensletD
		{
			get { return lensletD; }
			set
			{ lensletD = value; }
		}

		/// <summary>
		/// Focal length in mm.
		/// </summary>
		public double LensletF
		{
			get { return lensletF; }
			set { lensletF = value; }
		}

		/// <summary>
		/// Count of lenslets in the x-direction.
		/// </summary>
		public int NxLenslets
		{
			get { return nxLenslets; }
			set { nxLenslets = value; }
		}

		/// <summary>
		/// Count of lenslets in the y-direction.
		/// </summary>
		public int NyLenslets
		{
			get { return nyLenslets; }
			set { nyLenslets = value; }
		}

		/// <summary>
		/// Center thickness in mm.
		/// </summary>
		public double Thickness
		{
			get { return thickness; }
			set { thickness = value; }
		}

		/// <summary>
		/// Optical material.
		/// </summary>
		public clsOpticalMaterial Material
		{
			get { return material; }
			set { material = value; }
		}

		/// <summary>
		/// calculated radius for a plano-convex spherical lens surface
		/// </summary>
		/// <returns></returns>
		public double GetRadius()
		{
			// Uses the material index at 632.8 nm (0.0006328 mm); Material must be set before calling.
			return (material.RefractiveIndex(0.0006328) - 1)*LensletF;
		}

		/// <summary>
		/// Builds the description from the enum name, whose parts are split on '_'. The pitch is
		/// read as µm times 1000, and 'o' in the focal part stands for the decimal point.
		/// </summary>
		public static string GetLensletDetails(StandardLensletArray lenslet)
		{
			string str = lenslet.ToString();
			if (str.StartsWith("AOA"))
			{
				string[] args = Regex.Split(str,"_");
				double pitch = 0.001*double.Parse(args[1]);
				args[2] = args[2].Replace("o",".");
				// Needs at least four parts, or args[3] throws.
				str = string.Format("{0}; p={1:f3} {2}m; f={3:f1} mm ",args[0],pitch,'μ',args[2]);
				if (args[3] == "S")
					str += "Square";
			}
			if (str == "Thor_MLA300_14AR")
			{
				str = string.Format("Thor; p=0.300 {0}m; f=18.6 mm",clsSpecialCharacters.Get(GreekLetter.mu));
			}
			return str;
		}
	}
}
