/*
 * Holds corneal keratometry readings and reads topography sag files. clsKeratometry takes two
 * powers with their axes, which are either given directly or derived from a best-fit paraboloid's
 * radii and rotation or from Zernike coefficients. It sorts them into a flat (lower) and a steep
 * (higher) reading and then derives J0 and J45 from that pair. clsTopoESPExam reads a text export
 * of x,y,z sag points in its constructor, snaps each point onto a regular grid and copies out one
 * horizontal profile row.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Theta
{
	public class clsKeratometry
	{
		private double steepK;
		private double steepKAxis;
		private double flatK;
		private double flatKAxis;
		private double averageK;
		/// <summary>
		/// j0 and j45 are computed by CalculateCrossedCylinders only when a constructor sets the
		/// flat and steep values; the public setters of SteepK, FlatK and AverageK store the new
		/// value and do not recompute them.
		/// </summary>
		private double j0;
		private double j45;
		private KeratometryType type;

		public clsKeratometry(double K1, double Axis1, double K2, double Axis2)
		{
			HandleKs(K1, Axis1, K2, Axis2);
		}

		public clsKeratometry(clsBestFitParaboloid paraboloid)
		{
			// Each radius becomes a power by -337.5 / R, so Rx = -7.5 gives k1 = 45.0. Theta0 is
			// in radians and the second axis is set 90 degrees past the first; HandleKs later
			// folds it into (0, 180], so a first axis of 120 gives b = 210, which becomes 30.
			double k1 = -337.5 / paraboloid.Rx;
			double a = 57.29577951308232 * paraboloid.Theta0; // 180.0 / Math.PI = 57.29577951308232
			double k2 = -337.5 / paraboloid.Ry;
			double b = a + 90;

			HandleKs(k1, a, k2, b);
		}

		public clsKeratometry(clsZernike zFit)
		{
			HandleKFromZernike(zFit, KeratometryType.Anterior);
		}

		public clsKeratometry(clsZernike zFit, KeratometryType surfaceType)
		{
			HandleKFromZernike(zFit, surfaceType);
		}

		private void HandleKFromZernike(clsZernike zFit, KeratometryType keratometryType)
		{
			double Rad1 = zFit.MaxR;

			// Half the atan2 angle lies in (-pi/2, pi/2]; shifting values at or below zero by pi
			// puts A in (0, pi]. For ACoef[3] = 0 and ACoef[5] = -1, atan2(0, 1) = 0, so A becomes
			// pi.
			double A = 0.5 * Math.Atan2(-zFit.ACoef[3], -zFit.ACoef[5]);
			if (A <= 0)    // correct for different convention about axes on Zygo and B&L systems
				A += Math.PI;

			// A1 is the astigmatic coefficient projected onto axis A; in the example above, with A
			// = pi, A1 = -(-1) * cos(2 pi) = 1.
			double A1 = -zFit.ACoef[3] * Math.Sin(2 * A) - zFit.ACoef[5] * Math.Cos(2 * A);

			// The posterior factor is negative, which flips the sign of both powers computed
			// below.
			double rCoef = 337.5;   // Rmean (anterior)
			if (keratometryType == KeratometryType.Posterior)
				rCoef = -40.0;      // Rmean (Posterior)

			double rTerm = zFit.Radius[zFit.Radius.Count - 1];
			double Rinv = -rCoef / rTerm;
			// Both powers share the ACoef[4] term and differ only in the sign of the A1 term, so
			// their mean is -4 * sqrt(3) * rCoef * ACoef[4] / MaxR^2 and their difference is 4 *
			// sqrt(6) * rCoef * A1 / MaxR^2.
			double A3 = rCoef * (2 * Math.Sqrt(6) / Math.Pow(Rad1, 2) * A1 - 4 * Math.Sqrt(3) * zFit.ACoef[4] / Math.Pow(Rad1, 2));
			double A2 = -rCoef * (2 * Math.Sqrt(6) / Math.Pow(Rad1, 2) * A1 + 4 * Math.Sqrt(3) * zFit.ACoef[4] / Math.Pow(Rad1, 2));

			// B stays in (0, pi]: for A = pi, B = 3 pi / 2 is folded back to pi / 2.
			double B = A + Math.PI / 2;                        // converts from steep meridian to flat meridian
			if (B > Math.PI)
				B -= Math.PI;

			A = Math.Round(180 * A / Math.PI);              // Round values
			// and put it into degrees for presentation
			B = Math.Round(180 * B / Math.PI);

			double K1 = A3;
			double K2 = A2;

			// Rounding can turn an angle just above zero into 0 degrees; axes are reported as 1 to
			// 180, so 0 is written as 180.
			if (A == 0)
				A = 180;

			if (B == 0)
				B = 180;

			// The flat axis is chosen by comparing the two powers, not by which angle came from A,
			// which is the same rule HandleKs applies.
			if (K1 < K2)
			{
				flatK = K1;
				flatKAxis = A;
				steepK = K2;
				steepKAxis = B;
			}
			else
			{
				flatK = K2;
				flatKAxis = B;
				steepK = K1;
				steepKAxis = A;
			}

			averageK = 0.5 * (K1 + K2);

			CalculateCrossedCylinders();
		}


		public double SteepK
		{
			get { return steepK; }
			set { steepK = value; }
		}

		public double SteepKAxis
		{
			get { return steepKAxis; }
		}

		public double FlatK
		{
			get { return flatK; }
			set { flatK = value; }
		}

		public double FlatKAxis
		{
			get { return flatKAxis; }
		}

		public double AverageK
		{
			get { return averageK; }
			set { averageK = value; }
		}

		public double J0
		{
			get { return j0; }
		}

		public double J45
		{
			get { return j45; }
		}

		public KeratometryType Type
		{
			get { return type; }
		}


		/// <summary>
		/// Sorts the pair so that flatK is the smaller power; with equal powers the second pair
		/// becomes flat. It stores the mean and shifts each axis at most once by 180 into (0, 180],
		/// so only inputs in (-180, 360] land in that range.
		/// </summary>
		private void HandleKs(double K1, double Axis1, double K2, double Axis2)
		{
			// always make Flat the lower K value...
			if (K1 < K2)
			{
				flatK = K1;
				flatKAxis = Axis1;
				steepK = K2;
				steepKAxis = Axis2;
			}
			else
			{
				flatK = K2;
				flatKAxis = Axis2;
				steepK = K1;
				steepKAxis = Axis1;
			}

			averageK = 0.5 * (K1 + K2);
	
			if (flatKAxis <= 0)
				flatKAxis += 180.0;

			if (flatKAxis > 180)
				flatKAxis -= 180.0;

			if (steepKAxis <= 0)
				steepKAxis += 180;

			if (steepKAxis > 180)
				steepKAxis -= 180.0;

			CalculateCrossedCylinders();
		}


		/// <summary>
		/// Prints the steep reading first, e.g. "45.0 D @ 90°; 43.0 D @ 180°", using the current
		/// culture's decimal separator.
		/// </summary>
		public string KsAsString()
		{
			return String.Format("{0:f1} D @ {1:f0}", steepK, steepKAxis) + "°" + String.Format("; {0:f1} D @ {1:f0}", flatK, flatKAxis) + "°";
		}


		/// <summary>
		/// Uses the flat axis and the non-negative power difference. For steep 45 and flat 43 at
		/// axis 90, theta = pi/2, so J0 = -1 * cos(pi) = 1 and J45 = -1 * sin(pi), which is about
		/// 0.
		/// </summary>
		private void CalculateCrossedCylinders()
		{
			// following convention in Thibos, Wheeler (1994):
			// radius of curvature at flat axis = R_average + cylinder power/2
			// radius of curvature at steep axis = R_average - cylinder power/2
			// a = delta K, based on last equation on pg 172
			double delta_K = steepK - flatK;
			double theta = flatKAxis * Math.PI / 180.0;   // in radians
			j0 = -0.5 * delta_K * Math.Cos(2 * theta);
			j45 = -0.5 * delta_K * Math.Sin(2 * theta);
		}
	}

	public class clsTopoESPExam
	{
		private double[,] sag;
		private clsPoint2D[] profile;

		/// <summary>
		/// Reads three header lines and then one x,y,z point per line. From the second and third
		/// header lines only the text after the first '=' is used, split on commas into two
		/// integers parsed with the current culture. Point values use the invariant culture, so a
		/// '.' decimal point is expected.
		/// </summary>
		public clsTopoESPExam(string filename)
		{
			int sizeY;

			System.IO.FileStream fromFile = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.StreamReader sr = new System.IO.StreamReader(fromFile);

			// next line contains directory -- not necessary, so skip
			string line = sr.ReadLine();

			// number of rows, columns -- colunms is important for file read
			line = sr.ReadLine();
			string[] words;
			words = Regex.Split(line, @"=");  // parse out the  '='
			words = Regex.Split(words[1], @",");    // next line is "xy_pts=160,160"
			int sizeX = int.Parse(words[0]);
			sizeY = int.Parse(words[1]);

			// the next line returns horizontal and vertical dimensions
			line = sr.ReadLine();
			words = Regex.Split(line, @"=");  // parse out the '='
			words = Regex.Split(words[1], @",");
			int horzWidth = int.Parse(words[0]);
			int vertWidth = int.Parse(words[1]);

			List<double> xPts = new List<double>();
			List<double> yPts = new List<double>();
			List<double> zPts = new List<double>();

			while (!(sr.EndOfStream))
			{
				line = sr.ReadLine();
				words = Regex.Split(line, @",");   // parse out the sagittal data
				// Lines that do not split into exactly three fields, such as blank lines, are
				// skipped.
				if (words.Length == 3)   // make sure the line contains three items
				{
					xPts.Add(double.Parse(words[0], CultureInfo.InvariantCulture));
					yPts.Add(double.Parse(words[1], CultureInfo.InvariantCulture));
					zPts.Add(double.Parse(words[2], CultureInfo.InvariantCulture));
				}
			}

			sr.Close();
			fromFile.Dispose();

			clsExtremum extr = new clsExtremum(xPts);
			clsExtremum extr1 = new clsExtremum(yPts);

			// Spreads the observed coordinate range over size - 1 intervals; for x from -8 to 8
			// and 160 columns the step is 16 / 159, about 0.1006.
			double stepSizeX = extr.Range / (sizeX - 1);
			double stepSizeY = extr1.Range / (sizeY - 1);

			sag = new double[sizeX, sizeY];

			for (int i = 0; i < xPts.Count; i++)
			{
				// Each point is snapped to the nearest cell: x = 8 gives column 159 in the
				// example, and rows count down from the largest y, so row 0 is the top. Cells with
				// no point stay 0, and a later point in the same cell overwrites an earlier one.
				int horzLoc = (int)Math.Round((xPts[i] - extr.Min) / stepSizeX);
				int vertLoc = (int)Math.Round((extr1.Max - yPts[i]) / stepSizeY);
				sag[horzLoc, vertLoc] = zPts[i];
			}

			profile = new clsPoint2D[sizeX];
			for (int i = 0; i < sizeX; i++)
			{
				// The profile row index is the second integer of the third header line; each
				// column's x position is rebuilt from the minimum and the step.
				profile[i] = new clsPoint2D(extr.Min + i * stepSizeX, sag[i, vertWidth]);
			}
		}

		public double[,] Sag
		{
			get { return sag; }
			set { sag = value; }
		}

		public clsPoint2D[] Profile
		{
			get { return profile; }
			set { profile = value; }
		}
	}
}
