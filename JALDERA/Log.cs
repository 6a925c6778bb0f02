/*
 * Logs at several levels. Each level formats the message with string.Format and then writes it to
 * the console with a timestamp and level tag, to the controller's error log, or to both, as chosen
 * by the two constructor flags. Debug and Trace only ever reach the console. Because every message
 * goes through string.Format, text with literal braces, such as JSON, must be passed as an
 * argument rather than as msg, or formatting throws.
 */
using System;
using Crestron.SimplSharp;                          	// For Basic SIMPL# Classes

namespace JALDERA
{

    public class Log
    {
        private readonly bool _console;
        private readonly bool _file;
        /// <summary>
        /// Trace reads this flag first; while it is false, Trace returns before formatting
        /// anything.
        /// </summary>
        private readonly bool _traceEnabled;

        public Log(bool file, bool console)
        {
            CrestronConsole.PrintLine("LOG: log_to_file: {0}, log_to_console: {1}", file, console);
            _console = console;
            _file = file;
        }

        /// <summary>
        /// The stack trace goes only to the console, and only when it is requested. The file entry
        /// gets the formatted message together with the exception object.
        /// </summary>
        public void Exception(Exception ex, bool stackTrace, string msg, params object[] args)
        {
            var message = string.Format(msg, args);

            if (_console)
            {
                CrestronConsole.PrintLine("{0} [EXCEPTION] {1}", GetTimestamp(), message);
                CrestronConsole.PrintLine("[EXCEPTION] {0}", ex.Message);

                if (stackTrace)
                {
                    CrestronConsole.PrintLine("[EXCEPTION] {0}", ex.StackTrace);
                }
            }

            if (_file)
            {
                ErrorLog.Exception(message, ex);
            }
        }

        public void Error(string msg, params object[] args)
        {
            var message = string.Format(msg, args);

            if (_console)
            {
                CrestronConsole.PrintLine("{0} [ERROR] {1}", GetTimestamp(), message);
            }

            if (_file)
            {
                ErrorLog.Error(message);
            }

        }
        public void Warn(string msg, params object[] args)
        {
            var message = string.Format(msg, args);

            if (_console)
            {
                CrestronConsole.PrintLine("{0} [WARNING] {1}", GetTimestamp(), message);
            }

            if (_file)
            {
                ErrorLog.Warn(message);
            }
        }

        public void Notice(string msg, params object[] args)
        {
            var message = string.Format(msg, args);

            if (_console)
            {
                CrestronConsole.PrintLine("{0} [NOTICE] {1}", GetTimestamp(), message);
            }

            if (_file)
            {
                ErrorLog.Notice(message);
            }
        }

        public void Debug(string msg, params object[] args)
        {
            var message = string.Format(msg, args);

            if (_console)
            {
                CrestronConsole.PrintLine("{0} [DEBUG] {1}", GetTimestamp(), message);
            }
        }

        public void Trace(string msg, params object[] args)
        {
            // Checked before string.Format, so disabled trace calls cost no formatting.
            if (!_traceEnabled) return;

            var message = string.Format(msg, args);

            if (_console)
            {
                CrestronConsole.PrintLine("{0} [TRACE] {1}", GetTimestamp(), message);
            }

        }

        private string GetTimestamp()
        {
            // Local time in the current culture's default format.
            return DateTime.Now.ToString();
        }
    }
}
