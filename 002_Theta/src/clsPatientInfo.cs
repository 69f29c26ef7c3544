using System;

namespace Theta
{
	/// <summary>
	/// Patient details read from an exam file. DOB.Year == 1 means the date of birth is unknown;
	/// DOBWeak then holds the date text as the file wrote it (never null, "" when none).
	/// </summary>
	public class clsPatientInfo
	{
		private string firstName = "";
		private string lastName = "";
		private string idNum = "";
		private DateTime dob;
		private string dobWeak = "";

		public string FirstName
		{
			get { return firstName; }
			set { firstName = value ?? ""; }
		}

		public string LastName
		{
			get { return lastName; }
			set { lastName = value ?? ""; }
		}

		public string IDNum
		{
			get { return idNum; }
			set { idNum = value ?? ""; }
		}

		public DateTime DOB
		{
			get { return dob; }
			set { dob = value; }
		}

		public string DOBWeak
		{
			get { return dobWeak; }
			set { dobWeak = value ?? ""; }
		}
	}
}
