using System;
using System.Collections.Generic;
using System.IO;

namespace Theta
{
    /// <summary>This class provides easy access to paths used on the host computer. It will also search the
    /// directory structure underneath a given directory for files meeting a pattern criteria. Since host systems
    /// change this is a nice way to ensure the program always has access to the appropriate paths.</summary>
    public class clsSpecialFolders
    {
        #region Private member data

        /// <summary>The full path for the application data directory.</summary>
        private string applicationData;

        /// <summary>The path of the operating system's system directory.</summary>
        private string systemPath;

        /// <summary>The personal directory for the program on this folder's host computer.</summary>
        private string personalPath;

        /// <summary>Path to where software expects to be installed</summary>
        private string programFilesPath;

        /// <summary>Path to program files with X86 label</summary>
        private string programFilesPathX86;

        /// <summary>Desktop directory for setups that include it.</summary>
        private string desktopPath;

        /// <summary>Master application path that can be written to.</summary>
        private string applicationDataPath;

        /// <summary>Common system path common across users for applications it stores.</summary>
        private string commonApplicationDataPath;

        #endregion

        #region Constructor

        /// <summary>Constructor</summary>
        public clsSpecialFolders()
        {
            applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // ProgramFiles is used for this field as well, so it holds the same folder as
            // programFilesPath without the trailing separator.
            programFilesPathX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            personalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            commonApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);

            // A separator is added so a file name can be joined on directly; applicationData and
            // programFilesPathX86 get none.
            programFilesPath += "\\";
            personalPath += "\\";
            desktopPath += "\\";
            applicationDataPath += "\\";
            commonApplicationDataPath += "\\";
            systemPath += "\\";
        }

        #endregion

        #region Properties

        /// <summary>The full path of the application data directory.</summary>
        public string ApplicationData
        {
            get { return applicationData; }
        }

        /// <summary>The operating system's system directory.</summary>
        public string SystemPath
        {
            get { return systemPath; }
        }

        /// <summary>The program files directory.</summary>
        public string ProgramFilesPath
        {
            get { return programFilesPath; }
        }

        /// <summary>The program files directory for the X86 build.</summary>
        public string ProgramFilesPathX86
        {
            get { return programFilesPathX86; }
        }

        /// <summary>The user's personal directory.</summary>
        public string PersonalPath
        {
            get { return personalPath; }
        }

        /// <summary>The file system root for the desktop.</summary>
        public string DesktopPath
        {
            get { return desktopPath; }
        }

        /// <summary>The file system root path where we can write our stuff.</summary>
        public string ApplicationPath
        {
            // This is the same folder as ApplicationData but ends with a separator.
            get { return applicationDataPath; }
        }

        /// <summary>A file system path to a common application data folder for our application, useful
        /// for write-once read-many times.</summary>
        public string CommonApplicationPath
        {
            get { return commonApplicationDataPath; }
        }

        #endregion

        #region Methods

        /// <summary>A static method for copying the contents of an entire directory to location given.</summary>
        /// <param name="source">The source directory to be copied to target</param>
        /// <param name="target">The destination directory for the source to be written to</param>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // The target is created if needed, so the copy works into a fresh folder.
            if (!Directory.Exists(target.FullName)) Directory.CreateDirectory(target.FullName);
            foreach (FileInfo fileInfo in source.GetFiles())
            {
                // Overwrite is true, so files already in the target are replaced without notice.
                fileInfo.CopyTo(Path.Combine(target.ToString(), fileInfo.Name), true);
            }

            foreach (DirectoryInfo info in source.GetDirectories())
            {
                // CreateSubdirectory does not fail when the folder already exists, so copying into
                // a filled tree merges it.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(info.Name);
                CopyAll(info, nextTargetSubDir);
            }
        }

        /// <summary>Walks the directory tree beginning at the given path. Uses a given pattern to see if
        /// strings are found to match it somewhere inside the filename or just at the end.</summary>
        /// <param name="path">The path to begin the search at and includes all directories underneath</param>
        /// <param name="pattern">The pattern to match in the filename.</param>
        /// <param name="startsWithPattern">if true, the pattern must appear at the first character of the
        /// filename, otherwise, it check that the pattern occurs at the end of the name.</param>
        /// <returns>The fullpath to each file meeting the pattern requirements under the directory given.</returns>
        public static List<string> FilesInFolders(string path, string pattern, bool startsWithPattern)
        {
            List<string> summaryListAll = new List<string>();

            // A missing root gives an empty list, not an exception.
            if (Directory.Exists(path))
            {
                ProcessDirectory(path, pattern, startsWithPattern, ref summaryListAll);
            }

            return summaryListAll;
        }

        /// <summary>Reads a directory's files for given file pattern.</summary>
        /// <param name="targetDirectory">The directory to search for the string being in the filename</param>
        /// <param name="pattern">The string to search for at the front or back of the filename</param>
        /// <param name="startsWithPattern">if true, it checks that it starts with the pattern, otherwise it
        /// checks that the names ends with it.</param>
        /// <param name="summaryListAll">A list of fullpath file information that meet the file based
        /// requirements. This list is updated with appropriate additions.</param>
        private static void ProcessDirectory(string targetDirectory, string pattern, bool startsWithPattern,
            ref List<string> summaryListAll)
        {
            // Exceptions from unreadable folders are not caught, so one unreadable folder ends the
            // whole search.
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries)
            {
                ProcessFile(fileName, pattern, startsWithPattern, ref summaryListAll);
            }

            string[] subDirEntries = Directory.GetDirectories(targetDirectory);
            foreach (string subDir in subDirEntries)
            {
                // Recursion depth follows the depth of the folder tree.
                ProcessDirectory(subDir, pattern, startsWithPattern, ref summaryListAll);
            }
        }

        /// <summary>Given a filename and a pattern, checks if the filename starts with or ends with the
        /// pattern and if it does this method adds it to a list of file information objects.</summary>
        /// <param name="path">The path of the file to check</param>
        /// <param name="pattern">The file name pattern to look for at either the first character or end of
        /// the</param>
        /// <param name="startsWithPattern">if true, the pattern must begin the filename, false, the pattern
        /// must be at the end of the filename.</param>
        /// <param name="summaryListAll">A list of fullpath filenames that meet the pattern requirements. The
        /// file given by the path is added to the list if it meets the pattern criteria.</param>
        private static void ProcessFile(string path, string pattern, bool startsWithPattern,
            ref List<string> summaryListAll)
        {
            FileInfo fileInfo = new FileInfo(path);
            if (startsWithPattern)
            {
                // This is an ordinary string match on the name, using the current culture and
                // case.
                if (fileInfo.Name.StartsWith(pattern))
                {
                    summaryListAll.Add(fileInfo.FullName);
                }
            }
            else
            {
                // Passing an extension such as ".txt" here gives a suffix match; wildcards are not
                // expanded.
                if (fileInfo.Name.EndsWith(pattern))
                {
                    summaryListAll.Add(fileInfo.FullName);
                }
            }
        }

        #endregion
    }
}
