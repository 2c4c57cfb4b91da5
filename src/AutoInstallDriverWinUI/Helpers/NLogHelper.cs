/*
 * Wraps a single NLog logger behind static Info and Fatal calls and prepares the log folder under
 * the common application data directory. BuilderLogger must run before logging takes effect: until
 * it sets Logger, every write is silently dropped. Each time it runs, it also deletes week-old
 * files from the Info and Fatal subfolders.
 */
using NLog;
using NLog.Config;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace AutoInstallDriverWinUI.Helpers
{
    public static class NLogHelper
    {
        internal static string BaseDirectory { get => _baseDirectory; }
        private static string _baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);//path
        private static string _programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); // Path Data
        private static Logger Logger { get; set; } // logger
        public static void BuilderLogger()
        {
            // Each call replaces Logger and repeats the purge; NLogLogger calls this from its
            // constructor.
            Logger = LogManager.GetCurrentClassLogger();
            InitLogDirectory();
        }

        /// <summary>
        /// Create log folder to C\\ProgramData Folder
        /// </summary>
        private static void InitLogDirectory()
        {
            // Any I/O error, such as a locked file, ends the purge silently, leaving the remaining
            // files unchecked and logging unaffected.
            try
            {  
                string logPath = Path.Combine(_programDataPath, "AutoInstallDriver");
                // Purging happens only when the folder already existed; a freshly created folder
                // has no old logs.
                if (!Directory.Exists(logPath)) 
                {                   
                    Directory.CreateDirectory(logPath);
                }
                else
                {
                    var infoDirectory = new DirectoryInfo(Path.Combine(logPath, "Info"));//info file path
                    if (infoDirectory != null && infoDirectory.Exists)
                    {
                        FileInfo[] files = infoDirectory.GetFiles();
                        if (files != null && files.Length > 0)
                        {
                            foreach (FileInfo file in files)
                            {
                                var creationTime = file.CreationTime; //creation
                                var timeSpan = DateTime.Now - creationTime;
                                // Days counts whole days, so a file 7 days 23 hours old stays and
                                // one 8 days old is deleted; age is taken from creation time, not
                                // last write.
                                if (timeSpan.Days > 7)//if file over 7 days then delete it
                                {
                                    file.Delete();
                                }
                            }
                        }
                    }

                    // Same rule applied to the Fatal subfolder; a missing subfolder is skipped.
                    var fatalDirectory = new DirectoryInfo(Path.Combine(logPath, "Fatal"));//fail file path
                    if (fatalDirectory != null && fatalDirectory.Exists)
                    {
                        FileInfo[] files = fatalDirectory.GetFiles();
                        if (files != null && files.Length > 0)
                        {
                            foreach (FileInfo file in files)
                            {
                                var creationTime = file.CreationTime; //creation
                                var timeSpan = DateTime.Now - creationTime;
                                if (timeSpan.Days > 7)//if file over 7 days then delete it
                                {
                                    file.Delete();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }          
        }

        /// <summary>
        /// Write Fatal Error 
        /// </summary>
        /// <param name="ex"></param>
        public static void Fatal(Exception ex)
        {
            // Null exceptions are dropped; the null-conditional call also makes this a no-op
            // before BuilderLogger.
            if (ex == null)
            {
                return;
            }
            Logger?.Fatal(ex);
        }

        public static void Fatal(string message)
        {
            // Null or empty messages are not written.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Logger?.Fatal(message);
        }

        /// <summary>
        ///  Write a log file 
        /// </summary>
        /// <param name="message"></param>
        public static void Info(string message)
        {
            // Empty messages are skipped, matching Fatal(string).
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            Logger?.Info(message);
        }
    }
}
