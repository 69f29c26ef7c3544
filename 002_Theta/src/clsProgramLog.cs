#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

#endregion

namespace Theta
{
    /// <summary>
    /// A class that is used to log program events, errors, data, etc.
    /// </summary>
    public class clsProgramLog
    {
        private string logFilename; //!< The name of the log file
        private string appDataPath; //!< The path where the log file is stored on the computer
        private string path; //!< The path of the installation directory
        private int ptrSize; //!< The machine architecture: 32 or 64 bits
        private OSType osType; //!< The operating system

        /// <summary>
        /// Writes the first entry in the log file
        /// </summary>
        /// <param name="programName">The name of the executable</param>
        /// <param name="logFilename">The name of the log file</param>
        /// <param name="pathSuffix">The path to the root installation directory</param>
        /// <param name="appDataPathSuffix">the path to the App Data installation directory</param>
        /// <param name="allUsers">Set this value to true if all users under a single operating system (supports multiple user accounts) have the same App Data (if not, the log file will be stored in the user account of the "interested" party.</param>
        public clsProgramLog(string programName, string logFilename, string pathSuffix, string appDataPathSuffix, bool allUsers)
        {
            this.logFilename = logFilename;

            clsSpecialFolders folders = new clsSpecialFolders();

            // Get the environment parameters
            ptrSize = IntPtr.Size;

            // Get installation locations
            if (ptrSize == 4)
                path = folders.ProgramFilesPath + pathSuffix;
            if (ptrSize == 8)
                path = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + pathSuffix;

            if (!allUsers) // By default, all users are equal.  This makes them as un-equal as possible
            {
                // The suffix is joined by plain concatenation, so any separators must already be
                // part of the strings.
                appDataPath = folders.ApplicationData + appDataPathSuffix;
            }
            else
            {
                appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + appDataPathSuffix;
            }

            // Abort if the specified path does not exist
            if (!(new DirectoryInfo(path).Exists))
            {
                MessageBox.Show(String.Format("The path {0} does not exist", path), "Error");
            }
            else if (!(new DirectoryInfo(appDataPath).Exists))
            { 
                MessageBox.Show(String.Format("The path {0} does not exist", appDataPath), "Error");
            }
            else
            {

                // Now write to the log file the very first time
                FileStream fs = new FileStream(appDataPath + logFilename, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine(programName);
                sw.Close();
                fs.Dispose();

                // Get user information
                string[] info = System.Security.Principal.WindowsIdentity.GetCurrent().Name.Split('\\');
                UpdateLog(info[1]);

                // Determine Operating System
                OperatingSystem os = System.Environment.OSVersion;
                osType = OSType.Other;

                // Add to Log file
                if ((os.Version.Major == 5) && (os.Version.Minor == 1))
                {
                    osType = OSType.XP;
                }

                if ((os.Version.Major == 6) && (os.Version.Minor == 0))
                {
                    osType = OSType.Vista;
                }

                if ((os.Version.Major == 6) && (os.Version.Minor == 1))
                {
                    osType = OSType.Windows7;
                }
                
                switch (osType)
                {
                    case OSType.XP:
                        UpdateLog("Windows XP");
                        break;
                    case OSType.Vista:
                        UpdateLog("Windows Vista");
                        break;
                    case OSType.Windows7:
                        UpdateLog("Windows 7");
                        break;
                    default:
                        break;
                }

                if (ptrSize == 4)
                {
                    UpdateLog("32-bit");
                }

                if (ptrSize == 8)
                {
                    UpdateLog("64-bit");
                }

                // Write the .NET versions installed
                List<string> dotNetVersions = InstalledDotNetVersions();

                // Update the log
                UpdateLog(dotNetVersions);
            }
        }

        #region Accessors

        /// <summary>
        /// Access the path to the log data.
        /// </summary>
        public string AppDataPath
        {
            get
            {
                return appDataPath;
            }
        }

        /// <summary>
        /// Gets the path of the installation directory
        /// </summary>
        public string Path
        {
            get
            {
                return path;
            }
        }

        #endregion

        /// <summary>
        /// Writes a single string to the log file
        /// </summary>
        /// <param name="str"></param>
        public void UpdateLog(string str)
        {
            List<string> strarr = new List<string>();
            strarr.Add(str);
            UpdateLog(strarr);
        }

        /// <summary>
        /// Writes a list of strings to the log file
        /// </summary>
        /// <param name="strarr"></param>
        public void UpdateLog(List<string> strarr)
        {
            // Append mode adds each call's lines to the end of the log, after the lines written by
            // the constructor.
            FileStream fs = new FileStream(appDataPath + logFilename, FileMode.Append, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            for (int i = 0; i < strarr.Count; i++)
            {
                sw.WriteLine(strarr[i]);
            }
            sw.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Returns a list of string representations of version numbers for all installed .NET versions
        /// </summary>
        /// <returns></returns>
        public List<String> InstalledDotNetVersions()
        {
            List<String> versions = new List<string>();
            
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
            {
                if (ndpKey != null)
                {
                    foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                    {
                        GetDotNetVersion(ndpKey.OpenSubKey(versionKeyName), versionKeyName, versions);
                        GetDotNetVersion(ndpKey.OpenSubKey(versionKeyName).OpenSubKey("Client"), versionKeyName, versions);
                        GetDotNetVersion(ndpKey.OpenSubKey(versionKeyName).OpenSubKey("Full"), versionKeyName, versions);
                    }
                }
            }

            return versions;
        }

        private void GetDotNetVersion(RegistryKey parentKey, string subVersionName, List<string> versions)
        {
            // Only keys whose Install value is "1" are counted. A missing key or a missing Install
            // value is skipped.
            if ((parentKey != null) && (Convert.ToString(parentKey.GetValue("Install")) == "1"))
            {
                // Find the version from within this key
                string version = Convert.ToString(parentKey.GetValue("Version"));
                if (string.IsNullOrEmpty(version))
                {
                    // With no Version value, the key name is used instead, without its leading
                    // "v". For example, "v3.5" becomes "3.5".
                    if (subVersionName.StartsWith("v"))
                    {
                        version = subVersionName.Substring(1);
                    }
                    else
                    {
                        version = subVersionName;
                    }
                }

                // System.Version throws when the text is not in dotted numeric form, so the key
                // name must parse as a version.
                Version netVersion = new Version(version);

                versions.Add(netVersion.ToString());
            }
        }
    }
}
