/*
 * Runs the preferences window: it loads saved settings from CallaNia.xml in the per-user data
 * folder into its controls, and writes them back when OK is pressed. The constructor fills the
 * clinic fields and builds the line used to register the program in scout.ini. Window_Loaded then
 * reads the language, grid, cylinder and lab settings, checks each external link through
 * CheckLinks, and fills the lab list from Laboratories.xml in the install folder. All five link
 * buttons go through MakeLinkToTopographer. It edits or creates config files in other programs'
 * folders, or runs MedmontLink.exe elevated, and stores the linked folder under LinkInfo. Each
 * link button's Tag holds true while its link is active, which decides between linking and
 * unlinking, and the border beside it turns green or red to match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Resources;
using System.Xml;
using Theta;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace CallaNia
{
    /// <summary>
    /// Interaction logic for wpfPreferences.xaml
    /// </summary>
    public partial class wpfPreferences : Window
    {
        /// <summary>
        /// Each member's numeric value, chinese 0 through spanish 9, is used directly as
        /// LanguagesCombo.SelectedIndex in Window_Loaded and LanguagesCombo_SelectionChanged. This
        /// order must therefore match the order of the combo's items. For example, french is 3, so
        /// the fourth item is the one mapped to fr-FR.
        /// </summary>
        private enum languageIndices
        {
            chinese,
            german,
            english,
            french,
            hebrew,
            italian,
            korean,
            portuguese,
            russian,
            spanish
        };
        /// <summary>
        /// Drives every caption in UpdateLanguage and every wpfMessageBox. It starts as the
        /// constructor argument, is replaced by the saved Culture entry in Window_Loaded and by
        /// each LanguagesCombo change, and is saved by name in OKButton_Click.
        /// </summary>
        private CultureInfo culture;
        /// <summary>
        /// Install folder, ending in a backslash; Laboratories.xml, MedmontLink.exe and
        /// CallaNia.exe are looked up in it. MakeLinkToTopographer and WriteAtlasXML have a
        /// parameter with the same name, so inside them this folder is reached only as this.path.
        /// </summary>
        private string path;
        /// <summary>
        /// Per-user data folder holding CallaNia.xml and CRTlog.txt; it also needs a trailing
        /// backslash.
        /// </summary>
        private string appDataPath;
        /// <summary>
        /// CheckLinks treats the scout.ini link as active only when a line there starts with this
        /// text. The KeratronLinkButton case of MakeLinkToTopographer writes it right after the
        /// [external programs] header.
        /// </summary>
        private string keratronString;
        /// <summary>
        /// Built from the previous data folder, so unlinking and relinking also drop lines written
        /// while the program used oldAppDataPath. CheckLinks does not accept this form as an active
        /// link.
        /// </summary>
        private string oldKeratronString;
        /// <summary>
        /// Name of the lab picked from DefaultLabBox, either as loaded from CallaNia.xml or as set
        /// by DefaultLabBox_SelectionChanged. OKButton_Click saves it as the lab entry when the
        /// custom lab box is unchecked.
        /// </summary>
        private string currentLab;
        /// <summary>
        /// Account number for currentLab. It is emptied whenever another lab is picked, and
        /// LabAcctBox shows it.
        /// </summary>
        private string currentLabAccount;
        /// <summary>
        /// Contact text from Laboratories.xml for the picked lab. It is passed to the warning shown
        /// when OK is pressed without an account number.
        /// </summary>
        private string currentLabContact;
        private int oldIndex;
        /// <summary>
        /// Starts true and changes only when OKButton_Click saves the Radix entry. The constructor
        /// argument of the same name only chooses which radio starts checked. RadixIsPeriod reports
        /// this value to the caller after the dialog closes.
        /// </summary>
        private bool radixIsPeriod = true;
        /// <summary>
        /// homepath, appdatapath and oldAppDataPath must end with a backslash, since they are
        /// joined to file names without a separator. clinicInfo may be null, which leaves the
        /// clinic fields empty. Settings stored in CallaNia.xml are loaded later, in Window_Loaded.
        /// </summary>
        public wpfPreferences(string homepath, string appdatapath, string oldAppDataPath, CultureInfo cultureInfo, clsClinicInfo clinicInfo, bool radixIsPeriod)
        {
            // Builds the XAML controls, so it has to run before any control below is touched.
            InitializeComponent();
            oldIndex = -1;
            path = homepath;
            // appDataPath has to be set before the first UpdateLog call on the next line, because
            // the log file path is built from it.
            appDataPath = appdatapath;
            UpdateLog("wpfPreferences Constructor Start");
            // The starting separator radio comes only from this argument; Window_Loaded does not
            // read the saved Radix entry.
            if (radixIsPeriod)
            {
                PeriodRadio.IsChecked = true;
            }
            else
            {
                CommaRadio.IsChecked = true;
            }
            culture = cultureInfo;
            // Captions are set now from the passed culture. Window_Loaded may replace the culture
            // and refresh them again.
            UpdateLanguage();
            if (clinicInfo != null)
            {
                UpdateClinicInfo(clinicInfo);
            }
            // With homepath "C:\App\" and appdatapath "D:\Data\", this gives "device=CallaNia,
            // C:\App\CallaNia.exe, CallaNia.ico, D:\Data\temp\".
            keratronString = string.Format("device=CallaNia, {0}CallaNia.exe, CallaNia.ico, {1}temp\\", homepath, appdatapath);
            oldKeratronString = string.Format("device=CallaNia, {0}CallaNia.exe, CallaNia.ico, {1}temp\\", homepath, oldAppDataPath);
            UpdateLog("wpfPreferences Constructor Finish");
        }

        /// <summary>
        /// Setting it changes only the field: captions stay as they are until UpdateLanguage runs
        /// again, for example on a LanguagesCombo change. After the dialog closes, the getter gives
        /// the culture chosen in it.
        /// </summary>
        public CultureInfo Culture
        {
            set
            {
                culture = value;
            }
            get
            {
                return culture;
            }
        }

        /// <summary>
        /// Read by the caller after the dialog closes. It stays true unless OK saved the settings
        /// with the comma radio checked.
        /// </summary>
        public bool RadixIsPeriod
        {
            get
            {
                return radixIsPeriod;
            }
        }

        /// <summary>
        /// Reads the saved preferences into the controls. If CallaNia.xml cannot be opened, the
        /// controls keep their XAML and constructor state, and only the captions are refreshed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLog("wpfPreferences Loaded Start");
            // OK records whether clsXML could open the settings file. The same try/catch pattern
            // guards every open of CallaNia.xml in this class, and each method opens its own
            // clsXML instance.
            bool OK = true;
            clsXML xml = null;
            try
            {
                xml = new clsXML(appDataPath + @"CallaNia.xml");
            }
            catch
            {
                OK = false;
            }
            if (OK)
            {
                //get defaults
                string langStr = xml.GetSectionEntry("Preferences", "Culture");
                // Maps the saved culture name to a culture and a combo index. Any other value,
                // including an empty entry, falls to en-US and index 2; for example, pt-BR gives
                // index 7. When the index changes, setting SelectedIndex raises
                // LanguagesCombo_SelectionChanged, which sets the same culture again and refreshes
                // the captions.
                switch (langStr)
                {
                    case "de-DE":
                        culture = CultureInfo.CreateSpecificCulture("de-DE");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.german;
                        break;
                    case "es-ES":
                        culture = CultureInfo.CreateSpecificCulture("es-ES");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.spanish;
                        break;
                    case "fr-FR":
                        culture = CultureInfo.CreateSpecificCulture("fr-FR");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.french;
                        break;
                    case "it-IT":
                        culture = CultureInfo.CreateSpecificCulture("it-IT");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.italian;
                        break;
                    case "pt-BR":
                        culture = CultureInfo.CreateSpecificCulture("pt-BR");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.portuguese;
                        break;
                    case "he-IL":
                        culture = CultureInfo.CreateSpecificCulture("he-IL");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.hebrew;
                        break;
                    case "ko-KR":
                        culture = CultureInfo.CreateSpecificCulture("ko-KR");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.korean;
                        break;
                    case "ru-RU":
                        culture = CultureInfo.CreateSpecificCulture("ru-RU");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.russian;
                        break;
                    case "zh-CN":
                        culture = CultureInfo.CreateSpecificCulture("zh-CN");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.chinese;
                        break;
                    default:
                        culture = CultureInfo.CreateSpecificCulture("en-US");
                        LanguagesCombo.SelectedIndex = (int)languageIndices.english;
                        break;
                }
                // NoGridRadio is checked first as the fallback, so a GridType of None, an empty
                // one or an unknown one leaves no grid. The comparisons ignore case, so Polar as
                // written by OKButton_Click matches polar.
                string GridType = xml.GetSectionEntry("Preferences", "GridType");
                NoGridRadio.IsChecked = true;
                if (GridType.ToLower() == "polar")
                {
                    PolarGridRadio.IsChecked = true;
                }
                if (GridType.ToLower() == "square")
                {
                    SquareGridRadio.IsChecked = true;
                }
                // Any CylForm other than plus, in any case and including an empty entry, selects
                // minus cylinder.
                if (xml.GetSectionEntry("Preferences", "CylForm").ToLower() == "plus")
                {
                    PlusCylRadio.IsChecked = true;
                }
                else
                {
                    MinusCylRadio.IsChecked = true;
                }
                // Sets each link border and button Tag before the lab list is built. The Tags need
                // to hold a bool before a link button is clicked, because MakeLinkToTopographer
                // casts them with (bool).
                CheckLinks(xml);
                // labCustom has to be exactly "true", as OKButton_Click writes it. In that case
                // the saved lab name and account go into the free-text box instead of the list.
                if (xml.GetSectionEntry("ClinicInfo", "labCustom") == "true")
                {
                    CustomLabCheckBox.IsChecked = true;
                    CustomLabBox.Visibility = Visibility.Visible;
                    DefaultLabBox.Visibility = Visibility.Hidden;
                    CustomLabBox.Text = xml.GetSectionEntry("ClinicInfo", "lab");
                    LabAcctBox.Text = xml.GetSectionEntry("ClinicInfo", "labAccount");
                }
                else
                {
                    // With no custom lab, the account box is filled later, by UpdateLabComboBox,
                    // when it finds the saved lab in the list.
                    CustomLabCheckBox.IsChecked = false;
                    CustomLabBox.Visibility = Visibility.Hidden;
                    DefaultLabBox.Visibility = Visibility.Visible;
                }
                // Called only when CallaNia.xml opened here. UpdateLabComboBox opens the file
                // again itself to read the locale and the saved lab.
                UpdateLabComboBox();
            }
            // Runs even when CallaNia.xml failed to open, so the captions always follow the current
            // culture.
            UpdateLanguage();
            UpdateLog("wpfPreferences Loaded End");
        }

        private void UpdateLabComboBox()
        {
            UpdateLog("wpfPreferences UpdateLabComboBox Start");
            // Used when CallaNia.xml cannot be opened, or its locale entry is empty. Every lab
            // tagged NorthAmerica is then listed; without the file no lab is reselected.
            Locale locale = Locale.NorthAmerica;
            bool OK = true;
            clsXML xml = null;
            try
            {
                xml = new clsXML(appDataPath + @"CallaNia.xml");
            }
            catch
            {
                OK = false;
            }
            if (OK)
            {
                string localeString = xml.GetSectionEntry("ClinicInfo", "locale");
                // The locale entry must name a Locale member exactly. An unknown value makes
                // Enum.Parse throw; an empty one, before the clinic is set up, keeps NorthAmerica.
                if (localeString != "")
                    locale = (Locale)Enum.Parse(typeof(Locale), localeString);
                // These three are read only when the file opened; otherwise they keep their
                // earlier values. The reselect loop below compares each item against currentLab.
                currentLab = xml.GetSectionEntry("ClinicInfo", "lab");
                currentLabAccount = xml.GetSectionEntry("ClinicInfo", "labAccount");
                currentLabContact = xml.GetSectionEntry("ClinicInfo", "labContact");
            }
            else
            {
                UpdateLog(string.Format("wpfPreferences UpdateLabComboBox Error opening {0}", appDataPath + @"CallaNia.xml"));
            }

            // Laboratories.xml is read from the install folder, not from the data folder. When the
            // file is missing or cannot be loaded, DefaultLabBox stays as it was and the problem
            // is only logged.
            FileInfo fiLab = new FileInfo(path + @"Laboratories.xml");
            if (fiLab.Exists)
            {
                XmlDocument document = new XmlDocument();
                try
                {
                    document.Load(fiLab.FullName);
                }
                catch
                {
                    OK = false;
                }
                if (OK)
                {
                    XmlNodeList nodes = document.DocumentElement.ChildNodes;
                    // The version is 1.0 when the root has no version child, and when there are
                    // several the last one wins. Labs are read only from a 1.0 file, so a file
                    // with any other version adds no labs.
                    string version = "1.0";
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        XmlNode node = nodes[i];
                        if (node.Name.ToLower() == "version")
                        {
                            version = node.InnerText;
                        }
                    }
                    if (version == "1.0")
                    {
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            XmlNode node = nodes[i];
                            // Each laboratory element supplies a name and a locale. Child names
                            // are matched case-insensitively, and unknown children are ignored.
                            if (node.Name.ToLower() == "laboratory")
                            {
                                XmlNodeList nodes2 = node.ChildNodes;
                                string name = "";
                                // A lab without a locale element stays Other, so it is listed only
                                // when the clinic's locale is Other too.
                                Locale labLocale = Locale.Other;
                                for (int j = 0; j < nodes2.Count; j++)
                                {
                                    XmlNode node2 = nodes2[j];
                                    switch (node2.Name.ToLower())
                                    {
                                        case "name":
                                            name = node2.InnerText;
                                            break;
                                        case "contact":
                                            string contact = node2.InnerText;
                                            break;
                                        case "locale":
                                            // Spaces are removed before parsing, so "North
                                            // America" in the file matches the NorthAmerica
                                            // member. A value that names no member makes
                                            // Enum.Parse throw.
                                            string labLocaleStr = node2.InnerText.Replace(" ", "");
                                            labLocale = (Locale)Enum.Parse(typeof(Locale), labLocaleStr);
                                            break;
                                    }
                                }
                                // A lab is listed when its locale equals the clinic's. When the
                                // clinic's locale is Other, every lab is listed. For example, a
                                // NorthAmerica clinic lists only the NorthAmerica labs.
                                if (labLocale == locale || locale == Locale.Other)
                                {
                                    ComboBoxItem item = new ComboBoxItem();
                                    item.Content = name;
                                    DefaultLabBox.Items.Add(item);
                                }
                            }
                        }
                        // Clears the selection, then selects the item whose text equals the saved
                        // lab. If names repeat, the last match stays selected.
                        DefaultLabBox.SelectedIndex = -1;
                        for (int i = 0; i < DefaultLabBox.Items.Count; i++)
                        {
                            if ((string)( DefaultLabBox.Items[i] as ComboBoxItem ).Content == currentLab)
                            {
                                // Changing SelectedIndex raises DefaultLabBox_SelectionChanged,
                                // which empties currentLabAccount and LabAcctBox. Saving the
                                // account first and restoring it afterwards keeps the account read
                                // from CallaNia.xml.
                                string saveAccount = currentLabAccount;
                                DefaultLabBox.SelectedIndex = i;
                                currentLabAccount = saveAccount;
                                LabAcctBox.Text = currentLabAccount;
                            }
                        }
                    }
               }
               else
               {
                    UpdateLog(string.Format("wpfPreferences UpdateLabComboBox Error opening {0}", fiLab.FullName));
               }
            }
            else
            {
                UpdateLog(string.Format("wpfPreferences UpdateLabComboBox Error opening {0}", path + @"Laboratories.xml"));
            }
        }

        /// <summary>
        /// Looks up the picked lab by name in Laboratories.xml to get its contact, then makes it
        /// the current lab with an empty account, so an account typed for the previous lab is not
        /// carried over. If the file is missing or unreadable, or no laboratory has that name,
        /// currentLab is left as it was.
        /// </summary>
        private void DefaultLabBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cBox = sender as ComboBox;
            ComboBoxItem cBoxItem = cBox.Items[cBox.SelectedIndex] as ComboBoxItem;
            FileInfo fiLab = new FileInfo(path + @"Laboratories.xml");
            if (fiLab.Exists)
            {
                bool OK = true;
                XmlDocument document = new XmlDocument();
                try
                {
                    document.Load(fiLab.FullName);
                }
                catch
                {
                    OK = false;
                }
                if (OK)
                {
                    // Unlike UpdateLabComboBox, this pass checks neither the file's version nor
                    // the lab locale. Every laboratory with a matching name overwrites the fields,
                    // so the last one wins.
                    XmlNodeList nodes = document.DocumentElement.ChildNodes;
                    foreach (XmlNode node in nodes)
                    {
                        if (node.Name.ToLower() == "laboratory")
                        {
                            XmlNodeList nodes2 = node.ChildNodes;
                            string name = "";
                            string contact = "";
                            foreach (XmlNode node2 in nodes2)
                            {
                                switch (node2.Name.ToLower())
                                {
                                    case "name":
                                        name = node2.InnerText;
                                        break;
                                    case "contact":
                                        contact = node2.InnerText;
                                        break;
                                }
                            }
                            if (name == (string)cBoxItem.Content)
                            {
                                currentLab = name;
                                currentLabAccount = "";
                                currentLabContact = contact;
                                LabAcctBox.Text = currentLabAccount;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Re-reads every caption from the CallaNia.strRes resources for the current culture. The
        /// XAML texts are only design-time defaults.
        /// </summary>
        private void UpdateLanguage()
        {
            // Captions are looked up on each call with the current culture. A key missing for that
            // culture falls back along the resource culture chain, as ResourceManager does.
            ResourceManager resMan = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());
            OKButton.Content = resMan.GetString("OKButtonLabel", culture);
            CancelButton.Content = resMan.GetString("CancelButtonLabel", culture);
            ClinicTab.Header = resMan.GetString("ClinicLabel", culture);
            SettingsTab.Header = resMan.GetString("SettingsLabel", culture);
            LinksTab.Header = resMan.GetString("LinksLabel", culture);
            PrefWindow.Title = resMan.GetString("PrefMenuLabel", culture);
            LanguageLabel.Content = resMan.GetString("LanguageLabel", culture);
            GridLabel.Content = resMan.GetString("GridLabel", culture);
            NoGridRadio.Content = resMan.GetString("NoneLabel", culture);
            PolarGridRadio.Content = resMan.GetString("PolarLabel", culture);
            SquareGridRadio.Content = resMan.GetString("SquareLabel", culture);
            CylFormLabel.Content = resMan.GetString("CylinderFormLabel", culture);
            PlusCylRadio.Content = resMan.GetString("PlusLabel", culture);
            MinusCylRadio.Content = resMan.GetString("MinusLabel", culture);
            TextBlock KeratronText = (TextBlock)KeratronLinkButton.Content;
            // LinkToLabel holds "..." as a placeholder. Each link button gets that text with the
            // placeholder replaced by its own device name, so one resource serves all five
            // buttons.
            string str = resMan.GetString("LinkToLabel", culture);
            str = str.Replace("...", "Keratron/Piccolo");
            KeratronText.Text = str;
            TextBlock AtlasText = (TextBlock)AtlasLinkButton.Content;
            str = resMan.GetString("LinkToLabel", culture);
            str = str.Replace("...", "CZM Atlas 9000");
            AtlasText.Text = str;
            TextBlock MedmontText = (TextBlock)MedmontLinkButton.Content;
            str = resMan.GetString("LinkToLabel", culture);
            str = str.Replace("...", "Medmont");
            MedmontText.Text = str;
            TextBlock EasygraphText = (TextBlock)EasygraphLinkButton.Content;
            str = resMan.GetString("LinkToLabel", culture);
            str = str.Replace("...", "Oculus Easygraph");
            EasygraphText.Text = str;
            TextBlock KeratographText = (TextBlock)KeratographLinkButton.Content;
            str = resMan.GetString("LinkToLabel", culture);
            str = str.Replace("...", "Oculus Keratograph");
            KeratographText.Text = str;
            TitleLabel.Content = resMan.GetString("TitleLabel", culture);
            // An asterisk marks each field that OKButton_Click requires: first name, last name,
            // clinic, first address line, phone, email and the default lab. For example, the first
            // address line gets AddressLabel followed by "1*".
            FNameLabel.Content = resMan.GetString("FirstNameLabel", culture) + "*";
            MNameLabel.Content = resMan.GetString("MiddleNameLabel", culture);
            LNameLabel.Content = resMan.GetString("LastNameLabel", culture) + "*";
            ClinicNameLabel.Content = resMan.GetString("ClinicLabel", culture) + "*";
            Address1Label.Content = resMan.GetString("AddressLabel", culture) + "1*";
            Address2Label.Content = resMan.GetString("AddressLabel", culture) + "2";
            Address3Label.Content = resMan.GetString("AddressLabel", culture) + "3";
            PhoneLabel.Content = resMan.GetString("PhoneLabel", culture) + "*";
            FaxLabel.Content = resMan.GetString("FaxLabel", culture);
            EmailLabel.Content = resMan.GetString("EmailLabel", culture) + "*";
            // CRT stays untranslated and is placed before the translated word.
            CRTCertLabel.Content = "CRT " + resMan.GetString("CertificationLabel", culture);
            DefaultLabLabel.Content = resMan.GetString("DefaultLabLabel", culture) + "*";
            LabAcctLabel.Content = resMan.GetString("LabAcctNumLabel", culture);
            CustomLabCheckBox.Content = resMan.GetString("UseOtherLaboratoryLabel", culture);
        }

        /// <summary>
        /// Copies the clinic details passed by the caller into the twelve text boxes.
        /// OKButton_Click writes them back under ClinicInfo with lowercase-first keys such as
        /// firstName.
        /// </summary>
        private void UpdateClinicInfo(clsClinicInfo clinicInfo)
        {
            TitleBox.Text = clinicInfo.Title;
            FNameBox.Text = clinicInfo.FirstName;
            MIBox.Text = clinicInfo.MiddleName;
            LNameBox.Text = clinicInfo.LastName;
            ClinicBox.Text = clinicInfo.ClinicName;
            Address1Box.Text = clinicInfo.Address1;
            Address2Box.Text = clinicInfo.Address2;
            Address3Box.Text = clinicInfo.Address3;
            PhoneBox.Text = clinicInfo.PhoneNumber;
            FaxBox.Text = clinicInfo.FaxNumber;
            EmailBox.Text = clinicInfo.Email;
            CRTCertBox.Text = clinicInfo.CRTCertification;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first error, and only then are the settings
        /// saved. The missing-account check only warns and then goes on to save.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("OKButton_Click start");
            // && binds tighter than ||, so this reads: no list lab while the custom box is
            // unchecked, or the custom box checked with empty text. For example, custom checked
            // with CustomLabBox empty shows Message4, and nothing is saved.
            if (DefaultLabBox.SelectedIndex == -1 && CustomLabCheckBox.IsChecked == false || (CustomLabBox.Text == "" && CustomLabCheckBox.IsChecked == true))
            {
                wpfMessageBox optionsMsgBox = new wpfMessageBox("ErrorLabel", "Message4", "OKButtonLabel", culture, "", "");
                optionsMsgBox.ShowDialog();
                return;
            }
            else if (FNameBox.Text == "" || LNameBox.Text == "" || ClinicBox.Text == "" || Address1Box.Text == "" || PhoneBox.Text == "" || EmailBox.Text == "")
            {
                wpfMessageBox optionsMsgBox = new wpfMessageBox("ErrorLabel", "Message10", "OKButtonLabel", culture, "", "");
                optionsMsgBox.ShowDialog();
                return;
            }
            else if (LabAcctBox.Text == "" && CustomLabCheckBox.IsChecked == false)
            {
                wpfMessageBox optionsMsgBox = new wpfMessageBox("WarningLabel", "Message2", "OKButtonLabel", culture, "...", currentLabContact);
                optionsMsgBox.ShowDialog();
            }
            bool OK = true;
            clsXML xml = null;
            try
            {
                xml = new clsXML(appDataPath + @"CallaNia.xml");
            }
            catch
            {
                OK = false;
            }
            if (OK)
            {
                // Saving starts here; nothing before this point touches CallaNia.xml.
                xml.SetSectionEntry("Preferences", "Culture", culture.Name);
                // DesignClass is always written as CRT.
                xml.SetSectionEntry("Preferences", "DesignClass", "CRT");
                // Each checked radio writes its own value. Window_Loaded reads GridType and
                // CylForm back ignoring case.
                if (NoGridRadio.IsChecked.Value)
                {
                    xml.SetSectionEntry("Preferences", "GridType", "None");
                }
                if (PolarGridRadio.IsChecked.Value)
                {
                    xml.SetSectionEntry("Preferences", "GridType", "Polar");
                }
                if (SquareGridRadio.IsChecked.Value)
                {
                    xml.SetSectionEntry("Preferences", "GridType", "Square");
                }
                if (PlusCylRadio.IsChecked.Value)
                {
                    xml.SetSectionEntry("Preferences", "CylForm", "Plus");
                }
                if (MinusCylRadio.IsChecked.Value)
                {
                    xml.SetSectionEntry("Preferences", "CylForm", "Minus");
                }
                // The radix is saved, and the field is updated for the caller, only here. A failed
                // open leaves radixIsPeriod unchanged.
                if (PeriodRadio.IsChecked.Value == true)
                {
                    xml.SetSectionEntry("Preferences", "Radix", "Period");
                    radixIsPeriod = true;
                }
                if (CommaRadio.IsChecked.Value == true)
                {
                    xml.SetSectionEntry("Preferences", "Radix", "Comma");
                    radixIsPeriod = false;
                }
                xml.SetSectionEntry("ClinicInfo", "title", TitleBox.Text);
                xml.SetSectionEntry("ClinicInfo", "firstName", FNameBox.Text);
                xml.SetSectionEntry("ClinicInfo", "middleName", MIBox.Text);
                xml.SetSectionEntry("ClinicInfo", "lastName", LNameBox.Text);
                xml.SetSectionEntry("ClinicInfo", "clinicName", ClinicBox.Text);
                xml.SetSectionEntry("ClinicInfo", "address1", Address1Box.Text);
                xml.SetSectionEntry("ClinicInfo", "address2", Address2Box.Text);
                xml.SetSectionEntry("ClinicInfo", "address3", Address3Box.Text);
                xml.SetSectionEntry("ClinicInfo", "crtCertification", CRTCertBox.Text);
                xml.SetSectionEntry("ClinicInfo", "phoneNumber", PhoneBox.Text);
                xml.SetSectionEntry("ClinicInfo", "faxNumber", FaxBox.Text);
                xml.SetSectionEntry("ClinicInfo", "email", EmailBox.Text);
                // A custom lab stores the typed name with labCustom "true". Otherwise currentLab
                // is stored, so a lab from the list is saved by its name. The account box is saved
                // in both cases.
                if (CustomLabCheckBox.IsChecked == true)
                {
                    xml.SetSectionEntry("ClinicInfo", "lab", CustomLabBox.Text);
                    xml.SetSectionEntry("ClinicInfo", "labCustom", "true");
                }
                else
                {
                    xml.SetSectionEntry("ClinicInfo", "lab", currentLab);
                    xml.SetSectionEntry("ClinicInfo", "labCustom", "false");
                }
                xml.SetSectionEntry("ClinicInfo", "labAccount", LabAcctBox.Text);
            }
            else
            {
                UpdateLog(string.Format("wpfPreferences OK button click Error opening {0}", appDataPath + @"CallaNia.xml"));
            }
            // The dialog closes with true even when CallaNia.xml could not be opened and nothing
            // was saved. That failure is only logged.
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Reads each stored link folder from LinkInfo and decides, device by device, whether the
        /// link still holds. Each border starts red with Tag false and turns green with Tag true
        /// only when its test passes, so an empty entry or a vanished folder shows as unlinked.
        /// </summary>
        private void CheckLinks(clsXML xml)
        {
            UpdateLog("CheckLinks start");
            string link = xml.GetSectionEntry("LinkInfo", "MedmontLink");
            MedmontBorder.BorderBrush = Brushes.Red;
            MedmontLinkButton.Tag = false;
            // The Medmont link counts only if both the stored folder and CallaNia.LinkSettings
            // inside it exist; the file's contents are not read.
            if (link != "" && ( new DirectoryInfo(link) ).Exists && ( new FileInfo(link + "CallaNia.LinkSettings") ).Exists)
            {
                MedmontBorder.BorderBrush = Brushes.Green;
                MedmontLinkButton.Tag = true;
            }
            link = xml.GetSectionEntry("LinkInfo", "KeratronLink");
            KeratronBorder.BorderBrush = Brushes.Red;
            KeratronLinkButton.Tag = false;
            // scout.ini is read line by line. Only the current keratronString counts, so a line
            // built with the old data folder leaves this link red.
            if (link != "" && (new DirectoryInfo(link)).Exists)
            {
                string fileStr = link + "scout.ini";
                if ((new FileInfo(fileStr)).Exists)
                {
                    FileStream fStream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                    StreamReader sReader = new StreamReader(fStream);
                    while (!sReader.EndOfStream)
                    {
                        string str = sReader.ReadLine();
                        if (str.StartsWith(keratronString))
                        {
                            KeratronBorder.BorderBrush = Brushes.Green;
                            KeratronLinkButton.Tag = true;
                        }
                    }
                    sReader.Close();
                    fStream.Dispose();
                }
            }
            link = xml.GetSectionEntry("LinkInfo", "AtlasLink");
            AtlasBorder.BorderBrush = Brushes.Red;
            AtlasLinkButton.Tag = false;
            // For Atlas, this looks for the file under Atlas\Plugin below the stored folder.
            if (link != "" && ( new DirectoryInfo(link) ).Exists && ( new FileInfo(link + "Atlas\\Plugin\\CallaNia.xml") ).Exists)
            {
                AtlasBorder.BorderBrush = Brushes.Green;
                AtlasLinkButton.Tag = true;
            }
            link = xml.GetSectionEntry("LinkInfo", "EasygraphLink");
            EasyGraphBorder.BorderBrush = Brushes.Red;
            EasygraphLinkButton.Tag = false;
            if (link != "" && (new DirectoryInfo(link)).Exists)
            {
                string fileStr = link + "EASYGRPH.CFG";
                if ((new FileInfo(fileStr)).Exists)
                {
                    FileStream fStream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                    StreamReader sReader = new StreamReader(fStream);
                    while (!sReader.EndOfStream)
                    {
                        string str = sReader.ReadLine();
                        // Easygraph and Keratograph count as linked when any line of their config
                        // file starts with VendorTitle=CallaNia.
                        if (str.StartsWith("VendorTitle=CallaNia"))
                        {
                            EasyGraphBorder.BorderBrush = Brushes.Green;
                            EasygraphLinkButton.Tag = true;
                        }
                    }
                    sReader.Close();
                    fStream.Dispose();
                }
            }
            link = xml.GetSectionEntry("LinkInfo", "KeratographLink");
            KeratographBorder.BorderBrush = Brushes.Red;
            KeratographLinkButton.Tag = false;
            if (link != "" && (new DirectoryInfo(link)).Exists)
            {
                // TOPO.CFG gets the same VendorTitle test as EASYGRPH.CFG above.
                string fileStr = link + "TOPO.CFG";
                if ((new FileInfo(fileStr)).Exists)
                {
                    FileStream fStream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                    StreamReader sReader = new StreamReader(fStream);
                    while (!sReader.EndOfStream)
                    {
                        string str = sReader.ReadLine();
                        if (str.StartsWith("VendorTitle=CallaNia"))
                        {
                            KeratographBorder.BorderBrush = Brushes.Green;
                            KeratographLinkButton.Tag = true;
                        }
                    }
                    sReader.Close();
                    fStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Shared click handler for the five link buttons. The button's Name selects the case in
        /// MakeLinkToTopographer, and the empty path tells the linking branches to start from their
        /// default folders.
        /// </summary>
        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateLog("LinkButton_Click start");
            Button button = sender as Button;
            MakeLinkToTopographer(button.Name, "");
        }

        /// <summary>
        /// Toggles one device link. When the button's Tag is true it asks before unlinking.
        /// Otherwise it links: first at the given path or a default folder, and, if that folder is
        /// missing, at one picked in a folder browser, which calls this method again. The parameter
        /// path hides the install-folder field, which is why this.path is used for CallaNia.exe and
        /// MedmontLink.exe. A successful link stores the folder under LinkInfo so that CheckLinks
        /// can test it on the next load.
        /// </summary>
        private void MakeLinkToTopographer(string buttonName, string path)
        {
            bool OK = true;
            clsXML xml = null;
            try
            {
                xml = new clsXML(appDataPath + @"CallaNia.xml");
            }
            catch
            {
                OK = false;
            }
            if (OK)
            {
                // If CallaNia.xml cannot be opened, no button does anything.
                string fileStr = "";
                switch (buttonName)
                {
                    case "KeratronLinkButton":
                        UpdateLog("KeratronLink start");
                        if ((bool)KeratronLinkButton.Tag)
                        {
                            wpfMessageBox optionsMsgBox = new wpfMessageBox("WarningLabel", "Query3", "YesLabel", "NoLabel", culture, "...", "Keratron");
                            optionsMsgBox.ShowDialog();
                            // Unlinking goes ahead only when the dialog's Result is OK; any other
                            // result leaves the link as it is.
                            if (optionsMsgBox.Result == wpfMessageBoxResult.OK)
                            {
                                //unLink
                                path = xml.GetSectionEntry("LinkInfo", "KeratronLink");
                                fileStr = path + "scout.ini";
                                FileInfo fi = new FileInfo(fileStr);
                                string tempFiLoc = path + "CallaNia.temp";
                                if (fi.Exists)
                                {
                                    // The file is copied to CallaNia.temp in the same folder,
                                    // leaving out each line that starts with either form of
                                    // keratronString. Every other line is kept as it was.
                                    FileStream fstream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                                    StreamReader sreader = new StreamReader(fstream);
                                    FileStream fStreamNew = new FileStream(tempFiLoc, FileMode.Create, FileAccess.Write);
                                    StreamWriter sWriter = new StreamWriter(fStreamNew);
                                    while (!sreader.EndOfStream)
                                    {
                                        string str = sreader.ReadLine();
                                        if (!str.StartsWith(keratronString) && !str.StartsWith(oldKeratronString))
                                        {
                                            sWriter.WriteLine(str);
                                        }
                                    }
                                    sWriter.Close();
                                    fStreamNew.Dispose();
                                    sreader.Close();
                                    fstream.Dispose();
                                    fi = new FileInfo(tempFiLoc);
                                    // Replace puts the temp content in place of scout.ini and
                                    // keeps the previous scout.ini as scout.ini.bak.
                                    fi.Replace(fileStr, fileStr + ".bak");
                                    fi.Delete();
                                }
                                else
                                {
                                    UpdateLog(string.Format("Error finding {0}", fileStr));
                                }
                                // The border turns red even when scout.ini was missing and nothing
                                // was changed.
                                KeratronBorder.BorderBrush = Brushes.Red;
                                KeratronLinkButton.Tag = false;
                            }
                        }
                        else
                        {
                            // An empty path means a button click, so the default folder is tried
                            // first. For example, with no C:\Keratron\ folder the browser opens,
                            // and a picked folder D:\Kt comes back into this method as D:\Kt\.
                            if (path == "")
                            {
                                path = "C:\\Keratron\\";
                            }
                            UpdateLog("enable keratron link");
                            for (int i = 0; i < 1; i++)
                            {
                                DirectoryInfo di = new DirectoryInfo(path);
                                if (di.Exists)
                                {
                                    fileStr = path + "scout.ini";
                                    string tempFiLoc = path + "CallaNia.temp";
                                    FileInfo fi = new FileInfo(fileStr);
                                    if (fi.Exists)
                                    {
                                        FileStream fstream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                                        StreamReader sreader = new StreamReader(fstream);
                                        FileStream fStreamNew = new FileStream(tempFiLoc, FileMode.Create, FileAccess.Write);
                                        StreamWriter sWriter = new StreamWriter(fStreamNew);
                                        // external records whether the [external programs] header
                                        // line was found.
                                        bool external = false;
                                        while (!sreader.EndOfStream)
                                        {
                                            string str = sreader.ReadLine();
                                            // Old program lines are dropped, the header line
                                            // itself is copied, and the current line is written
                                            // straight after it, so exactly one program line ends
                                            // up under the header. For example, header, old line,
                                            // other line becomes header, new line, other line.
                                            if (!str.StartsWith(keratronString) && !str.StartsWith(oldKeratronString))
                                            {
                                                sWriter.WriteLine(str);
                                            }
                                            if (str.StartsWith("[external programs]"))
                                            {
                                                external = true;
                                                sWriter.WriteLine(keratronString);
                                            }
                                        }
                                        // Without a header, one is appended at the end of the file
                                        // with the program line below it.
                                        if (!external)
                                        {
                                            sWriter.WriteLine("[external programs]");
                                            sWriter.WriteLine(keratronString);
                                        }
                                        sWriter.Close();
                                        fStreamNew.Dispose();
                                        sreader.Close();
                                        fstream.Dispose();
                                        fi = new FileInfo(tempFiLoc);
                                        fi.Replace(fileStr, fileStr + ".bak");
                                        fi.Delete();
                                    }
                                    // The folder is stored and shown green whether or not
                                    // scout.ini existed. If it was missing, CheckLinks finds no
                                    // matching line and shows red again on the next load.
                                    xml.SetSectionEntry("LinkInfo", "KeratronLink", path);
                                    KeratronBorder.BorderBrush = Brushes.Green;
                                    KeratronLinkButton.Tag = true;
                                }
                                else
                                {
                                    // FolderBrowserDialog comes from Windows Forms. The picked
                                    // folder gets a trailing backslash before the recursive call,
                                    // so file names can be appended to it.
                                    System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                                    dlg.ShowNewFolderButton = false;
                                    dlg.Description = "Please locate ...Keratron\\ folder";
                                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        MakeLinkToTopographer(buttonName, dlg.SelectedPath + "\\");
                                    }
                                    else
                                    {
                                        // Cancelling the browser ends the attempt with an error
                                        // box, and nothing is stored.
                                        wpfMessageBox errorMsgBox = new wpfMessageBox("ErrorLabel", "ErrorMessage3", "OKButtonLabel", culture, "...", "Keratron");
                                        errorMsgBox.ShowDialog();
                                    }
                                }
                            }//end true for loop
                        }
                        break;
                    case "MedmontLinkButton":
                        UpdateLog("MedmontLink start");
                        if ((bool)MedmontLinkButton.Tag)
                        {
                            wpfMessageBox optionsMsgBox = new wpfMessageBox("WarningLabel", "Query3", "YesLabel", "NoLabel", culture, "...", "Medmont");
                            optionsMsgBox.ShowDialog();
                            if (optionsMsgBox.Result == wpfMessageBoxResult.OK)
                            {
                                UpdateLog("Disabling Medmont Link");
                                // disable stays true unless the helper leaves the settings file in
                                // place or something inside the try throws. Only in those cases
                                // does the link stay green.
                                bool disable = true;
                                try
                                {
                                    path = xml.GetSectionEntry("LinkInfo", "MedmontLink");
                                    fileStr = path + "CallaNia.LinkSettings";
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    // The runas verb asks Windows to start MedmontLink.exe
                                    // elevated. Declining the prompt makes Process.Start throw,
                                    // and the catch below turns that into a failed unlink.
                                    startInfo.Verb = "runas";
                                    startInfo.FileName = this.path + "MedmontLink.exe";
                                    string argPath = fileStr;
                                    // Each space in the path is passed as "?", so the path reaches
                                    // the helper as one argument with no spaces.
                                    argPath = argPath.Replace(" ", "?");
                                    startInfo.Arguments = "disable " + argPath;
                                    UpdateLog(string.Format("startInfo.Arguments = {0}", startInfo.Arguments));
                                    Process process = Process.Start(startInfo);
                                    process.WaitForExit();
                                    // The helper is judged only by its effect: if
                                    // CallaNia.LinkSettings still exists after the helper exits,
                                    // unlinking counts as failed.
                                    if ((new FileInfo(fileStr)).Exists)
                                    {
                                        UpdateLog(string.Format("UAC False {0}", fileStr));
                                        disable = false;
                                    }
                                    else
                                    {
                                        UpdateLog("UAC true");
                                    }
                                    // When the linked folder's name contains Studio 4 or Studio 5,
                                    // the twin folder whose name differs only in 4 versus 5 is
                                    // also cleared, if its settings file exists. The result of
                                    // that second run does not change disable.
                                    if (fileStr.Contains("Medmont Studio 4"))
                                    {
                                        fileStr = fileStr.Replace("Medmont Studio 4", "Medmont Studio 5");
                                        if ((new FileInfo(fileStr)).Exists)
                                        {
                                            argPath = fileStr;
                                            argPath = argPath.Replace(" ", "?");
                                            startInfo.Arguments = "disable " + argPath;
                                            UpdateLog(string.Format("Medmont 4 startInfo.Arguments = {0}", startInfo.Arguments));
                                            process = Process.Start(startInfo);
                                            process.WaitForExit();
                                        }
                                    }
                                    else if (fileStr.Contains("Medmont Studio 5"))
                                    {
                                        fileStr = fileStr.Replace("Medmont Studio 5", "Medmont Studio 4");
                                        if ((new FileInfo(fileStr)).Exists)
                                        {
                                            argPath = fileStr;
                                            argPath = argPath.Replace(" ", "?");
                                            startInfo.Arguments = "disable " + argPath;
                                            UpdateLog(string.Format("Medmont 5 startInfo.Arguments = {0}", startInfo.Arguments));
                                            process = Process.Start(startInfo);
                                            process.WaitForExit();
                                        }
                                    }
                                }
                                catch
                                {
                                    UpdateLog("Disable failed");
                                    disable = false;
                                }
                                if (disable)
                                {
                                    UpdateLog("Turning Red");
                                    MedmontBorder.BorderBrush = Brushes.Red;
                                    MedmontLinkButton.Tag = false;
                                }
                            }
                        }
                        else
                        {
                            UpdateLog("Enabling Medmont Link");
                            // ProgramFilesPathX86 is the base of every default folder tried below.
                            Theta.clsSpecialFolders specialFolders = new clsSpecialFolders();
                            if (path == "")
                            {
                                //Program Files
                                path = specialFolders.ProgramFilesPathX86 + @"\Medmont\Medmont Studio 4\Links\";
                            }
                            fileStr = path + "CallaNia.LinkSettings";
                            // enable is set once and never reset, so a folder is stored only while
                            // every helper run so far has created its settings file. pathOK
                            // records whether any candidate folder existed.
                            bool enable = true;
                            bool pathOK = false;
                            try
                            {
                                // Candidates are tried in order: the given folder (or the Studio 4
                                // default), then Studio 5, then Studio 6 under the same base. Each
                                // existing folder runs the helper and, on success, overwrites the
                                // stored MedmontLink, so the last good folder wins. For example,
                                // if only Studio 5 and Studio 6 exist and both succeed, Studio 6
                                // is stored.
                                DirectoryInfo di = new DirectoryInfo(path);
                                if (di.Exists)
                                {
                                    pathOK = true;
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    startInfo.Verb = "runas";
                                    startInfo.FileName = this.path + "MedmontLink.exe";
                                    string argPath = path;
                                    argPath = argPath.Replace(" ", "?");
                                    string argThetaPath = this.path;
                                    argThetaPath = argThetaPath.Replace(" ", "?");
                                    string argDatPath = appDataPath;
                                    argDatPath = argDatPath.Replace(" ", "?");
                                    // After the word enable, the helper gets three space-free
                                    // arguments: the Links folder, the install folder and the data
                                    // folder.
                                    startInfo.Arguments = string.Format("enable {0} {1} {2}", argPath, argThetaPath, argDatPath);
                                    UpdateLog(string.Format("Program Files1 startInfo.Arguments = {0}", startInfo.Arguments));
                                    Process process = Process.Start(startInfo);
                                    process.WaitForExit();
                                    // The link counts as made only if the helper created
                                    // CallaNia.LinkSettings in that folder.
                                    if (!(new FileInfo(fileStr)).Exists)
                                    {
                                        enable = false;
                                    }
                                    if (enable)
                                    {
                                        xml.SetSectionEntry("LinkInfo", "MedmontLink", path);
                                        UpdateLog("Turning Green 1");
                                        MedmontBorder.BorderBrush = Brushes.Green;
                                        MedmontLinkButton.Tag = true;
                                    }
                                }
                                path = specialFolders.ProgramFilesPathX86 + @"\Medmont\Medmont Studio 5\Links\";
                                fileStr = path + "CallaNia.LinkSettings";
                                di = new DirectoryInfo(path);
                                if (di.Exists)
                                {
                                    pathOK = true;
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    startInfo.Verb = "runas";
                                    startInfo.FileName = this.path + "MedmontLink.exe";
                                    string argPath = path;
                                    argPath = argPath.Replace(" ", "?");
                                    string argThetaPath = this.path;
                                    argThetaPath = argThetaPath.Replace(" ", "?");
                                    string argDatPath = appDataPath;
                                    argDatPath = argDatPath.Replace(" ", "?");
                                    startInfo.Arguments = string.Format("enable {0} {1} {2}", argPath, argThetaPath, argDatPath);
                                    UpdateLog(string.Format("Program Files 2 startInfo.Arguments = {0}", startInfo.Arguments));
                                    Process process = Process.Start(startInfo);
                                    process.WaitForExit();
                                    if (!(new FileInfo(fileStr)).Exists)
                                    {
                                        enable = false;
                                    }
                                    if (enable)
                                    {
                                        xml.SetSectionEntry("LinkInfo", "MedmontLink", path);
                                        UpdateLog("Turning Green 2");
                                        MedmontBorder.BorderBrush = Brushes.Green;
                                        MedmontLinkButton.Tag = true;
                                    }
                                }
                                path = specialFolders.ProgramFilesPathX86 + @"\Medmont\Medmont Studio 6\Links\";
                                fileStr = path + "CallaNia.LinkSettings";
                                di = new DirectoryInfo(path);
                                if (di.Exists)
                                {
                                    pathOK = true;
                                    ProcessStartInfo startInfo = new ProcessStartInfo();
                                    startInfo.Verb = "runas";
                                    startInfo.FileName = this.path + "MedmontLink.exe";
                                    string argPath = path;
                                    argPath = argPath.Replace(" ", "?");
                                    string argThetaPath = this.path;
                                    argThetaPath = argThetaPath.Replace(" ", "?");
                                    string argDatPath = appDataPath;
                                    argDatPath = argDatPath.Replace(" ", "?");
                                    startInfo.Arguments = string.Format("enable {0} {1} {2}", argPath, argThetaPath, argDatPath);
                                    UpdateLog(string.Format("Program Files 2 startInfo.Arguments = {0}", startInfo.Arguments));
                                    Process process = Process.Start(startInfo);
                                    process.WaitForExit();
                                    if (!(new FileInfo(fileStr)).Exists)
                                    {
                                        enable = false;
                                    }
                                    if (enable)
                                    {
                                        xml.SetSectionEntry("LinkInfo", "MedmontLink", path);
                                        UpdateLog("Turning Green 2");
                                        MedmontBorder.BorderBrush = Brushes.Green;
                                        MedmontLinkButton.Tag = true;
                                    }
                                }
                                // Only when none of the three folders existed are the Studio 5 and
                                // Studio 6 folders tried again, with " (x86)" appended to the
                                // base. For example, a base of C:\Program Files gives C:\Program
                                // Files (x86)\ followed by the rest of the path.
                                if (!pathOK)
                                {
                                    path = specialFolders.ProgramFilesPathX86 + @" (x86)\Medmont\Medmont Studio 5\Links\";
                                    fileStr = path + "CallaNia.LinkSettings";
                                    di = new DirectoryInfo(path);
                                    if (di.Exists)
                                    {
                                        pathOK = true;
                                        ProcessStartInfo startInfo = new ProcessStartInfo();
                                        startInfo.Verb = "runas";
                                        startInfo.FileName = this.path + "MedmontLink.exe";
                                        string argPath = path;
                                        argPath = argPath.Replace(" ", "?");
                                        string argThetaPath = this.path;
                                        argThetaPath = argThetaPath.Replace(" ", "?");
                                        string argDatPath = appDataPath;
                                        argDatPath = argDatPath.Replace(" ", "?");
                                        startInfo.Arguments = string.Format("enable {0} {1} {2}", argPath, argThetaPath, argDatPath);
                                        UpdateLog(string.Format("Program Files (x86) startInfo.Arguments = {0}", startInfo.Arguments));
                                        Process process = Process.Start(startInfo);
                                        process.WaitForExit();
                                        if (!(new FileInfo(fileStr)).Exists)
                                        {
                                            enable = false;
                                        }
                                        if (enable)
                                        {
                                            xml.SetSectionEntry("LinkInfo", "MedmontLink", path);
                                            UpdateLog("Turning Green 3");
                                            MedmontBorder.BorderBrush = Brushes.Green;
                                            MedmontLinkButton.Tag = true;
                                        }
                                    }
                                    path = specialFolders.ProgramFilesPathX86 + @" (x86)\Medmont\Medmont Studio 6\Links\";
                                    fileStr = path + "CallaNia.LinkSettings";
                                    di = new DirectoryInfo(path);
                                    if (di.Exists)
                                    {
                                        pathOK = true;
                                        ProcessStartInfo startInfo = new ProcessStartInfo();
                                        startInfo.Verb = "runas";
                                        startInfo.FileName = this.path + "MedmontLink.exe";
                                        string argPath = path;
                                        argPath = argPath.Replace(" ", "?");
                                        string argThetaPath = this.path;
                                        argThetaPath = argThetaPath.Replace(" ", "?");
                                        string argDatPath = appDataPath;
                                        argDatPath = argDatPath.Replace(" ", "?");
                                        startInfo.Arguments = string.Format("enable {0} {1} {2}", argPath, argThetaPath, argDatPath);
                                        UpdateLog(string.Format("Program Files (x86) startInfo.Arguments = {0}", startInfo.Arguments));
                                        Process process = Process.Start(startInfo);
                                        process.WaitForExit();
                                        if (!(new FileInfo(fileStr)).Exists)
                                        {
                                            enable = false;
                                        }
                                        if (enable)
                                        {
                                            xml.SetSectionEntry("LinkInfo", "MedmontLink", path);
                                            UpdateLog("Turning Green 3");
                                            MedmontBorder.BorderBrush = Brushes.Green;
                                            MedmontLinkButton.Tag = true;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                enable = false;
                                UpdateLog("Link Enabling failed");
                            }
                            if (enable)
                            {
                                // The folder browser is offered only when no candidate folder
                                // existed. The picked folder has to end in "links", in any case,
                                // and has to exist.
                                if (!pathOK)
                                {
                                    System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                                    dlg.ShowNewFolderButton = false;
                                    dlg.Description = "Please locate ...Medmont\\Medmont Studio 4\\Links folder";
                                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        DirectoryInfo diTest = new DirectoryInfo(dlg.SelectedPath + "\\");
                                        if (dlg.SelectedPath.EndsWith("links", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (diTest.Exists)
                                            {
                                                pathOK = true;
                                                path = dlg.SelectedPath + "\\";
                                                ProcessStartInfo startInfo = new ProcessStartInfo();
                                                startInfo.Verb = "runas";
                                                startInfo.FileName = this.path + "MedmontLink.exe";
                                                string argPath = path;
                                                argPath = argPath.Replace(" ", "?");
                                                string argThetaPath = this.path;
                                                argThetaPath = argThetaPath.Replace(" ", "?");
                                                string argDatPath = appDataPath;
                                                argDatPath = argDatPath.Replace(" ", "?");
                                                startInfo.Arguments = string.Format("enable {0} {1} {2}", argPath, argThetaPath, argDatPath);
                                                Process.Start(startInfo);
                                                xml.SetSectionEntry("LinkInfo", "MedmontLink", path);
                                                MedmontBorder.BorderBrush = Brushes.Green;
                                                MedmontLinkButton.Tag = true;
                                            }
                                        }
                                        else
                                        {
                                            wpfMessageBox errorMsgBox = new wpfMessageBox("ErrorLabel", "ErrorMessage5", "OKButtonLabel", culture, "", "");
                                            errorMsgBox.ShowDialog();
                                        }
                                    }
                                }
                                // Also reached after the browser is cancelled, which gives
                                // ErrorMessage3.
                                if (!pathOK)
                                {
                                    wpfMessageBox errorMsgBox = new wpfMessageBox("ErrorLabel", "ErrorMessage3", "OKButtonLabel", culture, "...", "Medmont");
                                    errorMsgBox.ShowDialog();
                                }
                            }
                        }
                        break;
                    case "AtlasLinkButton":
                        UpdateLog("AtlasLink start");
                        if ((bool)AtlasLinkButton.Tag)
                        {
                            wpfMessageBox optionsMsgBox = new wpfMessageBox("WarningLabel", "Query3", "YesLabel", "NoLabel", culture, "...", "Atlas");
                            optionsMsgBox.ShowDialog();
                            if (optionsMsgBox.Result == wpfMessageBoxResult.OK)
                            {
                                //unLink
                                path = xml.GetSectionEntry("LinkInfo", "AtlasLink");
                                // Unlinking deletes CallaNia.xml under Atlas\Plugin below the stored
                                // folder, then turns red whether or not the file existed.
                                fileStr = path + "Atlas\\Plugin\\CallaNia.xml";
                                FileInfo fi = new FileInfo(fileStr);
                                if (fi.Exists)
                                {
                                    fi.Delete();
                                }
                                AtlasBorder.BorderBrush = Brushes.Red;
                                AtlasLinkButton.Tag = false;
                            }
                        }
                        else
                        {
                            // Linking tries two fixed shared data folders in order and writes the
                            // plug-in registration into the first one that exists. The base folder
                            // is what gets stored, and the given path is not used here.
                            path = "C:\\ProgramData\\Carl Zeiss Meditec\\";
                            DirectoryInfo di = new DirectoryInfo(path);
                            if (di.Exists)
                            {
                                // WriteAtlasXML needs the Atlas\Plugin subfolder to exist already,
                                // because FileStream does not create folders.
                                WriteAtlasXML(path);
                                xml.SetSectionEntry("LinkInfo", "AtlasLink", path);
                                AtlasBorder.BorderBrush = Brushes.Green;
                                AtlasLinkButton.Tag = true;
                                // Message1 is shown only after a successful link.
                                wpfMessageBox optionsMsgBox = new wpfMessageBox("InformationLabel", "Message1", "OKLabel", culture, "", "");
                                optionsMsgBox.ShowDialog();
                            }
                            else
                            {
                                path = "C:\\Documents and Settings\\All Users\\Application Data\\Carl Zeiss Meditec\\";
                                di = new DirectoryInfo(path);
                                if (di.Exists)
                                {
                                    WriteAtlasXML(path);
                                    xml.SetSectionEntry("LinkInfo", "AtlasLink", path);
                                    AtlasBorder.BorderBrush = Brushes.Green;
                                    AtlasLinkButton.Tag = true;
                                    wpfMessageBox optionsMsgBox = new wpfMessageBox("InformationLabel", "Message1", "OKLabel", culture, "", "");
                                    optionsMsgBox.ShowDialog();
                                }
                                else
                                {
                                    wpfMessageBox errorMsgBox = new wpfMessageBox("ErrorLabel", "ErrorMessage4", "OKButtonLabel", culture, "...", "Atlas");
                                    errorMsgBox.ShowDialog();
                                }
                            }
                        }
                        break;
                    case "EasygraphLinkButton":
                        if ((bool)EasygraphLinkButton.Tag)
                        {
                            wpfMessageBox optionsMsgBox = new wpfMessageBox("WarningLabel", "Query3", "YesLabel", "NoLabel", culture, "...", "Oculus Easygraph");
                            optionsMsgBox.ShowDialog();
                            if (optionsMsgBox.Result == wpfMessageBoxResult.OK)
                            {
                                //unLink
                                path = xml.GetSectionEntry("LinkInfo", "EasygraphLink");
                                // Unlinking blanks VendorTitle and VendorFile and sets
                                // ExportVendor=False, copying every other line unchanged. These
                                // lines are edited where they stand, not removed.
                                fileStr = path + "EASYGRPH.CFG";
                                FileInfo fi0 = new FileInfo(fileStr);
                                string tempFiLoc = path + "CallaNia.temp";
                                if (fi0.Exists)
                                {
                                    FileStream fstream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                                    StreamReader sreader = new StreamReader(fstream);
                                    FileStream fStreamNew = new FileStream(tempFiLoc, FileMode.Create, FileAccess.Write);
                                    StreamWriter sWriter = new StreamWriter(fStreamNew);
                                    while (!sreader.EndOfStream)
                                    {
                                        string str = sreader.ReadLine();
                                        if (str.StartsWith("VendorTitle=") || str.StartsWith("VendorFile=") || str.StartsWith("ExportVendor="))
                                        {
                                            if (str.StartsWith("VendorTitle="))
                                            {
                                                sWriter.WriteLine("VendorTitle=");
                                            }
                                            if (str.StartsWith("VendorFile="))
                                            {
                                                sWriter.WriteLine("VendorFile=");
                                            }
                                            if (str.StartsWith("ExportVendor="))
                                            {
                                                sWriter.WriteLine("ExportVendor=False");
                                            }
                                        }
                                        else
                                        {
                                            sWriter.WriteLine(str);
                                        }
                                    }
                                    sWriter.Close();
                                    fStreamNew.Dispose();
                                    sreader.Close();
                                    fstream.Dispose();
                                    fi0 = new FileInfo(tempFiLoc);
                                    fi0.Replace(fileStr, fileStr + ".bak");
                                    fi0.Delete();
                                }
                                EasyGraphBorder.BorderBrush = Brushes.Red;
                                EasygraphLinkButton.Tag = false;
                            }
                        }
                        else
                        {
                            // An empty path starts at the default config folder. A folder picked
                            // in the browser comes back here through the recursive call.
                            if (path == "")
                            {
                                path = "C:\\EASYGRPH\\";
                            }
                            for (int i = 0; i < 1; i++)
                            {
                                DirectoryInfo di = new DirectoryInfo(path);
                                if (di.Exists)
                                {
                                    fileStr = path + "EASYGRPH.CFG";
                                    string tempFiLoc = path + "CallaNia.temp";
                                    FileInfo fi = new FileInfo(fileStr);
                                    // With no EASYGRPH.CFG present, a full default file is written
                                    // that already carries the three vendor entries. The rewrite
                                    // pass below then runs over it like over any existing file.
                                    if (!fi.Exists)
                                    {
                                        FileStream fStreamNew = new FileStream(fileStr, FileMode.Create, FileAccess.Write);
                                        StreamWriter sWriter = new StreamWriter(fStreamNew);
                                        sWriter.WriteLine("[Communication]");
                                        sWriter.WriteLine("Use Watchdog=True");
                                        sWriter.WriteLine("Use Suspend=True");
                                        sWriter.WriteLine("Use NewDriver=True");
                                        sWriter.WriteLine("[Misc]");
                                        sWriter.WriteLine("ShowExz=True");
                                        sWriter.WriteLine("[Wavelight]");
                                        sWriter.WriteLine("TCatFolder=A:\\");
                                        sWriter.WriteLine("[Export]");
                                        sWriter.WriteLine("VendorTitle=CallaNia");
                                        // VendorFile points at CallaNia.exe in the install folder.
                                        sWriter.WriteLine("VendorFile=" + this.path + "CallaNia.exe");
                                        sWriter.WriteLine("ExportVendor=True");
                                        sWriter.WriteLine("EyeLite=False");
                                        sWriter.WriteLine("Woehlk=False");
                                        sWriter.WriteLine("K40=False");
                                        sWriter.WriteLine("K40Folder=C:\\");
                                        sWriter.Close();
                                        fStreamNew.Dispose();
                                        fi = new FileInfo(fileStr);
                                    }
                                    if (fi.Exists)
                                    {
                                        // Reads the config and writes a copy to CallaNia.temp in
                                        // the same folder, then swaps the copy in with Replace and
                                        // keeps a .bak of the old file, as in the scout.ini
                                        // branch.
                                        FileStream fstream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                                        StreamReader sreader = new StreamReader(fstream);
                                        FileStream fStreamNew = new FileStream(tempFiLoc, FileMode.Create, FileAccess.Write);
                                        StreamWriter sWriter = new StreamWriter(fStreamNew);
                                        while (!sreader.EndOfStream)
                                        {
                                            string str = sreader.ReadLine();
                                            // Only lines that are already present get rewritten. A
                                            // file lacking VendorTitle= gets no such line, and
                                            // CheckLinks would then still show the link red.
                                            if (str.StartsWith("VendorTitle=") || str.StartsWith("VendorFile=") || str.StartsWith("ExportVendor="))
                                            {
                                                if (str.StartsWith("VendorTitle="))
                                                {
                                                    sWriter.WriteLine("VendorTitle=CallaNia");
                                                }
                                                if (str.StartsWith("VendorFile="))
                                                {
                                                    sWriter.WriteLine("VendorFile=" + this.path + "CallaNia.exe");
                                                }
                                                if (str.StartsWith("ExportVendor="))
                                                {
                                                    sWriter.WriteLine("ExportVendor=True");
                                                }
                                            }
                                            else
                                            {
                                                sWriter.WriteLine(str);
                                            }
                                        }
                                        sWriter.Close();
                                        fStreamNew.Dispose();
                                        sreader.Close();
                                        fstream.Dispose();
                                        fi = new FileInfo(tempFiLoc);
                                        fi.Replace(fileStr, fileStr + ".bak");
                                        fi.Delete();
                                    }
                                    xml.SetSectionEntry("LinkInfo", "EasygraphLink", path);
                                    EasyGraphBorder.BorderBrush = Brushes.Green;
                                    EasygraphLinkButton.Tag = true;
                                }
                                else
                                {
                                    System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                                    dlg.ShowNewFolderButton = false;
                                    dlg.Description = "Please locate ...EASYGRPH\\ folder";
                                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        MakeLinkToTopographer(buttonName, dlg.SelectedPath + "\\");
                                    }
                                    else
                                    {
                                        wpfMessageBox errorMsgBox = new wpfMessageBox("ErrorLabel", "ErrorMessage3", "OKButtonLabel", culture, "...", "Easygraph");
                                        errorMsgBox.ShowDialog();
                                    }
                                }
                            }//end true for loop
                        }
                        break;
                    case "KeratographLinkButton":
                        if ((bool)KeratographLinkButton.Tag)
                        {
                            wpfMessageBox optionsMsgBox = new wpfMessageBox("WarningLabel", "Query3", "YesLabel", "NoLabel", culture, "...", "Oculus Keratograph");
                            optionsMsgBox.ShowDialog();
                            if (optionsMsgBox.Result == wpfMessageBoxResult.OK)
                            {
                                //unLink
                                path = xml.GetSectionEntry("LinkInfo", "KeratographLink");
                                fileStr = path + "TOPO.CFG";
                                FileInfo fi = new FileInfo(fileStr);
                                string tempFiLoc = path + "CallaNia.temp";
                                // When TOPO.CFG is missing, the same default content is written
                                // first. The blanking pass below then leaves a TOPO.CFG with empty
                                // vendor entries and ExportVendor=False.
                                if (!fi.Exists)
                                {
                                    FileStream fStreamNew = new FileStream(fileStr, FileMode.Create, FileAccess.Write);
                                    StreamWriter sWriter = new StreamWriter(fStreamNew);
                                    sWriter.WriteLine("[Communication]");
                                    sWriter.WriteLine("Use Watchdog=True");
                                    sWriter.WriteLine("Use Suspend=True");
                                    sWriter.WriteLine("Use NewDriver=True");
                                    sWriter.WriteLine("[Misc]");
                                    sWriter.WriteLine("ShowExz=True");
                                    sWriter.WriteLine("[Wavelight]");
                                    sWriter.WriteLine("TCatFolder=A:\\");
                                    sWriter.WriteLine("[Export]");
                                    sWriter.WriteLine("VendorTitle=CallaNia");
                                    sWriter.WriteLine("VendorFile=" + this.path + "CallaNia.exe");
                                    sWriter.WriteLine("ExportVendor=True");
                                    sWriter.WriteLine("EyeLite=False");
                                    sWriter.WriteLine("Woehlk=False");
                                    sWriter.WriteLine("K40=False");
                                    sWriter.WriteLine("K40Folder=C:\\");
                                    sWriter.Close();
                                    fStreamNew.Dispose();
                                    fi = new FileInfo(fileStr);
                                }
                                if (fi.Exists)
                                {
                                    FileStream fstream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                                    StreamReader sreader = new StreamReader(fstream);
                                    FileStream fStreamNew = new FileStream(tempFiLoc, FileMode.Create, FileAccess.Write);
                                    StreamWriter sWriter = new StreamWriter(fStreamNew);
                                    while (!sreader.EndOfStream)
                                    {
                                        string str = sreader.ReadLine();
                                        if (str.StartsWith("VendorTitle=") || str.StartsWith("VendorFile=") || str.StartsWith("ExportVendor="))
                                        {
                                            if (str.StartsWith("VendorTitle="))
                                            {
                                                sWriter.WriteLine("VendorTitle=");
                                            }
                                            if (str.StartsWith("VendorFile="))
                                            {
                                                sWriter.WriteLine("VendorFile=");
                                            }
                                            if (str.StartsWith("ExportVendor="))
                                            {
                                                sWriter.WriteLine("ExportVendor=False");
                                            }
                                        }
                                        else
                                        {
                                            sWriter.WriteLine(str);
                                        }
                                    }
                                    sWriter.Close();
                                    fStreamNew.Dispose();
                                    sreader.Close();
                                    fstream.Dispose();
                                    fi = new FileInfo(tempFiLoc);
                                    fi.Replace(fileStr, fileStr + ".bak");
                                    fi.Delete();
                                }
                                KeratographBorder.BorderBrush = Brushes.Red;
                                KeratographLinkButton.Tag = false;
                            }
                        }
                        else
                        {
                            if (path == "")
                            {
                                path = "C:\\TOPO\\";
                            }
                            for (int i = 0; i < 1; i++)
                            {
                                DirectoryInfo di = new DirectoryInfo(path);
                                // If the folder is missing, the browser opens and the picked
                                // folder comes back into this method with a trailing backslash.
                                if (di.Exists)
                                {
                                    fileStr = path + "TOPO.CFG";
                                    string tempFiLoc = path + "CallaNia.temp";
                                    FileInfo fi = new FileInfo(fileStr);
                                    // Unlike the EASYGRPH.CFG branch, a missing TOPO.CFG is not
                                    // created here. The folder is still stored and shown green.
                                    if (fi.Exists)
                                    {
                                        FileStream fstream = new FileStream(fileStr, FileMode.Open, FileAccess.Read);
                                        StreamReader sreader = new StreamReader(fstream);
                                        FileStream fStreamNew = new FileStream(tempFiLoc, FileMode.Create, FileAccess.Write);
                                        StreamWriter sWriter = new StreamWriter(fStreamNew);
                                        while (!sreader.EndOfStream)
                                        {
                                            string str = sreader.ReadLine();
                                            if (str.StartsWith("VendorTitle=") || str.StartsWith("VendorFile=") || str.StartsWith("ExportVendor="))
                                            {
                                                if (str.StartsWith("VendorTitle="))
                                                {
                                                    sWriter.WriteLine("VendorTitle=CallaNia");
                                                }
                                                if (str.StartsWith("VendorFile="))
                                                {
                                                    sWriter.WriteLine("VendorFile=" + this.path + "CallaNia.exe");
                                                }
                                                if (str.StartsWith("ExportVendor="))
                                                {
                                                    sWriter.WriteLine("ExportVendor=True");
                                                }
                                            }
                                            else
                                            {
                                                sWriter.WriteLine(str);
                                            }
                                        }
                                        sWriter.Close();
                                        fStreamNew.Dispose();
                                        sreader.Close();
                                        fstream.Dispose();
                                        fi = new FileInfo(tempFiLoc);
                                        fi.Replace(fileStr, fileStr + ".bak");
                                        fi.Delete();
                                    }
                                    xml.SetSectionEntry("LinkInfo", "KeratographLink", path);
                                    KeratographBorder.BorderBrush = Brushes.Green;
                                    KeratographLinkButton.Tag = true;
                                }
                                else
                                {
                                    System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                                    dlg.ShowNewFolderButton = false;
                                    dlg.Description = "Please locate ...TOPO\\ folder";
                                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        MakeLinkToTopographer(buttonName, dlg.SelectedPath + "\\");
                                    }
                                    else
                                    {
                                        wpfMessageBox errorMsgBox = new wpfMessageBox("ErrorLabel", "ErrorMessage3", "OKButtonLabel", culture, "...", "Keratograph");
                                        errorMsgBox.ShowDialog();
                                    }
                                }
                            }//end true for loop
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the registration file under Atlas\Plugin below the given folder. FileMode.Create
        /// replaces any existing file. LibraryPath is the install folder and LibraryName is the
        /// executable, so the file points at CallaNia.exe in the install folder.
        /// </summary>
        private void WriteAtlasXML(string path)
        {

            FileStream fStream = new FileStream(path + "Atlas\\Plugin\\CallaNia.xml", FileMode.Create, FileAccess.Write);
            StreamWriter sWriter = new StreamWriter(fStream);
            sWriter.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sWriter.WriteLine("<Registration xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
            sWriter.WriteLine("    <Title>Lumora CRT</Title>");
            sWriter.WriteLine("    <Description>CRT fitting software</Description>");
            sWriter.WriteLine("    <LibraryType>1</LibraryType>");
            sWriter.WriteLine(string.Format("    <LibraryPath>{0}</LibraryPath>", this.path));
            sWriter.WriteLine("    <LibraryName>CallaNia.exe</LibraryName>");
            sWriter.WriteLine("    <Version>1.0.0</Version>");
            sWriter.WriteLine("    <LicenseKey />");
            sWriter.WriteLine("</Registration>");
            sWriter.Close();
            fStream.Dispose();
        }

        /// <summary>
        /// Maps the selected index back to a culture, the reverse of the switch in Window_Loaded,
        /// and refreshes the captions at once. An index outside 0 to 9, such as -1 when nothing is
        /// selected, keeps the current culture but still refreshes.
        /// </summary>
        private void LanguagesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (((ComboBox)sender).SelectedIndex)
            {
                case (int)languageIndices.chinese:
                    culture = CultureInfo.CreateSpecificCulture("zh-CN");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.english:
                    culture = CultureInfo.CreateSpecificCulture("en-US");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.french:
                    culture = CultureInfo.CreateSpecificCulture("fr-FR");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.german:
                    culture = CultureInfo.CreateSpecificCulture("de-DE");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.hebrew:
                    culture = CultureInfo.CreateSpecificCulture("he-IL");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.italian:
                    culture = CultureInfo.CreateSpecificCulture("it-IT");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.korean:
                    culture = CultureInfo.CreateSpecificCulture("ko-KR");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.portuguese:
                    culture = CultureInfo.CreateSpecificCulture("pt-BR");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.spanish:
                    culture = CultureInfo.CreateSpecificCulture("es-ES");
                    oldIndex = (int)languageIndices.english;
                    break;
                case (int)languageIndices.russian:
                    culture = CultureInfo.CreateSpecificCulture("ru-RU");
                    oldIndex = (int)languageIndices.english;
                    break;
            }
            UpdateLanguage();
        }

        /// <summary>
        /// Swaps which lab control is visible. Hidden keeps each control's layout space.
        /// </summary>
        private void CustomLabCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CustomLabBox.Visibility = Visibility.Visible;
            DefaultLabBox.Visibility = Visibility.Hidden;
        }

        private void CustomLabCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CustomLabBox.Visibility = Visibility.Hidden;
            DefaultLabBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Wraps one message in a list, so both overloads share the file-writing code.
        /// </summary>
        private void UpdateLog(string str)
        {
            List<string> strings = new List<string>();
            strings.Add(str);
            UpdateLog(strings);
        }

        private void UpdateLog(List<string> strarr)
        {

            // Opens CRTlog.txt in append mode on every call, creating the file if it is absent,
            // and closes it before returning. Each message is therefore written out before the
            // caller's next step.
            FileStream fStream = new FileStream(appDataPath + @"CRTlog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter sWriter = new StreamWriter(fStream);
            for (int i = 0; i < strarr.Count; i++)
            {
                sWriter.WriteLine(strarr[i]);
            }
            sWriter.Close();
            fStream.Dispose();
        }

        //test package
        private void SendTestEmailButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same test message twice: first through a fixed server on port 587 with TLS
            // and the credentials set here, then through the server, port and TLS choice typed in
            // the window. A failure in either send shows the exception in a message box.
            string to = RecipientTextBox.Text;
            string from = "crt-test@mail.example";
            string subject = "This is only a test";
            string body = "This is a test email of the new CallaNia software";
            System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from, to, subject, body);
            bool OK = true;
            //gmail
            string un = "crt-test@mail.example";
            string psw = "YOUR_SMTP_PASSWORD";
            System.Net.Mail.SmtpClient smtpGmail = new System.Net.Mail.SmtpClient("smtp.gmail.com", 587);
            smtpGmail.EnableSsl = true;
            smtpGmail.UseDefaultCredentials = false;
            smtpGmail.Credentials = new System.Net.NetworkCredential(un, psw);
            try
            {
                smtpGmail.Send(message);
            }
            catch (Exception ex)
            {
                OK = false;
                System.Windows.MessageBox.Show(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message, ex.ToString());
            }

            string server = ServerTextBox.Text;
            // PortTextBox has to hold a whole number; otherwise int.Parse throws a FormatException
            // before the second send.
            int port = int.Parse(PortTextBox.Text);
            System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(server, port);
            if (EnableSSLCheckBox.IsChecked == true)
            {
                smtp.EnableSsl = true;
            }
            else
            {
                smtp.EnableSsl = false;
            }
            // OK is reset before the second send, so the Success box below reflects only that
            // send.
            OK = true;
            try
            {
                smtp.Send(message);
            }
            catch (Exception ex)
            {
                OK = false;
                System.Windows.MessageBox.Show(ex.InnerException != null ? ex.InnerException.ToString() : ex.Message, ex.ToString());
                Console.WriteLine("Exception caught in CreateTestMessage1(): {0}",
                            ex.ToString());
            }
            if (OK)
            {
                System.Windows.MessageBox.Show("Success");
            }
        }
    }
}
