// SCAFFOLD (compile-only, to be replaced by the owner of issue 3 "The agent cannot start or connect").
using System;
using System.Collections.Generic;
namespace ZalviTro
{
    class RookLogger
    {
        public enum Verbosity { DEBUG = 1, Debug = 1, INFO = 2, WARNING = 3, Warning = 3, ERROR = 4, Error = 4, LOG_VERBOSITY_ERROR = 4 }
        static RookLogger instance = new RookLogger(); public static RookLogger Instance() { return instance; }
        public static void CreateLogger(Rook.RookOptions opts) { }
        public static void Close() { }
        public static void RegisterOutput(ZalviTro.Com.Output o) { }
        public static void RemoveOutput(ZalviTro.Com.Output o) { }
        public static void SafeLog(Verbosity v, string message, Exception e) { if (v >= Verbosity.WARNING) Console.Error.WriteLine("[scaffold] " + message); }
        public void Debug(string format, params object[] args) { }
        public void Info(string format, params object[] args) { }
        public void Warning(string format, params object[] args) { Console.Error.WriteLine("[scaffold warning] " + format); }
        public void Error(string format, params object[] args) { Console.Error.WriteLine("[scaffold error] " + format); }
        public static implicit operator System.IO.StreamWriter(RookLogger l) { return null; }
    }
}
namespace ZalviTro.Services.Monitor
{
    static class MonitorService
    {
        public static void Start() { }
        public static void Stop() { }
    }
}
