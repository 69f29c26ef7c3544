using System;
using System.Collections.Generic;
using System.IO;
using Theta;
using Xunit;

namespace Theta.Tests
{
	/// <summary>
	/// Job 4, exam import: clsReadOcularExam on the samples in Data/ (written by Data/make_samples.py
	/// from conic and biconic surfaces of known apex radius R and asphericity Q). The apex radius is
	/// measured back from the imported sag; axial power is checked against 337.5 / sqrt(R² - Q r²),
	/// the axial radius of a conic at height r.
	/// </summary>
	public class ReadOcularExamTests
	{
		static string Sample(string path)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", path);
		}

		/// <summary>
		/// Apex radius along the x (alongX) or y axis: least-squares fit of z = a0 + a1 r² + a2 r⁴ + a3 r⁶
		/// to the sag points on that axis with r ≤ 2 mm; R = -1 / (2 a1).
		/// </summary>
		static double ApexRadius(clsTopoExam exam, bool alongX)
		{
			var points = new List<clsPoint2D>();
			for (int n = 0; n < exam.Sag.Length; n++)
			{
				double x = exam.Coord[n].X, y = exam.Coord[n].Y;
				double along = alongX ? x : y, across = alongX ? y : x;
				if (Math.Abs(across) > 1e-9 || Math.Abs(along) > 2.00001 || exam.Sag[n] == exam.NoData)
					continue;
				points.Add(new clsPoint2D(along, exam.Sag[n]));
			}
			return -1 / (2 * new clsPolynomialFit(points.ToArray(), 6, polynomialFitType.even).A[1]);
		}

		static double AxialPowerAt(clsTopoExam exam, double x, double y)
		{
			for (int n = 0; n < exam.Coord.Length; n++)
				if (Math.Abs(exam.Coord[n].X - x) < 1e-6 && Math.Abs(exam.Coord[n].Y - y) < 1e-6)
					return exam.AxialPower[n];
			throw new InvalidOperationException("no point there");
		}

