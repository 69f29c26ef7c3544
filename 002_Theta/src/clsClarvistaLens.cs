using System;

namespace Theta
{
	/// <summary>
	/// Geometry of the lens used by clsClarvistaEyeModel1, for a nominal power in dioptres (the
	/// model scans 16 to 26 D and traces the lens with Abbe number 50 between aqueous and
	/// vitreous). The repository holds no design table for this lens, so the geometry is derived:
	/// an equiconvex lens of index 1.46 (assumed) with a 6 mm optic (the model's 3.0 mm
	/// semi-diameter apertures) and a 0.25 mm edge (assumed), whose thick-lens power in aqueous
	/// (n = 1.336, as clsIOLPower uses) equals the nominal power. The power is the thick-lens
	/// (Gullstrand) equation P = P1 + P2 - (t/n) P1 P2 that clsThickLensSystem traces
	/// paraxially, with P1 = P2 = (n - 1.336)/R, and t is the edge plus the sags of both faces at
	/// the optic edge.
	/// </summary>
	public class clsClarvistaLens
	{
		private const double index = 1.46;
		private const double mediumIndex = 1.336;
		private const double opticSemiDiameter = 3.0;
		private const double edgeThickness = 0.25;

		private double anteriorR, posteriorR, centerThickness;

		/// <summary>
		/// power in dioptres; an equiconvex lens needs it above 0.
		/// </summary>
		public clsClarvistaLens(double power)
		{
			if (!(power > 0))
				throw new ArgumentOutOfRangeException("power", power, "An equiconvex lens needs a positive power.");
			double P = 0.001 * power; // 1/mm, as lengths are in mm
			double P1 = 0.5 * P;      // thin-lens start: each face carries half the power
			double t = 0;
			for (int i = 0; i < 50; i++)
			{
				double R = (index - mediumIndex) / P1;
				double sag = R - Math.Sqrt(R * R - opticSemiDiameter * opticSemiDiameter);
				double tNew = edgeThickness + 2.0 * sag;
				// The root of (t/n) P1^2 - 2 P1 + P = 0 that tends to P/2 as t goes to 0.
				P1 = index / tNew * (1.0 - Math.Sqrt(1.0 - tNew * P / index));
				bool converged = Math.Abs(tNew - t) < 1e-12;
				t = tNew;
				if (converged)
					break;
			}
			centerThickness = t;
			anteriorR = (index - mediumIndex) / P1;
			// The back face curves the other way; radii follow the raytrace sign convention.
			posteriorR = -anteriorR;
		}

		/// <summary>
		/// Radius of the front face in mm (positive: centre of curvature behind the face).
		/// </summary>
		public double AnteriorR
		{
			get { return anteriorR; }
		}

		/// <summary>
		/// Radius of the back face in mm (negative).
		/// </summary>
		public double PosteriorR
		{
			get { return posteriorR; }
		}

		/// <summary>
		/// Centre thickness in mm.
		/// </summary>
		public double CenterThickness
		{
			get { return centerThickness; }
		}

		/// <summary>
		/// Refractive index at the d line.
		/// </summary>
		public double RefractiveIndex
		{
			get { return index; }
		}
	}
}
