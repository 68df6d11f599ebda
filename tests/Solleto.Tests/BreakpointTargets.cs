/*
 * Holds small methods that the breakpoint tests instrument and call, each with a marker comment on
 * its target line. A helper finds a marker's line number in a source file read from disk. The
 * methods cover a static constructor, a blank line, out and ref parameters, a lambda closure, an
 * async state machine and plain instance code.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Solleto.Tests
{
    /// <summary>
    /// Methods the breakpoint tests set rules on. A test finds its line by the marker comment.
    /// </summary>
    public class BreakpointTargets
    {
        public static int Seed;
        public string Name = "target";

        static BreakpointTargets()
        {
            Seed = 7; // bp:cctor
        }

        public int Sum(int a, string label)
        {
            int doubled = a * 2;
            string text = label + doubled; // bp:sum

            return doubled + text.Length; // bp:blank is the line above
        }

        public static int OutRef(int x, out int y, ref int z)
        {
            y = x + z; // bp:outref
            z = y;
            return x;
        }

        public int Lambda(int start)
        {
            int offset = 3;
            Func<int, int> add = v =>
            {
                int r = v + offset + start;
                return r; // bp:lambda
            };
            return add(1);
        }

        public async Task<int> Async(int n)
        {
            int before = n + 1;
            await Task.Yield();
            int after = before * 2; // bp:async
            return after;
        }

        public int Moved(int m)
        {
            int moved = m * 5;
            return moved + 1; // bp:moved
        }

        public static string File()
        {
            return Here();
        }

        /// <summary>
        /// CallerFilePath is filled at the call site inside File, so it gives the compile-time path
        /// of this source file.
        /// </summary>
        private static string Here([CallerFilePath] string path = "")
        {
            return path;
        }

        public static int Line(string marker, string file = null)
        {
            var lines = System.IO.File.ReadAllLines(file ?? File());
            // The marker must end the line or be followed by a space, so bp:a would not match
            // bp:async. The result is 1-based, and a missing marker gives 0.
            return Array.FindIndex(lines, l => l.EndsWith("// bp:" + marker) || l.Contains("// bp:" + marker + " ")) + 1;
        }
    }
}
