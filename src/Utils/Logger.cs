using System;
using System.IO;

namespace Utils
{
    /// <summary>
    /// Writes the program's log lines to a file in the profile (to the error console until <see cref="Init"/>).
    /// </summary>
    public static class Logger
    {
        private static readonly object syncRoot = new object();
        private static string logFilePath;

        /// <summary>
        /// Where each line is shown too, when set (the console of the program's start).
        /// </summary>
        public static TextWriter Echo { get; set; }

        /// <summary>
        /// Sets the log file.
        /// </summary>
        public static void Init(string path)
        {
            logFilePath = path;
        }

        public static void WriteText(string format, params object[] args)
        {
            Write(null, args.Length == 0 ? format : string.Format(format, args));
        }

        public static void WriteText(ILoggedUserContext context, string format, params object[] args)
        {
            Write(context, args.Length == 0 ? format : string.Format(format, args));
        }

        public static void WriteException(Exception exception)
        {
            Write(null, exception.ToString());
        }

        public static void WriteException(ILoggedUserContext context, Exception exception)
        {
            Write(context, exception.ToString());
        }

        private static void Write(ILoggedUserContext context, string text)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + (context == null ? " " : " [" + context.Sid + "] ") + text + Environment.NewLine;
            lock (syncRoot)
            {
                if (logFilePath == null)
                    Console.Error.Write(line);
                else
                    File.AppendAllText(logFilePath, line);
                if (Echo != null)
                    Echo.Write(line);
            }
        }
    }
}
