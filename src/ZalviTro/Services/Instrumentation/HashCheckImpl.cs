/*
 * Decides which source line a rule goes on in a loaded assembly by checking the rule's hashes
 * against the assembly's portable pdb and the source file on disk. GetUpdatedLineNumber first
 * reads the pdb's checksum for the document through GetFileHashes and CreateReader, and a matching
 * file hash keeps the requested line. Otherwise the file on disk must hash to that same checksum.
 * Then LineCrc of the requested line is compared with the rule's CRC. When the CRC is marked
 * unique, the whole file is searched for a single line that matches it.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Solleto.DiaSymReader;
using Solleto.DiaSymReader.PortablePdb;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;

namespace ZalviTro.Services.Instrumentation
{
    /// <summary>
    /// Checks a rule's source hashes (pdbSha256, line_crc32_2, line_unique) against the pdb and the
    /// source file an assembly was built from.
    /// </summary>
    internal class HashCheckImpl
    {
        /// <summary>
        /// file_hash may list several hashes separated by ';'. A null line_crc rules out the line
        /// fallback, and line_crc_unique allows the rule to move to another line.
        /// </summary>
        public struct HashInfo
        {
            public string file_hash;
            public uint? line_crc;
            public bool line_crc_unique;
            public uint lineno;
        }

        /// <summary>
        /// Each entry is its byte index run through eight shift-and-xor steps, so LineCrc can
        /// process a whole input byte with one lookup.
        /// </summary>
        private static readonly uint[] crcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c;
        }).ToArray();

        public static ISymUnmanagedReader CreateReader(Stream pdb, Stream dll, bool isPortablePdb)
        {
            if (!isPortablePdb)
            {
                throw new RookFullDebugHashException();
            }
            return new SymReader(pdb);
        }

        /// <summary>
        /// Either hash alone is enough to ask for a check; a null HashInfo or one with neither
        /// skips checking.
        /// </summary>
        public static bool ShouldValidateHash(HashInfo? hashInfo)
        {
            return hashInfo.HasValue && (hashInfo.Value.file_hash != null || hashInfo.Value.line_crc.HasValue);
        }

        /// <summary>
        /// file_hash is the checksum the portable pdb records for the document, as upper-case hex.
        /// </summary>
        public static HashInfo GetFileHashes(ZalviTro.Augs.Aug aug, string filePath, byte[] dllBuffer, byte[] pdbBuffer)
        {
            // This check sits outside the try, so a non-portable pdb surfaces as
            // RookFullDebugHashException rather than being wrapped in
            // RookHashCalculationException.
            if (!Utils.IsPortablePdb(pdbBuffer))
            {
                throw new RookFullDebugHashException();
            }
            try
            {
                ISymUnmanagedDocument document;
                var reader = CreateReader(new MemoryStream(pdbBuffer), new MemoryStream(dllBuffer), true);
                // A nonzero result means the pdb has no such document; like any other failure
                // here, it reaches the caller as RookHashCalculationException.
                if (reader.GetDocument(filePath, default, default, default, out document) != 0)
                {
                    throw new FileNotFoundException("No document in the pdb", filePath);
                }
                Guid algorithm;
                // The algorithm is dropped and only the bytes are kept, so bytes 0xAB, 0x01 give
                // "AB01".
                return new HashInfo { file_hash = Convert.ToHexString(((SymDocument)document).GetChecksum(out algorithm)) };
            }
            catch (Exception e)
            {
                throw new RookHashCalculationException(e);
            }
        }

        /// <summary>
        /// CRC-32 of the line's text, without its line ending and surrounding whitespace.
        /// </summary>
        internal static uint LineCrc(string line)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(line.Trim()))
            {
                // A line that is blank after Trim feeds no bytes, so the result is ~0xFFFFFFFF,
                // which is 0.
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }

        /// <summary>
        /// The line the rule goes on in this assembly. A matching pdbSha256 keeps the line. Else
        /// the line CRC is checked in the source file, which must be the one the pdb recorded:
        /// -1 when this assembly was built from another version of the file.
        /// </summary>
        public static int GetUpdatedLineNumber(ZalviTro.Augs.Aug aug, AssemblyWrapper.AssemblyToPdb a, string fullFileName, uint lineno, HashInfo hashInfo)
        {
            var pdbHash = GetFileHashes(aug, fullFileName, a.GetDllBuffer(), a.GetPdbBuffer()).file_hash;
            // The rule's hashes are upper-cased to match ToHexString output, so "ab01;cd02"
            // matches a pdb hash of "CD02".
            if (hashInfo.file_hash != null && hashInfo.file_hash.ToUpper().Split(';').Contains(pdbHash))
            {
                return (int)lineno;
            }
            if (!hashInfo.line_crc.HasValue)
            {
                throw new RookHashMismatchException(fullFileName, hashInfo.file_hash, pdbHash);
            }

            if (!File.Exists(fullFileName))
            {
                throw new RookSourceFileNotFound(fullFileName);
            }
            string[] lines;
            try
            {
                var source = File.ReadAllBytes(fullFileName);
                // The pdb checksum may be SHA-256 or SHA-1, so either digest of the file is
                // accepted. Returning -1 instead of throwing marks only this assembly as built
                // from another file version.
                if (!Convert.ToHexString(SHA256.HashData(source)).Equals(pdbHash) && !Convert.ToHexString(SHA1.HashData(source)).Equals(pdbHash))
                {
                    RookLogger.Instance().Debug("Assembly " + a.assembly + " was built from another version of " + fullFileName);
                    return -1;
                }
                lines = File.ReadAllLines(fullFileName);
            }
            catch (Exception e)
            {
                throw new RookHashCalculationException(e);
            }

            var expected = hashInfo.line_crc.Value;
            // A line number of 0 or one past the end yields 0 instead of an index error, and 0 can
            // still equal an expected CRC of 0.
            var calculated = lineno >= 1 && lineno <= lines.Length ? LineCrc(lines[lineno - 1]) : 0;
            if (calculated == expected)
            {
                return (int)lineno;
            }
            if (hashInfo.line_crc_unique)
            {
                // Indices are 0-based, hence the +1 below. Zero matches or more than one fall
                // through to the mismatch exception.
                var matches = Enumerable.Range(0, lines.Length).Where(i => LineCrc(lines[i]) == expected).ToList();
                if (matches.Count == 1)
                {
                    var newLine = matches[0] + 1;
                    aug.SendWarning(new RookError(new RookLineMoved(fullFileName, (int)lineno, newLine)));
                    return newLine;
                }
            }
            throw new RookCrcMismatchException(fullFileName, expected, calculated);
        }
    }
}
