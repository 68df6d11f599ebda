/*
 * Applies path-expression operators to the plain .NET values that OperationNode unwraps. Equality,
 * ordering, arithmetic and the in test share helpers that classify each value as a number, a float
 * or text. This keeps mixed numeric types, and strings against chars, consistent across operators.
 * Unsupported combinations throw RookExceptionEvaluationNotSupported naming both sides.
 */
using System;
using System.Collections;
using System.Globalization;
using ZalviTro.Processor.Namespaces;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Paths
{
    /// <summary>
    /// The operators on .NET values. Numbers of any type compare and compute with one another;
    /// strings and chars (and enums, for equality) compare as text; values of other kinds are
    /// equal only when Equals says so, and are ordered only against their own type.
    /// </summary>
    static class PathOperators
    {
        public static object Value(Namespace ns, PathNode node)
        {
            // Only a DotNetObjectNamespace holds a plain value; a container or list operand throws
            // RookNonPrimitiveObjectType with the operand's text.
            DotNetObjectNamespace value = ns as DotNetObjectNamespace;
            if (value == null)
            {
                throw new RookNonPrimitiveObjectType(node.text.Trim());
            }
            return value.obj;
        }

        public static bool Bool(object value, string opt, string other)
        {
            // There is no truthiness: using 1, "x" or null with && or || throws. The error names
            // the opposite operand through other.
            if (!(value is bool))
            {
                throw new RookExceptionEvaluationNotSupported(Describe(value), opt, other.Trim());
            }
            return (bool)value;
        }

        public static bool In(object a, Namespace container, PathNode node)
        {
            if (container is ListNamespace)
            {
                // Items that are not plain values are skipped, so a nested container never
                // matches.
                foreach (Namespace item in ((ListNamespace)container).list)
                {
                    if (item is DotNetObjectNamespace && Equal(a, ((DotNetObjectNamespace)item).obj))
                    {
                        return true;
                    }
                }
                return false;
            }
            object b = Value(container, node);
            // A string on the right means a substring search, so both 'a' in "cat" and "at" in
            // "cat" are true. A number on the left falls through to the throw below.
            if (b is string && Text(a) != null)
            {
                return ((string)b).Contains(Text(a));
            }
            if (b is IEnumerable && !(b is string))
            {
                // Dictionaries are searched by key and other collections by element, each using
                // the same equality as ==.
                foreach (object item in b is IDictionary ? ((IDictionary)b).Keys : (IEnumerable)b)
                {
                    if (Equal(a, item))
                    {
                        return true;
                    }
                }
                return false;
            }
            throw new RookExceptionEvaluationNotSupported(Describe(a), "in", Describe(b));
        }

        public static object Evaluate(string opt, object a, object b)
        {
            switch (opt)
            {
                case "==":
                    return Equal(a, b);
                case "!=":
                    return !Equal(a, b);
                case "<":
                case "<=":
                case ">":
                case ">=":
                    return Compare(opt, a, b);
            }
            if (opt == "+" && a is string && b is string)
            {
                return (string)a + (string)b;
            }
            if (!IsNumber(a) || !IsNumber(b))
            {
                throw new RookExceptionEvaluationNotSupported(Describe(a), opt, Describe(b));
            }
            // A float operand, or any division, is worked in double, so 7 / 2 gives 3.5.
            if (IsFloat(a) || IsFloat(b) || opt == "/")
            {
                double x = Convert.ToDouble(a, CultureInfo.InvariantCulture), y = Convert.ToDouble(b, CultureInfo.InvariantCulture);
                return opt == "+" ? x + y : opt == "-" ? x - y : opt == "*" ? x * y : x / y;
            }
            // A decimal operand beside integers keeps the result exact, so 0.1m + 1 gives 1.1m.
            if (a is decimal || b is decimal)
            {
                decimal x = Convert.ToDecimal(a), y = Convert.ToDecimal(b);
                return opt == "+" ? x + y : opt == "-" ? x - y : x * y;
            }
            // The remaining integers are added, subtracted or multiplied as checked longs.
            // int.MaxValue + 1 gives 2147483648, but overflowing a long throws, as does converting
            // a ulong above long.MaxValue.
            checked
            {
                long x = Convert.ToInt64(a), y = Convert.ToInt64(b);
                return opt == "+" ? x + y : opt == "-" ? x - y : x * y;
            }
        }

        private static bool Equal(object a, object b)
        {
            if (a == null || b == null)
            {
                // null equals only null, so null == 0 is false.
                return a == b;
            }
            if (IsNumber(a) && IsNumber(b))
            {
                // Integers compare through decimal, so 1 == 1L holds and large ulongs compare
                // exactly. With a float both sides become double, so 1 == 1.0 is true.
                return IsFloat(a) || IsFloat(b) ? Convert.ToDouble(a) == Convert.ToDouble(b) : Convert.ToDecimal(a) == Convert.ToDecimal(b);
            }
            if (Text(a) != null && Text(b) != null)
            {
                // Strings, chars and enums compare as text, so 'a' == "a" holds and an enum equals
                // its name.
                return Text(a) == Text(b);
            }
            return a.Equals(b);
        }

        private static bool Compare(string opt, object a, object b)
        {
            int c;
            if (IsNumber(a) && IsNumber(b))
            {
                if (IsFloat(a) || IsFloat(b))
                {
                    // Kept as doubles so that NaN compares false either way.
                    double x = Convert.ToDouble(a), y = Convert.ToDouble(b);
                    return opt == "<" ? x < y : opt == "<=" ? x <= y : opt == ">" ? x > y : x >= y;
                }
                // decimal holds every integer type, so a negative int and a ulong still order
                // correctly.
                c = Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
            }
            else if ((a is string || a is char) && (b is string || b is char))
            {
                c = string.CompareOrdinal(Text(a), Text(b));
            }
            else if (a != null && b != null && a.GetType() == b.GetType() && a is IComparable)
            {
                // Any other value orders only against the same runtime type, such as two
                // DateTimes.
                c = ((IComparable)a).CompareTo(b);
            }
            else
            {
                throw new RookExceptionEvaluationNotSupported(Describe(a), opt, Describe(b));
            }
            return opt == "<" ? c < 0 : opt == "<=" ? c <= 0 : opt == ">" ? c > 0 : c >= 0;
        }

        private static string Text(object value)
        {
            return value is string || value is char || value is Enum ? value.ToString() : null;
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint ||
                   value is long || value is ulong || value is decimal || IsFloat(value);
        }

        private static bool IsFloat(object value)
        {
            return value is float || value is double;
        }

        private static string Describe(object value)
        {
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
