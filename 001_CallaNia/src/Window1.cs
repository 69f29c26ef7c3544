/*
 * Main window of a contact-lens fitting program: it prepares its folders and a settings file,
 * loads a corneal topography exam, asks for a prescription, computes one lens design and shows it
 * as a fluorescein image, with order and cart actions. The constructor fixes the program and data
 * paths, repairs CallaNia.xml by calling VerifyParagonXML until it passes, reads culture and
 * radix, sets the labels and starts CRTlog.txt, which UpdateLog later appends to. Window_Loaded
 * then runs first-launch setup, the clinic-info check, the local exam search into the Temp folder,
 * and HandleExam. HandleExam goes through GetPrescription and UpdateLenDesigns to
 * CreateCRTDesigns, which stores its result in lensDesigns[0] for the fluorescein and order
 * handlers. Most handlers reopen CallaNia.xml through clsXML rather than caching settings, while
 * the topoExam, rx, correction and hvid fields carry the current exam between them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using Theta;
using ThetaWPF;
using System.Resources;
using System.IO;
using System.Security.Principal;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Globalization;
using System.Xml;

namespace CallaNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window
    {
        #region Private Data Members
        /// <summary>
        /// Program install folder, chosen from the process bitness and ending in a backslash; it
        /// holds Laboratories.xml and the help PDFs, and it is the start folder of the Import
        /// dialog.
        /// </summary>
        string path;
        /// <summary>
        /// Shared data folder derived from userAppDataPath, holding CallaNia.xml, CRTlog.txt and
        /// the Temp exam folder; every file path is built by plain concatenation onto it, so it
        /// must end with a backslash.
        /// </summary>
        string appDataPath;
        /// <summary>
        /// Per-user application data folder from clsSpecialFolders; appDataPath is derived from it
        /// and it is also handed to the Preferences dialog.
        /// </summary>
        string userAppDataPath;
        /// <summary>
        /// Captured first in the constructor so CheckForLocalExam can accept only exam files
        /// written less than 10 seconds before this moment.
        /// </summary>
        DateTime launchTime;
        /// <summary>
        /// Culture used for every localized string and dialog; set by updateCulture from the
        /// Culture preference and replaced when the Preferences dialog returns OK.
        /// </summary>
        CultureInfo culture;
        /// <summary>
        /// Index into lensDesigns of the design handed to the order dialog; HandlePreferences sets
        /// it to 0 when DesignClass becomes "CRT" and to 3 for any other class.
        /// </summary>
        int currentFluorWin;
        /// <summary>
        /// Four slots; CreateCRTDesigns fills slot 0, FluoresceinButton_Click replaces slot 0 with
        /// the edited design, and Import clears all of them.
        /// </summary>
        clsPosteriorSurface[] lensDesigns;
        /// <summary>
        /// Full Temp paths of the files found by CheckForLocalExam, in the order GetFiles returned
        /// them.
        /// </summary>
        string[] tempFilenames;
        /// <summary>
        /// Current exam; null makes HandleExam and FluoresceinButton_Click do nothing and leaves
        /// the order dialog without an exam.
        /// </summary>
        clsReadOcularExam topoExam;
        /// <summary>
        /// Sphere of the accepted prescription, copied from rx.MinusSphere; it feeds the base curve
        /// and depth formulas and is reset to 0 on import.
        /// </summary>
        double correction;
        /// <summary>
        /// Accepted prescription; null until GetPrescription returns true and cleared again on
        /// import.
        /// </summary>
        clsPrescription rx;
        /// <summary>
        /// HVID in mm from the prescription dialog; the value 11.5 leaves the diameter and landing
        /// angle untouched in CreateCRTDesigns.
        /// </summary>
        double hvid;
        /// <summary>
        /// Clinic and patient details shared with the preferences, cart and order dialogs; clinic
        /// fields come from CallaNia.xml, patient fields from the loaded exam.
        /// </summary>
        clsClinicInfo clinicInfo;
        System.Windows.Media.Brush borderBrush;
        /// <summary>
        /// Reset to false in Window_Loaded and set to true once HandleExam sees an exam with an
        /// anterior cornea.
        /// </summary>
        bool hasExam;
        /// <summary>
        /// Version text written into the log header and shown in the About box.
        /// </summary>
        string version;
        /// <summary>
        /// Cleared by updateClinicInfo when a required clinic field is empty and set again when
        /// Preferences returns OK; while false, CheckForLocalExam drops a loaded exam and Import
        /// ends up disabled.
        /// </summary>
        bool hasValidClinicInfo;
        /// <summary>
        /// Set from the OS version numbers in the constructor; it selects the rule for the shared
        /// folder and the OS line of the log.
        /// </summary>
        OSType osType;
        /// <summary>
        /// True unless the Radix preference is exactly "Comma"; its negation is passed to
        /// clsReadOcularExam as the decimalPoint flag when an exam is read.
        /// </summary>
        bool radixIsPeriod = true;
        #endregion

        #region Constructors
        /// <summary>
        /// Runs its stages in a fixed order, each inside its own catch: OS type, .NET list, paths,
        /// folder check, XML repair, culture, labels and log header. The outer catch offers to save
        /// the path values to a text file before showing the error, so a failed start still leaves
        /// diagnostics.
        /// </summary>
        public Window1()
        {
            // Initialised so the diagnostic dumps below can print it even when the lookup fails.
            string username = "";
            try
            {
                // Get Current Launch Time (used to get exported topo files)
                launchTime = DateTime.Now;

                // Install the components
                InitializeComponent();

                // Get Current Username
                try
                {
                    username = WindowsIdentity.GetCurrent().Name.Split('\\')[1];

                    OperatingSystem os = System.Environment.OSVersion;

                    // Other is the fallback; the checks below map major.minor 5.1, 6.0, 6.1 and
                    // 6.2, and any other pair, for example 10.0, stays Other.
                    osType = OSType.Other;

                    if ((os.Version.Major == 5) && (os.Version.Minor == 1)) osType = OSType.XP;
                    if ((os.Version.Major == 6) && (os.Version.Minor == 0)) osType = OSType.Vista;
                    if ((os.Version.Major == 6) && (os.Version.Minor == 1)) osType = OSType.Windows7;
                    if ((os.Version.Major == 6) && (os.Version.Minor == 2)) osType = OSType.Windows8;
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show("Error getting OS type", e.ToString());
                }

                List<string> dotnetVersions = null;
                try
                {

                    dotnetVersions = InstalledDotNetVersions();
                }
                catch (Exception e1)
                {
                    System.Windows.MessageBox.Show("Error getting DotNetVersions", e1.ToString());
                }

                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one; with any other value
                // neither branch below sets path.
                int processBits = System.IntPtr.Size;
                try
                {
                    // Get Special Folder Paths
                    clsSpecialFolders specialFolders = new clsSpecialFolders();

                    if (processBits == 4)
                    {
                        // In a 32-bit process the Program Files path from clsSpecialFolders is
                        // used directly and joined without a separator, so that path has to end in
                        // a backslash.
                        path = specialFolders.ProgramFilesPath + "Corvalen\\CallaNia\\";
                    }
                    if (processBits == 8)
                    {
                        // A 64-bit process reads the ProgramFiles(x86) variable, which carries no
                        // trailing backslash, so one is added before the subfolders.
                        path = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\Corvalen\\CallaNia\\";
                    }

                    userAppDataPath = specialFolders.ApplicationData + "\\CallaNia\\";

                    // On XP the shared data folder is found by swapping the user name for "All
                    // Users". On later systems the user segment of the path is replaced with
                    // "Public", so C:\Users\name\AppData\Roaming\CallaNia\ becomes
                    // C:\Users\Public\AppData\Roaming\CallaNia\.
                    if (osType == OSType.XP)
                    {
                        // Plain replacement of every occurrence of the user name in the path,
                        // case-sensitive, unlike the search used for later systems.
                        appDataPath = userAppDataPath.Replace(username, "All Users");
                    }
                    else
                    {
                        // Case-insensitive search, so a user name whose case differs from the
                        // folder name still matches; its position is the start of the segment to
                        // replace.
                        int index = userAppDataPath.IndexOf(username, StringComparison.OrdinalIgnoreCase);
                        if (index == -1)
                        {
                            // Fallback when the name is not in the path: find "Users" and skip its
                            // five letters plus the backslash; in
                            // C:\Users\name\AppData\Roaming\CallaNia\ "Users" is at 3, so the
                            // segment starts at 9.
                            index = userAppDataPath.IndexOf("Users", StringComparison.OrdinalIgnoreCase);
                            index += 6;
                        }
                        // The next backslash after the segment start marks its end; for the
                        // example above it is at 13, so the segment is four characters long.
                        int indexSlash = userAppDataPath.IndexOf("\\", index);
                        if (index == -1 || indexSlash == -1)
                        {
                            // When either position was not found, the user is offered a text file
                            // with the raw index values and paths for diagnosis before the
                            // replacement below runs.
                            SaveFileDialog dlg = new SaveFileDialog();
                            dlg.Filter = "txt files (*.txt)|*.txt";
                            dlg.FileName = "CRTErrorFile.txt";
                            dlg.RestoreDirectory = true;
                            dlg.DefaultExt = "txt";
                            bool? result = dlg.ShowDialog();
                            if (result == true)
                            {
                                FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write);
                                StreamWriter sr = new StreamWriter(fs);
                                sr.WriteLine(String.Format("index = {0}", index));
                                sr.WriteLine(String.Format("indexSlash = {0}", indexSlash));
                                sr.WriteLine(String.Format("username = \"{0}\"", username));
                                sr.WriteLine(String.Format("userAppDataPath = \"{0}\"", userAppDataPath));
                                sr.Close();
                                fs.Dispose();
                            }

                        }
                        // With index 9 and indexSlash 13, Remove takes out the four characters of
                        // the user name and Insert puts "Public" at 9, giving
                        // C:\Users\Public\AppData\Roaming\CallaNia\.
                        appDataPath = userAppDataPath.Remove(index, indexSlash - index);
                        appDataPath = appDataPath.Insert(index, "Public");

                    }
                }
                catch (Exception e)
                {
                    // Any exception while building the paths lands here; the user may save the
                    // partially filled values, then an error box shows the exception text.
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "txt files (*.txt)|*.txt";
                    dlg.FileName = "CRTError2File.txt";
                    dlg.RestoreDirectory = true;
                    dlg.DefaultExt = "txt";
                    bool? result = dlg.ShowDialog();
                    if (result == true)
                    {
                        FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write);
                        StreamWriter sr = new StreamWriter(fs);
                        sr.WriteLine(String.Format("path = \"{0}\"", path));
                        sr.WriteLine(String.Format("username = \"{0}\"", username));
                        sr.WriteLine(String.Format("userAppDataPath = \"{0}\"", userAppDataPath));
                        sr.Close();
                        fs.Dispose();
                    }
                    System.Windows.MessageBox.Show("Error getting Paths", e.ToString());
                }

                // Must run before the XML step, because VerifyParagonXML writes into appDataPath;
                // when a required folder or Laboratories.xml is missing it shows the report and
                // closes the window.
                VerifyPath();

                // Verify that CallaNia.xml exists
                // If not create it
                int count = 0;
                // Each call repairs at most one level of CallaNia.xml, saves it and returns false.
                // A missing file needs about seven passes: create the root, add the sections, then
                // fill Preferences, ClinicInfo, LinkInfo and CartInfo, and finally verify. The
                // limit of 10 stops the loop if a save keeps failing to stick.
                while (!VerifyParagonXML() && count < 10)
                {
                    count++;
                }

                // Must run after CallaNia.xml has been repaired, because it reads the Culture and
                // Radix entries, and before UpdateLanguage, which uses the culture.
                updateCulture();

                // Assume that the ClinicInfo is valid
                hasValidClinicInfo = true;

                // Has to exist before Window_Loaded, where updateClinicInfo and CheckForLocalExam
                // write clinic and patient fields into it.
                clinicInfo = new clsClinicInfo();

                borderBrush = Brushes.OrangeRed;

                // Set the localized labels and notes
                InitCartButton();
                // Labels come from the CallaNia.strRes resources in culture, so this has to follow
                // updateCulture; the cart count set just above reads CartInfo and so needs the
                // repaired file.
                UpdateLanguage();


                // allocate space for 4 designs
                // the menu will determine which one is shown based on the 
                // order
                lensDesigns = new clsPosteriorSurface[4];

                version = "2.0.24";

                // FileMode.Create truncates CRTlog.txt at every launch, so each log starts with
                // this header and every later UpdateLog call appends below it.
                FileStream fileStreamOut = new FileStream(appDataPath + "CRTlog.txt", FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fileStreamOut);
                sw.WriteLine("CallaNia fitting software");
                sw.WriteLine(String.Format("CallaNia Version: {0}", version));
                sw.WriteLine(String.Format("Program Path: {0}", path));
                sw.WriteLine(String.Format("Application Path: {0}", appDataPath));
                sw.WriteLine();

                // Only XP, Vista and Windows 7 get a line here; Windows8 and Other write nothing.
                switch (osType)
                {
                    case OSType.XP:
                        sw.WriteLine("Windows XP"); break;
                    case OSType.Vista:
                        sw.WriteLine("Windows Vista"); break;
                    case OSType.Windows7:
                        sw.WriteLine("Windows 7"); break;
                }

                if (processBits == 4)
                {
                    sw.WriteLine("32-bit");
                }
                if (processBits == 8)
                {
                    sw.WriteLine("64-bit");
                }
                sw.WriteLine(String.Format("Username: {0}", username));
                sw.WriteLine("Installed .Net Versions");
                // One line per entry returned by InstalledDotNetVersions, which can list a version
                // more than once when both its Client and Full keys are installed.
                for (int i = 0; i < dotnetVersions.Count; i++)
                {
                    sw.WriteLine(dotnetVersions[i]);
                }

                sw.Close();
                fileStreamOut.Dispose();
            }
            catch (Exception e)
            {
                // Outer catch for the folder, XML, label and log steps; it offers to save the path
                // values, then shows the message of the exception.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "txt files (*.txt)|*.txt";
                dlg.FileName = "CRTError3File.txt";
                dlg.RestoreDirectory = true;
                dlg.DefaultExt = "txt";
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write);
                    StreamWriter sr = new StreamWriter(fs);
                    sr.WriteLine(String.Format("path = \"{0}\"", path));
                    sr.WriteLine(String.Format("username = \"{0}\"", username));
                    sr.WriteLine(String.Format("userAppDataPath = \"{0}\"", userAppDataPath));
                    sr.Close();
                    fs.Dispose();
                }
                System.Windows.MessageBox.Show(e.Message, "Error");
            }
        }
        #endregion
        #region Private Member Functions
        /// <summary>
        /// Runs the first-launch step: while Preferences/Reset reads "true", which VerifyParagonXML
        /// writes as the default for a new file, it shows the locale dialog, stores the chosen
        /// locale under ClinicInfo and sets Reset to "false". Window_Loaded calls it before
        /// updateClinicInfo, so the stored locale is what decides whether the order menu appears.
        /// If CallaNia.xml cannot be opened nothing happens.
        /// </summary>
        private void CheckIfFirstLaunch()
        {
            bool ok = true;
            clsXML paragonXML = null;
            try
            {
                paragonXML = new clsXML(appDataPath + "CallaNia.xml");
            }
            catch
            {
                ok = false;
            }

            if (ok)
            {
                string resetAtStartup = paragonXML.GetSectionEntry("Preferences", "Reset");

                // ToLower lets "True" or "TRUE" count as well; any other value skips the dialog.
                if (resetAtStartup.ToLower() == "true")
                {
                    // This is the first launch after installation
                    // Display the locale
                    wpfLocale w1 = new wpfLocale();
                    w1.ShowDialog();
                    paragonXML.SetSectionEntry("ClinicInfo", "locale", w1.CurrentLocale.ToString());
                    paragonXML.SetSectionEntry("Preferences", "Reset", "false");
                }
            }
        }

        /// <summary>
        /// Starts from the system culture, which stays in place when CallaNia.xml cannot be opened;
        /// radixIsPeriod then keeps its earlier value. Otherwise the Culture entry selects one of
        /// nine specific cultures and any other string gives en-US.
        /// </summary>
        private void updateCulture()
        {
            culture = CultureInfo.CurrentCulture;
            bool ok = true;
            clsXML paragonXML = null;
            try
            {
                paragonXML = new clsXML(appDataPath + "CallaNia.xml");
            }
            catch
            {
                ok = false;
            }

            if (ok)
            {
                string cString = paragonXML.GetSectionEntry("Preferences", "Culture");

                // Exact, case-sensitive match: "de-de" or "de" falls through to en-US.
                switch (cString)
                {
                    case "de-DE":
                        culture = CultureInfo.CreateSpecificCulture("de-DE");
                        break;
                    case "es-ES":
                        culture = CultureInfo.CreateSpecificCulture("es-ES");
                        break;
                    case "fr-FR":
                        culture = CultureInfo.CreateSpecificCulture("fr-FR");
                        break;
                    case "it-IT":
                        culture = CultureInfo.CreateSpecificCulture("it-IT");
                        break;
                    case "he-IL":
                        culture = CultureInfo.CreateSpecificCulture("he-IL");
                        break;
                    case "ko-KR":
                        culture = CultureInfo.CreateSpecificCulture("ko-KR");
                        break;
                    case "pt-BR":
                        culture = CultureInfo.CreateSpecificCulture("pt-BR");
                        break;
                    case "ru-RU":
                        culture = CultureInfo.CreateSpecificCulture("ru-RU");
                        break;
                    case "zh-CN":
                        culture = CultureInfo.CreateSpecificCulture("zh-CN");
                        break;
                    default:
                        culture = CultureInfo.CreateSpecificCulture("en-US");
                        break;

                }

                // Only the exact string "Comma" selects the comma radix; any other value, such as
                // "Period" or "comma", keeps the period.
                String radixStr = paragonXML.GetSectionEntry("Preferences", "Radix");
                if (radixStr == "Comma")
                {
                    radixIsPeriod = false;
                }
                else
                {
                    radixIsPeriod = true;
                }
            }
        }

        /// <summary>
        /// Reloads every menu and button caption from the CallaNia.strRes resources in the current
        /// culture; it runs at startup and again after Preferences returns, so a culture change
        /// shows at once. ResourceManager falls back to the neutral resources for a string missing
        /// in that culture.
        /// </summary>
        private void UpdateLanguage()
        {
            ResourceManager rm = new ResourceManager("CallaNia.strRes", System.Reflection.Assembly.GetExecutingAssembly());

            FileMenu.Header = rm.GetString("FileMenuLabel", culture);
            ImportmenuItem.Header = rm.GetString("ImportMenuLabel", culture);
            PrefsMenuItem.Header = rm.GetString("PrefMenuLabel", culture);
            ExitMenuItem.Header = rm.GetString("ExitMenuLabel", culture);

            // The OrderButtonLabel text is shared by the order menu, the place-order item and the
            // bottom order button.
            OrderMenuItem.Header = rm.GetString("OrderButtonLabel", culture);
            PlaceOrderButton.Header = rm.GetString("OrderButtonLabel", culture);
            ShoppingCartButton.Header = rm.GetString("ShoppingCartLabel", culture);

            // Help menu
            HelpMenu.Header = rm.GetString("HelpMenuLabel", culture);
            HelpSubMenu.Header = rm.GetString("HelpMenuLabel", culture);
            AboutMenu.Header = rm.GetString("AboutLabel", culture);


            // Bottom Buttons
            OrderButton.Content = rm.GetString("OrderButtonLabel", culture);
            // Cart Button has not text, only a number
            AdditionalOrderButton.Content = rm.GetString("AdditionalOrdersLabel", culture);

            // The topography label reuses the import menu caption.
            TopoLabel.Content = rm.GetString("ImportMenuLabel", culture);
        }


        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #region Verify Path methods
        // Verify that the program and data folders exist
        void VerifyPath()
        {
            // Checks four locations and adds a line for each to msg; the program folder and
            // Laboratories.xml are only checked, while the data folder and its Temp folder are
            // created when missing. The collected text, including the working directory, is shown
            // only when something failed, and then the window is closed.
            bool fail = false;
            string msg = "";

            DirectoryInfo di = new DirectoryInfo(path);
            if (di.Exists == true)
            {
                msg += String.Format("Path = {0} exists\r\n", path);
            }
            else
            {
                msg += String.Format("ERROR: Path = {0} does not exist\r\n", path);
                fail = true;
            }
            di = new DirectoryInfo(appDataPath);
            if (di.Exists == true)
            {
                msg += String.Format("Path = {0} exists\r\n", appDataPath);
            }
            else
            {
                // A missing data folder that can be created counts as success and adds no line;
                // only a failed creation is reported.
                try
                {
                    di.Create();
                }
                catch
                {
                    msg += String.Format("ERROR: Path = {0} does not exist\r\n", appDataPath);
                    fail = true;
                }
            }
            di = new DirectoryInfo(appDataPath + "Temp\\");
            if (di.Exists == true)
            {
                msg += String.Format("Path = {0} exists\r\n", appDataPath + "Temp\\");
            }
            else
            {
                try
                {
                    di.Create();
                }
                catch
                {
                    msg += String.Format("ERROR: Path = {0} does not exist\r\n", appDataPath + "Temp\\");
                    fail = true;
                }
            }

            // Laboratories.xml is expected in the program folder and is never created here.
            FileInfo fi = new FileInfo(path + "Laboratories.xml");
            if (fi.Exists == true)
            {
                msg += "File = Laboratories.xml exists\r\n";
            }
            else
            {
                msg += "ERROR: File = Laboratories.xml does not exist\r\n";
                fail = true;
            }



            msg += String.Format("CWD = {0}\r\n", Directory.GetCurrentDirectory());

            if (fail == true)
            {
                MessageBox.Show(msg, "Error");
                this.Close();
            }
        }

        /// <summary>
        /// Repairs CallaNia.xml by at most one level per call and returns false after every save,
        /// so the constructor's loop calls it again. Levels are: no file gives a new file with an
        /// empty profile root; missing sections are all appended at once; then the first section,
        /// in document order, that lacks entries gets all its missing defaults. It returns true
        /// whenever it saved nothing.
        /// </summary>
        private bool VerifyParagonXML()
        {
            FileInfo fi = new FileInfo(appDataPath + "CallaNia.xml");
            if (fi.Exists == true)
            {
                XmlDocument doc = new XmlDocument();
                bool ok = true;
                try
                {
                    doc.Load(fi.FullName);
                }
                catch
                {
                    ok = false;
                }
                if (ok)
                {
                    XmlNodeList sections = doc.DocumentElement.ChildNodes;
                    bool sectionPreferences = false;
                    bool sectionClinicInfo = false;
                    bool sectionLinkInfo = false;
                    bool sectionCartInfo = false;
                    for (int i = 0; i < sections.Count; i++)
                    {
                        // Sections are recognised by the lower-cased value of their first
                        // attribute, so name="Preferences" and name="preferences" both match;
                        // sections with other names are left alone.
                        switch (sections[i].Attributes[0].Value.ToLower())
                        {
                            case "preferences":
                                sectionPreferences = true;
                                break;
                            case "clinicinfo":
                                sectionClinicInfo = true;
                                break;
                            case "linkinfo":
                                sectionLinkInfo = true;
                                break;
                            case "cartinfo":
                                sectionCartInfo = true;
                                break;
                        }
                    }

                    // All four checks run before the single save below, so a file holding only
                    // Preferences gains the other three sections in one pass.
                    if (!sectionPreferences)
                    {
                        XmlElement prefsSection = doc.CreateElement("section");
                        prefsSection.SetAttribute("name", "Preferences");
                        doc.DocumentElement.AppendChild(prefsSection);
                    }

                    if (!sectionClinicInfo)
                    {
                        XmlElement prefsSection = doc.CreateElement("section");
                        prefsSection.SetAttribute("name", "ClinicInfo");
                        doc.DocumentElement.AppendChild(prefsSection);
                    }

                    if (!sectionLinkInfo)
                    {
                        XmlElement prefsSection = doc.CreateElement("section");
                        prefsSection.SetAttribute("name", "LinkInfo");
                        doc.DocumentElement.AppendChild(prefsSection);
                    }
                    if (!sectionCartInfo)
                    {
                        XmlElement prefsSection = doc.CreateElement("section");
                        prefsSection.SetAttribute("name", "CartInfo");
                        doc.DocumentElement.AppendChild(prefsSection);
                    }

                    if (!sectionPreferences || !sectionClinicInfo || !sectionLinkInfo || !sectionCartInfo)
                    {
                        doc.Save(appDataPath + "CallaNia.xml");
                        return false;
                    }

                    // Reached only when all four sections exist; the first section found
                    // incomplete ends the call after saving, and later sections wait for the next
                    // call.
                    for (int i = 0; i < sections.Count; i++)
                    {
                        XmlNode section = sections[i];
                        XmlAttribute name = section.Attributes[0];
                        XmlNodeList entries = section.ChildNodes;
                        bool sDesignClass;
                        bool sCRTDualDisplay;
                        bool sCRTSingleDisplay;
                        bool sRG4Display;
                        bool sGridType;
                        bool sCulture;
                        bool sReset;
                        bool sMode;
                        bool sCylForm;
                        bool cTitle;
                        bool cFirstName;
                        bool cMiddleName;
                        bool cLastName;
                        bool cAddress1;
                        bool cAddress2;
                        bool cAddress3;
                        bool cCRTCert;
                        bool cRG4Cert;
                        bool cPhoneNumber;
                        bool cFaxNumber;
                        bool cEmail;
                        bool cLabs;
                        bool cLabAccounts;
                        bool cLabContacts;
                        bool cLabCustom;
                        bool cLocale;
                        bool hKeratron;
                        bool hAtlas;
                        bool hMedmont;
                        bool hEasygraph;
                        bool hKeratograph;
                        bool caNames;
                        bool caDoConsult;

                        switch (name.Value.ToLower())
                        {
                            case "preferences":
                                sDesignClass = false;
                                sCRTDualDisplay = false;
                                sCRTSingleDisplay = false;
                                sRG4Display = false;
                                sGridType = false;
                                sCulture = false;
                                sReset = false;
                                sMode = false;
                                sCylForm = false;
                                for (int j = 0; j < entries.Count; j++)
                                {
                                    // Entries are matched by the lower-cased value of their first
                                    // attribute, while inserted entries keep the mixed-case names
                                    // given below, such as DesignClass.
                                    switch (entries[j].Attributes[0].Value.ToLower())
                                    {
                                        case "designclass":
                                            sDesignClass = true;
                                            break;
                                        case "crtdualdisplay":
                                            sCRTDualDisplay = true;
                                            break;
                                        case "crtsingledisplay":
                                            sCRTSingleDisplay = true;
                                            break;
                                        case "rg4display":
                                            sRG4Display = true;
                                            break;
                                        case "gridtype":
                                            sGridType = true;
                                            break;
                                        case "culture":
                                            sCulture = true;
                                            break;
                                        case "reset":
                                            sReset = true;
                                            break;
                                        case "mode":
                                            sMode = true;
                                            break;
                                        case "cylform":
                                            sCylForm = true;
                                            break;
                                    }
                                }
                                // Defaults for a new file: Reset "true" makes CheckIfFirstLaunch
                                // show the locale dialog, Culture "en-US" is what updateCulture
                                // reads, GridType "None" turns off both grids in the advanced
                                // window, and CylForm "Minus" goes to the prescription dialog.
                                if (!sDesignClass) InsertEntry(doc, section, "DesignClass", "CRT");
                                if (!sCRTDualDisplay) InsertEntry(doc, section, "CRTDualDisplay", "true");
                                if (!sCRTSingleDisplay) InsertEntry(doc, section, "CRTSingleDisplay", "false");
                                if (!sRG4Display) InsertEntry(doc, section, "RG4Display", "true");
                                if (!sGridType) InsertEntry(doc, section, "GridType", "None");
                                if (!sCulture) InsertEntry(doc, section, "Culture", "en-US");
                                if (!sReset) InsertEntry(doc, section, "Reset", "true");
                                if (!sMode) InsertEntry(doc, section, "Mode", "live");
                                if (!sCylForm) InsertEntry(doc, section, "CylForm", "Minus");
                                if (!sDesignClass || !sCRTDualDisplay || !sCRTSingleDisplay || !sRG4Display || !sGridType || !sCulture
                                    || !sReset || !sMode || !sCylForm)
                                {
                                    doc.Save(appDataPath + "CallaNia.xml");
                                    return false;
                                }
                                break;
                            case "clinicinfo":
                                cTitle = false;
                                cFirstName = false;
                                cMiddleName = false;
                                cLastName = false;
                                cAddress1 = false;
                                cAddress2 = false;
                                cAddress3 = false;
                                cCRTCert = false;
                                cRG4Cert = false;
                                cPhoneNumber = false;
                                cFaxNumber = false;
                                cEmail = false;
                                cLabs = false;
                                cLabAccounts = false;
                                cLabContacts = false;
                                cLabCustom = false;
                                cLocale = false;
                                for (int j = 0; j < entries.Count; j++)
                                {
                                    switch (entries[j].Attributes[0].Value.ToLower())
                                    {
                                        case "title":
                                            cTitle = true;
                                            break;
                                        case "firstname":
                                            cFirstName = true;
                                            break;
                                        case "middlename":
                                            cMiddleName = true;
                                            break;
                                        case "lastname":
                                            cLastName = true;
                                            break;
                                        case "address1":
                                            cAddress1 = true;
                                            break;
                                        case "address2":
                                            cAddress2 = true;
                                            break;
                                        case "address3":
                                            cAddress3 = true;
                                            break;
                                        case "crtcertification":
                                            cCRTCert = true;
                                            break;
                                        case "rg4certification":
                                            cRG4Cert = true;
                                            break;
                                        case "phonenumber":
                                            cPhoneNumber = true;
                                            break;
                                        case "faxnumber":
                                            cFaxNumber = true;
                                            break;
                                        case "email":
                                            cEmail = true;
                                            break;
                                        case "lab":
                                            cLabs = true;
                                            break;
                                        case "labaccount":
                                            cLabAccounts = true;
                                            break;
                                        case "labcontact":
                                            cLabContacts = true;
                                            break;
                                        case "labcustom":
                                            cLabCustom = true;
                                            break;
                                        case "locale":
                                            cLocale = true;
                                            break;
                                    }

                                }
                                // Clinic entries start empty, which updateClinicInfo treats as
                                // incomplete for its required fields, so Preferences opens until
                                // they are filled.
                                if (!cTitle) InsertEntry(doc, section, "title", "");
                                if (!cFirstName) InsertEntry(doc, section, "firstName", "");
                                if (!cMiddleName) InsertEntry(doc, section, "middleName", "");
                                if (!cLastName) InsertEntry(doc, section, "lastName", "");
                                if (!cAddress1) InsertEntry(doc, section, "address1", "");
                                if (!cAddress2) InsertEntry(doc, section, "address2", "");
                                if (!cAddress3) InsertEntry(doc, section, "address3", "");
                                if (!cCRTCert) InsertEntry(doc, section, "crtCertification", "");
                                if (!cRG4Cert) InsertEntry(doc, section, "rg4Certification", "");
                                if (!cPhoneNumber) InsertEntry(doc, section, "phoneNumber", "");
                                if (!cFaxNumber) InsertEntry(doc, section, "faxNumber", "");
                                if (!cEmail) InsertEntry(doc, section, "email", "");
                                if (!cLabs) InsertEntry(doc, section, "lab", "");
                                if (!cLabAccounts) InsertEntry(doc, section, "labAccount", "");
                                if (!cLabContacts) InsertEntry(doc, section, "labContact", "");
                                if (!cLabCustom) InsertEntry(doc, section, "labCustom", "false");
                                // "NorthAmerica" is the one locale value for which
                                // updateClinicInfo makes the order menu visible.
                                if (!cLocale) InsertEntry(doc, section, "locale", "NorthAmerica");
                                if (!cTitle || !cFirstName || !cMiddleName || !cLastName || !cAddress1 || !cAddress2 || !cAddress3
                                    || !cCRTCert || !cRG4Cert || !cPhoneNumber || !cFaxNumber || !cEmail || !cLabs || !cLabAccounts
                                    || !cLabContacts || !cLabCustom || !cLocale)
                                {
                                    doc.Save(appDataPath + "CallaNia.xml");
                                    return false;
                                }
                                break;
                            case "linkinfo":
                                hKeratron = false;
                                hAtlas = false;
                                hMedmont = false;
                                hEasygraph = false;
                                hKeratograph = false;
                                for (int j = 0; j < entries.Count; j++)
                                {
                                    switch (entries[j].Attributes[0].Value.ToLower())
                                    {
                                        case "keratronlink":
                                            hKeratron = true;
                                            break;
                                        case "atlaslink":
                                            hAtlas = true;
                                            break;
                                        case "medmontlink":
                                            hMedmont = true;
                                            break;
                                        case "easygraphlink":
                                            hEasygraph = true;
                                            break;
                                        case "keratographlink":
                                            hKeratograph = true;
                                            break;
                                    }
                                }
                                // Link entries start empty, one per supported topographer link.
                                if (!hKeratron) InsertEntry(doc, section, "KeratronLink", "");
                                if (!hAtlas) InsertEntry(doc, section, "AtlasLink", "");
                                if (!hMedmont) InsertEntry(doc, section, "MedmontLink", "");
                                if (!hEasygraph) InsertEntry(doc, section, "EasygraphLink", "");
                                if (!hKeratograph) InsertEntry(doc, section, "KeratographLink", "");
                                if (!hKeratron || !hAtlas || !hMedmont || !hEasygraph || !hKeratograph)
                                {
                                    doc.Save(appDataPath + "CallaNia.xml");
                                    return false;
                                }
                                break;
                            case "cartinfo":
                                caNames = false;
                                caDoConsult = false;
                                for (int j = 0; j < entries.Count; j++)
                                {
                                    switch (entries[j].Attributes[0].Value.ToLower())
                                    {
                                        case "ordernames":
                                            caNames = true;
                                            break;
                                        case "doconsult":
                                            caDoConsult = true;
                                            break;
                                    }
                                }
                                // An empty OrderNames is the case in which InitCartButton shows 0
                                // and disables the cart button.
                                if (!caNames) InsertEntry(doc, section, "OrderNames", "");
                                if (!caDoConsult) InsertEntry(doc, section, "DoConsult", "false");
                                if (!caNames || !caDoConsult)
                                {
                                    doc.Save(appDataPath + "CallaNia.xml");
                                    return false;
                                }
                                break;

                        }
                    }
                }

            }
            else
            {
                // Then we need a new CallaNia.xml
                XmlDocument doc = new XmlDocument();
                // The new document holds only the declaration and an empty profile root; the next
                // call adds the four sections.
                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                XmlElement root = doc.CreateElement("profile");
                // DocumentElement is still null here, and InsertBefore with a null reference node
                // appends, so the declaration becomes the first child and the root follows it.
                doc.InsertBefore(xmldecl, doc.DocumentElement);
                doc.AppendChild(root);
                doc.Save(appDataPath + "CallaNia.xml");
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Lists installed .NET Framework versions from the NDP registry key for the log. Each
        /// version subkey, then its Client and Full subkeys, is handed to GetDotNetVersion, which
        /// adds an entry only for keys marked installed, so one version can appear more than once.
        /// An absent NDP key gives an empty list.
        /// </summary>
        public List<string> InstalledDotNetVersions()
        {
            List<string> returnList = new List<string>();
            // Opens the registry key for the .NET Framework entry.
            RegistryKey ndpKey =
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
            if (ndpKey != null)
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    GetDotNetVersion(ndpKey.OpenSubKey(versionKeyName), versionKeyName, returnList);

                    // OpenSubKey returns null where a Client or Full key does not exist, and
                    // GetDotNetVersion skips null keys.
                    GetDotNetVersion(ndpKey.OpenSubKey(versionKeyName).OpenSubKey("Client"), versionKeyName, returnList);
                    GetDotNetVersion(ndpKey.OpenSubKey(versionKeyName).OpenSubKey("Full"), versionKeyName, returnList);
                }
            }
            return returnList;
        }


        /// <summary>
        /// Adds one normalised version string when the key's Install value reads "1";
        /// Convert.ToString turns a missing value into an empty string, so such keys are skipped.
        /// The Version value is used when present, otherwise the key name minus a leading "v", so
        /// "v3.5" gives "3.5". Parsing through Version drops leading zeros in each part, so
        /// "4.8.04084" is logged as "4.8.4084", and a string Version cannot parse throws to the
        /// caller.
        /// </summary>
        void GetDotNetVersion(RegistryKey parentKey, string subVersionName, List<string> versions)
        {
            if (parentKey != null)
            {
                if (Convert.ToString(parentKey.GetValue("Install")) == "1")
                {
                string versionString = Convert.ToString(parentKey.GetValue("Version"));
                if (string.IsNullOrEmpty(versionString))
                {
                    if (subVersionName.StartsWith("v"))
                    {
                        versionString = subVersionName.Substring(1);
                    }
                    else
                    {
                        versionString = subVersionName;
                    }
                }
                Version version = new Version(versionString);
                versions.Add(version.ToString());
                }
            }
        }

        /// <summary>
        /// Wraps one line in a list so that both overloads share the same file handling.
        /// </summary>
        void UpdateLog(string str)
        {
            List<string> str1 = new List<string>();
            str1.Add(str);
            UpdateLog(str1);
        }

        /// <summary>
        /// Opens CRTlog.txt in append mode on every call and closes it before returning, so the
        /// file is not held open between calls; it needs appDataPath to exist, which VerifyPath
        /// creates when missing.
        /// </summary>
        void UpdateLog(List<string> strarr)
        {
            FileStream fileStreamOut = new FileStream(appDataPath + "CRTlog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fileStreamOut);
            for (int i = 0; i < strarr.Count; i++)
            {
                sw.WriteLine(strarr[i]);
            }
            sw.Close();
            fileStreamOut.Dispose();
        }

        /// <summary>
        /// Appends an entry element whose name attribute is entryName and whose text is
        /// defaultValue; an empty defaultValue still adds an empty text node, so the entry counts
        /// as present on the next VerifyParagonXML pass.
        /// </summary>
        void InsertEntry(XmlDocument doc, XmlNode node, string entryName, string defaultValue)
        {
            XmlElement entryElement = doc.CreateElement("entry");
            entryElement.SetAttribute("name", entryName);
            XmlText entryValue = doc.CreateTextNode(defaultValue);
            node.AppendChild(entryElement);
            entryElement.AppendChild(entryValue);
        }

        /// <summary>
        /// Order matters: the first-launch locale is stored before updateClinicInfo reads it,
        /// clinic info is validated before CheckForLocalExam, which drops an exam while the info is
        /// invalid, and CheckForLocalExam sets the topoExam that HandleExam then fits.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            hasExam = false;


            CheckIfFirstLaunch();
            updateClinicInfo();
            CheckForLocalExam();
            HandleExam();
        }

        /// <summary>
        /// Returns the exam index to load: 0 for any file whose name does not end in lower-case
        /// ".mxf" or that holds a single exam. For an .mxf file with several exams every exam is
        /// read into a list first, so a file with three exams builds three readers, and the user's
        /// pick from the dialog is returned.
        /// </summary>
        int CheckForMXFMultiExam(string filename)
        {
            int selectedExam = 0;
            if (filename.EndsWith(".mxf"))
            {
                int numberExams = clsReadOcularExam.NumberOfMedmontExams(filename);
                if (numberExams > 1)
                {
                    List<clsReadOcularExam> examList = new List<clsReadOcularExam>();
                    for (int i = 0; i < numberExams; i++)
                    {
                        examList.Add(new clsReadOcularExam(filename, i));
                    }
                    wpfMultiExam wmx = new wpfMultiExam(examList);
                        wmx.ShowDialog();
                    selectedExam = wmx.SelectedExam;
                }
            }
            return selectedExam;
        }

        /// <summary>
        /// Returns the index of the first name ending exactly in "_ELE_MAPMATRIX.CSV",
        /// case-sensitive, or icurrent when none does; setting i to Length ends the loop at the
        /// first match. For names a.txt and b_ELE_MAPMATRIX.CSV with icurrent 0 the result is 1.
        /// </summary>
        int CheckForPentacamCSVFiles(string[] filenames, int icurrent)
        {
            int current = icurrent;

            for (int i = 0; i < filenames.Length; i++)
            {
                if (filenames[i].EndsWith("_ELE_MAPMATRIX.CSV"))
                {
                    current = i;
                    i = filenames.Length;
                }
            }
            return current;
        }

        /// <summary>
        /// Gathers exam files in Temp and loads the first one that opens. Files in a fixed local
        /// export folder are first moved into Temp; if Temp is then empty, four fixed exam files
        /// are copied when freshly written, together with companion files. Each Temp file is then
        /// tried in turn, and on the first success the patient details go to clinicInfo and every
        /// Temp file is deleted.
        /// </summary>
        private void CheckForLocalExam()
        {
            string tempPath = appDataPath + "Temp\\";

            UpdateLog("Checking for local exam");

            // Local topographers such as the keratron need to have the topo files moved to the Temp directory
            DirectoryInfo keratronDirInfo = new DirectoryInfo("C:\\ProgramData\\Carl Zeiss Meditec\\ATLAS\\Local\\");

            // Copy with overwrite followed by delete acts as a move that replaces any file of the
            // same name already in Temp.
            if (keratronDirInfo.Exists)
            {
                FileInfo[] keratronFiles = keratronDirInfo.GetFiles();
                for (int i = 0; i < keratronFiles.Length; i++)
                {
                    File.Copy(keratronFiles[i].FullName, tempPath + keratronFiles[i].Name, true);
                    File.Delete(keratronFiles[i].FullName);

                }
            }

            DirectoryInfo tempDirectoryInfo = new DirectoryInfo(tempPath);

            FileInfo[] finfo = tempDirectoryInfo.GetFiles();
            int temp = finfo.Length;

            // If there are no files in the Temp directory, look for other local folders
            if (temp == 0)
            {
                // Searched only when Temp is empty, so any files already in Temp stop this search.
                string[] filenames = new string[4]{
                    "C:\\TOPO\\Cornea_F.OS",
                    "C:\\TOPO\\Cornea_F.OD",
                    "C:\\EASYGRPH\\Cornea_F.OS",
                    "C:\\EASYGRPH\\Cornea_F.OD"};

                for (int i = 0; i < filenames.Length; i++)
                {
                    FileInfo fi = new FileInfo(filenames[i]);
                    if (fi.Exists)
                    {
                        // launchTime minus LastWriteTime is 4 for a file saved 4 seconds before
                        // launch, so it passes; a file 30 seconds old is ignored, and a file
                        // written after launch gives a negative value and also passes.
                        if (launchTime.Subtract(fi.LastWriteTime).TotalSeconds < 10)
                        {
                            File.Copy(filenames[i], tempPath + fi.Name);
                            // Companion files from the same folder are copied with overwrite, so
                            // when two folders qualify the later folder's companions replace the
                            // earlier ones.
                            String[] otherFiles = { "Patient.txt", "PUPIL.OD", "PUPIL.OS", "CENTER.OD", "CENTER.OS", "CURVAT.OD", "CURVAT.OS", "Export.csv" };
                            for (int j = 0; j < otherFiles.Length; j++)
                            {
                                FileInfo fi2 = new FileInfo(fi.DirectoryName + "\\" + otherFiles[j]);
                                if (fi2.Exists)
                                {
                                    File.Copy(fi.DirectoryName + "\\" + otherFiles[j], tempPath + otherFiles[j], true);
                                }
                            }
                        }
                    }
                }
                // Temp is read again so that temp counts the files just copied.
                tempDirectoryInfo = new DirectoryInfo(tempPath);

                finfo = tempDirectoryInfo.GetFiles();
                temp = finfo.Length;
            }

            if (temp > 0)
            {
                tempFilenames = new string[temp];
                for (int i = 0; i < temp; i++)
                {
                    tempFilenames[i] = tempPath + finfo[i].Name;
                }

                bool csvTried = false;
                for (int i = 0; i < temp; i++)
                {
                    // Some Local Files need to checked for multiple exams
                    // Such as MXF files

                    try
                    {
                        int currentExam = -1;
                        // Index of the exam within this file; for an .mxf file with several exams
                        // this opens the picker dialog.
                        currentExam = CheckForMXFMultiExam(tempFilenames[i]);

                        if (currentExam != -1) // currentExam = -1 means that the loadFile failed
                        {
                            int fileIndex = i;
                            if (temp > 1 && !csvTried)
                            {

                                // When several files are present, the loader is first given the
                                // Pentacam elevation matrix CSV if there is one, whatever file the
                                // loop is on.
                                csvTried = true;
                                fileIndex = CheckForPentacamCSVFiles(tempFilenames, i);
                                // When the CSV sits at another position, i is stepped back so
                                // that, if loading the CSV throws, the loop's i++ returns to the
                                // file it was on: with i 0 and the CSV at 2, i becomes -1 and a
                                // failed load retries file 0; on success i is set to temp below
                                // anyway.
                                if (fileIndex != i) i--;
                            }
                            bool decimalPoint = false;
                            // A comma radix preference turns decimalPoint on for the reader.
                            decimalPoint = !radixIsPeriod;

                            topoExam = new clsReadOcularExam(tempFilenames[fileIndex], currentExam, decimalPoint);

                            if (topoExam != null)
                            {
                                UpdateLog(string.Format("Success opening {0}", tempFilenames[fileIndex]));
                                // Patient name, reference and eye from the exam go into
                                // clinicInfo, which the order and cart dialogs receive.
                                clinicInfo.PatientName = String.Format("{0} {1}", topoExam.PatientInfo.FirstName, topoExam.PatientInfo.LastName);
                                clinicInfo.PatientReference = topoExam.PatientInfo.IDNum;
                                clinicInfo.PatientEye = Enum.GetName(typeof(eyeType), topoExam.ExamInfo.Eye);
                                // Setting i to temp stops the loop after the first file that
                                // loads.
                                i = temp;
                                // Every file in Temp is removed, including those not used, so the
                                // next launch starts with an empty Temp.
                                UpdateLog("Deleting Files");
                                // After successfully opening the exam file delete all of the temp files
                                for (int j = 0; j < temp; j++)
                                {
                                    UpdateLog(String.Format("Deleting {0}", tempFilenames[j]));
                                    File.Delete(tempFilenames[j]);
                                }
                                // When clinic info is still invalid after Window_Loaded's check,
                                // the exam is dropped after its files were already deleted, so
                                // HandleExam then does nothing.
                                if (!hasValidClinicInfo)
                                {
                                    UpdateLog("Invalid Clinic Info");
                                    topoExam = null;

                                }
                            }


                        }


                    }
                    catch (Exception e)
                    {
                        // The error for each failing file is shown and logged, and the loop moves
                        // on to the next file.
                        MessageBox.Show(e.Message, "Error", System.Windows.MessageBoxButton.OK);
                        UpdateLog(String.Format("Error: {0}", e.Message));
                    }
                }
            }

            UpdateLog("End CheckForLocalExam");
        }

        /// <summary>
        /// Opens the prescription dialog and on OK keeps rx, its minus sphere as correction, and
        /// the HVID; it returns false on cancel and leaves those fields as they were. When the exam
        /// carries a device prescription the dialog also receives the CylForm preference, which
        /// defaults to "Minus".
        /// </summary>
        private bool GetPrescription()
        {
            wpfPrescription wRx = null;

            if (topoExam.ExamInfo.DevicePrescription != null)
            {
                // CallaNia.xml is reopened so that a CylForm changed in Preferences is used.
                clsXML paragonXML = new clsXML(appDataPath + "CallaNia.xml");
                String formPrefsString = paragonXML.GetSectionEntry("Preferences", "CylForm");
                wRx = new wpfPrescription(topoExam, formPrefsString, culture);
            }
            else
            {
                wRx = new wpfPrescription(topoExam, culture);
            }
            var result = wRx.ShowDialog();

            if ((result == true))
            {
                rx = wRx.Rx;
                correction = rx.MinusSphere;
                hvid = wRx.HVID;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs an exam with an anterior cornea; otherwise it only logs. Once a prescription is
        /// accepted it builds the design and enables both order controls, which Import disables
        /// before loading a new file.
        /// </summary>
        private void HandleExam()
        {
            // See if there is an exam
            // If so go ahead and fit
            if ((topoExam != null) && (topoExam.AnteriorCornea != null))
            {
                hasExam = true;

                // Calculate the radius, RZD, and angle
                clsXML paragonXML = new clsXML(appDataPath + "CallaNia.xml");
                String modeString = paragonXML.GetSectionEntry("Preferences", "Mode");
                modeString = "live";
                bool gotRx = false;
                if (modeString.ToLower() == "test")
                {
                    correction = -3;
                    rx = new clsPrescription(-3, 0, 0);

                }
                else
                {
                    // Cancelling the dialog leaves gotRx false, so no design is built and the
                    // order controls are not enabled.
                    gotRx = GetPrescription();
                    if (gotRx)
                    {
                        // A warning only; designs are still built. A sphere of -6.50 or 0.00, or a
                        // cylinder of 2.00, shows it, while -3.00 with cylinder 1.00 does not.
                        if ((rx.MinusSphere < -6) || (rx.MinusSphere >= 0) || (rx.PlusCylinder > 1.75))
                        {
                            wpfMessageBox wmb1 = new wpfMessageBox("WarningLabel", "Message9", "OKButtonLabel", culture, "", "");
                            wmb1.ShowDialog();
                        }
                    }
                }

                if (gotRx)
                {
                    UpdateLog(String.Format("prescription is {0}", rx.MinusCylPrescription()));

                    UpdateLenDesigns();

                    UpdateLog("Designs updated");
                    PlaceOrderButton.IsEnabled = true;
                    OrderButton.IsEnabled = true;

                }
            }
            UpdateLog("End Handle Exam");
        }

        /// <summary>
        /// Rebuilds the design, then shows Logo when the exam eye is OD and Logo2 for any other eye
        /// value.
        /// </summary>
        private void UpdateLenDesigns()
        {
            UpdateLog("Begin Update Lens Designs");
            CreateCRTDesigns();
            UpdateLog("End Update Lens Designs");

            if (topoExam.ExamInfo.Eye == eyeType.OD)
            {
                Logo.Visibility = Visibility.Visible;
                Logo2.Visibility = Visibility.Hidden;
            }
            else
            {
                Logo.Visibility = Visibility.Hidden;
                Logo2.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Computes one lens design from the exam and prescription and stores it in lensDesigns[0].
        /// It gets keratometry, compares sag on the steep and flat meridians to choose a plain or
        /// dual-axis design, derives base curve, depth and landing angle from flat K and
        /// correction, adjusts for HVID, rounds and clamps, then renders the fluorescein image. rx
        /// must be set, because the formula reads rx.MinusSphere.
        /// </summary>
        private void CreateCRTDesigns()
        {
            if (topoExam != null)
            {
                // The diameters of a plain CRT design are read from this first instance before cc
                // is replaced below.
                clsCRT cc = new clsCRT(backSurfaceType.CRT);

                // This surface fit supplies the sag values for the toricity test and becomes the
                // design's CornealFit.
                clsZernike cornea = new clsZernike(topoExam.AnteriorCornea, 5.25);

                double baseCurve = 0;
                double rzdDepthMM = 0;
                double toricRzdDepthMM = 0;
                double rzdDepthUM = 0;
                double landingZoneAngle = 0;
                double radiusMMToAngleDegTimesTen = 0;

                // The preview maps are built only when the exam has axial power data; otherwise
                // the import button keeps its earlier content.
                if (topoExam.AnteriorCornea.AxialPower != null)
                {
                    ctlTopoMap axialTopo = new ctlTopoMap(topoExam, TopoMapType.AxialPower);
                    axialTopo.Foreground = Brushes.Black;
                    clsBestFitSphere bestFitSphere = new clsBestFitSphere(
                        topoExam.AnteriorCornea, 5, topoExam.AnteriorCornea.NoData);
                    double clearance = -0.06;
                    double toep = 0.10;

                    // Elevation is shown relative to the best-fit sphere radius, on a colour range
                    // fixed from -0.06 to 0.10 and labelled in mm.
                    ctlTopoMap bestFitTopo = new ctlTopoMap(topoExam, TopoMapType.FloatElevation,
                        bestFitSphere.R, 0, 0, 0, clearance, toep);
                    bestFitTopo.ColorTable.SetRange(clearance, toep);
                    bestFitTopo.Foreground = Brushes.Black;
                    bestFitTopo.ColorTable.SigFigs = 3;
                    bestFitTopo.ColorTable.UnitsLabel = "Units: mm";

                    // With size 20 each map gets a margin of 20 above and below and a height of
                    // 200.
                    double size = 20;
                    axialTopo.Margin = new Thickness(0, size, 0, size);
                    bestFitTopo.Margin = new Thickness(0, size, 0, size);
                    axialTopo.Height = 10 * size;
                    bestFitTopo.Height = 10 * size;
                    StackPanel topoStackPanel = new StackPanel();
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = "Axial Power";
                    topoStackPanel.Children.Add(textBlock);
                    topoStackPanel.Children.Add(axialTopo);
                    textBlock = new TextBlock();
                    textBlock.Text = "Elevation minus Best Fit Sphere";
                    topoStackPanel.Children.Add(textBlock);
                    topoStackPanel.Children.Add(bestFitTopo);
                    ImportTopoButton.Content = topoStackPanel;
                }

                // Half of each diameter gives the radius used on the cornea surface.
                double bcRadius = 0.5 * cc.BaseCurveDiameter;
                double rzdRadius = 0.5 * cc.RZDDiameter;

                // Keratometry computed from a separate fit is used only when the exam has none,
                // and it is then stored on the exam so later dialogs see the same values.
                clsKeratometry k = new clsKeratometry(new clsZernike(topoExam.AnteriorCornea, 1.5,2));
                if (topoExam.AnteriorKeratometry == null)
                {
                    topoExam.AnteriorKeratometry = new clsKeratometry(k.SteepK, k.SteepKAxis,
                     k.FlatK, k.FlatKAxis);
                }
                else
                {
                    // The exam's keratometry is copied into a new object so that k does not share
                    // the exam's instance.
                    k = new clsKeratometry(topoExam.AnteriorKeratometry.SteepK, topoExam.AnteriorKeratometry.SteepKAxis,
                     topoExam.AnteriorKeratometry.FlatK, topoExam.AnteriorKeratometry.FlatKAxis);
                }

                // Is the cornea eccentric
                clsPolarPoint2D pF = new clsPolarPoint2D(4, (k.FlatKAxis) * Math.PI / 180.0);
                // Sag at radius 4 is averaged over both ends of the flat meridian, axis and
                // axis+180 degrees converted to radians, and likewise for the steep one; delta8 is
                // their absolute difference, so flat sags -0.50 and -0.52 with steep sags -0.53
                // and -0.54 give 0.025.
                double flatSag = cornea.GetSag(pF);
                pF = new clsPolarPoint2D(4, (k.FlatKAxis + 180) * Math.PI / 180.0);
                flatSag += cornea.GetSag(pF);
                flatSag /= 2.0;
                clsPolarPoint2D pS = new clsPolarPoint2D(4, (k.SteepKAxis) * Math.PI / 180.0);
                double steepSag = cornea.GetSag(pS);
                pS = new clsPolarPoint2D(4, (k.SteepKAxis + 180) * Math.PI / 180.0);
                steepSag += cornea.GetSag(pS);
                steepSag /= 2;
                double delta8 = Math.Abs((steepSag - flatSag));


                // is the cornea toric
                bool isCornealToric = false;
                double cornealToricThreshold = 0.020; // if the difference between the power in the steepest meridian and the flattest meridian is greater than 20 microns
                // A delta8 of 0.025 selects the dual-axis design, while 0.015 keeps the plain one.
                if (delta8 >= cornealToricThreshold)
                {
                    isCornealToric = true;
                    cc = new clsCRT(backSurfaceType.CRTDualAxis);
                }
                else
                {
                    cc = new clsCRT(backSurfaceType.CRT);
                }

                // The surface fit is attached to whichever design was chosen.
                cc.CornealFit = cornea;

                // Selects which formula set below gives the starting values; the value here is 2.
                int option = 2;

                switch (option)
                {
                    case 0:
                        baseCurve = -.2 * (k.FlatK + correction) + 16.6;
                        rzdDepthUM = 7.083333 * k.FlatK - 6.78571 * (correction) + 211.1111;
                        rzdDepthMM = (rzdDepthUM * 0.001);
                        landingZoneAngle = 0.5 * k.FlatK + 11.5;
                        break;
                    case 1:
                        double ppm1 = 4;
                        clsZernike p1 = new clsZernike(topoExam.AnteriorCornea, ppm1, 7);

                        baseCurve = 337.1 / (k.FlatK + correction - 0.5);
                        double sagOffset = 0.50;
                        double cornealSagAperture = -p1.GetSag(new clsPolarPoint2D(rzdRadius, k.FlatKAxis * Math.PI / 180.0));
                        rzdDepthMM = cornealSagAperture - (baseCurve - Math.Sqrt(baseCurve * baseCurve - bcRadius * bcRadius));
                        rzdDepthMM += (sagOffset * 0.012 * correction);

                        landingZoneAngle = (180.0 / Math.PI) * p1.RadialSlope(new clsPolarPoint2D(rzdRadius / ppm1, k.FlatKAxis * Math.PI / 180.0));
                        landingZoneAngle /= ppm1;

                        break;
                    case 2:
                        // For flat K 43.00 and correction -3.00: -0.2 × 40 + 16.6 = 8.6, plus 0.2
                        // gives 8.8.
                        baseCurve = -.2 * (k.FlatK + correction) + 16.6;
                        baseCurve += 0.2;  // misc increase in small eyes to compensate for steepening with GP lenses
                        // For the same inputs: 304.58 + 20.36 + 211.11 ≈ 536.05, stored as about
                        // 0.536 in rzdDepthMM.
                        rzdDepthUM = 7.083333 * k.FlatK - 6.78571 * (correction) + 211.1111;
                        rzdDepthMM = (rzdDepthUM * 0.001);

                        // A sphere of -4.00 or lower adds 0.025; -3.00 adds nothing.
                        if (rx.MinusSphere <= -4.0)
                        {
                            rzdDepthMM += .025;  // misc increase in low minus powers to compensate for steepening with GP lenses
                        }

                        // Flat K 43.00 gives 0.5 × 43 + 11.5 = 33.
                        landingZoneAngle = 0.5 * k.FlatK + 11.5;
                        break;
                }

                // The toric depth starts equal to the plain depth and gains a step chosen by
                // delta8.
                toricRzdDepthMM = rzdDepthMM;

                // Bands: 0.020 to 0.030 adds 0.050, above 0.030 to 0.060 adds 0.075, above 0.060
                // to 0.090 adds 0.100, above 0.090 adds 0.125; a delta8 of 0.045 turns 0.536 into
                // 0.611.
                if (isCornealToric && delta8 >= cornealToricThreshold && delta8 <= 0.03)
                {
                    toricRzdDepthMM += 0.050;
                }
                if (isCornealToric && delta8 > 0.03 && delta8 <= 0.06)
                {
                    toricRzdDepthMM += 0.075;
                }
                if (isCornealToric && delta8 > 0.06 && delta8 <= 0.09)
                {
                    toricRzdDepthMM += 0.100;
                }
                if (isCornealToric && delta8 > 0.09)
                {
                    toricRzdDepthMM += 0.125;
                }

                // Exactly 11.5 skips all branches, and values from 11.2 to 11.7 match none of
                // them, so the design keeps its own diameter and angle.
                if (hvid != 11.5) // Horizontal Visible Iris HVID in mm
                {

                    // An HVID of 11.0 gives a diameter of 10 and turns an angle of 33 into 32.
                    if (hvid < 11.2)
                    {//"Small"
                        cc.OverallDiameter = 10;
                        landingZoneAngle--;
                    }
                    if ((hvid > 11.7) && (hvid <= 12.2))
                    {// "Large"
                        cc.OverallDiameter = 11;
                        landingZoneAngle += 1;;
                    }
                    // An HVID of 12.4 gives a diameter of 11.5 and adds 2 to the angle.
                    if (hvid > 12.2 && (hvid <= 12.6))
                    {
                        cc.OverallDiameter = 11.5;
                        landingZoneAngle += 2;
                    }
                    // An HVID of 12.8 gives a diameter of 12 and adds 3 to the angle.
                    if (hvid > 12.6)
                    {
                         cc.OverallDiameter = 12; //wider iris could show less conjunctiva without disturbing the edges
                        landingZoneAngle += 3; 
                    }
                }


                // The base curve is rounded to a 0.1 step, then held within 6.8 to 9.9, so 10.3
                // becomes 9.9.
                baseCurve = Theta.clsMath.RoundTo(baseCurve, 0.1);
                baseCurve = Math.Max(baseCurve, 6.8);
                baseCurve = Math.Min(baseCurve, 9.9);

                // The depth is rounded to a 0.025 step, then held within 0.475 to 0.700, so 0.450
                // becomes 0.475.
                rzdDepthMM = Theta.clsMath.RoundTo(rzdDepthMM, 0.025);
                rzdDepthMM = Math.Max(rzdDepthMM, 0.475);
                rzdDepthMM = Math.Min(rzdDepthMM, 0.700);

                // Math.Round sends midpoints to the even number, so 38.5 becomes 38 and is then
                // clamped to 36; 27.6 becomes 28 and is raised to 29.
                landingZoneAngle = Math.Round(landingZoneAngle);
                landingZoneAngle = Math.Max(landingZoneAngle, 29);
                landingZoneAngle = Math.Min(landingZoneAngle, 36);

                cc.BaseCurve = baseCurve;

                // Both indices start with the plain depth scaled by 1000, so 0.525 is stored as
                // 525; only a toric design overwrites index 1 below.
                cc.ReturnZoneDepth = new double[2];
                cc.ReturnZoneDepth[0] = 1000 * rzdDepthMM;
                cc.ReturnZoneDepth[1] = 1000 * rzdDepthMM;
                cc.LandingZoneAngle = new double[2];
                cc.LandingZoneAngle[0] = landingZoneAngle;
                cc.LandingZoneAngle[1] = landingZoneAngle;

                // delta8 is scaled by 1000 like the depths, and its axis is fixed at 0.
                cc.Delta8 = 1000 * delta8;
                cc.Delta8Axis = 0;
                // These steps round the steep axis to the nearest 5 degrees: 93 gives 186, 18.6,
                // 19, 190, then 95; a midpoint such as 92.5 goes to 18.5, rounds to even 18, and
                // ends at 90.
                radiusMMToAngleDegTimesTen = 2 * k.SteepKAxis;
                radiusMMToAngleDegTimesTen *= 0.1;
                radiusMMToAngleDegTimesTen = 10 * Math.Round(radiusMMToAngleDegTimesTen);
                radiusMMToAngleDegTimesTen *= 0.5;
                cc.Rotation = radiusMMToAngleDegTimesTen;
                if (isCornealToric)
                {
                    // The toric depth has its own 0.025 step and 0.450 to 1.000 range and goes
                    // only into index 1.
                    toricRzdDepthMM = Theta.clsMath.RoundTo(toricRzdDepthMM, 0.025);
                    toricRzdDepthMM = Math.Max(toricRzdDepthMM, 0.450);
                    toricRzdDepthMM = Math.Min(toricRzdDepthMM, 1.000);
                    cc.ReturnZoneDepth[1] = 1000 * toricRzdDepthMM;
                }


                // Update the size of the fluorescein image
                double smallestSize = FluoresceinButton.ActualHeight;

                // The image is drawn 20 pixels smaller than the button height.
                smallestSize -= 20;
                cc.UpdateFluoresceinImage((int)smallestSize, appDataPath);
                ImageBrush ib = new ImageBrush(cc.FluoresceinImage);
                FluoresceinEllipse.Fill = ib;

                // Slot 0 is the design shown, edited in the advanced window and ordered while
                // currentFluorWin is 0.
                lensDesigns[0] = cc;
            }
        }

        /// <summary>
        /// Opens the advanced editor on the current design when one exists; the GridType preference
        /// chooses a polar, square or no grid, and any other value leaves the dialog's own
        /// settings. An exception from the dialog is shown and the design kept; on OK the edited
        /// Contact replaces lensDesigns[0] and its image is redrawn.
        /// </summary>
        private void FluoresceinButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (topoExam != null && lensDesigns[0] != null)
            {
                wpfAdvanced3 w3 = new wpfAdvanced3(topoExam, lensDesigns[0], culture, appDataPath);
                bool ok = true;
                clsXML paragonXML = null;
                try
                {
                    paragonXML = new clsXML(appDataPath + "CallaNia.xml");
                }
                catch
                {
                    ok = false;
                    UpdateLog(String.Format("Cannot locate {0}", appDataPath + "CallaNia.xml"));
                }
                if (ok)
                {
                    string displayGridType = paragonXML.GetSectionEntry("Preferences", "GridType");

                    switch (displayGridType.ToLower())
                    {
                        case "polar":
                            w3.UsePolarGrid = true;
                            w3.UseSquareGrid = false;
                            break;
                        case "square":
                            w3.UseSquareGrid = true;
                            w3.UsePolarGrid = false;
                            break;
                        case "none":
                            w3.UseSquareGrid = false;
                            w3.UsePolarGrid = false;
                            break;
                    }
                }

                UpdateLog("Launching Advanced Window");
                ok = true;
                try
                {
                    w3.ShowDialog();
                }
                catch(Exception e1)
                {
                    MessageBox.Show(e1.Message);
                    ok = false;
                }
                if (ok)
                { 
                    if (w3.DialogResult == true)
                    {
                        UpdateLog("Advanced Window returned true");
                        lensDesigns[0] = w3.Contact;

                        // The image size here comes from the button's Width minus 20.
                        lensDesigns[0].UpdateFluoresceinImage((int)button.Width - 20, appDataPath);
                        ImageBrush ib1 = new ImageBrush(lensDesigns[0].FluoresceinImage);
                        FluoresceinEllipse.Fill = ib1;

                        if (topoExam.ExamInfo.Eye == eyeType.OD)
                        {
                            Logo.Visibility = Visibility.Visible;
                            Logo2.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            Logo.Visibility = Visibility.Hidden;
                            Logo2.Visibility = Visibility.Visible;
                        }
                    }
                }
                UpdateLog("Fluorescein click handled");
            } 
        }

        private void PreferencesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("Preferences menu click start");
            HandlePreferences();
            UpdateLog("Preferences menu click end");
        }

        /// <summary>
        /// Shows Preferences and on OK applies culture and radix, relabels the window, marks clinic
        /// info valid and re-enables Import before updateClinicInfo checks again. DesignClass is
        /// read before and after the dialog, and only a change rebuilds the design, when an exam
        /// and rx exist, and switches currentFluorWin. Cancel changes nothing.
        /// </summary>
        private void HandlePreferences()
        {
            clsXML paragonXML = new clsXML(appDataPath + "CallaNia.xml");
            String oldDesignString = paragonXML.GetSectionEntry("Preferences", "DesignClass");
            wpfPreferences pref1 = new wpfPreferences(path, appDataPath, userAppDataPath, culture, clinicInfo, radixIsPeriod);
            
            var result = pref1.ShowDialog();
            if (result == true)
            {
                UpdateLog("Preferences returned true");
                hasValidClinicInfo = true;
                ImportmenuItem.IsEnabled = true;
                culture = pref1.Culture;
                radixIsPeriod = pref1.RadixIsPeriod;
                UpdateLanguage();

                // Compared with the value read before the dialog opened.
                String newDesignString = paragonXML.GetSectionEntry("Preferences", "DesignClass");

                if (oldDesignString !=newDesignString)
                {
                    // Wait cursor while the design and its image are rebuilt.
                    this.Cursor = Cursors.Wait;
                    if (topoExam != null && rx != null) UpdateLenDesigns();
                    this.Cursor = Cursors.Arrow;
                    
                    if (newDesignString == "CRT")
                    {
                        currentFluorWin = 0;
                    }
                    else
                    {
                        currentFluorWin = 3;
                    }
                }

                // Re-validates clinic info; an empty required field opens Preferences again
                // through updateClinicInfo.
                updateClinicInfo();
            }
        }

        /// <summary>
        /// Reloads clinic details from CallaNia.xml. If any required field is empty it opens
        /// Preferences. Because HandlePreferences calls this method again on OK, the user keeps
        /// getting Preferences until the fields are filled or the dialog is cancelled, and a cancel
        /// disables Import.
        /// </summary>
        private void updateClinicInfo()
        {
            bool ok = true;
            clsXML paragonXML = null;
            try
            {
                paragonXML = new clsXML(appDataPath + "CallaNia.xml");
            }
            catch
            {
                ok = false;
            }

            if (ok)
            {


                clinicInfo.Address1 = paragonXML.GetSectionEntry("ClinicInfo", "address1");
                clinicInfo.Address2 = paragonXML.GetSectionEntry("ClinicInfo", "address2");
                clinicInfo.Address3 = paragonXML.GetSectionEntry("ClinicInfo", "address3");
                clinicInfo.ClinicName = paragonXML.GetSectionEntry("ClinicInfo", "clinicName");
                clinicInfo.CRTCertification = paragonXML.GetSectionEntry("ClinicInfo", "crtCertification");
                clinicInfo.Email = paragonXML.GetSectionEntry("ClinicInfo", "email");
                clinicInfo.FaxNumber = paragonXML.GetSectionEntry("ClinicInfo", "faxNumber");
                clinicInfo.FirstName = paragonXML.GetSectionEntry("ClinicInfo", "firstName");
                clinicInfo.LastName = paragonXML.GetSectionEntry("ClinicInfo", "lastName");
                clinicInfo.MiddleName = paragonXML.GetSectionEntry("ClinicInfo", "middleName");
                clinicInfo.PhoneNumber = paragonXML.GetSectionEntry("ClinicInfo", "phoneNumber");
                clinicInfo.RG4Certification = paragonXML.GetSectionEntry("ClinicInfo", "rg4Certification");
                clinicInfo.Title = paragonXML.GetSectionEntry("ClinicInfo", "title");
                clinicInfo.Laboratory = paragonXML.GetSectionEntry("ClinicInfo", "lab");
                clinicInfo.LaboratoryAccount = paragonXML.GetSectionEntry("ClinicInfo", "labAccount");
                clinicInfo.LaboratoryContact = paragonXML.GetSectionEntry("ClinicInfo", "labContact");
                String localeString = paragonXML.GetSectionEntry("ClinicInfo", "locale");

                // Only NorthAmerica shows the order menu; no branch here hides it again.
                if (localeString == "NorthAmerica")
                {
                    OrderMenuItem.Visibility = System.Windows.Visibility.Visible;
                }

                // Any of these seven fields being exactly empty marks the info invalid; others,
                // such as address2 or the fax number, may stay empty.
                if (clinicInfo.FirstName == "" ||
                   clinicInfo.LastName == "" ||
                   clinicInfo.ClinicName == "" ||
                   clinicInfo.Address1 == "" ||
                   clinicInfo.PhoneNumber == "" ||
                   clinicInfo.Email == "" ||
                   clinicInfo.Laboratory == "")
                {
                    hasValidClinicInfo = false;
                }

                if (!hasValidClinicInfo)
                {
                    // Preferences OK sets hasValidClinicInfo and calls this method again, so the
                    // check repeats; a cancel leaves it false and Import is disabled.
                    HandlePreferences();
                    if (!hasValidClinicInfo)
                    {
                        ImportmenuItem.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick one exam file and resolves the exam index for .mxf files, then clears
        /// the exam, prescription, correction and designs and disables ordering before loading and
        /// fitting the file. A reader exception is shown and leaves the cleared state in place.
        /// </summary>
        private void ImportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("Import menu click start");
            OpenFileDialog of1 = new OpenFileDialog();
            of1.RestoreDirectory = true;
            of1.Multiselect = false;
            // The file dialog starts in the program folder.
            of1.InitialDirectory = path;
            of1.Filter = "Topography Files (*.*)|*.*";
            of1.FileName = "*.*";
            var result = of1.ShowDialog();
            if (result == true)
            {
                int currentExam = -1;
                currentExam = CheckForMXFMultiExam(of1.FileName);
                if (currentExam != -1) // currentExam = -1 means that the loadFile failed
                {

                    // Empty the topoExam
                    // Empty the lensDesignList
                    topoExam = null;
                    rx = null;
                    correction = 0;
                    for (int i = 0; i < lensDesigns.Length; i++)
                    {
                        lensDesigns[i] = null;
                    }
                    // Order comes back once HandleExam has designs for the new exam.
                    PlaceOrderButton.IsEnabled = false;
                    OrderButton.IsEnabled = false;

                    try
                    {
                        bool decimalPoint = false;
                        decimalPoint = !radixIsPeriod;
                        // A comma radix preference turns decimalPoint on for the reader.
                        topoExam = new clsReadOcularExam(of1.FileName, currentExam, decimalPoint);
                        clinicInfo.PatientName = String.Format("{0} {1}", topoExam.PatientInfo.FirstName, topoExam.PatientInfo.LastName);
                        clinicInfo.PatientReference = topoExam.PatientInfo.IDNum;
                        clinicInfo.PatientEye = Enum.GetName(typeof(eyeType), topoExam.ExamInfo.Eye);
                        HandleExam();
                    }
                    catch (Exception e1)
                    {
                        MessageBox.Show(e1.Message, "Error", System.Windows.MessageBoxButton.OK);
                    }
                }

            }
            UpdateLog("Import menu click end");
        }

        /// <summary>
        /// Opens the cart dialog, then reads the order count again once it closes.
        /// </summary>
        private void CartButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("Cart button click start");
            wpfCart oc1 = new wpfCart(appDataPath, culture);
            oc1.ShowDialog();
            InitCartButton();
            UpdateLog("Cart button click end");
        }

        /// <summary>
        /// Shows the number of cart orders from CartInfo/OrderNames, a semicolon-separated list: an
        /// empty value shows 0 and disables the button, while "a;b" shows 2 and enables it. The
        /// pattern ";" has no special meaning in a regex, so the split is literal.
        /// </summary>
        private void InitCartButton()
        {
            string temp2 = new clsXML(appDataPath + "CallaNia.xml").GetSectionEntry("CartInfo", "OrderNames");

            if (temp2 == "")
            {
                CartButtonLabel.Content = ("0");
                CartButton.IsEnabled = false;
                return;
            }
            string[] OrdersFullList = Regex.Split(temp2, ";");
            CartButtonLabel.Content = string.Format("{0}", OrdersFullList.Length);
            CartButton.IsEnabled = true;
        }

        /// <summary>
        /// Opens the additional-order dialog, then refreshes the cart count.
        /// </summary>
        private void AdditionalOrderButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("Additional Order button click start");
            wpfAdditionalOrder wao1 = new wpfAdditionalOrder(culture, clinicInfo, appDataPath);
            wao1.ShowDialog();
            InitCartButton();
            UpdateLog("Additional Order button click end");
        }

        /// <summary>
        /// Hands the design at currentFluorWin with the exam, prescription and clinic info to the
        /// order dialog, then refreshes the cart count.
        /// </summary>
        private void OrderButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("Order button click start");
            wpfOrderTypeBox otb = new wpfOrderTypeBox(culture, clinicInfo, lensDesigns[currentFluorWin],
                topoExam, rx, appDataPath);
            otb.ShowDialog();
            InitCartButton();
            UpdateLog("Order button click end");
        }

        private void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {

            UpdateLog("Help menu click start");
            // Plain help file used when CallaNia.xml cannot be opened.
            String helpPath = path + "CallaNia Help.pdf";

            bool ok = true;
            clsXML paragonXML = null ;
            try
            {
                paragonXML = new clsXML(appDataPath + "CallaNia.xml");
            }
            catch
            {

                ok = false;
            }

            if (ok)
            {

                String languageString = paragonXML.GetSectionEntry("Preferences", "Culture");
                // Looks for a help file per culture, for example "CallaNia Help.de-DE.pdf", and
                // falls back to the plain file when it is missing.
                helpPath = path + String.Format("CallaNia Help.{0}.pdf", languageString);

            }

            if (!(new FileInfo(helpPath).Exists))
            {
                helpPath = path + "CallaNia Help.pdf";
            }
            // Process.Start passes the PDF path to the shell, which opens it with the associated
            // viewer.
            System.Diagnostics.Process.Start(helpPath);
            UpdateLog("Help menu click end");
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("Exit menu click start");
            // Close returns to this handler, so the end line is still logged.
            this.Close();
            UpdateLog("Exit menu click end");
        }

        /// <summary>
        /// Shows a message box with the version from the field and localized labels; the caption is
        /// the About label followed by the program name.
        /// </summary>
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("About button click start");
            String version = this.version;
            ResourceManager rm = new ResourceManager("CallaNia.strRes", System.Reflection.Assembly.GetExecutingAssembly());
            String caption = String.Format("{0} CallaNia", rm.GetString("AboutLabel", culture));
            System.Windows.MessageBox.Show(String.Format("CallaNia Software\r\n\r\n{0} {1}\r\n\r\n{2} 2009-2020\r\n\r\nCorvalen Optics\r\nCallelia Technologies", rm.GetString("VersionLabel", culture), version, rm.GetString("CopyrightLabel", culture)), caption);
            UpdateLog("About button click end");
        }
        #endregion
    }
}
