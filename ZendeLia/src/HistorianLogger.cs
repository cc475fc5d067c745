/*
 * Appends timestamped entries to a text log kept per historian under the machine-wide application
 * data folder, and opens that log in its associated viewer. Both public methods first create the
 * folder and file if they are missing. WriteToLog reads the current file size; when the next entry
 * would reach 1 GiB it rewrites the file with a kept tail followed by the new entry, and otherwise
 * it simply appends. File errors are swallowed, so a logging failure does not surface to callers.
 */
#region  Need Statements
using System;
using System.Text;

using C1.Win.C1FlexGrid;

using DevExpress.XtraEditors;

using System.Data.Common;

using System.Data;
using System.IO;
using System.IO.Compression;

#endregion

namespace ZendeLia
{
    public static class HistorianLogger
    {
        /// <summary>
        /// Each historian gets its own subfolder, named from the enum value's string form, and
        /// every historian's file is called Historian.log.
        /// </summary>
        private static string GetLogFilePath(HistorianTypeEnum Historian)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(@"ZendeLia\Historian\{0}\Historian.log", Historian));
        }

        /// <summary>
        /// Creation errors are ignored here, so the file may still be missing afterwards; callers
        /// either catch their own later failures or ignore them.
        /// </summary>
        private static void EnsureLogFileExists(HistorianTypeEnum Historian)
        {
            string logFilePath = GetLogFilePath(Historian);
            string logFileDir = Path.GetDirectoryName(logFilePath);
            if (!Directory.Exists(logFileDir))
                try { Directory.CreateDirectory(logFileDir); } catch { }
            if (!File.Exists(logFilePath))
                try { File.CreateText(logFilePath).Dispose(); } catch { }
        }

        public static void ViewLogFile(HistorianTypeEnum Historian)
        {
            // The file is created first so the shell has something to open even before anything
            // has been logged.
            EnsureLogFileExists(Historian);
            string logFilePath = GetLogFilePath(Historian);
            try { System.Diagnostics.Process.Start(logFilePath); } catch { }
        }

        public static void WriteToLog(HistorianTypeEnum Historian, string Message, HistorianLogEntryType EntryType)
        {
            // The file is created even when the message is blank, so a blank call leaves an empty
            // log behind but writes no line.
            EnsureLogFileExists(Historian);
            if (string.IsNullOrWhiteSpace(Message))
                return;
            try
            {
                string logFilePath = GetLogFilePath(Historian);
                // Each line reads "<date> <HH:mm:ss> (<entry type description>) <message>".
                string logMessage = string.Format("{0} {1} ({2}) {3}", DateTime.Now.ToString(StaticMembers.dateFormat), DateTime.Now.ToString("HH:mm:ss"), EntryType.GetDescription(), Message);
                bool rotate = false;
                int tailLength = 0;
                string logMessageMirror = "";
                using (FileStream logFileFSRead = File.Open(logFilePath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    // With a file of 1,073,741,800 bytes and a 30-character message, 1,073,741,800
                    // + 30 + 1 = 1,073,741,831 is at least 1,073,741,824, so rotation starts.
                    rotate = logFileFSRead.Length + logMessage.Length + 1 >= Math.Pow(1024, 3); // If the log file is about to reach 1GB, we're going to attempt a log rotation....
                    if (rotate)
                    {
                        // In that example tailLength is 1,073,741,769, so the read below starts 31
                        // bytes into the file and drops only that much from the front.
                        tailLength = (int)logFileFSRead.Length - logMessage.Length - 1;
                        logFileFSRead.Seek(0, SeekOrigin.Begin);
                        logFileFSRead.Seek(logFileFSRead.Length - tailLength, SeekOrigin.Current);
                        byte[] buffer = new byte[tailLength];
                        if (logFileFSRead.Read(buffer, 0, buffer.Length) > 0)
                        {
                            logMessageMirror = System.Text.Encoding.ASCII.GetString(buffer);
                            // The search starts after the first newline in the tail, so a line cut
                            // off at the front is dropped.
                            int firstLineStart = logMessageMirror.IndexOf(Environment.NewLine) + Environment.NewLine.Length;
                            logMessageMirror = logMessageMirror.Substring(firstLineStart, Math.Max(0, logMessageMirror.LastIndexOf(Environment.NewLine) - firstLineStart)); //strip anything before the first and past the last newline so no partial lines are written
                        }
                    }
                }
                // If nothing usable was kept from the tail, the code falls back to a plain append
                // instead of deleting the file.
                if (rotate && !string.IsNullOrWhiteSpace(logMessageMirror))
                {
                    // Rewrite the log file with the end of the old log file and then the message....
                    File.Delete(logFilePath);
                    // The file was just deleted, so opening it in append mode creates an empty
                    // file and the writes start at its beginning.
                    using (StreamWriter logFileSWMirror = new StreamWriter(logFilePath, true, System.Text.Encoding.ASCII))
                    {
                        logFileSWMirror.BaseStream.Seek(0, SeekOrigin.Begin);
                        logFileSWMirror.WriteLine(logMessageMirror);
                        logFileSWMirror.WriteLine(logMessage);
                    }
                }
                else
                {
                    // Just write the message...
                    using (StreamWriter logFileSW = new StreamWriter(logFilePath, true, Encoding.ASCII))
                        logFileSW.WriteLine(logMessage);
                }
            }
            catch { } // Failures to write to the log are ignored.
        }
    }
}
