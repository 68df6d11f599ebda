/*
 * Reads environment variables and cleans up values whose names start with SOLLETO_, except
 * SOLLETO_LABELS. Cleanup removes leading whitespace and trailing whitespace together with one
 * optional slash before it. The boolean helper turns the cleaned value into a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solleto
{
    internal class Sanitizer
    {
        internal static string GetSanitizedEnvironmentVariable(string varName)
        {
            // An unset variable becomes an empty string, so Sanitize never receives null.
            string value = Environment.GetEnvironmentVariable(varName) ?? String.Empty;
            return Sanitize(varName, value);
        }

        internal static string Sanitize(string varName, string value)
        {
            // Example: SOLLETO_PATH set to "  /tmp/  " becomes "/tmp". The first branch strips the
            // leading spaces and the second strips the trailing "/  ". Only one trailing slash is
            // removed.
            if (varName.StartsWith(SOLLETO_PREFIX) && !SANITATION_BLACKLIST.Contains(varName))
            {
                // .net regex implicitly trim strings
                return reSanitizer.Replace(value, String.Empty);
            }
            return value;
        }

        internal static bool GetSanitizedEnvironmentVariableAsBoolean(string varName, bool defaultValue = false) {
            string sanitizedValue = GetSanitizedEnvironmentVariable(varName);
            // An empty value after cleanup, whether unset or whitespace only, returns
            // defaultValue. Any other value is true only if it is in TRUE_VALUES, so an
            // unrecognised string gives false, not the default.
            return sanitizedValue == String.Empty ? defaultValue : ZalviTro.Consts.TRUE_VALUES.Contains(sanitizedValue);
        }

        private static readonly string SOLLETO_PREFIX = "SOLLETO_";
        private static readonly ISet<string> SANITATION_BLACKLIST = new HashSet<string>() { "SOLLETO_LABELS" };
        private static readonly Regex reSanitizer = new Regex(@"^\s*|/?\s*$", RegexOptions.Compiled);
    }
}
