using System;
using System.Collections.Generic;

namespace Canopy.Internal.ArithmeticPathInternal
{
    /// <summary>
    /// Runs the grammar from its root rule, comp_expression, over the whole input.
    /// </summary>
    public class ArithmeticPathParser : Grammar
    {
        public ArithmeticPathParser(string input, Actions actions)
        {
            this.input = input;
            this.inputSize = input.Length;
            this.actions = actions;
        }

        /// <summary>
        /// Returns the root node, or throws ParseError naming what was expected at the furthest
        /// offset reached when the input is not read to its end.
        /// </summary>
        public TreeNode Parse()
        {
            TreeNode tree = _read_comp_expression();
            if (tree != FAILURE && offset == inputSize)
            {
                return tree;
            }
            if (expected.Count == 0)
            {
                failure = offset;
                expected.Add(new String[] { "Maps", "<EOF>" });
            }
            throw new ParseError(FormatError(input, failure, expected));
        }

        private static string FormatError(string input, int offset, List<String[]> expected)
        {
            string[] lines = input.Split('\n');
            int lineNo = 0, position = 0;
            while (lineNo < lines.Length && position + lines[lineNo].Length < offset)
            {
                position += lines[lineNo].Length + 1;
                lineNo++;
            }
            lineNo = Math.Min(lineNo, lines.Length - 1);
            string message = "Line " + (lineNo + 1) + ": expected one of:\n\n";
            foreach (String[] pair in expected)
            {
                message += "    - " + pair[1] + " from " + pair[0] + "\n";
            }
            return message + "\n" + lines[lineNo] + "\n" + new string(' ', offset - position) + "^";
        }
    }
}