		[Fact]
		public void MedmontFileWithTwoExams()
		{
			string file = Sample("Medmont/sample.mxf");
			Assert.Equal(2, clsReadOcularExam.NumberOfMedmontExams(file));

			// Exam 1: right eye, toric: R 7.8 mm along x (flat, 43.27 D at 180), 7.6 mm along y.
			clsReadOcularExam first = new clsReadOcularExam(file, 0);
			Assert.Equal(eyeType.OD, first.ExamInfo.Eye);
			Assert.Equal("Ann Ring", first.PatientInfo.FirstName + " " + first.PatientInfo.LastName);
			Assert.Equal("MM-0001", first.PatientInfo.IDNum);
			Assert.Equal(new DateTime(1985, 6, 15), first.PatientInfo.DOB);
			Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), first.ExamInfo.ExamDate);
			Assert.Equal(TopoType.Medmont, first.AnteriorCornea.Type);
			Assert.Equal(TopoCoorType.polar, first.AnteriorCornea.CoorType);
			Assert.Equal(24 * 36, first.AnteriorCornea.Sag.Length);
			Assert.Equal(7.8, ApexRadius(first.AnteriorCornea, true), 2);
			Assert.Equal(7.6, ApexRadius(first.AnteriorCornea, false), 2);
			Assert.Equal(43.27, first.AnteriorKeratometry.FlatK, 2);
			Assert.Equal(180, first.AnteriorKeratometry.FlatKAxis);
			Assert.Equal(44.41, first.AnteriorKeratometry.SteepK, 2);
			Assert.Equal(90, first.AnteriorKeratometry.SteepKAxis);
			Assert.NotNull(first.ExamInfo.DevicePrescription);

			// Exam 2: left eye, conic R 7.5 mm, Q -0.2, no keratometry or prescription in the file;
			// axial power worked out from the sag.
			clsReadOcularExam second = new clsReadOcularExam(file, 1);
			Assert.Equal(eyeType.OS, second.ExamInfo.Eye);
			Assert.Equal(7.5, ApexRadius(second.AnteriorCornea, true), 2);
			Assert.Null(second.AnteriorKeratometry);
			Assert.Null(second.ExamInfo.DevicePrescription);
			Assert.InRange(AxialPowerAt(second.AnteriorCornea, 3, 0), 337.5 / Math.Sqrt(7.5 * 7.5 + 0.2 * 9) - 0.05, 337.5 / Math.Sqrt(7.5 * 7.5 + 0.2 * 9) + 0.05);
		}

		[Fact]
		public void PentacamElevationMatrixWithDecimalComma()
		{
			// Left eye, conic R 7.6 mm, Q -0.25 on a 27 x 27 grid, 0.5 mm apart; no data beyond r = 6.5.
			clsReadOcularExam exam = new clsReadOcularExam(Sample("Pentacam/GRID_BERT_OS_20240220_ELE_MAPMATRIX.CSV"), 0, true);
			Assert.Equal(eyeType.OS, exam.ExamInfo.Eye);
			Assert.Equal("Bert Grid", exam.PatientInfo.FirstName + " " + exam.PatientInfo.LastName);
			Assert.Equal(new DateTime(2024, 2, 20, 14, 5, 0), exam.ExamInfo.ExamDate);
			Assert.Equal(TopoType.Pentacam, exam.AnteriorCornea.Type);
			Assert.Equal(TopoCoorType.cartesian, exam.AnteriorCornea.CoorType);
			Assert.Equal(27, exam.AnteriorCornea.Columns);
			Assert.Equal(27, exam.AnteriorCornea.Rows);
			Assert.Equal(exam.AnteriorCornea.NoData, exam.AnteriorCornea.Sag[0]);
			Assert.Equal(7.6, ApexRadius(exam.AnteriorCornea, true), 2);
			Assert.Equal(7.6, ApexRadius(exam.AnteriorCornea, false), 2);
			Assert.Null(exam.AnteriorKeratometry);
			Assert.InRange(AxialPowerAt(exam.AnteriorCornea, 0, 0), 337.5 / 7.6 - 0.05, 337.5 / 7.6 + 0.05);
			Assert.InRange(AxialPowerAt(exam.AnteriorCornea, 0, -3), 337.5 / Math.Sqrt(7.6 * 7.6 + 0.25 * 9) - 0.05, 337.5 / Math.Sqrt(7.6 * 7.6 + 0.25 * 9) + 0.05);
		}

		[Theory]
		[InlineData("Cornea_F.OD")]
		[InlineData("Patient.txt")]
		public void OculusSetFromAnyOfItsFiles(string given)
		{
			// Right eye, conic R 8.0 mm, Q -0.2; CURVAT.OD holds the axial radius sqrt(64 + 0.2 r²).
			clsReadOcularExam exam = new clsReadOcularExam(Sample("Oculus/" + given), 0, false);
			Assert.Equal(eyeType.OD, exam.ExamInfo.Eye);
			Assert.Equal("Cora Placido", exam.PatientInfo.FirstName + " " + exam.PatientInfo.LastName);
			Assert.Equal(1, exam.PatientInfo.DOB.Year);
			Assert.Equal("15/06/1985", exam.PatientInfo.DOBWeak);
			Assert.Equal(TopoType.Oculus, exam.AnteriorCornea.Type);
			Assert.Equal(8.0, ApexRadius(exam.AnteriorCornea, true), 2);
			Assert.Equal(42.19, exam.AnteriorKeratometry.FlatK, 2);
			Assert.Equal(337.5 / Math.Sqrt(64 + 0.2 * 9), AxialPowerAt(exam.AnteriorCornea, 3, 0), 3);
		}

		[Fact]
		public void UnreadableFilesThrowWithTheReason()
		{
			string dir = Path.Combine(Path.GetTempPath(), "ReadOcularExamTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				string notes = Path.Combine(dir, "notes.txt");
				File.WriteAllText(notes, "not an exam\n");
				string patientOnly = Path.Combine(dir, "Patient.txt");
				File.WriteAllText(patientOnly, "LastName=Alone\n");
				string badRing = Path.Combine(dir, "bad.mxf");
				File.WriteAllText(badRing, "[Exam]\nEye=OD\nMeridians=2\nRing=0.5;-0.016;x\n");

				Assert.Contains("not found", Assert.Throws<Exception>(() => new clsReadOcularExam(Path.Combine(dir, "missing.mxf"), 0)).Message);
				Assert.Contains("notes.txt is not a topography exam", Assert.Throws<Exception>(() => new clsReadOcularExam(notes, 0, false)).Message);
				Assert.Contains("no Cornea_F.OD or Cornea_F.OS", Assert.Throws<Exception>(() => new clsReadOcularExam(patientOnly, 0, false)).Message);
				Assert.Contains("bad.mxf line 4: \"x\" is not a number", Assert.Throws<Exception>(() => new clsReadOcularExam(badRing, 0)).Message);
				Assert.Contains("exam 3 does not exist", Assert.Throws<Exception>(() => new clsReadOcularExam(Sample("Medmont/sample.mxf"), 2)).Message);
				// A decimal-comma export read with the decimal point preference.
				Assert.Contains("is not a number (numbers are read with a decimal point",
					Assert.Throws<Exception>(() => new clsReadOcularExam(Sample("Pentacam/GRID_BERT_OS_20240220_ELE_MAPMATRIX.CSV"), 0, false)).Message);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
