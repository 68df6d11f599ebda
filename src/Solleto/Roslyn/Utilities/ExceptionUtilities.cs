/*
 * Builds exceptions for code paths that should never run. Each helper fails a Debug.Assert in
 * debug builds and returns, rather than throws, an InvalidOperationException, so callers write
 * "throw" themselves.
 */
using System;
using System.Diagnostics;

namespace Solleto.Roslyn.Utilities
{
    internal static class ExceptionUtilities
    {
        /// <summary>
        /// Unexpected value of an enum, Kind, etc.
        /// </summary>
        internal static Exception UnexpectedValue(object o)
        {
            // A null value reports its type as "<unknown>"; the assert detail and the exception
            // message use the same format.
            Debug.Assert(false, "Unexpected value", "Value '{0}' of type '{1}'", o, o != null ? o.GetType().FullName : "<unknown>");
            return new InvalidOperationException(string.Format("Unexpected value '{0}' of type '{1}'", o, o != null ? o.GetType().FullName : "<unknown>"));
        }

        internal static Exception Unreachable
        {
            get
            {
                // Being a property getter, every read asserts again and builds a new exception.
                Debug.Assert(false, "This program location is thought to be unreachable.");
                return new InvalidOperationException("This program location is thought to be unreachable.");
            }
        }
    }
}
