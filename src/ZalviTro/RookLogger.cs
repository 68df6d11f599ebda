/*
 * Keeps one logger for the whole process. Its level, stderr switch and file come from the options
 * given once to CreateLogger; until then it logs at INFO to the registered outputs only. Each
 * record is filtered by level and formatted once. It is then written to stderr and the file under
 * the instance lock, and handed to a snapshot of the outputs together with its level, a
 * millisecond time and the first calling class and method outside the logger. Close releases the
 * file and lets CreateLogger run again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ZalviTro.Com;

namespace ZalviTro
{
    /// <summary>
    /// The agent's one logger: writes each record at or above the level to stderr and/or a file,
    /// and hands it to every registered Output, which sends it to the controller. Usable before
    /// CreateLogger and after Close; it never throws.
    /// </summary>
    class RookLogger
    {
        /// <summary>
        /// Each level has aliases in other spellings that share its value, so comparisons and the
        /// names table only ever see the numbers 1 to 4.
        /// </summary>
        public enum Verbosity
        {
            DEBUG = 1, Debug = DEBUG,
            INFO = 2, Info = INFO,
            WARNING = 3, Warning = WARNING,
            ERROR = 4, Error = ERROR, LOG_VERBOSITY_ERROR = ERROR
        }

        private static readonly RookLogger instance = new RookLogger();
        private static readonly List<Output> outputs = new List<Output>();
        private static bool created = false;
        /// <summary>
        /// Indexed by the level's number; slot 0 is never used because levels start at 1.
        /// </summary>
        private static readonly string[] names = { "", "DEBUG", "INFO", "WARNING", "ERROR" };

        /// <summary>
        /// These defaults hold before CreateLogger: INFO, no stderr and no file, so early records
        /// reach only the registered outputs.
        /// </summary>
        private Verbosity level = Verbosity.INFO;
        private bool toStderr = false;
        private StreamWriter file = null;

        public static RookLogger Instance()
        {
            return instance;
        }

        public static void CreateLogger(Rook.RookOptions opts)
        {
            // Locking the instance keeps two concurrent calls from both passing the created check.
            lock (instance)
            {
                if (created)
                {
                    throw new Exceptions.LoggerAlreadyInitializedException();
                }
                created = true;
                // debug forces DEBUG and turns stderr on, but quiet always turns stderr off:
                // debug=true with quiet=true gives DEBUG records in the file and outputs only.
                instance.level = opts.debug == true ? Verbosity.DEBUG : ParseLevel(opts.log_level);
                instance.toStderr = (opts.log_to_stderr == true || opts.debug == true) && opts.quiet != true;
                if (opts.log_to_file == true)
                {
                    // A null or empty log_file falls back to the default file name.
                    string path = string.IsNullOrEmpty(opts.log_file) ? Consts.LoggingConfiguration_DEFAULT_FILE_NAME : opts.log_file;
                    try
                    {
                        // The directory of the full path is created first, so a nested path such
                        // as logs/agent.log can be opened.
                        string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                        Directory.CreateDirectory(dir);
                        // Opened for append with AutoFlush, so each record is on disk as soon as
                        // it is written.
                        instance.file = new StreamWriter(path, true) { AutoFlush = true };
                    }
                    catch (Exception e)
                    {
                        // If the file cannot be opened, file stays null and records still go to
                        // stderr and the outputs.
                        Console.Error.WriteLine("[Solleto] Failed to open log file " + path + ": " + e.Message);
                    }
                }
            }
        }

        private static Verbosity ParseLevel(string s)
        {
            // The match ignores case and accepts WARN as WARNING; null or any unknown text gives
            // INFO.
            switch ((s ?? "").ToUpperInvariant())
            {
                case "DEBUG": return Verbosity.DEBUG;
                case "WARN":
                case "WARNING": return Verbosity.WARNING;
                case "ERROR": return Verbosity.ERROR;
                default: return Verbosity.INFO;
            }
        }

        public static void Close()
        {
            lock (instance)
            {
                // Close keeps level and toStderr as they are; clearing created lets a later
                // CreateLogger set them again.
                instance.file?.Dispose();
                instance.file = null;
                created = false;
            }
        }

        public static void RegisterOutput(Output o)
        {
            lock (outputs)
            {
                outputs.Add(o);
            }
        }

        public static void RemoveOutput(Output o)
        {
            lock (outputs)
            {
                outputs.Remove(o);
            }
        }

        // Its callers already put the exception into the message.
        public static void SafeLog(Verbosity v, string message, Exception e)
        {
            instance.Log(v, message, null, null);
        }

        public void Debug(string format, params object[] args) { Log(Verbosity.DEBUG, format, args, null); }
        public void Debug(string message, Exception e) { Log(Verbosity.DEBUG, message, null, e); }
        public void Info(string format, params object[] args) { Log(Verbosity.INFO, format, args, null); }
        public void Warning(string format, params object[] args) { Log(Verbosity.WARNING, format, args, null); }
        public void Warning(string message, Exception e) { Log(Verbosity.WARNING, message, null, e); }
        public void Error(string format, params object[] args) { Log(Verbosity.ERROR, format, args, null); }
        public void Error(string message, Exception e) { Log(Verbosity.ERROR, message, null, e); }

        // The record's class and method sent to the controller are those of the first caller outside the logger.
        private void Log(Verbosity v, string format, object[] args, Exception e)
        {
            // Records below the level are dropped before any formatting, so a disabled debug call
            // costs only this comparison.
            if (v < level)
            {
                return;
            }
            try
            {
                // Without arguments the text is used as it is, so braces in a plain message never
                // reach string.Format. A format that does not match its arguments throws, and the
                // catch below then drops the whole record.
                string text = (args != null && args.Length > 0) ? string.Format(format, args) : format;
                if (e != null)
                {
                    // Exception's ToString adds the type, message and stack trace.
                    text += ": " + e;
                }
                DateTime now = DateTime.Now;
                string line = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + names[(int)v] + " [Solleto] " + text;
                // The instance lock keeps lines from different threads whole and in the same order
                // on stderr and in the file.
                lock (this)
                {
                    if (toStderr)
                    {
                        Console.Error.WriteLine(line);
                    }
                    file?.WriteLine(line);
                }
                Output[] targets;
                lock (outputs)
                {
                    // Sending happens from a snapshot taken outside the lock, so an Output that
                    // registers or removes outputs cannot change the list mid-loop.
                    targets = outputs.ToArray();
                }
                if (targets.Length == 0)
                {
                    // With no outputs the costly stack walk below is skipped.
                    return;
                }
                MethodBase caller = null;
                // Skipping one frame drops Log itself, and the loop stops at the first method not
                // declared directly in RookLogger. For Info called from MonitorService, the caller
                // is LogProcessInfo. HarmonyWriter is a nested type, so its WriteLine counts as
                // the caller.
                foreach (StackFrame f in new StackTrace(1, false).GetFrames())
                {
                    caller = f.GetMethod();
                    if (caller?.DeclaringType != typeof(RookLogger))
                    {
                        break;
                    }
                }
                // Milliseconds since 1970-01-01, taken from the same clock reading as the printed
                // line.
                long millis = (long)(now - new DateTime(1970, 1, 1)).TotalMilliseconds;
                foreach (Output o in targets)
                {
                    // A missing type or method is sent as an empty string.
                    o.SendLogMessage((int)v, millis, caller?.DeclaringType?.FullName ?? "", caller?.Name ?? "", format, text, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Harmony's FileLog.LogWriter is a StreamWriter; its lines are written here as debug records.
        /// </summary>
        public static implicit operator StreamWriter(RookLogger logger)
        {
            // Each conversion creates a new writer that holds only a reference to the logger.
            return new HarmonyWriter(logger);
        }

        private class HarmonyWriter : StreamWriter
        {
            private readonly RookLogger logger;

            /// <summary>
            /// Stream.Null discards anything written through members not overridden here, so only
            /// Write(string) and WriteLine(string) produce records.
            /// </summary>
            public HarmonyWriter(RookLogger logger) : base(Stream.Null)
            {
                this.logger = logger;
            }

            /// <summary>
            /// The cast selects the message-and-exception overload, so braces in the text are never
            /// treated as a format.
            /// </summary>
            public override void Write(string value) { logger.Debug(value, (Exception)null); }
            public override void WriteLine(string value) { logger.Debug(value, (Exception)null); }
        }
    }
}
