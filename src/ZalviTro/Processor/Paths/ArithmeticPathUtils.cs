/*
 * Holds the operator token tables: five arrays of operator spellings, gathered into allLevels in
 * order level1 through level5, plus a map from alternate spellings to symbolic forms.
 */
using System.Collections.Generic;

namespace ZalviTro.Processor.Paths
{
    public class ArithmeticPathUtils
    {
        public static string[] level1 = new string[]{"*", "/"};
        public static string[] level2 = new string[]{"+", "-"};
        /// <summary>
        /// Comparison words appear in both upper and lower case, and both "=" and "==" are listed.
        /// </summary>
        public static string[] level3 = new string[]{"<=", ">=", "!=", "=", "==", ">", "<", "LT", "GT", "LE", "GE", "EQ", "NE", "lt", "gt", "le", "ge", "eq", "ne" };
        public static string[] level4 = new string[]{"in", "IN"};
        public static string[] level5 = new string[]{"or", "OR", "||", "and", "AND", "&&" };
        public static string[][] allLevels = new string[][] {level1, level2, level3, level4, level5 };
        /// <summary>
        /// Maps alternate spellings to symbols, e.g. "EQ" and "=" both become "==". Keys use the
        /// default case-sensitive comparer, so "eq" does not match "EQ".
        /// </summary>
        public static Dictionary<string, string> ops = new Dictionary<string, string>()
        {
            {"NE", "!="},
            {"=", "=="},
            {"EQ", "=="},
            {"LT", "<"},
            {"GT", ">"},
            {"GE", ">="},
            {"LE", "<="},
            {"AND", "&&"},
            {"OR", "||"}
        };
    }
}
