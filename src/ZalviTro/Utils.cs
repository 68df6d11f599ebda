/*
 * Holds stateless helpers that each wrap one framework call, plus a class that records the OS
 * version and process architecture when it is created.
 */
using System;
using System.Runtime.InteropServices;
using Google.Protobuf.WellKnownTypes;

namespace ZalviTro
{
    /// <summary>
    /// Small helpers shared by the agent: environment, time units, quiet printing and the platform
    /// this process runs on.
    /// </summary>
    static class Utils
    {
        public class SystemDetails
        {
            public OperatingSystem os = Environment.OSVersion;
            public string arch = RuntimeInformation.ProcessArchitecture.ToString();
        }

        public static string GetEnvironmentVariable(string name, string defaultValue = "")
        {
            // Only an unset variable gives the default; a variable set to an empty string returns
            // the empty string.
            return Environment.GetEnvironmentVariable(name) ?? defaultValue;
        }

        public static long MillisecondsToMicroseconds(double ms)
        {
            // The cast truncates toward zero: 1.2345 ms gives 1234 microseconds.
            return (long)(ms * 1000);
        }

        public static long NanosecondsToMicroseconds(double ns)
        {
            // Truncates likewise: 1999 ns gives 1 microsecond.
            return (long)(ns / 1000);
        }

        public static Timestamp dateToTimestamp(DateTime d)
        {
            // Timestamp.FromDateTime accepts only UTC values, so the date is converted first;
            // ToUniversalTime treats an Unspecified kind as local.
            return Timestamp.FromDateTime(d.ToUniversalTime());
        }

        public static void QuietPrint(string s)
        {
            if (!Configuration.Quiet)
            {
                Console.WriteLine(s);
            }
        }

        public static bool IsInstanceOfGenericType(object obj, System.Type openGeneric)
        {
            // Walks the base types but not interfaces: an object of a class deriving from
            // List<int> matches typeof(List<>), and null gives false.
            for (System.Type type = obj?.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == openGeneric)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
