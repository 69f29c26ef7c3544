/*
 * Holds free-text order details as plain string properties: the practitioner's name, clinic,
 * address lines, contact numbers and two certification strings, the laboratory with its account
 * and contact, and the patient's name, reference and eye. Each property reads or writes one field,
 * and nothing validates, trims or links the values.
 */
namespace CallaNia
{
   public class clsClinicInfo
   {
      #region Member variables

      /// <summary>
      /// Every field starts as null because the constructor assigns nothing, so readers must allow
      /// for null as well as empty text.
      /// </summary>
      string title;
      string firstName;
      string middleName;
      string lastName;
      string clinicName;
      string address1;
      string address2;
      string address3;
      string crtCertification;
      string rg4Certification;
      string phoneNumber;
      string faxNumber;
      string email;

      string laboratory;
      string laboratoryAccount;
      string laboratoryContact;

      string patientName;
      string patientReference;
      /// <summary>
      /// Stored exactly as given; no fixed set of eye values is enforced.
      /// </summary>
      string patientEye;

      #endregion

      #region Construction and destruction

      /// <summary>
      /// Leaves every field null; callers fill in the properties one by one.
      /// </summary>
      public clsClinicInfo()
      {

      }

      #endregion

      #region Methods  

      #endregion

      #region Properties

      public string PatientName
      {
         get { return patientName; }
         set{ patientName = value;}
      }
      public string PatientReference
      {
         get { return patientReference; }
         set { patientReference = value; }
      }
      public string PatientEye
      {
         get { return patientEye; }
         set { patientEye = value; }
      }

      public string LaboratoryAccount
      {
         get { return laboratoryAccount; }
         set { laboratoryAccount = value; }
      }

      public string LaboratoryContact
      {
         get { return laboratoryContact; }
         set { laboratoryContact = value; }
      }

      public string Laboratory
      {
         get { return laboratory; }
         set { laboratory = value; }
      }

      public string Title
      {
         get { return title; }
         set { title = value; }
      }

      public string FirstName
      {
         get { return firstName; }
         set { firstName = value; }
      }

      public string MiddleName
      {
         get { return middleName; }
         set { middleName = value; }
      }


      public string LastName
      {
         get { return lastName; }
         set { lastName = value; }
      }


      public string ClinicName
      {
         get { return clinicName; }
         set { clinicName = value; }
      }


      public string Address1
      {
         get { return address1; }
         set { address1 = value; }
      }

      public string Address2
      {
         get { return address2; }
         set { address2 = value; }
      }

      public string Address3
      {
         get { return address3; }
         set { address3 = value; }
      }

      public string PhoneNumber
      {
         get { return phoneNumber; }
         set { phoneNumber = value; }
      }

      public string FaxNumber
      {
         get { return faxNumber; }
         set { faxNumber = value; }
      }

      public string Email
      {
         get { return email; }
         set { email = value; }
      }
      /// <summary>
      /// Kept apart from CRTCertification; the two are independent strings, and neither is
      /// required.
      /// </summary>
      public string RG4Certification
      {
         get
         {
            return rg4Certification;
         }
         set
         {
            rg4Certification = value;
         }
      }
      public string CRTCertification
      {
         get
         {
            return crtCertification;
         }
         set
         {
            crtCertification = value;
         }
      }
      
      #endregion


   }
}
