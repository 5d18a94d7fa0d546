namespace Talbenor.Util
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Writes errors to a daily log file in a folder.
    /// </summary>
    public static class ErrorReporter
    {
        private static readonly object s_lock = new object();

        /// <summary>
        /// Appends an exception, with its inner exceptions and stack trace, to the day's log file.
        /// </summary>
        /// <param name="source">Where the error happened.</param>
        /// <param name="exception">The error.</param>
        /// <param name="folder">The folder holding the log files; made if missing.</param>
        public static void WriteError(string source, Exception exception, string folder)
        {
            WriteError(source, exception == null ? string.Empty : exception.ToString(), folder);
        }

        /// <summary>
        /// Appends a message to the day's log file.
        /// </summary>
        /// <param name="source">Where the error happened.</param>
        /// <param name="message">What went wrong.</param>
        /// <param name="folder">The folder holding the log files; made if missing.</param>
        public static void WriteError(string source, string message, string folder)
        {
            DateTime now = DateTime.Now;
            StringBuilder entry = new StringBuilder();
            entry.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1}", now, source);
            entry.AppendLine();
            entry.AppendLine(message);
            entry.AppendLine();

            lock (s_lock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(GetLogFilePath(folder, now), entry.ToString(), Encoding.UTF8);
            }
        }

        private static string GetLogFilePath(string folder, DateTime day)
        {
            return Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "Errors_{0:yyyy-MM-dd}.log", day));
        }
    }
}
