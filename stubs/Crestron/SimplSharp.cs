/*
 * Stand-in for the control processor's SDK (Crestron.SimplSharp): console, error log, timers,
 * locks and secure storage, with only the members that this project calls. The console writes to
 * standard output, the error log to standard error, and secure storage keeps one file per entry
 * in the folder that CRESTRON_STORAGE_DIR names (default: SecureStorage in the working folder).
 */
using System;
using System.IO;
using System.Threading;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message, params object[] args)
        {
            Console.Out.WriteLine(args.Length == 0 ? message : string.Format(message, args));
        }
    }

    public static class ErrorLog
    {
        public static void Error(string message) { Console.Error.WriteLine("Error: " + message); }
        public static void Warn(string message) { Console.Error.WriteLine("Warning: " + message); }
        public static void Notice(string message) { Console.Error.WriteLine("Notice: " + message); }
        public static void Exception(string message, Exception ex)
        {
            Console.Error.WriteLine("Exception: {0}: {1}", message, ex);
        }
    }

    public delegate void CTimerCallbackFunction(object userSpecific);

    /// <summary>
    /// A one-shot timer; times are milliseconds. An exception in the callback is logged, as the
    /// processor does, instead of ending the program.
    /// </summary>
    public class CTimer : IDisposable
    {
        private readonly Timer _timer;

        public CTimer(CTimerCallbackFunction callback, object userSpecific, long dueTime)
        {
            _timer = new Timer(_ =>
            {
                try { callback(userSpecific); }
                catch (Exception e) { ErrorLog.Exception("CTimer callback", e); }
            }, null, dueTime, Timeout.Infinite);
        }

        public void Stop() { _timer.Change(Timeout.Infinite, Timeout.Infinite); }

        public void Reset(long dueTime) { _timer.Change(dueTime, Timeout.Infinite); }

        public void Dispose() { _timer.Dispose(); }
    }

    public class CCriticalSection
    {
        private readonly object _lock = new object();

        public void Enter() { Monitor.Enter(_lock); }

        public void Leave() { Monitor.Exit(_lock); }
    }

    /// <summary>An auto-reset event, initially not set.</summary>
    public class CEvent
    {
        private readonly AutoResetEvent _event = new AutoResetEvent(false);

        public void Close() { _event.Close(); }
        public bool Reset() { return _event.Reset(); }
        public bool Set() { return _event.Set(); }
        public bool Wait(int timeOutInMs) { return _event.WaitOne(timeOutInMs); }
    }

    public class CMutex
    {
        private readonly Mutex _mutex = new Mutex();

        public void Close() { _mutex.Close(); }
        public void ReleaseMutex() { _mutex.ReleaseMutex(); }
        public bool WaitForMutex() { return _mutex.WaitOne(); }
    }

    public enum eCrestronSecureStorageStatus
    {
        SecureStorageOk = 0,
        SecureStorageFailure = 1,
        SecureStorageDoesNotExist = 5
    }

    /// <summary>
    /// Keeps each entry in a file, so a value outlives a restart of the program. The pass is not
    /// checked: the stand-in does no encryption.
    /// </summary>
    public static class CrestronSecureStorage
    {
        private static string PathOf(string name)
        {
            var folder = Environment.GetEnvironmentVariable("CRESTRON_STORAGE_DIR");
            if (string.IsNullOrEmpty(folder)) folder = "SecureStorage";
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Uri.EscapeDataString(name));
        }

        public static eCrestronSecureStorageStatus Store(string name, bool global, byte[] data, byte[] pass)
        {
            try { File.WriteAllBytes(PathOf(name), data); }
            catch (IOException) { return eCrestronSecureStorageStatus.SecureStorageFailure; }
            return eCrestronSecureStorageStatus.SecureStorageOk;
        }

        public static eCrestronSecureStorageStatus Retrieve(string name, bool global, byte[] pass, out byte[] data)
        {
            data = new byte[0];
            var path = PathOf(name);
            if (!File.Exists(path)) return eCrestronSecureStorageStatus.SecureStorageDoesNotExist;
            try { data = File.ReadAllBytes(path); }
            catch (IOException) { return eCrestronSecureStorageStatus.SecureStorageFailure; }
            return eCrestronSecureStorageStatus.SecureStorageOk;
        }

        public static eCrestronSecureStorageStatus Delete(string name, bool global)
        {
            var path = PathOf(name);
            if (!File.Exists(path)) return eCrestronSecureStorageStatus.SecureStorageDoesNotExist;
            File.Delete(path);
            return eCrestronSecureStorageStatus.SecureStorageOk;
        }
    }
}
