using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace GARTATRO.Common.Util.Logger
{
    public static class Logger
    {
        /// <summary>
        /// Control how detailed logging is.
        /// </summary>
        public enum ELogLevel
        {
            /// <summary>
            /// Levels are compared with &gt;=, so each level also includes all lower ones. ALL
            /// enables every message; None and unknown write nothing.
            /// </summary>
            unknown = -1,
            None = 0,
            Error,
            Category,
            Timing,
            ALL
        }

        #region Member Variables

        private static FileStream fileStream = null;

        private static readonly int MAXCATEGORYLENGTH = 20;
        private static string _logFile = @"Application.log";
        private static ELogLevel _logLevel = ELogLevel.ALL;
        internal static int _maxSize = 2 * 1024 * 1024;  // 2MB logfile size
        internal static long _TruncateOffset = 256L * 1024L; // Max log file size - this = text left after truncation
        private static bool firstTime = true;
        private static StreamWriter logStream;
        private static string logStreamFile;
        private static object _lock = new object();

        #endregion Member Variables

        #region Properties

        public static ELogLevel LogLevel
        {
            get { return _logLevel; }
            set { _logLevel = value; }
        }

        public static string LogFileName
        {
            get { return _logFile; }
            set { _logFile = value; }
        }


        private static string _logFolder;
        public static string LogFolder
        {
            get 
            {
                // if no value was set, then use the folder of the assembly
                if (_logFolder == null || _logFolder.Length < 1)
                {
                    // CodeBase is a URI; after GetDirectoryName it starts with "file:\", which is
                    // stripped to leave a local path.
                    string apppath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                    apppath = apppath.Replace(@"file:\", "");
                    return apppath;
                }

                // if a value was set, then use the folder
                return _logFolder;
            }
            set
            {
                _logFolder = value;
                // Setting a non-empty folder creates it at once. Null or empty falls back to the
                // assembly folder on read.
                if (_logFolder != null && _logFolder.Length > 0)
                {
                    if (!Directory.Exists(_logFolder))
                    {
                        Directory.CreateDirectory(_logFolder);
                    }
                }
            }
        }
        #endregion Propeties

        #region Public Methods

        /*
         * Checks to see if the logfile needs to be truncated, and does it.
         */
        public static void ManageLogFile(string logFile)
        {
            if (File.Exists(logFile))
            {
                FileInfo finfo = new FileInfo(logFile);
                if (finfo.Length > _maxSize)
                {
                    // Runs only after the writer is closed (see Log), since the file is deleted
                    // and replaced by the .tmp copy below.
                    FileStream fs_orig = File.OpenRead(logFile);
                    FileStream fs_out = File.OpenWrite(logFile + ".tmp");
                    // Offset reading - read (_maxSize - _TruncateOffset) = no of bytes
                    fs_orig.Seek(fs_orig.Length - _maxSize + _TruncateOffset, SeekOrigin.Begin);
                    Byte[] buffer = new byte[_maxSize - _TruncateOffset];
                    fs_orig.Read(buffer, 0, buffer.Length);
                    fs_out.Write(buffer, 0, buffer.Length);
                    fs_out.Flush();
                    fs_out.Close();
                    fs_orig.Close();
                    File.Delete(logFile);
                    File.Move(logFile + ".tmp", logFile);

                }
            }
        }

        public static void ManageLogFile()
        {

            ManageLogFile(Path.Combine(LogFolder, _logFile));
        }

        public static void LogError(Exception ex)
        {
            // Message and stack trace are joined with " : ". A null exception throws here.
            LogError(ex.Message + " : " + ex.StackTrace);
        }

        public static void LogError(string message)
        {
            if (_logLevel >= ELogLevel.Error)
            {
                Log("*** " + message);
            }
        }

        public static void LogError(string message, string logfile)
        {
            if (_logLevel >= ELogLevel.Error)
            {
                Log("*** " + message, logfile);
            }
        }

        private static string CreateTimingMsg(string message, string category, TimeSpan difference)
        {
            string timeStr = "";

            double milliseconds = difference.TotalMilliseconds;
            // Zero or negative durations get no time prefix.
            if (milliseconds > 0)
            {
                timeStr = milliseconds.ToString();
                timeStr += " Milliseconds. ";
            }

            return CreateCategoryMsg(timeStr + message, category);
        }

        public static void LogTiming(string message, string category, TimeSpan difference)
        {
            if (_logLevel >= ELogLevel.Timing)
            {
                Log(CreateTimingMsg(message, category, difference));
            }
        }

        public static void LogTiming(string message, string category, string logFile, TimeSpan difference)
        {
            if (_logLevel >= ELogLevel.Timing)
            {
                Log(CreateTimingMsg(message, category, difference), logFile);
            }
        }

        private static string CreateCategoryMsg(string message, string category)
        {
            string tmpCategory = category;
            if (tmpCategory.Length > MAXCATEGORYLENGTH)
                tmpCategory = tmpCategory.Substring(0, MAXCATEGORYLENGTH);
            if (tmpCategory.Length < MAXCATEGORYLENGTH)
                tmpCategory = tmpCategory.PadRight(MAXCATEGORYLENGTH);

            return "[" + tmpCategory + "] " + message;
        }

        public static void LogCategory(string message, string category)
        {
            if (_logLevel >= ELogLevel.Category)
            {
                Log(CreateCategoryMsg(message, category));
            }
        }

        private static void Log(string message, string logFile)
        {
            // One lock guards the shared writer, the first-time banner and truncation, so messages
            // from different threads are not interleaved.
            lock (_lock)
            {
                // A message for another file than the open one closes the open one first.
                if (logStream != null && logStreamFile != logFile)
                    CloseLog();

                // Truncate logfile if log size is reached.
                if (fileStream != null)
                    if (fileStream.Length > _maxSize)
                    {
                        CloseLog();
                        ManageLogFile(logFile);
                    }



                // If the logfile is unavailable, then just move on.
                try
                {
                    if (logStream == null)
                    {
                        // Open the file in shared mode so that we don't cause file not accessible issue any more
                        fileStream = File.Open(logFile, FileMode.Append,
                            FileAccess.Write, FileShare.ReadWrite);

                        // The writer is opened once and reused for later calls to the same
                        // logFile, until CloseLog resets it.
                        logStream = new StreamWriter(fileStream);
                        logStreamFile = logFile;

                    }
                    if (logStream == null) return;
                }
                catch (IOException)
                {
                    // Only IOException is swallowed; other exceptions from File.Open, such as
                    // access denied, propagate to the caller.
                    return; // Can't open the log file so skip it for this run
                }

                StringBuilder buf = new StringBuilder();


                // The separator line is written once per process, on the first message written.
                if (firstTime)
                {
                    logStream.WriteLine("=====================================================================================");
                    firstTime = false;
                }

                // Timestamp format is [yyyyMMdd|HH:mm:ss], e.g. [20240105|07:03:09]. DateTime.Now
                // is read once, so every part tells the same moment.
                DateTime now = DateTime.Now;
                buf.Append("[");
                buf.Append(now.Year.ToString());
                buf.Append(now.Month.ToString().PadLeft(2, '0'));
                buf.Append(now.Day.ToString().PadLeft(2, '0'));
                buf.Append("|");
                buf.Append(now.ToString(@"HH\:mm\:ss"));
                buf.Append("] ");
                buf.Append(message);

                logStream.WriteLine(buf.ToString());
                // Flush to ensure we get the data to be written in the log file
                logStream.Flush();
            }
        }

        private static void Log(string message)
        {
            Log(message, Path.Combine(LogFolder, _logFile));
        }

        #endregion Public Methods

        public static void CloseLog()
        {
            // The same lock as Log, so no message is being written while the writer closes.
            lock (_lock)
            {
                if (logStream != null)
                {
                    // Closing the writer also closes the underlying fileStream, so both references
                    // are cleared to force a reopen on the next Log.
                    logStream.Close();
                }

                // Reset logstream to null
                logStream = null;
                fileStream = null;
            }
        }

    }
}
