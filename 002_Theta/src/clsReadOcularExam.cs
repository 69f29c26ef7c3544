using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Theta
{
	/// <summary>
	/// Reads one corneal topography exam from a topographer's export file and holds it as a
	/// clsTopoExam (AnteriorCornea) with the device keratometry, the patient and the exam details.
	/// The format is worked out from the file name and content:
	/// a Medmont .mxf (one or more exams; examIndex picks one),
	/// a Pentacam *_ELE_MAPMATRIX.CSV elevation matrix,
	/// an Oculus Cornea_F.OD / Cornea_F.OS export with its companion files (Patient.txt, Export.csv,
	/// CURVAT.OD/OS, PUPIL.OD/OS, CENTER.OD/OS) in the same folder; any file of the set loads the set.
	/// Sag is in mm, 0 at the apex and negative towards the periphery; missing points hold NoData.
	/// A file that can't be read throws an exception whose Message says why.
	/// </summary>
	public class clsReadOcularExam
	{
		#region Constructors
		public clsReadOcularExam(string filename, int examIndex)
			: this(filename, examIndex, false)
		{
		}

		/// <summary>
		/// decimalComma: the Pentacam and Oculus text exports write numbers with a decimal comma
		/// (the .mxf always uses a period).
		/// </summary>
		public clsReadOcularExam(string filename, int examIndex, bool decimalComma)
		{
			if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
				throw new Exception(string.Format("Topography file not found: {0}", filename));

			numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			if (decimalComma)
				numberFormat.NumberDecimalSeparator = ",";
			string name = Path.GetFileName(filename);

			if (name.EndsWith("_ELE_MAPMATRIX.CSV", StringComparison.OrdinalIgnoreCase))
				ReadPentacam(filename);
			else if (IsOculusFile(name))
				ReadOculus(filename);
			else if (IsMedmontFile(filename))
				ReadMedmont(filename, examIndex);
			else
				throw new Exception(string.Format("{0} is not a topography exam that can be read here " +
					"(Medmont .mxf, Pentacam *_ELE_MAPMATRIX.CSV or Oculus Cornea_F.OD/OS).", name));
		}
		#endregion

		#region Properties
		public clsTopoExam AnteriorCornea
		{
			get { return anteriorCornea; }
		}

		/// <summary>
		/// The device's Sim-K, or null when the file has none (the caller then fits one).
		/// </summary>
		public clsKeratometry AnteriorKeratometry
		{
			get { return anteriorKeratometry; }
			set { anteriorKeratometry = value; }
		}

		public clsExamInfo ExamInfo
		{
			get { return examInfo; }
		}

		public clsPatientInfo PatientInfo
		{
			get { return patientInfo; }
		}

		/// <summary>
		/// The colour scale of the device that wrote the exam.
		/// </summary>
		public ColorTableName ColorTablename
		{
			get { return colorTablename; }
		}
		#endregion

		#region Member functions
		/// <summary>
		/// Number of exams in a Medmont .mxf file; 0 when the file can't be read as one (the
		/// constructor then says why).
		/// </summary>
		public static int NumberOfMedmontExams(string filename)
		{
			try
			{
				int count = 0;
				foreach (string line in File.ReadAllLines(filename))
					if (line.Trim().Equals("[Exam]", StringComparison.OrdinalIgnoreCase))
						count++;
				return count;
			}
			catch (IOException)
			{
				return 0;
			}
			catch (UnauthorizedAccessException)
			{
				return 0;
			}
		}

		private static bool IsMedmontFile(string filename)
		{
			return filename.EndsWith(".mxf", StringComparison.OrdinalIgnoreCase) || NumberOfMedmontExams(filename) > 0;
		}

		private static bool IsOculusFile(string name)
		{
			string upper = name.ToUpperInvariant();
			foreach (string companion in oculusFiles)
				if (upper == companion.ToUpperInvariant())
					return true;
			return false;
		}

		/// <summary>
		/// Medmont .mxf: INI-like text, numbers with a period. A [Patient] section (FirstName,
		/// LastName, ID, DOB) and one [Exam] section per exam (Eye, Date, Meridians, optional
		/// Keratometry = steepK;axis;flatK;axis and Prescription = sphere;cylinder;axis, then one
		/// Ring = radius;sag_0;...;sag_(M-1) line per ring, meridian m at m*360/M degrees).
		/// </summary>
		private void ReadMedmont(string filename, int examIndex)
		{
			string name = Path.GetFileName(filename);
			string[] lines = File.ReadAllLines(filename);
			NumberFormatInfo period = CultureInfo.InvariantCulture.NumberFormat;
			Dictionary<string, string> patient = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> exam = null;
			List<string> ringLines = new List<string>();
			List<int> ringLineNumbers = new List<int>();
			int examCount = 0;
			string section = "";

			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n].Trim();
				if (line.Length == 0)
					continue;
				if (line.StartsWith("["))
				{
					section = line.ToLowerInvariant();
					if (section == "[exam]")
					{
						if (examCount == examIndex)
							exam = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						examCount++;
					}
					continue;
				}
				int eq = line.IndexOf('=');
				if (eq < 0)
					continue;
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				if (section == "[patient]")
					patient[key] = value;
				else if (section == "[exam]" && examCount - 1 == examIndex)
				{
					if (key.Equals("Ring", StringComparison.OrdinalIgnoreCase))
					{
						ringLines.Add(value);
						ringLineNumbers.Add(n + 1);
					}
					else
						exam[key] = value;
				}
			}

			if (examCount == 0)
				throw new Exception(string.Format("{0} is not a Medmont exam file: it holds no [Exam] section.", name));
			if (exam == null)
				throw new Exception(string.Format("{0} holds {1} exam(s); exam {2} does not exist.", name, examCount, examIndex + 1));
			if (ringLines.Count == 0)
				throw new Exception(string.Format("{0}, exam {1}: no Ring lines (no topography data).", name, examIndex + 1));

			patientInfo = ReadPatient(patient, "FirstName", "LastName", "ID", "DOB");
			examInfo = new clsExamInfo(ParseEye(Value(exam, "Eye")), ParseDate(Value(exam, "Date")));

			string kText = Value(exam, "Keratometry");
			if (kText != "")
			{
				double[] k = ParseNumbers(kText, 4, name, period);
				anteriorKeratometry = new clsKeratometry(k[0], k[1], k[2], k[3]);
			}
			string rxText = Value(exam, "Prescription");
			if (rxText != "")
			{
				double[] rx = ParseNumbers(rxText, 3, name, period);
				examInfo.DevicePrescription = new clsPrescription(rx[0], rx[1], rx[2]);
			}

			int merid;
			if (!int.TryParse(Value(exam, "Meridians"), NumberStyles.Integer, CultureInfo.InvariantCulture, out merid) || merid < 1)
				throw new Exception(string.Format("{0}, exam {1}: Meridians is missing or not a positive whole number.", name, examIndex + 1));

			double[] radii;
			double[,] sag;
			ReadRings(ringLines, ringLineNumbers, merid, name, period, out radii, out sag);
			anteriorCornea = BuildPolarExam(radii, sag, null, TopoType.Medmont);
			colorTablename = ColorTableName.Medmont;
		}

		/// <summary>
		/// Pentacam *_ELE_MAPMATRIX.CSV: ';'-separated text. Header lines "key;value" (Last Name,
		/// First Name, Patient ID, Date of Birth, Exam Eye, Exam Date, Exam Time), then the matrix:
		/// a line that starts with ';' and gives the x of each column (mm), then one line per row
		/// with its y (mm) and the elevation (mm) of each column; an empty cell has no data.
		/// </summary>
		private void ReadPentacam(string filename)
		{
			string name = Path.GetFileName(filename);
			string[] lines = File.ReadAllLines(filename);
			Dictionary<string, string> header = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			int n = 0;
			for (; n < lines.Length; n++)
			{
				if (lines[n].StartsWith(";"))
					break;
				string[] words = lines[n].Split(';');
				if (words.Length >= 2)
					header[words[0].Trim()] = words[1].Trim();
			}
			if (n == lines.Length)
				throw new Exception(string.Format("{0} holds no elevation matrix (no line of column positions starting with ';').", name));

			string[] xWords = lines[n].Split(';');
			List<double> x = new List<double>();
			for (int i = 1; i < xWords.Length; i++)
				if (xWords[i].Trim() != "")
					x.Add(ParseNumber(xWords[i], name, n + 1, numberFormat));
			int columns = x.Count;

			List<clsPoint2D> coords = new List<clsPoint2D>();
			List<double> sag = new List<double>();
			int rows = 0;
			for (n = n + 1; n < lines.Length; n++)
			{
				if (lines[n].Trim() == "")
					continue;
				string[] words = lines[n].Split(';');
				if (words.Length < columns + 1)
					throw new Exception(string.Format("{0} line {1}: {2} values where the matrix has {3} columns.", name, n + 1, words.Length - 1, columns));
				double y = ParseNumber(words[0], name, n + 1, numberFormat);
				for (int i = 0; i < columns; i++)
				{
					coords.Add(new clsPoint2D(x[i], y));
					sag.Add(words[i + 1].Trim() == "" ? noData : ParseNumber(words[i + 1], name, n + 1, numberFormat));
				}
				rows++;
			}
			if (rows < 3 || columns < 3)
				throw new Exception(string.Format("{0}: the elevation matrix is {1} x {2}; at least 3 x 3 is needed.", name, columns, rows));

			patientInfo = ReadPatient(header, "First Name", "Last Name", "Patient ID", "Date of Birth");
			string date = Value(header, "Exam Date");
			if (Value(header, "Exam Time") != "")
				date += " " + Value(header, "Exam Time");
			examInfo = new clsExamInfo(ParseEye(Value(header, "Exam Eye")), ParseDate(date));

			anteriorCornea = new clsTopoExam(coords.ToArray(), columns, rows, noData, TopoType.Pentacam);
			anteriorCornea.Sag = sag.ToArray();
			anteriorCornea.AxialPower = GridAxialPower(anteriorCornea.Coord, anteriorCornea.Sag, columns, rows);
			colorTablename = ColorTableName.Oculus;
		}

		/// <summary>
		/// Oculus set: Cornea_F.OD/.OS holds one ';'-separated line per ring, "radius;sag_0;...;
		/// sag_(M-1)" (mm; meridian m at m*360/M degrees; empty cell = no data); the extension gives
		/// the eye. Beside it: Patient.txt ("key=value": FirstName, LastName, ID, DOB), Export.csv
		/// ("key;value": ExamDate, K1, K1Axis, K2, K2Axis) and CURVAT.OD/.OS (the Cornea_F layout
		/// holding the axial radius of curvature in mm). PUPIL and CENTER are not needed here.
		/// </summary>
		private void ReadOculus(string filename)
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(filename));
			string name = Path.GetFileName(filename);
			string ext = Path.GetExtension(name).ToUpperInvariant();
			string corneaFile = null;
			if (ext == ".OD" || ext == ".OS")
				corneaFile = Path.Combine(folder, "Cornea_F" + ext);
			if (corneaFile == null || !File.Exists(corneaFile))
			{
				// Patient.txt or Export.csv: take the newest Cornea_F file beside it.
				corneaFile = null;
				foreach (string candidate in new string[] { "Cornea_F.OD", "Cornea_F.OS" })
				{
					string path = Path.Combine(folder, candidate);
					if (File.Exists(path) && (corneaFile == null || File.GetLastWriteTime(path) > File.GetLastWriteTime(corneaFile)))
						corneaFile = path;
				}
			}
			if (corneaFile == null)
				throw new Exception(string.Format("{0} is part of an Oculus export, but no Cornea_F.OD or Cornea_F.OS is beside it.", name));
			string eyeExt = Path.GetExtension(corneaFile).ToUpperInvariant();

			double[] radii;
			double[,] sag;
			ReadOculusRings(corneaFile, out radii, out sag);

			double[] axialPower = null;
			string curvatFile = Path.Combine(folder, "CURVAT" + eyeExt);
			if (File.Exists(curvatFile))
			{
				double[] curvRadii;
				double[,] curv;
				ReadOculusRings(curvatFile, out curvRadii, out curv);
				if (curv.GetLength(0) != sag.GetLength(0) || curv.GetLength(1) != sag.GetLength(1))
					throw new Exception(string.Format("{0} does not have the rings and meridians of {1}.", Path.GetFileName(curvatFile), Path.GetFileName(corneaFile)));
				axialPower = new double[curv.Length];
				int merid = curv.GetLength(1);
				for (int r = 0; r < curv.GetLength(0); r++)
					for (int m = 0; m < merid; m++)
						axialPower[r * merid + m] = (curv[r, m] == noData || curv[r, m] <= 0) ? 0 : keratometricConstant / curv[r, m];
			}

			Dictionary<string, string> patient = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string patientFile = Path.Combine(folder, "Patient.txt");
			if (File.Exists(patientFile))
				foreach (string line in File.ReadAllLines(patientFile))
				{
					int eq = line.IndexOf('=');
					if (eq > 0)
						patient[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			patientInfo = ReadPatient(patient, "FirstName", "LastName", "ID", "DOB");

			Dictionary<string, string> export = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			string exportFile = Path.Combine(folder, "Export.csv");
			if (File.Exists(exportFile))
				foreach (string line in File.ReadAllLines(exportFile))
				{
					string[] words = line.Split(';');
					if (words.Length >= 2)
						export[words[0].Trim()] = words[1].Trim();
				}
			DateTime examDate = Value(export, "ExamDate") != "" ? ParseDate(Value(export, "ExamDate")) : File.GetLastWriteTime(corneaFile);
			examInfo = new clsExamInfo(eyeExt == ".OD" ? eyeType.OD : eyeType.OS, examDate);
			if (Value(export, "K1") != "" && Value(export, "K2") != "")
			{
				string[] keys = { "K1", "K1Axis", "K2", "K2Axis" };
				double[] k = new double[4];
				for (int i = 0; i < 4; i++)
					k[i] = ParseNumber(Value(export, keys[i]), "Export.csv", 0, numberFormat);
				anteriorKeratometry = new clsKeratometry(k[0], k[1], k[2], k[3]);
			}

			anteriorCornea = BuildPolarExam(radii, sag, axialPower, TopoType.Oculus);
			colorTablename = ColorTableName.Oculus;
		}

		private void ReadOculusRings(string filename, out double[] radii, out double[,] values)
		{
			List<string> rows = new List<string>();
			List<int> rowNumbers = new List<int>();
			string[] lines = File.ReadAllLines(filename);
			for (int n = 0; n < lines.Length; n++)
				if (lines[n].Trim() != "")
				{
					rows.Add(lines[n]);
					rowNumbers.Add(n + 1);
				}
			string name = Path.GetFileName(filename);
			if (rows.Count == 0)
				throw new Exception(string.Format("{0} is empty.", name));
			int merid = rows[0].Split(';').Length - 1;
			if (merid < 1)
				throw new Exception(string.Format("{0} line {1}: expected radius;value;value;... separated by ';'.", name, rowNumbers[0]));
			ReadRings(rows, rowNumbers, merid, name, numberFormat, out radii, out values);
		}

		/// <summary>
		/// Parses ring rows "radius;v_0;...;v_(merid-1)"; an empty cell becomes noData. Radii must
		/// increase.
		/// </summary>
		private void ReadRings(List<string> rows, List<int> rowNumbers, int merid, string name, NumberFormatInfo format,
			out double[] radii, out double[,] values)
		{
			radii = new double[rows.Count];
			values = new double[rows.Count, merid];
			for (int r = 0; r < rows.Count; r++)
			{
				string[] words = rows[r].Split(';');
				if (words.Length != merid + 1)
					throw new Exception(string.Format("{0} line {1}: {2} values where {3} meridians are expected.", name, rowNumbers[r], words.Length - 1, merid));
				radii[r] = ParseNumber(words[0], name, rowNumbers[r], format);
				if (r > 0 && radii[r] <= radii[r - 1])
					throw new Exception(string.Format("{0} line {1}: ring radius {2} does not increase.", name, rowNumbers[r], words[0].Trim()));
				for (int m = 0; m < merid; m++)
					values[r, m] = words[m + 1].Trim() == "" ? noData : ParseNumber(words[m + 1], name, rowNumbers[r], format);
			}
		}

		/// <summary>
		/// Polar exam, ring-major (index = ring * merid + m), meridian m at m * 2π / merid. When
		/// axialPower is null it is worked out from the sag.
		/// </summary>
		private clsTopoExam BuildPolarExam(double[] radii, double[,] sag, double[] axialPower, TopoType type)
		{
			int rings = radii.Length;
			int merid = sag.GetLength(1);
			clsPolarPoint2D[] polar = new clsPolarPoint2D[rings * merid];
			double[] sagArray = new double[rings * merid];
			for (int r = 0; r < rings; r++)
				for (int m = 0; m < merid; m++)
				{
					polar[r * merid + m] = new clsPolarPoint2D(radii[r], m * 2 * Math.PI / merid);
					sagArray[r * merid + m] = sag[r, m];
				}
			clsTopoExam exam = new clsTopoExam(polar, rings, merid, noData, type);
			exam.Sag = sagArray;
			exam.AxialPower = axialPower ?? PolarAxialPower(radii, sag);
			return exam;
		}

		/// <summary>
		/// Axial power (D) = 337.5 / axial radius, where the axial radius r·sqrt(1 + z'²)/|z'| is the
		/// distance along the surface normal to the optical axis; z' is the radial slope of the sag
		/// along each meridian (apex z(0) = 0 included). 0 where there is no data.
		/// </summary>
		private double[] PolarAxialPower(double[] radii, double[,] sag)
		{
			int rings = radii.Length;
			int merid = sag.GetLength(1);
			double[] power = new double[rings * merid];
			for (int m = 0; m < merid; m++)
			{
				List<double> r = new List<double>();
				List<double> z = new List<double>();
				List<int> ring = new List<int>();
				if (radii[0] > 0)
				{
					r.Add(0);
					z.Add(0);
					ring.Add(-1);
				}
				for (int i = 0; i < rings; i++)
					if (sag[i, m] != noData)
					{
						r.Add(radii[i]);
						z.Add(sag[i, m]);
						ring.Add(i);
					}
				for (int j = 0; j < r.Count; j++)
				{
					double slope, second;
					if (ring[j] >= 0 && r[j] > 0 && Derivatives(r, z, j, out slope, out second))
						power[ring[j] * merid + m] = AxialPowerFromSlope(r[j], slope);
				}
				// A ring at r = 0 takes the power of the next ring out.
				for (int i = 0; i + 1 < rings; i++)
					if (radii[i] <= 0)
						power[i * merid + m] = power[(i + 1) * merid + m];
			}
			return power;
		}

		/// <summary>
		/// Axial power on a grid: radial slope z' = (x·∂z/∂x + y·∂z/∂y) / r from the derivatives
		/// along the row and the column; at r = 0 from the Laplacian (axial radius = -2 / ∇²z).
		/// </summary>
		private double[] GridAxialPower(clsPoint2D[] coord, double[] sag, int columns, int rows)
		{
			double[] power = new double[sag.Length];
			for (int j = 0; j < rows; j++)
				for (int i = 0; i < columns; i++)
				{
					int n = j * columns + i;
					if (sag[n] == noData)
						continue;
					double zx, zy, zxx, zyy;
					if (!GridDerivatives(coord, sag, i, j, columns, rows, true, out zx, out zxx) ||
						!GridDerivatives(coord, sag, i, j, columns, rows, false, out zy, out zyy))
						continue;
					double x = coord[n].X, y = coord[n].Y;
					double r = Math.Sqrt(x * x + y * y);
					if (r < 1e-9)
					{
						double laplacian = zxx + zyy;
						if (laplacian < 0)
							power[n] = -keratometricConstant * laplacian / 2;
					}
					else
						power[n] = AxialPowerFromSlope(r, (x * zx + y * zy) / r);
				}
			return power;
		}

		/// <summary>
		/// First and second derivative of the sag at grid point (i, j) along its row (alongX) or
		/// column, from the run of points with data around it.
		/// </summary>
		private bool GridDerivatives(clsPoint2D[] coord, double[] sag, int i, int j, int columns, int rows, bool alongX,
			out double first, out double second)
		{
			int count = alongX ? columns : rows;
			int pos = alongX ? i : j;
			Func<int, int> index = p => alongX ? j * columns + p : p * columns + i;
			int lo = pos, hi = pos;
			while (lo - 1 >= 0 && sag[index(lo - 1)] != noData && pos - lo < 2)
				lo--;
			while (hi + 1 < count && sag[index(hi + 1)] != noData && hi - pos < 2)
				hi++;
			List<double> t = new List<double>();
			List<double> z = new List<double>();
			for (int p = lo; p <= hi; p++)
			{
				t.Add(alongX ? coord[index(p)].X : coord[index(p)].Y);
				z.Add(sag[index(p)]);
			}
			return Derivatives(t, z, pos - lo, out first, out second);
		}

		/// <summary>
		/// First and second derivative at point k of the polynomial through up to five neighbouring
		/// points (centred on k where the data allow); false with fewer than three points.
		/// </summary>
		private static bool Derivatives(List<double> x, List<double> y, int k, out double first, out double second)
		{
			first = second = 0;
			int size = Math.Min(5, x.Count);
			if (size < 3)
				return false;
			int start = Math.Min(Math.Max(k - size / 2, 0), x.Count - size);
			double t = x[k];
			for (int a = start; a < start + size; a++)
			{
				double denominator = 1;
				for (int l = start; l < start + size; l++)
					if (l != a)
						denominator *= x[a] - x[l];
				double d1 = 0, d2 = 0;
				for (int b = start; b < start + size; b++)
				{
					if (b == a)
						continue;
					double product = 1;
					for (int l = start; l < start + size; l++)
						if (l != a && l != b)
							product *= t - x[l];
					d1 += product;
					for (int c = start; c < start + size; c++)
					{
						if (c == a || c == b)
							continue;
						double product2 = 1;
						for (int l = start; l < start + size; l++)
							if (l != a && l != b && l != c)
								product2 *= t - x[l];
						d2 += product2;
					}
				}
				first += y[a] * d1 / denominator;
				second += y[a] * d2 / denominator;
			}
			return true;
		}

		private static double AxialPowerFromSlope(double r, double slope)
		{
			if (slope == 0)
				return 0;
			double axialRadius = r * Math.Sqrt(1 + slope * slope) / Math.Abs(slope);
			return keratometricConstant / axialRadius;
		}

		private static clsPatientInfo ReadPatient(Dictionary<string, string> values, string firstKey, string lastKey, string idKey, string dobKey)
		{
			clsPatientInfo info = new clsPatientInfo();
			info.FirstName = Value(values, firstKey);
			info.LastName = Value(values, lastKey);
			info.IDNum = Value(values, idKey);
			string dob = Value(values, dobKey);
			DateTime date;
			if (TryParseDate(dob, out date))
				info.DOB = date;
			else
				info.DOBWeak = dob;
			return info;
		}

		private static string Value(Dictionary<string, string> values, string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : "";
		}

		/// <summary>
		/// OD / Right / R and OS / Left / L; anything else is Unknown.
		/// </summary>
		private static eyeType ParseEye(string text)
		{
			switch (text.Trim().ToUpperInvariant())
			{
				case "OD": case "RIGHT": case "R": return eyeType.OD;
				case "OS": case "LEFT": case "L": return eyeType.OS;
				case "OU": return eyeType.OU;
				default: return eyeType.Unknown;
			}
		}

		/// <summary>
		/// Dates are written yyyy-MM-dd, optionally followed by HH:mm or HH:mm:ss.
		/// </summary>
		private static bool TryParseDate(string text, out DateTime date)
		{
			string[] formats = { "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss" };
			return DateTime.TryParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
		}

		private static DateTime ParseDate(string text)
		{
			DateTime date;
			TryParseDate(text, out date);
			return date;
		}

		private static double ParseNumber(string text, string name, int lineNumber, NumberFormatInfo format)
		{
			double value;
			if (!double.TryParse(text.Trim(), NumberStyles.Float, format, out value))
				throw new Exception(string.Format("{0}{1}: \"{2}\" is not a number (numbers are read with a decimal {3}; see the Radix preference).",
					name, lineNumber > 0 ? " line " + lineNumber : "", text.Trim(), format.NumberDecimalSeparator == "," ? "comma" : "point"));
			return value;
		}

		private static double[] ParseNumbers(string text, int count, string name, NumberFormatInfo format)
		{
			string[] words = text.Split(';');
			if (words.Length != count)
				throw new Exception(string.Format("{0}: \"{1}\" should hold {2} numbers separated by ';'.", name, text, count));
			double[] values = new double[count];
			for (int i = 0; i < count; i++)
				values[i] = ParseNumber(words[i], name, 0, format);
			return values;
		}
		#endregion

		#region Data member
		/// <summary>
		/// Keratometric index 1.3375: power (D) = 337.5 / radius (mm).
		/// </summary>
		private const double keratometricConstant = 337.5;
		private static readonly string[] oculusFiles = { "Cornea_F.OD", "Cornea_F.OS", "Patient.txt", "PUPIL.OD", "PUPIL.OS",
			"CENTER.OD", "CENTER.OS", "CURVAT.OD", "CURVAT.OS", "Export.csv" };
		private readonly double noData = -9999.0;
		private NumberFormatInfo numberFormat;
		private clsTopoExam anteriorCornea;
		private clsKeratometry anteriorKeratometry;
		private clsExamInfo examInfo;
		private clsPatientInfo patientInfo;
		private ColorTableName colorTablename;
		#endregion
	}
}
