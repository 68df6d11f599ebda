/*
 * Static helpers for instrumentation: turning the last Win32 error into a RookWinapiError, finding
 * a module's load address, trimming bracketed names, replacing a first occurrence, and telling a
 * portable PDB apart by its first four bytes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;

namespace ZalviTro.Services.Instrumentation
{
    internal class Utils
    {
        public static void ThrowWindowsError()
        {
            // Must run right after the failing native call, before anything else can overwrite the
            // thread's last error.
            int lastWin32Error = Marshal.GetLastWin32Error();
            throw new RookWinapiError(lastWin32Error, "");
        }

        public static UInt32 GetModuleBaseAddress(Assembly a)
        {
            // Returned unchanged if no module yields a handle; exceptions from GetHINSTANCE are
            // swallowed so the next module is tried.
            UInt32 returnVal = 0x10000000;
            foreach (Module module in a.Modules)
            {
                try
                {
                    returnVal = (uint)Marshal.GetHINSTANCE(module);
                    break;
                }
                catch (Exception e)
                {
                }
            }

            return returnVal;
        }

        public static string NormalizeName(string name)
        {
            string returnValue = name;
            // "<>c__DisplayClass1_0" becomes "c__DisplayClass1_0" here, while "<Main>b__0_0" is
            // untouched and the step below turns it into "Main".
            returnValue = returnValue.Replace("<>", "");
            
            if (returnValue.StartsWith("<"))
            {
                int index = returnValue.IndexOf('>');

                // At least one character must lie between the brackets, so '>' must sit at index 2
                // or later.
                if (index != -1 && index - 1 >= 1)
                {
                    returnValue = returnValue.Substring(1, index - 1);
                }
            }

            // If stripping leaves nothing, as with "<>", the original name is returned.
            if (returnValue.Equals(""))
            {
                return name;
            }

            
            return returnValue;
        }

        public static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            // Example: ("a.b.c", ".", "/") gives "a/b.c".
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    
        public static bool IsPortablePdb(string pdbPath)
        {
            return IsPortablePdb(File.ReadAllBytes(pdbPath));
        }

        public static bool IsPortablePdb(byte[] pdbBuffer)
        {
            bool returnValue;
            // Check the preamble signature
            
            using (var stream = new MemoryStream(pdbBuffer))
            {
                stream.Position = 0;
                // && stops at the first mismatch, and a buffer shorter than four bytes fails
                // because ReadByte returns -1 past the end.
                returnValue = (stream.ReadByte() == 0x42 &&
                        stream.ReadByte() == 0x53 &&
                        stream.ReadByte() == 0x4A &&
                        stream.ReadByte() == 0x42);
                stream.Position = 0;
            }
            return returnValue;
        }
    }
}
