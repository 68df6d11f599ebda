/*
 * Decodes a method's IL byte array into a list of instructions, each holding its offset and
 * opcode; operands are skipped, not kept. The opcode table is built once by reflection over every
 * public OpCodes field and is keyed by each opcode's numeric value. Read walks the bytes once and
 * uses each opcode's operand type to find where the next instruction starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace ZalviTro.Services.IL
{
    /// <summary>
    /// One instruction of a method's original IL body, with its IL offset.
    /// </summary>
    public class ILInstruction
    {
        public int offset;
        public OpCode opcode;

        /// <summary>
        /// Two-byte opcodes have values whose short form is negative; Read builds the same short by
        /// casting, so lookups match.
        /// </summary>
        private static readonly Dictionary<short, OpCode> opCodes = typeof(OpCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

        /// <summary>
        /// Decodes the body in order, one entry per instruction.
        /// </summary>
        public static List<ILInstruction> Read(MethodBase method)
        {
            var il = method.GetMethodBody().GetILAsByteArray();
            var result = new List<ILInstruction>();
            int pos = 0;
            while (pos < il.Length)
            {
                var instruction = new ILInstruction { offset = pos };
                short value = il[pos++];
                // 0xFE is the prefix of the two-byte opcodes, and the following byte completes the
                // value.
                if (value == 0xFE)
                {
                    value = (short)(0xFE00 | il[pos++]);
                }
                // A byte sequence that is not a known opcode throws KeyNotFoundException.
                instruction.opcode = opCodes[value];
                switch (instruction.opcode.OperandType)
                {
                    case OperandType.InlineNone:
                        break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar:
                        pos += 1;
                        break;
                    case OperandType.InlineVar:
                        pos += 2;
                        break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR:
                        pos += 8;
                        break;
                    case OperandType.InlineSwitch:
                        // A switch operand is a 4-byte count followed by that many 4-byte targets:
                        // with 3 targets, pos advances 4 + 12 = 16 bytes.
                        pos += 4 + 4 * BitConverter.ToInt32(il, pos);
                        break;
                    default:
                        // The remaining operand types are all 4 bytes: tokens, 32-bit integers and
                        // floats, long branch targets and signatures.
                        pos += 4;
                        break;
                }
                result.Add(instruction);
            }
            return result;
        }
    }
}
