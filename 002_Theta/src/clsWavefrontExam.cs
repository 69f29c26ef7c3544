/*
 * Bundles one wavefront exam: the patient details, exam details and Zernike fit passed to the
 * constructor are kept by reference and exposed read-only.
 */
namespace Theta
{
	public class clsWavefrontExam
	{
		private clsPatientInfo patientInfo;
		private clsExamInfo examInfo;
		private clsZernike zernikeFit;

		public clsWavefrontExam(clsPatientInfo patInfo, clsExamInfo examInfo, clsZernike zfit)
		{
			this.patientInfo = patInfo;
			this.examInfo = examInfo;
			this.zernikeFit = zfit;
		}

		public clsPatientInfo PatientInfo
		{
			get { return patientInfo; }
		}

		public clsExamInfo ExamInfo
		{
			get { return examInfo; }
		}

		public clsZernike ZernikeFit
		{
			get { return zernikeFit; }
		}
	}
}
